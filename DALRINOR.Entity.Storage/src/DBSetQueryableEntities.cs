/*
 * Holds a query without running it: a delegate and the builder it takes are stored together, and
 * results appear only on enumeration or conversion to a List or ObservableCollection. Each of
 * those paths invokes the delegate again, so every enumeration or conversion re-runs the query and
 * returns fresh results.
 */
using DALRINOR.Common.DB.PCL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DALRINOR.Entity.Storage
{
    public class DBSetQueryableEntities<TM> : DBSetQueryable, IEnumerable<TM> where TM : IEntityModel, new()
    {
        private readonly QueryBuilder _QueryBuilder;
        /// <summary>
        /// Called with _QueryBuilder on every enumeration and conversion; nothing here caches its
        /// results.
        /// </summary>
        private Func<QueryBuilder, IEnumerable<TM>> _Func;



        public DBSetInternal<TM> DBSet { get; }

        public DBSetQueryableEntities(Func<QueryBuilder, IEnumerable<TM>> func, QueryBuilder queryBuilder, DBSetInternal<TM> dbSet)
        {
            DBSet = dbSet;
            _Func = func;
            _QueryBuilder = queryBuilder;
        }

        /// <summary>
        /// Assigning this object to an ObservableCollection variable runs the query at that moment
        /// and copies the results into a new collection.
        /// </summary>
        public static implicit operator ObservableCollection<TM>(DBSetQueryableEntities<TM> queryable)
        {
            return queryable.Execute();
        }

        public static implicit operator List<TM>(DBSetQueryableEntities<TM> queryable)
        {
            return queryable.ExecuteAsList();
        }

        private List<TM> ExecuteAsList()
        {
            return new List<TM>(_Func.Invoke(_QueryBuilder));
        }

        private ObservableCollection<TM> Execute()
        {
            return new ObservableCollection<TM>(_Func.Invoke(_QueryBuilder));
        }

        public IEnumerator<TM> GetEnumerator()
        {
            return _Func.Invoke(_QueryBuilder).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
