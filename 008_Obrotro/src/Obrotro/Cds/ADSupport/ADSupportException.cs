/*
 * Exception type for the AD support code. It carries an ADSupportError code and the name of the
 * object involved, and builds its message from those plus the code of any inner COM exception. The
 * base message is passed as null, so the Message override builds all of the text.
 */
using System;

using System.Globalization;

namespace Obrotro.Cds.ADSupport
{
    /// <summary>
    /// Provides error code and details from the last exception.
    /// </summary>
    public class ADSupportException : System.Exception
    {
        private ADSupportError m_error;
        private String m_objectDn;
        #region Constructor/Destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public ADSupportException(ADSupportError error)
            : this(error, String.Empty, null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ADSupportException(ADSupportError error, System.Exception innerException)
            : this(error, String.Empty, innerException)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ADSupportException(ADSupportError error, string objectDn, System.Exception innerException)
            : base(null, innerException)
        {
            m_error = error;
            m_objectDn = objectDn;
        }


        #endregion Constructor/Destructor

        /// <summary>
        /// Returns status message for an exception if it is a COM exception
        /// </summary>
        public Nullable<int> ComErrorCode
        {
            get
            {
                // Any COMException subclass, including DirectoryServicesCOMException, supplies its
                // ErrorCode; other inner exceptions give null.
                if (InnerException != null)
                {
                    System.Runtime.InteropServices.COMException ce
                        = InnerException as System.Runtime.InteropServices.COMException;

                    if (ce != null) return ce.ErrorCode;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns Error Code
        /// </summary>
        public ADSupportError Error
        {
            get { return m_error; }
        }

        /// <summary>
        /// Returns Message
        /// </summary>
        public override string Message
        {
            get
            {
                String details = null;
                if (ComErrorCode != null)
                    details = String.Format(CultureInfo.InvariantCulture, "\nCOM Error Code : {0:X}", ComErrorCode);

                // A null or empty DN gives, for example, "Error: InvalidBaseOU on unknown object".
                if (String.IsNullOrEmpty(m_objectDn))
                    return String.Format(CultureInfo.InvariantCulture, "Error: {0} on unknown object{1}", m_error, details);

                // Otherwise the DN follows "on", e.g. "Error: InvalidBaseOUStructure on
                // CN=Controllers".
                return String.Format(CultureInfo.InvariantCulture, "Error: {0} on {1}{2}", m_error, m_objectDn, details);
            }
        }

    }
}
