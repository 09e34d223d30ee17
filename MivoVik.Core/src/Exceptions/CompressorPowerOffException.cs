/*
 * Declares an internal, serializable exception type whose four constructors all just pass their
 * arguments to the base Exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace MivoVik.Core.Exceptions
{
    [Serializable]
    internal class CompressorPowerOffException : Exception
    {
        public CompressorPowerOffException()
        {
        }

        public CompressorPowerOffException(string message) : base(message)
        {
        }

        public CompressorPowerOffException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor paired with [Serializable], letting formatter-based
        /// serialization rebuild the base exception state from SerializationInfo.
        /// </summary>
        protected CompressorPowerOffException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
