/*
 * Converts string length validation settings between three forms: an editable view model with
 * Minimum and Maximum fields, an XML string array, and a StringLengthAttribute.
 * BuildAttributeViewModel creates the empty fields. SerializeValidationViewModel writes their
 * values as XML, and BuildAttribute turns either that XML or the view model into the attribute.
 * The overload of BuildAttributeViewModel that takes serialized arguments goes through
 * BuildAttribute, so every round trip relies on the XML layout that DeserializeArguments reads.
 */
using DALRINOR.Common.PCL;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using DALRINOR.Common.Extensions.PCL;


namespace DALRINOR.Entity.Storage
{
	public class StringLengthValidationStrategy : ValidationTypeStrategy
	{
		#region Constants
		public const string ATTRIBUTE_TAG = "B7780129-E707-4728-9E99-3A343B41FF54";
		/// <summary>
		/// These names serve both as field labels and as the keys the other methods use to find the
		/// two fields in a view model.
		/// </summary>
		public string MaximumProperty { get; } = "Maximum";
		public string MinimumProperty { get; } = "Minimum";

		#endregion
		public StringLengthValidationStrategy()
		{ }


		#region View Model
		public override DynamicPropertyListBase BuildAttributeViewModel(Type imitationType)
		{
			DynamicPropertyListBase dynamicProperty = new DynamicPropertyListBase(typeof(RangeAttribute).FullName, String.Empty, "Range Validation Arguments");

			List<PropertyInstanceBase> instances = new List<PropertyInstanceBase>();
			// Both fields share this one RangeAttribute instance, so each entered value must lie
			// between 0 and Int32.MaxValue.
			RangeAttribute attr = new RangeAttribute(0, Int32.MaxValue);
			StringPropertyInstance maxProperty = new StringPropertyInstance(
				propertyName: MaximumProperty,
				label: MaximumProperty,
				description: "Maximum length of a string value.",
				editor: ViewType.TextBox,
				order: 0,
				validators: new List<ValidationAttribute>() { attr },
				heightMultiplier:3.0
			);

			StringPropertyInstance minProperty = new StringPropertyInstance(
				propertyName: MinimumProperty,
				label: MinimumProperty,
				description: "Minimum length of a string value.",
				editor: ViewType.TextBox,
				order: 0,
				validators: new List<ValidationAttribute>() { attr },
				heightMultiplier:3.0
			);


			// Lookups elsewhere find the fields by name, not by their position in this list.
			instances.Add(minProperty);
			instances.Add(maxProperty);
			dynamicProperty.InstanceProperties = instances;

			return dynamicProperty;
		}
		public override DynamicPropertyListBase BuildAttributeViewModel(Type imitationType, string serializedArguments)
		{
			DynamicPropertyListBase model = BuildAttributeViewModel(imitationType);

			// First throws InvalidOperationException if no field has the given name.
			PropertyInstanceBase maxProperty = model.InstanceProperties.First(pib => pib.Name == MaximumProperty);
			PropertyInstanceBase minProperty = model.InstanceProperties.First(pib => pib.Name == MinimumProperty);

			// This reuses the XML parsing in BuildAttribute, so malformed arguments fail here
			// before either field is filled.
			StringLengthAttribute attr = (StringLengthAttribute)BuildAttribute(imitationType, serializedArguments);
			maxProperty.ValueAsObject = attr.MaximumLength;
			minProperty.ValueAsObject = attr.MinimumLength;

			return model;
		}


		#endregion

		#region Serialize / Deserialize
		public override String SerializeValidationViewModel(DynamicPropertyListBase model)
		{
			IEnumerable<PropertyInstanceBase> modelProperties = model.InstanceProperties;
			PropertyInstanceBase maxProperty = modelProperties.First(pib => pib.PropertyName == MaximumProperty);
			PropertyInstanceBase minProperty = modelProperties.First(pib => pib.PropertyName == MinimumProperty);

			// Minimum is written first and Maximum second, and DeserializeArguments reads them
			// back by position. A null field value makes ToString throw.
			string[] arguments = new string[] { minProperty.ValueAsObject.ToString(), maxProperty.ValueAsObject.ToString() };
			XmlSerializer xmls = new XmlSerializer(typeof(string[]));

			StringBuilder builder = new StringBuilder();
			// Disposing the writer at the end of the using block flushes its output into the
			// builder, so ToString has to come after the block.
			using (XmlWriter writer = XmlWriter.Create(builder))
			{
				xmls.Serialize(writer, arguments);
			}

			return builder.ToString();
		}
		void DeserializeArguments(string serializedArguments, out int min, out int max)
		{
			string[] arguments;
			XmlSerializer xmls = new XmlSerializer(typeof(string[]));
			using (TextReader reader = new StringReader(serializedArguments))
			{
				arguments = (string[])xmls.Deserialize(reader);
			}

			// Each element must parse as an int: text such as "abc" throws FormatException, and an
			// array with fewer than two elements throws IndexOutOfRangeException.
			min = (int)Convert.ChangeType(arguments[0], typeof(int));
			max = (int)Convert.ChangeType(arguments[1], typeof(int));

		}
		#endregion
		public override ValidationAttribute BuildAttribute(Type imitationType, string serializedArguments)
		{
			int min, max;
			DeserializeArguments(serializedArguments, out min, out max);

			// For the arguments "5" and "20", this yields MaximumLength 20 and MinimumLength 5.
			return new StringLengthAttribute(max) { MinimumLength = min };
		}
		public override ValidationAttribute BuildAttribute(Type imitationType, DynamicPropertyListBase model)
		{
			IEnumerable<PropertyInstanceBase> properties = model.InstanceProperties;
			PropertyInstanceBase maxProperty = properties.First(pib => pib.PropertyName == MaximumProperty);
			PropertyInstanceBase minProperty = properties.First(pib => pib.PropertyName == MinimumProperty);

			// Convert.ToInt32 accepts a field value that is either a boxed number or numeric text
			// such as "20".
			ValidationAttribute attr = new StringLengthAttribute(Convert.ToInt32(maxProperty.ValueAsObject)) { MinimumLength = Convert.ToInt32(minProperty.ValueAsObject) };
			return attr;
		}

	}
}
