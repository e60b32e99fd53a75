using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Marks a property whose value must not repeat among the items of its list.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UniqueAttribute : Attribute
    {
    }
}
