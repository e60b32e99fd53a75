using System;

namespace DALRINOR.Common.Extensions.PCL
{
    public static class CloneExtensions
    {
        /// <summary>
        /// This extension method creates a new Version object
        /// from an existing one.
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static object Clone(this Version v)
        {
            // Version returns -1 for components that were never set, and its constructors reject
            // negative values, so the copy must use the same number of components.
            if (v.Build < 0)
            {
                return new Version(v.Major, v.Minor);
            }
            if (v.Revision < 0)
            {
                return new Version(v.Major, v.Minor, v.Build);
            }
            return new Version(v.Major, v.Minor, v.Build, v.Revision);
        }
    }
}
