/*
 * Converts loosely typed values, such as database fields that may be null or DBNull, into strings,
 * numbers and booleans, and builds a sort string from property attributes. The conversions start
 * from ToSafeString, which turns null and DBNull into an empty string, so the numeric and boolean
 * checks work on text. IsNumeric<T> with an out value parses that text with the TryParse of the
 * requested type. The other object and PropertyInfo IsNumeric overloads call into it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

namespace DALRINOR.Common.Extensions.PCL
{
	public static class ObjectExtensions
	{
		public static bool IsNumeric<T>(this object obj, out T value) where T : struct
		{
			var type = typeof(T);
			var isNumeric = false;
			object convertValue = null;
			if (type == typeof(SByte))
			{
				SByte x;
				isNumeric = SByte.TryParse(obj.ToSafeString(), out x);
				convertValue = x;
			}
			else if (type == typeof(Byte))
			{
				Byte x;
				isNumeric = Byte.TryParse(obj.ToSafeString(), out x);
				convertValue = x;
			}
			else if (type == typeof(Char))
			{
				Char x;
				isNumeric = Char.TryParse(obj.ToSafeString(), out x);
				convertValue = x;
			}
			else if (type == typeof(Int16))
			{
				Int16 x;
				isNumeric = Int16.TryParse(obj.ToSafeString(), out x);
				convertValue = x;
			}
			else if (type == typeof(UInt16))
			{
				UInt16 x;
				isNumeric = UInt16.TryParse(obj.ToSafeString(), out x);
				convertValue = x;
			}
			else if (type == typeof(Int32))
			{
				Int32 x;
				isNumeric = Int32.TryParse(obj.ToSafeString(), out x);
				convertValue = x;
			}
			else if (type == typeof(UInt32))
			{
				UInt32 x;
				isNumeric = UInt32.TryParse(obj.ToSafeString(), out x);
				convertValue = x;
			}
			else if (type == typeof(Int64))
			{
				Int64 x;
				isNumeric = Int64.TryParse(obj.ToSafeString(), out x);
				convertValue = x;
			}
			else if (type == typeof(UInt64))
			{
				UInt64 x;
				isNumeric = UInt64.TryParse(obj.ToSafeString(), out x);
				convertValue = x;
			}
			else if (type == typeof(Single))
			{
				Single x;
				isNumeric = Single.TryParse(obj.ToSafeString(), out x);
				convertValue = x;
			}
			else if (type == typeof(Double))
			{
				Double x;
				isNumeric = Double.TryParse(obj.ToSafeString(), out x);
				convertValue = x;
			}
			else if (type == typeof(Decimal))
			{
				Decimal x;
				isNumeric = Decimal.TryParse(obj.ToSafeString(), out x);
				convertValue = x;
			}
			else
			{
				// Only the twelve types tested above are accepted. Any other struct, such as bool,
				// throws here instead of returning false.
				throw new System.ArgumentException("Specified type argument '" +
					type.Name + "' is not a numeric Type.");
			}
			// On failure value is default(T), e.g. 0 for int, so callers must check the return
			// value rather than value.
			if (isNumeric)
				value = (T)convertValue;
			else
				value = default(T);
			return isNumeric;
		}

		public static bool IsNumeric(this PropertyInfo propInfo)
		{
			var tInfo = propInfo.PropertyType.GetTypeInfo();
			bool isNumeric = false;

			if( tInfo.IsValueType )
			{
				var pType = propInfo.PropertyType;
				// The property's default value, e.g. 0 for an int property, is turned into text
				// and tried against each parser in turn until one succeeds.
				var val = Activator.CreateInstance (pType);

				isNumeric = val.IsNumeric<SByte> ();
				if( !isNumeric )
					isNumeric = val.IsNumeric<Byte> ();
				if( !isNumeric )
					isNumeric = val.IsNumeric<Char> ();
				if( !isNumeric )
					isNumeric = val.IsNumeric<Int16> ();
				if( !isNumeric )
					isNumeric = val.IsNumeric<UInt16> ();
				if( !isNumeric )
					isNumeric = val.IsNumeric<Int32> ();
				if( !isNumeric )
					isNumeric = val.IsNumeric<UInt32> ();
				if( !isNumeric )
					isNumeric = val.IsNumeric<Int64> ();
				if( !isNumeric )
					isNumeric = val.IsNumeric<UInt64> ();
				if( !isNumeric )
					isNumeric = val.IsNumeric<Single> ();
				if( !isNumeric )
					isNumeric = val.IsNumeric<Double> ();
				if( !isNumeric )
					isNumeric = val.IsNumeric<Decimal> ();
			}

			return isNumeric;
		}

		public static bool IsNumeric<T>(this object obj) where T : struct
		{
			T value;
			// null and DBNull give false here without parsing, whereas the out overload would
			// parse them as empty text.
			return (obj != null && !(obj is DBNull)) ? IsNumeric<T> (obj, out value) : false;
		}

		public static string ToSafeString(this object obj)
		{
			return obj is DBNull ? string.Empty : (obj ?? string.Empty).ToString();
		}

		public static T ToValueOrDefault<T>(this object obj)
		{
			object newObj = obj;

			if(typeof(T) == typeof(string))
			{
				newObj = obj.ToSafeString();
			}

			// DBNull and null both become default(T). For example, a DBNull field read as int
			// yields 0, and for string, null has already become an empty string above.
			object retObj = (newObj is DBNull) ? default(T) : newObj ?? default(T);

			if(typeof(T) == typeof(bool))
			{
				// Bool targets go through ToBool, so text such as "yes" or "1" converts, not only
				// a boxed bool.
				retObj = retObj.ToBool();
			}

			return (T)retObj;
		}

		public static bool ToBool(this object obj)
		{
			var ret = false;
			var val = obj.ToSafeString().ToLower();

			// Matching is done on lower-cased text, so "True" and "ON" count. Empty text, which is
			// what null or DBNull become, gives false.
			switch(val)
			{
				case "":
				case "0":
				case "false":
				case "no":
				case "off":
					ret = false;
				break;
				case "1":
				case "true":
				case "yes":
				case "on":
					ret = true;
				break;
				default:
					// With one string argument the constructor taking only the member name is
					// chosen, so the message reads "NotImplementedException: ToBool".
					throw new NotImplementedExceptionEx("ToBool");
			}

			return ret;
		}

		public static string ToSortingForDVG(this Type type)
		{
			var sb = new System.Text.StringBuilder();
			// Only properties carrying SortAttribute take part, ordered by that attribute's
			// Priority.
			var attrs = type.GetRuntimeProperties().Where(prop => prop.HasAttribute<SortAttribute>()).OrderBy(prop => prop.GetCustomAttribute<SortAttribute>().Priority);
			foreach(var attr in attrs)
			{
				var sort = attr.GetCustomAttribute<SortAttribute> ();
				var sortingAbbreviation = PropertyInfoExtensionMethods.GetEnumAttribute<AbbreviationAttribute, ListSortDirection> (sort.Sorting).Abbreviation;
				sb.Append (attr.DisplayName()).Append(" ").Append(sortingAbbreviation).Append(", ");
			}

			// Each entry ends in ", ", so the last two characters are cut off. With no sorted
			// properties the result is an empty string.
			if (sb.Length > 2)
			{
				sb.Remove (sb.Length - 2, 2);
			}

			return sb.ToString ();
		}
	}
}
