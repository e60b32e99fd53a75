using System.Data;
using System.Data.Common;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Parameters bound to a DataTable column, for the commands a DbDataAdapter runs on Update.
    /// </summary>
    public static class DbCommandParameterExtensions
    {
        /// <summary>
        /// Adds a parameter of that name, type and size whose value comes from sourceColumn of the
        /// row being written.
        /// </summary>
        public static DbParameter AddParameter(this DbCommand command, string parameterName, DbType dbType, int size, string sourceColumn)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.DbType = dbType;
            parameter.Size = size;
            parameter.SourceColumn = sourceColumn;
            command.Parameters.Add(parameter);
            return parameter;
        }
    }
}
