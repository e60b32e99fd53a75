using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Core;
using System;
using System.Collections.Generic;
using System.Data;
using DALRINOR.Entity.Storage.Core;

namespace DALRINOR.Entity.Storage.Core
{
    /// <summary>
    /// One relationship property between a host entity and a foreign entity. Through
    /// IRelationshipCrudOps it also adds foreign columns to host inserts.
    /// </summary>
    public interface IRelationshipResolver : IRelationshipCrudOps
    {
        IRelationshipInputData InputData { get; }

        ForeignAttribute ForeignAttribute { get; }

        bool IsCustomRelationship { get; }

        bool ShowCollectionForm { get; }

        string PropertyDisplayName { get; }

        bool IsCollection { get; }

        object GetRelationshipValue(IEntityModel host);
        void SetRelationshipValue(IEntityModel clone, object rel);
        T GetCustomAttribute<T>() where T : Attribute;
        Attribute GetCustomAttribute(Type attributeType);

        Type ForeignRelationshipPropertyType { get; }

        /// <summary>
        /// Builder details, such as keys and join type are here.  Presumes the type being worked with is defined by attributes.
        /// </summary>
        RelationshipTypeData RelData { get; }

        /// <summary>
        /// SQL script generator for the current relationship's 
        /// </summary>
        IEntityDBInitializer ForeignInitializer { get; }

        /// <summary>
        /// LIE TO ME AGAIN! Maybe... this is really the foreign and the foreign is really the host. Every time I see relationships between two entities I have to test their validity.
        /// </summary>
        [Obsolete]
        IEntityDBInitializer HostInitializer { get; }

        TableAttribute CustomTableAttribute { get; set; }

        /// <summary>
        /// BuildInnerJoin and BuildLeftOuterJoin take BuildJoin's parameters without the joinType
        /// parameter.
        /// </summary>
        string BuildInnerJoin(string foreignAlias = ModelBaseAlias.foreign, string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false);
        string BuildJoin(JoinType joinType = JoinType.Inner, string foreignAlias = ModelBaseAlias.foreign, string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false);
        string BuildLeftOuterJoin(string foreignAlias = ModelBaseAlias.foreign, string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false);
        bool DoesHostHaveRelationshipToForeignValue(IDBConnectionProvider connectionProvider, IEntityModel foreignEntity);

        /// <summary>
        /// Obsolete. The overload below adds an IRelationshipRecursionShield and otherwise takes
        /// the same arguments.
        /// </summary>
        [Obsolete]
        Dictionary<int, List<object>> InstanceForeignRelationships(IStorageContext dbContext, bool populateAdditionalCollections, System.Data.Common.DbTransaction transaction, int id);
        Dictionary<int, List<object>> InstanceForeignRelationships(IStorageContext dbContext, bool populateAdditionalCollections, IRelationshipRecursionShield recursionShield, System.Data.Common.DbTransaction transaction, int id);
        /// <summary>
        /// Every class already satisfies this member through object.ToString.
        /// </summary>
        string ToString();

        void EnsureInitialized();

        void AssignDataFromDataSet(IEntityModel hostEntity, DataRow hostEntityDataRow, DataSet dataSet, IEnumerable<object> foreignDBSet);
    }
}
