/*
 * Wraps an existing property descriptor so that its display name, description and category come
 * from a resource table read through ResourceManager. Values, type, converter, read-only state,
 * change events and equality pass straight to the wrapped descriptor. Each localized getter scans
 * the wrapped descriptor's attributes for GlobalizedPropertyAttribute. Without one, it falls back
 * to a table named after the component type and a key derived from the display name. A new
 * ResourceManager over the component type's assembly is built on every access, and nothing is
 * cached between calls.
 */
using System;
using System.Text;
using System.Reflection;
using System.Resources;
using System.ComponentModel;
using DALRINOR.Common.PCL;

namespace DALRINOR.Common.PCL
{
    public class GlobalizedPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Source of every non-localized member, and of the DisplayName from which the default
        /// resource keys are derived.
        /// </summary>
        private readonly PropertyDescriptor _BasePropertyDescriptor;
        private string _LocalizedDescription = String.Empty;
        private string _LocalizedName = String.Empty;

        /// <summary>
        /// Passing the base descriptor to the base constructor copies its name and attributes into
        /// this PropertyDescriptor.
        /// </summary>
        public GlobalizedPropertyDescriptor(PropertyDescriptor basePropertyDescriptor): base(basePropertyDescriptor)
        {
            _BasePropertyDescriptor = basePropertyDescriptor;
        }

        public override AttributeCollection Attributes
        {
            get
            {
                return _BasePropertyDescriptor.Attributes;
            }
        }

        public override String Category
        {
            get
            {
                var table = String.Empty;
                var description = String.Empty;

                foreach (var attribute in _BasePropertyDescriptor.Attributes)
                {
                    // Exact type comparison, so an attribute of a class derived from
                    // GlobalizedPropertyAttribute is not picked up here.
                    if (attribute.GetType().Equals(typeof(GlobalizedPropertyAttribute)))
                    {
                        // The attribute's Description key also serves the category, so with it
                        // set, Category and Description return the same resource string.
                        description = ((GlobalizedPropertyAttribute)attribute).Description;
                        table = ((GlobalizedPropertyAttribute)attribute).Table;
                    }
                }

                // The default table is the namespace and type name joined by a dot, e.g. a
                // component type Circle in namespace Shapes gives "Shapes.Circle".
                if (table.Length == 0)
                {
                    table = _BasePropertyDescriptor.ComponentType.Namespace + "." + _BasePropertyDescriptor.ComponentType.Name;
                }

                // The default key is the display name plus "Category", so a property shown as
                // Radius is looked up as "RadiusCategory".
                if (description.Length == 0)
                {
                    description = _BasePropertyDescriptor.DisplayName + "Category";
                }

                // A fresh ResourceManager over the component type's assembly is created on each
                // read.
                var resourceManager = new ResourceManager(table, _BasePropertyDescriptor.ComponentType.GetTypeInfo().Assembly);
                // GetString gives null for an absent key, and that case becomes an empty category.
                _LocalizedDescription = resourceManager.GetString(description) ?? String.Empty;

                return _LocalizedDescription;
            }
        }

        public override Type ComponentType
        {
            get
            {
                return _BasePropertyDescriptor.ComponentType;
            }
        }

        public override TypeConverter Converter
        {
            get
            {
                return _BasePropertyDescriptor.Converter;
            }
        }

        public override String Description
        {
            get
            {
                var table = String.Empty;
                var description = String.Empty;

                foreach (var attribute in _BasePropertyDescriptor.Attributes)
                {
                    if (attribute.GetType().Equals(typeof(GlobalizedPropertyAttribute)))
                    {
                        description = ((GlobalizedPropertyAttribute)attribute).Description;
                        table = ((GlobalizedPropertyAttribute)attribute).Table;
                    }
                }

                if (table.Length == 0)
                {
                    table = _BasePropertyDescriptor.ComponentType.Namespace + "." + _BasePropertyDescriptor.ComponentType.Name;
                }

                if (description.Length == 0)
                {
                    // With no attribute key, a property shown as Radius is looked up as
                    // "RadiusDescription" in the table.
                    description = _BasePropertyDescriptor.DisplayName + "Description";
                }

                var resourceManager = new ResourceManager(table, _BasePropertyDescriptor.ComponentType.GetTypeInfo().Assembly);
                _LocalizedDescription = resourceManager.GetString(description) ?? String.Empty;

                return _LocalizedDescription;
            }
        }

        public override String DisplayName
        {
            get
            {
                var name = String.Empty;
                var table = String.Empty;

                foreach (var attribute in _BasePropertyDescriptor.Attributes)
                {
                    if (attribute.GetType().Equals(typeof(GlobalizedPropertyAttribute)))
                    {
                        name = ((GlobalizedPropertyAttribute)attribute).Name;
                        table = ((GlobalizedPropertyAttribute)attribute).Table;
                    }
                }

                if (table.Length == 0)
                {
                    table = _BasePropertyDescriptor.ComponentType.Namespace + "." + _BasePropertyDescriptor.ComponentType.Name;
                }

                // Without an attribute name, the wrapped display name itself is the key, e.g.
                // "Radius".
                if (name.Length == 0)
                {
                    name = _BasePropertyDescriptor.DisplayName;
                }

                var resourceManager = new ResourceManager(table, _BasePropertyDescriptor.ComponentType.GetTypeInfo().Assembly);
                // An absent key falls back to the wrapped descriptor's own display name rather
                // than to an empty string.
                _LocalizedName = resourceManager.GetString(name) ?? _BasePropertyDescriptor.DisplayName;

                return _LocalizedName;
            }
        }

        public override Boolean IsBrowsable
        {
            get
            {
                return _BasePropertyDescriptor.IsBrowsable;
            }
        }

        public override Boolean IsLocalizable
        {
            get
            {
                return _BasePropertyDescriptor.IsLocalizable;
            }
        }

        public override Boolean IsReadOnly
        {
            get
            {
                return _BasePropertyDescriptor.IsReadOnly;
            }
        }

        public override String Name
        {
            get
            {
                return _BasePropertyDescriptor.Name;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return _BasePropertyDescriptor.PropertyType;
            }
        }

        public override Boolean SupportsChangeEvents
        {
            get
            {
                return _BasePropertyDescriptor.SupportsChangeEvents;
            }
        }

        public override void AddValueChanged(Object component, EventHandler handler)
        {
            _BasePropertyDescriptor.AddValueChanged(component, handler);
        }

        public override Boolean CanResetValue(Object component)
        {
            return _BasePropertyDescriptor.CanResetValue(component);
        }

        /// <summary>
        /// Equality and hash code both come from the wrapped descriptor, so this wrapper compares
        /// as the wrapped descriptor does.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            return _BasePropertyDescriptor.Equals(obj);
        }

        public override Object GetEditor(Type editorBaseType)
        {
            return _BasePropertyDescriptor.GetEditor(editorBaseType);
        }

        public override Int32 GetHashCode()
        {
            return _BasePropertyDescriptor.GetHashCode();
        }

        /// <summary>
        /// Reads and writes go to the wrapped descriptor unchanged; only the text shown for the
        /// property is localized.
        /// </summary>
        public override Object GetValue(Object component)
        {
            return _BasePropertyDescriptor.GetValue(component);
        }

        public override void RemoveValueChanged(Object component, EventHandler handler)
        {
            _BasePropertyDescriptor.RemoveValueChanged(component, handler);
        }

        public override void ResetValue(Object component)
        {
            _BasePropertyDescriptor.ResetValue(component);
        }

        public override void SetValue(Object component, Object value)
        {
            _BasePropertyDescriptor.SetValue(component, value);
        }

        public override Boolean ShouldSerializeValue(Object component)
        {
            return _BasePropertyDescriptor.ShouldSerializeValue(component);
        }
    }
}
