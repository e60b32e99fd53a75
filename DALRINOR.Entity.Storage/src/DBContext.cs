using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DALRINOR.Common.DB.PCL;
using static DALRINOR.Common.DB.PCL.DALUtils;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Base DBContext. Inherit new DBContexts from this to leverage the DALRINOR ORM.
    /// </summary>
    public abstract class DBContext : DALBase, IStorageContext
    {
        /// <summary>
        /// LanguageService used by this particular DBContext. 
        /// SQL language can change dramatically with storage engine. 
        /// Use Language Services to "translate" code to appropriate storage engine.
        /// </summary>
        private readonly ISQLLanguageService _LanguageService;

        /// <summary>
        /// Internal dictionary containing DBSets by type for interaction within this DBContext.
        /// </summary>
        private Dictionary<Type, IDBSetInternal> _DBSets;
        /// <summary>
        /// Sets keyed by entity type and then by table, so one type can map to several tables;
        /// _DBSets keeps only one set per type.
        /// </summary>
        private Dictionary<Type, Dictionary<TableAttribute, IDBSetInternal>> _DBSetsByTable;

        /// <summary>
        /// Dynamically-created DBSets (not in the DBContext).
        /// </summary>
        private List<IDBSet> _DynamicDBSets = new List<IDBSet>();
        /// <summary>
        /// Process-wide registry; a context stays listed until Dispose removes it.
        /// </summary>
        private static readonly List<DBContext> _InstantiatedDBContexts = new List<DBContext>();

        /// <summary>
        /// List of all DBContexts that exist in the application.
        /// </summary>
        public static IReadOnlyList<DBContext> InstantiatedDBContexts => _InstantiatedDBContexts;

        public virtual void Seed()
        {
        }

        /// <summary>
        /// Obsolete don't use.
        /// </summary>
        /// <param name="connectionProvider"></param>
        [Obsolete("Use LanguageService implementation")]
        protected DBContext(IDBConnectionProvider connectionProvider) : base(connectionProvider)
        {
            // Registered before the DBSet properties are created, so the context is visible in the
            // registry even if setup then throws.
            lock (_InstantiatedDBContexts) _InstantiatedDBContexts.Add(this);
            _LanguageService = (ISQLLanguageService)connectionProvider.LanguageService;
            // DBSet properties must be created here because InitializeSetDictionary later reads
            // their values.
            InitializeDBSetProperties();
        }

        /// <summary>
        /// Create a DBContext.
        /// </summary>
        /// <param name="connectionProvider"></param>
        /// <param name="languageService"></param>
        protected DBContext(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService) : base(connectionProvider)
        {
            _LanguageService = languageService;
            lock (_InstantiatedDBContexts) _InstantiatedDBContexts.Add(this);
            InitializeDBSetProperties();
        }

        /// <summary>
        /// Check if any database object exists. This method is primarily used to check if the database objects actually exist.
        /// </summary>
        /// <returns></returns>
        public bool AnyDatabaseObjectsExist()
        {
            // Uses only the sets declared as properties; runtime and custom sets are not checked.
            if (_DBSets == null) InitializeSetDictionary();

            var exists = true;
            foreach (var dbSet in _DBSets.Values)
            {
                var sql = _LanguageService.TableExists(dbSet.EntityInitializer.Table);
                // The table-exists query must return a scalar whose text parses as an int; 1 means
                // the table exists.
                exists = int.Parse(
                             Inline.GetScalar(ConnectionProvider, sql).ToString())
                         == 1;
                // Stops at the first table found; with no declared sets the result stays true.
                if (exists) break;
            }

            return exists;
        }

        public bool DatabaseObjectExist(IDBSet dbset)
        {
            var sql = _LanguageService.TableExists(dbset.EntityInitializer.Table);
            return int.Parse(
                       Inline.GetScalar(ConnectionProvider, sql).ToString())
                   == 1;
        }
        /// <summary>
        /// Check that all database objects exist (for every data model in the DBContext).
        /// </summary>
        /// <returns></returns>
        public bool AllDatabaseObjectsExist()
        {
            // With no declared sets this returns true.
            if (_DBSets == null) InitializeSetDictionary();

            var exists = true;
            foreach (var dbSet in _DBSets.Values)
            {
                var sql = _LanguageService.TableExists(dbSet.EntityInitializer.Table);
                exists = int.Parse(
                             Inline.GetScalar(ConnectionProvider, sql).ToString())
                         == 1;
                if (!exists) break;
            }

            return exists;
        }

        /// <summary>
        /// Method checks if the database (not DBContext) has the data models in the DBContext.
        /// </summary>
        /// <returns></returns>
        [Obsolete("Use AllDatabaseObjectsExist or AnyDatabaseObjectsExist")]
        public bool Exists()
        {
            if (_DBSets == null) InitializeSetDictionary();

            var exists = true;
            foreach (var dbSet in _DBSets.Values)
            {
                var sql = _LanguageService.TableExists(dbSet.EntityInitializer.Table);
                exists = int.Parse(
                             Inline.GetScalar(ConnectionProvider, sql).ToString())
                         == 1;
                if (!exists) break;
            }

            return exists;
        }

        /// <summary>
        /// Returns the DBSet by type. This is not recommended, use typesafe retrieval for DBSets. DBSets are coded by type and table, not just type, so this should be gotten rid of as much as possible.
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        [Obsolete("DBSets are coded by type and table, not just type, so this should be gotten rid of as much as possible.")]
        public IDBSet GetDBSet(Type t)
        {
            // Looks up by type alone, so when a type has several tables only the declared
            // property's set is found.
            return GetDBSetInternal(t);
        }
        /// <summary>
        /// Returns a DBSet for a specific initializer. This cannot be used to get the DBsets for interface types - e.g. use it only on objects you know exist (by looping through .InstantiatedDBContexts.DBSets, and GetDBSetInternal)
        /// </summary>
        /// <param name="init"></param>
        /// <returns></returns>
        public IDBSet GetDBSet(IEntityDBInitializer init)
        {
            // Returns null when no set matches this type and table.
            return GetDBSetInternal(init.Type, init);
        }

        /// <summary>
        /// Available DBSets.
        /// </summary>
        public IEnumerable<IDBSet> DBSets
        {
            get
            {
                // Also adds sets discovered from initializers and custom sets; dynamic sets are
                // appended after them.
                if (_DBSetsByTable == null) InitializeSetDictionary();
                var lst = new List<IDBSet>();
                foreach (var kvp in _DBSetsByTable.Values)
                {
                     lst.AddRange(kvp.Values);
                }

                lst.AddRange(_DynamicDBSets);

                return lst;
            }
        }

        /// <summary>
        /// Returns the DBSet by type. This is not recommended, use typesafe retrieval for DBSets. DBSets are coded by type and table, not just type, so this should be gotten rid of as much as possible.
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        [Obsolete("DBSets are coded by type and table, not just type, so this should be gotten rid of as much as possible.")]
        private IDBSetInternal GetDBSetInternal(Type t)
        {
            if (_DBSets == null) InitializeSetDictionary();

            IDBSetInternal val = null;
            _DBSets.TryGetValue(t, out val);
            return val;
        }
        
        public void AddCustomDBSet<T>(DBSet<T> dbSet) where T : IDatabaseEntity, new()
        {
            if (_DBSetsByTable == null) InitializeSetDictionary();
            // Creates the per-type table dictionary on first use.
            if (!_DBSetsByTable.TryGetValue(typeof(T), out var dd))
                _DBSetsByTable.Add(typeof(T), dd = new Dictionary<TableAttribute, IDBSetInternal>());
            // A second set for a type and table already registered is ignored silently; the first
            // one wins.
            if (!dd.ContainsKey(dbSet.EntityInitializer.Table))
                dd.Add(dbSet.EntityInitializer.Table, dbSet);
        }
        
        /// <summary>
        /// Returns a DBSet for a specific initializer. This cannot be used to get the DBsets for interface types - e.g. use it only on objects you know exist (by looping through .InstantiatedDBContexts.DBSets, and GetDBSetInternal)
        /// </summary>
        /// <param name="t"></param>
        /// <param name="init"></param>
        /// <returns></returns>
        public IDBSetInternal GetDBSetInternal(Type t, IEntityDBInitializer init)
        {
            // Checks _DBSets but reads _DBSetsByTable; both are built together in
            // InitializeSetDictionary, so either being set means both are.
            if (_DBSets == null) InitializeSetDictionary();

            IDBSetInternal val = null;
            // Dynamic sets are searched only when the type has no entry at all, and only by type,
            // ignoring the table.
            if (_DBSetsByTable.TryGetValue(t, out var dd)) dd.TryGetValue(init.Table, out val);
            else val = (IDBSetInternal)_DynamicDBSets.FirstOrDefault(db => db.EntityInitializer.Type == t);
            return val;
        }

        /// <summary>
        /// Initialize the internal dictionary for lookup by type.
        /// </summary>
        private void InitializeSetDictionary()
        {
            _DBSets = new Dictionary<Type, IDBSetInternal>();
            _DBSetsByTable = new Dictionary<Type, Dictionary<TableAttribute, IDBSetInternal>>();
            // Each DBSet property adds to both dictionaries; two properties of the same entity
            // type make Dictionary.Add throw, wrapped with the property and context names.
            foreach (var pi in GetType().GetRuntimeProperties())
            {
                Type genType, genTypeArg;
                if (IsDBSetType(pi, out genType, out genTypeArg))
                {
                    try
                    {
                        var dbSetInternal = (IDBSetInternal)pi.GetValue(this);
                        _DBSets.Add(genTypeArg, dbSetInternal);
                        _DBSetsByTable.Add(genTypeArg, new Dictionary<TableAttribute, IDBSetInternal>()
                        {
                            {dbSetInternal.EntityInitializer.Table, dbSetInternal}
                        });
                    }
                    catch (Exception ex)
                    {
                        var message = "Attempt to add DBSet " + pi.PropertyType.FullName + " to DBContext " +
                                      GetType().FullName + " dictionary failed for type " +
                                      pi.PropertyType.GenericTypeArguments[0].FullName;
                        throw new Exception(message, ex);
                    }
                }
            }

            // After the declared sets, related entity types are registered recursively so sets
            // exist for them too.
            foreach (var i in _DBSets.Values)
            {
                var ms = i.EntityInitializer.DecodedTypes;
                foreach (var entityType in ms)
                {
                    // DecodedTypes holds factories; each call builds a new initializer.
                    var init = entityType();
                    AddInitializer(init);
                }
            }
        }

        /// <summary>
        /// Create a single initializer in the _DBSets (internal) lookup dictionary.
        /// </summary>
        /// <param name="init"></param>
        private void AddInitializer(IEntityDBInitializer init)
        {
            // Recursion happens only when something new was added, which stops cycles between
            // related types from looping forever.
            var needsRefresh = false;

            if (!_DBSetsByTable.TryGetValue(init.Type, out var dd))
            {
                dd = new Dictionary<TableAttribute, IDBSetInternal>();
                _DBSetsByTable.Add(init.Type, dd);
                needsRefresh = true;
            }

            if (!dd.TryGetValue(init.Table, out var dbSetInternal1))
            {
                dbSetInternal1 = EntityDBInitializer.CreateInternalDBSet(ConnectionProvider, _LanguageService, init);
                // The new set is linked back to this context so it can resolve other sets.
                dbSetInternal1.DBContext = this;
                dd.Add(init.Table, dbSetInternal1);
                needsRefresh = true;
            }

            if (needsRefresh)
            {
                foreach (var entityType in init.DecodedTypes)
                {
                    var init1 = entityType();
                    AddInitializer(init1);
                }
            }
        }

        /// <summary>
        /// Initializes the _DBSets property values.
        /// </summary>        
        private void InitializeDBSetProperties()
        {
            foreach (var pi in GetType().GetRuntimeProperties())
            {
                //Finds the DBSets in the class and initializes them.
                Type genType, genTypeArg;
                // Read-only DBSet properties are skipped here but still found by
                // InitializeSetDictionary, which then reads whatever value they return.
                if (IsDBSetType(pi, out genType, out genTypeArg) && pi.SetMethod != null)
                {
                    // The set type must have a constructor taking the connection provider and
                    // language service, or CreateInstance throws.
                    var dbSetInstance = (IDBSet)Activator.CreateInstance(genType, ConnectionProvider, _LanguageService);
                    pi.SetValue(this, dbSetInstance);
                    dbSetInstance.DBContext = this;
                }
            }
        }

        /// <summary>
        /// Check if the provided property is a DBSet property.
        /// </summary>
        /// <param name="pi"></param>
        /// <param name="genericType"></param>
        /// <param name="genericTypeArgument"></param>
        /// <returns></returns>
        public bool IsDBSetType(PropertyInfo pi, out Type genericType, out Type genericTypeArgument)
        {
            var result = false;
            genericTypeArgument = null;
            bool hasFoundSet = false;
            var currentType = pi.PropertyType;
            TypeInfo ti;
            TypeInfo currentTi = ti = currentType.GetTypeInfo();
            bool hasTrimmedGenericSets = false;
            genericType = null;
            result = false;
            // Walks up the base types until a generic type built from DBSetInternal<> is found;
            // the first generic argument seen is reported as the entity type.
            while (currentTi != null)
            {
                //If a non DBSet<> property is passed in it will call the base type for DAL and handle it from there.
                if (currentTi.IsGenericType)
                {
                    Type genTypeDef = currentTi.GetGenericTypeDefinition();
                    hasFoundSet = genTypeDef == typeof(DBSetInternal<>);
                    genericType = currentType;
                    if (!hasTrimmedGenericSets)
                    {
                        result = hasFoundSet;
                    }
                    if (genericTypeArgument == null && currentTi.IsGenericType)
                        genericTypeArgument = currentTi.GenericTypeArguments[0];
                }
                else
                {
                    // A non-generic type in the chain clears the result, so a non-generic subclass
                    // of a DBSet is not counted.
                    result = false;
                    genericType = null;
                }

                if (hasFoundSet || currentTi.BaseType == null)
                {
                    break;
                }
                currentTi = currentTi.BaseType.GetTypeInfo();
            }

            return result;
        }

        /// <summary>
        /// Matches by schema and name only, across all types; the first match found is returned, or
        /// null.
        /// </summary>
        public IDBSet GetDBSet(TableAttribute init)
        {
            if (_DBSets == null) InitializeSetDictionary();

            IDBSetInternal val = null;
            foreach (var k in _DBSetsByTable.Values)
            {
                val = k.FirstOrDefault(ta => ta.Key.Schema == init.Schema && ta.Key.Name == init.Name).Value;
                if (val != null)
                    break;
            }
            return val;
        }

        public void AddDynamicDBSet(IDBSet workOrderItemDBSet)
        {
            _DynamicDBSets.Add(workOrderItemDBSet);
        }

        public void Dispose()
        {
            // Removes the context from the global registry only; no connections or sets are
            // released here.
            lock (_InstantiatedDBContexts) _InstantiatedDBContexts.Remove(this);
        }
    }
}
