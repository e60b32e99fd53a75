/*
 * Collects initializer and QueryBuilder pairs in the order they are added. It renders one SELECT
 * DISTINCT statement per pair and joins them with blank lines into a single string. Each statement
 * takes its select list from its own initializer. Its FROM and joins come from the first
 * initializer added, followed by its builder's joins and WHERE text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRINOR.Entity.Storage
{
    public class DataSetQueryBuilder
    {
        private readonly List<KeyValuePair<Core.IEntityDBInitializer, QueryBuilder>> _Queries =
            new List<KeyValuePair<Core.IEntityDBInitializer, QueryBuilder>>();

        public int TableCount
        {
            get { return _Queries.Count; }
        }

        public void Add(Core.IEntityDBInitializer entityMetaData, QueryBuilder qb)
        {
            _Queries.Add(new KeyValuePair<Core.IEntityDBInitializer, QueryBuilder>(entityMetaData, qb));
        }

        public KeyValuePair<Core.IEntityDBInitializer, QueryBuilder> this[int i]
        {
            get { return _Queries[i]; }
        }

        public string BuildDataSetQuery()
        {
            string where = "";

            // First throws InvalidOperationException when nothing has been added. This first
            // initializer is the root passed to BuildEntityFromAndJoins for every statement.
            Core.IEntityDBInitializer sot =
                _Queries.First()
                    .Key;

            foreach (var serviceObjectTypeQueryBuilder in _Queries)
            {
                Core.IEntityDBInitializer info = serviceObjectTypeQueryBuilder.Key;
                QueryBuilder queryBuilder = serviceObjectTypeQueryBuilder.Value;

                string sql = "SELECT DISTINCT " + info.LanguageService.BuildCommaDelimetedSelectList(info, false, new Dictionary<string, string>());

                sql += Environment.NewLine;

                sql += info.LanguageService.BuildEntityFromAndJoins(sot, false);

                if (queryBuilder.Joins.Any())
                {
                    string ijs = string.Join(Environment.NewLine,
                                             queryBuilder.Joins.Select(
                                                 fo => fo.BuildInnerJoin("", "", false, false)));

                    sql += ijs;
                }

                // Where must be set. Each WhereString read numbers its parameters from @parm0
                // again, so names repeat across statements.
                sql += " WHERE " + queryBuilder.Where.WhereString;

                where +=
                    sql +
                    Environment.NewLine + Environment.NewLine;
            }
            return where;
        }
    }
}
