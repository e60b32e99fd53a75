/*
 * Loads a delimited text file into a SQL Server table, either inside the caller's transaction or
 * inside one it opens and commits itself. Import reads every line, fetches an empty result set to
 * learn the table's column order and types, and reads column defaults from INFORMATION_SCHEMA,
 * working out function defaults ahead of time. Each line is split on the delimiter, and its fields
 * are converted by position into a DataRow. Empty or missing values in non-nullable columns are
 * filled from those defaults. Rows are buffered until about a million characters have been read,
 * and then Import_SaveToDB bulk-copies them, emptying the table first only on the first write when
 * append is false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using static DALRINOR.Common.DB.PCL.DALUtils;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Entity.Storage.TSQL;

using VELVATEC.Common.DB.Properties;

namespace VELVATEC.Common.DB
{
	using static DAL;

	/// <summary>
	/// Class that imports delimited text files into database tables
	/// </summary>
	public class BulkFileImporter
	{
		/// <summary>
		/// Raised to indicate progress of Importing Batch File process 
		/// </summary>
		public event BulkFileImporterStatusUpdatedEventHandler BulkFileImporterStatusUpdated;
		/// <summary>
		/// Calls the BulkFileImporterStatusUpdatedEventHandler event with pctDone as values
		/// </summary>
		/// <param name="pctDone"></param>
		private void OnBulkFileImporterStatusUpdated(int pctDone)
		{			
			// Copying the delegate first means a subscriber that unsubscribes between the null
			// check and the call cannot cause a null reference.
			BulkFileImporterStatusUpdatedEventHandler localHandle = BulkFileImporterStatusUpdated;
			
			if (localHandle != null)
			{
				localHandle(this, new BulkFileImporterEventArgs(pctDone));
			}
		}
		/// <summary>
		/// Calls the BulkFileImporterStatusUpdatedEventHandler event with status as values
		/// </summary>
		/// <param name="status">A message to let you know the status of the event</param>
		private void OnBulkFileImporterStatusUpdated(string status)
		{			
			BulkFileImporterStatusUpdatedEventHandler localHandle = BulkFileImporterStatusUpdated;
			
			if (localHandle != null)
			{
				localHandle(this, new BulkFileImporterEventArgs(status));
			}
		}
		/// <summary>
		/// Determines if the first row of the importing file should be skipped.
		/// </summary>
		public bool SkipHeaderRow { get; set; }

		/// <summary>
		/// Main overload, which all other overloads call. Field i of each line goes into column i
		/// of the table, so the file's field order must match the table's column order.
		/// </summary>
		public void Import(SqlTransaction transaction, string textFile, string delimiter, string tableName, bool append)
		{
			if (transaction == null)
			{
				throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null.");
			}
			if (string.IsNullOrEmpty(textFile))
			{
				throw new ArgumentNullException("textFile", "Parameter 'textFile' can not be null.");
			}
			if (string.IsNullOrEmpty(delimiter))
			{
				throw new ArgumentNullException("delimiter", "Parameter 'delimiter' can not be null.");
			}
			if (string.IsNullOrEmpty(tableName))
			{
				throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");
			}
			
			IList<string> lines = null;    
			int charCount;

			try
			{
				// Any read failure is wrapped, so the caller sees one message with the cause
				// inside; lines are split on Environment.NewLine and read with Encoding.Default.
				lines = PortableUtils.ReadWeirdTextFile(textFile, Environment.NewLine, Encoding.Default);
			}
			catch (Exception ex)
			{
				throw new Exception("Exception parsing textfile into lines.", ex);
			}

			// Counts characters buffered since the last write to the server; it decides when a
			// batch is flushed.
			charCount = 0;

			// The WHERE 1=0 query returns no rows, only the schema; the resulting table is both
			// the column map and the buffer that rows are added to.
			using (DataTable table = transaction.GetDataTable($"SELECT * FROM {tableName} WHERE 1=0"))
			{
				Dictionary<string, string> tableColumnsDefault = new Dictionary<string, string>();
				List<string> functionDefaults = new List<string>();

				// Only the dbo schema is searched, so a "dbo." prefix is removed and single quotes
				// are doubled before the name is placed in the literal.
				string strSel = "select COLUMN_NAME, COLUMN_DEFAULT " +
							 "from INFORMATION_SCHEMA.COLUMNS " +
							 "where TABLE_SCHEMA = 'dbo' and TABLE_NAME = '" + tableName.Replace("dbo.", string.Empty).Replace("'", "''") + "' and COLUMN_DEFAULT is not null";

				// Temp tables are listed in tempdb under a padded, suffixed name, hence the lookup of this
				// session's name through OBJECT_ID and the switch back to the current database afterwards.
				if (tableName.StartsWith("#"))
				{
					strSel = string.Format("USE tempdb; select COLUMN_NAME, COLUMN_DEFAULT " +
												 "from INFORMATION_SCHEMA.COLUMNS " +
												 "where TABLE_NAME = OBJECT_NAME(OBJECT_ID('tempdb..' + @tableName)) and COLUMN_DEFAULT is not null; USE [{0}]",
												  transaction.Connection.Database.Replace("]", "]]"));
				}

				// The @tableName parameter is used only by the temp-table query; the dbo query
				// already has the name inlined.
				using (DataTable tableColumns = transaction.GetDataTable(strSel, "@tableName", tableName))
				{
					foreach (DataRow dr in tableColumns.Rows)
					{
						string ColumnDefaultValue = dr["COLUMN_DEFAULT"].ToString();
						// SQL Server stores defaults wrapped in parentheses and quotes, e.g. ((0))
						// or ('N'); stripping these leaves 0 or N for later conversion. A default that
						// calls a function, such as (getdate()), is evaluated on the server instead;
						// one of a uniqueidentifier column, such as (newid()), is made per row.
						if (Regex.IsMatch(ColumnDefaultValue, @"\w\s*\("))
						{
							functionDefaults.Add(dr["COLUMN_NAME"].ToString());
							// A function default on a non-Guid column is run once here, so every
							// imported row gets the same value, such as a single getdate()
							// timestamp for the whole import.
							if (table.Columns[dr["COLUMN_NAME"].ToString()].DataType != typeof(Guid))
							{
								using (SqlCommand cmd = new SqlCommand("select " + ColumnDefaultValue, transaction.Connection, transaction))
								{
									ColumnDefaultValue = Convert.ToString(cmd.ExecuteScalar());
								}
							}
						}
						else
						{
							ColumnDefaultValue = ColumnDefaultValue.Replace("(", string.Empty).Replace(")", string.Empty).Replace("'", string.Empty);
						}
						// Keys are column names and values are the cleaned default text, or the
						// evaluated result for function defaults.
						tableColumnsDefault.Add(dr["COLUMN_NAME"].ToString(), ColumnDefaultValue);
					}
				}
				int statusPercentageDone, lineCount;
				statusPercentageDone = 0;
				lineCount = 0;

				try
				{                    
					foreach (string row in lines)
					{
						lineCount += 1;

						// lineCount is 1-based, so with SkipHeaderRow only the first physical line
						// is skipped, and it is also left out of charCount.
						if (SkipHeaderRow && lineCount == 1)
						{
							continue;
						}

						// Each line adds its length plus two for the line break; for example, a
						// 98-character line adds 100.
						charCount += (row.Length + 2);
						// Blank lines add no row but still count toward progress and the batch
						// size.
						if (!row.IsNullOrEmpty())
						{
							string[] arrRow = row.Split(new string[] { delimiter }, StringSplitOptions.None);
							DataRow dataRow = table.NewRow();

							DateTime timeMin = new DateTime(1900, 1, 1, 0, 0, 0);
							DateTime timeMax = new DateTime(2079, 6, 6, 11, 59, 59);


							for (int i = 0; i < arrRow.Length; ++i)
							{
								string colName = string.Empty;
								string colData = arrRow[i];
								try
								{
									// A line with more fields than the table has columns fails
									// here, and the message then shows an empty column name.
									colName = table.Columns[i].ColumnName;

									if (!string.IsNullOrEmpty(colData))
									{
										if (table.Columns[i].DataType == typeof(bool))
										{
											// Only the exact text "1" becomes true; "true", "0" or
											// anything else becomes false.
											dataRow[i] = colData == "1" ? true : false;
										}
										else
										{
                                            if (table.Columns[i].DataType == typeof(DateTime))
                                            {
                                                // Dates are clamped into the range 1900-01-01 to
                                                // 2079-06-06 11:59:59, so "1850-03-01" is stored as
                                                // 1900-01-01.
                                                if (DateTime.Compare((DateTime)Convert.ChangeType(colData, table.Columns[i].DataType), timeMin) < 0)
                                                {
                                                    dataRow[i] = timeMin;
                                                }
                                                else if(DateTime.Compare((DateTime)Convert.ChangeType(colData, table.Columns[i].DataType), timeMax) > 0)
                                                {
                                                    dataRow[i] = timeMax;
                                                }
                                                else
                                                {
                                                    dataRow[i] = Convert.ChangeType(colData, table.Columns[i].DataType);
                                                }
                                            }
                                            else
                                            {
                                                dataRow[i] = Convert.ChangeType(colData, table.Columns[i].DataType);
                                            }										
										}
									}
									else
									{
										// An empty field in a nullable column is left unset. In a
										// non-nullable column without a default it is also left
										// unset here, unlike the trailing-column loop below.
										DataColumn dc = table.Columns[i];
										if (!dc.AllowDBNull)
										{
											if (tableColumnsDefault.ContainsKey(dc.ColumnName))
											{
												if (table.Columns[i].DataType == typeof(bool))
												{
													dataRow[i] = tableColumnsDefault[dc.ColumnName] == "1" ? true : false;
												}
												else if (table.Columns[i].DataType == typeof(Guid))
												{
													// Convert.ChangeType makes no Guid from text, and each row needs its own new GUID.
													dataRow[i] = functionDefaults.Contains(dc.ColumnName) ? Guid.NewGuid() : new Guid(tableColumnsDefault[dc.ColumnName]);
												}
												else
												{
													dataRow[i] = Convert.ChangeType(tableColumnsDefault[dc.ColumnName], table.Columns[i].DataType);
												}

											}
										}
									}
								}
								catch (Exception)
								{
									// The original exception is not attached; the message gives
									// the column index, column name and raw field text instead.
									throw new Exception("Invalid Column Data. Column Index: " + i.ToString()
															+ ". Column Name: " + colName
															+ ". File Column Data: " + colData);
								}
							}

							// Columns the line does not reach are filled the same way, except that
							// a non-nullable column without a default gets the CLR default of its
							// type, such as 0 or DateTime.MinValue, or an empty string for a
							// string column.
							for (int i = arrRow.Length; i < table.Columns.Count; ++i)
							{
								DataColumn dc = table.Columns[i];

								if (!dc.AllowDBNull)
								{
									if (tableColumnsDefault.ContainsKey(dc.ColumnName))
									{
										if (table.Columns[i].DataType == typeof(bool))
										{
											dataRow[i] = tableColumnsDefault[dc.ColumnName] == "1" ? true : false;
										}
										else if (table.Columns[i].DataType == typeof(Guid))
										{
											dataRow[i] = functionDefaults.Contains(dc.ColumnName) ? Guid.NewGuid() : new Guid(tableColumnsDefault[dc.ColumnName]);
										}
										else
										{
											// The stripped default text is assigned as it is,
											// without Convert.ChangeType.
											dataRow[i] = tableColumnsDefault[dc.ColumnName];
										}
									}
									else
									{
										dataRow[i] = table.Columns[i].DataType == typeof(string) ? string.Empty : Activator.CreateInstance(table.Columns[i].DataType);
									}
								}
							}

							table.Rows.Add(dataRow);
						}

						int statusPercent = ((lineCount * 100) / lines.Count);
						// The event fires only when the integer percentage changes, so at most
						// about 100 progress events are raised.
						if (statusPercent != statusPercentageDone)
						{
							statusPercentageDone = statusPercent;
							this.OnBulkFileImporterStatusUpdated(statusPercentageDone);
						}

						
						// Once more than a million characters are buffered, rows are written and
						// cleared to limit memory use. append becomes true so that later batches
						// do not empty the table again.
						if (charCount > 1000000)
						{
							Import_SaveToDB(transaction, table, append, tableName);
							charCount = 0;
							append = true;

							table.Rows.Clear();
						}
					}

					// If no characters were counted since the last flush, nothing is written, so
					// an empty file with append false also leaves the table untouched.
					if (charCount > 0)
					{
						Import_SaveToDB(transaction, table, append, tableName);
					}

					// -1 marks the end of the import for subscribers.
					this.OnBulkFileImporterStatusUpdated(-1);
				}
				catch (Exception ex)
				{
					// lineCount is the 1-based line where the failure happened, header included.
					throw new Exception("Exception importing text file (Line #" + lineCount.ToString() + ")", ex);
				}
			}
		}

		public void Import(SqlTransaction transaction, string textFile, string delimiter, string tableName)
		{
			Import(transaction, textFile, delimiter, tableName, false);
		}

		public void Import(SqlTransaction transaction, string textFile, string tableName)
		{
			// Tab is the default delimiter, and append defaults to false, which replaces the
			// table's contents.
			Import(transaction, textFile, "\t", tableName, false);
		}

		public void Import(SqlTransaction transaction, string textFile, string tableName, bool append)
		{
			Import(transaction, textFile, "\t", tableName, append);
		}

		public void Import(SqlDBConnectionInfo sqlConnectionInfo, string textFile, string delimiter, string tableName, bool append)
		{
			// Only a SqlServerConnectionInfo works here; any other SqlDBConnectionInfo fails at
			// the cast.
			using (SqlConnection conn = new SqlConnection(((SqlServerConnectionInfo)sqlConnectionInfo).ADONETConnectionString))
			{
				conn.Open();
				using (SqlTransaction transaction = conn.BeginTransaction())
				{
					this.Import(transaction, textFile, delimiter, tableName, append);
					// If Import throws, Commit is skipped and disposing the transaction rolls back
					// every batch already copied.
					transaction.Commit();
				}
				conn.Close();
			}
		}

		public void Import(SqlDBConnectionInfo sqlConnectionInfo, string textFile, string delimiter, string tableName)
		{
			Import(sqlConnectionInfo, textFile, delimiter, tableName, false);
		}

		public void Import(SqlDBConnectionInfo sqlConnectionInfo, string textFile, string tableName)
		{
			Import(sqlConnectionInfo, textFile, "\t", tableName, false);
		}

		public void Import(SqlDBConnectionInfo sqlConnectionInfo, string textFile, string tableName, bool append)
		{
			Import(sqlConnectionInfo, textFile, "\t", tableName, append);
		}

		private void Import_SaveToDB(SqlTransaction transaction, DataTable table, bool append, string tableName)
		{
			try
			{
				string sqlText = string.Empty;

				if (!append)
				{
					// The 'append' parameter was false, so delete all records for the table and then do a standard 'append'
					try
					{
						// The resource SQL text is formatted with the table name as {0}.
						sqlText = string.Format(Resources.Util_EmptyTableSQL, tableName);
						transaction.ExecuteNonQuery(sqlText);
					}
					catch (Exception innerEx)
					{
						// The message repeats the SQL that failed, set between dashed lines.
						var msg = string.Format("Error while importing data into table '{0}': Unable to empty table using SQL:{2}{2}--------{2}{1}{2}--------", tableName, sqlText, Environment.NewLine);
						throw new Exception(msg, innerEx);
					}
				}

				// KeepIdentity keeps identity values from the file instead of letting the server
				// generate them, and passing the transaction keeps the copy inside it.
				SqlBulkCopy sbc = new SqlBulkCopy(transaction.Connection, SqlBulkCopyOptions.KeepIdentity, transaction);
				// Rows are sent in batches of 500, all within the same transaction.
				sbc.BatchSize = 500;
				sbc.DestinationTableName = tableName;
				sbc.WriteToServer(table);
			}
			catch (Exception ex)
			{
				throw new Exception("Exception inserting data into table: " + tableName, ex);
			}
		}
	}
}
