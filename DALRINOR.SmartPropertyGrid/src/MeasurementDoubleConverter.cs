using System;
using System.ComponentModel;
using System.Globalization;

namespace DALRINOR.SmartPropertyGrid
{
    /// <summary>
    /// Shows a double measurement with thousands separators and at most four decimals, without
    /// trailing zeros (1234.5 shows as "1,234.5"), and reads such text back, separators included.
    /// </summary>
    public class MeasurementDoubleConverter : DoubleConverter
    {
        public const string MEASUREMENT_FORMAT = "#,##0.####";

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is double)
            {
                return ((double)value).ToString(MEASUREMENT_FORMAT, culture ?? CultureInfo.CurrentCulture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                return double.Parse(text.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, culture ?? CultureInfo.CurrentCulture);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
