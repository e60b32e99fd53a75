using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Gives a type its icon: Icon is the key of a resource string of ResourceType whose value is
    /// the file name of the embedded icon or png.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class IconAttribute : Attribute
    {
        public IconAttribute(Type resourceType, string icon)
        {
            ResourceType = resourceType;
            Icon = icon;
        }

        public Type ResourceType { get; }
        public string Icon { get; }
    }
}
