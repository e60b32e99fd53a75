using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Says whether a collection property is edited in a form of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ViewFormAttribute : Attribute
    {
        public ViewFormAttribute(bool show)
        {
            Show = show;
        }

        public bool Show { get; }
    }
}
