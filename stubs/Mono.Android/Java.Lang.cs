// Stands in for Mono.Android's Java.Lang and Java.Lang.Annotation: there is no Java VM here, so a Java object is a plain .NET object.
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public class Object : IJavaObject, IJavaPeerable
    {
        static readonly JniPeerMembers members = new XAPeerMembers("java/lang/Object", typeof(Object));
        IntPtr handle;
        bool peer;

        public Object() { }

        /// <summary>A peer of the Java object the reference points to.</summary>
        public Object(IntPtr handle, JniHandleOwnership transfer) => SetHandle(handle, transfer);

        /// <summary>
        /// The JNI reference of the Java object. An object made in .NET is its own Java object here, so it gets a
        /// reference to itself when first asked; a peer has the one it was given.
        /// </summary>
        public IntPtr Handle => handle != IntPtr.Zero || peer ? handle : handle = JNIEnv.NewRef(this);

        public virtual JniPeerMembers JniPeerMembers => members;

        protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => JniPeerMembers.ManagedPeerType;

        /// <summary>The object a reference points to, or null for a null reference; TransferLocalRef releases the reference.</summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            var target = (T)JNIEnv.Target(handle);
            if (transfer == JniHandleOwnership.TransferLocalRef)
                JNIEnv.DeleteLocalRef(handle);
            return target;
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject =>
            GetObject<T>(handle, transfer);

        /// <summary>Makes this the peer of the Java object the reference points to; the reference is now the peer's.</summary>
        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            handle = value;
            peer = true;
        }

        /// <summary>Releases the reference to the Java object.</summary>
        public void Dispose()
        {
            JNIEnv.DeleteLocalRef(handle);
            handle = IntPtr.Zero;
        }
    }

    public class Integer : Object
    {
        readonly int value;

        public Integer(int value) => this.value = value;

        public int IntValue() => value;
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
