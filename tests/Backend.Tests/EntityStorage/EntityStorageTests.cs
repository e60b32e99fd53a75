/*
 * Tests entity storage end to end on entity classes declared here and mapped by Table, Column and
 * Foreign attributes. Most tests use a SQLite file that belongs to one test instance. The
 * constructor registers a custom field context globally through EntityStorageManager and then
 * creates the YardContext tables, and Dispose disposes both and deletes the file. The crew, team,
 * yard and relationship tests run on databases from TsqlProviderTests.NewDatabase with the T-SQL
 * language service. A group of recording ADO.NET classes captures the batches a batch update
 * sends, without a server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Entity.Storage;
using DALRINOR.Entity.Storage.SQLite;
using DALRINOR.Entity.Storage.TSQL;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// DALRINOR.Entity.Storage's entity storage: a DBContext's DBSets keeping entities, a relationship and a
    /// custom field in a SQLite file (DALRINOR.Entity.Storage.SQLite's provider), and the T-SQL its relationship
    /// strategies build for SQL Server.
    /// </summary>
    public class EntityStorageTests : IDisposable
    {
        [Table("Job", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
        public class Job : DatabaseEntity
        {
            [Column("Name", SqlDbType.VarChar, 50)]
            public string Name { get; set; } = "";

            [Column("Hours", SqlDbType.Int)]
            public int Hours { get; set; }
        }

        [Table("Permit", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
        public class Permit : DatabaseEntity
        {
            [Column("IDNumber", SqlDbType.VarChar, 20)]
            public string IDNumber { get; set; } = "";
        }

        [Table("Invoice", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
        public class Invoice : DatabaseEntity
        {
            [Column("Number", SqlDbType.VarChar, 20)]
            public string Number { get; set; } = "";

            /// <summary>
            /// Saving an invoice writes its key into each line's InvoiceID column, and that column
            /// is what relates the lines back to the invoice.
            /// </summary>
            [Foreign(OneToManyIDInForeignStrategy.ATTRIBUTE_TAG, "Lines", LeafKeyPropertyName = "InvoiceID")]
            public ObservableCollection<InvoiceLine> Lines { get; set; } = new ObservableCollection<InvoiceLine>();
        }

        [Table("InvoiceLine", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
        public class InvoiceLine : DatabaseEntity
        {
            [Column("InvoiceID", SqlDbType.Int)]
            public int InvoiceID { get; set; }

            [Column("Item", SqlDbType.VarChar, 50)]
            public string Item { get; set; } = "";
        }

        [Table("Crew", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
        public class Crew : DatabaseEntity
        {
            [Column("Name", SqlDbType.VarChar, 50)]
            public string Name { get; set; } = "";

            /// <summary>
            /// The crew's members are kept as rows of a junction table, which is why clearing the
            /// collection removes those rows.
            /// </summary>
            [Foreign(OneToManyJunctionTableStrategy.ATTRIBUTE_TAG, "Members")]
            public ObservableCollection<Job> Members { get; set; } = new ObservableCollection<Job>();

            /// <summary>
            /// The foreman's key is kept in the crew's own row as ForemanID, which the tests update
            /// directly. No foreign key is declared for it.
            /// </summary>
            [Foreign(OneToManyIDInHostStrategy.ATTRIBUTE_TAG, "Foreman", CreateForeignKey = false)]
            public Job Foreman { get; set; }
        }

        [Table("Team", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
        public class Team : DatabaseEntity
        {
            [Column("Name", SqlDbType.VarChar, 50)]
            public string Name { get; set; } = "";

            /// <summary>
            /// This junction relates a team to other teams of the same type.
            /// </summary>
            [Foreign(OneToManyJunctionTableStrategy.ATTRIBUTE_TAG, "Partners")]
            public ObservableCollection<Team> Partners { get; set; } = new ObservableCollection<Team>();
        }

        /// <summary>
        /// Keeps user-defined fields in a SiteCustomFields table.
        /// </summary>
        [Table("Site", IncludeSettingsTable = false)]
        public class Site : CustomDataEntity
        {
            [Column("Name", SqlDbType.VarChar, 50)]
            public string Name { get; set; } = "";
        }

        public class YardContext : DBContext
        {
            /// <summary>
            /// The SQLite language service produces the SQL for this context's sets.
            /// </summary>
            public YardContext(IDBConnectionProvider connectionProvider) : base(connectionProvider, SQLiteLanguageService.Current)
            {
            }

            public DBSet<Job> Jobs { get; set; }

            public DBSet<Permit> Permits { get; set; }

            public DBSet<Invoice> Invoices { get; set; }

            public DBSet<InvoiceLine> InvoiceLines { get; set; }

            public DBSet<Site> Sites { get; set; }
        }

        /// <summary>
        /// The GUID keeps each test instance on its own file, as xUnit creates one instance per
        /// test.
        /// </summary>
        private readonly string _File = Path.Combine(Path.GetTempPath(), "entitystorage_" + Guid.NewGuid().ToString("N") + ".db");
        private readonly SQLiteConnectionInfo _Connection;
        private readonly YardContext _Context;

        /// <summary>
        /// The custom field storage (relationship and field types) is set up first, as the sets
        /// need it, then the context's tables are created.
        /// </summary>
        public EntityStorageTests()
        {
            _Connection = new SQLiteConnectionInfo(_File);
            EntityStorageManager.Initialize(new CustomFieldDBContext(_Connection, SQLiteLanguageService.Current));
            _Context = new YardContext(_Connection);
            // This creates the tables for every DBSet on the context, and the first test asserts
            // that they all exist.
            new DBContextManager(_Context, SQLiteLanguageService.Current).EnsureDBContextExists();
        }

        public void Dispose()
        {
            _Context.Dispose();
            // This disposes whichever custom field context is current when the test ends. For
            // tests that replaced it, that is the replacement, because they dispose the earlier
            // context themselves.
            EntityStorageManager.CustomFieldDBContext.Dispose();
            File.Delete(_File);
        }

        [Fact]
        public void DBSetCreatesRetrievesUpdatesAndDeletesAnEntity()
        {
            Assert.True(_Context.AllDatabaseObjectsExist());

            // Default returns a new entity through the base type, so it is cast to reach Job's
            // properties. Its ID is only assigned when it is saved.
            var job = (Job)_Context.Jobs.Default();
            job.Name = "Survey";
            job.Hours = 8;
            job.Save();
            Assert.True(job.ID > 0);

            var stored = _Context.Jobs.Retrieve(job.ID);
            // Comparing the Guid as well shows that the round trip reads back this entity's row
            // and not just matching column values.
            Assert.Equal(("Survey", 8, job.Guid), (stored.Name, stored.Hours, stored.Guid));

            // An entity read through the set saves itself back through it.
            stored.Hours = 10;
            stored.Save();
            // Retrieve with no arguments returns all rows, and Single fails if the save inserted a
            // second row instead of updating.
            Assert.Equal(10, _Context.Jobs.Retrieve().Single().Hours);

            stored.Delete();
            Assert.Empty(_Context.Jobs.Retrieve());
            // Count is checked separately from Retrieve, so both have to see the deleted row as
            // gone.
            Assert.Equal(0, _Context.Jobs.Count());
        }

        [Fact]
        public void EntityWithAColumnNamedLikeIDSavesItsValue()
        {
            // Only the key parameter @ID takes the computed key, not @IDNumber.
            var permit = (Permit)_Context.Permits.Default();
            permit.IDNumber = "P-12";
            permit.Save();
            Assert.Equal("P-12", _Context.Permits.Retrieve(permit.ID).IDNumber);
        }

        [Table("Machine", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
        public class Machine : DatabaseEntity
        {
            [Column("Make", SqlDbType.VarChar, 30)]
            public string Make { get; set; } = "";
        }

        /// <summary>
        /// Paver derives from Machine with the CREATEBASE rule, so a paver's key is shared with
        /// Machine's table.
        /// </summary>
        [Table("Paver", TableAttribute.InheritanceRule.CREATEBASE, IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
        public class Paver : Machine
        {
            [Column("Width", SqlDbType.Int)]
            public int Width { get; set; }
        }

        public class MachineContext : DBContext
        {
            public MachineContext(IDBConnectionProvider connectionProvider) : base(connectionProvider, SQLiteLanguageService.Current)
            {
            }

            public DBSet<Machine> Machines { get; set; }

            public DBSet<Paver> Pavers { get; set; }
        }

        [Fact]
        public void PaverSavedAfterPlainMachinesTakesTheNextMachineKey()
        {
            var language = SQLiteLanguageService.Current;
            var context = new MachineContext(_Connection);
            // These tables are created one by one from each initializer, as MachineContext never
            // runs EnsureDBContextExists.
            foreach (var table in new[] { context.Machines.EntityInitializer, context.Pavers.EntityInitializer })
                DALUtils.Inline.ExecuteNonQuery(_Connection, language.CreateTable(table.Table, table.ColumnAttributes, table.KeyPair, table.BaseInitializer, !table.HasBaseTypeTables));
            foreach (var make in new[] { "Cat", "Deere" })
            {
                var machine = (Machine)context.Machines.Default();
                machine.Make = make;
                machine.Save();
            }
            var paver = (Paver)context.Pavers.Default();
            paver.Make = "Vogele";
            paver.Width = 3;
            paver.Save();

            // Cat takes key 1 and Deere takes key 2, so the paver saved after them takes key 3 and
            // not the first key of its own table.
            Assert.Equal(3, paver.ID);
            Assert.Equal(("Vogele", 3), (context.Pavers.Retrieve(3).Make, context.Pavers.Retrieve(3).Width));
        }

        [Fact]
        public void RelationshipSavesAndLoadsTheHostsCollection()
        {
            var invoice = (Invoice)_Context.Invoices.Default();
            invoice.Number = "INV-7";
            foreach (var item in new[] { "Gravel", "Asphalt" })
            {
                var line = (InvoiceLine)_Context.InvoiceLines.Default();
                line.Item = item;
                invoice.Lines.Add(line);
            }

            // Saving the host saves its lines with the host's key in their InvoiceID column.
            invoice.Save();

            var stored = _Context.Invoices.Retrieve(invoice.ID);
            // The lines are sorted before comparing because the order of retrieval is not
            // asserted.
            Assert.Equal(new[] { "Asphalt", "Gravel" }, stored.Lines.Select(l => l.Item).OrderBy(i => i));
            Assert.All(stored.Lines, l => Assert.Equal(invoice.ID, l.InvoiceID));

            // Single holds because Invoice declares one Foreign property, so there is exactly one
            // resolver.
            var resolver = _Context.Invoices.EntityInitializer.RelationshipResolvers.Single();
            Assert.True(resolver.DoesHostHaveRelationshipToForeignValue(_Connection, stored.Lines.First()));
        }

        [Fact]
        public void CustomFieldIsStoredAndReadBackWithItsEntity()
        {
            // The field and relationship types are rows of the custom field storage; starting it
            // again on the same file finds them instead of adding them twice.
            var previousContext = EntityStorageManager.CustomFieldDBContext;
            EntityStorageManager.Initialize(new CustomFieldDBContext(_Connection, SQLiteLanguageService.Current));
            previousContext.Dispose();
            // Each strategy key has a stored ID, and the row counts match the in-memory lists, so
            // re-initializing adds no duplicate type rows.
            Assert.All(CustomEntityRelationshipType.Strategies.Keys, type => Assert.True(type.ID > 0));
            Assert.Equal(CustomEntityRelationshipType.Strategies.Count, EntityStorageManager.CustomFieldDBContext.EntityRelationshipType.Retrieve().Count);
            Assert.Equal(CustomType.TypeValues.Count(), EntityStorageManager.CustomFieldDBContext.CustomType.Retrieve().Count);

            // A text field "Color" on sites: its definition is handed to the custom fields set,
            // and its table gets the column.
            var customFields = (CustomFieldsDBSet)_Context.Sites.CustomFieldHelper.CustomFieldsDBSet;
            var color = new CustomColumn(true) { DisplayName = "Color", AbbreviatedName = "Col", CustomType = CustomType.DefaultCustomTypes.String };
            var language = SQLiteLanguageService.Current;
            var table = customFields.EntityInitializer;
            // The custom fields table and its Color column are created directly. DisableInitialize
            // is then set so that ReInitialize only takes in the given column definition.
            DALUtils.Inline.ExecuteNonQuery(_Connection, language.CreateTable(table.Table, table.ColumnAttributes, table.KeyPair, null));
            DALUtils.Inline.ExecuteNonQuery(_Connection, language.CreateAlterTableAddColumn(table.Table, color.Attribute, color.CustomType.DefaultValue));
            customFields.DisableInitialize = true;
            customFields.ReInitialize(new ICustomColumn[] { color });

            var site = (Site)_Context.Sites.Default();
            site.Name = "North yard";
            site.CustomData["Color"] = "Red";
            site.Save();

            var stored = _Context.Sites.Retrieve(site.ID);
            Assert.Equal("North yard", stored.Name);
            Assert.Equal("Red", stored.CustomData["Color"]);
            // The custom data row carries the same ID as the site it belongs to.
            Assert.Equal(site.ID, stored.CustomData.ID);

            // Read inside a transaction, the custom data is the transaction's.
            using (var connection = _Connection.CreateConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    // The update is visible only inside the transaction until the transaction
                    // commits.
                    DALUtils.Inline.ExecuteNonQuery(transaction, "UPDATE " + language.TableKey(table.Table) + " SET [" + color.Attribute.Name + "] = 'Blue'");
                    // Passing the transaction makes the read see Blue. The rollback that follows
                    // leaves the stored value Red.
                    Assert.Equal("Blue", _Context.Sites.Retrieve(site.ID, true, transaction).CustomData["Color"]);
                    transaction.Rollback();
                }
            }
        }

        [Fact]
        public void NewCustomEntityListsTheStoredCategories()
        {
            // The bracketed table name includes the dot as part of the name.
            DALUtils.Inline.ExecuteNonQuery(_Connection, "CREATE TABLE [CustomFields.CustomEntity_Category] (ID INTEGER PRIMARY KEY, Description TEXT, Abbreviation TEXT)");
            DALUtils.Inline.ExecuteNonQuery(_Connection, "INSERT INTO [CustomFields.CustomEntity_Category] VALUES (1, 'Bridges', 'Br')");
            // A new entity's category is the shared undefined one, which no set has read.
            Assert.Equal("Bridges", new CustomEntity().Category.Values.Single().Description);
        }

        [Fact]
        public void SiteSavedBeforeANumberFieldWasAddedStillLoads()
        {
            var customFields = (CustomFieldsDBSet)_Context.Sites.CustomFieldHelper.CustomFieldsDBSet;
            var color = new CustomColumn(true) { DisplayName = "Color", AbbreviatedName = "Col", CustomType = CustomType.DefaultCustomTypes.String };
            var area = new CustomColumn(true) { DisplayName = "Area", AbbreviatedName = "Area", CustomType = CustomType.DefaultCustomTypes.RealNumber };
            var language = SQLiteLanguageService.Current;
            var table = customFields.EntityInitializer;
            DALUtils.Inline.ExecuteNonQuery(_Connection, language.CreateTable(table.Table, table.ColumnAttributes, table.KeyPair, null));
            DALUtils.Inline.ExecuteNonQuery(_Connection, language.CreateAlterTableAddColumn(table.Table, color.Attribute, color.CustomType.DefaultValue));
            customFields.DisableInitialize = true;
            customFields.ReInitialize(new ICustomColumn[] { color });

            var site = (Site)_Context.Sites.Default();
            site.Name = "North yard";
            site.CustomData["Color"] = "Red";
            site.Save();

            // The added column is empty (NULL) in the row saved before it.
            DALUtils.Inline.ExecuteNonQuery(_Connection, language.CreateAlterTableAddColumn(table.Table, area.Attribute, area.CustomType.DefaultValue));
            customFields.ReInitialize(new ICustomColumn[] { color, area });

            var stored = _Context.Sites.Retrieve(site.ID);
            Assert.Equal("Red", stored.CustomData["Color"]);
            // The site's row was saved before Area existed, so its Area is NULL, and it reads back
            // as the number 0.0 and not as null.
            Assert.Equal(0d, stored.CustomData["Area"]);
        }

        [Table("Depot", IncludeSettingsTable = false, IncludeCustomFieldsTable = false)]
        public class Depot : DatabaseEntity
        {
            [Column("Name", SqlDbType.VarChar, 50)]
            public string Name { get; set; } = "";
        }

        /// <summary>
        /// Holds the making of a depot's custom field helper until a second one is being made
        /// too, or two seconds have passed.
        /// </summary>
        private sealed class HelperMadeListener : TraceListener
        {
            /// <summary>
            /// Two participants means the first helper creation waits until a second thread reaches
            /// the same trace line. SignalAndWait's two-second timeout stops one thread from
            /// waiting forever.
            /// </summary>
            private readonly Barrier _Barrier = new Barrier(2);

            public override void Write(string message)
            {
            }

            public override void WriteLine(string message)
            {
                // Only this exact trace line for Depot holds a thread. Every other message passes
                // straight through.
                if (message == "CustomFieldHelper Created For Type: " + typeof(Depot).FullName)
                    _Barrier.SignalAndWait(2000);
            }
        }

        [Fact]
        public void TwoSetsOfOneTableAskedAtOnceShareOneCustomFieldHelper()
        {
            // Two separate sets of the same entity type are used, so sharing cannot come from a
            // single set caching its own helper.
            var sets = new[] { new DBSet<Depot>(_Connection, SQLiteLanguageService.Current), new DBSet<Depot>(_Connection, SQLiteLanguageService.Current) };
            var listener = new HelperMadeListener();
            Trace.Listeners.Add(listener);
            try
            {
                // Each task reads CustomFields on its own thread, so both creations can overlap at
                // the barrier.
                var helpers = sets.Select(set => Task.Run(() => set.CustomFields)).ToArray();
                // Same checks reference identity: both sets must receive one helper instance.
                Assert.Same(helpers[0].Result, helpers[1].Result);
            }
            finally
            {
                // Trace.Listeners is process-wide, so the listener is removed even when the
                // assertion fails.
                Trace.Listeners.Remove(listener);
            }
        }

        public class CrewContext : DBContext
        {
            public CrewContext(IDBConnectionProvider connectionProvider) : base(connectionProvider, TsqlLanguageService.Current)
            {
            }

            public DBSet<Job> Jobs { get; set; }

            public DBSet<Crew> Crews { get; set; }

            public DBSet<Team> Teams { get; set; }
        }

        /// <summary>
        /// A crew of two saved through a context on the SQL Server stand-in, whose junction table
        /// keeps the crew's members.
        /// </summary>
        private static CrewContext SavedCrew(out Crew crew)
        {
            // Each call builds a new database, so the tests that use this helper do not share
            // crews.
            var context = new CrewContext(TsqlProviderTests.NewDatabase());
            new DBContextManager(context, TsqlLanguageService.Current).EnsureDBContextExists();

            crew = (Crew)context.Crews.Default();
            crew.Name = "Paving";
            foreach (var name in new[] { "Survey", "Grade" })
            {
                var job = (Job)context.Jobs.Default();
                job.Name = name;
                crew.Members.Add(job);
            }
            crew.Save();
            // This check lets every caller start from a crew whose two members are already stored
            // in the junction table.
            Assert.Equal(2, context.Crews.Retrieve(crew.ID).Members.Count);
            return context;
        }

        [Fact]
        public void CrewSavedWithNoMembersOrForemanKeepsNone()
        {
            var context = SavedCrew(out var crew);
            // Emptying the collection removes the junction rows; an unset foreman is stored empty.
            var stored = context.Crews.Retrieve(crew.ID);
            stored.Members.Clear();
            stored.Save();
            var saved = context.Crews.Retrieve(crew.ID);
            Assert.Empty(saved.Members);
            Assert.Null(saved.Foreman);
        }

        [Fact]
        public void CrewWhoseForemanKeyIsNullLoadsWithNoForeman()
        {
            var context = SavedCrew(out var crew);
            // A NULL key, as a foreign key cleared on the foreman's delete leaves it.
            DALUtils.Inline.ExecuteNonQuery(context.ConnectionProvider, "UPDATE [dbo].[Crew] SET [ForemanID] = NULL");
            Assert.Null(context.Crews.Retrieve(crew.ID).Foreman);
        }

        [Fact]
        public void RolledBackCrewDeleteKeepsItsMembers()
        {
            var context = SavedCrew(out var crew);
            using (var connection = context.ConnectionProvider.CreateConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    // The delete runs entirely inside the transaction. After the rollback, a read
                    // outside it still finds both junction rows.
                    context.Crews.Delete(crew, transaction);
                    transaction.Rollback();
                }
                Assert.Equal(2, context.Crews.Retrieve(crew.ID).Members.Count);
            }
        }

        [Fact]
        public void CrewReadInsideATransactionHasTheForemanSetInIt()
        {
            var context = SavedCrew(out var crew);
            using (var connection = context.ConnectionProvider.CreateConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    var foreman = (Job)context.Jobs.Default();
                    foreman.Name = "Lead";
                    // Creating the foreman through the transaction gives it an ID that exists only
                    // inside that transaction.
                    context.Jobs.Create(foreman, transaction);
                    DALUtils.Inline.ExecuteNonQuery(transaction, "UPDATE [dbo].[Crew] SET [ForemanID] = @ID", "@ID", foreman.ID);
                    // Without the transaction the read could not see the new foreman or the
                    // updated ForemanID.
                    Assert.Equal("Lead", context.Crews.Retrieve(crew.ID, true, transaction).Foreman?.Name);
                    // A where string with name/value arguments takes the same transaction as a
                    // read by ID, and it must load the foreman the same way.
                    Assert.Equal("Lead", ((Crew)context.Crews.Retrieve("ID=@ID", new List<object> { "@ID", crew.ID }, transaction).Single()).Foreman?.Name);
                    transaction.Rollback();
                }
            }
        }

        /// <summary>
        /// Keeps user-defined fields in a YardCustomFields table on the SQL Server stand-in.
        /// </summary>
        [Table("Yard", IncludeSettingsTable = false)]
        public class Yard : CustomDataEntity
        {
            [Column("Name", SqlDbType.VarChar, 50)]
            public string Name { get; set; } = "";
        }

        public class YardsContext : DBContext
        {
            public YardsContext(IDBConnectionProvider connectionProvider) : base(connectionProvider, TsqlLanguageService.Current)
            {
            }

            public DBSet<Yard> Yards { get; set; }
        }

        [Fact]
        public void CustomFieldIsReportedAddedOnlyWhenItsColumnWasAdded()
        {
            var database = TsqlProviderTests.NewDatabase();
            var previousContext = EntityStorageManager.CustomFieldDBContext;
            // The custom field context is pointed at the T-SQL database, and the earlier one is
            // disposed once it has been replaced.
            EntityStorageManager.Initialize(new CustomFieldDBContext(database, TsqlLanguageService.Current));
            previousContext.Dispose();
            var context = new YardsContext(database);
            new DBContextManager(context, TsqlLanguageService.Current).EnsureDBContextExists();

            var color = new CustomColumn(true) { DisplayName = "Color", AbbreviatedName = "Col", CustomType = CustomType.DefaultCustomTypes.String };
            // The added field is null when it is not reported as added. .Result blocks until the
            // task finishes.
            var added = context.Yards.CustomFieldHelper.AddCustomField(color, true).Result;
            // Added or not, the field is reported added only when its table has the column.
            var columns = DALUtils.Inline.GetScalar(database, "SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'YardCustomFields' AND COLUMN_NAME = @Name", "@Name", color.Name);
            // The two booleans must agree: a reported field requires exactly one matching column,
            // and a missing column requires a null report.
            Assert.Equal(Convert.ToInt32(columns) == 1, added != null);
        }

        [Fact]
        public void TeamsWhosePartnersAreTeamsLoad()
        {
            var context = new CrewContext(TsqlProviderTests.NewDatabase());
            new DBContextManager(context, TsqlLanguageService.Current).EnsureDBContextExists();
            var team = (Team)context.Teams.Default();
            team.Name = "North";
            var partner = (Team)context.Teams.Default();
            partner.Name = "South";
            team.Partners.Add(partner);
            team.Save();
            // A junction to the set's own type is read one level deep.
            Assert.Equal("South", context.Teams.Retrieve().Single(t => t.Name == "North").Partners.Single().Name);
        }

        public class RelationshipContext : DBContext
        {
            public RelationshipContext(IDBConnectionProvider connectionProvider) : base(connectionProvider, TsqlLanguageService.Current)
            {
            }

            public DBSet<CustomEntityRelationship> Relationships { get; set; }

            public DBSet<CustomEntityRelationshipKeyColumn> KeyColumns { get; set; }

            public DBSet<CustomEntityRelationshipForeignKey> ForeignKeys { get; set; }
        }

        [Fact]
        public void CustomRelationshipSavesAndLoadsItsKeyColumns()
        {
            // The relationship types it refers to are rows of the same database.
            var database = TsqlProviderTests.NewDatabase();
            var previousContext = EntityStorageManager.CustomFieldDBContext;
            EntityStorageManager.Initialize(new CustomFieldDBContext(database, TsqlLanguageService.Current));
            previousContext.Dispose();
            var context = new RelationshipContext(database);
            new DBContextManager(context, TsqlLanguageService.Current).EnsureDBContextExists();
            var relationship = (CustomEntityRelationship)context.Relationships.Default();
            // Any stored strategy key will do, because its ID is a row in this same database.
            relationship.RelationshipType = CustomEntityRelationshipType.Strategies.Keys.First();
            var keyColumn = (CustomEntityRelationshipKeyColumn)context.KeyColumns.Default();
            keyColumn.KeyColumn = "JobID";
            relationship.KeyColumns.Add(keyColumn);
            relationship.Save();

            var stored = context.Relationships.Retrieve(relationship.ID);
            Assert.Equal("JobID", stored.KeyColumns.Single().KeyColumn);
            // Saving the host sets each key column's RelationshipID to the host's new ID.
            Assert.Equal(relationship.ID, stored.KeyColumns.Single().RelationshipID);
        }

        [Fact]
        public void RelationshipStrategyBuildsGuardedTsqlForTheLeafColumn()
        {
            // Only the initializer is built here and no database is opened, so the assertions
            // check generated SQL text alone.
            var initializer = EntityDBInitializer.GetOrCreate(typeof(Invoice), TsqlLanguageService.Current);
            var queries = initializer.RelationshipResolvers.Single().RelData.Queries;

            Assert.Equal("dbo_Invoice_Lines_JunctionedWith_dbo_InvoiceLine", queries.Name);
            // The column and its foreign key are added only when the column is not there yet.
            Assert.StartsWith("IF NOT EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='dbo' AND Table_Name='InvoiceLine' AND Column_Name='InvoiceID')", queries.CreateRelationship);
            Assert.Contains("ALTER TABLE [dbo].[InvoiceLine] ADD", queries.CreateRelationship);
            Assert.Contains("REFERENCES", queries.CreateRelationship);
            Assert.Contains("SELECT 1", queries.IsRelationshipPresent);
        }

        [Fact]
        public void CalculatedColumnAttributesWithTheSameSettingsAreEqual()
        {
            var total = new ViewCalculatedColumnAttribute("Total", SqlDbType.Int, "Lines", "SumLines");
            // The test uses the == operator on two separate instances, so equality must come from
            // the attribute settings and not from the reference.
            Assert.True(total == new ViewCalculatedColumnAttribute("Total", SqlDbType.Int, "Lines", "SumLines"));
        }

        [Fact]
        public void BatchUpdateBuildsItsTsqlProcedureForTheColumn()
        {
            // Every batch sent through this provider ends up in connection.Log, in order.
            var connection = new RecordingConnectionProvider();
            var initializer = EntityDBInitializer.GetOrCreate(typeof(Job), TsqlLanguageService.Current);
            // Only the connection, language service, mechanics and initializer are given. The
            // other arguments are null.
            var update = new DBSetUpdate<Job>(null, null, connection, TsqlLanguageService.Current, new CrudMechanic[0], initializer, null, null);

            // The IDs go in as a SqlClient table-valued parameter, which only a SQL Server
            // connection takes: here the batch is rolled back at that step.
            var error = Assert.Throws<Exception>(() => update.UpdateBatch(new Job { Hours = 12 }, new PropertyDefinitionWrapper(typeof(Job).GetProperty("Hours")), new[] { 3, 5 }));
            Assert.Equal("Rolled back transaction.", error.Message);

            // Indices 0 to 3 are the first transaction (create type, drop procedure, commit), and
            // 4 to 6 are the second (create procedure, rollback). Splitting on a space reduces
            // each "EXEC <sql>" entry to "EXEC".
            Assert.Equal(new[] { "BEGIN", "EXEC", "EXEC", "COMMIT", "BEGIN", "EXEC", "ROLLBACK" }, connection.Log.Select(entry => entry.Split(' ')[0]));
            Assert.Contains("CREATE TYPE dbo.IDList AS TABLE(ID INT);", connection.Log[1]);
            Assert.Contains("DROP PROCEDURE [dbo].[EntityMirrorBatchUpdate];", connection.Log[2]);
            // Index 5 is the EXEC entry of the second transaction, which carries the CREATE
            // PROCEDURE text.
            var procedure = connection.Log[5];
            Assert.Contains("CREATE PROCEDURE [dbo].[EntityMirrorBatchUpdate]", procedure);
            // The value parameter is declared from the column: @Hours of the column's type.
            Assert.Matches(@"@ids dbo\.IDList READONLY,\s+@Hours\[int\]\s+AS", procedure);
            Assert.Contains("UPDATE [dbo].[Job] SET [Hours]=@Hours", procedure);
            Assert.Contains("INNER JOIN @ids idList ON idList.ID=[dbo].[Job].ID;", procedure);
        }

        /// <summary>
        /// A connection that records the batches sent to it instead of running them.
        /// </summary>
        private sealed class RecordingConnectionProvider : IDBConnectionProvider
        {
            /// <summary>
            /// One list is handed to every connection, command and transaction created here, so
            /// their entries interleave in the true order of calls.
            /// </summary>
            public List<string> Log { get; } = new List<string>();

            /// <summary>
            /// Each call returns a new connection that writes into the same Log.
            /// </summary>
            public DbConnection CreateConnection() => new RecordingConnection(Log);
            public DbConnection CreateConnection(ConnectionString conStringType) => CreateConnection();
            public DbConnection CreateConnection(bool dtcSafeConnection) => CreateConnection();
            public string LegacyADODBConnectionString => "";
            public string ADONETConnectionString => "recording";
            public string ADONETDTCSafeConnectionString => "recording";
            public SqlImplementation Implementation => SqlImplementation.SqlServer;
            public string Server => "";
            public string Database => "";
            public string Username => "";
            public string Password => "";
            public ILanguageService LanguageService => TsqlLanguageService.Current;
            /// <summary>
            /// The data adapter methods throw, so any path that needed a DataAdapter would fail
            /// this test.
            /// </summary>
            public DbDataAdapter CreateDataAdapter() => throw new NotSupportedException();
            public DbDataAdapter CreateDataAdapter(DbCommand selectCommand) => throw new NotSupportedException();
            public void ClearAllPools() { }
            /// <summary>
            /// Each Clone returns this same instance, so clones keep logging into one list.
            /// </summary>
            public IDBConnectionProvider Clone(string server) => this;
            public IDBConnectionProvider Clone(string server, string username, string password) => this;
            public IDBConnectionProvider Clone(string server, string database, string username, string password) => this;
            public object Clone() => this;
        }

        private sealed class RecordingConnection : DbConnection
        {
            private readonly List<string> _Log;
            /// <summary>
            /// The state is tracked so callers that check State see Open after Open and Closed
            /// after Close.
            /// </summary>
            private ConnectionState _State = ConnectionState.Closed;

            public RecordingConnection(List<string> log) { _Log = log; }

            public override string ConnectionString { get; set; } = "recording";
            public override string Database => "";
            public override string DataSource => "";
            public override string ServerVersion => "";
            public override ConnectionState State => _State;
            public override void ChangeDatabase(string databaseName) { }
            public override void Close() { _State = ConnectionState.Closed; }
            public override void Open() { _State = ConnectionState.Open; }

            protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
            {
                // BEGIN is logged before the transaction object exists, which marks where each
                // batch group starts.
                _Log.Add("BEGIN");
                return new RecordingTransaction(this, _Log);
            }

            protected override DbCommand CreateDbCommand() => new RecordingCommand(this, _Log);
        }

        private sealed class RecordingTransaction : DbTransaction
        {
            private readonly List<string> _Log;
            private readonly DbConnection _Connection;

            public RecordingTransaction(DbConnection connection, List<string> log) { _Connection = connection; _Log = log; }

            public override IsolationLevel IsolationLevel => IsolationLevel.ReadCommitted;
            protected override DbConnection DbConnection => _Connection;
            /// <summary>
            /// Commit and Rollback only record their names. No command is undone.
            /// </summary>
            public override void Commit() => _Log.Add("COMMIT");
            public override void Rollback() => _Log.Add("ROLLBACK");
        }

        private sealed class RecordingCommand : DbCommand
        {
            private readonly List<string> _Log;
            /// <summary>
            /// The SqlCommand is held only for its parameter collection, so SqlParameter values,
            /// table-valued ones included, can be attached as they would be for SQL Server.
            /// </summary>
            private readonly SqlCommand _Parameters = new SqlCommand();

            public RecordingCommand(DbConnection connection, List<string> log) { DbConnection = connection; _Log = log; }

            public override string CommandText { get; set; }
            public override int CommandTimeout { get; set; }
            public override CommandType CommandType { get; set; }
            public override bool DesignTimeVisible { get; set; }
            public override UpdateRowSource UpdatedRowSource { get; set; }
            protected override DbConnection DbConnection { get; set; }
            protected override DbTransaction DbTransaction { get; set; }
            protected override DbParameterCollection DbParameterCollection => _Parameters.Parameters;
            public override void Cancel() { }
            public override void Prepare() { }
            /// <summary>
            /// The parameters are SqlParameter objects because the collection they join belongs to
            /// a SqlCommand.
            /// </summary>
            protected override DbParameter CreateDbParameter() => new SqlParameter();
            /// <summary>
            /// Scalar and reader execution throw, so only non-query batches can be logged.
            /// </summary>
            public override object ExecuteScalar() => throw new NotSupportedException();
            protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => throw new NotSupportedException();

            public override int ExecuteNonQuery()
            {
                // The full text is kept after "EXEC " so the tests can search the SQL. The call
                // reports 0 rows affected.
                _Log.Add("EXEC " + CommandText);
                return 0;
            }
        }
    }
}
