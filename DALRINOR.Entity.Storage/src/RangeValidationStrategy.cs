/*
 * Builds RangeAttribute validations for Double, Int32 and DateTime custom fields, with each
 * field's bounds stored as an XML-serialized string array of minimum then maximum.
 * BuildAttributeViewModel(type) creates editable "Minimum" and "Maximum" properties. The overload
 * taking serialized arguments fills them through BuildAttribute. SerializeValidationViewModel
 * writes edited values back to XML, and BuildAttribute(type, model) builds the attribute straight
 * from the editors. Any other type throws NotImplementedException.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using DALRINOR.Common.PCL;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace DALRINOR.Entity.Storage
{
	public class RangeValidationStrategy : ValidationTypeStrategy
	{
		public const string ATTRIBUTE_TAG = "F091A01F-65CF-446F-93E5-63E6C8450BAA";

		/// <summary>
		/// Round trip from stored text to editors: the serialized bounds are parsed into a
		/// RangeAttribute and its Minimum and Maximum copied onto the matching properties.
		/// </summary>
		public override DynamicPropertyListBase BuildAttributeViewModel(Type imitationType, string serializedArguments)
		{
			DynamicPropertyListBase dynModel = BuildAttributeViewModel(imitationType);

			PropertyInstanceBase maxProp = dynModel.InstanceProperties.First(pib => pib.Name == "Maximum");
			PropertyInstanceBase minProp = dynModel.InstanceProperties.First(pib => pib.Name == "Minimum");

			RangeAttribute ra = (RangeAttribute)BuildAttribute(imitationType, serializedArguments);

			maxProp.ValueAsObject = ra.Maximum;
			minProp.ValueAsObject = ra.Minimum;

			return dynModel;
		}

		/// <summary>
		/// The array order min, max is the contract DeserializeArguments relies on; bounds 1 and 10
		/// become a string array "1", "10".
		/// </summary>
		public override string SerializeValidationViewModel(DynamicPropertyListBase model)
		{
			var propInstances = model.InstanceProperties;

			PropertyInstanceBase max = propInstances.First(pib => pib.PropertyName == "Maximum");
			PropertyInstanceBase min = propInstances.First(pib => pib.PropertyName == "Minimum");

			string[] args = new[] { min.ValueAsObject.ToString(), max.ValueAsObject.ToString() };

			XmlSerializer xs = new XmlSerializer(typeof(string[]));

			StringBuilder sb = new StringBuilder();
			using (XmlWriter ww = XmlWriter.Create(sb))
				xs.Serialize(ww, args);

			return sb.ToString();
		}

		/// <summary>
		/// Numeric bounds are parsed now via DeserializeArguments, while DateTime bounds stay
		/// strings for RangeAttribute to parse as DateTime.
		/// </summary>
		public override ValidationAttribute BuildAttribute(Type imitationType, string serializedArguments)
		{
			if (imitationType == typeof(Double))
			{
				double min, max;
				DeserializeArguments(serializedArguments, out min, out max);
				return new RangeAttribute(min, max);
			}

			if (imitationType == typeof(Int32))
			{
				Int32 min, max;
				DeserializeArguments(serializedArguments, out min, out max);
				return new RangeAttribute(min, max);
			}

			if (imitationType == typeof(DateTime))
			{
				String min, max;
				DeserializeArguments(serializedArguments, out min, out max);
				return new RangeAttribute(typeof(DateTime), min, max);
			}

			throw new NotImplementedException();
		}

		/// <summary>
		/// Reads the string array back and converts element 0 to min and element 1 to max with
		/// Convert.ChangeType under the current culture.
		/// </summary>
		private void DeserializeArguments<T>(string serializedArguments, out T min, out T max)
		{
			string[] args;

			XmlSerializer xs = new XmlSerializer(typeof(string[]));
			using (TextReader tw = new StringReader(serializedArguments))
				args = (string[])xs.Deserialize(tw);

			min = (T)Convert.ChangeType(args[0], typeof(T));
			max = (T)Convert.ChangeType(args[1], typeof(T));
		}

		/// <summary>
		/// Passes both bounds as text with the type, so RangeAttribute parses them when it
		/// validates rather than here.
		/// </summary>
		public override ValidationAttribute BuildAttribute(Type imitationType, DynamicPropertyListBase model)
		{
			var propInstances = model.InstanceProperties;

			PropertyInstanceBase max = propInstances.First(pib => pib.PropertyName == "Maximum");
			PropertyInstanceBase min = propInstances.First(pib => pib.PropertyName == "Minimum");

			return new RangeAttribute(imitationType, min.ValueAsObject.ToString(), max.ValueAsObject.ToString());
		}

		/// <summary>
		/// Each editor is a string field guarded by a Range spanning the whole type, so for Int32
		/// an entry above Int32.MaxValue fails validation.
		/// </summary>
		public override DynamicPropertyListBase BuildAttributeViewModel(Type imitationType)
		{
			var dynModel = new DynamicPropertyListBase(typeof(RangeAttribute).FullName, "", "Range Validation Arguments");
			var lstPro = new System.Collections.Generic.List<PropertyInstanceBase>();

			if (imitationType == typeof(double))
			{
				RangeAttribute rg = new RangeAttribute(Double.MinValue, Double.MaxValue);
				StringPropertyInstance max = new StringPropertyInstance("Maximum", "Maximum", "Maximum value of the custom field.", DALRINOR.Common.Extensions.PCL.ViewType.Default, 0, new ValidationAttribute[] { rg });
				StringPropertyInstance min = new StringPropertyInstance("Minimum", "Minimum", "Minimum value of the custom field.", DALRINOR.Common.Extensions.PCL.ViewType.Default, 0, new ValidationAttribute[] { rg });

				lstPro.Add(min);
				lstPro.Add(max);
			}
			else if (imitationType == typeof(int))
			{
				RangeAttribute rg = new RangeAttribute(Int32.MinValue, Int32.MaxValue);
				StringPropertyInstance max = new StringPropertyInstance("Maximum", "Maximum", "Maximum value of the custom field.", DALRINOR.Common.Extensions.PCL.ViewType.Default, 0, new ValidationAttribute[] { rg });
				StringPropertyInstance min = new StringPropertyInstance("Minimum", "Minimum", "Minimum value of the custom field.", DALRINOR.Common.Extensions.PCL.ViewType.Default, 0, new ValidationAttribute[] { rg });

				lstPro.Add(min);
				lstPro.Add(max);
			}
			else if (imitationType == typeof(DateTime))
			{
				Type tO = typeof(DateTime);

				// DateTime bounds are written as the current culture's text of DateTime.MinValue
				// and MaxValue, and these editors use the ShortDate view.
				RangeAttribute rg = new RangeAttribute(tO, DateTime.MinValue.ToString(), DateTime.MaxValue.ToString());
				StringPropertyInstance max = new StringPropertyInstance("Maximum", "Maximum", "Maximum value of the custom field.", DALRINOR.Common.Extensions.PCL.ViewType.ShortDate, 0, new ValidationAttribute[] { rg });
				StringPropertyInstance min = new StringPropertyInstance("Minimum", "Minimum", "Minimum value of the custom field.", DALRINOR.Common.Extensions.PCL.ViewType.ShortDate, 0, new ValidationAttribute[] { rg });

				lstPro.Add(min);
				lstPro.Add(max);
			}
			else
				throw new NotImplementedException();

			// Minimum is always added before Maximum, so editors list them in that order.
			dynModel.InstanceProperties = lstPro;

			return dynModel;
		}
	}
}
