using System;
using Torritix.Connections.LicensingClient.Proxy;

namespace Torritix.Connections.LicensingClient.Response
{
    #region enums
    /// <summary>
    /// Infomration about error possible returned from the server
    /// </summary>
    public enum ExceptionErrorType
    {
        /// <summary>
        /// Success
        /// </summary>
        Success         = 0,
        /// <summary>
        /// Not Allowed
        /// </summary>
        NotAllowed      = 1,
        /// <summary>
        /// unknown
        /// </summary>
        Unexpected      = 2,
        /// <summary>
        /// The error is caught and reported back to the client
        /// </summary>
        Caught          = 3
    }

    /// <summary>
    /// Type of exception we will get
    /// Used by the client code to process the exceptions.
    /// </summary>
    [Serializable]
    public enum ExceptionType
    {
        /// <summary>
        /// All other types of exceptions
        /// </summary>
        Other                   = 0,
        /// <summary>
        /// License not found
        /// </summary>
        LicenseDataNotFound     = 1,
        /// <summary>
        /// Credentails not set
        /// </summary>
        CredentialsNotSet       = 2,
        /// <summary>
        /// Couldn't Connect To Database, Excutes the service provider
        /// </summary>
        ConnectionFailed        = 3,
        /// <summary>
        /// The is access to the license and it has been denied
        /// </summary>
        AccessDenied            = 4,
        /// <summary>
        /// There are not all the required privileges to access the licenses
        /// </summary>
        NotEnoughPriviliges     = 5,
        /// <summary>
        /// Databasse Exception
        /// </summary>
        DatabaseException       = 6
    }
    #endregion

    /// <summary>
    /// Used for returning exceptions to the client
    /// </summary>
    [Serializable]
    public class LicensingException : Exception
    {
        #region private variables
        /// <summary>
        /// When no type is passed, m_type keeps the default value 0, which is ExceptionType.Other.
        /// </summary>
        private ExceptionType m_type;
        private Exception m_originalException;
        /// <summary>
        /// The message is kept here rather than passed to the base constructor, so the base class
        /// never sees it. It is only exposed through the Message override.
        /// </summary>
        private string m_message;
        #endregion

        #region constructors
        /// <summary>
        /// Constructs a LicensingException object.
        /// </summary>
        /// <param name="message">Inital error message</param>
        public LicensingException(string message)
        {
            m_message = message;
        }
        /// <summary>
        /// Constructs a LicensingException object.
        /// </summary>
        /// <param name="originalException">Original system exception</param>
        public LicensingException(Exception originalException)
        {
            // Only the wrapped exception is stored, so Message becomes the inner message followed
            // by two trailing spaces.
            m_originalException = originalException;
        }
        /// <summary>
        ///     Constructs a LicensingException object.
        /// </summary>
        /// <param name="type">Inital error type</param>
        /// <param name="originalException">Original system exception</param>
        public LicensingException(ExceptionType type,  Exception originalException )
        {
            m_originalException = originalException;
            m_type = type;
        }
        /// <summary>
        /// Constructs a LicensingException object.
        /// </summary>
        /// <param name="type">Inital error type</param>
        /// <param name="message">Inital error message</param>
        public LicensingException(ExceptionType type, string message)
        {
            m_message = message;
            m_type = type;
        }
        #endregion

        #region public properties
        /// <summary>
        /// Defines the error type
        /// </summary>
        public ExceptionType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        /// <summary>
        /// Defines the original exception
        /// </summary>
        public Exception OriginalException
        {
            get { return m_originalException; }
            set { m_originalException = value; }
        }

        /// <summary>
        /// Defines exception message
        /// </summary>
        public override string Message
        {
            // The stored text and the inner message are joined with no separator. For example,
            // "Load failed: " plus "Timeout" gives "Load failed: Timeout  ". With no inner
            // exception, the stored message is returned as is and may be null.
            get
            {
                if (m_originalException != null)
                {
                    return m_message + m_originalException.Message + "  ";
                }
                return m_message;
            }
        }
        /// <summary>
        /// Defines call stacl
        /// </summary>
        public override string StackTrace
        {
            get
            {
                // The inner exception's trace is preferred so that callers see where the failure
                // started. If that exception was never thrown, its trace is null and the code
                // falls back to this exception's own trace.
                if (m_originalException != null && m_originalException.StackTrace != null)
                {
                    return m_originalException.StackTrace;
                }
                #pragma warning disable 0168
                return base.StackTrace;
            }
        }
        #endregion
    }
}
