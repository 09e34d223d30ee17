// Stands in for Mono.Android's Java.IO: a file descriptor of an open device line, the streams on it, and IOException.
using System.IO;

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    /// <summary>An open file: here a device's line, given as the .NET stream of its other end, until it is closed.</summary>
    public class FileDescriptor : Java.Lang.Object
    {
        public FileDescriptor(Stream line) { Line = new LineStream(line); }

        internal LineStream Line { get; }

        /// <summary>What the native close of the one who opened it does: reads and writes fail from then on.</summary>
        public void Close() => Line.Dispose();
    }

    public class FileInputStream : Java.Lang.Object
    {
        readonly FileDescriptor fd;

        public FileInputStream(FileDescriptor fd) { this.fd = fd; }

        /// <summary>Waits for bytes and returns how many it read; -1 at the end of the line.</summary>
        public int Read(byte[] buffer)
        {
            var n = fd.Line.Read(buffer, 0, buffer.Length);
            return n > 0 ? n : -1;
        }
    }

    public class FileOutputStream : Java.Lang.Object
    {
        readonly FileDescriptor fd;

        public FileOutputStream(FileDescriptor fd) { this.fd = fd; }

        public void Write(byte[] buffer) => fd.Line.Write(buffer, 0, buffer.Length);
    }

    /// <summary>
    /// A line as a socket or a device file gives it: a read waits for bytes (reading again when the other end's
    /// read timeout passes) and returns 0 at the end; once closed, reads and writes throw IOException.
    /// </summary>
    class LineStream : Stream
    {
        Stream line;

        public LineStream(Stream line) { this.line = line; }

        Stream Open => line ?? throw new IOException("Line closed");

        public override bool CanRead => line != null;
        public override bool CanWrite => line != null;
        public override bool CanSeek => false;
        public override long Length => throw new System.NotSupportedException();
        public override long Position { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int n;
            while ((n = Open.Read(buffer, offset, count)) == 0 && Open.CanTimeout) { }
            return n;
        }

        public override void Write(byte[] buffer, int offset, int count) => Open.Write(buffer, offset, count);

        public override void Flush() => Open.Flush();
        public override long Seek(long offset, SeekOrigin origin) => throw new System.NotSupportedException();
        public override void SetLength(long value) => throw new System.NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            line = null;
            base.Dispose(disposing);
        }
    }
}
