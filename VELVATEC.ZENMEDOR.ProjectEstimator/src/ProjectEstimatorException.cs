/*
 * Defines an exception type for this assembly that falls back to a fixed default message when none
 * is given.
 */
using System;

namespace VELVATEC.ZENMEDOR.ProjectEstimator
{
    class ProjectEstimatorException : Exception
    {
        private static string _DefaultMessage = "An unspecified VELVATEC.ZENMEDOR.ProjectEstimator exception has occured";

        /// <summary>
        /// Each overload chains to the message-and-inner constructor, passing null when no inner
        /// exception is supplied.
        /// </summary>
        public ProjectEstimatorException() : this(_DefaultMessage, null) { }
        public ProjectEstimatorException(string message) : this(message, null) { }
        public ProjectEstimatorException(string message, Exception innerException) : base(message, innerException) { }
    }
}
