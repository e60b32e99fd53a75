/*
 * Runs the data layer against a SQLite file that belongs to one test instance. The constructor
 * creates an empty Status table and Dispose deletes the file, so every test starts from no rows.
 * Rows go in through inline SQL whose parameters are passed as alternating name/value arguments.
 * The tests then check single-row reads, a lookup filled from a SELECT, and a where clause whose
 * SQL text and argument list are run back against the same file. That where clause takes its table
 * from a remoting proxy that answers only TableKey.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.SQLite;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// DALRINOR.Common.DB.PCL's jobs (inline SQL, lookups, where clauses) on a SQLite file reached through part
    /// DALRINOR.Entity.Storage.SQLite's SQLiteConnectionInfo.
    /// </summary>
    public class DataLayerTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, and the GUID gives each instance its own
        /// file, so tests never see each other's rows.
        /// </summary>
        private readonly string _File = Path.Combine(Path.GetTempPath(), "datalayer_" + Guid.NewGuid().ToString("N") + ".db");
        private readonly SQLiteConnectionInfo _Db;

        public DataLayerTests()
        {
            _Db = new SQLiteConnectionInfo(_File);
            // The table has no rows at this point, so each test inserts exactly the IDs it asserts
            // on.
            DALUtils.Inline.ExecuteNonQuery(_Db, "CREATE TABLE Status (ID INTEGER PRIMARY KEY, Description TEXT, Note TEXT)");
        }

        public void Dispose()
        {
            File.Delete(_File);
        }

        private void AddStatus(int id, string description)
        {
            // The name/value pairs follow the SQL: "@id" binds to id and "@desc" binds to
            // description, and Note is left NULL.
            DALUtils.Inline.ExecuteNonQuery(_Db, "INSERT INTO Status (ID, Description) VALUES (@id, @desc)", "@id", id, "@desc", description);
        }

        [Fact]
        public void InlineSqlRunsWithNamedParameters()
        {
            // A null value is stored as SQL NULL, which reads back as DBNull.Value and not as
            // null.
            int rows = DALUtils.Inline.ExecuteNonQuery(_Db, "INSERT INTO Status (ID, Description, Note) VALUES (@id, @desc, @note)",
                "@id", 7, "@desc", "Open", "@note", null);
            DataRow row = DALUtils.Inline.GetDataRow(_Db, "SELECT Description, Note FROM Status WHERE ID = @id", "@id", 7);

            Assert.Equal(1, rows);
            Assert.Equal("Open", row["Description"]);
            Assert.Equal(DBNull.Value, row["Note"]);
            // Parameters come as name/value pairs; a name without its value is refused.
            Assert.Throws<ArgumentException>(() => DALUtils.Inline.GetScalar(_Db, "SELECT @id", "@id"));
        }

        [Fact]
        public void LookupLoadsValuesFromSelectSql()
        {
            // The rows go in as 3, 1, 2, so the asserted order comes from the lookup's own sorting
            // and not from insertion order.
            AddStatus(3, "Unknown");
            AddStatus(1, "Open");
            AddStatus(2, "Closed");

            // SQLite gives the IDs as Int64; the lookup fits them to LookupValue(int, string).
            var lookup = new Lookup<LookupValue>("SELECT ID, Description FROM Status", _Db);

            // Ordered by description, with Unknown kept last.
            Assert.Equal(new[] { "Closed", "Open", "Unknown" }, lookup.Select(v => v.Description));
            Assert.Equal("Open", lookup.GetByID(1).Description);
        }

        [Fact]
        public void EmptyLookupValueMatchesNoRealEntry()
        {
            // A real row with ID 0 makes GetByID(0) return a stored entry, which the test then
            // shows is still unequal to LookupValue.Empty.
            AddStatus(0, "None");
            var lookup = new Lookup<LookupValue>("SELECT ID, Description FROM Status", _Db);

            Assert.Equal(LookupValue.EMPTYID, LookupValue.Empty.ID);
            Assert.NotEqual(lookup.GetByID(0), LookupValue.Empty);
        }

        [Fact]
        public void WhereExpressionBuildsParameterisedSql()
        {
            AddStatus(1, "Open");
            AddStatus(2, "Closed");
            AddStatus(3, "Unknown");
            IEntityDBInitializer status = TableNamed("Status");

            // The tree reads as (ID IN (1, 3)) AND (Description <> "Unknown"), where each leaf
            // pairs a table with a column or wraps a literal value.
            var query = new QueryBuilder
            {
                Where = new WhereExpression(
                    new WhereExpression(new WhereExpression(status, new ColumnAttribute("ID", SqlDbType.Int)), new WhereExpression(new[] { 1, 3 }), LogicalOperator.In),
                    new WhereExpression(new WhereExpression(status, new ColumnAttribute("Description", SqlDbType.NVarChar)), new WhereExpression("Unknown"), ComparisonOperator.NotEqualTo),
                    LogicalOperator.And)
            };
            string where = query.Where.WhereString;

            // Each value is numbered by the count of names and values before it.
            Assert.Equal("(Status.[ID] IN (@parm0,@parm2) AND (Status.[Description]<>@parm4))", where);
            Assert.Equal(new object[] { "@parm0", 1, "@parm2", 3, "@parm4", "Unknown" }, query.Where.Arguments);
            // The SQL and arguments are used exactly as built. IDs 1 and 3 pass the IN test, and
            // row 3 is then dropped by <> 'Unknown', which leaves only "Open".
            DataTable found = DALUtils.Inline.GetDataTable(_Db, "SELECT Description FROM Status WHERE " + where, query.Where.Arguments);
            Assert.Equal(new object[] { "Open" }, found.Rows.Cast<DataRow>().Select(r => r[0]));
        }

        /// <summary>
        /// Entity metadata comes from DALRINOR.Entity.Storage; a where clause reads only its TableKey.
        /// </summary>
        private static IEntityDBInitializer TableNamed(string tableKey)
        {
            // Every member call on the returned interface is routed to TableKeyOnly.Invoke.
            return (IEntityDBInitializer)new TableKeyOnly(tableKey).GetTransparentProxy();
        }

        private sealed class TableKeyOnly : RealProxy
        {
            private readonly string _TableKey;

            public TableKeyOnly(string tableKey) : base(typeof(IEntityDBInitializer))
            {
                _TableKey = tableKey;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Reading any member other than the TableKey getter throws with that member's
                // name, so a where clause that needs more metadata fails loudly.
                if (call.MethodName != "get_TableKey") throw new NotSupportedException(call.MethodName);
                // Returns the stored key as the getter's result, with no out arguments.
                return new ReturnMessage(_TableKey, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
