/*
 * Makes an object describe itself to TypeDescriptor-based consumers, such as property grids, so
 * that its properties show names, descriptions and categories looked up from resources. Every
 * ICustomTypeDescriptor member except the two property queries forwards to TypeDescriptor with
 * noCustomTypeDesc set to true. That asks for the default reflection-based answer instead of
 * calling back into this object. The property queries take that default list, wrap each descriptor
 * in GlobalizedPropertyDescriptor, and keep the result in one cache that both overloads share.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DALRINOR.Common.PCL
{
    /// <summary>
    /// An object that acts as its own custom type descriptor with globalized properties.
    /// </summary>
    [DataContract]
    public class GlobalizedObject : ICustomTypeDescriptor
    {
        /// <summary>
        /// Stays null until the first GetProperties call of either overload builds it. After that
        /// it is returned unchanged.
        /// </summary>
        [NonSerialized]
        private PropertyDescriptorCollection _GlobalizedProps = null;

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }
        
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }
        
        public Object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }
        
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
        
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }
        
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attributes filter shapes the list only when the cache is built; later calls of
            // either overload return the cached list as it was first built.
            if (_GlobalizedProps == null)
            {
                var props = TypeDescriptor.GetProperties(this, attributes, true);

                _GlobalizedProps = new PropertyDescriptorCollection(null);

                foreach (PropertyDescriptor property in props)
                {
                    _GlobalizedProps.Add(new GlobalizedPropertyDescriptor(property));
                }
            }

            return _GlobalizedProps;
        }
        
        public PropertyDescriptorCollection GetProperties()
        {
            if (_GlobalizedProps == null)
            {
                var props = TypeDescriptor.GetProperties(this, true);

                _GlobalizedProps = new PropertyDescriptorCollection(null);

                foreach (PropertyDescriptor property in props)
                {
                    _GlobalizedProps.Add(new GlobalizedPropertyDescriptor(property));
                }
            }

            return _GlobalizedProps;
        }
        
        /// <summary>
        /// Property values are read from this same instance, the one the wrapped descriptors were
        /// built from.
        /// </summary>
        public Object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
    }
}
