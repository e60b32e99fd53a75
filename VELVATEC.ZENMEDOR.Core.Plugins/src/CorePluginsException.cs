/*
 * Exception type for this plugins library; every constructor chains to the base constructor taking
 * a message and an inner exception.
 */
using System;

namespace VELVATEC.ZENMEDOR.Core.Plugins
{
  public class CorePluginsException : Exception
  {
    static private string _DefaultMessage = "An unspecified VELVATEC.ZENMEDOR.Core.Plugins exception has occured";
    /// <summary>
    /// With no arguments, the shared default message is used and no inner exception is recorded.
    /// </summary>
    public CorePluginsException() : this(_DefaultMessage, null) { }
    public CorePluginsException(string message) : this(message, null) { }
    public CorePluginsException(string message, Exception innerException) : base(message, innerException) { }
  }
}
