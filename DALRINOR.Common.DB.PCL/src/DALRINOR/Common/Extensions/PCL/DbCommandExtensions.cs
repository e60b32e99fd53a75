using System;
using System.Data.Common;

namespace DALRINOR.Common.Extensions.PCL
{
    /// <summary>
    /// Provider-neutral command helpers the data layer calls on DbTransaction and DbCommand.
    /// </summary>
    public static class DbCommandExtensions
    {
        /// <summary>
        /// A new command on the transaction's connection, enlisted in the transaction.
        /// </summary>
        public static DbCommand CreateCommand(this DbTransaction transaction)
        {
            DbCommand command = transaction.Connection.CreateCommand();
            command.Transaction = transaction;
            return command;
        }

        /// <summary>
        /// Adds a parameter of that name and value; a null value is sent as DBNull.
        /// </summary>
        public static void AddParameterWithValue(this DbCommand command, string parameterName, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// A copy of the command (text, parameters, connection and transaction) through the
        /// provider's ICloneable.
        /// </summary>
        public static DbCommand Clone(this DbCommand command)
        {
            return (DbCommand)((ICloneable)command).Clone();
        }
    }
}
