using System;

namespace DALRINOR.Common.PCL
{
    /// <summary>
    /// An exception that indicates a failing while importing or exporting data.
    /// </summary>
    public class ImportExportException : Exception
    {
        /// <summary>
        /// Empty unless a constructor taking a path sets it. A null path passed in is stored as
        /// null.
        /// </summary>
        private string _ImportExportPath = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportExportException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        public ImportExportException(string message)
            : this(message, string.Empty, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportExportException"/> class with a specified error message and the file or directory path that could not be imported or exported.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        /// <param name="importExportPath">The file or directory path that could not be imported or exported.</param>
        public ImportExportException(string message, string importExportPath)
            : this(message, importExportPath, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportExportException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        /// <param name="innerException">An exception that is the cause of this exception, if any.</param>
        public ImportExportException(string message, System.Exception innerException)
            : this(message, string.Empty, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportExportException"/> class with a specified error message, a reference to the inner exception that is the cause of this exception, and the file or directory path that could not be imported or exported.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        /// <param name="importExportPath">The file or directory path that could not be imported or exported.</param>
        /// <param name="innerException">An exception that is the cause of this exception, if any.</param>
        public ImportExportException(string message, string importExportPath, System.Exception innerException)
            : base(message, innerException)
        {
            // The path is stored as given, without checks on its form or existence, and is not
            // added to the message text.
            _ImportExportPath = importExportPath;
        }

        /// <summary>
        /// Gets the file or directory path that could not be imported or exported.
        /// </summary>
        public string ImportExportPath
        {
            // An empty string means no path was supplied, as with the message-only and
            // message-plus-inner constructors. Callers should test for empty before showing or
            // opening it.
            get
            {
                return _ImportExportPath;
            }
        }
    }
}
