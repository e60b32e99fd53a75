using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Linq;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.SQLite;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// DALRINOR.Entity.Storage.SQLite's GenericSqliteDAL keeping an annotated entity in a SQLite file reached through
    /// SQLiteConnectionInfo.
    /// </summary>
    public class SqliteProviderTests : IDisposable
    {
        [Table("Crew")]
        public class CrewMember
        {
            [Key, Identity(true), Column("CrewID", SqlDbType.Int)]
            public int ID { get; set; }

            [Column("Name", SqlDbType.VarChar), StringLength(50)]
            public string Name { get; set; }

            [Column("Hours", SqlDbType.Int)]
            public int Hours { get; set; }
        }

        [Table("Site")]
        public class Site
        {
            [Key, Identity(true), Column("SiteID", SqlDbType.Int)]
            public int ID { get; set; }

            [Column("Name", SqlDbType.VarChar), Required, StringLength(40)]
            public string Name { get; set; }

            [Column("Notes", SqlDbType.VarChar)]
            public string Notes { get; set; }
        }

        private readonly string _File = Path.Combine(Path.GetTempPath(), "sqliteprovider_" + Guid.NewGuid().ToString("N") + ".db");

        public void Dispose()
        {
            File.Delete(_File);
        }

        [Fact]
        public void GenericSqliteDALCreatesReadsUpdatesAndDeletesRows()
        {
            var dal = new GenericSqliteDAL<CrewMember>(new SQLiteConnectionInfo(_File));
            Assert.False(dal.IsTableInitialized());
            dal.InitializeTable();
            Assert.True(dal.IsTableInitialized());

            // The key is computed by the INSERT itself: one more than the highest so far.
            int first = dal.Create(new CrewMember { Name = "Ada", Hours = 8 });
            int second = dal.Create(new CrewMember { Name = "Bo", Hours = 6 });
            Assert.Equal(new[] { 1, 2 }, new[] { first, second });

            CrewMember bo = dal.Retrieve().Single(c => c.ID == second);
            Assert.Equal("Bo", bo.Name);

            bo.Hours = 10;
            dal.Update(bo);
            dal.Delete(dal.Retrieve().Single(c => c.ID == first));

            CrewMember left = dal.Retrieve().Single();
            Assert.Equal(second, left.ID);
            Assert.Equal(10, left.Hours);
            Assert.True(File.Exists(_File));
        }

        [Fact]
        public void GenericSqliteDALCreatesTheTableOfVarcharColumnsWithAndWithoutALength()
        {
            var dal = new GenericSqliteDAL<Site>(new SQLiteConnectionInfo(_File));
            dal.InitializeTable();

            dal.Create(new Site { Name = "North yard", Notes = "Gate code at the office" });
            Site site = dal.Retrieve().Single();
            Assert.Equal(("North yard", "Gate code at the office"), (site.Name, site.Notes));
        }
    }
}
