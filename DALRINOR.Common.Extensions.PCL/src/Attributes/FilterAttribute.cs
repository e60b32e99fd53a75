using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Gives the custom filter applied to a property's choices.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FilterAttribute : Attribute
    {
        public FilterAttribute(string customFilter)
        {
            CustomFilter = customFilter;
        }

        public string CustomFilter { get; }
    }
}
