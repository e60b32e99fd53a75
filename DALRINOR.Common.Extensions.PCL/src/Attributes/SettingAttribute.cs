using System;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Marks a property that is saved and loaded as a setting. valueConverterType, when given, is
    /// an IStringValueConverter with a parameterless constructor that turns the value into text and
    /// back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SettingAttribute : Attribute
    {
        public SettingAttribute(bool isSetting = true, Type valueConverterType = null)
        {
            IsSetting = isSetting;
            if (valueConverterType != null)
            {
                ValueConverter = (IStringValueConverter)Activator.CreateInstance(valueConverterType);
            }
        }

        public bool IsSetting { get; }
        public IStringValueConverter ValueConverter { get; }
    }
}
