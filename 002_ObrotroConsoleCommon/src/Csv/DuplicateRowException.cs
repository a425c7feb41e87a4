/*
 * Exception type with the standard constructor set, marked serializable, carrying nothing beyond
 * the base Exception state.
 */
using System;

namespace Obrotro.Console.Common.Csv
{
    [Serializable]
    public class DuplicateRowException : Exception
    {
        public DuplicateRowException()
        {
        }

        public DuplicateRowException(string message) : base(message)
        {
        }

        public DuplicateRowException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor for the runtime formatter; it restores only the base
        /// Exception state.
        /// </summary>
        protected DuplicateRowException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
