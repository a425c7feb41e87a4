/*
 * Exception type with the standard constructors, including the serialization one; it adds no data
 * beyond the base Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.Console.Common.Exceptions
{
    [Serializable]
    public class LogOnFailedException : Exception
    {
        public LogOnFailedException() { }
        public LogOnFailedException(string message) : base(message) { }
        public LogOnFailedException(string message, Exception inner) : base(message, inner) {}

        protected LogOnFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
