/*
 * Extends IDBSet with internal overloads that accept a DbTransaction, mostly as the first
 * parameter, so callers can run several create, read, update and delete calls inside one
 * transaction. It also loads the entities of collection relationships through junction tables.
 * Each loader returns a dictionary from int keys to lists of entities, and one overload accepts a
 * recursion shield.
 */
using System.Collections.Generic;
using System.Data.Common;

using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Core;
using System;
using System.Collections;
using System.Linq.Expressions;

namespace DALRINOR.Entity.Storage.Core
{
    public interface IDBSetInternal : IDBSet, IDAL
    {
        Dictionary<int, List<object>> InstantiateForeignCollectionEntities(JunctionTableDefinition junction, bool digDeeper = true, DbTransaction transaction = null, int id = -1);
        /// <summary>
        /// This variant also takes an IRelationshipRecursionShield, which records resolvers and
        /// answers whether visiting one would cause recursion.
        /// </summary>
        Dictionary<int, List<object>> InstantiateForeignCollectionEntities(JunctionTableDefinition junction, IRelationshipRecursionShield recursionShield, bool digDeeper = true, DbTransaction transaction = null, int id = -1);

        object Retrieve(int id, bool populateCollections = true, DbTransaction transaction = null);
        /// <summary>
        /// Repeats the signature of IDBSet's Retrieve exactly, so a single implicit implementation
        /// satisfies both interfaces.
        /// </summary>
        List<object> Retrieve(string whereExpression, List<object> whereArgs, DbTransaction transaction = null);

        int Create(object item, bool identityInsert);
        int Create(DbTransaction transaction, object item);
        int Create(DbTransaction transaction, object item, bool useIdentityInsert);
        int CreateOrUpdate(DbTransaction transaction, object item, out bool wasCreated);
        void Delete(DbTransaction transaction, object item);
        IEnumerable<object> Retrieve(DbTransaction transaction);
        object Retrieve(DbTransaction transaction, int id);
        void Update(DbTransaction transaction, object item);
        IEnumerable Where(Expression<Predicate<object>> selector, DbTransaction transaction=null);
    }
}
