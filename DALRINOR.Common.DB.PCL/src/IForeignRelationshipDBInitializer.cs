using System;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using DALRINOR.Common.PCL;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Abstracted ForeignRelationship Base Definition
    /// </summary>
    [Obsolete]
    public interface IForeignRelationshipDBInitializer
    {
        /// <summary>
        /// AdditionalColumn
        /// </summary>
        ColumnAttribute AdditionalColumn { get; }

        /// <summary>
        /// Script that creates foreign relationship
        /// </summary>
        string CreateSqlScript { get; }

        /// <summary>
        /// Drop script for this type
        /// </summary>
        string DropSqlScript { get; }

        /// <summary>
        /// Host initializer for this foreign relationship
        /// </summary>
        IEntityDBInitializer EntityInitializer { get; }

        /// <summary>
        /// ForeignAttribute
        /// </summary>
        ForeignAttribute ForeignAttribute { get; }

        /// <summary>
        /// Initializer for the entity that this foreign relationship describes
        /// </summary>
        IEntityDBInitializer ForeignInitializer { get; }

        /// <summary>
        /// Host is same type as relationship
        /// </summary>
        bool IsSelfReference { get; }

        /// <summary>
        /// JunctionTable for this foreign relationship
        /// </summary>
        JunctionTableDefinition JunctionTable { get; }

        /// <summary>
        /// Name of this type
        /// </summary>
        string Name { get; }

        /// <summary>
        /// PropertyInfo
        /// </summary>
        PropertyInfo PropertyInfo { get; }

        /// <summary>
        /// Result type of this relationship
        /// </summary>
        RelationshipResult Relationship
        {
            get;
        }

        /// <summary>
        /// New resolver object
        /// </summary>
        IRelationshipResolver RelationshipResolver
        {
            get;
        }

        /// <summary>
        /// Builds the inner join used by an additional-column relationship.
        /// </summary>
        string AdditionalColumnInnerJoin();

        /// <summary>
        /// Add a link between parts of this relationship
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="childEntity"></param>
        /// <param name="dbSetConnectionProvider"></param>
        void AddLink(IEntityModel entity, IEntityModel childEntity, IDBConnectionProvider dbSetConnectionProvider);

        /// <summary>
        /// inverted swaps the host and foreign sides. skipHostToJoinTable leaves out the hop from
        /// the host to the junction table when that hop is already joined.
        /// </summary>
        string BuildJoin(JoinType joinType = JoinType.Inner, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false);

        /// <summary>
        /// With an empty alias the table name itself is used for the join.
        /// </summary>
        string JoinString(string alias = "", bool inverted = false, JoinType joinType = JoinType.Inner);

        /// <summary>
        /// Remove a link between parts of this relationship
        /// </summary>
        /// <param name="hostEntity"></param>
        /// <param name="foreignEntity"></param>
        /// <param name="dbSetConnectionProvider"></param>
        void RemoveLink(IEntityModel hostEntity, IEntityModel foreignEntity, IDBConnectionProvider dbSetConnectionProvider);

        /// <summary>
        /// Declared again so that implementations give a readable description.
        /// </summary>
        string ToString();

        /// <summary>
        /// Makes sure both initializers are ready before any SQL is built.
        /// </summary>
        void EnsureInitialized();
    }
}
