/*
 * Carries what a relationship resolver is built from: the host initializer, the foreign attribute
 * and property type, junction and custom table attributes, display and collection flags, and
 * access to the property's custom attributes.
 */
using System;

namespace DALRINOR.Common.DB.PCL
{
	public interface IRelationshipInputData
	{
        JunctionTableAttribute JunctionTable { get; }

        IEntityDBInitializer HostInitializer { get; }

        TableAttribute CustomTableAttribute { get; }

        ForeignAttribute ForeignAttribute { get; }

        Type ForeignRelationshipPropertyType { get; }

        string PropertyDisplayName { get; }

        bool IsCollection { get; }

        bool ShowCollectionForm { get; }

        string RelationshipName { get; }

        bool IsBrowsable { get; }

        bool IsCustomRelationship { get; }

        T GetCustomAttribute<T>() where T : Attribute;

        Attribute GetCustomAttribute(Type attributeType);
    }
}
