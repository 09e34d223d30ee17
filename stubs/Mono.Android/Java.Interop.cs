// Stands in for Mono.Android's Java.Interop: the peer interface and the type-parameter attribute of bindings.
using System;

namespace Java.Interop
{
    public interface IJavaPeerable : IDisposable { }

    public class JavaTypeParametersAttribute : Attribute
    {
        public JavaTypeParametersAttribute(string[] typeParameters) { TypeParameters = typeParameters; }

        public string[] TypeParameters { get; }
    }
}
