/*
 * Imports delimited text lines into a SQL Server table inside a caller's transaction, checks
 * whether a table exists on SQL Server or SQLite, and rebuilds or reorganizes fragmented indexes.
 * The import loads the table's schema and column defaults and fills empty or missing NOT NULL
 * fields. When the table has an identity column, it adds that column to the generated insert
 * command and turns IDENTITY_INSERT on, then off again in a finally block. It writes rows through
 * a data adapter in batches. The import and the index rebuild both use QuoteTableName or
 * QuoteName, so every identifier placed in SQL text is bracket-quoted.
 */
namespace DALRINOR.Entity.Storage.TSQL.ScriptEngine
{
    using DALRINOR.Common.DB.PCL;
    using DAL = DALRINOR.Common.DB.PCL.DALUtils;
    using DALRINOR.Common.Extensions.PCL;
    using DALRINOR.Common.PCL;
    using DALRINOR.Common.PCL.Gui;
    using DALRINOR.Entity.View.Core;

    using Microsoft.Data.SqlClient;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// For setup/data operations that might span multiple databases (e.c. external bookmarks, external reports...)
    /// </summary>
    public class CommonDbUtilsDAL : DALBase, ICommonDbDAL
    {
        #region Constructor 
        /// <summary>
        /// The connection provider goes to the base class, and TableExists reads its Implementation
        /// to choose the SQL dialect.
        /// </summary>
        public CommonDbUtilsDAL(IDBConnectionProvider connectionProvider)
            : base(connectionProvider) { }
        #endregion


        #region Import Text File

        /// <summary>
        /// Pass in a transaction if append is set to true otherwise it won't be included. Append is used for multi-batch data imports into the same object. The view which calls this is expected to maintain the transaction throughout the batches.
        /// </summary>
        /// <param name="fileLines"></param>
        /// <param name="delimiter"></param>
        /// <param name="tableName"></param>
        /// <param name="importDescription"></param>
        /// <param name="transaction"></param>
        /// <param name="append"></param>
        public void ImportTextFileToDatabase(string[] fileLines, string delimiter, string tableName, string importDescription, DbTransaction transaction, bool append)
        {
            // Declared outside the try block so the error message can include the script that
            // failed.
            string sql = string.Empty;
            // Every piece of SQL text built below uses this quoted form, for example
            // "dbo.[My]]Table]" becomes "[dbo].[My]]Table]".
            var quotedTableName = QuoteTableName(tableName);

            // In append mode the table is not emptied, so successive batches add up in the same
            // transaction.
            if (!append)
            {
                try
                {
                    // The script puts the name inside a T-SQL string literal, so single quotes are
                    // doubled. It uses DELETE when the table is a parent or is referenced in any
                    // foreign key, and TRUNCATE otherwise.
                    sql = string.Format(DbScripts.UtilEmptyTableSQL, quotedTableName.Replace("'", "''"));
                    using (var cmd = transaction.CreateCommand())
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception exc)
                {
                    // The original exception is kept as the inner exception, and the message shows
                    // the exact script that ran.
                    var msg = $"Error while importing data into table '{tableName}': Unable to empty table using SQL:{Environment.NewLine}{Environment.NewLine}--------{Environment.NewLine}{sql}{Environment.NewLine}--------";
                    throw new DALRINORCommonPortableException(msg, exc);
                } 
            }

            using (DbDataAdapter da = new SqlDataAdapter())
            {
                // The select command is created from the caller's transaction, so Fill, FillSchema
                // and the builder's insert command all run in it.
                da.SelectCommand = transaction.CreateCommand();
                da.SelectCommand.CommandType = CommandType.Text;
                da.SelectCommand.CommandText = "SELECT * FROM " + quotedTableName;

                var dt = new DataTable();
                // Fill loads the table's current rows. They are in the Unchanged state, so Update
                // writes only the rows added by this method.
                da.Fill(dt);

                // this is important so the dt knows about auto increment, default values and all the nice sql stuff
                da.FillSchema(dt, SchemaType.Mapped);

                // Update sends inserted rows to the server in groups of this many statements.
                da.UpdateBatchSize = 250;
                // This timeout applies only to the select command, not to the insert command set
                // below.
                da.SelectCommand.CommandTimeout = 0; // no timeout

                // in memory store of all default values, used for NOT NULL cols
                var defaultValues = new Dictionary<string, string>();
                // Holds the raw default expressions that look like function calls, keyed by column
                // name, so the server can evaluate them below.
                var functionDefaults = new Dictionary<string, string>();

                using (var cmd = (SqlCommand)transaction.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // The schema and name are resolved from the quoted table name, the same way
                    // the table itself is selected.
                    cmd.CommandText = "select COLUMN_NAME, COLUMN_DEFAULT from INFORMATION_SCHEMA.COLUMNS where TABLE_SCHEMA = OBJECT_SCHEMA_NAME(OBJECT_ID(@tableName)) and TABLE_NAME = OBJECT_NAME(OBJECT_ID(@tableName)) and COLUMN_DEFAULT is not null";
                    // OBJECT_ID resolves the quoted, possibly schema-qualified name. An unknown
                    // name gives NULL, no rows match, and both dictionaries stay empty.
                    cmd.Parameters.AddWithValue("@tableName", quotedTableName);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                var defVal = reader["COLUMN_DEFAULT"].ToString();
                                // The pattern needs a word character before "(", so "(getdate())"
                                // counts as a function default and "((0))" or "('abc')" do not.
                                if (Regex.IsMatch(defVal, @"\w\s*\(")) functionDefaults.Add(reader["COLUMN_NAME"].ToString(), defVal);
                                // Removing all parentheses and quotes turns "((0))" into "0" and
                                // "('N')" into "N", which Convert.ChangeType can parse later.
                                defVal = defVal.Replace("(", string.Empty).Replace(")", string.Empty).Replace("'", string.Empty);
                                defaultValues.Add(reader["COLUMN_NAME"].ToString(), defVal);
                            }
                        }
                    }

                    // Defaults that call a function are evaluated on the server.
                    foreach (var fn in functionDefaults)
                    {
                        // The parameter left over from the column query is cleared before each
                        // expression runs.
                        cmd.Parameters.Clear();
                        cmd.CommandText = "select " + fn.Value;
                        // The stripped text is replaced with the value the server returns. For
                        // example, the raw "(getdate())" becomes the current date and time as a
                        // string.
                        defaultValues[fn.Key] = Convert.ToString(cmd.ExecuteScalar());
                    }
                }

                var containsAutoIncrementColumn = false;
                DataColumn autoIncrementColumn = null;
                // Only the first auto-increment column is used; the loop stops at it.
                foreach (DataColumn column in dt.Columns)
                {
                    if (column.AutoIncrement)
                    {
                        containsAutoIncrementColumn = true;
                        autoIncrementColumn = column;
                        break;
                    }
                }

                SqlCommand insertCommand;
                using (var cb1 = new SqlCommandBuilder((SqlDataAdapter)da))
                {
                    // Passing true names the parameters after the columns, such as @Name, which
                    // the identity parameter added below follows. The generated insert leaves out
                    // the auto-increment column, so that column is added by hand.
                    insertCommand = cb1.GetInsertCommand(true).Clone();
                }

                if (containsAutoIncrementColumn)
                {
                    // enable identity insert 
                    using (var cmd = (SqlCommand)transaction.CreateCommand())
                    {
                        cmd.CommandType = CommandType.Text;
                        // Lets the file's values be written into the identity column. The finally
                        // block below turns it off again.
                        cmd.CommandText = "SET IDENTITY_INSERT " + quotedTableName + " ON";
                        cmd.ExecuteNonQuery();
                    }

                    // now we need to modify the insert and add the field
                    var matched = CommonDBUtils.InsertCommandRegEx.Match(insertCommand.CommandText);
                    if (!matched.Success) throw new DALRINORCommonPortableException("Failed matching insert-command-reg-ex to '" + insertCommand.CommandText + "'");

                    var start = matched.Groups["thestart"].Value;
                    // The identity column is put first in the column list, and its parameter is
                    // put first in the value list, matching the parameter inserted at index 0.
                    var columns = "[" + autoIncrementColumn.ColumnName + "], " + matched.Groups["columns"].Value;
                    var themiddle = matched.Groups["themiddle"].Value;
                    var columnvalues = "@" + autoIncrementColumn.ColumnName + ", " + matched.Groups["columnvalues"].Value;
                    var theend = matched.Groups["theend"].Value;

                    insertCommand.CommandText = start + columns + themiddle + columnvalues + theend;
                    var sqlType = CommonDBUtils.SqlDbTypeForDataType(autoIncrementColumn.DataType);
                    // Using the column name as the source column makes Update read each row's
                    // identity value from the DataTable.
                    var param = new SqlParameter("@" + autoIncrementColumn.ColumnName, sqlType, autoIncrementColumn.MaxLength, autoIncrementColumn.ColumnName);
                    insertCommand.Parameters.Insert(0, param);
                }

                // The insert command joins the caller's transaction, which the caller must later
                // commit or roll back.
                insertCommand.Transaction = (SqlTransaction)transaction;
                da.InsertCommand = insertCommand;


                var statusText = $"Importing data into table '{tableName}'...";
                if (!string.IsNullOrEmpty(importDescription)) statusText = $"Importing {importDescription} data...";
                using (var helper = new ProgressHelper(statusText))
                {
                    var i = 0;
                    try
                    {
                        // Blank lines are removed before counting, so the progress percent and the
                        // "Bad Line #" number count only non-blank lines.
                        fileLines = fileLines.Where(line => !string.IsNullOrEmpty(line.Trim())).ToArray();    // for trailing line breaks and other mayhem, assumes there will never be a valid record completely empty!

                        var delim = new string[] { delimiter };
                        int percent = 0;
                        int lastPercent = 0;
                        foreach (var fileLine in fileLines)
                        {
                            i++;
                            var row = dt.NewRow();
                            // With StringSplitOptions.None, empty fields are kept, so field j
                            // stays aligned with column j: "a,,c" gives ["a","","c"]. A line with
                            // more fields than the table has columns fails on dt.Columns[j] and is
                            // reported as a bad line.
                            var row_data = fileLine.Split(delim, StringSplitOptions.None);
                            for (var j = 0; j < row_data.Length; j++)
                            {
                                if (!String.IsNullOrEmpty(row_data[j]))
                                {
                                    // Only the exact text "1" means true. Any other non-empty
                                    // text, including "true", becomes false.
                                    if (dt.Columns[j].DataType == typeof(bool)) row[j] = row_data[j] == "1";
                                    else if (dt.Columns[j].DataType == typeof(DateTime))
                                    {
                                        var minDate = new DateTime(1900, 1, 1, 0, 0, 0);
                                        var maxDate = new DateTime(2079, 6, 6, 11, 59, 59);
                                        // Dates are parsed with Convert.ChangeType, so the current
                                        // culture's format applies. Values are clamped into the
                                        // range from 1900-01-01 to 2079-06-06 11:59:59, so
                                        // "1850-03-01" is stored as 1900-01-01.
                                        if (DateTime.Compare((DateTime)Convert.ChangeType(row_data[j], dt.Columns[j].DataType), minDate) < 0) row[j] = minDate; // sql server minimum datetime
                                        else if (DateTime.Compare((DateTime)Convert.ChangeType(row_data[j], dt.Columns[j].DataType), maxDate) > 0) row[j] = maxDate;
                                        else row[j] = Convert.ChangeType(row_data[j], dt.Columns[j].DataType);
                                    }
                                    else row[j] = Convert.ChangeType(row_data[j], dt.Columns[j].DataType);
                                }
                                else
                                {
                                    var col = dt.Columns[j];
                                    // An empty field in a NOT NULL column takes the column's
                                    // default, for example "((0))" becomes "0", which becomes
                                    // false for a bit column. A nullable column, or one with no
                                    // default, is left unset.
                                    if (!col.AllowDBNull)
                                    {
                                        if (defaultValues.ContainsKey(col.ColumnName))
                                        {
                                            if (dt.Columns[j].DataType == typeof(bool)) row[j] = defaultValues[col.ColumnName] == "1";
                                            else row[j] = Convert.ChangeType(defaultValues[col.ColumnName], dt.Columns[j].DataType);
                                        }
                                    }
                                }
                            }


                            // for csv files that do not specify the last N columns, specify (assumed) default values if required by schema
                            for (var j = row_data.Length; j < dt.Columns.Count; j++)
                            {
                                // Trailing columns missing from the line get their default. If a
                                // NOT NULL column has no default, it gets the CLR default for its
                                // type, such as 0 or false. A string column gets an empty string.
                                var col = dt.Columns[j];
                                // Nullable trailing columns are skipped and keep whatever value
                                // the new row starts with.
                                if (!col.AllowDBNull)
                                {
                                    if (defaultValues.ContainsKey(col.ColumnName))
                                    {
                                        if (dt.Columns[j].DataType == typeof(bool)) row[j] = defaultValues[col.ColumnName] == "1";
                                        else row[j] = Convert.ChangeType(defaultValues[col.ColumnName], dt.Columns[j].DataType);
                                    }
                                    else row[j] = dt.Columns[j].DataType == typeof(string) ? string.Empty : Activator.CreateInstance(dt.Columns[j].DataType);
                                }
                            }

                            percent = i * 100 / fileLines.Length;
                            if (percent != lastPercent)
                            {
                                lastPercent = percent;
                                helper.SetMainStatus(lastPercent);
                                // For more than 10,000 lines, the pending rows are written at 20,
                                // 40, 60 and 80 percent, and the table is cleared to limit memory.
                                // Clearing also drops the rows loaded by Fill, which are Unchanged
                                // and need no write.
                                if (fileLines.Length > 10000 && lastPercent % 20 == 0 && lastPercent != 100)
                                {
                                    Trace.WriteLine("Saving data to " + tableName + ", i=" + i + " | " + lastPercent + "%...", $"{nameof(CommonDBUtils)}:{nameof(ImportTextFileToDatabase)}");
                                    da.Update(dt);
                                    dt.Rows.Clear();
                                }
                            }

                            // The current line's row is added after any flush above, so it is
                            // written in the next batch.
                            dt.Rows.Add(row);
                        }

                        Trace.WriteLine("Saving data to " + tableName + "...", $"{nameof(CommonDBUtils)}:{nameof(ImportTextFileToDatabase)}");
                        statusText = $"Saving data to {tableName}...";
                        if (!string.IsNullOrEmpty(importDescription)) statusText = $"Saving {importDescription} data...";
                        helper.SetMainStatus(statusText, 100);
                        // Writes every row added since the last flush.
                        da.Update(dt);
                        helper.HideMainProgress();
                    }
                    catch (Exception exc)
                    {

                        // The number i is the 1-based position among non-blank lines. If Update
                        // fails, it is the last line read, not necessarily the row that failed.
                        var msg = $"Error saving data to table:{Environment.NewLine}{tableName}{Environment.NewLine}{Environment.NewLine}Bad Line #{i}";
                        throw new DALRINORCommonPortableException(msg, exc);
                    }
                    finally
                    {
                        // SQL Server allows IDENTITY_INSERT on only one table per session, so it
                        // is turned off whether the import succeeded or failed.
                        if (containsAutoIncrementColumn)
                        {
                            // disable identity insert
                            using (var cmd = transaction.CreateCommand())
                            {
                                cmd.CommandType = CommandType.Text;
                                cmd.CommandText = "SET IDENTITY_INSERT " + quotedTableName + " OFF";
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits a (possibly bracketed, possibly schema-qualified) table name into its parts and quotes each part as an identifier.
        /// </summary>
        private static string QuoteTableName(string tableName)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            var inBrackets = false;
            // Inside brackets, "]]" is an escaped "]" and dots are kept. Outside brackets, a dot
            // ends a part. For example, "dbo.[a.b]" gives the parts "dbo" and "a.b".
            for (var k = 0; k < tableName.Length; k++)
            {
                var c = tableName[k];
                if (inBrackets)
                {
                    if (c == ']')
                    {
                        if (k + 1 < tableName.Length && tableName[k + 1] == ']') { current.Append(']'); k++; }
                        else inBrackets = false;
                    }
                    else current.Append(c);
                }
                else if (c == '[') inBrackets = true;
                else if (c == '.') { parts.Add(current.ToString()); current.Clear(); }
                else current.Append(c);
            }

            // The last part is added after the loop. An empty name gives one empty part, which is
            // quoted as "[]".
            parts.Add(current.ToString());
            // Each part is trimmed, so "[ x ]" and " x" both become "[x]".
            return string.Join(".", parts.Select(p => QuoteName(p.Trim())));
        }

        private static string QuoteName(string name)
        {
            using (var builder = new SqlCommandBuilder())
            {
                // QuoteIdentifier wraps the name in brackets and doubles any "]" inside it, so
                // "a]b" becomes "[a]]b]".
                return builder.QuoteIdentifier(name);
            }
        }

        /// <summary>
        /// converts a C# type into an SqlDbType, eg Boolean into SqlDbType.Bit
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public SqlDbType SqlDbTypeForDataType(Type type)
        {
            var param = new SqlParameter();
            // This is the type converter for the DbType enum, which converts an enum member name
            // given as a string.
            var converter = TypeDescriptor.GetConverter(param.DbType);

            if (converter.CanConvertFrom(type))
            {
                // Both branches convert the CLR type's short name into a DbType member, for
                // example typeof(Int32) gives "Int32", then DbType.Int32, then SqlDbType.Int.
                param.DbType = (DbType)converter.ConvertFrom(type.Name);
            }
            else
            {
                try
                {
                    // A name that matches no DbType member throws here, and the parameter keeps
                    // its initial type.
                    param.DbType = (DbType)converter.ConvertFrom(type.Name);
                }
                catch (System.Exception)
                {
                    // ignore quietly and keep the parameter's default type
                }
            }

            // Setting DbType on a SqlParameter also sets the matching SqlDbType, which is what is
            // returned, for example DbType.Boolean gives SqlDbType.Bit.
            return param.SqlDbType;
        }

        #endregion

        #region Table Utilities


        /// <summary>
        /// Used by import code, supports only searching the current database instance.
        /// </summary>
        /// <param name="emptyCommand"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public bool TableExists(DbCommand emptyCommand, string tableName, bool useFuzyNameMatch)
        {
            // Brackets are removed before splitting, so "[dbo].[Orders]" gives the schema "dbo"
            // and the table "Orders".
            tableName = tableName.Replace("[", string.Empty).Replace("]", string.Empty);

            var sql = string.Empty;
            var parameterValue = string.Empty;
            var schemaName = string.Empty;
            if (tableName.Contains("."))
            {
                var parts = tableName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                // Empty segments are dropped, so "dbo..Orders" still gives two parts, but "a.b.c"
                // throws.
                if (parts.Length != 2) throw new ArgumentException("Specified tablename '" + tableName + "' appears invalid.", nameof(tableName));
                schemaName = parts[0];
                tableName = parts[1];
            }

            if (useFuzyNameMatch)
            {
                if (this.ConnectionProvider.Implementation == SqlImplementation.SqlServer || this.ConnectionProvider.Implementation == SqlImplementation.SqlServerDotNetFrameworkCSharp) // or SQL server
                {
                    sql = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME LIKE @layername";
                }
                else if (this.ConnectionProvider.Implementation == SqlImplementation.Sqlite)
                {
                    sql = "SELECT * FROM sqlite_master WHERE name LIKE @layername";
                }

                // The LIKE pattern matches any table whose name contains the text, so "Ord" also
                // finds "OrdersArchive".
                parameterValue = $"%{tableName}%";
            }
            else
            {
                if (this.ConnectionProvider.Implementation == SqlImplementation.SqlServer || this.ConnectionProvider.Implementation == SqlImplementation.SqlServerDotNetFrameworkCSharp) // or SQL server
                {
                    sql = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @layername";
                }
                else if (this.ConnectionProvider.Implementation == SqlImplementation.Sqlite)
                {
                    sql = "SELECT * FROM sqlite_master WHERE name = @layername";
                }

                parameterValue = tableName;
            }

            // The schema filter and the exclusion of views apply only to SQL Server. On SQLite any
            // schema part is ignored.
            if (this.ConnectionProvider.Implementation == SqlImplementation.SqlServer || this.ConnectionProvider.Implementation == SqlImplementation.SqlServerDotNetFrameworkCSharp) // or SQL server
            {
                if (!string.IsNullOrEmpty(schemaName))
                {
                    sql += " AND TABLE_SCHEMA = @schema";
                }

                sql += " AND TABLE_TYPE<>'VIEW'";
            }


            // The wrapper returns a single 1 when a match exists and no row otherwise, whatever
            // the inner query selects.
            sql = $"SELECT 1 WHERE EXISTS ({sql})";

            long count = 0;
            // The clone keeps the parameters added here off the caller's command.
            using (var cmdCheckTableExists = emptyCommand.Clone()) /*Clone because we will add parameters used for no other reason*/
            {
                cmdCheckTableExists.CommandText = sql;
                cmdCheckTableExists.AddParameterWithValue("@layername", parameterValue);
                if (!String.IsNullOrEmpty(schemaName))
                {
                    if (this.ConnectionProvider.Implementation == SqlImplementation.SqlServer || this.ConnectionProvider.Implementation == SqlImplementation.SqlServerDotNetFrameworkCSharp) // or SQL server
                    {
                        cmdCheckTableExists.AddParameterWithValue("@schema", schemaName);
                    }
                }

                // The caller's transaction is copied explicitly onto the clone before it runs.
                cmdCheckTableExists.Transaction = emptyCommand.Transaction;
                var checkCountObj = cmdCheckTableExists.ExecuteScalar();
                // With no match, ExecuteScalar returns null, which becomes a count of 0, so the
                // method returns false.
                count = Convert.ToInt64(checkCountObj == null ? 0 : checkCountObj);
            }

            return count > 0;
        }


        public void RebuildDatabaseIndexes(IDBConnectionProvider connectionInfo, object invokerForm, bool allTables, int timoutSeconds)
        {
            ProgressHelper progress = null;
            // Progress goes to the caller's notifier if it has one; otherwise a ProgressHelper is
            // created and later disposed on the UI thread.
            var notifier = invokerForm as ILongProcessNotifier;
            try
            {
                // start progress on UI thread
                if (notifier != null)
                {
                    notifier.SetSubStatus("Rebuilding Database Indexes");
                }
                else
                {
                    CAL.Common.DoOnUIThread(
                    () => { progress = new ProgressHelper("Rebuilding Indexes...", true); },
                        invokerForm);
                }

                // For each table, the query takes the highest fragmentation among its indexes with
                // index_id above 0 that exceed the threshold put in {0}. The most fragmented
                // tables come first.
                var sql = @"WITH cte ([object_id],index_id,avg_fragmentation_in_percent,fragment_count,page_count,avg_fragment_size_in_pages) AS ( SELECT object_id, index_id, avg_fragmentation_in_percent, fragment_count,page_count,avg_fragment_size_in_pages  FROM sys.dm_db_index_physical_stats(DB_ID(),DEFAULT,DEFAULT,DEFAULT,DEFAULT) ) 
 SELECT sys.objects.name AS 'Name', sys.schemas.name AS 'schema_name', Max(avg_fragmentation_in_percent) AS avg_fragmentation_in_percent FROM sys.objects
INNER JOIN cte ON sys.objects.object_id = cte.object_id
INNER JOIN sys.schemas ON sys.objects.Schema_id=sys.schemas.schema_ID
WHERE index_id>0 AND avg_fragmentation_in_percent>{0}
GROUP BY sys.objects.name, sys.schemas.name
ORDER BY avg_fragmentation_in_percent DESC
";

                var sqlTrigger = "10";
                if (!allTables)
                {
                    // When only some tables are wanted, only tables with fragmentation above 30
                    // are returned, instead of above 10.
                    sqlTrigger = "30";
                }

                using (var dt = DAL.Inline.GetDataTable(connectionInfo, true, string.Format(sql, sqlTrigger)))
                {
                    var i = 0;
                    var rc = dt.Rows.Count;
                    foreach (DataRow row in dt.Rows)
                    {
                        i++;
                        var tableName = row["name"].ToString();

                        // update progress on UI thread
                        if (notifier != null)
                        {
                            // Rows are counted from 1, so the last one reports 100, and rc is at
                            // least 1 inside the loop.
                            notifier.UpdateProgress(i * 100 / rc);
                        }
                        else
                        {
                            progress.SetMainStatus("Rebuilding Indexes: " + tableName + "...", i * 100 / rc);
                        }


                        try
                        {
                            // do index reorganising
                            string fragSql = null;
                            var fragmentation = default(decimal);
                            // Text that cannot be parsed leaves fragmentation at 0, which leads to
                            // REORGANIZE.
                            Decimal.TryParse(row["avg_fragmentation_in_percent"].ToString(), out fragmentation);
                            // A table at 45.2 is rebuilt with fill factor 80, and one at 12 is
                            // reorganized. When allTables is false, every returned row is above
                            // 30, so each table is rebuilt.
                            if (fragmentation > new decimal(30))
                            {
                                fragSql = string.Format(@"ALTER INDEX ALL ON {0}.{1} REBUILD WITH (FILLFACTOR = 80)", QuoteName(row["schema_name"].ToString()), QuoteName(tableName));

                            }
                            else
                            {
                                fragSql = string.Format(@"ALTER INDEX ALL ON {0}.{1} REORGANIZE", QuoteName(row["schema_name"].ToString()), QuoteName(tableName));
                            }

                            // Each statement runs on its own through the connection info, with the
                            // caller's timeout.
                            DAL.Inline.ExecuteNonQuery(connectionInfo, fragSql, timoutSeconds);
                        }
                        catch (SqlException exc)
                        {
                            // A SQL error on one table is logged, and the loop continues with the
                            // next table.
                            Trace.WriteLine("Swallowed exception (" + exc.GetType().Name + ") Rebuilding index for " + row["name"].ToString() + ": " + exc.ToHumanReadableString(), $"{nameof(CommonDBUtils)}");
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any other failure, such as a failed connection or query, is logged and not
                // rethrown.
                Trace.WriteLine("Swallowed exception (" + exc.GetType().Name + ") exception opening connection to rebuild indexes: " + exc.ToHumanReadableString(), $"{nameof(CommonDBUtils)}");
            }
            finally
            {
                if (progress != null)
                {
                    // The ProgressHelper was created on the UI thread and is disposed there too.
                    CAL.Common.DoOnUIThread(
                        () => { progress.Dispose(); },
                        invokerForm);
                }

                // update
                if (notifier != null)
                {
                    // The notifier's progress is reset to 0 when the method finishes.
                    notifier.UpdateProgress(0);
                }
            }
        }


        #endregion

    }
}
