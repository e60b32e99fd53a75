/*
 * Holds the join resolvers and WHERE expression for one table's query; DataSetQueryBuilder reads
 * only Joins and Where when it builds its statements.
 */
using System.Collections.Generic;

namespace DALRINOR.Common.DB.PCL
{
    public class QueryBuilder
    {
        [System.Obsolete("This is not implemented yet.")]
        public Dictionary<Dictionary<IEntityDBInitializer, string>, Dictionary<ColumnAttribute, string>> Select
        { get; set; } = new Dictionary<Dictionary<IEntityDBInitializer, string>, Dictionary<ColumnAttribute, string>>();

        /// <summary>
        /// Starts empty, so a query with no joins needs no setup here.
        /// </summary>
        public List<IRelationshipResolver> Joins { get; set; } = new List<IRelationshipResolver>();

        public QueryBuilder()
        { }

        [System.Obsolete("This is not implemented yet.")]
        public IEntityDBInitializer From { get; set; }
        [System.Obsolete("This is not implemented yet.")]
        public string FromAlias { get; set; }

        /// <summary>
        /// Has no default; it must be set before DataSetQueryBuilder builds, because that code
        /// reads its WhereString.
        /// </summary>
        public WhereExpression Where { get; set; }
    }
}
