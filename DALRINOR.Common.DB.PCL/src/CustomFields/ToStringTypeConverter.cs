namespace DALRINOR.Common.DB.PCL.CustomFields
{
	using System;
	using System.ComponentModel;
	using System.Globalization;

	/// <summary>
	/// Utility class that converts a type for editing values of types.
	/// </summary>
	public class ToStringTypeConverter : TypeConverter
	{
		/// <summary>
		/// Can the type being converted be converted to the type we're converting to?
		/// </summary>
		/// <param name="context">the context</param>
		/// <param name="destinationType">the destination</param>
		/// <returns>true if the value can be converted</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// Adds string to whatever conversions the base converter already supports.
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Convert a value in context of the type to a string
		/// </summary>
		/// <param name="context">context for the conversion</param>
		/// <param name="culture">culture for the conversion</param>
		/// <param name="value">the value to convert</param>
		/// <param name="destinationType">the type to convert to</param>
		/// <returns>the value</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// Any value becomes text through its own ToString; culture and context are
				// ignored, so a LookupValue shows its description. A null value throws
				// NullReferenceException.
				return value.ToString();
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
