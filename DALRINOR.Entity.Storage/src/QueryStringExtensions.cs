using System.Data.Common;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Runs a SQL text with name/value parameter pairs.
    /// </summary>
    internal static class QueryStringExtensions
    {
        /// <summary>
        /// The statement runs on the caller's transaction, so it commits or rolls back with the
        /// rest of that work.
        /// </summary>
        public static int ExecuteNonQuery(this string sql, DbTransaction transaction, params object[] parameters)
        {
            return DALUtils.Inline.ExecuteNonQuery(transaction, sql, parameters);
        }

        /// <summary>
        /// Uses the provider's connection instead of a transaction and returns whatever
        /// DALUtils.Inline reports.
        /// </summary>
        public static int ExecuteNonQuery(this string sql, IDBConnectionProvider connectionProvider, params object[] parameters)
        {
            return DALUtils.Inline.ExecuteNonQuery(connectionProvider, sql, parameters);
        }
    }
}
