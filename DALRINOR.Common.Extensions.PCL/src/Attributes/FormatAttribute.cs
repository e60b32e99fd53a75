using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Says whether a property's value is shown formatted (for example as a measurement).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FormatAttribute : Attribute
    {
        public FormatAttribute(bool applyFormatting)
        {
            ApplyFormatting = applyFormatting;
        }

        public bool ApplyFormatting { get; }
    }
}
