/*
 * Exception for certificate management failures that can carry a CertMngtErrorType alongside the
 * message.
 */
using System;
using System.Runtime.Serialization;

namespace SecurityServices
{
    public class CertMngtException : System.Exception
    {
        private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(typeof(CertMngtException));
        /// <summary>
        /// Stays NoError for every constructor except the one taking an error type.
        /// </summary>
        private CertMngtErrorType m_enError = CertMngtErrorType.NoError;

        public CertMngtErrorType ErrorType
        {
            get { return m_enError; }
        }

        public CertMngtException() : base() { }

        public CertMngtException(String message) : base(message) { }

        public CertMngtException(String message, Exception innerException) : base(message, innerException) { }

        protected CertMngtException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// Only constructor that sets ErrorType; the type and message are fixed at construction and
        /// exposed read-only.
        /// </summary>
        public CertMngtException(CertMngtErrorType enErrType, String message) : base(message)
        {
            m_enError = enErrType;
        }
    }
}
