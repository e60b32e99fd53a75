using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Shows the member PropertyName of this property's value instead of the value itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DisplayValueAttribute : Attribute
    {
        public DisplayValueAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }
}
