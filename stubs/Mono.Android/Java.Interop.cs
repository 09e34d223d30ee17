// Stands in for Mono.Android's Java.Interop: the peer interface, binding attributes, the type manager, and the peer members through which a binding's JNI calls reach a registered stand-in of its Java class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Android.Runtime;

namespace Java.Interop
{
    public interface IJavaPeerable : IDisposable { }

    public class JavaTypeParametersAttribute : Attribute
    {
        public JavaTypeParametersAttribute(string[] typeParameters) { TypeParameters = typeParameters; }

        public string[] TypeParameters { get; }
    }

    public static class TypeManager
    {
        static readonly Dictionary<string, Converter<string, Type>> packages = new Dictionary<string, Converter<string, Type>>();

        /// <summary>Keeps, for each Java package, the lookup that gives the managed type of a Java type in it.</summary>
        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
            lock (TypeManager.packages)
                for (int i = 0; i < packages.Length; i++)
                    TypeManager.packages[packages[i]] = lookups[i];
        }

        /// <summary>The managed type name that the mappings ("java/type:Managed.Type, Assembly") give the Java type; null when none does.</summary>
        public static string LookupTypeMapping(string[] mappings, string javaType) =>
            mappings.Where(m => m.StartsWith(javaType + ":", StringComparison.Ordinal)).Select(m => m.Substring(javaType.Length + 1)).FirstOrDefault();
    }

    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle) { Handle = handle; }

        public IntPtr Handle { get; }
    }

    /// <summary>One argument of a JNI call: a boolean, an int or a reference, as the signature says.</summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct JniArgumentValue
    {
        [FieldOffset(0)] readonly bool z;
        [FieldOffset(0)] readonly int i;
        [FieldOffset(0)] readonly IntPtr l;

        public JniArgumentValue(bool value) : this() { z = value; }
        public JniArgumentValue(int value) : this() { i = value; }
        public JniArgumentValue(IntPtr value) : this() { l = value; }

        internal object Value(char kind) => kind == 'Z' ? z : kind == 'I' ? i : JNIEnv.Target(l);
    }

    /// <summary>A Java class. With no VM, it is a .NET stand-in registered under the class's JNI name.</summary>
    public class JniType
    {
        static readonly Dictionary<string, JniType> classes = new Dictionary<string, JniType>();
        readonly Func<object> constructor;

        JniType(Func<object> constructor)
        {
            this.constructor = constructor;
            PeerReference = new JniObjectReference(JNIEnv.NewRef(this));
        }

        public JniObjectReference PeerReference { get; }

        /// <summary>Defines the Java class of that JNI name (e.g. "com/example/Sdk"): a new instance of it is what the constructor returns.</summary>
        public static void Register(string name, Func<object> constructor)
        {
            lock (classes)
                classes[name] = new JniType(constructor);
        }

        internal static JniType Find(string name)
        {
            lock (classes)
                return classes.TryGetValue(name, out var type) ? type : throw new Java.Lang.Exception($"Class {name} not found");
        }

        internal object NewInstance() => constructor();
    }

    /// <summary>
    /// The fields and methods of a Java class, by JNI name and signature ("name.signature"). A call reaches the
    /// public field or method of that name on the stand-in object the peer's reference points to.
    /// </summary>
    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            InstanceFields = new JniInstanceFields();
            InstanceMethods = new JniInstanceMethods(this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType => JniType.Find(JniPeerTypeName);
        public JniInstanceFields InstanceFields { get; }
        public JniInstanceMethods InstanceMethods { get; }

        static object Target(IJavaPeerable self) => JNIEnv.Target(((IJavaObject)self).Handle);

        static string Name(string encodedMember) => encodedMember.Substring(0, encodedMember.IndexOf('.'));

        public class JniInstanceFields
        {
            static FieldInfo Field(string encodedMember, object target) =>
                target.GetType().GetField(Name(encodedMember)) ?? throw new Java.Lang.Exception($"No field {encodedMember}");

            public int GetInt32Value(string encodedMember, IJavaPeerable self)
            {
                var target = Target(self);
                return (int)Field(encodedMember, target).GetValue(target);
            }

            public JniObjectReference GetObjectValue(string encodedMember, IJavaPeerable self)
            {
                var target = Target(self);
                return new JniObjectReference(JNIEnv.NewRef(Field(encodedMember, target).GetValue(target)));
            }

            public void SetValue(string encodedMember, IJavaPeerable self, int value)
            {
                var target = Target(self);
                Field(encodedMember, target).SetValue(target, value);
            }

            public void SetValue(string encodedMember, IJavaPeerable self, JniObjectReference value)
            {
                var target = Target(self);
                Field(encodedMember, target).SetValue(target, JNIEnv.Target(value.Handle));
            }
        }

        public unsafe class JniInstanceMethods
        {
            readonly JniPeerMembers members;

            internal JniInstanceMethods(JniPeerMembers members) { this.members = members; }

            /// <summary>A new instance of the class; only the constructor without parameters is offered.</summary>
            public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters) =>
                new JniObjectReference(JNIEnv.NewRef(members.JniPeerType.NewInstance()));

            /// <summary>StartCreateInstance has run the constructor already.</summary>
            public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) { }

            public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
                new JniObjectReference(JNIEnv.NewRef(Invoke(encodedMember, self, parameters)));

            public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => Invoke(encodedMember, self, parameters);

            public int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => (int)Invoke(encodedMember, self, parameters);

            public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => (bool)Invoke(encodedMember, self, parameters);

            /// <summary>Calls the method with the arguments converted as the signature's parameter types say (Z, I, or an L...; reference).</summary>
            static object Invoke(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            {
                var target = Target(self);
                var signature = encodedMember.Substring(encodedMember.IndexOf('.') + 1);
                var args = new List<object>();
                for (int i = 1; signature[i] != ')'; i++)
                {
                    args.Add(parameters[args.Count].Value(signature[i]));
                    if (signature[i] == 'L')
                        i = signature.IndexOf(';', i);
                }
                var method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == Name(encodedMember) && m.GetParameters().Length == args.Count)
                    ?? throw new Java.Lang.Exception($"No method {encodedMember}");
                try
                {
                    return method.Invoke(target, args.ToArray());
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Throw(e.InnerException);
                    throw;
                }
            }
        }
    }
}
