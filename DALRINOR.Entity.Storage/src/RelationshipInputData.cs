using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// What a relationship is declared from: the host initializer, the property carrying the
    /// ForeignAttribute, the attribute itself and the relationship type whose strategy maps it.
    /// </summary>
    public class RelationshipInputData : IRelationshipInputData
    {
        public RelationshipInputData(IEntityDBInitializer hostInitializer, PropertyInfo propertyOnHost, ForeignAttribute foreignAttribute,
            CustomEntityRelationshipType relationshipType, TableAttribute customTableAttribute = null)
        {
            HostInitializer = hostInitializer;
            PropertyOnHost = propertyOnHost;
            ForeignAttribute = foreignAttribute;
            RelationshipType = relationshipType;
            CustomTableAttribute = customTableAttribute;
            // The declared type (or collection element type) with a preset value's runtime type
            // taking priority.
            ForeignRelationshipPropertyType = RelationshipResolver.GetForeignType(hostInitializer.Type, propertyOnHost);
        }

        public IEntityDBInitializer HostInitializer { get; }

        public PropertyInfo PropertyOnHost { get; }

        public ForeignAttribute ForeignAttribute { get; }

        public CustomEntityRelationshipType RelationshipType { get; }

        public TableAttribute CustomTableAttribute { get; }

        public Type ForeignRelationshipPropertyType { get; }

        public JunctionTableAttribute JunctionTable => PropertyOnHost?.GetCustomAttribute<JunctionTableAttribute>();

        /// <summary>
        /// The attribute's name when it gives one, otherwise the property's.
        /// </summary>
        public string RelationshipName => string.IsNullOrEmpty(ForeignAttribute.RelationshipName) ? PropertyOnHost?.Name : ForeignAttribute.RelationshipName;

        public string PropertyDisplayName => PropertyOnHost != null ? PropertyOnHost.DisplayName() : RelationshipName;

        /// <summary>
        /// A generic collection property holds many foreign entities.
        /// </summary>
        public bool IsCollection
        {
            get
            {
                var propTypeInfo = PropertyOnHost?.PropertyType.GetTypeInfo();
                return propTypeInfo != null && propTypeInfo.IsGenericType && propTypeInfo.ImplementedInterfaces.Any(ii =>
                           ii.GetTypeInfo().IsGenericType && ii.GetTypeInfo().GetGenericTypeDefinition() == typeof(ICollection<>));
            }
        }

        public bool ShowCollectionForm => PropertyOnHost != null && PropertyOnHost.ShowCollectionForm();

        public bool IsBrowsable => PropertyOnHost == null || PropertyOnHost.IsBrowsable();

        /// <summary>
        /// Relationships with no property on the host are kept by custom entity instances.
        /// </summary>
        public bool IsCustomRelationship => PropertyOnHost == null;

        public T GetCustomAttribute<T>() where T : Attribute
        {
            return PropertyOnHost?.GetCustomAttribute<T>();
        }

        public Attribute GetCustomAttribute(Type attributeType)
        {
            return PropertyOnHost?.GetCustomAttribute(attributeType);
        }

        /// <summary>
        /// True when the field is the property this relationship is declared on.
        /// </summary>
        public bool IsPropertyHost(PropertyDefinitionWrapper prop)
        {
            return !prop.IsCustom && PropertyOnHost != null && prop.PropertyInfo.Name == PropertyOnHost.Name
                   && prop.PropertyInfo.DeclaringType == PropertyOnHost.DeclaringType;
        }
    }
}
