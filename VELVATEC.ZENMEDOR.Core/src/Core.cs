/*
 * Holds file-extension strings, each with its leading dot, and an exception type whose
 * constructors all pass through to the two-argument base constructor.
 */
using System;

namespace VELVATEC.ZENMEDOR.Core
{
    public static class ZENMEDORFileExtension
    {
        public static String ZenmedorWebContract = ".merlwebcontract";
        public static String Zenmedor5Contract = ".zenmedor5contract";
        public static String ZenmedorContract = ".merlcontract";
        public static String Zenmedor5Estimate = ".zenmedor5estimate";
        public static String ZenmedorEstimate = ".merlestimate";
        public static String FieldMgrExport = ".dat";
        public static String TrnsPortExport = ".xml";
        public static String RoadConductorJob = ".rcj";
    }

    public class CoreException : Exception
    {
        /// <summary>
        /// Uses the static default message, which is initialised before any instance is built, so
        /// the message is never null here.
        /// </summary>
        public CoreException()
            : this(_DefaultMessage, null)
        {
        }

        /// <summary>
        /// Passes a null inner exception, so InnerException stays null.
        /// </summary>
        public CoreException(String message)
            : this(message, null)
        {
        }

        public CoreException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        private static String _DefaultMessage = "An unspecified VELVATEC.ZENMEDOR.Core exception has occured";
    }
}
