using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Names the property this one is shown under; Index orders several children of one parent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ParentAttribute : Attribute
    {
        public ParentAttribute(string parent, int index = 0)
        {
            Parent = parent;
            Index = index;
        }

        public string Parent { get; }
        public int Index { get; }
    }
}
