using System;
using System.Collections.Generic;

namespace DALRINOR.Entity.Storage.Core
{
    public class CrudMechanic
    {
        public CrudMechanic(CrudOp op, QueryTerm term)
        {
            Op = op;
            Term = term;
        }

        public CrudOp Op { get; }

        public QueryTerm Term { get; }

        /// <summary>
        /// Public fields that start empty, where callers add column values for create and update.
        /// </summary>
        public Dictionary<ColumnAttribute, object> CreateColumns = new Dictionary<ColumnAttribute, object>();

        public Dictionary<ColumnAttribute, object> UpdateColumns = new Dictionary<ColumnAttribute, object>();

        /// <summary>
        /// This function will be called after the prerequisite code is written. You can use this to
        /// append any aditional query code etc.
        /// </summary>
        public Func<IEntityDBInitializer, ISQLLanguageService, string, string, string> QueryCustomization { get; set; }

        public Func<string, List<Object>, string> UpdateCustomization { get; set; }
    }
}
