using System;
using System.Collections.Generic;

namespace DALRINOR.Common.PCL.UtilityTypes
{
    /// <summary>
    /// Compares strings ignoring case (ordinal), for example file paths.
    /// </summary>
    public class CaselessStringComparer : IEqualityComparer<string>, IComparer<string>
    {
        public bool Equals(string x, string y)
        {
            return string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(string obj)
        {
            // Null hashes to 0, which agrees with Equals treating two nulls as equal.
            return obj == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
        }

        public int Compare(string x, string y)
        {
            // Null sorts before any string, and two nulls compare equal.
            return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }
    }
}
