/*
 * A type converter that turns values into strings by calling their own ToString. Every other
 * target type is handed to the base TypeConverter.
 */
using System.ComponentModel;
using System.Globalization;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
    public class ToStringTypeConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            // Reports string as a convertible target whatever the value's type. Checks for other
            // targets fall back to the base implementation.
            return destinationType == typeof(string) ? true : base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            if (destinationType == typeof(string))
                return value.ToString();
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
