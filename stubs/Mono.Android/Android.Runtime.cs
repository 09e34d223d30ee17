// Stands in for Mono.Android's Android.Runtime: binding attributes, IJavaObject, JavaList, the resource designer's hooks, and JNIEnv's references to Java objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    /// <summary>Names the Java type or member that a binding stands for.</summary>
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }

        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        /// <summary>The Java class exists already: no Java wrapper is made for the type.</summary>
        public bool DoNotGenerateAcw { get; set; }
    }

    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef }

    /// <summary>
    /// References to Java objects. With no VM, a reference is a number standing for a .NET object (a string, or a
    /// Java.Lang.Object that is its own Java object); it points to it until it is deleted.
    /// </summary>
    public static class JNIEnv
    {
        static readonly Dictionary<IntPtr, object> references = new Dictionary<IntPtr, object>();
        static long last;

        /// <summary>A new reference to the object; zero for null.</summary>
        internal static IntPtr NewRef(object value)
        {
            if (value == null)
                return IntPtr.Zero;
            lock (references)
            {
                var handle = (IntPtr)(++last);
                references[handle] = value;
                return handle;
            }
        }

        /// <summary>The object a reference points to; null for zero.</summary>
        internal static object Target(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            lock (references)
                return references.TryGetValue(handle, out var value) ? value : throw new ArgumentException($"Invalid JNI reference {handle}");
        }

        public static void DeleteLocalRef(IntPtr handle)
        {
            lock (references)
                references.Remove(handle);
        }

        public static IntPtr NewString(string text) => NewRef(text);

        public static string GetString(IntPtr handle, JniHandleOwnership transfer)
        {
            var text = (string)Target(handle);
            if (transfer == JniHandleOwnership.TransferLocalRef)
                DeleteLocalRef(handle);
            return text;
        }

        public static IntPtr ToLocalJniHandle(IJavaObject value) => NewRef(value);
    }

    public static class JNINativeWrapper
    {
        /// <summary>Nothing calls from Java here, so a callback needs no wrapping.</summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    /// <summary>The members of a bound Java class, as Xamarin.Android's bindings declare them.</summary>
    public class XAPeerMembers : Java.Interop.JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
    }

    /// <summary>A java.util.List handed over as an untyped Java object.</summary>
    public class JavaList : Java.Lang.Object, IEnumerable
    {
        readonly List<object> items;

        public JavaList(IEnumerable items) { this.items = items.Cast<object>().ToList(); }

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public static class ResourceIdManager
    {
        /// <summary>No Android resources are packaged here, so there are no ids to update.</summary>
        public static void UpdateIdValues() { }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}
