/*
 * Builds, migrates and tears down a database model for a DBContext or a fixed set of DB sets,
 * running SQL scripts taken from initializer objects. On first use, EnsureInitialized reflects
 * over the context's DB set properties and collects table initializers. It follows their decoded
 * related types and gathers schemas, foreign keys and relationships into keyed dictionaries that
 * every later call shares. EnsureDBContextExists then creates schemas, tables with seed data,
 * foreign keys and relationships in that order, and EnsureDBContextDeleted drops them in reverse.
 * EnsureDBContextUpdated compares versions and applies attribute-marked type and property changes
 * inside a caller's transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

using DALRINOR.Common.DB.PCL;
using static DALRINOR.Common.DB.PCL.DALUtils;

namespace DALRINOR.Entity.Storage
{
    public class DBContextManager
    {
        private readonly DBContext _DBContext;
        private readonly ISQLLanguageService _LanguageService;
        /// <summary>
        /// Guards EnsureInitialized so reflection and collection run at most once per instance; the
        /// DB-set constructors set it up front.
        /// </summary>
        private bool _IsInitialized;
        private IDBConnectionProvider _ConnectionProvider;

        /// <summary>
        /// Used as the label in the wrapped exception messages thrown while creating the model.
        /// </summary>
        private string _Name;
        /// <summary>
        /// Keyed by schema name; EnsureSchemaInModel adds to it and never adds "dbo" or "[dbo]".
        /// </summary>
        private readonly Dictionary<string, SchemaInitializer> _Schema = new Dictionary<string, SchemaInitializer>();
        /// <summary>
        /// Keyed by each initializer's TableKey; a second table with the same key makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        private readonly Dictionary<string, EntityDBInitializer> _Tables = new Dictionary<string, EntityDBInitializer>();
        /// <summary>
        /// Keyed by constraint name, so a constraint reported by several tables is created and
        /// dropped only once.
        /// </summary>
        private readonly Dictionary<string, ForeignKeyInitializer> _ForeignKeys =
            new Dictionary<string, ForeignKeyInitializer>();
        /// <summary>
        /// Keyed by the relationship query name; the first resolver seen under a name wins.
        /// </summary>
        private readonly Dictionary<string, IRelationshipResolver> _ForeignRelationships =
            new Dictionary<string, IRelationshipResolver>();

        private readonly Dictionary<string, StoredProcInitializer> _StoredProcs = new Dictionary<string, StoredProcInitializer>();
        private readonly Dictionary<string,ViewInitializer> _Views = new Dictionary<string, ViewInitializer>();

        [Obsolete("Use language service implementation")]
        public DBContextManager(DBContext dbContext)
        {
            // The explicit cast throws InvalidCastException when the provider's language service
            // does not implement ISQLLanguageService.
            _LanguageService = (ISQLLanguageService) dbContext.ConnectionProvider.LanguageService;
            _DBContext = dbContext;
            _ConnectionProvider = _DBContext.ConnectionProvider;
            _Name = _DBContext.GetType().FullName;
        }

        public DBContextManager(DBContext dbContext, ISQLLanguageService languageService)
        {
            _DBContext = dbContext;
            _LanguageService = languageService;
            _ConnectionProvider = _DBContext.ConnectionProvider;
            _Name = _DBContext.GetType().FullName;
        }

        public DBContextManager(string name, ISQLLanguageService languageService, params IDBSetInternal[] dbSets)
        {
            _LanguageService = languageService;
            // Tables come straight from the given sets, and only their own schemas are registered;
            // related types are not flattened here.
            foreach (EntityDBInitializer table in dbSets.Select(dbSet => dbSet.EntityInitializer))
            {
                EnsureSchemaInModel(table.Table);
                _Tables.Add(table.TableKey, table);
            }

            // First() throws InvalidOperationException on an empty array; all sets are assumed to
            // share the first set's connection provider.
            _ConnectionProvider = dbSets.First().ConnectionProvider;
            _Name = name;
            // Marking the instance initialized makes EnsureInitialized return at once, so
            // _ForeignKeys and _ForeignRelationships stay empty for this instance.
            _IsInitialized = true;
        }

        [Obsolete("Use language service implementation")]
        public DBContextManager(string name, params IDBSetInternal[] dbSets)
        {
            // Same as the other obsolete constructor: the language service is cast from the first
            // set's provider, so an empty array throws before any table is read.
            _LanguageService = (ISQLLanguageService)dbSets.First().ConnectionProvider.LanguageService;
            foreach (EntityDBInitializer table in dbSets.Select(dbSet => dbSet.EntityInitializer))
            {
                EnsureSchemaInModel(table.Table);
                _Tables.Add(table.TableKey, table);
            }

            _ConnectionProvider = dbSets.First().ConnectionProvider;
            _Name = name;
            _IsInitialized = true;
        }

        /// <summary>
        /// Always returns true; the real result is the updates list, which holds every change that
        /// was applied, in the order it ran.
        /// </summary>
        public bool EnsureDBContextUpdated(Version entityMirrorDBVersion, Version appDBVersion, DbTransaction dbTransaction,
                                           out List<DBContextUpdate> updates)
        {
            updates = new List<DBContextUpdate>();

            EnsureInitialized();

            // Changes are collected only when the mirrored version is behind the app version. For
            // example, with mirror 1.0, app 1.2 and an attribute "1.1", 1.0 < 1.1, so the change
            // is queued; an attribute "1.0" is skipped.
            if (entityMirrorDBVersion < appDBVersion)
            {
                foreach (EntityDBInitializer initializer in _DBContext.DBSets.Select(dbSet => dbSet.EntityInitializer))
                {
                    // A type-level attribute on the entity class means the whole table is created
                    // or dropped.
                    var updateAttribute = initializer.Type.GetTypeInfo().GetCustomAttribute<DBContextUpdateAttribute>();

                    if (updateAttribute != null && (entityMirrorDBVersion < new Version(updateAttribute.Version)))
                    {
                        var update = new DBContextUpdate(updateAttribute, initializer);
                        updates.Add(update);
                    }

                    // Property-level updates use the same version check as the type-level
                    // branch, so columns from older updates are not replayed.
                    foreach (PropertyInfo prop in initializer.ColumnAttributes.Keys)
                    {
                        updateAttribute = prop.GetCustomAttribute<DBContextUpdateAttribute>();
                        if (updateAttribute != null && (entityMirrorDBVersion < new Version(updateAttribute.Version)))
                        {
                            var update = new DBContextUpdate(updateAttribute, initializer, prop);
                            updates.Add(update);
                        }
                    }
                }
            }

            // Sorting by parsed Version, not by string, makes "1.10" come after "1.9". OrderBy is
            // stable, so equal versions keep collection order: a type's change comes before its
            // properties' changes, in DBSets order.
            foreach (var dbcUpdate in updates.OrderBy(dbc => new Version(dbc.UpdateAttribute.Version)))
            {
                // A null PropInfo marks a type-level update; any other update alters a single
                // column.
                if (dbcUpdate.PropInfo == null)
                {
                    UpdateType(dbcUpdate, dbTransaction);
                }
                else
                {
                    UpdateProperty(dbcUpdate, dbTransaction);
                }
            }

            return true;
        }

        private void UpdateProperty(DBContextUpdate update, DbTransaction transaction)
        {
            // The language service builds the ALTER TABLE statement from the update, which carries
            // the property and its attribute; it runs on the caller's transaction, so it commits
            // or rolls back with the rest.
            string alterTable = _LanguageService.CreateAlterTable(update);
            Inline.ExecuteNonQuery(transaction, alterTable);
        }

        /// <summary>
        /// Runs the type's create or drop script, then its foreign keys and relationships on the
        /// same transaction. Foreign keys and relationships are added only after a create.
        /// </summary>
        private void UpdateType(DBContextUpdate update, DbTransaction transaction)
        {
            string refSql;
            switch (update.UpdateAttribute.Type)
            {
                case DBContextUpdateAttribute.UpdateType.Create:
                    refSql = update.Initer.CreateSqlScript;
                    break;
                case DBContextUpdateAttribute.UpdateType.Drop:
                    refSql = update.Initer.DropSqlScript;
                    break;
                default:
                    // Any update type other than Create or Drop stops the whole update loop before
                    // any SQL runs for this entry.
                    throw new ArgumentOutOfRangeException();
            }
            Inline.ExecuteNonQuery(transaction, refSql);
            if (update.UpdateAttribute.Type == DBContextUpdateAttribute.UpdateType.Drop)
            {
                return;
            }
            // FoundForeignKeys is keyed, and its key is put into the error message so the failing
            // constraint can be identified.
            foreach (var foundForeignKey in update.Initer.FoundForeignKeys)
            {
                Trace.WriteLine(foundForeignKey.Value.CreateSqlScript);

                try
                {
                    Inline.ExecuteNonQuery(transaction, foundForeignKey.Value.CreateSqlScript);
                }
                catch (Exception e)
                {
                    string message = "Error creating the database context " + foundForeignKey.Key + " executing script " + foundForeignKey.Value.CreateSqlScript + ".";
                    throw new Exception(message, e);
                }
            }

            foreach (var fRel in update.Initer.RelationshipResolvers)
            {
                Trace.WriteLine(fRel.RelData.Queries.CreateRelationship);

                try
                {
                    // CreateRelationship failures are swallowed inside AddForeignRelationship, so
                    // this catch only sees errors raised outside that inner try.
                    AddForeignRelationship(transaction, fRel);
                }
                catch (Exception e)
                {
                    string message = "Error creating the database context " + fRel.RelData.Queries.Name + " executing script " + fRel.RelData.Queries.CreateRelationship + ".";
                    throw new Exception(message, e);
                }
            }
        }

        /// <summary>
        /// Always returns false, whether or not anything was created; failures surface as
        /// exceptions instead.
        /// </summary>
        public bool EnsureDBContextExists()
        {
            EnsureInitialized();

            // Passes the shared collections built by EnsureInitialized, so calling this before
            // initialization is not possible from here.
            CreateDBContexts(Schemas, Tables, _ForeignKeys, _ForeignRelationships, _ConnectionProvider, _Name, _DBContext);
            
            return false;
        }

        public static void InitializeEntityDBInitializer(EntityDBInitializer table, IDBConnectionProvider connectionProvider, DBContext dbContext, string dbContextLabel)
        {

            // The same condition governs DeleteTables, so only tables this class creates are ever
            // dropped.
            if (table.Table.InitializeDBContext && !table.TableInitAttribute.SkipSchemaChanges)
            {
                Trace.WriteLine(table.CreateSqlScript);
                // CreateEntityScript is traced but not executed here.
                Trace.WriteLine(table.CreateEntityScript);

                try
                {
                    Inline.ExecuteNonQuery(connectionProvider, table.CreateSqlScript);
                }
                catch (Exception e)
                {
                    string message = "Error creating the database context " + dbContextLabel + " executing script " + table.CreateSqlScript + ".";
                    throw new Exception(message, e);
                }
                // Seeding runs only after the create script succeeded, because a failure throws
                // before reaching this line.
                table.SeedData(connectionProvider, dbContext);
            }
        }

        /// <summary>
        /// The order matters: schemas must exist before tables, and tables before the constraints
        /// and relationships that reference them. The first failing script aborts every later step,
        /// with the context name and script in the message.
        /// </summary>
        private static void CreateDBContexts(IEnumerable<SchemaInitializer> schemas, IEnumerable<EntityDBInitializer> tables, Dictionary<string, ForeignKeyInitializer> foreignKeys, Dictionary<string, IRelationshipResolver> foreignRelationships, IDBConnectionProvider connectionProvider, string name, DBContext dbContext)
        {
            foreach (SchemaInitializer schemaInit in schemas)
            {

                Trace.WriteLine(schemaInit.CreateSqlScript);
                
                try
                {
                    Inline.ExecuteNonQuery(connectionProvider, schemaInit.CreateSqlScript);
                }
                catch (Exception e)
                {
                    string message = "Error creating the database context " + name + " executing script " + schemaInit.CreateSqlScript + ".";
                    throw new Exception(message, e);
                }
            }

            foreach (EntityDBInitializer table in tables)
            {
                InitializeEntityDBInitializer(table, connectionProvider, dbContext, name);
            }

            foreach (ForeignKeyInitializer fkInit in foreignKeys.Values)
            {

                Trace.WriteLine(fkInit.CreateSqlScript);

                try
                {
                    Inline.ExecuteNonQuery(connectionProvider, fkInit.CreateSqlScript);
                }
                catch (Exception e)
                {
                    string message = "Error creating the database context " + name + " executing script " + fkInit.CreateSqlScript + ".";
                    throw new Exception(message, e);
                }
            }

            foreach (IRelationshipResolver fRel in foreignRelationships.Values)
            {
                Trace.WriteLine(fRel.RelData.Queries.CreateRelationship);

                try
                {
                    // Relationships run last because they can point at tables created by any
                    // earlier table initializer.
                    AddForeignRelationship(connectionProvider, fRel);
                }
                catch (Exception e)
                {
                    string message = "Error creating the database context " + name + " executing script " + fRel.RelData.Queries.CreateRelationship + ".";
                    throw new Exception(message, e);
                }
            }
        }

        private static void AddForeignRelationship(IDBConnectionProvider connectionProvider, IRelationshipResolver fRel)
        {
            try
            {
                Inline.ExecuteNonQuery(connectionProvider, fRel.RelData.Queries.CreateRelationship);
            }
            catch (Exception)
            {
                //must be because database wasn't created
                //no matter...
            }

            // Only custom junction tables carry their own relationship resolvers; default junction
            // tables are not recursed into.
            if (fRel.RelData.HasJunctionTable)
            {
                if (!fRel.RelData.JunctionTable.IsDefaultJunctionTable)
                {
                    foreach (IRelationshipResolver jRel in fRel.RelData.JunctionTable.EntityDescriptor.RelationshipResolvers)
                    {
                        // Recurses through nested junction entities, so each level's relationships
                        // are created after the parent relationship is attempted.
                        AddForeignRelationship(connectionProvider, jRel);
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as the connection-provider overload, but every statement joins the caller's
        /// transaction.
        /// </summary>
        private static void AddForeignRelationship(DbTransaction transaction, IRelationshipResolver fRel)
        {
            try
            {
                Inline.ExecuteNonQuery(transaction, fRel.RelData.Queries.CreateRelationship);
            }
            catch (Exception)
            {
                //must be because database wasn't created
                //no matter...
            }

            if (fRel.RelData.HasJunctionTable)
            {
                if (!fRel.RelData.JunctionTable.IsDefaultJunctionTable)
                {
                    foreach (IRelationshipResolver jRel in fRel.RelData.JunctionTable.EntityDescriptor.RelationshipResolvers)
                    {
                        AddForeignRelationship(transaction, jRel);
                    }
                }
            }
        }

        /// <summary>
        /// Drops in the reverse of creation order so constraints go before the tables they
        /// reference and tables go before their schemas; it always returns false.
        /// </summary>
        public bool EnsureDBContextDeleted()
        {
            EnsureInitialized();
            DeleteForeignRelationships();
            DeleteForeignKeys();
            DeleteTables();
            DeleteSchemas();
            
            return false;
        }

        public void DeleteSchemas()
        {
            EnsureInitialized();
            foreach (SchemaInitializer schemaInit in Schemas)
            {
                try
                {
                    // A failed schema drop is traced and skipped, so the remaining schemas are
                    // still attempted.
                    Inline.ExecuteNonQuery(_DBContext.ConnectionProvider, schemaInit.DropSqlScript);
                }
                catch (Exception)
                {
                    Trace.WriteLine("Failed to delete a schema: " + schemaInit.DropSqlScript);
                }
            }
        }

        public void DeleteTables()
        {
            EnsureInitialized();
            foreach (var table in Tables)
            {
                if (!table.TableInitAttribute.SkipSchemaChanges && table.Table.InitializeDBContext)
                {
                    try
                    {
                        Inline.ExecuteNonQuery(_DBContext.ConnectionProvider, table.DropSqlScript);
                    }
                    catch (Exception)
                    {
                        Trace.WriteLine("Failed to delete a table: " + table.DropSqlScript);
                    }

                }
            }
        }

        public void DeleteForeignKeys()
        {
            EnsureInitialized();
            foreach (var fKey in _ForeignKeys.Values)
            {
                // Unlike the table and schema drops, any failure here propagates unwrapped and
                // stops the rest of EnsureDBContextDeleted.
                Inline.ExecuteNonQuery(_DBContext.ConnectionProvider, fKey.DropSqlScript);
            }
        }

        public void DeleteForeignRelationships()
        {
            EnsureInitialized();
            foreach (var fRel in _ForeignRelationships.Values)
            {
                Trace.WriteLine(fRel.RelData.Queries.DropRelationship);

                try
                {
                    Inline.ExecuteNonQuery(_DBContext.ConnectionProvider, fRel.RelData.Queries.DropRelationship);
                }
                catch (Exception e)
                {
                    // The wrapped exception's message is the drop script itself, so the failing
                    // relationship is named.
                    throw new Exception(fRel.RelData.Queries.DropRelationship, e);
                }
            }
        }

        private void EnsureInitialized()
        {
            if (_IsInitialized) return;

            // Every runtime property is inspected; IsDBSetType picks out DB set properties and
            // yields the entity type in its second out argument.
            var type = _DBContext.GetType();
            var runtimeProperties = type.GetRuntimeProperties();

            var newTableInitializers = new List<EntityDBInitializer>();

            foreach (PropertyInfo prop in runtimeProperties)
            {
                Type t;
                Type t1;
                if (_DBContext.IsDBSetType(prop, out t, out t1))
                {
                    var tableInitiationAtt = prop.GetCustomAttribute<TableInitializationAttribute>();
                    //create and store the table initializer
                    var newTableInitializer = EntityDBInitializer.GetOrCreate(t1, _LanguageService, tableInitiationAtt);

                    newTableInitializers.Add(newTableInitializer);
                    // Schemas are registered only for tables whose attribute is absent or does not
                    // skip schema changes.
                    if (tableInitiationAtt == null || !tableInitiationAtt.SkipSchemaChanges)
                    {
                        EnsureSchemaInModel(newTableInitializer.Table);
                    }
                }
            }

            // Tables are added after the reflection loop so that a duplicate TableKey fails only
            // after all initializers have been created.
            foreach (var initializer in newTableInitializers)
            {
                _Tables.Add(initializer.TableKey, initializer);
            }

            var newItems = new Dictionary<string, EntityDBInitializer>();

            // Locking on the context serializes concurrent initialization among managers sharing
            // that context while the dictionaries are filled.
            lock (_DBContext)
            {
                foreach (var table in _Tables.Values)
                {
                    if (table.Table.InitializeDBContext)
                    {
                        FlattenTableInitializers(table, newItems);
                    }
                }
                // Related tables are collected first and added afterwards because _Tables cannot
                // be changed while its values are being enumerated.
                foreach (var newItem in newItems.Values)
                {
                    // Flattened tables that skip schema changes or are not initialized by the
                    // context are left out of _Tables entirely.
                    if (newItem.Table.InitializeDBContext && !newItem.TableInitAttribute.SkipSchemaChanges)
                    {
                        _Tables.Add(newItem.TableKey, newItem);
                    }
                }

                foreach (var table in _Tables.Values)
                {
                    if (table.Table.InitializeDBContext && !table.TableInitAttribute.SkipSchemaChanges)
                    {
                        // ToList takes a snapshot, so the loop does not enumerate the
                        // initializer's dictionary while constraints are copied.
                        foreach (var fKey in table.FoundForeignKeys.Values.ToList())
                        {
                            if (!_ForeignKeys.ContainsKey(fKey.ConstraintName))
                            {
                                _ForeignKeys.Add(fKey.ConstraintName, fKey);
                            }
                        }

                        foreach (var fRel in table.RelationshipResolvers)
                        {
                            // A relationship is kept only if the table on its other side is also
                            // created by this manager.
                            if (fRel.ForeignInitializer.Table.InitializeDBContext && !fRel.ForeignInitializer.TableInitAttribute.SkipSchemaChanges)
                            {
                                if (!_ForeignRelationships.ContainsKey(fRel.RelData.Queries.Name))
                                {
                                    _ForeignRelationships.Add(fRel.RelData.Queries.Name, fRel);
                                }
                            }
                        }
                    }
                }
            }

            // Set outside the lock, so a second caller can repeat the reflection step until this
            // line has run.
            _IsInitialized = true;
        }


        /// <summary>
        /// Walks DecodedTypes depth first, calling each factory to get the related initializer and
        /// recursing into it.
        /// </summary>
        private void FlattenTableInitializers(EntityDBInitializer tableInit, Dictionary<string, EntityDBInitializer> newItems)
        {

            foreach (Func<IEntityDBInitializer> type in tableInit.DecodedTypes)
            {
                var table = (EntityDBInitializer)type();

                // Checking both dictionaries before recursing stops cycles: a table already seen
                // is neither added nor walked again.
                if (!_Tables.ContainsKey(table.TableKey) && !newItems.ContainsKey(table.TableKey))
                {
                    newItems.Add(table.TableKey, table);
                    FlattenTableInitializers(table, newItems);
                }
            }
        }

        public IEnumerable<SchemaInitializer> Schemas
        {
            // Returns the live value collection, so later changes to the dictionary are visible to
            // callers.
            get { return _Schema.Values; }
        }

        public IEnumerable<EntityDBInitializer> Tables
        {
            get { return _Tables.Values; }
        }

        /// <summary>
        /// The live dictionary is returned, so entries callers add belong to this instance.
        /// </summary>
        public Dictionary<string, ViewInitializer> Views
        {
            get { return _Views; }
        }

        public Dictionary<string, StoredProcInitializer> StoredProcs
        {
            get { return _StoredProcs; }
        }


        private void EnsureSchemaInModel(TableAttribute ta)
        {
            string sch = ta.Schema;
            // The comparison is ordinal: "dbo" and "[dbo]" are skipped, but "DBO" would get its
            // own SchemaInitializer.
            if (!_Schema.ContainsKey(sch) && sch != "dbo" && sch != "[dbo]")
            {
                _Schema.Add(ta.Schema, new SchemaInitializer(ta, _LanguageService));
            }
        }


    }
}
