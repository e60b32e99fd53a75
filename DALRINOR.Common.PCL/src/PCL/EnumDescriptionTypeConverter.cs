/*
 * Converts values of enum T to strings and back through PortableUtils' description lookups.
 * Conversions to or from any other type are left to EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace DALRINOR.Common.PCL
{
	/// <summary>
	/// This class allows us to use description attributes on
	/// enumerations in a friendlier way
	/// </summary>
	public class EnumDescriptionTypeConverter<T> : EnumConverter where T : struct
	{
		public EnumDescriptionTypeConverter()
			:
			base(typeof(T))
		{
		    // The struct constraint admits any value type, so a non-enum T is rejected here at
		    // runtime.
		    if (!typeof(T).GetTypeInfo().IsEnum)
		    {
                throw new InvalidOperationException("Specified Type Parameter '" + typeof(T).Name + "' is not an enumeration!");
		    }
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if(destinationType == typeof(string))
			{
				// The cast to T throws if value is not a boxed T.
				return PortableUtils.GetEnumDescription((T)value);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if(value is string)
			{
				return PortableUtils.GetEnumValueFromDescription<T>(value.ToString());
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
}
