// Stands in for the board SDK's Java class com/dorvifen/sdk/CyviRix, which the binding's JNI calls reach: LED, beep, backlight, GPIO, unique id and serial lines.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Java.IO;

namespace Dorvifen.Board
{
    /// <summary>
    /// The board as its Java class shows it: fields and methods carry the Java names that the calls name. A host makes
    /// one board and registers it: JniType.Register("com/dorvifen/sdk/CyviRix", () => board).
    /// </summary>
    public class CyviRixJava
    {
        readonly Dictionary<string, Stream> lines = new Dictionary<string, Stream>();
        readonly Dictionary<int, int> levels = new Dictionary<int, int>();
        readonly Dictionary<int, (int Mode, int Trigger)> modes = new Dictionary<int, (int Mode, int Trigger)>();

        public string ttySAC0 = "/dev/ttySAC0";
        public string ttySAC1 = "/dev/ttySAC1";
        public string ttySAC2 = "/dev/ttySAC2";
        public string ttySAC3 = "/dev/ttySAC3";
        public string ttySAC4 = "/dev/ttySAC4";
        /// <summary>The GPIO mode in which a level is set and read directly.</summary>
        public int IO_POLLING_MODE = 0;

        public bool Led { get; private set; }
        public bool Beeping { get; private set; }
        /// <summary>The screen's brightness, 0 to 255.</summary>
        public int Backlight { get; private set; } = 255;

        public IReadOnlyDictionary<int, (int Mode, int Trigger)> Modes
        {
            get { lock (levels) return new Dictionary<int, (int Mode, int Trigger)>(modes); }
        }

        /// <summary>Wires a serial line: what the board opens at the path reads and writes the stream, the line's other end.</summary>
        public void Attach(string path, Stream line)
        {
            lock (lines) lines[path] = line;
        }

        public void SetLed(bool flag) => Led = flag;

        public void SetBeep(bool flag) => Beeping = flag;

        public void SetBackLight(Activity activity, int dx) => Backlight = Math.Clamp(dx, 0, 255);

        public Java.Lang.Integer GetBackLight() => new Java.Lang.Integer(Backlight);

        public bool SetIoMode(int io, int mode, int trigger)
        {
            lock (levels) modes[io] = (mode, trigger);
            return true;
        }

        public bool SetIO(int io, int level)
        {
            lock (levels) levels[io] = level;
            return true;
        }

        /// <summary>The pin's level (0 until set); the second argument is not used here.</summary>
        public int GetIO(int io, int unused)
        {
            lock (levels) return levels.TryGetValue(io, out var level) ? level : 0;
        }

        /// <summary>This machine's id.</summary>
        public string GetUniqueID() => System.IO.File.Exists("/etc/machine-id") ? System.IO.File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;

        /// <summary>The descriptor of the line wired at the path; null, as a failed open gives, when none is.</summary>
        public FileDescriptor openCom(string path, int baudrate, int databit, int paritybit, int stopbit)
        {
            lock (lines) return lines.TryGetValue(path, out var line) ? new FileDescriptor(line) : null;
        }

        public void closeCom(FileDescriptor fd) => fd?.Close();
    }
}
