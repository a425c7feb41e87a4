/*
 * Exception for bad CSV column headers that always answers true to IHideErrorDetails; two
 * factories build resource-based messages for a missing column or a mutually exclusive pair.
 */
using System;
using Obrotro.Console.Common.Properties;

namespace Obrotro.Console.Common.Csv
{
    [Serializable]
    public class InvalidColumnHeadersException : Exception, IHideErrorDetails
    {
        /// <summary>
        /// Parameterless form uses the generic incorrect-headers resource text rather than the
        /// default Exception message.
        /// </summary>
        public InvalidColumnHeadersException() : base(CommonResources.Error_IncorrectColumnHeaders)
        {
        }

        public InvalidColumnHeadersException(string message) : base(message)
        {
        }

        public InvalidColumnHeadersException(string message, Exception inner) : base(message, inner)
        {
        }

        protected InvalidColumnHeadersException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public bool HideErrorDetails
        {
            // Constant for every instance, whichever constructor or factory built it.
            get { return true; }
        }


        /// <summary>
        /// Returns the exception rather than throwing it, so callers write "throw
        /// ExceptionForMissingColumn(name)".
        /// </summary>
        public static InvalidColumnHeadersException ExceptionForMissingColumn(string columnName)
        {
            return new InvalidColumnHeadersException(CommonResources.Error_MissingCsvColumnHeader(columnName));
        }

        /// <summary>
        /// Both header names go into the resource formatter in the order given.
        /// </summary>
        public static InvalidColumnHeadersException ExceptionForMutuallyExclusiveColumns(string columnHeader1, string columnHeader2)
        {
            return new InvalidColumnHeadersException(CommonResources.Error_MutuallyExclusiveCsvColumnHeaders(columnHeader1, columnHeader2));
        }

    }
}
