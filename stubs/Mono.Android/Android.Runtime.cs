// Stands in for Mono.Android's Android.Runtime: binding attributes, IJavaObject, JavaList and the resource designer's hooks.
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
        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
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
