using System;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// An error of the program itself (start, plugins, main window).
    /// </summary>
    public class ZENMEDORException : Exception
    {
        public ZENMEDORException(string message)
            : base(message)
        {
        }

        public ZENMEDORException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
