using System.Globalization;

namespace DALRINOR.Common.Extensions.PCL.Properties
{
    /// <summary>
    /// The assembly's resource settings: Culture is the culture resource strings are looked up
    /// in (null: the current UI culture).
    /// </summary>
    internal class Resources
    {
        internal static CultureInfo Culture { get; set; }
    }
}
