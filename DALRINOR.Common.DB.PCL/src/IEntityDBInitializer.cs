using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Wireframe aspects for the DBInitializer class
    /// </summary>
    public interface IEntityDBInitializer
    {
        /// <summary>
        /// Maps each foreign initializer to the column that holds its key.
        /// </summary>
        System.Collections.Generic.IReadOnlyDictionary<IEntityDBInitializer, ColumnAttribute> ForeignColumns { get; }

        /// <summary>
        /// Marked obsolete and should not be called.
        /// </summary>
        [Obsolete("Hack for sidewalk module hybrid, do not use.")]
        List<IRelationshipResolver> RemoveJunctionTableForeignRelationships();

        /// <summary>
        /// Primary key dictionary, will be the same instance as <see cref="Key"/>
        /// unless the instance <see cref="IsCompositeKey"/> is <see langword="true"/>.
        /// </summary>
        IReadOnlyDictionary<PropertyInfo, ColumnAttribute> PrimaryKey { get; } 

        /// <summary>
        /// <see langword="true"/> if the entity type is a composite key
        /// </summary>
        bool IsCompositeKey { get; }

        /// <summary>
        /// ISQLLanguage used for this instance
        /// </summary>
        ISQLLanguageService LanguageService { get; }

        /// <summary>
        /// Initializer for the table that holds the user-defined extra fields of this entity.
        /// </summary>
        IEntityDBInitializer CustomFieldsInitializer { get; }

        /// <summary>
        /// The base initializer
        /// </summary>
        IEntityDBInitializer BaseInitializer { get; }

        /// <summary>
        /// Map from database column name => PropertyInfo
        /// </summary>
        Dictionary<string, PropertyInfo> ColNamePropInfo { get; }

        /// <summary>
        /// Mapping of PropertyInfo to Database Table Column (link)
        /// </summary>
        Dictionary<PropertyInfo, ColumnAttribute> ColumnAttributes { get; }

        /// <summary>
        /// Create SQL script
        /// </summary>
        ///
        string CreateEntityScript { get; }

        /// <summary>
        /// Create SQL script
        /// </summary>
        ///
        string CreateSqlScript { get; }

        /// <summary>
        /// DataSet TableName
        /// </summary>
        ///
        string DataSetTableName { get; }

        /// <summary>
        /// Types that the interpreter layer can handle,
        /// enumerated from the MSDN list in the DBInitializer
        /// class dictionary.
        /// </summary>
        IEnumerable<Func<IEntityDBInitializer>> DecodedTypes { get; }

        /// <summary>
        /// Drop script that pairs with CreateSqlScript.
        /// </summary>
        string DropSqlScript { get; }

        /// <summary>
        /// Foreign database relationships for this types table
        /// </summary>
        IEnumerable<ForeignKeyAttribute> ForeignKeys { get; }

        /// <summary>
        /// Concurrent of FK filled into.
        /// </summary>
        ConcurrentDictionary<string, ForeignKeyInitializer> FoundForeignKeys { get; }

        /// <summary>
        /// True if this type has base-type tables
        /// </summary>
        bool HasBaseTypeTables { get; }

        /// <summary>
        /// True if inited
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// True when it's initializing -- reentrancy protection helper
        /// </summary>
        bool IsInitializing { get; }

        /// <summary>
        /// KeyAttribute for this type. Type must have one and only one key attribute.
        /// </summary>
        KeyAttribute Key { get; }

        /// <summary>
        /// Key PropertyInfo => ColumnAttribute
        /// may never, ever be null.
        /// </summary>
        KeyValuePair<PropertyInfo, ColumnAttribute> KeyPair { get; }

        /// <summary>
        /// Initializer for the table that holds this entity's settings.
        /// </summary>
        IEntityDBInitializer SettingsInitializer { get; }

        /// <summary>
        /// Table Attribute
        /// </summary>
        TableAttribute Table { get; }

        /// <summary>
        /// Table-level initialization options taken from an attribute.
        /// </summary>
        TableInitializationAttribute TableInitAttribute { get; }

        /// <summary>
        /// Table key -- cached to avoid the expense of regenerating it all the time
        /// </summary>
        string TableKey { get; }

        /// <summary>
        /// INterpreted Type
        /// </summary>
        Type Type { get; }

        /// <summary>
        /// Initializers for properties that take part in many-to-many relationships.
        /// </summary>
        List<IEntityDBInitializer> ManyToManyPropertyInitializers { get; }

        /// <summary>
        /// Junction tables that this entity defines for its many-to-many relationships.
        /// </summary>
        List<JunctionTableDefinition> DefinedJunctionTables { get; }

        /// <summary>
        /// Resolvers for every foreign relationship of this entity.
        /// </summary>
        IEnumerable<IRelationshipResolver> RelationshipResolvers { get; }

        /// <summary>
        /// Key attribute is identity captured in "Identity"
        /// table column attribute.
        /// </summary>
        bool KeyIsIdentity { get; }

        /// <summary>
        /// Ensure a foreign key is initialized and marked in the interpreter.
        /// </summary>
        /// <param name="fKey">Foreign key to ensure exists</param>
        void EnsureForeignKeyExists(ForeignKeyAttribute fKey);

        /// <summary>
        /// Must run before scripts or column maps are read. IsInitializing guards against re-entry
        /// while initialization is under way.
        /// </summary>
        void EnsureInitialized();

        /// <summary>
        /// Use this method to do something for each initializer of the inheritance chain
        /// </summary>
        void ForInheritanceChain(Action<IEntityDBInitializer> action);

        /// <summary>
        /// Use this method to do something for each initializer of the inheritance chain, with progressive or left-handed result of T
        /// </summary>
        T ForInheritanceChain<T>(Func<IEntityDBInitializer, T, T> action, T def);

        /// <summary>
        /// Use this method to do something for the inheritance chain and the relationship resolvers
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="action"></param>
        /// <param name="def"></param>
        /// <param name="relationship">Only process for input relationship (or all if null)</param>
        void ForInheritanceChainAndForeignRelationships<T>(Func<IEntityDBInitializer, IRelationshipResolver, T, T> action
            , T def, IRelationshipResolver relationship = null);


        /// <summary>
        /// Returns false when the property does not map to a column.
        /// </summary>
        bool TryGetColumn(PropertyInfo propertyInfo, out ColumnAttribute column);

        /// <summary>
        /// Returns false when the property is not a relationship.
        /// </summary>
        bool TryGetRelationship(PropertyInfo propertyInfo, out IRelationshipResolver resolver);

        /// <summary>
        /// Records that this entity is the host of a named relationship to the given entity through
        /// that foreign key column.
        /// </summary>
        void AddHostRelationshipMembership(string relationshipName, ColumnAttribute foreignKeyCa, IEntityDBInitializer entityInitializer);

        /// <summary>
        /// True when AddHostRelationshipMembership has already recorded the given entity.
        /// </summary>
        bool HasHostRelationshipMembership(IEntityDBInitializer entityInitializer);
    }
}
