/*
 * Read-only description of a relationship property. It gives the host initializer, optional
 * junction and custom tables, the ForeignAttribute, the property type and display name, collection
 * and visibility flags, and attribute lookup.
 */
using System;

using DALRINOR.Entity.Core;

namespace DALRINOR.Entity.Storage.Core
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
