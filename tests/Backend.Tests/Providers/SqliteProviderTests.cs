/*
 * Tests that SQLite storage works by two routes. One is GenericSqliteDAL doing create, read,
 * update and delete on an attribute-mapped entity. The other is SQL text built from
 * EntityDBInitializer metadata by SQLiteScriptDefinitions or SQLiteLanguageService and run with
 * DALUtils.Inline. Each test instance gets its own database path in the temp folder, named with a
 * fresh GUID, and xUnit calls Dispose after each test to delete it, so no test sees another's
 * tables. Both routes create a table before writing to it, and results are checked by reading rows
 * or existence queries back.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Linq;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Entity.Storage;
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
        /// <summary>
        /// Maps to table Crew with an identity key column CrewID, which the first test expects to
        /// number 1 and then 2.
        /// </summary>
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

        /// <summary>
        /// Name has a length and Required while Notes has no length, so the created table mixes
        /// both kinds of VarChar column.
        /// </summary>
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

        /// <summary>
        /// A key with no IdentityAttribute at all, unlike the identity keys above.
        /// </summary>
        [Table("Shift")]
        public class Shift
        {
            [Key, Column("ShiftID", SqlDbType.Int)]
            public int ID { get; set; }

            [Column("Hours", SqlDbType.Int)]
            public int Hours { get; set; }
        }

        /// <summary>
        /// Base type for Truck: Identity(false) on the key, a length of 30 given in the Column
        /// attribute itself, and the settings and custom-fields tables switched off.
        /// </summary>
        [Table("Vehicle", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
        public class Vehicle
        {
            [Key, Identity(false), Column("ID", SqlDbType.Int)]
            public int ID { get; set; }

            [Column("Make", SqlDbType.VarChar, 30)]
            public string Make { get; set; } = "";
        }

        /// <summary>
        /// With CREATEBASE a Truck is kept as a Vehicle row plus a row in its own table, both under
        /// the same key, as the derived-entity tests assert.
        /// </summary>
        [Table("Truck", TableAttribute.InheritanceRule.CREATEBASE, IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
        public class Truck : Vehicle
        {
            [Column("Axles", SqlDbType.Int)]
            public int Axles { get; set; }
        }

        /// <summary>
        /// Only a path: nothing here creates the file, so the first test finds no table before
        /// InitializeTable and checks the file exists only after the DAL has used it.
        /// </summary>
        private readonly string _File = Path.Combine(Path.GetTempPath(), "sqliteprovider_" + Guid.NewGuid().ToString("N") + ".db");

        public void Dispose()
        {
            // File.Delete does not throw when the file is absent, so a test that never opened the
            // database still disposes cleanly.
            File.Delete(_File);
        }

        [Fact]
        public void GenericSqliteDALCreatesReadsUpdatesAndDeletesRows()
        {
            var dal = new GenericSqliteDAL<CrewMember>(new SQLiteConnectionInfo(_File));
            // A new file has no table yet, so InitializeTable must run before any Create.
            Assert.False(dal.IsTableInitialized());
            dal.InitializeTable();
            Assert.True(dal.IsTableInitialized());

            // The key is computed by the INSERT itself: one more than the highest so far.
            int first = dal.Create(new CrewMember { Name = "Ada", Hours = 8 });
            int second = dal.Create(new CrewMember { Name = "Bo", Hours = 6 });
            Assert.Equal(new[] { 1, 2 }, new[] { first, second });

            // Retrieve with no argument returns every row, and the row is picked by the key that
            // Create returned.
            CrewMember bo = dal.Retrieve().Single(c => c.ID == second);
            Assert.Equal("Bo", bo.Name);

            bo.Hours = 10;
            dal.Update(bo);
            dal.Delete(dal.Retrieve().Single(c => c.ID == first));

            // Single fails unless exactly one row is left, so this shows that Delete removed only
            // Ada's row and Update stored Bo's 10 hours.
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
            // Both columns are compared in one tuple, so neither may come back truncated or
            // swapped.
            Assert.Equal(("North yard", "Gate code at the office"), (site.Name, site.Notes));
        }

        [Fact]
        public void GenericSqliteDALReturnsTheGeneratedKeyOfAKeyWithoutIdentityAttribute()
        {
            var dal = new GenericSqliteDAL<Shift>(new SQLiteConnectionInfo(_File));
            // Without an IdentityAttribute the key column is made the PRIMARY KEY.
            dal.InitializeTable();
            int first = dal.Create(new Shift { Hours = 8 });
            int second = dal.Create(new Shift { Hours = 6 });

            Assert.Equal(new[] { 1, 2 }, new[] { first, second });
            // Retrieve with a key reads that one row, here the second one with 6 hours.
            Assert.Equal(6, dal.Retrieve(second).Hours);
        }

        /// <summary>
        /// Marking the test Obsolete keeps the compiler from warning about the obsolete members it
        /// calls.
        /// </summary>
        [Fact]
        [Obsolete("Calls the obsolete SQLiteScriptDefinitions.")]
        public void ScriptDefinitionsCreateTheTablesOfADerivedEntityAndInsertItUnderItsBaseRowsKey()
        {
            var connection = new SQLiteConnectionInfo(_File);
            // The Truck initializer carries Vehicle's as BaseInitializer, and the loop builds
            // Vehicle's table first, then Truck's.
            var truck = EntityDBInitializer.GetOrCreate(typeof(Truck), SQLiteLanguageService.Current);
            foreach (var table in new[] { truck.BaseInitializer, truck })
            {
                DALUtils.Inline.ExecuteNonQuery(connection, SQLiteScriptDefinitions.CreateTable(table.Table, table.ColumnAttributes, table.KeyPair, table.BaseInitializer, !table.HasBaseTypeTables));
                Assert.Equal(1, Convert.ToInt32(DALUtils.Inline.GetScalar(connection, SQLiteScriptDefinitions.TableExists(table.Table))));
            }

            // A plain vehicle first takes key 1, so the truck's base row gets 2 while its own
            // table is still empty.
            DALUtils.Inline.ExecuteNonQuery(connection, SQLiteScriptDefinitions.CreateEntity(truck.BaseInitializer, false), "@Make", "Ford");
            // The truck's script takes the base column @Make and its own @Axles in one call, given
            // as name and value pairs.
            DALUtils.Inline.ExecuteNonQuery(connection, SQLiteScriptDefinitions.CreateEntity(truck, false), "@Make", "Mack", "@Axles", 3);

            // RetrieveEntities for Truck returns one row although Vehicle holds two, so the plain
            // Ford vehicle is left out, and that row carries the base column Make beside Axles.
            DataRow row = DALUtils.Inline.GetDataTable(connection, true, SQLiteScriptDefinitions.RetrieveEntities(truck)).Rows.Cast<DataRow>().Single();
            Assert.Equal((2, "Mack", 3), (Convert.ToInt32(row["ID"]), (string)row["Make"], Convert.ToInt32(row["Axles"])));
        }

        [Fact]
        public void LanguageServiceInsertsADerivedEntityUnderItsBaseRowsKey()
        {
            var connection = new SQLiteConnectionInfo(_File);
            var language = SQLiteLanguageService.Current;
            // Same steps as the previous test, with the SQL taken from the language service
            // instance that GetOrCreate was given instead of the static script class.
            var truck = EntityDBInitializer.GetOrCreate(typeof(Truck), language);
            foreach (var table in new[] { truck.BaseInitializer, truck })
                DALUtils.Inline.ExecuteNonQuery(connection, language.CreateTable(table.Table, table.ColumnAttributes, table.KeyPair, table.BaseInitializer, !table.HasBaseTypeTables));

            // As above: the truck's base row gets 2 after a plain vehicle, its own table still empty.
            DALUtils.Inline.ExecuteNonQuery(connection, language.CreateEntity(truck.BaseInitializer, false), "@Make", "Ford");
            DALUtils.Inline.ExecuteNonQuery(connection, language.CreateEntity(truck, false), "@Make", "Mack", "@Axles", 3);

            DataRow row = DALUtils.Inline.GetDataTable(connection, true, language.RetrieveEntities(truck)).Rows.Cast<DataRow>().Single();
            Assert.Equal((2, "Mack", 3), (Convert.ToInt32(row["ID"]), (string)row["Make"], Convert.ToInt32(row["Axles"])));
        }

        [Fact]
        public void LanguageServiceAddsANewCustomFieldsColumn()
        {
            var connection = new SQLiteConnectionInfo(_File);
            var language = SQLiteLanguageService.Current;
            var vehicle = EntityDBInitializer.GetOrCreate(typeof(Vehicle), language);
            // Vehicle has no base initializer, so null is passed and the last argument is left
            // out.
            DALUtils.Inline.ExecuteNonQuery(connection, language.CreateTable(vehicle.Table, vehicle.ColumnAttributes, vehicle.KeyPair, null));

            // A custom column of the default string type; its Attribute names the column that the
            // check below looks for.
            var color = new CustomColumn(true) { DisplayName = "Color", AbbreviatedName = "Col", CustomType = CustomType.DefaultCustomTypes.String };
            DALUtils.Inline.ExecuteNonQuery(connection, language.CreateAlterTable(vehicle, new ICustomColumn[] { color }));
            // ColumnExists yields 1 once the ALTER script has added the column.
            Assert.Equal(1, Convert.ToInt32(DALUtils.Inline.GetScalar(connection, language.ColumnExists(vehicle.Table, color.Attribute))));
        }
    }
}
