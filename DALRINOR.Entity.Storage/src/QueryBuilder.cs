/*
 * Attaches a typed filter to a query builder, stored as an expression tree rather than a compiled
 * delegate.
 */
using System;
using System.Linq.Expressions;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    internal class QueryBuilder<T> : QueryBuilder
    {
        public Expression<Func<T, bool>> Selector { get; }

        public QueryBuilder(Expression<Func<T, bool>> selector)
        {
            Selector = selector;
        }
    }
}
