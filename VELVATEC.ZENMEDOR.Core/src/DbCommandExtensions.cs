using System.Data;
using System.Data.Common;
using DALRINOR.Common.DB.PCL;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// The short form of AddParameter the core's bulk inserts use (a parameter of that name and
    /// type whose precision, scale and source column the caller sets), and a SQL text's GetDataTable.
    /// </summary>
    internal static class DbCommandExtensions
    {
        public static DbParameter AddParameter(this DbCommand command, string parameterName, DbType dbType)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.DbType = dbType;
            command.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Runs a SQL text on the connection and returns its rows.
        /// </summary>
        public static DataTable GetDataTable(this string sql, IDBConnectionProvider connectionProvider)
        {
            return DALUtils.Inline.GetDataTable(connectionProvider, sql);
        }
    }
}
