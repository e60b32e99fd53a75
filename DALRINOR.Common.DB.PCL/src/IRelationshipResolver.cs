using System;
using System.Collections.Generic;
using System.Data.Common;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Loads, joins and saves one foreign relationship of a host entity.
    /// </summary>
    public interface IRelationshipResolver : IRelationshipCrudOps
    {
        IRelationshipInputData InputData { get; }

        ForeignAttribute ForeignAttribute { get; }

        bool IsCustomRelationship { get; }

        bool ShowCollectionForm { get; }

        string PropertyDisplayName { get; }

        bool IsCollection { get; }

        /// <summary>
        /// Reads the relationship property from the host.
        /// </summary>
        object GetRelationshipValue(IEntityModel host);

        /// <summary>
        /// Writes the related value or collection into the entity passed in.
        /// </summary>
        void SetRelationshipValue(IEntityModel clone, object rel);

        /// <summary>
        /// Get custom attribute for the property this relationship
        /// will map to
        ///
        /// Just asks the InputData property JunctionTable for itself.
        /// </summary>
        T GetCustomAttribute<T>() where T : Attribute;

        /// <summary>
        /// Non-generic form of GetCustomAttribute.
        /// </summary>
        Attribute GetCustomAttribute(Type attributeType);

        /// <summary>
        /// Output data
        /// </summary>
        Type ForeignRelationshipPropertyType { get; }

        /// <summary>
        /// Type information about the relationship property.
        /// </summary>
        RelationshipTypeData RelData { get; }

        /// <summary>
        /// Initializer for the related type.
        /// </summary>
        IEntityDBInitializer ForeignInitializer { get; }

        /// <summary>
        /// Obsolete; use InputData.HostInitializer instead.
        /// </summary>
        [Obsolete]
        IEntityDBInitializer HostInitializer { get; }

        /// <summary>
        /// Overrides the table used for a custom relationship.
        /// </summary>
        TableAttribute CustomTableAttribute { get; set; }

        /// <summary>
        /// Same as BuildJoin with JoinType.Inner.
        /// </summary>
        string BuildInnerJoin(string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false);

        string BuildJoin(JoinType joinType = JoinType.Inner, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false);

        /// <summary>
        /// Same as BuildJoin with JoinType.LeftOuter.
        /// </summary>
        string BuildLeftOuterJoin(string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false);

        /// <summary>
        /// Checks in the database whether the host is already linked to this foreign entity.
        /// </summary>
        bool DoesHostHaveRelationshipToForeignValue(IDBConnectionProvider connectionProvider, IEntityModel foreignEntity);

        /// <summary>
        /// Obsolete overload with no recursion shield, so loops are not guarded against.
        /// </summary>
        [Obsolete]
        Dictionary<int, List<object>> InstanceForeignRelationships(IStorageContext dbContext, bool populateAdditionalCollections
            , DbTransaction transaction, int id);

        /// <summary>
        /// Returns the foreign objects keyed by host id. The shield stops the load from coming back
        /// round a cycle of relationships.
        /// </summary>
        Dictionary<int, List<object>> InstanceForeignRelationships(IStorageContext dbContext, bool populateAdditionalCollections
            , IRelationshipRecursionShield recursionShield, DbTransaction transaction, int id);

        /// <summary>
        /// Declared again so that implementations give a readable description.
        /// </summary>
        string ToString();

        /// <summary>
        /// Make sure host and foreign types are initialized
        /// </summary>
        void EnsureInitialized();

        /// <summary>
        /// This Resolver writes into the host entity data passed but the hostEntityDataRow is null.
        /// After the table work is done, it may return false so as to stop any relationships based
        /// on the foreign type that was input to this method from being further developed.  Only
        /// junction table relationships return false, and should, always.
        /// </summary>
        /// <param name="hostEntity">Host entity</param>
        /// <param name="hostEntityDataRow">Entity's data row...if null, the primary host entity is being
        /// worked on and it's information is in a properties / fields based object without any datarow.</param>
        /// <param name="dataSet">Dataset that is driving this resolver</param>
        /// <param name="foreignDBSet">DbSet to use to work with the foreign relationships</param>
        void AssignDataFromDataSet(IEntityModel hostEntity, System.Data.DataRow hostEntityDataRow, System.Data.DataSet dataSet, IEnumerable<object> foreignDBSet);
    }
}
