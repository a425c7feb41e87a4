using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Exception to hold a list of exceptions that happened during an operation.
    /// CAUTION! Do not export this type, use it internally only.
    /// </summary>
    [Serializable]
    public class ObrotroAggregateException : Exception
    {
        /// <summary>
        /// Never null: every constructor assigns at least an empty collection.
        /// </summary>
        private ReadOnlyCollection<Exception> _innerExceptions;

        public ObrotroAggregateException()
        {
            InnerExceptions = new ReadOnlyCollection<Exception>(new Exception[] { });
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObrotroAggregateException"/>
        /// class with a specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.
        /// </param>
        public ObrotroAggregateException(string message)
            : base(message)
        {
            InnerExceptions = new ReadOnlyCollection<Exception>(new Exception[] { });
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObrotroAggregateException"/>
        /// class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the reason for the exception.
        /// </param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception.
        /// </param>
        public ObrotroAggregateException(string message, Exception innerException)
            : base(message, innerException)
        {
            // A null inner exception gives an empty list rather than a list holding null.
            InnerExceptions = innerException == null
                ? new ReadOnlyCollection<Exception>(new Exception[] { })
                : new ReadOnlyCollection<Exception>(new[] { innerException });
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObrotroAggregateException"/> class with
        /// a specified error message and a list of inner exceptions that are the cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the reason for the exception.
        /// </param>
        /// <param name="exceptions">
        /// An array of exceptions that represent the cause of the <see cref="ObrotroAggregateException"/>.
        /// </param>
        public ObrotroAggregateException(string message, IList<Exception> exceptions)
            : base(message, exceptions == null ? null : exceptions.FirstOrDefault())
        {
            InnerExceptions = exceptions == null
                ? new ReadOnlyCollection<Exception>(new Exception[] { })
                : new ReadOnlyCollection<Exception>(exceptions.ToArray());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObrotroAggregateException"/>
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        /// The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized
        /// object data about the exception being thrown.
        /// </param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that
        /// contains contextual information about the source or destination.
        /// </param>
        protected ObrotroAggregateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // A missing or mistyped entry yields an empty collection instead of null.
            var exceptionArray = info.GetValue("InnerExceptions", typeof(Exception[])) as Exception[];

            InnerExceptions = new ReadOnlyCollection<Exception>(exceptionArray ?? new Exception[] { });
        }

        /// <summary>
        /// Gets a read-only collection of the <see cref="System.Exception"/> instances that
        /// caused the current exception.
        /// </summary>
        public ReadOnlyCollection<Exception> InnerExceptions
        {
            get { return _innerExceptions; }
            private set { _innerExceptions = value; }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            base.GetObjectData(info, context);
            // Stored under the same name the serialization constructor reads back; renaming one
            // breaks deserialization of the other.
            info.AddValue("InnerExceptions", InnerExceptions.ToArray(), typeof(Exception[]));
        }
    }
}
