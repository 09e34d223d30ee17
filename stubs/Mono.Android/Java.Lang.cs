// Stands in for Mono.Android's Java.Lang and Java.Lang.Annotation: there is no Java VM here, so a Java object is a plain .NET object.
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public class Object : IJavaObject, IJavaPeerable
    {
        /// <summary>No object has a JNI handle without a Java VM.</summary>
        public System.IntPtr Handle => System.IntPtr.Zero;

        /// <summary>There is no Java peer to release.</summary>
        public void Dispose() { }
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message) { }
    }
}

namespace Java.Lang.Annotation
{
    public interface IAnnotation : IJavaObject { }
}
