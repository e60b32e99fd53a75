/*
 * Exception that carries the relative path and base path that could not be combined, exposed
 * through read-only properties; each constructor passes its values on to the one that takes an
 * inner exception.
 */
using System;
using System.Diagnostics;

namespace DALRINOR.Common.PCL.RelativeFilePath
{
    public class InvalidRelativePathException : Exception
    {
        private string _RelativePath;
        private string _BasePath;

        /// <summary>
        /// Both paths are read from the given RelativeFilePath, so passing null throws
        /// NullReferenceException before the exception is built.
        /// </summary>
        public InvalidRelativePathException(string message, RelativeFilePath relativePath)
            : this(message, relativePath.RelativePath, relativePath.BasePath, null)
        {
        }

        public InvalidRelativePathException(string message, string relativePath, string basePath)
            : this(message, relativePath, basePath, null)
        {
        }

        public InvalidRelativePathException(string message, string relativePath, string basePath, Exception innerException)
            : base(message, innerException)
        {
            _RelativePath = relativePath;
            _BasePath = basePath;
        }


        public string RelativePath { [DebuggerStepThrough] get { return _RelativePath; } }

        public string BasePath { [DebuggerStepThrough] get { return _BasePath; } }
    }
}
