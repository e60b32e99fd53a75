#region Usings

using System;

#endregion

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    ///  Defines the exception that is thrown when the core library encounters a Database Version Info error.
    /// </summary>
    public class DBVersionInfoException : CoreException
    {
        /// <summary>
        /// Used by the parameterless constructor when no message is given. The inner exception is
        /// then null, and the text names the DBVersionInfo class so the source of the error stays
        /// identifiable.
        /// </summary>
        private static string _DefaultMessage = "An unspecified VELVATEC.ZENMEDOR.Core.DBVersionInfo exception has occured";

        /// <summary>
        ///  Initializes a new instance of the DBVersionInfoException class.
        /// </summary>
        public DBVersionInfoException() : this(_DefaultMessage, null)
        {
        }

        /// <summary>
        ///  Initializes a new instance of the DBVersionInfoException class with a specified error message.
        /// </summary>
        /// <param name="message"> The message that describes the error. </param>
        public DBVersionInfoException(string message) : this(message, null)
        {
        }

        /// <summary>
        ///  Initializes a new instance of the DBVersionInfoException class with a specified error message and an inner exception.
        /// </summary>
        /// <param name="message"> The message that describes the error. </param>
        /// <param name="innerException"> The inner exception that caused this exception. </param>
        public DBVersionInfoException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
