using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.Entity.Storage.TSQL.ScriptEngine;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// DALRINOR.Entity.Storage.TSQL's GenericTSQLDAL keeping an annotated entity in a database of the SQL Server
    /// stand-in (stubs/SqlServer, started by test.sh), reached through SqlDBConnectionInfo's
    /// ordinary connection string; and its AppVersionDAL's session-tracking scripts run there.
    /// </summary>
    public class TsqlProviderTests
    {
        /// <summary>
        /// The second Table argument is the schema, which InitializeTable creates before the table.
        /// </summary>
        [Table("Crew", "field")]
        public class CrewMember
        {
            [Key, Identity(true), Column("CrewID", SqlDbType.Int)]
            public int ID { get; set; }

            [Column("Name", SqlDbType.VarChar), StringLength(50)]
            public string Name { get; set; }

            [Column("Hours", SqlDbType.Int)]
            public int Hours { get; set; }
        }

        [Table("Badge", "field")]
        public class Badge
        {
            [Key, Identity(true), Column("BadgeID", SqlDbType.Int)]
            public int ID { get; set; }

            /// <summary>
            /// A Guid property mapped to a UniqueIdentifier column, read back in its own test.
            /// </summary>
            [Column("Token", SqlDbType.UniqueIdentifier)]
            public Guid Token { get; set; }
        }

        [Table("Shift", "field")]
        public class Shift
        {
            [Key, Column("ShiftID", SqlDbType.Int)]
            public int ID { get; set; }

            [Column("Hours", SqlDbType.Int)]
            public int Hours { get; set; }
        }

        [Table("Permit", "field")]
        public class Permit
        {
            /// <summary>
            /// Identity(false): the caller supplies the key, here a permit number that the upsert
            /// must keep.
            /// </summary>
            [Key, Identity(false), Column("PermitNo", SqlDbType.Int)]
            public int Number { get; set; }

            [Column("Hours", SqlDbType.Int)]
            public int Hours { get; set; }
        }

        /// <summary>A new database on the stand-in, reached with its login.</summary>
        internal static SqlDBConnectionInfo NewDatabase()
        {
            string port = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT");
            // Fails at once with a hint when the port variable is missing, instead of at the first
            // connection.
            Assert.False(string.IsNullOrEmpty(port), "SQLSERVER_STANDIN_PORT is not set: start the SQL Server stand-in (stubs/start-services.sh).");
            // The "host,port" form is SQL Server's way of naming a TCP port in the data source.
            var server = new SqlServerConnectionInfo("127.0.0.1," + port,
                Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_USER"), Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD"));
            // Format N gives 32 hex digits without hyphens, and the brackets below quote the name.
            string database = "Providers_" + Guid.NewGuid().ToString("N");
            // Runs on the server-level connection, since the database does not exist yet.
            DALUtils.Inline.ExecuteNonQuery(server, "CREATE DATABASE [" + database + "]");
            return new SqlDBConnectionInfo(server, database);
        }

        [Fact]
        public void GenericTSQLDALCreatesReadsUpdatesAndDeletesRows()
        {
            var dal = new GenericTSQLDAL<CrewMember>(NewDatabase());
            // Creates the schema first, then the table with an IDENTITY key.
            dal.InitializeTable();
            Assert.True(dal.IsTableInitialized());

            int first = dal.Create(new CrewMember { Name = "Ada", Hours = 8 });
            int second = dal.Create(new CrewMember { Name = "Bo", Hours = 6 });
            // Only distinct keys are required here, not the values 1 and 2 that the SQLite test
            // expects.
            Assert.NotEqual(first, second);

            CrewMember bo = dal.Retrieve().Single(c => c.ID == second);
            Assert.Equal("Bo", bo.Name);

            bo.Hours = 10;
            dal.Update(bo);
            dal.Delete(dal.Retrieve().Single(c => c.ID == first));

            CrewMember left = dal.Retrieve().Single();
            Assert.Equal(second, left.ID);
            Assert.Equal(10, left.Hours);
        }

        [Fact]
        public void GenericTSQLDALReturnsTheGeneratedKeyOfAKeyWithoutIdentityAttribute()
        {
            var dal = new GenericTSQLDAL<Shift>(NewDatabase());
            // Without an IdentityAttribute the key column is made IDENTITY(1,1).
            dal.InitializeTable();
            int first = dal.Create(new Shift { Hours = 8 });
            int second = dal.Create(new Shift { Hours = 6 });

            // Each row is read back by the key that Create returned for it.
            Assert.Equal(6, dal.Retrieve().Single(s => s.ID == second).Hours);
            Assert.Equal(8, dal.Retrieve().Single(s => s.ID == first).Hours);
        }

        [Fact]
        public void GenericTSQLDALWritesInTheCallersTransaction()
        {
            var db = NewDatabase();
            var dal = new GenericTSQLDAL<CrewMember>(db);
            dal.InitializeTable();
            // A separate connection and transaction owned by the test; Create joins them through
            // its transaction argument.
            using (var connection = db.CreateConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    dal.Create(new CrewMember { Name = "Ada", Hours = 8 }, transaction);
                    transaction.Rollback();
                }
            }
            // Retrieve uses its own connection after the rollback, so an empty table shows the
            // insert ran inside the caller's transaction and was undone with it.
            Assert.Empty(dal.Retrieve());
        }

        [Fact]
        public void GenericTSQLDALUpsertKeepsTheKeyOfANonIdentityKey()
        {
            var dal = new GenericTSQLDAL<Permit>(NewDatabase());
            dal.InitializeTable();
            var permit = new Permit { Number = 4711, Hours = 8 };
            // created comes back true because no row with key 4711 existed.
            dal.CreateOrUpdate(permit, out bool created);

            Assert.True(created);
            // The caller's key stays on the entity and is not replaced by a generated one.
            Assert.Equal(4711, permit.Number);
            Assert.Equal(8, dal.Retrieve().Single(p => p.Number == 4711).Hours);
        }

        [Fact]
        public void GenericTSQLDALReadsUniqueIdentifierColumns()
        {
            var dal = new GenericTSQLDAL<Badge>(NewDatabase());
            dal.InitializeTable();
            var token = Guid.NewGuid();
            dal.Create(new Badge { Token = token });

            Assert.Equal(token, dal.Retrieve().Single().Token);
        }

        [Fact]
        public void AppVersionDALScriptsMakeASessionUpsertThatRecordsTheSession()
        {
            var db = NewDatabase();
            var scripts = new AppVersionDAL(db);
            // The scripts run in the order of their numbered names: the two tables, then the
            // functions, the views and last the procedure, each in its own call.
            foreach (var sql in new[] { scripts.DBAppVersion_00SessionsTableSQL, scripts.DBAppVersion_01SessionAssemblyInfoTableSQL, scripts.DBAppVersion_02BigintVersionToStringFunctionSQL,
                scripts.DBAppVersion_03VersionAsStringFunctionSQL, scripts.DBAppVersion_04VersionAsBigintFunctionSQL, scripts.DBAppVersion_05AssemblyVersionsViewSQL,
                scripts.DBAppVersion_06LatestAssemblyVersionViewSQL, scripts.DBAppVersion_07SessionUpsertProcSQL })
                DALUtils.Inline.ExecuteNonQuery(db, sql);

            var session = Guid.NewGuid();
            // The procedure takes the session as XML text in @versionInfoXml plus a second
            // argument of 0, and the XML carries the new session GUID and UserID 4.
            DALUtils.Inline.ExecuteNonQuery(db, "EXEC " + scripts.DBAppVersion_07SessionUpsertProcName + " @versionInfoXml, 0", "@versionInfoXml",
                "<SessionInformation><SessionID>" + session + "</SessionID><UserID>4</UserID><WindowsUserID>ada</WindowsUserID><WorkstationName>YARD</WorkstationName></SessionInformation>");
            // The Sessions row is keyed by the session GUID and must hold the UserID from the XML.
            Assert.Equal(4, Convert.ToInt32(DALUtils.Inline.GetScalar(db, "SELECT [UserID] FROM [dbo].[Sessions] WHERE [ID] = @ID", "@ID", session)));
        }
    }
}
