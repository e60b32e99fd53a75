using System.Collections.Generic;
using System.Data.Common;

using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Core;
using System;
using System.ComponentModel;

using DALRINOR.Entity.Storage.Core.CustomFields;
using System.Linq.Expressions;
using System.Reflection;
using System.Data;

namespace DALRINOR.Entity.Storage.Core
{
    /// <summary>
    /// An untyped data set for one entity type. Items go in and come out as object, so callers cast
    /// them to the entity type.
    /// </summary>
    public interface IDBSet : IDAL
    {
        /// <summary>
        /// Test method to load values from a DataSet.  A fully qualified object should be instantiable from only the data contained in the set of related tables.
        /// </summary>
        /// <returns>A list of fully constructed objects from the contents of the current dataset.</returns>
        IEnumerable<object> FromDataSet(DataSet dataSet);

        void BuildDataSetQuery(DataSetQueryBuilder dsqb, QueryBuilder parentBuilder, IRelationshipResolver foreign);

        DataSet AsDataSet(int id);

        void AddBuilder(CrudMechanic crudMechanic);

        IEnumerable<CrudMechanic> CrudBuilders { get; }

        IDBSet GetAssociatedDBSet(PropertyInfo associationProperty);

        string SelectString { get; }

        /// <summary>
        /// A variant of SelectString that takes the attribute types whose members are left out.
        /// </summary>
        string SelectStringMinusExcludes(IEnumerable<System.Type> attributeTypeExclusions);

        IEntityDBInitializer EntityInitializer { get; }

        IStorageContext DBContext { get; set; }

        /// <summary>
        /// Create a new item based on the passed in values.
        /// </summary>
        int Create(object item);
        /// <summary>
        /// A call of Create(item) binds to the single-argument overload and not to this one,
        /// because C# prefers the candidate that needs no defaulted arguments.
        /// </summary>
        int Create(object item, bool useIdentityInsert, DbTransaction transaction = null);
        /// <summary>
        /// Create(item, true) binds to the bool overload. A transaction must be named or given as
        /// the second argument to reach this one.
        /// </summary>
        int Create(object item, DbTransaction transaction = null);

        /// <summary>
        /// If the item exists, call DBUpdate on the item and return the ID.
        /// If the item does not exist, call DBCreate on the item and return the ID.
        /// </summary>
        int CreateOrUpdate(object item, out bool wasCreated);

        /// <summary>
        /// Delete a row from the database.
        /// </summary>
        /// <param name="item">The passed in value is used as input to determine which row to delete.</param>
        void Delete(object item);

        IEnumerable<object> Retrieve();

        object Retrieve(int id);

        void Update(object item);
        void Update(object item, DbTransaction transaction);
        ICustomFieldHelper CustomFieldHelper { get; }

        /// <summary>
        /// Relationships are returned through the out list alongside the initializer-to-set map.
        /// </summary>
        Dictionary<IEntityDBInitializer, IDBSet> BuildDependentEntityInitializerList(out List<IRelationshipResolver> relationships);

        void Revert(object item);

        /// <summary>
        /// Returns the count of records of the target entity in the current DB Set.
        /// </summary>
        /// <returns>Integer count of the number of records of the target entity.</returns>
        int Count();

        /// <summary>
        /// Retuns the count of records matching a specific where clause.
        /// </summary>
        /// <param name="where">SQL Where Clause to be appended to a Select Statement.</param>
        /// <returns>Integer count of the number of records matching the provided where clause.</returns>
        int CountWhere(string where);

        /// <summary>
        /// This signature is identical to the one on IDBSetInternal, so a single public method
        /// implements both interfaces.
        /// </summary>
        List<object> Retrieve(string whereExpression, List<object> whereArgs, DbTransaction transaction = null);

        object Default();

        /// <summary>
        /// Counts all elements for which the provided expression is true.
        /// </summary>
        /// <typeparam name="T">Type of the Selector Container. MUST be Model.</typeparam>
        /// <param name="selector">Lambda Expression representing the 'Selection Container' (literally a type holding nothing but entities) and the boolean predicate to use when selecting entity instances.</param>
        /// <param name="transaction">If a transaction is in progress and used to filter the results.</param>
        int Count<T>(Expression<Func<T, bool>> selector, DbTransaction transaction = null);

        IEnumerable<T> Where<T>(Expression<Func<T, bool>> selector, DbTransaction transaction = null);

        bool UseCachedValues { get; set; }
        IDBSetCache Cache {get;}
    }
}
