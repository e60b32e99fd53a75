using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.DB.PCL.DAL;
using static DALRINOR.Common.DB.PCL.DALUtils;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// The set of one entity type in one table: builds its queries from the language service once,
    /// and hands each create, retrieve, update and delete to a conductor (DBSetCreate,
    /// DBSetRetrieve, DBSetUpdate, DBSetDelete) built on the current queries.
    /// </summary>
    public class DBSetInternal<TEntity> : GenericDAL<TEntity>, IDBSetInternal where TEntity : IEntityModel, new()
    {
        /// <summary>
        /// Built by Initialize on first use; null until then.
        /// </summary>
        protected QueryBag _Queries;

        /// <summary>
        /// Set only after Initialize returns. If Initialize throws, the next call tries again. It
        /// is never cleared, so the queries are built once per set.
        /// </summary>
        private bool _IsInitialized;
        /// <summary>
        /// Newest first: AddBuilder inserts at index 0. Conductors rewrite queries in list order,
        /// so a customizer added later runs earlier.
        /// </summary>
        private readonly List<CrudMechanic> _CrudBuilders = new List<CrudMechanic>();
        /// <summary>
        /// Reset after every create, update and delete made through this set, and filled only while
        /// UseCachedValues is set.
        /// </summary>
        private readonly DBSetCache<TEntity> _Cache = new DBSetCache<TEntity>();
        private CustomFieldHelper<TEntity> _CustomFields;

        public DBSetInternal(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService, IEntityDBInitializer entityInitializer)
            : base(connectionProvider)
        {
            LanguageService = languageService;
            // A null initializer falls back to the one EntityDBInitializer.GetOrCreate returns for
            // TEntity.
            EntityInitializer = entityInitializer ?? EntityDBInitializer.GetOrCreate(typeof(TEntity), languageService);
        }

        public DBSetInternal(IDBConnectionProvider connectionProvider, ISQLLanguageService languageService)
            : this(connectionProvider, languageService, null)
        {
        }

        /// <summary>
        /// The provider's LanguageService must implement ISQLLanguageService, or the cast throws.
        /// </summary>
        [Obsolete("Use LanguageService implementation")]
        public DBSetInternal(IDBConnectionProvider connectionProvider)
            : this(connectionProvider, (ISQLLanguageService)connectionProvider.LanguageService, null)
        {
        }

        [Obsolete("Use LanguageService implementation")]
        public DBSetInternal(IDBConnectionProvider connectionProvider, IEntityDBInitializer entityInitializer)
            : this(connectionProvider, (ISQLLanguageService)connectionProvider.LanguageService, entityInitializer)
        {
        }

        #region Properties

        public IEntityDBInitializer EntityInitializer { get; }

        public ISQLLanguageService LanguageService { get; }

        public IStorageContext DBContext { get; set; }

        public IEnumerable<CrudMechanic> CrudBuilders => _CrudBuilders;

        /// <summary>
        /// Made on first use, once the custom field storage is set up; the custom fields table's
        /// set is attached only when the entity's table includes one.
        /// </summary>
        public CustomFieldHelper<TEntity> CustomFields
        {
            get
            {
                if (_CustomFields == null)
                {
                    _CustomFields = CustomFieldHelper<TEntity>.GetCustomFieldHelper(this, LanguageService);
                }

                // The helper is shared by every set of the type and table; it is pointed at the
                // custom fields set of this set's connection.
                if (EntityInitializer.CustomFieldsInitializer != null)
                {
                    var customFieldsDBSet = CustomFieldsDBSet.GetCustomFieldsDBSet(ConnectionProvider, LanguageService, EntityInitializer.CustomFieldsInitializer);
                    // The helper is repointed only when it holds a different set. Whichever set
                    // reads this property last leaves the helper on its own custom fields set.
                    if (!ReferenceEquals(_CustomFields.CustomFieldsDBSet, customFieldsDBSet))
                    {
                        customFieldsDBSet.HostDBSet = this;
                        // Copied only when the set is attached. If this set's DBContext changes
                        // afterwards, an already attached custom fields set keeps the earlier
                        // value.
                        customFieldsDBSet.DBContext = DBContext;
                        _CustomFields.CustomFieldsDBSet = customFieldsDBSet;
                    }
                }

                return _CustomFields;
            }
        }

        public ICustomFieldHelper CustomFieldHelper => CustomFields;

        public string SelectString
        {
            get
            {
                EnsureInitialized();
                return _Queries.Retrieve;
            }
        }

        public bool UseCachedValues { get; set; }

        public IDBSetCache Cache => _Cache;

        /// <summary>
        /// Each read builds a new conductor from the current _Queries and runs the CustomFields
        /// getter. Callers must call EnsureInitialized first, or the conductor gets a null
        /// QueryBag.
        /// </summary>
        protected virtual DBSetCreate<TEntity> CreateConductor => new DBSetCreate<TEntity>(_Queries, this, ConnectionProvider, LanguageService, CrudBuilders, EntityInitializer, CustomFields, DBContext);

        protected virtual DBSetRetrieve<TEntity> RetrieveConductor => new DBSetRetrieve<TEntity>(_Queries, this, ConnectionProvider, LanguageService, CrudBuilders, EntityInitializer, CustomFields, DBContext);

        protected virtual DBSetUpdate<TEntity> UpdateConductor => new DBSetUpdate<TEntity>(_Queries, this, ConnectionProvider, LanguageService, CrudBuilders, EntityInitializer, CustomFields, DBContext);

        protected virtual DBSetDelete<TEntity> DeleteConductor => new DBSetDelete<TEntity>(_Queries, this, ConnectionProvider, LanguageService, CrudBuilders, EntityInitializer, CustomFields, DBContext);

        #endregion Properties

        #region Initialization

        /// <summary>
        /// Builds the create, retrieve, update and delete queries for the entity from the language
        /// service.
        /// </summary>
        protected virtual QueryBag Initialize()
        {
            var init = EntityInitializer;
            var create = LanguageService.CreateEntity(init, false);
            // No conductor runs a create-or-update query; the slot stays empty, as for the custom
            // fields sets.
            var adhoc = "";
            var retrieve = LanguageService.RetrieveEntities(init, false);
            var update = LanguageService.UpdateEntity(init);
            var delete = LanguageService.DeleteEntity(init);
            var retrieveByID = LanguageService.RetrieveByID(init);
            var createIdentityInsert = LanguageService.CreateEntity(init, true);

            return new QueryBag(create, adhoc, retrieve, update, delete, retrieveByID, createIdentityInsert, createIdentityInsert);
        }

        protected void EnsureInitialized()
        {
            if (!_IsInitialized)
            {
                // The entity initializer is readied before the language service builds queries
                // from it.
                EntityInitializer.EnsureInitialized();
                _Queries = Initialize();
                _IsInitialized = true;
            }
        }

        #endregion Initialization

        #region Create

        public override int Create(TEntity item, DbTransaction transaction = null)
        {
            EnsureInitialized();
            var id = CreateConductor.Create(item, transaction);
            // Reached only if the create succeeds; when it throws, the cache keeps its old values.
            _Cache.Reset();
            return id;
        }

        public int Create(TEntity item, bool identityInsert, DbTransaction transaction = null)
        {
            EnsureInitialized();
            var id = CreateConductor.Create(transaction, item, identityInsert);
            _Cache.Reset();
            return id;
        }

        /// <summary>
        /// A negative ID marks an item without a row yet, which is created; any other is updated.
        /// </summary>
        public override int CreateOrUpdate(TEntity item, out bool wasCreated, DbTransaction transaction = null)
        {
            // Only negative IDs count as new: an item with ID -1 is created, while one with ID 0
            // is updated.
            wasCreated = item.ID < 0;
            if (wasCreated)
            {
                return Create(item, transaction);
            }

            Update(item, transaction);
            return item.ID;
        }

        #endregion Create

        #region Retrieve

        /// <summary>
        /// With UseCachedValues set, a populated cache answers instead of the database.
        /// </summary>
        public override List<TEntity> Retrieve()
        {
            return Retrieve(null);
        }

        public override List<TEntity> Retrieve(DbTransaction transaction = null)
        {
            // The cache answers whatever transaction is passed, so rows written inside an open
            // transaction only show once the cache is reset.
            if (UseCachedValues && _Cache.IsPopulated)
            {
                return _Cache.Values.ToList();
            }

            EnsureInitialized();
            var items = transaction == null ? RetrieveConductor.Retrieve() : RetrieveConductor.Retrieve(transaction);
            if (UseCachedValues)
            {
                // Filled with whatever was read, including rows read inside a transaction.
                _Cache.SetValues(items);
            }

            return items;
        }

        public virtual TEntity Retrieve(int id, bool populateCollections = true, DbTransaction transaction = null, IRelationshipRecursionShield recursionShield = null)
        {
            EnsureInitialized();
            // A top-level call without a shield gets a new one, so recursion tracking never
            // carries over between calls.
            return RetrieveConductor.Retrieve(id, recursionShield ?? new RelationshipRecursionShield(), populateCollections, transaction);
        }

        public List<object> Retrieve(string whereExpression, List<object> whereArgs, DbTransaction transaction = null)
        {
            EnsureInitialized();
            return RetrieveConductor.Retrieve(whereExpression, whereArgs, transaction).Cast<object>().ToList();
        }

        public virtual TEntity ToEntity(DataRow dr, bool enforceColumnPropertyPresence = true)
        {
            EnsureInitialized();
            return RetrieveConductor.ToEntity(dr, enforceColumnPropertyPresence);
        }

        /// <summary>
        /// The selector is applied to the retrieved entities.
        /// </summary>
        public IEnumerable<TEntity> Where(Expression<Func<TEntity, bool>> selector, DbTransaction transaction = null)
        {
            // Every row is loaded, or the cache is used, and the filter runs in memory.
            // Count(selector) inherits this.
            var predicate = selector.Compile();
            return Retrieve(transaction).Where(predicate).ToList();
        }

        public int Count(Expression<Func<TEntity, bool>> selector, DbTransaction transaction = null)
        {
            return Where(selector, transaction).Count();
        }

        public int Count()
        {
            // Goes straight to the database through the connection provider, ignoring the cache
            // and any transaction.
            var scalar = Inline.GetScalar(ConnectionProvider, LanguageService.Count(EntityInitializer.Table));
            return Convert.ToInt32(scalar);
        }

        public int CountWhere(string where)
        {
            // The filter is appended to the count query as given, with no parameters.
            var scalar = Inline.GetScalar(ConnectionProvider, LanguageService.Count(EntityInitializer.Table) + " WHERE " + where);
            return Convert.ToInt32(scalar);
        }

        public Dictionary<int, List<object>> InstantiateForeignCollectionEntities(JunctionTableDefinition junction, bool digDeeper = true, DbTransaction transaction = null, int id = -1)
        {
            return InstantiateForeignCollectionEntities(junction, new RelationshipRecursionShield(), digDeeper, transaction, id);
        }

        public Dictionary<int, List<object>> InstantiateForeignCollectionEntities(JunctionTableDefinition junction, IRelationshipRecursionShield recursionShield, bool digDeeper = true, DbTransaction transaction = null, int id = -1)
        {
            EnsureInitialized();
            return RetrieveConductor.InstantiateForeignCollectionEntities(junction, recursionShield, digDeeper, transaction, id);
        }

        /// <summary>
        /// A new entity of the set's type with a Guid of its own, tied to this set when it can
        /// store itself.
        /// </summary>
        public virtual object Default()
        {
            var item = new TEntity();
            item.Guid = System.Guid.NewGuid().ToString();
            if (item is IDatabaseEntity dbEntity)
            {
                dbEntity.InitializeStorageContext(DBContext, this);
            }

            return item;
        }

        /// <summary>
        /// Copies the stored column values back over the item's unsaved changes.
        /// </summary>
        public void Revert(object item)
        {
            var entity = (TEntity)item;
            // Collections are not loaded; only column properties are copied. If no stored row
            // exists, for example an unsaved item, the item is left unchanged.
            var stored = Retrieve(entity.ID, false);
            if (stored == null)
            {
                return;
            }

            // Walks the inheritance chain so columns declared on base types are restored too. Guid
            // and read-only properties keep their current values.
            EntityInitializer.ForInheritanceChain(init =>
            {
                foreach (var pi in init.ColumnAttributes.Keys)
                {
                    if (pi.CanWrite && pi.Name != nameof(IEntityModel.Guid))
                    {
                        pi.SetValue(entity, pi.GetValue(stored));
                    }
                }
            });
        }

        #endregion Retrieve

        #region Update and Delete

        public override void Update(TEntity item, DbTransaction transaction = null)
        {
            EnsureInitialized();
            UpdateConductor.Update(item, transaction);
            _Cache.Reset();
        }

        public override void Delete(TEntity item, DbTransaction transaction = null)
        {
            EnsureInitialized();
            DeleteConductor.Delete(item, transaction);
            _Cache.Reset();
        }

        #endregion Update and Delete

        #region Builders, relationships and data sets

        public void AddBuilder(CrudMechanic crudMechanic)
        {
            _CrudBuilders.Insert(0, crudMechanic);
        }

        public IDBSet GetAssociatedDBSet(PropertyInfo associationProperty)
        {
            if (!EntityInitializer.TryGetRelationship(associationProperty, out var resolver))
            {
                return null;
            }

            // With no DBContext, or no set registered there, a new set is built from the foreign
            // initializer. Relationships are never skipped here.
            return (IDBSet)DBContext?.GetDBSetInternal(resolver.InputData.ForeignRelationshipPropertyType, resolver.ForeignInitializer)
                   ?? EntityDBInitializer.CreateDBSet(ConnectionProvider, LanguageService, resolver.ForeignInitializer);
        }

        public string SelectStringMinusExcludes(IEnumerable<Type> attributeTypeExclusions)
        {
            return LanguageService.RetrieveEntities(EntityInitializer, false, null, attributeTypeExclusions);
        }

        public Dictionary<IEntityDBInitializer, IDBSet> BuildDependentEntityInitializerList(out List<IRelationshipResolver> relationships)
        {
            relationships = new List<IRelationshipResolver>();
            var dependents = new Dictionary<IEntityDBInitializer, IDBSet>();
            foreach (var resolver in EntityInitializer.RelationshipResolvers)
            {
                relationships.Add(resolver);
                // Keeps one entry per foreign initializer, while relationships lists every
                // resolver. AsDataSet then joins through the first resolver for each initializer
                // only.
                if (!dependents.ContainsKey(resolver.ForeignInitializer))
                {
                    IDBSet dbSet = DBContext?.GetDBSetInternal(resolver.InputData.ForeignRelationshipPropertyType, resolver.ForeignInitializer);
                    dependents.Add(resolver.ForeignInitializer, dbSet ?? EntityDBInitializer.CreateDBSet(ConnectionProvider, LanguageService, resolver.ForeignInitializer));
                }
            }

            return dependents;
        }

        /// <summary>
        /// Adds this entity's select to the data set query, joined to its parent through the
        /// relationship when there is one.
        /// </summary>
        public void BuildDataSetQuery(DataSetQueryBuilder dsqb, QueryBuilder parentBuilder, IRelationshipResolver foreign)
        {
            // Reuses the parent's filter and joins, so the related rows are limited to those
            // reachable from the parent's key.
            var qb = new QueryBuilder { Where = parentBuilder.Where };
            qb.Joins.AddRange(parentBuilder.Joins);
            if (foreign != null)
            {
                qb.Joins.Add(foreign);
            }

            dsqb.Add(EntityInitializer, qb);
        }

        /// <summary>
        /// One table for the entity with the given ID, then one for each related entity.
        /// </summary>
        public DataSet AsDataSet(int id)
        {
            var dsqb = new DataSetQueryBuilder();
            var keyWhere = new WhereExpression(new WhereExpression(EntityInitializer, EntityInitializer.KeyPair.Value), new WhereExpression(id), ComparisonOperator.EqualTo);
            var qb = new QueryBuilder { Where = keyWhere };
            dsqb.Add(EntityInitializer, qb);

            foreach (var kvp in BuildDependentEntityInitializerList(out var relationships))
            {
                var resolver = relationships.First(rr => rr.ForeignInitializer == kvp.Key);
                kvp.Value.BuildDataSetQuery(dsqb, qb, resolver);
            }

            var dataSet = Inline.GetDataSet(ConnectionProvider, dsqb.BuildDataSetQuery(), (byte)dsqb.TableCount, keyWhere.Arguments);
            // Bounded by both counts, so when fewer tables come back than were queried, the extra
            // names are not assigned.
            for (var i = 0; i < dsqb.TableCount && i < dataSet.Tables.Count; i++)
            {
                dataSet.Tables[i].TableName = dsqb[i].Key.DataSetTableName;
            }

            return dataSet;
        }

        public IEnumerable<object> FromDataSet(DataSet dataSet)
        {
            // When no table carries this entity's name, the first table is read instead.
            var table = dataSet.Tables.Contains(EntityInitializer.DataSetTableName)
                ? dataSet.Tables[EntityInitializer.DataSetTableName]
                : dataSet.Tables[0];
            // Column presence is not enforced, so a data set table missing some columns still
            // maps.
            return table.Rows.Cast<DataRow>().Select(row => (object)ToEntity(row, false)).ToList();
        }

        #endregion Builders, relationships and data sets

        #region IDBSet / IDBSetInternal (untyped)

        /// <summary>
        /// The untyped members cast to TEntity and throw InvalidCastException for any other type.
        /// </summary>
        int IDBSet.Create(object item) => Create((TEntity)item);

        int IDBSet.Create(object item, bool useIdentityInsert, DbTransaction transaction) => Create((TEntity)item, useIdentityInsert, transaction);

        int IDBSet.Create(object item, DbTransaction transaction) => Create((TEntity)item, transaction);

        int IDBSet.CreateOrUpdate(object item, out bool wasCreated) => CreateOrUpdate((TEntity)item, out wasCreated);

        void IDBSet.Delete(object item) => Delete((TEntity)item);

        IEnumerable<object> IDBSet.Retrieve() => Retrieve().Cast<object>();

        object IDBSet.Retrieve(int id) => Retrieve(id);

        void IDBSet.Update(object item) => Update((TEntity)item);

        void IDBSet.Update(object item, DbTransaction transaction) => Update((TEntity)item, transaction);

        int IDBSet.Count<T>(Expression<Func<T, bool>> selector, DbTransaction transaction) => ((IDBSet)this).Where(selector, transaction).Count();

        IEnumerable<T> IDBSet.Where<T>(Expression<Func<T, bool>> selector, DbTransaction transaction)
        {
            var predicate = selector.Compile();
            // Cast<T> throws on enumeration if the entities are not of type T.
            return Retrieve(transaction).Cast<T>().Where(predicate).ToList();
        }

        object IDBSetInternal.Retrieve(int id, bool populateCollections, DbTransaction transaction) => Retrieve(id, populateCollections, transaction);

        int IDBSetInternal.Create(object item, bool identityInsert) => Create((TEntity)item, identityInsert);

        int IDBSetInternal.Create(DbTransaction transaction, object item) => Create((TEntity)item, transaction);

        int IDBSetInternal.Create(DbTransaction transaction, object item, bool useIdentityInsert) => Create((TEntity)item, useIdentityInsert, transaction);

        int IDBSetInternal.CreateOrUpdate(DbTransaction transaction, object item, out bool wasCreated) => CreateOrUpdate((TEntity)item, out wasCreated, transaction);

        void IDBSetInternal.Delete(DbTransaction transaction, object item) => Delete((TEntity)item, transaction);

        IEnumerable<object> IDBSetInternal.Retrieve(DbTransaction transaction) => Retrieve(transaction).Cast<object>();

        object IDBSetInternal.Retrieve(DbTransaction transaction, int id) => Retrieve(id, true, transaction);

        void IDBSetInternal.Update(DbTransaction transaction, object item) => Update((TEntity)item, transaction);

        IEnumerable IDBSetInternal.Where(Expression<Predicate<object>> selector, DbTransaction transaction)
        {
            var predicate = selector.Compile();
            return Retrieve(transaction).Cast<object>().Where(ob => predicate(ob)).ToList();
        }

        #endregion IDBSet / IDBSetInternal (untyped)
    }
}
