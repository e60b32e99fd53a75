/*
 * Holds the parts of one query. DataSetQueryBuilder reads only Joins and Where.
 */
using System.Collections.Generic;
using DALRINOR.Entity.Storage.Core;

namespace DALRINOR.Entity.Storage
{
    public class QueryBuilder
    {
        [System.Obsolete("This is not implemented yet.")]
        public Dictionary<Dictionary<Core.IEntityDBInitializer, string>, Dictionary<ColumnAttribute, string>> Select { get; set; }

        = new Dictionary<Dictionary<Core.IEntityDBInitializer, string>, Dictionary<ColumnAttribute, string>>();

        /// <summary>
        /// Starts empty; each resolver renders its own inner join.
        /// </summary>
        public List<IRelationshipResolver> Joins { get; set; } = new List<IRelationshipResolver>();

        [System.Obsolete("This is not implemented yet.")]
        public Core.IEntityDBInitializer From { get; set; }

        [System.Obsolete("This is not implemented yet.")]
        public string FromAlias { get; set; }

        /// <summary>
        /// Has no default value, so it must be assigned before the query is built.
        /// </summary>
        public WhereExpression Where { get; set; }
    }
}
