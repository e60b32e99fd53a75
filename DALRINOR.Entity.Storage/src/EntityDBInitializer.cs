/*
 * Builds and caches the table-mapping metadata for one entity type under one SQL language service:
 * columns, key, base-type table, relationships, and the create and drop scripts. Instances come
 * from GetOrCreate or CreateCustom. Both share a static cache keyed by language service, then
 * type, then table name and schema. The constructor only reads table attributes and creates the
 * optional settings and custom-field initializers. Most getters call EnsureInitialized, which runs
 * Initialize once under one static lock to parse properties, link a base-type table, build
 * relationship resolvers and check a sample instance. SeedData and CreateDBSet then use the
 * finished metadata to build typed sets.
 */
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// The debugger shows the mapped table as schema and name, which identifies an initializer at a
    /// glance.
    /// </summary>
    [DebuggerDisplay("Entity={Table.Schema}.{Table.Name}")]
    public class EntityDBInitializer : IEntityDBInitializer, IEquatable<EntityDBInitializer>
    {
        /// <summary>
        /// Set from the entity parser during Initialize. This getter has no lazy trigger, so it
        /// reads false until initialization has run.
        /// </summary>
        public bool KeyIsIdentity { get; private set; }

        /// <summary>
        /// Resolvers are keyed by relationship name. Every insert checks ContainsKey first, so the
        /// first resolver registered under a name is kept and later ones with the same name are
        /// dropped.
        /// </summary>
        private readonly Dictionary<string, IRelationshipResolver> _RelationshipResolvers = new Dictionary<string, IRelationshipResolver>();

        private readonly Dictionary<string, ForeignKeyAttribute> _ForeignKeys = new Dictionary<string, ForeignKeyAttribute>();

        public List<IEntityDBInitializer> ManyToManyPropertyInitializers { get; } = new List<IEntityDBInitializer>();

        public List<JunctionTableDefinition> DefinedJunctionTables { get; } = new List<JunctionTableDefinition>();

        /// <summary>
        /// Maps initializers of other entities that host a foreign-key column pointing at this one
        /// to that column. Filled by AddHostRelationshipMembership and exposed as ForeignColumns.
        /// </summary>
        private readonly Dictionary<IEntityDBInitializer, ColumnAttribute> _HostedOnEntities = new Dictionary<IEntityDBInitializer, ColumnAttribute>();

        /// <summary>
        /// Relationships added through LoadCustomRelationship, kept alongside their entry in
        /// _RelationshipResolvers.
        /// </summary>
        private readonly Dictionary<CustomEntityRelationship, IRelationshipResolver> _CustomRelationships = new Dictionary<CustomEntityRelationship, IRelationshipResolver>();

        /// <summary>
        /// An explicit tableAttr wins over the type's own TableAttribute, which lets one model type
        /// back several tables.
        /// </summary>
        private EntityDBInitializer(Type modelType, TableInitializationAttribute initAttr, ISQLLanguageService languageService, TableAttribute tableAttr = null)
        {
            LanguageService = languageService;

            // Metadata is stored by the type.
            Type = modelType;

            // Interfaces are rejected before any attribute lookup, since no table or sample
            // instance can be built from them.
            if (Type.IsInterface)
            {
                throw new EntityConfigurationException($"Cannot create entity db initializer for an interface: {Type.FullName}.");
            }

            // Set table data.
            Table = tableAttr ?? modelType.GetTypeInfo().GetCustomAttribute<TableAttribute>();

            if (Table == null)
            {
                var message = $"Missing: TableAttribute not found on {modelType.FullName}. Please specify the table to be used for the type.";
                throw new Exception(message);
            }

            if (Table.IncludeSettingsTable)
            {
                // Example: an entity on table Order in schema dbo gets a companion DBSetSetting
                // table dbo.OrderSettings. Both include flags are cleared so the companion table
                // does not spawn its own settings or custom-fields tables, which would recurse
                // through this constructor.
                var tTable = new TableAttribute(Table.Name + "Settings", Table.Schema)
                {
                    IsDataCollectEditable = Table.IsDataCollectEditable,
                    IncludeCustomFieldsTable = false,
                    IncludeSettingsTable = false
                };

                // GetOrCreate caches this under DBSetSetting. Many entities share that type, so
                // the cache tells them apart by table name and schema.
                SettingsInitializer = GetOrCreate(typeof(DBSetSetting), languageService, null, tTable);
            }

            if (Table.IncludeCustomFieldsTable)
            {
                // Same pattern for custom fields: Order becomes OrderCustomFields in the same
                // schema, backed by CustomFieldTableInstance.
                TableAttribute tTable = new TableAttribute(Table.Name + "CustomFields", Table.Schema)
                {
                    IsDataCollectEditable = Table.IsDataCollectEditable,
                    IncludeCustomFieldsTable = false,
                    IncludeSettingsTable = false
                };

                CustomFieldsInitializer = GetOrCreate(typeof(CustomFieldTableInstance), languageService, null, tTable);
            }

            // Pull the rest of the attributes.
            if (Table == null)
            {
                throw new ArgumentException("TableAttribute not found: " + Type.FullName);
            }

            // With no initialization attribute passed, the type's own one is used, or a default
            // instance if it has none. TableInitAttribute is therefore never null after
            // construction.
            if (initAttr == null)
            {
                initAttr = modelType.GetTypeInfo().GetCustomAttribute<TableInitializationAttribute>();
            }

            TableInitAttribute = initAttr ?? new TableInitializationAttribute();
        }

        /// <summary>
        /// Reading this triggers full initialization. It stays null unless Table uses CREATEBASE
        /// inheritance and a base class carries its own TableAttribute.
        /// </summary>
        public IEntityDBInitializer BaseInitializer
        {
            get
            {
                EnsureInitialized();
                return _BaseType;
            }
        }

        public Dictionary<string, PropertyInfo> ColNamePropInfo
        {
            get
            {
                EnsureInitialized();
                return _ColNamePropInfo;
            }
            private set
            {
                _ColNamePropInfo = value;
            }
        }

        /// <summary>
        /// Initialization is forced only when the map is null or empty. A map filled by
        /// CreateCustom, or one already assigned partway through Initialize, is returned without
        /// calling EnsureInitialized.
        /// </summary>
        public Dictionary<PropertyInfo, ColumnAttribute> ColumnAttributes
        {
            get
            {
                if (_ColumnAttributes == null || _ColumnAttributes.IsEmpty())
                {
                    EnsureInitialized();
                }

                return _ColumnAttributes;
            }
            private set
            {
                _ColumnAttributes = value;
            }
        }

        public Dictionary<PropertyInfo, ViewCalculatedColumnAttribute> ViewCalculatedColumnAttributes
        {
            get
            {
                EnsureInitialized();
                return _ViewCalculatedColumnAttributes;
            }
            private set
            {
                _ViewCalculatedColumnAttributes = value;
            }
        }

        /// <summary>
        /// Not lazy: it stays null until Initialize reaches its last step, and it is blanked when
        /// schema changes are skipped.
        /// </summary>
        public string CreateEntityScript { get; private set; }

        public string CreateSqlScript
        {
            get
            {
                EnsureInitialized();
                return _TableScript;
            }
        }

        IEntityDBInitializer _BaseType = null;

        Dictionary<string, PropertyInfo> _ColNamePropInfo;

        Dictionary<PropertyInfo, ColumnAttribute> _ColumnAttributes;

        Dictionary<PropertyInfo, ViewCalculatedColumnAttribute> _ViewCalculatedColumnAttributes;

        public IEntityDBInitializer CustomFieldsInitializer { get; }

        /// <summary>
        /// Deferred accessors for the initializers this entity depends on: settings, custom fields,
        /// base table and relationship targets. Each is a Func, so a resolver's ForeignInitializer
        /// is read only when the entry is invoked.
        /// </summary>
        List<Func<IEntityDBInitializer>> _DecodedTypes;

        public IEnumerable<Func<IEntityDBInitializer>> DecodedTypes
        {
            get
            {
                EnsureInitialized();
                return _DecodedTypes;
            }
        }

        public string DropSqlScript
        {
            get
            {
                EnsureInitialized();
                return _DropSqlScript;
            }
        }

        public IEnumerable<ForeignKeyAttribute> ForeignKeys
        {
            get
            {
                EnsureInitialized();
                return _ForeignKeys.Values;
            }
        }

        public ConcurrentDictionary<string, ForeignKeyInitializer> FoundForeignKeys
        {
            get
            {
                EnsureInitialized();
                return _FoundForeignKeys;
            }
        }

        string _DropSqlScript;

        List<PropertyInfo> _ForeignObjects;

        /// <summary>
        /// Foreign-key constraints keyed by constraint name. The dictionary is rebuilt on every
        /// Initialize run, and the owning entity's custom-fields step also writes to it.
        /// </summary>
        ConcurrentDictionary<string, ForeignKeyInitializer> _FoundForeignKeys;

        /// <summary>
        /// Reading BaseInitializer forces initialization, so this also triggers it.
        /// </summary>
        public bool HasBaseTypeTables => BaseInitializer != null;

        public bool IsInitialized { get; private set; }

        public bool IsInitializing { get; private set; }

        public bool InitializationFailed { get; private set; }

        public KeyAttribute Key { get; }

        public KeyValuePair<PropertyInfo, ColumnAttribute> KeyPair { get; private set; }

        /// <summary>
        /// Only because SideWalk Hybrid, remove when hybrid module is removed.
        /// </summary>
        /// <returns></returns>
        [Obsolete("Hack for sidewalk module hybrid, do not use.")]
        public List<IRelationshipResolver> RemoveJunctionTableForeignRelationships()
        {
            // ToList materializes the matches before the loop, so removing entries from the
            // dictionary does not disturb the enumeration. The getter also forces initialization,
            // so the removal acts on a fully built resolver set.
            List<IRelationshipResolver> removedRelationships = RelationshipResolvers.Where(kvp => kvp.RelData.HasJunctionTable).ToList();

            foreach (var relationship in removedRelationships)
            {
                _RelationshipResolvers.Remove(relationship.InputData.RelationshipName);
            }

            return removedRelationships;
        }

        public IReadOnlyDictionary<PropertyInfo, ColumnAttribute> PrimaryKey { get; private set; }

        /// <summary>
        /// Initialize always stores exactly one key entry, so this is false for initializers built
        /// that way.
        /// </summary>
        public bool IsCompositeKey => PrimaryKey.Count > 1;

        private string _TableScript;

        /// <summary>
        /// All those defined by the ForeignKeyAttribute
        /// </summary>
        public IEnumerable<IRelationshipResolver> RelationshipResolvers
        {
            get
            {
                EnsureInitialized();
                return _RelationshipResolvers.Values;
            }
        }

        public IEntityDBInitializer SettingsInitializer { get; private set; }

        public TableAttribute Table { get; }

        public TableInitializationAttribute TableInitAttribute { get; private set; }

        /// <summary>
        /// Formats Table through the language service once the metadata is built.
        /// </summary>
        public string TableKey
        {
            get
            {
                EnsureInitialized();
                return LanguageService.TableKey(Table);
            }
        }

        public Type Type { get; private set; }

        public static IDBSetInternal CreateInternalDBSet(IDBConnectionProvider connectionProvider, ISQLLanguageService languageProvider, IEntityDBInitializer initializer)
        {
            Type genericDBSetType;

            // ImplementedInterfaces includes interfaces inherited from base types, so a type
            // implementing IDatabaseEntity anywhere in its hierarchy gets a DBSet. All other types
            // get a DBContextSet.
            if (initializer.Type.GetTypeInfo().ImplementedInterfaces.Any(iFace => iFace == typeof(IDatabaseEntity)))
            {
                genericDBSetType = typeof(DBSet<>).GetTypeInfo().MakeGenericType(initializer.Type);
            }
            else
            {
                genericDBSetType = typeof(DBContextSet<>).GetTypeInfo().MakeGenericType(initializer.Type);
            }

            // Activator looks for the generic set's constructor that takes the connection
            // provider, language service and initializer in that order. If no such constructor
            // exists it throws MissingMethodException.
            var dbSet = (IDBSetInternal)Activator.CreateInstance(genericDBSetType, connectionProvider, languageProvider, initializer);

            return dbSet;
        }

        /// <summary>
        /// Create an entity dbset, typed for use by DBContext generation.
        /// </summary>
        /// <param name="connectionProvider"></param>
        /// <param name="initializer"></param>
        /// <returns></returns>
        [Obsolete("Use LanguageService implementation")]
        public static IDBSet CreateDBSet(IDBConnectionProvider connectionProvider, EntityDBInitializer initializer)
        {
            // The cast throws InvalidCastException if the provider's language service is not an
            // ISQLLanguageService.
            ISQLLanguageService languageService = (ISQLLanguageService)connectionProvider.LanguageService;
            return CreateInternalDBSet(connectionProvider, languageService, initializer);
        }

        /// <summary>
        /// Create an entity dbset, typed for use by DBContext generation.
        /// </summary>
        /// <param name="connectionProvider"></param>
        /// <param name="initializer"></param>
        /// <returns></returns>
        public static IDBSet CreateDBSet(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService, IEntityDBInitializer initializer)
        {
            return CreateInternalDBSet(connectionProvider, languageService, initializer);
        }

        /// <summary>
        /// Builds both cache levels lazily, so the returned list always exists and is registered,
        /// and callers add new initializers straight into it. It uses plain Dictionary instances
        /// and takes no lock here.
        /// </summary>
        private static List<EntityDBInitializer> GetInitializerList(ISQLLanguageService languageService, Type modelType)
        {
            Dictionary<Type, List<EntityDBInitializer>> innerDictionary;

            if (!_DBInitializers.TryGetValue(languageService, out innerDictionary))
            {
                innerDictionary = new Dictionary<Type, List<EntityDBInitializer>>();
                _DBInitializers.Add(languageService, innerDictionary);
            }

            List<EntityDBInitializer> initializers;
            if (!innerDictionary.TryGetValue(modelType, out initializers))
            {
                initializers = new List<EntityDBInitializer>();
                innerDictionary.Add(modelType, initializers);
            }

            return initializers;
        }

        /// <summary>
        /// With a custom table attribute, the cached initializer for the type with the same table
        /// name and schema is reused. Without one, the first cached initializer for the type is
        /// returned, whatever its table. A non-null initAttr replaces TableInitAttribute even on a
        /// cached instance.
        /// </summary>
        public static EntityDBInitializer GetOrCreate(Type modelType, ISQLLanguageService languageService, TableInitializationAttribute initAttr = null, TableAttribute customtableAttribute = null)
        {
            List<EntityDBInitializer> initializers = GetInitializerList(languageService, modelType);

            EntityDBInitializer initializer;
            if (customtableAttribute != null)
            {
                initializer = initializers.FirstOrDefault(edbi =>
                {
                    return edbi.Table.Name == customtableAttribute.Name && edbi.Table.Schema == customtableAttribute.Schema;
                });
            }
            else
            {
                initializer = initializers.FirstOrDefault();
            }

            if (initializer == null)
            {
                // New initializers start uninitialized; the real work happens on the first
                // EnsureInitialized.
                initializer = new EntityDBInitializer(modelType, initAttr, languageService, customtableAttribute);
                initializers.Add(initializer);
            }

            if (initAttr != null)
            {
                initializer.TableInitAttribute = initAttr;
            }

            return initializer;
        }

        /// <summary>
        /// Cache layout: language service, then model type, then a list holding one initializer per
        /// distinct table.
        /// </summary>
        static readonly Dictionary<ISQLLanguageService, Dictionary<Type, List<EntityDBInitializer>>> _DBInitializers = new Dictionary<ISQLLanguageService, Dictionary<Type, List<EntityDBInitializer>>>();

        /// <summary>
        /// One static lock is shared by all initializers. Monitor locks are re-entrant, so an
        /// initializer that initializes another on the same thread (base table, relationship
        /// target) does not deadlock. Different entities cannot initialize in parallel.
        /// </summary>
        static readonly Object _InitializeLock = new Object();

        /// <summary>
        /// Builds an initializer from a caller-supplied property-to-column map instead of parsing
        /// the type. Only a newly created initializer receives the map; a cached match keeps its
        /// existing columns and propCols is ignored.
        /// </summary>
        internal static EntityDBInitializer CreateCustom(Type modelType, ISQLLanguageService languageService, TableAttribute tableAttribute, Dictionary<PropertyInfo, ColumnAttribute> propCols)
        {
            List<EntityDBInitializer> initializers = GetInitializerList(languageService, modelType);

            EntityDBInitializer initializer;
            if (tableAttribute != null)
            {
                initializer = initializers.FirstOrDefault(edbi =>
                {
                    return edbi.Table.Name == tableAttribute.Name && edbi.Table.Schema == tableAttribute.Schema;
                });
            }
            else
            {
                initializer = initializers.FirstOrDefault();
            }

            if (initializer == null)
            {
                initializer = new EntityDBInitializer(modelType, null, languageService, tableAttribute);
                initializers.Add(initializer);

                initializer._ColumnAttributes = new Dictionary<PropertyInfo, ColumnAttribute>();
                initializer._ColNamePropInfo = new Dictionary<string, PropertyInfo>();
                // Each column is indexed both by property and by column name. Dictionary.Add
                // throws if two entries share a property or a column name.
                foreach (var pair in propCols)
                {
                    initializer._ColumnAttributes.Add(pair.Key, pair.Value);
                    initializer._ColNamePropInfo.Add(pair.Value.Name, pair.Key);
                }
            }

            // Marking it initialized stops getters from ever running Initialize. Key, scripts and
            // relationships stay at their defaults for this instance, and a cached match is marked
            // the same way.
            initializer.IsInitialized = true;

            return initializer;
        }

        /// <summary>
        /// Creates a resolver for a Foreign property, registers it and records its target
        /// initializer as a dependency. It is called from Initialize only after _DecodedTypes has
        /// been reset.
        /// </summary>
        void BuildForeignTypeDBRelationship(PropertyInfo foreignPi)
        {
            var foreignAttribute = foreignPi.GetCustomAttribute<ForeignAttribute>();

            TableAttribute tableAttribute = null;
            // Only a non-default table source resolves a custom foreign table. Otherwise
            // tableAttribute stays null and the resolver receives null for it.
            if (foreignAttribute.TableSource != ForeignAttribute.TableAttributeSource.Default)
            {
                tableAttribute = foreignAttribute.GetCustomForeignTable(Type, foreignPi);
            }

            IRelationshipResolver relRes = RelationshipResolver.GetResolver(foreignAttribute, foreignPi, this, LanguageService, tableAttribute);

            relRes.EnsureInitialized();

            if (!_RelationshipResolvers.ContainsKey(relRes.InputData.RelationshipName))
            {
                _RelationshipResolvers.Add(relRes.InputData.RelationshipName, relRes);
            }

            // The two flag checks run before DecodedTypes is read, and reading it calls the
            // foreign initializer's EnsureInitialized. A foreign initializer that had neither
            // started nor finished is therefore initialized here and its dependencies are copied
            // in. One already initialized or mid-initialization contributes only itself, through
            // the next line.
            if (!relRes.ForeignInitializer.IsInitializing && !relRes.ForeignInitializer.IsInitialized && relRes.ForeignInitializer.DecodedTypes.Any())
            {
                _DecodedTypes.AddRange(relRes.ForeignInitializer.DecodedTypes);
            }

            _DecodedTypes.Add(() => relRes.ForeignInitializer);
        }

        public void EnsureForeignKeyExists(ForeignKeyAttribute fKey)
        {
        }

        public ISQLLanguageService LanguageService { get; }

        /// <summary>
        ///     If is not Initialized, convert the type behind EntityTableWrapper into a meta data dictionary describing the
        ///     object and what it's table mapping is.
        /// </summary>
        public void EnsureInitialized()
        {
            // Checked outside the lock so a failed initializer returns at once. The second check
            // inside the lock covers another thread failing or finishing in the meantime.
            if (InitializationFailed)
            {
                return;
            }

            lock (_InitializeLock)
            {
                if (!IsInitialized && !InitializationFailed)
                {
                    IsInitializing = true;

                    try
                    {
                        Initialize(Type);
                    }
                    catch (Exception e)
                    {
                        // Once set, every later EnsureInitialized returns without retrying, and
                        // the lazy getters return whatever fields had been assigned before the
                        // exception.
                        InitializationFailed = true;
                        throw new EntityConfigurationException("Entity Initializer Failed To Be Created.", e);
                    }
                    // These flags are set only after Initialize returns. Initialize itself sets
                    // IsInitialized earlier, before building the entity script.
                    IsInitialized = true;
                    IsInitializing = false;
                }
            }
        }

        public bool Equals(EntityDBInitializer other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two distinct instances are equal only when both Table and Type compare equal with
            // ==.
            return Table == other.Table && Type == other.Type;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires an exact runtime type match, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((EntityDBInitializer)obj);
        }

        /// <summary>
        /// Visits this initializer, then each BaseInitializer up the chain until null. Each step
        /// forces that base to initialize.
        /// </summary>
        public void ForInheritanceChain(Action<IEntityDBInitializer> action)
        {
            for (IEntityDBInitializer initializer = this; initializer != null; initializer = initializer.BaseInitializer)
            {
                action(initializer);
            }
        }

        /// <summary>
        /// Folds over the same chain. With an action that adds 1 and def 0, an entity with one base
        /// table returns 2.
        /// </summary>
        public T ForInheritanceChain<T>(Func<IEntityDBInitializer, T, T> action, T def)
        {
            for (IEntityDBInitializer initializer = this; initializer != null; initializer = initializer.BaseInitializer)
            {
                def = action(initializer, def);
            }

            return def;
        }

        /// <summary>
        /// Visits this and its bases, recursing into each relationship's foreign initializer with
        /// that resolver. Recursive calls share one visited list but start with def, and their
        /// result is not folded into ret.
        /// </summary>
        public void ForInheritanceChainAndForeignRelationships<T>(Func<IEntityDBInitializer, IRelationshipResolver, T, T> action, T def, IRelationshipResolver relationship = null)
        {
            ForInheritanceChainAndForeignRelationships(action, def, relationship, new List<IEntityDBInitializer>());
        }

        /// <summary>
        /// The visited list is checked before acting on an initializer and before following each
        /// relationship, so a cycle A to B to A visits each once. A foreign initializer that is not
        /// an EntityDBInitializer is walked through its public overload, which keeps its own
        /// visited tracking.
        /// </summary>
        private void ForInheritanceChainAndForeignRelationships<T>(Func<IEntityDBInitializer, IRelationshipResolver, T, T> action, T def, IRelationshipResolver relationship, List<IEntityDBInitializer> initializerSet)
        {
            IEntityDBInitializer initializer = this;

            T ret = def;
            while (initializer != null)
            {
                if (!initializerSet.Contains(initializer))
                {
                    initializerSet.Add(initializer);
                    ret = action(initializer, relationship, ret);
                    foreach (var res in initializer.RelationshipResolvers)
                    {
                        if (!initializerSet.Contains(res.ForeignInitializer))
                        {
                            var foreign = res.ForeignInitializer as EntityDBInitializer;
                            if (foreign != null)
                            {
                                // Passing res tells the action which relationship led to that
                                // foreign initializer. The root call receives the caller's
                                // relationship argument.
                                foreign.ForInheritanceChainAndForeignRelationships(action, def, res, initializerSet);
                            }
                            else
                            {
                                res.ForeignInitializer.ForInheritanceChainAndForeignRelationships(action, def, res);
                            }
                        }
                    }
                }

                initializer = initializer.BaseInitializer;
            }
        }

        /// <summary>
        /// The hash depends on Table alone; Type is ignored.
        /// </summary>
        public override int GetHashCode()
        {
            return Table == null ? 0 : Table.GetHashCode();
        }

        /// <summary>
        /// Runs once per successful initialization, and again after LoadCustomRelationship resets
        /// the flags. Order matters: dependencies and the base table come first because the parser
        /// needs createTable. Then come metadata and scripts, then relationships (which may read
        /// this initializer's columns), then the sample-instance checks, and finally the entity
        /// script.
        /// </summary>
        private void Initialize(Type type)
        {
            string typeName = type.Name;

            #region Populate Meta Data

            KeyValuePair<PropertyInfo, ColumnAttribute> keyPair = new KeyValuePair<PropertyInfo, ColumnAttribute>(null, null);

            var columns = new Dictionary<PropertyInfo, ColumnAttribute>();

            var colNameProps = new Dictionary<string, PropertyInfo>();

            var colNames = new Dictionary<string, ColumnAttribute>();

            var viewCalculatedColumns = new Dictionary<PropertyInfo, ViewCalculatedColumnAttribute>();

            var normalForeignKeys = new List<PropertyInfo>();

            var foreignKeyObjects = new List<PropertyInfo>();

            bool keyIsIdentity;

            bool createTable = true;

            _FoundForeignKeys = new ConcurrentDictionary<string, ForeignKeyInitializer>();

            _DecodedTypes = new List<Func<IEntityDBInitializer>>();

            // Settings and custom-field initializers are listed first as dependencies.
            if (SettingsInitializer != null)
            {
                _DecodedTypes.Add(() => SettingsInitializer);
            }

            if (SettingsInitializer != null && CustomFieldsInitializer != null)
            {
                _DecodedTypes.Add(() => CustomFieldsInitializer);
            }

            Type baseType = type;
            // Example walk for C : B : A : object under CREATEBASE. First B's own TableAttribute
            // is checked, inheritance excluded; if present, B gets the base table and the walk
            // stops. Otherwise baseType moves to B and A is checked; A's base is object, so the
            // loop ends with no base table.
            var needsBase = type.GetTypeInfo().BaseType != typeof(object);
            while (needsBase)
            {
                var baseTableAttr = baseType.GetTypeInfo().BaseType?.GetTypeInfo().GetCustomAttribute<TableAttribute>(false);
                if (baseType.GetTypeInfo().BaseType != typeof(object)
                    && Table.Inheritance == TableAttribute.InheritanceRule.CREATEBASE
                    && baseTableAttr != null)
                {
                    Trace.WriteLine(baseType.FullName + " will get a table created for it's base " + type.GetTypeInfo().BaseType);
                    // The base gets its own default initializer. It is initialized now so its key
                    // is known for the linking foreign key below.
                    var childTable = GetOrCreate(baseType.GetTypeInfo().BaseType, LanguageService);

                    childTable.EnsureInitialized();
                    _DecodedTypes.Add(() => childTable);

                    _BaseType = childTable;
                    // With a base table, this table holds only the derived columns, so the parser
                    // and CreateTable are told not to build a full table.
                    createTable = false;

                    // parentKey & foreignKey here are reversed, but that is the most naturally understandable way to get the inheritance effect.
                    var foreignKeyTableSource = new ForeignKeySource(Table, childTable.KeyPair.Key.Name, childTable.Table, childTable.KeyPair.Value);

                    var foundForeignKey = new ForeignKeyInitializer(foreignKeyTableSource, LanguageService);
                    if (!_FoundForeignKeys.ContainsKey(foundForeignKey.ConstraintName))
                    {
                        // ContainsKey guards the add and AddOrUpdate keeps any existing value, so
                        // a constraint of the same name is never replaced.
                        _FoundForeignKeys.AddOrUpdate(foundForeignKey.ConstraintName, foundForeignKey, (key, existValue) =>
                        {
                            return existValue;
                        });
                    }

                    needsBase = false;
                }
                else
                {
                    baseType = baseType.GetTypeInfo().BaseType;
                    needsBase = baseType.GetTypeInfo().BaseType != typeof(object);
                }
            }

            // The parser fills the maps and lists passed in and returns the key pair and identity
            // flag through out parameters.
            EntityMirrorParser.ParseEntityDefinition(type, out keyPair, columns, colNameProps, colNames, out keyIsIdentity, normalForeignKeys, createTable, foreignKeyObjects, viewCalculatedColumns);

            KeyPair = keyPair;
            // The primary key is this single pair. If the parser returns no key property, adding
            // the null key makes this initializer throw ArgumentNullException.
            PrimaryKey = new Dictionary<PropertyInfo, ColumnAttribute>
            {
                { keyPair.Key, keyPair.Value }
            };

            _ColumnAttributes = columns;
            _ViewCalculatedColumnAttributes = viewCalculatedColumns;
            _ColNamePropInfo = colNameProps;
            KeyIsIdentity = keyIsIdentity;
            _ForeignObjects = normalForeignKeys;
            // _BaseType and createTable let the language service emit a derived-only table when a
            // base table exists.
            _TableScript = LanguageService.CreateTable(Table, columns, keyPair, _BaseType, createTable);

            _DropSqlScript = LanguageService.DropTable(Table);

            #endregion Populate Meta Data

            #region Create Logical Relationships

            // A sample instance is built through the public parameterless constructor. The checks
            // below then require that foreign lookups, collection relationships and column
            // properties are all non-null right after construction.
            object obj = Activator.CreateInstance(type);

            foreach (PropertyInfo fpi in normalForeignKeys)
            {
                BuildForeignTypeDBRelationship(fpi);
            }

            foreach (PropertyInfo foreignPi in foreignKeyObjects)
            {
                // Lookup properties must be set by the constructor or a property initializer; a
                // null here fails with the property and type named.
                if (foreignPi.GetValue(obj) == null)
                {
                    var message = foreignPi.Name + " on " + type.FullName + " must be set to a value.";
                    throw new EntityConfigurationException(message);
                }

                var lookupAttribute = foreignPi.GetCustomAttribute<ForeignLookupAttribute>();

                TableAttribute lookupTbl;
                // With PursueProperty, a property named BriefLookupName is read from the sample
                // instance and cast to TableAttribute. Otherwise the table is named TableName, or
                // the entity's table name plus BriefLookupName in the same schema. Example: Order
                // plus Status gives OrderStatus.
                if (lookupAttribute.PursueProperty)
                {
                    PropertyInfo pi = type.GetRuntimeProperty(lookupAttribute.BriefLookupName);
                    object tblObj = pi.GetValue(obj);
                    lookupTbl = (TableAttribute)tblObj;
                }
                else
                {
                    var tableName = lookupAttribute.TableName ?? Table.Name + lookupAttribute.BriefLookupName;

                    lookupTbl = new TableAttribute(tableName, Table.Schema)
                    {
                        IncludeSettingsTable = false,
                        IncludeCustomFieldsTable = false
                    };
                }

                // Built with the default table source for the lookup table chosen above, carrying
                // the lookup's foreign column name as the one-to-one column.
                var fltFor = new ForeignAttribute("E1A09AE8-FE26-44FE-A0C4-1B6F322A9051", foreignPi.Name, ForeignAttribute.TableAttributeSource.Default)
                {
                    OneToOneForeignColumnName = lookupAttribute.ForeignColumnName
                };

                IRelationshipResolver relRes = RelationshipResolver.GetResolver(fltFor, foreignPi, this, LanguageService, lookupTbl);

                relRes.EnsureInitialized();

                if (!_RelationshipResolvers.ContainsKey(relRes.InputData.RelationshipName))
                {
                    _RelationshipResolvers.Add(relRes.InputData.RelationshipName, relRes);
                }

                _DecodedTypes.Add(() => relRes.ForeignInitializer);
            }

            // Includes resolvers from both loops above and any loaded through
            // LoadCustomRelationship, since the dictionary is not cleared between runs.
            foreach (IRelationshipResolver relRes in _RelationshipResolvers.Values)
            {
                relRes.EnsureInitialized();

                // Non-custom collection relationships must be non-null on the sample. Reading the
                // value casts the sample to IEntityModel, which throws InvalidCastException for
                // types that do not implement it.
                if (relRes.IsCollection && !relRes.InputData.IsCustomRelationship && relRes.GetRelationshipValue((IEntityModel)obj) == null)
                {
                    var message = relRes.InputData.RelationshipName + " on " + type.FullName + " must be set to a value.";
                    throw new EntityConfigurationException(message);
                }
            }

            // Every mapped column property must be non-null on a fresh instance. Value-type
            // columns always pass; reference-type ones need a default.
            foreach (PropertyInfo propInfo in columns.Keys)
            {
                if (propInfo.GetValue(obj) == null)
                {
                    var message = propInfo.Name + " on " + type.FullName + " must be set to a value.";
                    throw new EntityConfigurationException(message);
                }
            }

            // The sample is disposed only after all checks have passed.
            if (obj is IDisposable)
            {
                ((IDisposable)obj).Dispose();
            }

            #region Custom Field Stuff

            // Links the custom-fields table's key column to this table's key with a foreign key
            // stored on the custom-fields initializer. It then appends a UNIQUE constraint on that
            // column, so each key value appears once in the custom-fields table.
            if (CustomFieldsInitializer != null)
            {
                // Initialized first so its own Initialize has already written its table script and
                // will not overwrite the text appended below.
                CustomFieldsInitializer.EnsureInitialized();

                // Example: for dbo.Order with custom-fields key column ID, the appended constraint
                // is U_dbo_OrderCustomFields_ID. The IF NOT EXISTS check against sys.objects skips
                // the ALTER when that constraint already exists.
                string primaryColName = CustomFieldsInitializer.KeyPair.Value.Name;

                var foreignKeyTableSource = new ForeignKeySource(CustomFieldsInitializer.Table, primaryColName, Table, KeyPair.Value);

                var foundForeignKey = new ForeignKeyInitializer(foreignKeyTableSource, LanguageService);
                // AddOrUpdate keeps an existing entry, so rerunning Initialize does not replace
                // the constraint.
                CustomFieldsInitializer.FoundForeignKeys.AddOrUpdate(foundForeignKey.ConstraintName, foundForeignKey, (key, existingValue) =>
                {
                    return existingValue;
                });

                ((EntityDBInitializer)CustomFieldsInitializer)._TableScript += Environment.NewLine;
                ((EntityDBInitializer)CustomFieldsInitializer)._TableScript +=
                $@"IF NOT EXISTS (SELECT * FROM sys.objects 
                  WHERE object_id = OBJECT_ID(N'[{CustomFieldsInitializer.Table.Schema}].[U_{CustomFieldsInitializer.Table.Schema}_{CustomFieldsInitializer.Table.Name}_{primaryColName}]'))
                  BEGIN
                     ALTER TABLE {CustomFieldsInitializer.TableKey} ADD CONSTRAINT [U_{CustomFieldsInitializer.Table.Schema}_{CustomFieldsInitializer.Table.Name}_{primaryColName}] UNIQUE({primaryColName});
                  END";
            }

            #endregion Custom Field Stuff

            #endregion Create Logical Relationships

            #region Create Entity Sql Script

            // Set before CreateEntity, so any getter on this initializer that CreateEntity reads
            // sees it as initialized instead of re-entering Initialize.
            IsInitialized = true;
            CreateEntityScript = LanguageService.CreateEntity(this, false);

            #endregion Create Entity Sql Script

            // The metadata stays populated, but all scripts are blanked when the init attribute
            // skips schema changes or the table opts out of DBContext initialization.
            if (TableInitAttribute.SkipSchemaChanges || !Table.InitializeDBContext)
            {
                _TableScript = "";
                _DropSqlScript = "";
                CreateEntityScript = "";
            }
        }

        /// <summary>
        /// When database objects are created the seed data is put in.
        /// </summary>
        /// <param name="connectionProvider"></param>
        /// <param name="dbContext"></param>
        internal void SeedData(IDBConnectionProvider connectionProvider, DBContext dbContext)
        {
            // The cast throws InvalidCastException if the provider's language service is not an
            // ISQLLanguageService.
            var currentLanguageService = (ISQLLanguageService)connectionProvider.LanguageService;

            // Only LookupValue types seed; others return without touching the database.
            if (typeof(LookupValue).GetTypeInfo().IsAssignableFrom(Type.GetTypeInfo()))
            {
                try
                {
                    var lookup = (LookupValue)Activator.CreateInstance(Type);

                    IDBSetInternal ds = CreateInternalDBSet(connectionProvider, currentLanguageService, this);
                    ds.DBContext = dbContext;
                    // Existing rows are retrieved once, and each seed value is created only if no
                    // retrieved row has its ID. Rerunning the seed therefore does not duplicate
                    // rows already stored.
                    var set = ds.Retrieve();

                    foreach (var seedValue in lookup.SeedValues())
                    {
                        // Only if we couldn't find the specific seeded value in the lookup, do we create it.

                        if (!set.Any(ob => ((IEntityModel)ob).ID == seedValue.ID))
                        {
                            ds.Create(seedValue);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including from instance creation or Create, is wrapped with the
                    // type name.
                    throw new Exception("Error trying to seed lookup: " + Type.FullName, e);
                }
            }
        }

        public static bool operator ==(EntityDBInitializer left, EntityDBInitializer right)
        {
            // object.Equals(left, right) returns true for two nulls and false when only one is
            // null; otherwise it calls the virtual Equals.
            return Equals(left, right);
        }

        public static bool operator !=(EntityDBInitializer left, EntityDBInitializer right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Finds the root column attribute related to the propInfo, if any.
        /// </summary>
        /// <param name="propInfo"></param>
        /// <returns></returns>
        public bool TryGetColumn(PropertyInfo propInfo, out ColumnAttribute col)
        {
            // Looks first for a mapped column whose property has the same name, so a base or
            // redeclared property also matches. Next it takes the first column of a relationship
            // that keeps foreign columns in this table and is named after the property or its
            // ForeignAttribute. It returns false only when the property is not declared on Type or
            // its bases.
            col = null;

            if (InfoIsOnType(propInfo))
            {
                var pceList = ColumnAttributes
                    .Where(kvp => kvp.Key.Name == propInfo.Name);
                if (pceList.Any())
                {
                    col = pceList.First().Value;
                    return true;
                }

                // Check for a relationship, get the foreign name as the column.
                var foreignAttr = propInfo.GetCustomAttribute<ForeignAttribute>();
                foreach (IRelationshipResolver res in RelationshipResolvers.Where(rr => rr.RelData.HasForeignColumnsInHostTable
                    && (rr.InputData.RelationshipName == propInfo.Name || (foreignAttr != null && rr.InputData.RelationshipName == foreignAttr.RelationshipName))))
                {
                    // Uses the first column of this property's relationship when it keeps foreign
                    // columns in this table.
                    if (res.ForeignInitializer.IsCompositeKey)
                    {
                        throw new NotImplementedException("Composite keys are not operational yet.");
                    }

                    col = res.RelData.RelationshipColumns.First();
                    return true;
                }

                if (col == null)
                {
                    throw new NotImplementedException();
                }
            }

            col = null;
            return false;
        }

        public bool TryGetRelationship(PropertyInfo propertyInfo, out IRelationshipResolver resolver)
        {
            // Properties without ForeignAttribute never match. The attribute's relationship name
            // is tried first, then the property name.
            var fa = propertyInfo.GetCustomAttribute<ForeignAttribute>();

            if (fa == null)
            {
                resolver = null;
                return false;
            }

            resolver = RelationshipResolvers.FirstOrDefault(kvp => kvp.InputData.RelationshipName == fa.RelationshipName);

            if (resolver == null)
            {
                resolver = RelationshipResolvers.FirstOrDefault(kvp => kvp.InputData.RelationshipName == propertyInfo.Name);
            }

            return resolver != null;
        }

        /// <summary>
        /// An enumerable of columns that link to entities describing what the column is related to.
        /// </summary>
        public IReadOnlyDictionary<IEntityDBInitializer, ColumnAttribute> ForeignColumns => _HostedOnEntities;

        public void AddHostRelationshipMembership(string relationshipName, ColumnAttribute foreignKeyCa, IEntityDBInitializer entityInitializer)
        {
            // Dictionary.Add throws ArgumentException if the same initializer is registered twice.
            _HostedOnEntities.Add(entityInitializer, foreignKeyCa);
        }

        public bool HasHostRelationshipMembership(IEntityDBInitializer entityMetaData)
        {
            return _HostedOnEntities.ContainsKey(entityMetaData);
        }

        /// <summary>
        /// Is the property information part of this type.
        /// </summary>
        /// <param name="propInfo"></param>
        /// <returns></returns>
        private bool InfoIsOnType(PropertyInfo propInfo)
        {
            // Example: for Type C : B, a property declared on B returns true, while one declared
            // on an unrelated class returns false once the walk passes object.
            Type declaringType = propInfo.DeclaringType;

            for (Type t = Type; t != null; t = t.GetTypeInfo().BaseType)
            {
                if (t == declaringType)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasForeignRelationshipWith(EntityDBInitializer dbSetEntityInitializer, out IRelationshipResolver foreign)
        {
            // Returns the first resolver whose foreign initializer matches, or null with false.
            foreign = RelationshipResolvers.FirstOrDefault(fr => fr.RelData.ForeignInitializer == dbSetEntityInitializer);

            return foreign != null;
        }

        public string CreateAlterTableToAddColumnSQL(PropertyInfo propInfo)
        {
            string script = "";
            ColumnAttribute icca;

            // First throws InvalidOperationException when no registered custom type matches the
            // property type. The matching type's DefaultValue becomes the new column's default.
            var customType = CustomType.TypeValues.First(ct => propInfo.PropertyType.IsImplementationOf(ct.ImitationType) || propInfo.PropertyType == ct.ImitationType);

            if (InfoIsOnType(propInfo))
            {
                var col = ColumnAttributes
                    .Where(kvp => kvp.Key.Name == propInfo.Name);
                if (col.Any())
                {
                    icca = col.First().Value;
                    script = LanguageService.CreateAlterTableAddColumn(Table, icca, customType.DefaultValue);
                }
                else
                {
                    // For a property that is not a direct column, script is overwritten by each
                    // matching resolver. The result is the newline-prefixed CreateRelationship
                    // query of the last resolver matched across both loops, or empty when none
                    // match.
                    foreach (IRelationshipResolver res in RelationshipResolvers.Where(rr => rr.RelData.HasForeignColumnsInHostTable))
                    {
                        if (res.RelData.ForeignInitializer.IsCompositeKey)
                        {
                            throw new NotImplementedException();
                        }

                        icca = res.RelData.RelationshipColumns.First();
                        script = Environment.NewLine + res.RelData.Queries.CreateRelationship;
                    }

                    foreach (IRelationshipResolver res in RelationshipResolvers.Where(rr => rr.RelData.HasHostColumnsInForeignTable))
                    {
                        if (res.RelData.ForeignInitializer.IsCompositeKey)
                        {
                            throw new NotImplementedException();
                        }

                        icca = res.RelData.RelationshipColumns.First();
                        script = Environment.NewLine + res.RelData.Queries.CreateRelationship;
                    }
                }
            }
            else
            {
                throw new NotImplementedException("Cannot create script if property info is not on type.");
            }

            return script;
        }

        /// <summary>
        /// Gets the relationships created for this entity via LookupValue, CustomType and others...
        /// </summary>
        public IReadOnlyDictionary<CustomEntityRelationship, IRelationshipResolver> CustomRelationships => _CustomRelationships;

        internal void LoadCustomRelationship(CustomEntityRelationship rel, RelationshipResolverAll relResolver)
        {
            // A name already registered is left as it is. Clearing the flags below makes the next
            // EnsureInitialized rerun Initialize, which rebuilds the dependencies and foreign keys
            // and checks the new resolver against a fresh sample instance.
            if (!_RelationshipResolvers.ContainsKey(rel.RelationshipName))
            {
                _RelationshipResolvers.Add(rel.RelationshipName, relResolver);
                _CustomRelationships.Add(rel, relResolver);
            }

            IsInitialized = false;
            IsInitializing = false;
        }

        public static void ClearCache()
        {
            // Empties the static cache for every language service. Instances already handed out
            // keep working, but GetOrCreate will build fresh ones.
            _DBInitializers.Clear();
        }

        /// <summary>
        /// Example: schema dbo and table Order give "dbo.Order".
        /// </summary>
        public string DataSetTableName => Table.Schema + "." + Table.Name;
    }
}
