using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using DALRINOR.Common.Extensions.PCL;
using ICSharpCode.SharpZipLib.Zip;
using VELVATEC.Common.DB;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Reads a bulk export (the zip ContractBulkExporter writes, or a folder) of web contract
    /// files (a contract's data set as XML), lists them with whether each contract is already in
    /// the database, and loads the ticked ones into it.
    /// </summary>
    public class ContractBulkImporter
    {
        private readonly ZENMEDORUserInfo _UserInfo;
        private DataTable _ContractTable;
        private readonly Dictionary<string, DataSet> _ContractDataSets = new Dictionary<string, DataSet>();

        public event ProgressChangedEventHandler ProgressChanged;

        public ContractBulkImporter(ZENMEDORUserInfo userInfo)
        {
            _UserInfo = userInfo;
        }

        private void OnProgressChanged(int pct, string status)
        {
            var handler = ProgressChanged;
            if (handler != null)
                handler(this, new ProgressChangedEventArgs(pct, status));
        }

        /// <summary>
        /// One row per contract file: Import, Exists, Failed, FailedReason, FileName,
        /// ContractNumber, Year, Group, Location. A contract not in the database is ticked for
        /// import.
        /// </summary>
        public DataTable ParseBulkContracts(string bulkExportPath)
        {
            _ContractTable = new DataTable("Contracts");
            _ContractTable.Columns.Add("Import", typeof(bool));
            _ContractTable.Columns.Add("Exists", typeof(bool));
            _ContractTable.Columns.Add("Failed", typeof(bool));
            _ContractTable.Columns.Add("FailedReason", typeof(string));
            _ContractTable.Columns.Add("FileName", typeof(string));
            _ContractTable.Columns.Add("ContractNumber", typeof(string));
            _ContractTable.Columns.Add("Year", typeof(string));
            _ContractTable.Columns.Add("Group", typeof(string));
            _ContractTable.Columns.Add("Location", typeof(string));
            _ContractDataSets.Clear();

            var folder = bulkExportPath;
            if (File.Exists(bulkExportPath))
            {
                folder = Path.Combine(Path.GetTempPath(), "ZENMEDORBulkImport");
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                Directory.CreateDirectory(folder);
                new FastZip().ExtractZip(bulkExportPath, folder, string.Empty);
            }

            var files = Directory.GetFiles(folder);
            int count = 0;
            foreach (var file in files)
            {
                count++;
                OnProgressChanged(count * 100 / files.Length, Path.GetFileName(file));
                var row = _ContractTable.NewRow();
                row["FileName"] = Path.GetFileName(file);
                row["Import"] = false;
                row["Exists"] = false;
                row["Failed"] = false;
                row["FailedReason"] = string.Empty;
                try
                {
                    if (!Path.GetExtension(file).EqualsIgnoreCase(ZENMEDORFileExtension.ZenmedorWebContract))
                        throw new CoreException("Only " + ZENMEDORFileExtension.ZenmedorWebContract + " files can be bulk imported.");
                    var dataSet = new DataSet();
                    dataSet.ReadXml(file);
                    var contractRow = dataSet.Tables["Contract"].Rows[0];
                    var contractNumber = contractRow["ContractID"].ToSafeString();
                    row["ContractNumber"] = contractNumber;
                    row["Year"] = Text(contractRow, "ContractYear");
                    row["Group"] = Text(contractRow, "Grp");
                    row["Location"] = (Text(contractRow, "Location1") + " " + Text(contractRow, "Location2")).Trim();
                    row["Exists"] = ContractExists(contractNumber);
                    row["Import"] = !(bool)row["Exists"];
                    _ContractDataSets[row["FileName"].ToString()] = dataSet;
                }
                catch (Exception ex)
                {
                    row["Failed"] = true;
                    row["FailedReason"] = ex.Message;
                }
                _ContractTable.Rows.Add(row);
            }
            return _ContractTable;
        }

        /// <summary>
        /// A column's text; empty for a column the file leaves out (the XML holds no element for a null value).
        /// </summary>
        private static string Text(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) ? row[column].ToSafeString() : string.Empty;
        }

        /// <summary>
        /// The tables and columns of a contract's data set (Contract.GetContractDataSet) that the
        /// database stores under another name.
        /// </summary>
        private static readonly Dictionary<string, string> STORED_NAMES = new Dictionary<string, string>
        {
            { "JobPostings", "JobPosting" }, { "JobPostingItems", "JobPostingItem" }, { "JobPayEstimates", "JobPayEstimate" },
            { "JobPayEstimateItems", "JobPayEstimateItem" }, { "JobContractMods", "JobContractMod" }, { "JobContractModItems", "JobContractModItem" },
            { "JobItems.ID", "ItemID" }, { "JobPostingItems.ItemID", "ProjItemID" }
        };

        private static string StoredName(string table, string column = null)
        {
            string stored;
            return STORED_NAMES.TryGetValue(column == null ? table : table + "." + column, out stored) ? stored : (column ?? table);
        }

        /// <summary>
        /// Each column of a table of the file with the column of the database table that stores it
        /// (whose type its text is read as); columns the database does not store are left out.
        /// </summary>
        private static List<KeyValuePair<DataColumn, DataColumn>> TargetColumns(LocalTransactionScope ltScope, DataTable table)
        {
            var target = DAL.Inline.GetDataTable(ltScope, string.Format("SELECT * FROM dbo.[{0}] WHERE 1=0", StoredName(table.TableName).Replace("]", "]]")));
            return table.Columns.Cast<DataColumn>().Where(c => target.Columns.Contains(StoredName(table.TableName, c.ColumnName)))
                .Select(c => new KeyValuePair<DataColumn, DataColumn>(c, target.Columns[StoredName(table.TableName, c.ColumnName)])).ToList();
        }

        private static object Value(DataRow row, KeyValuePair<DataColumn, DataColumn> column)
        {
            var value = row[column.Key];
            return value == DBNull.Value ? value : Convert.ChangeType(value, column.Value.DataType, CultureInfo.InvariantCulture);
        }

        private static bool ContractExists(string contractNumber)
        {
            return Convert.ToInt32(DAL.Inline.GetScalar(CoreDBUtils.DBConnectionProvider,
                "SELECT COUNT(*) FROM dbo.Contract WHERE ContractID=@ContractNumber", "@ContractNumber", contractNumber)) > 0;
        }

        /// <summary>
        /// Loads each ticked contract (replacing one of the same number when overwrite is set, else
        /// leaving it out), in the group given when one is. A contract that fails is marked Failed
        /// with the reason; one that loads is marked Exists.
        /// </summary>
        public void LoadSelectedContracts(string group, bool overwrite)
        {
            var rows = _ContractTable.AsEnumerable().Where(r => (bool)r["Import"] && !(bool)r["Failed"]).ToList();
            int count = 0;
            foreach (var row in rows)
            {
                count++;
                OnProgressChanged(count * 100 / rows.Count, row["ContractNumber"].ToString());
                try
                {
                    var contractNumber = row["ContractNumber"].ToString();
                    if ((bool)row["Exists"] && !overwrite)
                        continue;
                    using (var ltScope = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
                    {
                        if ((bool)row["Exists"])
                        {
                            DAL.Procs.ExecuteNonQuery(ltScope, "dbo.Contract_DeleteContract", "@ContractNumber", contractNumber);
                        }
                        InsertContract(ltScope, _ContractDataSets[row["FileName"].ToString()], group);
                        ltScope.Complete();
                    }
                    row["Exists"] = true;
                    row["Import"] = false;
                }
                catch (Exception ex)
                {
                    row["Failed"] = true;
                    row["FailedReason"] = ex.Message;
                }
            }
        }

        /// <summary>
        /// Inserts the contract row (taking a new ID, checked in, in the group when one is given)
        /// and every other table's rows under that ID, each into the table that stores it.
        /// </summary>
        private void InsertContract(LocalTransactionScope ltScope, DataSet dataSet, string group)
        {
            var contractRow = dataSet.Tables["Contract"].Rows[0];
            var contractColumns = TargetColumns(ltScope, dataSet.Tables["Contract"]).Where(c => c.Value.ColumnName != "ID").ToList();
            var args = new List<object>();
            foreach (var column in contractColumns)
            {
                object value = Value(contractRow, column);
                if (column.Value.ColumnName == "Grp" && !group.IsNullOrEmpty()) value = group;
                if (column.Value.ColumnName == "Server_CheckedOut") value = false;
                if (column.Value.ColumnName == "Server_User") value = DBNull.Value;
                args.Add("@" + column.Value.ColumnName);
                args.Add(value);
            }
            var newID = Convert.ToInt32(DAL.Inline.GetScalar(ltScope,
                string.Format("INSERT INTO dbo.Contract ({0}) VALUES ({1});\r\nSELECT CAST(SCOPE_IDENTITY() AS int)",
                    string.Join(", ", contractColumns.Select(c => "[" + c.Value.ColumnName + "]")),
                    string.Join(", ", contractColumns.Select(c => "@" + c.Value.ColumnName))),
                args.ToArray()));

            foreach (DataTable table in dataSet.Tables)
            {
                if (table.TableName == "Contract" || !table.Columns.Contains("ContractID"))
                    continue;
                var columns = TargetColumns(ltScope, table);
                var sql = string.Format("INSERT INTO dbo.[{0}] ({1}) VALUES ({2})", StoredName(table.TableName).Replace("]", "]]"),
                    string.Join(", ", columns.Select(c => "[" + c.Value.ColumnName + "]")),
                    string.Join(", ", columns.Select(c => "@" + c.Value.ColumnName)));
                foreach (DataRow dataRow in table.Rows)
                {
                    var rowArgs = new List<object>();
                    foreach (var column in columns)
                    {
                        rowArgs.Add("@" + column.Value.ColumnName);
                        rowArgs.Add(column.Value.ColumnName == "ContractID" ? newID : Value(dataRow, column));
                    }
                    DAL.Inline.ExecuteNonQuery(ltScope, sql, rowArgs.ToArray());
                }
            }
        }
    }
}
