using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace DALRINOR.Entity.Storage.Core
{
    /// <summary>
    /// Holds the table, column, key and relationship metadata for one entity type, and produces
    /// that type's create, drop and query scripts.
    /// </summary>
    public interface IEntityDBInitializer
    {
        IReadOnlyDictionary<IEntityDBInitializer, ColumnAttribute> ForeignColumns { get; }
        [Obsolete("Hack for sidewalk module hybrid, do not use.")]
        List<IRelationshipResolver> RemoveJunctionTableForeignRelationships();
        /// <summary>
        /// Maps each key property to its column, so a composite key fits here. KeyPair exposes only
        /// a single property and column pair.
        /// </summary>
        IReadOnlyDictionary<PropertyInfo, ColumnAttribute> PrimaryKey { get; }
        bool IsCompositeKey { get; }
        ISQLLanguageService LanguageService { get; }
        IEntityDBInitializer CustomFieldsInitializer { get; }

        /// <summary>
        /// The one representing the direct base of the parent (or parents!).
        /// </summary>
        IEntityDBInitializer BaseInitializer { get; }

        Dictionary<string, PropertyInfo> ColNamePropInfo { get; }

        /// <summary>
        /// ColNamePropInfo goes from column name to property, and this map goes from property to
        /// column. The two must describe the same columns.
        /// </summary>
        Dictionary<PropertyInfo, ColumnAttribute> ColumnAttributes { get; }
        string CreateEntityScript { get; }
        string CreateSqlScript { get; }
        string DataSetTableName { get; }

        /// <summary>
        /// Each element is a factory, so an initializer is produced only when the element is
        /// invoked.
        /// </summary>
        IEnumerable<Func<IEntityDBInitializer>> DecodedTypes { get; }
        string DropSqlScript { get; }

        /// <summary>
        /// Enumerable of all foregin keys declared for this entity.  Does not include 1 to 1 foreign entity keys; they are accessible via ForeignKeys in the IEntityDBInitializer type.
        /// </summary>
        IEnumerable<ForeignKeyAttribute> ForeignKeys { get; }


        /// <summary>
        /// The collection stores a cache of foreign keys determined when SQL is being built. This spares a few operations.
        /// </summary>
        ConcurrentDictionary<string, ForeignKeyInitializer> FoundForeignKeys { get; }

        /// <summary>
        /// Does the type have a base class that needs a bit more treatment done to it?
        /// </summary>
        bool HasBaseTypeTables { get; }
        bool IsInitialized { get; }
        bool IsInitializing { get; }
        KeyAttribute Key { get; }
        KeyValuePair<PropertyInfo, ColumnAttribute> KeyPair { get; }
        IEntityDBInitializer SettingsInitializer { get; }
        TableAttribute Table { get; }
        TableInitializationAttribute TableInitAttribute { get; }
        string TableKey { get; }
        Type Type { get; }

        List<IEntityDBInitializer> ManyToManyPropertyInitializers { get; }

        List<JunctionTableDefinition> DefinedJunctionTables { get; }


        IEnumerable<IRelationshipResolver> RelationshipResolvers { get; }

        bool KeyIsIdentity { get; }

        void EnsureForeignKeyExists(ForeignKeyAttribute fKey);
        void EnsureInitialized();

        /// <summary>
        /// Execute the action against current entity initializer and all inherited initializers.
        /// </summary>
        void ForInheritanceChain(Action<IEntityDBInitializer> action);

        /// <summary>
        /// Execute the action against current entity initializer and all inherited initializers.
        /// </summary>
        /// <param name="def">Initialize the result to this object.</param>
        T ForInheritanceChain<T>(Func<IEntityDBInitializer, T, T> action, T def);

        /// <summary>
        /// The value is folded along the chain. def is the seed, and each call receives the
        /// previous result. For example, column counts 3 and 2 from a seed of 0 give 5.
        /// </summary>
        void ForInheritanceChainAndForeignRelationships<T>(Func<IEntityDBInitializer, IRelationshipResolver, T, T> action, T def, IRelationshipResolver relationship = null);

        bool TryGetColumn(PropertyInfo propertyInfo, out ColumnAttribute column);
        bool TryGetRelationship(PropertyInfo propertyInfo, out IRelationshipResolver resolver);


        void AddHostRelationshipMembership(string relationshipName, ColumnAttribute foreignKeyCa, IEntityDBInitializer entityInitializer);
        bool HasHostRelationshipMembership(IEntityDBInitializer entityInitializer);
    }
}
