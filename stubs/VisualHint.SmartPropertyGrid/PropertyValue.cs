// Stand-in for the VisualHint SmartPropertyGrid library: the value of a grid row, either bound to
// a property of an object (read and written through its PropertyDescriptor) or held by the grid
// itself ("managed"), with its attributes, displayed strings, validator and image.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace VisualHint.SmartPropertyGrid
{
    public class PropertyValue
    {
        [Flags]
        public enum ValueValidationResult
        {
            Ok = 0,
            InvalidInputError = 1,
            /// <summary>The input was refused by the value's validator (also an invalid input).</summary>
            ValidatorFailed = 3,
            PropertyUpdateFail = 8,
        }

        private readonly Property _Owner;
        private readonly object _Container;
        private readonly PropertyDescriptor _Descriptor;
        private readonly Type _ManagedType;
        private object _ManagedValue;
        private readonly List<Attribute> _Attributes = new List<Attribute>();
        private string[] _DisplayedValues;
        private bool _DisplayedValuesFromAttribute = true;

        private PropertyValue(Property owner, object container, PropertyDescriptor descriptor, Type managedType, object managedValue, Attribute[] attributes)
        {
            _Owner = owner;
            _Container = container;
            _Descriptor = descriptor;
            _ManagedType = managedType;
            _ManagedValue = managedValue;
            if (attributes != null)
                _Attributes.AddRange(attributes.Where(a => a != null));
        }

        internal static PropertyValue Bound(Property owner, object container, string propertyName, Attribute[] attributes)
        {
            if (container == null)
                throw new ArgumentNullException(nameof(container), "No object to bind the property '" + propertyName + "' to.");
            var descriptor = TypeDescriptor.GetProperties(container)[propertyName];
            if (descriptor == null)
                throw new ArgumentException("'" + container.GetType().Name + "' has no property '" + propertyName + "'.", nameof(propertyName));
            return new PropertyValue(owner, container, descriptor, null, null, attributes);
        }

        internal static PropertyValue Managed(Property owner, Type type, object value, Attribute[] attributes)
        {
            return new PropertyValue(owner, null, null, type, value, attributes);
        }

        /// <summary>The object the value is bound to; null for a value the grid holds itself.</summary>
        public object TargetInstance => _Container;
        internal PropertyDescriptor Descriptor => _Descriptor;
        internal Property Owner => _Owner;

        public PropertyValidatorBase Validator { get; set; }

        public bool ReadOnly { get; set; }

        public Type UnderlyingType => _Descriptor != null ? _Descriptor.PropertyType : _ManagedType;

        public string DisplayName => _Owner.DisplayName;

        public PropertyGrid.ImageSources ImageSource { get; set; }

        public Image Image { get; set; }

        public Size ImageSize { get; set; }

        internal bool IsReadOnly => ReadOnly || (_Descriptor != null && _Descriptor.IsReadOnly);

        public object GetValue()
        {
            return _Descriptor != null ? _Descriptor.GetValue(_Container) : _ManagedValue;
        }

        public void SetValue(object value)
        {
            if (_Descriptor != null)
                _Descriptor.SetValue(_Container, value);
            else
                _ManagedValue = value;
            _Owner.Grid.StructureChanged();
        }

        public void SetAttribute(Attribute attribute)
        {
            _Attributes.RemoveAll(a => a.GetType() == attribute.GetType());
            _Attributes.Add(attribute);
            _Owner.Grid.StructureChanged();
        }

        public void DeleteAttribute(Attribute attribute)
        {
            _Attributes.Remove(attribute);
            _Owner.Grid.StructureChanged();
        }

        internal T GetAttribute<T>() where T : Attribute
        {
            var own = _Attributes.OfType<T>().LastOrDefault();
            if (own != null || _Descriptor == null)
                return own;
            return _Descriptor.Attributes.OfType<T>().FirstOrDefault();
        }

        /// <summary>Sets the strings shown for the values (for a bool: the true text, then the false text).</summary>
        public void ResetDisplayedValues(params string[] displayedValues)
        {
            _DisplayedValues = displayedValues;
            _DisplayedValuesFromAttribute = false;
            _Owner.Grid.StructureChanged();
        }

        /// <summary>Drops the strings set before, so they are taken again from the value's attributes.</summary>
        public void ResetDisplayedValues(PropertyGrid.ResetDisplayedValuesTriggerMode triggerMode)
        {
            _DisplayedValues = null;
            _DisplayedValuesFromAttribute = true;
            _Owner.Grid.StructureChanged();
        }

        /// <summary>The choices offered for this value: objects to pick and the text shown for each.</summary>
        internal IList<KeyValuePair<object, string>> GetChoices()
        {
            var type = UnderlyingType;
            var baseType = type == null ? null : (Nullable.GetUnderlyingType(type) ?? type);
            var attr = _DisplayedValuesFromAttribute ? GetAttribute<PropertyValueDisplayedAsAttribute>() : null;
            var result = new List<KeyValuePair<object, string>>();
            if (baseType == typeof(bool))
            {
                var texts = _DisplayedValues ?? attr?.Values.Cast<object>().Select(o => Convert.ToString(o)).ToArray();
                if (texts == null || texts.Length < 2)
                    texts = new[] { bool.TrueString, bool.FalseString };
                result.Add(new KeyValuePair<object, string>(true, texts[0]));
                result.Add(new KeyValuePair<object, string>(false, texts[1]));
            }
            else if (baseType != null && baseType.IsEnum)
            {
                var values = Enum.GetValues(baseType).Cast<object>().ToArray();
                var texts = _DisplayedValues ?? attr?.Values.Cast<object>().Select(o => Convert.ToString(o)).ToArray();
                for (int i = 0; i < values.Length; i++)
                    result.Add(new KeyValuePair<object, string>(values[i], texts != null && i < texts.Length ? texts[i] : values[i].ToString()));
            }
            else if (_DisplayedValues != null)
            {
                foreach (var text in _DisplayedValues)
                    result.Add(new KeyValuePair<object, string>(text, text));
            }
            else if (attr != null)
            {
                foreach (var item in attr.Values)
                    result.Add(new KeyValuePair<object, string>(item, Convert.ToString(item)));
            }
            return result;
        }

        internal TypeConverter GetConverter()
        {
            var tc = _Attributes.OfType<TypeConverterAttribute>().LastOrDefault();
            if (tc != null)
            {
                var type = Type.GetType(tc.ConverterTypeName);
                if (type != null)
                    return (TypeConverter)Activator.CreateInstance(type);
            }
            if (_Descriptor != null)
                return _Descriptor.Converter;
            return _ManagedType != null ? TypeDescriptor.GetConverter(_ManagedType) : null;
        }

        internal string ToDisplayString(object value)
        {
            if (value == null)
                return string.Empty;
            var choices = GetChoices();
            foreach (var choice in choices)
                if (Equals(choice.Key, value))
                    return choice.Value;
            if (_Owner.Look is PropertyDateTimeLook dateLook && value is DateTime date)
                return date.ToString(dateLook.Format);
            try
            {
                var converter = GetConverter();
                if (converter != null && converter.CanConvertTo(typeof(string)))
                    return converter.ConvertToString(value);
            }
            catch (Exception)
            {
            }
            return value.ToString();
        }

        /// <summary>Turns typed or picked text into a value of the underlying type.</summary>
        internal object FromDisplayString(string text)
        {
            foreach (var choice in GetChoices())
                if (choice.Value == text)
                    return choice.Key;
            var type = UnderlyingType;
            if (type == typeof(string) || type == typeof(object))
                return text;
            if (string.IsNullOrEmpty(text) && (!type.IsValueType || Nullable.GetUnderlyingType(type) != null))
                return null;
            if (_Owner.Look is PropertyDateTimeLook dateLook && (Nullable.GetUnderlyingType(type) ?? type) == typeof(DateTime))
            {
                if (DateTime.TryParseExact(text, dateLook.Format, null, System.Globalization.DateTimeStyles.None, out var exact))
                    return exact;
            }
            var converter = GetConverter();
            return converter.ConvertFromString(text);
        }

        public string DisplayString
        {
            get
            {
                var text = ToDisplayString(GetValue());
                foreach (var unit in _Owner.UnitValues)
                    text += " " + unit.ToDisplayString(unit.GetValue());
                return text;
            }
        }

        /// <summary>Runs the validator on a value; on failure, invalidPropEnum points at this value's row.</summary>
        public bool ValidateValue(object value, out PropertyEnumerator invalidPropEnum)
        {
            invalidPropEnum = _Owner.Grid.EnumeratorFor(_Owner);
            if (Validator == null)
                return true;
            return Validator.Check(invalidPropEnum, value, false);
        }
    }
}
