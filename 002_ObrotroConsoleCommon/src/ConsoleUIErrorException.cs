/*
 * Exception carrying a separate Details string alongside its message, plus a HideErrorDetails flag
 * that starts as true. Details survives serialization: GetObjectData stores it under the
 * property's name, and the serialization constructor reads it back under that same name.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Obrotro.Console.Common
{
    [Serializable]
    public class ConsoleUIErrorException : Exception, IHideErrorDetails
    {
        private string _details;
        private bool _hideErrorDetails = true;

        public ConsoleUIErrorException()
        {
        }

        protected ConsoleUIErrorException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
            // The key is built with ReflectionUtilities.GetPropertyName on Details, the same call
            // GetObjectData uses to write it, so both sides agree on the name.
            _details = serializationInfo.GetString(ReflectionUtilities.GetPropertyName<string>(() => Details));
        }

        public ConsoleUIErrorException([Localizable(true)] string message) : base(message)
        {
        }

        public ConsoleUIErrorException([Localizable(true)] string message, Exception innerException) : base(message, innerException)
        {
        }

        public string Details
        {
            get { return _details; }
            set { _details = value; }
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue(ReflectionUtilities.GetPropertyName<string>(() => Details), Details);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Returns Details only when the exception is this type or derives from it; any other
        /// exception, or null, yields null.
        /// </summary>
        public static string GenerateDetails(Exception exception)
        {
            var consoleException = exception as ConsoleUIErrorException;
            return consoleException == null ? null : consoleException.Details;
        }

        public bool HideErrorDetails
        {
            get { return _hideErrorDetails; }
            set { _hideErrorDetails = value; }
        }
    }
}
