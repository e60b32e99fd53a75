using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Marks a property shown in the brief (summary) list of its items.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IncludeInBriefListAttribute : Attribute
    {
        public IncludeInBriefListAttribute(bool includeInBriefList = true)
        {
            IncludeInBriefList = includeInBriefList;
        }

        public bool IncludeInBriefList { get; }
    }
}
