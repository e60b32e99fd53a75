/*
 * Collects pairs of entity metadata and QueryBuilder, then joins one SELECT DISTINCT statement per
 * pair into a single string, in the order they were added, with a blank line after each. Each
 * statement takes its select list from its own metadata's language service. The FROM and joins
 * text always comes from the first pair's metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRINOR.Common.DB.PCL
{
    public class DataSetQueryBuilder
    {
        private readonly List<KeyValuePair<IEntityDBInitializer, QueryBuilder>> _Queries = new List<KeyValuePair<IEntityDBInitializer, QueryBuilder>>();
        public int TableCount => _Queries.Count;

        public void Add(IEntityDBInitializer entityMetaData, QueryBuilder qb)
        {
            _Queries.Add(new KeyValuePair<IEntityDBInitializer, QueryBuilder>(entityMetaData, qb));
        }

        public KeyValuePair<IEntityDBInitializer, QueryBuilder> this[int i] => _Queries[i];

        public string BuildDataSetQuery()
        {
            string tempQuery = "";

            // First throws InvalidOperationException when nothing was added, so Add must be called
            // at least once before building.
            var header = _Queries.First();

            var headerMeta = header.Key;

            foreach (KeyValuePair<IEntityDBInitializer, QueryBuilder> kvp in _Queries)
            {
                var meta = kvp.Key;
                var query = kvp.Value;
                string q = "SELECT DISTINCT " + meta.LanguageService.BuildCommaDelimetedSelectList(meta, false, new Dictionary<string, string>(), null, null, false, null);

                q += Environment.NewLine;
                q += meta.LanguageService.BuildEntityFromAndJoins(headerMeta, false, null);

                // Each resolver's inner join text goes on its own line; with no joins, the WHERE
                // follows the FROM text directly.
                if (query.Joins.Any())
                {
                    var str = string.Join(Environment.NewLine, query.Joins.Select(fo => fo.BuildInnerJoin("", "", false, false)));

                    q += str;
                }

                q += " WHERE " + query.Where.WhereString;

                tempQuery += q + Environment.NewLine + Environment.NewLine;
            }

            return tempQuery;
        }

    }
}
