using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Chooses the editor of a property, how it is added to the grid, and its height in rows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ViewAttribute : Attribute
    {
        public ViewAttribute(ViewType view, PropertyGridAppendRule xAppend, double heightMultiplier)
        {
            View = view;
            XAppend = xAppend;
            HeightMultiplier = heightMultiplier;
        }

        public ViewType View { get; }
        public PropertyGridAppendRule XAppend { get; }
        public double HeightMultiplier { get; }
    }
}
