using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Marks a property shown read-only by default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ReadOnlyAttribute : Attribute
    {
        public ReadOnlyAttribute(bool readOnly = true)
        {
            ReadOnly = readOnly;
        }

        public bool ReadOnly { get; }
    }
}
