/*
 * Extends IDBSet with create, read, update and delete overloads that take an explicit
 * DbTransaction and work on untyped objects, so several operations can share one transaction.
 * Members marked new hide inherited members of the same name. Foreign collections reached through
 * a junction table come back as lists keyed by an int.
 */
using System.Collections.Generic;
using System.Data.Common;

using System;

namespace DALRINOR.Common.DB.PCL
{
    public interface IDBSetInternal : IDBSet, IDAL
    {
        Dictionary<int, List<object>> InstantiateForeignCollectionEntities(JunctionTableDefinition junction, bool digDeeper = true, DbTransaction transaction = null, int id = -1);

        /// <summary>
        /// This overload adds a recursion shield, so nested collection loading can stop before it
        /// revisits a relationship.
        /// </summary>
        Dictionary<int, List<object>> InstantiateForeignCollectionEntities(JunctionTableDefinition junction,
            IRelationshipRecursionShield recursionShield, bool digDeeper = true, DbTransaction transaction = null, int id = -1);

        object Retrieve(int id, bool populateCollections = true, DbTransaction transaction = null);

        List<object> Retrieve(string whereExpression, List<object> whereArgs, DbTransaction transaction = null);

        int Create(object item, bool identityInsert);

        int Create(DbTransaction transaction, object item);

        int Create(DbTransaction transaction, object item, bool useIdentityInsert);

        int CreateOrUpdate(DbTransaction transaction, object item, out bool wasCreated);

        void Delete(DbTransaction transaction, object item);

        new IEnumerable<object> Retrieve(DbTransaction transaction);

        new object Retrieve(DbTransaction transaction, int id);

        void Update(DbTransaction transaction, object item);

        new System.Collections.IEnumerable Where(System.Linq.Expressions.Expression<Predicate<object>> selector
            , DbTransaction transaction = null);
    }
}
