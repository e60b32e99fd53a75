/*
 * Obsolete contract for one foreign relationship on an entity property. It exposes the host and
 * foreign initializers, the ForeignAttribute, an optional junction table or additional column, and
 * the scripts that create and drop them. It builds join SQL with a chosen join type and aliases,
 * and adds or removes links between two entities through a connection provider.
 */
using System;

using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Core;
using System.Reflection;

namespace DALRINOR.Entity.Storage.Core
{
    [Obsolete]
    public interface IForeignRelationshipDBInitializer
    {
        ColumnAttribute AdditionalColumn { get; }

        string CreateSqlScript { get; }
        string DropSqlScript { get; }
        IEntityDBInitializer EntityInitializer { get; }
        ForeignAttribute ForeignAttribute { get; }
        IEntityDBInitializer ForeignInitializer { get; }
        bool IsSelfReference { get; }
        JunctionTableDefinition JunctionTable { get; }
        string Name { get; }
        PropertyInfo PropertyInfo { get; }
        RelationshipResult Relationship { get; }
        IRelationshipResolver RelationshipResolver { get; }
        string AdditionalColumnInnerJoin();

        void AddLink(IEntityModel entity, IEntityModel childEntity, IDBConnectionProvider dbSetConnectionProvider);
        /// <summary>
        /// foreignAlias defaults to ModelBaseAlias.foreign and hostAlias to an empty string. The
        /// inverted and skipHostToJoinTable flags both default to false.
        /// </summary>
        string BuildJoin(JoinType joinType = JoinType.Inner, string foreignAlias = ModelBaseAlias.foreign, string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false);
        string JoinString(string alias = ModelBaseAlias.foreign, bool inverted = false, JoinType joinType = JoinType.Inner);
        void RemoveLink(IEntityModel hostEntity, IEntityModel foreignEntity, IDBConnectionProvider dbSetConnectionProvider);
        string ToString();

        void EnsureInitialized();
    }
}
