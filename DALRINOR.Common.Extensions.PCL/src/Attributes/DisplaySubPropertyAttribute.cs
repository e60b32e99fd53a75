using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Shows one property of this property's value as a row of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class DisplaySubPropertyAttribute : Attribute
    {
        public DisplaySubPropertyAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }
}
