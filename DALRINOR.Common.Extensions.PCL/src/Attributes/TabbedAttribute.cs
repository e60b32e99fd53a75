using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Marks a property that is shown on a tab of its own rather than among the other rows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TabbedAttribute : Attribute
    {
        public TabbedAttribute(bool isTabbed = true)
        {
            IsTabbed = isTabbed;
        }

        public bool IsTabbed { get; }
    }
}
