/*
 * Turns the setting properties of an ISettingsContainer into one string and back. Types marked
 * with DataContractAttribute go through Json.NET as a whole object. Any other type is written as
 * name, PROP_VALUE_DELIMETER, value pairs joined by DELIMETER, with each value from the property's
 * SettingAttribute ValueConverter or else from ToString. LoadFromString reads that same shape and
 * sets the properties on the container it is given.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;
using DALRINOR.Common.Extensions.PCL;
using Newtonsoft.Json;

namespace DALRINOR.Common.PCL
{
	/// <summary>
	/// Settings utils.
	/// </summary>
	public static class SettingsUtils
	{
		const string DELIMETER = "$:@#";
		const string PROP_VALUE_DELIMETER = "$$$";

		/// <summary>
		/// Saves to string.
		/// </summary>
		/// <returns>The to string.</returns>
		/// <param name="container">Container.</param>
		public static string SaveToString(ISettingsContainer container)
		{
			var props = container.GetType().GetSettingProperties();
			var typeInfo = container.GetType().GetTypeInfo();

            // A DataContract type skips the per-property format and is stored as the JSON of the
            // whole container.
            if (typeInfo.GetCustomAttribute(typeof(DataContractAttribute)) is DataContractAttribute)
            {
                return JsonConvert.SerializeObject(container);
            }

			var result = "";
			foreach (PropertyInfo prop in props)
			{
				var obj = prop.GetValue(container);
				string converted;

				SettingAttribute att;
				prop.IsSetting(out att);

				if (att.ValueConverter != null)
				{
					converted = att.ValueConverter.Convert(obj);
				}
				else
				{
					// Without a converter the value's own ToString is stored, and a null value
					// is stored as empty text.
					converted = obj?.ToString() ?? "";
				}

				// With properties A=1 and B=x, this builds "A$$$1$:@#B$$$x$:@#", and the last
				// DELIMETER is then cut off, leaving "A$$$1$:@#B$$$x".
				result += prop.Name + PROP_VALUE_DELIMETER + converted + DELIMETER;
			}

			// When no setting property is found, the empty result is returned as is, with nothing
			// to trim.
			if (result.Length == 0)
			{
				return result;
			}

			return result.Substring(0, result.Length - DELIMETER.Length);
		}

		/// <summary>
		/// Loads from string.
		/// </summary>
		/// <param name="container">Container.</param>
		/// <param name="data">Data.</param>
		public static void LoadFromString(ISettingsContainer container, string data)
		{
			var typeInfo = container.GetType().GetTypeInfo();

            if (typeInfo.GetCustomAttribute(typeof(DataContractAttribute)) is DataContractAttribute)
            {
                // The JSON is read into a new instance, and each setting property is copied onto
                // the given container, so the caller's object is updated rather than replaced.
                var importedContainer = (ISettingsContainer)JsonConvert.DeserializeObject(data, container.GetType());
                var props = container.GetType().GetSettingProperties();
                foreach (var prop in props)
                {
                    prop.SetValue(container, prop.GetValue(importedContainer));
                }
                return;
            }

			var type = container.GetType();

			var properties = data.Split(new string[] { DELIMETER }, StringSplitOptions.None);
			foreach (var prop in properties)
			{
				var propAttBk = prop.Split(new string[] { PROP_VALUE_DELIMETER }, StringSplitOptions.None);
				// Pieces with no PROP_VALUE_DELIMETER are skipped, such as the single empty piece
				// from empty data.
				if (propAttBk.Length < 2)
				{
					continue;
				}
				var name = propAttBk[0];
				var stringAtt = propAttBk[1];
				var info = type.GetRuntimeProperty(name);

				SettingAttribute att;
				// Names the type does not have, or properties that are not settings, are ignored.
				if (info != null && info.IsSetting(out att))
				{
					object obj;
					if (att.ValueConverter != null)
					{
						obj = att.ValueConverter.ConvertBack(stringAtt, info.PropertyType);
					}
					else
					{
						// Without a converter, the stored text is turned into the property's type
						// by Convert.ChangeType.
						obj = Convert.ChangeType(stringAtt, info.PropertyType);
					}

					info.SetValue(container, obj);
				}
			}
		}
	}
}
