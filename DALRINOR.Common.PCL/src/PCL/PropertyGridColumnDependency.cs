/*
 * DependencyBinding pairs property metadata with a PropertyDependency value. DependencyAttribute
 * lets a property name another property and a dependency kind, which defaults to IsVisible.
 */
using System;

namespace DALRINOR.Common.PCL
{
    public class DependencyBinding
    {
        public DependencyBinding(PropertyMetaData vmProperty, PropertyDependency grProperty)
        {
            BindingProperty = vmProperty;
            DependencyType = grProperty;
        }

        public PropertyMetaData BindingProperty { get; private set; }
        public PropertyDependency DependencyType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DependencyAttribute : Attribute
    {
        public string PropertyName { get; }
        public PropertyDependency DependencyType { get; }

        /// <summary>
        /// Only the name is stored; nothing here checks that a property with that name exists.
        /// </summary>
        public DependencyAttribute(string propertyName, PropertyDependency depednencyType = PropertyDependency.IsVisible)
        {
            PropertyName = propertyName;
            DependencyType = depednencyType;
        }
    }
}
