/*
 * Inserts an entity together with its related data. Referenced parent entities are saved first so
 * their keys are known. The row is inserted with alternating parameter name and value entries, and
 * the new key is read back as a scalar. Child collections, custom field rows and junction table
 * rows that need that key are written after it. Every step runs on the given transaction when one
 * is passed and on the connection provider otherwise. CrudHelper supplies extension methods that
 * flatten an entity's columns across its base-type chain into those name/value entries, plus a
 * SQLite column check and a lookup-type test.
 */
namespace DALRINOR.Entity.Storage
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;
    using DALRINOR.Common.DB.PCL;
    using DALRINOR.Common.Extensions.PCL;
    using DALRINOR.Common.DB.PCL.CustomFields;
    using static CrudHelper;
    using static DALRINOR.Common.DB.PCL.DALUtils;

    /// <summary>
    /// The db set create class.
    /// </summary>
    /// <typeparam name="TEntity">
    /// instance of TEntity where TEntity is a dalc object implementing the dalc interface.
    /// </typeparam>
    public class DBSetCreate<TEntity> where TEntity: IEntityModel, new()
    {
        #region Fields

        /// <summary>
        /// The queries.
        /// </summary>
        private readonly QueryBag _Queries;

        /// <summary>
        /// The _ d b set.
        /// </summary>
        private readonly IDBSet _DBSet;

        /// <summary>
        /// The __ lang service.
        /// </summary>
        private readonly ISQLLanguageService _LanguageService;

        /// <summary>
        /// Gets or sets the create with identity insert.
        /// </summary>
        protected string CreateWithIdentityInsert { get; set; }

        /// <summary>
        /// Gets or sets the create with auto identity.
        /// </summary>
        protected string CreateWithAutoIdentity { get; set; }

        /// <summary>
        /// _Builders.
        /// </summary>
        private readonly IEnumerable<CrudMechanic> _CrudBuilders;
        
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DBSetCreate{TEntity}"/> class.
        /// </summary>
        /// <param name="queryBag">
        /// The query bag.
        /// </param>
        /// <param name="dbSet">
        /// The db set.
        /// </param>
        /// <param name="connectionProvider">
        /// The connection provider.
        /// </param>
        /// <param name="languageProvider">
        /// The language provider.
        /// </param>
        /// <param name="crudBuilders">
        /// The crud builders.
        /// </param>
        /// <param name="entityInitializer">
        /// The entity Initializer.
        /// </param>
        /// <param name="customFields">
        /// The custom fields.
        /// </param>
        public DBSetCreate(QueryBag queryBag, IDBSet dbSet, IDBConnectionProvider connectionProvider, ISQLLanguageService languageProvider, IEnumerable<CrudMechanic> crudBuilders, IEntityDBInitializer entityInitializer, CustomFieldHelper<TEntity> customFields, IStorageContext dbContext)
        {
            // The initializer describes the table, its columns, its key and its chain of base-type
            // tables; every step of CreateInternal walks it.
            this.EntityInitializer = entityInitializer;
            this.CustomFields = customFields;
            this._Queries = queryBag;
            this._DBSet = dbSet;
            this._LanguageService = languageProvider;
            // Both create statements are built once here from the same initializer; the flag
            // passed to CreateEntity is the only difference between them.
            this.CreateWithIdentityInsert = this._LanguageService.CreateEntity(entityInitializer, true);
            this.CreateWithAutoIdentity = this._LanguageService.CreateEntity(entityInitializer, false);
            this._CrudBuilders = crudBuilders;
            this.DBContext = dbContext;
            this.ConnectionProvider = connectionProvider;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Runs every statement issued without a transaction, and its Implementation value switches
        /// CreateInternal to the SQLite key computation.
        /// </summary>
        public IDBConnectionProvider ConnectionProvider { get; }

        /// <summary>
        /// Resolves the DBSets of related entity types, and is handed to the DBSets created for
        /// defined junction tables.
        /// </summary>
        public IStorageContext DBContext { get; }
        
        /// <summary>
        /// May be null; then CreateInternal skips all custom field handling.
        /// </summary>
        private CustomFieldHelper<TEntity> CustomFields { get; }

        /// <summary>
        /// Drives parameter building, the foreign-column walk and the key-type check on the
        /// returned ID.
        /// </summary>
        private IEntityDBInitializer EntityInitializer { get; }

      
        #endregion Properties

        #region methods

        /// <summary>
        /// Adds the relationships entries to junction table.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <param name="junction">
        /// The junction.
        /// </param>
        /// <param name="transaction">
        /// The transaction.
        /// </param>
        protected void AddRelationshipsEntriesToJunctionTable(TEntity item, IRelationshipResolver junction, DbTransaction transaction = null)
        {
            // Here we are creating the records in the junction table on the db.
            // First the lets see if its an existing record -- we don't want to insert it again.
            // so lets check all the Ids on the database to see if they exist already.  If they don't exist.
            // insert the relationship, otherwise do nothing

            string query;
            object[] vars;
            // The junction table builds both the SQL text and its parameters from the saved item
            // and the resolver; a null or empty query means there is nothing to write and the
            // method returns.
            junction.RelData.JunctionTable.BuildClearAndInsertForOneToMany(item, this.EntityInitializer, junction, out query, out vars);
            if (!query.IsNullOrEmpty())
            {
                try
                {
                    // Uses the caller's transaction when given, so the junction rows commit or
                    // roll back with the entity insert; otherwise the connection provider runs the
                    // statement on its own.
                    if (transaction != null)
                        Inline.ExecuteNonQuery(transaction, query, vars);
                    else
                        Inline.ExecuteNonQuery(this.ConnectionProvider, query, vars);
                }
                catch (Exception e)
                {
                    // Any failure is wrapped, keeping the original exception as the inner
                    // exception.
                    throw new Exception("Failed to add relationships to junction table.", e);
                }

            }
        }
       


      
        #region CREATING

        /// <summary>
        /// Creates an items.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <param name="transaction"></param>
        /// <returns>
        /// The created record id.
        /// </returns>
        public int Create(TEntity item, DbTransaction transaction = null)
        {
            // Lets the database generate the key unless the entity's key is not an identity
            // column.
            return this.CreateInternal(item, false, transaction);
        }

        /// <summary>
        /// Items are inserted one by one in enumeration order on the same transaction; the returned
        /// IDs are discarded, but CreateInternal writes each new key back onto its entity.
        /// </summary>
        public void Create(IEnumerable<TEntity> items, DbTransaction transaction)
        {
            foreach (TEntity item in items)
            {
                this.CreateInternal(item, false, transaction);
            }
        }

        /// <summary>
        /// Create item.
        /// </summary>
        /// <param name="transaction">
        /// The transaction.
        /// </param>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <param name="useIdentityInsert">
        /// The identity insert.
        /// </param>
        public int Create(DbTransaction transaction, TEntity item, bool useIdentityInsert)
        {
            // Same as the two-argument form but lets the caller insert an explicit key value.
            return this.CreateInternal(item, useIdentityInsert, transaction);
        }

        /// <summary>
        /// Create item.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <param name="identityInsert">
        /// The identity insert.
        /// </param>
        public int Create(TEntity item, bool identityInsert)
        {
            // Runs without a transaction, so each statement uses the connection provider directly.
            return this.CreateInternal(item, identityInsert);
        }

        /// <summary>
        /// Create internal.
        /// </summary>
        /// <param name="entity">
        /// The entity.
        /// </param>
        /// <param name="identityInsert">
        /// The identity insert.
        /// </param>
        /// <param name="transaction"></param>
        /// <returns>
        /// The created record id.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// throws argument exception
        /// </exception>
        protected virtual int CreateInternal(TEntity entity, bool identityInsert, DbTransaction transaction = null)
        {
            // Referenced entities are saved before the row itself, so their keys can go into the
            // row's foreign key columns; the list holds flat name, value pairs such as
            // "@ParentID", 4.
            List<object> vars = this.ResolveForeignColumns(entity, CreateOrUpdate, transaction);
            // The key parameter is left out only for a database-generated key: identityInsert
            // false with an identity key gives skipKey true; identityInsert true, or a
            // non-identity key, keeps the key in the parameters.
            bool hasIdentity = !identityInsert;
            if (!this.EntityInitializer.KeyIsIdentity)
                hasIdentity = false;
            object[] pParams = this.EntityInitializer.ToParams(entity, hasIdentity);
            vars.AddRange(pParams);
            // The list alternates names and values, so the Any check matches a name string already
            // supplied by either earlier step; each foreign column still missing is bound to
            // DBNull so the insert text always finds its parameter.
            foreach (ColumnAttribute fcol in this.EntityInitializer.ForeignColumns.Values)
            {
                string paramName = "@" + fcol.Name;
                if (vars.Any(parm => paramName.Equals(parm)))
                    continue;
                vars.Add(paramName);
                vars.Add(DBNull.Value);
            }
            int id;
            string q;
            // SQLite always takes the identity-insert text, whose @ID placeholders the block below
            // rewrites into a computed key.
            if (identityInsert || this.ConnectionProvider.Implementation == SqlImplementation.SQLite)
                q = this._Queries.CreateIdentityInsert;
            else
                q = this._Queries.Create;
            if (this.ConnectionProvider.Implementation == SqlImplementation.SQLite)
            {
                // On SQLite the key is computed in the insert itself from the root base table, which
                // holds every row of the chain: an empty table gets 1, otherwise MAX(ID)+1, so a
                // table holding IDs 3 and 7 gives the new row 8.
                var root = this.EntityInitializer;
                // Walks up to the topmost base initializer, the table whose key the derived tables
                // share.
                while (root.HasBaseTypeTables)
                    root = root.BaseInitializer;
                var s = "CASE WHEN (SELECT COUNT(*) FROM " + this._LanguageService.TableKey(root.Table) + ") = 0 THEN 1 ELSE (SELECT MAX(ID)+1 FROM "
                        + this._LanguageService.TableKey(root.Table) + ") END";
                // Every whole @ID parameter in the text is replaced, so the ID parameter from
                // ToParams is passed but not read by the SQL. The first, the root row's, gets the
                // new key; each derived row's after it takes that row's key, the root's MAX(ID).
                q = new System.Text.RegularExpressions.Regex(@"@ID\b").Replace(q, "(" + s + ")", 1);
                q = System.Text.RegularExpressions.Regex.Replace(q, @"@ID\b", "(SELECT MAX(ID) FROM " + this._LanguageService.TableKey(root.Table) + ")");
            }

            List<IRelationshipResolver> junctions = null;
            // Any failure inside this block is rethrown wrapped with the query text, so the
            // junction steps after it only run after a successful insert.
            try
            {
                object scalar;
                if (transaction != null)
                    scalar = Inline.GetScalar(transaction, q, vars.ToArray());
                else
                    scalar = Inline.GetScalar(this.ConnectionProvider, q, vars.ToArray());

                // The scalar is parsed through its text form; a null scalar or non-numeric text
                // throws here and is reported by the catch below.
                id = int.Parse(scalar.ToString());
                if (id == -1) // this is done to indicate some sort of lookup table data.
                    id = entity.ID;
                else
                    entity.ID = id;

                // Child collections are saved only now, because children receive this entity's new
                // ID as their leaf key.
                junctions = this.CreateForeignCollections(entity, CreateOrUpdate, transaction);

                if (!entity.IsDatabaseStateInitialized)
                    entity.DatabaseStateInitialized();
                // Custom field data is stored in a separate table keyed by the same ID as the
                // entity row.
                if(this.CustomFields!=null && this.CustomFields.HasCustomFields)
                {
                    // An entity whose helper reports custom fields must implement
                    // IInstanceDataEntity, or this cast throws.
                    var icie = ((IInstanceDataEntity)entity);
                    CustomFieldTableInstance tableInstance;
                    if(icie.CustomData == null)
                    {
                        tableInstance = new CustomFieldTableInstance()
                        {
                            ID = id,
                            CustomDBSet = (CustomFieldsDBSet)(object)this.CustomFields.CustomFieldsDBSet,
                            SourceTable = this.CustomFields.CustomFieldsDBSet.EntityInitializer.Table
                        };
                    }else
                    {
                        tableInstance = (CustomFieldTableInstance)icie.CustomData;
                    }
                    icie.CustomData = tableInstance;

                    // Set even on a reused instance so the custom row follows the key just
                    // assigned.
                    tableInstance.ID = id;

                    // An instance without a Guid stops the create before any custom field row is
                    // written.
                    if (tableInstance.Guid.IsNullOrEmpty())
                    {
                        throw new Exception();
                    }

                    ((CustomFieldsDBSet)(object)this.CustomFields.CustomFieldsDBSet).Create(tableInstance, transaction);
                    // Reloads the instance through Retrieve so CustomData matches what the
                    // database holds after the insert.
                    icie.CustomData = ((CustomFieldsDBSet)(object)this.CustomFields.CustomFieldsDBSet).Retrieve(
                        id, 
                        true, 
                        transaction,
                        null
                        );
                }
            }
            catch (Exception e)
            {
                // The message lists the query and every entry of vars separated by commas, names
                // and values alike, for example "@Name, Bob, @ParentID, 4, ".
                var rethrow = true;
                var extras = "";
                foreach (var var in vars)
                {
                    extras += (var + ", ");
                }

                var info = "Query: " + q + Environment.NewLine + " Params: " + extras;
                if (rethrow)
                    throw new DALInitializationException(info, typeof(TEntity), e);
                else
                    id = 0;
                System.Diagnostics.Trace.WriteLine(info);
            }

            foreach (IRelationshipResolver junction in junctions)
            {
                // Only default junction tables are written here; tables declared as defined
                // junction tables are saved by ResolveDefinedJunctionTables next.
                if (junction.RelData.JunctionTable.IsDefaultJunctionTable)
                {
                    this.AddRelationshipsEntriesToJunctionTable(entity, junction, transaction);
                }
            }
            this.ResolveDefinedJunctionTables(entity, transaction);

            // The ID is returned only when the key property's type can hold an int value.
            return this.EntityInitializer.KeyPair.Key.PropertyType.GetTypeInfo().IsAssignableFrom(typeof(int).GetTypeInfo()) ? id : -1; //-1 means its a guid type id which is not gotten/set after save.
        }

        /// <summary>
        /// Passed as the action to ResolveForeignColumns and CreateForeignCollections. An
        /// IDatabaseEntity saves itself; otherwise a negative ID means not yet stored, so ID -1 is
        /// created and the new key returned, while ID 12 is updated and 12 returned.
        /// </summary>
        private int CreateOrUpdate(IEntityModel iem, IDBSetInternal dbSet, DbTransaction transaction = null)
        {
            if (iem is IDatabaseEntity)
            {
                ((IDatabaseEntity)iem).Save(transaction);
                return iem.ID;
            }
            else
            {
                if (iem.ID < 0)
                    return dbSet.Create(transaction, iem);
                dbSet.Update(transaction, iem);
                return iem.ID;
            }
        }

        /// <summary>
        /// Uses this set's own initializer as the starting point.
        /// </summary>
        private void ResolveDefinedJunctionTables(TEntity entity, DbTransaction transaction = null)
        {
            this.ResolveDefinedJunctionTables(entity, this.EntityInitializer, transaction);
        }

        /// <summary>
        /// For each junction table defined on the initializer, finds the matching collection
        /// property on the entity and saves each item in it through a DBSet built for that table's
        /// type.
        /// </summary>
        private void ResolveDefinedJunctionTables(TEntity entity, IEntityDBInitializer initializer, DbTransaction transaction = null)
        {
            foreach (JunctionTableDefinition def in initializer.DefinedJunctionTables)
            {
                // Each defined junction table uses the property carrying JunctionTableAttribute
                // whose items are of that table's type.
                PropertyInfo collectionProperty = initializer.Type.GetRuntimeProperties().FirstOrDefault(rp => rp.GetCustomAttribute<JunctionTableAttribute>() != null && RelationshipResolver.GetForeignType(initializer.Type, rp) == def.EntityDescriptor.Type);
                Type jtaType = null;
                IEntityDBInitializer jtaInitializer = null;
                jtaType = RelationshipResolver.GetForeignType(initializer.Type, collectionProperty);
                // First throws if no many-to-many initializer has the collection's item type.
                jtaInitializer = initializer.ManyToManyPropertyInitializers.First(init => init.Type == jtaType);
                // A new DBSet is built for every definition and joined to the same storage context
                // as this set.
                IDBSet dbset = EntityDBInitializer.CreateDBSet(this.ConnectionProvider, this._LanguageService, jtaInitializer);
                dbset.DBContext = this.DBContext;
                var items = (System.Collections.IEnumerable)collectionProperty.GetValue(entity);
                foreach (IEntityModel item in items)
                {
                    // Items that save themselves do so; otherwise an ID of exactly -1 is created
                    // and any other ID is updated.
                    if (item is IDatabaseEntity)
                    {
                        ((IDatabaseEntity)item).Save(transaction);
                    }else if (item.ID == -1)
                    {
                        ((IDBSetInternal)dbset).Create(transaction, item);
                    }else
                    {
                        ((IDBSetInternal)dbset).Update(transaction, item);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the foreign columns. results are ordered in the way they are expected in create and update crud operations.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <param name="transaction"></param>
        /// <returns>
        /// List of var name.
        /// </returns>
        protected List<object> ResolveForeignColumns(TEntity item, Func<IEntityModel, IDBSetInternal, DbTransaction, int> action, DbTransaction transaction = null)
        {
            // Walks from the entity's own initializer down through each base initializer, so
            // derived-level foreign columns come first in the result.
            List<object> vars = new List<object>();
            IEntityDBInitializer init = this.EntityInitializer;
            while (init != null)
            {
                IEnumerable<IRelationshipResolver> foreigns = init.RelationshipResolvers.Where(kvp => kvp.RelData.HasForeignColumnsInHostTable).Select(kv => kv);
                foreach (IRelationshipResolver map in foreigns)
                {
                    if (!map.RelData.HasForeignColumnsInHostTable)
                        continue;
                    // May return null; then the related entity is not saved but its column is
                    // still bound.
                    IDBSetInternal foreignSet = this.DBContext.GetDBSetInternal(map.InputData.ForeignRelationshipPropertyType, map.ForeignInitializer);
                    // Only single-column foreign keys are handled; a composite foreign key throws
                    // NotImplementedException.
                    if (map.RelData.ForeignInitializer.IsCompositeKey)
                        throw new NotImplementedException();
                    // The related entity's ID is bound to the first relationship column only.
                    ColumnAttribute foreignCol = map.RelData.RelationshipColumns.First();

                    var obj = map.GetRelationshipValue(item);
                    IEntityModel subItem;
                    try
                    {
                        // A related value that is not an IEntityModel ends the whole create with a
                        // wrapped exception.
                        subItem = (IEntityModel)obj;
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Failed to cast to IEntityModel.", e);
                    }
                    if (subItem == null)
                    {
                        System.Diagnostics.Trace.WriteLine("Child item was null");
                    }

                    if (subItem != null
                        && foreignSet != null
                        && !foreignSet.EntityInitializer.TableInitAttribute.ReadDataOnly)
                    {
                        // Lookup values are saved only while new (ID below zero); other types are
                        // saved every time, provided the relationship's actions include
                        // SaveNewRecordsOnSave.
                        if (!foreignSet.EntityInitializer.Type.IsLookupValue() || subItem.ID < 0
                            )
                        {
                            if (map.InputData.ForeignAttribute.Actions.HasFlag(ForeignAttribute.RelationalAction.SaveNewRecordsOnSave))
                            {
                                // The action's returned key is written back so the ID bound below
                                // is the stored one.
                                var result = action(subItem, foreignSet, transaction);
                                subItem.ID = result;
                            }
                        }
                    }

                    // A missing related entity binds 0 rather than DBNull, which also keeps
                    // CreateInternal from adding a DBNull entry for that column.
                    if (subItem != null)
                    {
                        vars.Add("@" + foreignCol.Name);
                        vars.Add(subItem.ID);
                    }
                    else
                    {
                        vars.Add("@" + foreignCol.Name);
                        vars.Add(0);
                    }
                }
                init = init.BaseInitializer;
            }
            return vars;
        }

        /// <summary>
        /// Returns the collection relationships without a leaf key property, which CreateInternal
        /// then writes through junction tables.
        /// </summary>
        private List<IRelationshipResolver> CreateForeignCollections(TEntity item, Func<IEntityModel, IDBSetInternal, DbTransaction, int> action, DbTransaction transaction = null)
        {
            List<IRelationshipResolver> junctions = new List<IRelationshipResolver>();

            IEntityDBInitializer init = this.EntityInitializer;
            while (init != null)
            {
                IEnumerable<IRelationshipResolver> collections = init.RelationshipResolvers.Where(kvp => kvp.InputData.IsCollection).Select(kv => kv);
                foreach (IRelationshipResolver map in collections)
                {
                    Type rel = map.InputData.ForeignRelationshipPropertyType;

                    IDBSetInternal foreignSet = this.DBContext.GetDBSetInternal(rel, map.ForeignInitializer);

                    // check if this is a 1 to many
                    if (!map.InputData.IsCollection)
                    {
                        throw new NotImplementedException();
                    }

                    var propValue = map.GetRelationshipValue(item);

                    // Every collection property must hold an object, even an empty one; null stops
                    // the create with a message naming the property.
                    if (propValue == null)
                    {
                        var msg = "All collections should be initialized to an object and not left null. Please initialize ";
                        msg += typeof (TEntity).Name + "." + map.InputData.RelationshipName;
                        throw new Exception(msg);
                    }

                    // Read-only tables, or types with no DBSet in the context, leave their items
                    // unsaved, though the relationship can still be returned for junction
                    // handling.
                    if (foreignSet != null
                        && !foreignSet.EntityInitializer.TableInitAttribute.ReadDataOnly)
                    {
                        foreach (IEntityModel data in (IEnumerable)propValue)
                        {
                            // The DBSet is looked up again per element by its runtime type, so
                            // elements of derived types go to their own set.
                            foreignSet = this.DBContext.GetDBSetInternal(data.GetType(), map.ForeignInitializer);
                            int childId;

                            // With a leaf key name, each child gets the parent's new ID before it
                            // is saved, through its foreign ID bag for custom relationships or
                            // through the named property otherwise.
                            if (!map.InputData.ForeignAttribute.LeafKeyPropertyName.IsNullOrEmpty())
                            {
                                if (map.InputData.IsCustomRelationship)
                                {
                                    ICustomEntityInstance ci = (ICustomEntityInstance)data;
                                    ci.AddForeignIDValue(map.InputData.ForeignAttribute.LeafKeyPropertyName, item.ID);
                                }
                                else
                                {
                                    var childIDProp = data.GetType().GetRuntimeProperty(map.InputData.ForeignAttribute.LeafKeyPropertyName);
                                    childIDProp.SetValue(data, item.ID);
                                }
                            }

                            // The action saves the child, and its returned key is stored on the
                            // child.
                            childId = action(data, foreignSet, transaction);
                            data.ID = childId;

                        }
                    }

                    // Relationships with no leaf key have no child column pointing back, so they
                    // are collected for junction table rows.
                    if (map.InputData.ForeignAttribute.LeafKeyPropertyName.IsNullOrEmpty())
                        junctions.Add(map);
                }
                init = init.BaseInitializer;
            }
            return junctions;
        }

      

        #endregion CREATING
        #endregion methods
    }
    public static class CrudHelper
    {

        /// <summary>
        /// Looks in sqlite_master for the table's CREATE text containing the column name followed
        /// by a space; columnName "Age" gives the pattern "%Age %". A null table key becomes an
        /// empty name, and any matching text returns true.
        /// </summary>
        public static bool ColumnExists(this EntityDBInitializer initializer, IDBConnectionProvider conn, ISQLLanguageService languageService, string columnName)
        {
            string check = languageService.TableKeyMinusBrackets(initializer.Table) ?? "";
            string result =  Inline.GetScalar(conn,
                                    "SELECT sql FROM sqlite_master WHERE [type]='table' and name like @tableName and sql like @columnPattern",
                                    "@tableName", check,
                                    "@columnPattern", "%" + columnName + " %").ToSafeString();
            return !result.IsNullOrEmpty();
        }


        /// <summary>
        /// Yields one pair: the parameter name built from the column name, then the property's
        /// current value on the item.
        /// </summary>
        public static IEnumerable<object> ToParam(PropertyInfo pi, ColumnAttribute ca, object item)
        {
            yield return "@" + ca.Name;
            yield return pi.GetValue(item);
        }

        public static object[] ToParams(this IEntityDBInitializer entityInitializer, object item, bool skipKey = false)
        {
            List<object> list = new List<object>();
            IEntityDBInitializer init = entityInitializer;
            List<ColumnAttribute> paramLog = new List<ColumnAttribute>();
            while (init != null)
            {

                foreach (var col in init.ColumnAttributes)
                {
                    PropertyInfo myProperty = col.Key;
                    ColumnAttribute myAttribute = col.Value;

                    if (paramLog.Any(colAttr => colAttr.Name == myAttribute.Name))
                        continue;
                    // With skipKey, each level's own key property is left out of the parameters.
                    if (skipKey)
                    {
                        if(Equals(col.Key, init.KeyPair.Key))
                        {
                            continue;
                        }
                    }
                    paramLog.Add(myAttribute);
                    list.AddRange(ToParam(myProperty, myAttribute, item).ToList());
                }
                init = init.BaseInitializer;
            }

            // Custom entity instances append each foreign ID from their bag after the column
            // pairs, as "@" plus the key name, then the int value.
            if(item is ICustomEntityInstance)
            {
                ICustomEntityInstance instance = (ICustomEntityInstance)item;
                foreach (KeyValuePair<string, int> kvp in instance.ForeignIDBag)
                {
                    string paramName = kvp.Key;
                    int foreignValue = kvp.Value;
                    list.Add("@" + paramName);
                    list.Add(foreignValue);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// True when the type is LookupValue or derives from it.
        /// </summary>
        public static bool IsLookupValue(this Type type)
        {
            return typeof(LookupValue).GetTypeInfo().IsAssignableFrom(type.GetTypeInfo());
        }
    }



}
