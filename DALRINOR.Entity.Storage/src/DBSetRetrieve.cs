using DALRINOR.Common.DB.PCL;
using static DALRINOR.Common.DB.PCL.DALUtils;
using DALRINOR.Entity.Storage;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.DB.PCL.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Loads TEntity records from SQL rows and fills their relationships: single foreign objects,
    /// many-to-many collections from junction tables, and custom field data. The retrieve overloads
    /// differ in what they fill, so a caller must pick the overload that gives the depth it needs.
    /// </summary>
    public class DBSetRetrieve<TEntity> where TEntity : IEntityModel, new()
    {
        private readonly IEnumerable<CrudMechanic> _CrudBuilders;

        private readonly ISQLLanguageService _LanguageService;

        private readonly QueryBag _Queries;

        private readonly IDBSet _DBSet;

        public DBSetRetrieve(
            QueryBag queries,
            IDBSet dbSet,
            IDBConnectionProvider connectionProvider,
            ISQLLanguageService languageProvider,
            IEnumerable<CrudMechanic> crudBuilders,
            IEntityDBInitializer entityInitializer,
            CustomFieldHelper<TEntity> customFields,
            IStorageContext dbContext)
        {
            this.EntityInitializer = entityInitializer;
            this.CustomFields = customFields;
            this._Queries = queries;
            this._DBSet = dbSet;
            this._LanguageService = languageProvider;
            this._CrudBuilders = crudBuilders;
            this.DBContext = dbContext;
            this.ConnectionProvider = connectionProvider;
        }


        protected IDBConnectionProvider ConnectionProvider { get; }

        protected IEntityDBInitializer EntityInitializer { get; }

        private CustomFieldHelper<TEntity> CustomFields { get; }

        private IStorageContext DBContext { get; }

        private void AddDefinedJunctionTables(TEntity foundItem, DbTransaction transaction = null)
        {
            //grab the property info for the junction table decorated property
            foreach (JunctionTableDefinition juncTable in this.EntityInitializer.DefinedJunctionTables)
            {
                // This takes the junction-decorated property whose items are of juncTable's type,
                // so a type with several junction properties fills each from its own table.
                PropertyInfo pi = this.EntityInitializer.Type.GetRuntimeProperties().FirstOrDefault<PropertyInfo>(
                         rp => rp.GetCustomAttribute<JunctionTableAttribute>() != null && RelationshipResolver.GetForeignType(this.EntityInitializer.Type, rp) == juncTable.EntityDescriptor.Type
                        );
                var jta = pi.GetCustomAttribute<JunctionTableAttribute>();
                Type jtaType = null;
                IEntityDBInitializer fEI = null;

                jtaType = RelationshipResolver.GetForeignType(this.EntityInitializer.Type, pi);

                //proper foreign type initializer using either the source type or the junction type
                fEI = this.EntityInitializer.ManyToManyPropertyInitializers.First(init => init.Type == jtaType);

                //get a dbset for the foreign type
                IDBSetInternal fISet = EntityDBInitializer.CreateInternalDBSet(this.ConnectionProvider, this._LanguageService, fEI);
                fISet.DBContext = this.DBContext;
                var props = jtaType.GetRuntimeProperties();
                var propForeignKey = props.First(p => p.GetCustomAttribute<ColumnAttribute>()?.Equals(juncTable.PrimaryColumn) == true);
                var propForeignItem = props.First(p => p.GetCustomAttribute<ColumnAttribute>()?.Equals(juncTable.ForeignColumn) == true);

                //get all ob's where the foreign col links to this object instance
                var items = fISet.Where(ob => ((IEntityModel)foundItem).ID == (int)propForeignItem.GetValue(ob),
                    transaction);

                //fill the entity prop with those instances
                var obInstance = pi.GetValue(foundItem);
                foreach (object item in items)
                {
                    // The collection property must already be non-null and expose a method named
                    // Add. Its parameter must accept each item, or Invoke throws.
                    obInstance.GetType().GetRuntimeMethods().First(m => m.Name == "Add").Invoke(obInstance, new object[] { item });
                }
            }
        }

        private void AddForeignCollectionItems(TEntity foundItem, Dictionary<IRelationshipResolver, Dictionary<int, List<object>>> foreignData)
        {
            foreach (var kvp in foreignData)
            {
                try
                {
                    IRelationshipResolver propInfo = kvp.Key;
                    var foreignCollectionData = kvp.Value;
                    // Rows with no entry for this ID keep their collection exactly as it was
                    // created. An empty collection is not an error.
                    if (foreignCollectionData.TryGetValue(foundItem.ID, out List<object> foreignObs))
                    {
                        if (propInfo.InputData.IsCollection)
                        {
                            object obByID = propInfo.GetRelationshipValue(foundItem);
                            foreach (var foreignOb in foreignObs)
                            {
                                obByID.GetType().GetRuntimeMethods().First(m => m.Name == "Add").Invoke(obByID, new object[] { foreignOb });
                            }
                        }
                        else
                        {
                            // A single-valued property is set only when exactly one foreign object
                            // matched. Any other count throws NotImplementedException. A zero
                            // count never reaches this point, because the ID would have no entry
                            // in the dictionary.
                            if (foreignObs.Count == 1)
                            {
                                propInfo.SetRelationshipValue(foundItem, foreignObs.First());
                            }
                            else if (foreignObs.Count >= 0)
                            {
                                throw new NotImplementedException("Found non enumerable on property with more than one object instance to set.");
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// If the given T item has any non-collection type foreign key backed columns, using the data in the row, populate
        /// those proerties with the foreign object instances.
        /// </summary>             
        internal void AddForeignItems(TEntity item, DataRow dr, DbTransaction transaction = null)
        {
            foreach (IRelationshipResolver propInfo in this.EntityInitializer.RelationshipResolvers)
            {
                // Only relationships whose foreign key lives in the host row, and whose attribute
                // asks for RetrieveForeignData, are filled here. Junction-backed relationships are
                // handled by the collection methods.
                if (propInfo.RelData.HasForeignColumnsInHostTable && propInfo.InputData.ForeignAttribute.Actions.HasFlag(ForeignAttribute.RelationalAction.RetrieveForeignData))//its a single object not a collection
                {
                    IDBSetInternal fIDBSet = this.DBContext.GetDBSetInternal(propInfo.InputData.ForeignRelationshipPropertyType, propInfo.ForeignInitializer);
                    if (fIDBSet == null)
                    {
                        var message = string.Format("Failed to locate dbset for table {0} on type {1}.", propInfo.ForeignInitializer.TableKey, propInfo.ForeignInitializer.Type);
                        throw new Exception(message);
                    }
                    if (propInfo.RelData.ForeignInitializer.IsCompositeKey)
                    {
                        throw new NotImplementedException();
                    }
                    ColumnAttribute ca = propInfo.RelData.RelationshipColumns.First();

                    // Only one relationship column is supported; composite keys are rejected
                    // above. A DBNull in this column is read as 0, the key an unset relationship
                    // is saved with, so the lookup is then done with key 0.
                    int foreignKey = dr[ca.Name] is DBNull ? 0 : Convert.ToInt32(dr[ca.Name]);//foriegn key value, find its foreignKey value

                    //RetrieveByIDFromDT the object (it will attempt to recruse back here to find this object)
                    object fItemInstance = fIDBSet.Retrieve(foreignKey, false, transaction);

                    //we have the object instnace populate it back (assuming we have not entered infinite recursion error to this point)
                    propInfo.SetRelationshipValue(item, fItemInstance);
                }
            }
        }

        /// <summary>
        /// Given a given datatable (the result set of a SQL query), construct all the T entities using the datarows in the table.
        /// </summary>        
        private List<TEntity> ConvertRetreivedDataRowsToObjects(DataTable dt, DbTransaction transaction = null)
        {
            List<TEntity> items = new List<TEntity>();
            Dictionary<IRelationshipResolver, Dictionary<int, List<object>>> foreignData = new Dictionary<IRelationshipResolver, Dictionary<int, List<object>>>();
            // Junction data is loaded once for the whole result set rather than once per row. Each
            // row then picks out its own items by ID.
            foreach (IRelationshipResolver propInfo in this.EntityInitializer.RelationshipResolvers)
            {
                if (propInfo.RelData.HasJunctionTable)
                {
                    IDBSetInternal fDBSet = this.DBContext.GetDBSetInternal(propInfo.InputData.ForeignRelationshipPropertyType, propInfo.ForeignInitializer);
                    Dictionary<int, List<object>> fCollectionData =
                        fDBSet.InstantiateForeignCollectionEntities(propInfo.RelData.JunctionTable, true, transaction);
                    foreignData.Add(propInfo, fCollectionData);
                }
            }
            foreach (DataRow dr in dt.Rows)
            {
                // Relationship and custom field lookups still issue further queries for each row.
                TEntity item = this.InitializeEntityFromRow(dr, false, foreignData, true, transaction);
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// Given a table name, and the entity initializer loaded type information, find the column attribute the given property represents.
        /// </summary>        
        private ColumnAttribute FindColumnAttributeForPropertyInfo(PropertyInfo pi, bool enforceColumnPresence = true)
        {
            ColumnAttribute ca = null;
            IEntityDBInitializer entInit = EntityInitializer;
            // The search walks from the most derived initializer to its bases, and the first match
            // wins. A property mapped on both a derived and a base initializer therefore resolves
            // to the derived mapping.
            while (entInit != null)
            {
                if (entInit.ColumnAttributes.TryGetValue(pi, out ca))
                {
                    break;
                }
                entInit = entInit.BaseInitializer;
            }
            // When presence is not enforced, null is returned. Callers must check for it before
            // use.
            if (ca == null && enforceColumnPresence)
            {
                throw new DALInitializationException("Could not locate column attribute for " + pi.Name + " on " + typeof(TEntity).Name + " or one of it's base types", typeof(TEntity));
            }
            return ca;
        }

        /// <summary>
        /// Given the column name from a datatable, and the entity initializer loaded with type information, find the property info this column represents.
        /// </summary>        
        private System.Reflection.PropertyInfo FindPropertyInfoForColumnName(string columnName, bool enforcePropertyInfoPresence = true)
        {
            System.Reflection.PropertyInfo pi = null;
            IEntityDBInitializer entInit = EntityInitializer;
            while (entInit != null)
            {
                if (entInit.ColNamePropInfo.TryGetValue(columnName, out pi))
                {
                    break;
                }
                entInit = entInit.BaseInitializer;
            }
            // With enforcement off, columns that have no matching property come back as null.
            // ToEntity then skips those columns, so extra joined columns are allowed.
            if (pi == null && enforcePropertyInfoPresence)
            {
                throw new DALInitializationException("Could not locate property info for " + columnName + " on " + typeof(TEntity).Name + " or one of it's base types", typeof(TEntity));
            }
            return pi;
        }

        /// <summary>
        ///  Given a data row, initialize an Instance of T with it.  This will construct the T item from the data in the row, then resolve any relationships present
        /// and optionally digging deeper into them if the path is safe (not recursive).  This populates all collections if populateCollections.
        /// </summary>
        private TEntity InitializeEntityFromRow(DataRow dr, bool enforeceColumnPropertyPresence, Dictionary<IRelationshipResolver, Dictionary<int, List<object>>> foreignData,
            bool populateCollections, DbTransaction transaction = null)
        {


            //convert this row to an item first
            TEntity item = this.ToEntity(dr, enforeceColumnPropertyPresence, default(TEntity), transaction);

            // Collections are added before single foreign items. AddForeignItems may recurse into
            // other sets while this item is only partly filled.
            if (populateCollections)
            {
                this.AddForeignCollectionItems(item, foreignData);
                this.AddDefinedJunctionTables(item, transaction);
            }
            this.AddForeignItems(item, dr, transaction);

            if (CustomFields.HasCustomFields)
            {
                var iDataEnt = (IInstanceDataEntity)item;
                // An ID of -1 marks custom data that has not been loaded yet. In that case, the
                // custom set is asked for this item's record.
                if (iDataEnt.CustomData == null || iDataEnt.CustomData.ID == -1) // this doesn't mean custom data is not present, it means it wasn't retreived on a possibly initial query without custom data backs.
                {                    
                    ICustomFieldTableInstance data = ((CustomFieldsDBSet)CustomFields.CustomFieldsDBSet).Retrieve(item.ID, true, transaction);                    
                    // A null result leaves CustomData as it was, which may still be null or the
                    // placeholder.
                    if (data != null) // this only happens if the instance has custom fields backed data.
                    {
                        iDataEnt.CustomData = data;
                    }
                } // else we know our instance already has custom data we dont need to do anything.
            }

            // This is called only after relationships and custom data are attached. That way, the
            // state snapshot includes them.
            item.DatabaseStateInitialized();

            return item;
        }

        /// <summary>
        /// Instantiates a collection of items from the foreign collection entities this type connects to with the (N:N) connection.
        /// </summary>     
        protected internal virtual Dictionary<int, List<object>> InstantiateForeignCollectionEntities(JunctionTableDefinition junction, IRelationshipRecursionShield recursionShield,
            bool digDeeper, DbTransaction transaction = null, int id = -1)
        {
            Dictionary<int, List<object>> collection = new Dictionary<int, List<object>>();
            // The default id of -1 means no filter, so every junction row is read. Any other value
            // adds a WHERE clause on the primary column.
            DataTable dataRows = this.RetrieveForeignJunctionDataTable(junction, transaction, id);
            Dictionary<IRelationshipResolver, Dictionary<int, List<object>>> foreignData = new Dictionary<IRelationshipResolver, Dictionary<int, List<object>>>();
            foreach (IRelationshipResolver propInfo in this.EntityInitializer.RelationshipResolvers)
            {
                if (propInfo.RelData.HasJunctionTable)
                {
                    var fType = propInfo.InputData.ForeignRelationshipPropertyType;
                    IDBSetInternal fDBSet = this.DBContext.GetDBSetInternal(fType, propInfo.ForeignInitializer);
                    // When digDeeper is false, no foreign collection data is gathered.
                    // AddForeignCollectionItems then has nothing to add for these rows.
                    if (digDeeper)
                    {
                        // Once this set meets itself as the foreign set, digDeeper stays false for
                        // every later resolver in this loop. Collections for those resolvers are
                        // then left out of foreignData, which stops self-referencing junctions
                        // from recursing forever.
                        digDeeper = fDBSet != this._DBSet;
                        Dictionary<int, List<object>> fCollectionData =
                            fDBSet.InstantiateForeignCollectionEntities(propInfo.RelData.JunctionTable, recursionShield, digDeeper, transaction);
                        foreignData.Add(propInfo, fCollectionData);
                    }
                }
            }
            foreach (DataRow row in dataRows.Rows)
            {
                // Results are grouped by the host key from the junction row. Example: junction
                // rows (5,A), (5,B) and (7,C) produce {5:[A,B], 7:[C]}.
                int primaryID = int.Parse(row[junction.PrimaryColumn.Name].ToString());
                TEntity item = this.ToEntity(row, false);

                this.AddForeignCollectionItems(item, foreignData);
                this.AddForeignItems(item, row, transaction);
                this.AddDefinedJunctionTables(item, transaction);

                if (!collection.TryGetValue(primaryID, out List<object> items))
                {
                    items = new List<object>();
                    collection.Add(primaryID, items);
                }

                items.Add(item);

                // Each item is marked initialized only after its relationships are attached.
                // Marking it earlier would leave the later changes counted as pending.
                item.DatabaseStateInitialized(); // declaring this item fully initialized.
            }
            // The table is disposed here. The entities have already copied their values out of it,
            // so nothing still refers to it.
            dataRows.Dispose();
            return collection;
        }


        /// <summary>
        /// If this type T has a many to many junction table relationship with a foreign type, build the proper junction table expression and attempt to retrieve it.
        /// Indexed by the primary key to easily find what foreign objects connect to which, this DataTable is potentially a derived type table, when instantiating the foreign
        /// objects, keep in mind the DB must do a read for each foreign type to ensure accurate schema instantiation (if a junction table connects to SomeInterface for example, we don't
        /// actually know what table those datarows are eventually backed by).
        /// Therefore, we have to perform our own polymorphic resolution when constructing the collection later.        
        /// </summary>
        private DataTable RetrieveForeignJunctionDataTable(JunctionTableDefinition junction, DbTransaction transaction = null, int id = -1)
        {
            string query = "";
            query = this._LanguageService.RetrieveForeignJunction(this.EntityInitializer, junction);
            object[] parameters = new object[] { };
            // Because -1 is the "no filter" value, it can never be used as a real key filter.
            if (id != -1)
            {
                // The filter is appended after the generated query. This assumes the generated
                // query ends without its own WHERE clause.
                query += Environment.NewLine + "WHERE " + this._LanguageService.TableKey(junction.Table) + "." + junction.PrimaryColumn.Name + "=@ID";
                parameters = new object[] { "@ID", id };
            }
            DataTable dataRows;
            if (transaction == null)
            {
                dataRows = Inline.GetDataTable(this.ConnectionProvider, true, query, parameters);
            }
            else
            {
                dataRows = Inline.GetDataTable(transaction, query, parameters);
            }

            return dataRows;
        }

        /// <summary>
        /// Attempts to retrieve all datarows that represent any T.  The datarow itself may represent a subtype of T (because multi-level inheritance set queries
        /// are disabled).
        /// </summary>
        public virtual List<TEntity> Retrieve()
        {
            DataTable dt;
            try
            {
                // This overload always uses a fresh connection; there is no transaction parameter.
                // The reported params are always empty because this query takes no arguments.
                dt = Inline.GetDataTable(this.ConnectionProvider, true, this._Queries.Retrieve);                
            }
            catch (Exception ex)
            {
                string parameters = "";                
                string message = "Query: " + this._Queries.Retrieve + Environment.NewLine + " Params: " + parameters;
                throw new DALInitializationException(message, typeof(TEntity), ex);
            }

            using (dt)
            {
                var items = this.ConvertRetreivedDataRowsToObjects(dt);
                return items;
            }
        }

        public virtual List<TEntity> Retrieve(DbTransaction transaction)
        {
            DataTable dataRows;
            try
            {
                // A null transaction falls back to a new connection, so this overload is also safe
                // to call without one.
                if (transaction != null)
                {
                    dataRows = Inline.GetDataTable(transaction, this._Queries.Retrieve);
                }
                else
                {
                    dataRows = Inline.GetDataTable(this.ConnectionProvider, true, this._Queries.Retrieve);
                }
            }
            catch (Exception ex)
            {
                string parameters = "";                
                string message = "Query: " + this._Queries.Retrieve + Environment.NewLine + " Params: " + parameters;
                throw new DALInitializationException(message, typeof(TEntity), ex);
            }
            using (dataRows)
            {
                return this.ConvertRetreivedDataRowsToObjects(dataRows, transaction);
            }
        }

        private DataTable RetrieveDataTable(int id, DbTransaction transaction = null)
        {
            string query = this._Queries.RetrieveByID;

            // Every registered singular READ customization is applied in turn, in the order they
            // are enumerated. Each one rewrites the output of the one before it.
            foreach (var builder in this._CrudBuilders.Where(cm => cm.Op == CrudOp.READ &&
                cm.Term == QueryTerm.Singular))
            {
                query = builder.QueryCustomization(this.EntityInitializer, this._LanguageService, query, "");
            }

            DataTable dataRows;
            try
            {
                if (transaction != null)
                {
                    // The parameter name is the key column name with an "@" prefix. For example,
                    // key column ID gives @ID, which RetrieveByID must use.
                    dataRows = Inline.GetDataTable(transaction, query, "@" + this.EntityInitializer.KeyPair.Value.Name, id);
                }
                else
                {
                    dataRows = Inline.GetDataTable(this.ConnectionProvider, true, query, "@" + this.EntityInitializer.KeyPair.Value.Name, id);
                }
            }
            catch (Exception ex)
            {
                string parameters = string.Format("@{0}, {1}", this.EntityInitializer.KeyPair.Value.Name, id);
                string message = "Query: " + query + Environment.NewLine + " Params: " + parameters;
                throw new DALInitializationException(message, typeof(TEntity), ex);
            }
            return dataRows;
        }

        /// <summary>
        /// Attempts to retrieve the T instance that corresponds to the given primary key value from the underlying DB, if no records returned, null.
        /// If more than one record is returned from the DB (unexpected condition), attempts to proceed with data from the first record.
        /// </summary>
        public virtual TEntity Retrieve(int id, IRelationshipRecursionShield recursionShield, bool populateCollections = true, DbTransaction transaction = null)
        {

            DataTable dataTbl = this.RetrieveDataTable(id, transaction);

            List<TEntity> items = new List<TEntity>();

            Dictionary<IRelationshipResolver, Dictionary<int, List<object>>> foreignData = new Dictionary<IRelationshipResolver, Dictionary<int, List<object>>>();
            if (populateCollections)
            {
                //digging deeper to the bases will allow us to populate inherited collections as well back at the root of the recursion.
                EntityInitializer.ForInheritanceChain((ei) =>
                {
                    foreach (IRelationshipResolver propInfo in ei.RelationshipResolvers)
                    {
                        // Ask the shield before registering the relationship. Registering first
                        // would make every relationship look recursive to itself.
                        bool digDeeper = !recursionShield.WillCauseRecursiveAction(propInfo);
                        recursionShield.AddRelationship(propInfo);
                        Dictionary<int, List<object>> fCollectionData = propInfo.InstanceForeignRelationships(this.DBContext,
                            digDeeper, recursionShield, transaction, id);
                        foreignData.Add(propInfo, fCollectionData);
                    }
                });
            }
            using (dataTbl)
            {
                // An id with no row returns default(TEntity), which is null for reference types.
                // The foreign collection work above has already run by this point.
                if (dataTbl.Rows.Count == 0)
                {
                    return default(TEntity);
                }
                // Only the first row is used. Any extra rows for the same key are ignored.
                DataRow dr = dataTbl.Rows[0];
                // The transaction is passed on, so the foreign item and junction reads made while
                // the row is initialized run inside it, ToEntity's custom data read among them.
                TEntity item = this.InitializeEntityFromRow(dr, false, foreignData, populateCollections, transaction);
                return item;

            }
        }




        /// <summary>
        /// Using the given whereExpression, and values for that where expression: this will EXCLUDE junction tables and foreign objects, and our more expensive entity
        /// relationships.
        /// </summary>
        internal virtual List<TEntity> Retrieve(string whereExpression, List<object> whereArgs, DbTransaction transaction = null)
        {
            DataTable dataRows;
            if (transaction == null)
            {
                // whereExpression is appended to the query text as is, while whereArgs are passed
                // separately as name/value pairs. The expression must reference those names.
                dataRows = Inline.GetDataTable(this.ConnectionProvider,
                    true,
                    this._Queries.Retrieve + " WHERE " + whereExpression, whereArgs.ToArray());
            }
            else
            {
                dataRows = Inline.GetDataTable(transaction,
                   this._Queries.Retrieve + " WHERE " + whereExpression, whereArgs.ToArray());
            }
            using (dataRows)
            {
                // The transaction is passed to the conversion step, so relationship loading for
                // these rows runs inside it.
                return this.ConvertRetreivedDataRowsToObjects(dataRows, transaction);
            }
        }

        internal virtual DataTable RetrieveDataTable(QueryBuilder queryBuilder, DbTransaction transaction = null)
        {
            DataTable dataRows;
            string query = this._Queries.Retrieve;

            if (queryBuilder.Joins.Any())
            {
                var join = string.Join(Environment.NewLine,
                    queryBuilder.Joins.Select(fo => fo.BuildInnerJoin()));
                query += join + Environment.NewLine;
            }

            // The custom field table is joined only if the query does not already mention its
            // table key. This prevents a second join on the same table.
            if (this._DBSet.CustomFieldHelper.HasCustomFields)
            {
                // This is a plain substring check on the query text. Any occurrence of the table
                // key, even inside a longer name, skips the join.
                if (!query.Contains(this.EntityInitializer.CustomFieldsInitializer.TableKey))
                {
                    string customFieldTable =
                        "INNER JOIN " + this.EntityInitializer.CustomFieldsInitializer.TableKey +
                        " ON " + this.EntityInitializer.CustomFieldsInitializer.TableKey + "." +
                        this.EntityInitializer.CustomFieldsInitializer.KeyPair.Value.Name + "=" +
                        this.EntityInitializer.TableKey + "." + this.EntityInitializer.KeyPair.Value.Name;
                    query += customFieldTable + Environment.NewLine;
                }
            }

            // The WHERE clause is added after all joins. Customizations that run below see and may
            // rewrite the full query.
            query += " WHERE " + queryBuilder.Where.WhereString;

            foreach (var builder in this._CrudBuilders.Where(cm => cm.Op == CrudOp.READ &&
                cm.Term == QueryTerm.Singular))
            {
                query = builder.QueryCustomization(this.EntityInitializer, this._LanguageService, query, "");
            }

            // The query runs inside the transaction when one is given, else on a new connection.
            if (transaction != null)
            {
                dataRows = Inline.GetDataTable(transaction, query, queryBuilder.Where.Arguments.ToArray());
            }
            else
            {
                dataRows = Inline.GetDataTable(this.ConnectionProvider, true,
                    query,
                    queryBuilder.Where.Arguments.ToArray());
            }
            return dataRows;
        }

        internal virtual List<TEntity> Retrieve(QueryBuilder queryBuilder, DbTransaction transaction = null)
        {
            using (DataTable dataRows = this.RetrieveDataTable(queryBuilder, transaction))
            {
                var items = this.ConvertRetreivedDataRowsToObjects(dataRows, transaction);
                return items;
            }
        }

        /// <summary>
        /// Retrieve all items that match the query.  If cannot located items, return an empty list.
        /// </summary>         
        internal virtual List<TEntity> RetrieveIfExists(QueryBuilder queryBuilder, DbTransaction transaction = null)
        {
            using (DataTable dataRows = this.RetrieveDataTable(queryBuilder, transaction))
            {
                // An empty table returns an empty list directly. This skips the junction queries
                // that ConvertRetreivedDataRowsToObjects would otherwise run.
                if (dataRows.Rows.Count > 0)
                {
                    return this.ConvertRetreivedDataRowsToObjects(dataRows, transaction);
                }
                else
                {                    
                    return new List<TEntity>();
                }

            }
        }

        /// <summary>
        /// Populates the given TEntity instance (or the instantiated instance of T) from the given datarow, only populating simple properties (no receursion here!)
        /// Throws excpetion if any data in the row cannot be cast to the proper property type in the instance.
        /// </summary>        
        public virtual TEntity ToEntity(DataRow dr, bool enforceColumnPropertyPresence = true, TEntity item = default(TEntity), DbTransaction transaction = null)
        {

            // When no instance is supplied, a new one is made. A given instance is filled in place
            // and returned.
            if (item == null)
            {
                item = new TEntity();
            }

            // The storage context is attached before any property is set, so setters that rely on
            // it can use it during the fill.
            if (item is IDatabaseEntity dbEntitiy)
            {
                dbEntitiy.InitializeStorageContext(this._DBSet);
            }

            Type typeT = typeof(TEntity);

            // Columns are matched to properties by name and by position in the row. A DBNull
            // leaves the property at its current value, not its default.
            for (int i = 0; i < dr.ItemArray.Length; i++)
            {
                DataColumn col = dr.Table.Columns[i];

                //the name of the column must correspond to the name of the property
                System.Reflection.PropertyInfo pinfo = this.FindPropertyInfoForColumnName(col.ColumnName, enforceColumnPropertyPresence);

                if (pinfo != null)
                {
                    ColumnAttribute ca = this.FindColumnAttributeForPropertyInfo(pinfo, enforceColumnPropertyPresence);
                    if (!(dr.ItemArray[i] is DBNull))
                    {
                        //set the value from the type in db to the property type
                        //e.g. DB(INT) -> Prop(Sting)                        
                        object val;
                        try
                        {
                            val = SQLConvert.ToDotNet(dr.ItemArray[i], ca.Type, pinfo.PropertyType);
                        }
                        catch (Exception ex)
                        {
                            string message = string.Format("Failed to convert value ({0}) from {1} to {2}.", dr.ItemArray[i], ca.Type,
                                pinfo.PropertyType.Name);
                            throw new DALInitializationException(message, typeof(TEntity), ex);
                        }
                        //set the value on the type T
                        try
                        {

                            pinfo.SetValue(item, val);
                        }
                        catch (Exception ex)
                        {
                            string message = string.Format("Failed to set value ({0}) of type {1} on property {2} of type {3}.",
                                val, val.GetType().Name, pinfo.Name, pinfo.PropertyType.Name);
                            throw new DALInitializationException(message, typeof(TEntity), ex);
                        }
                    }
                }
            }

            if (CustomFields.HasCustomFields)
            {
                var iDataEnt = (IInstanceDataEntity)item;
                if (iDataEnt.CustomData == null || iDataEnt.CustomData.ID == -1)
                {
                    ICustomFieldTableInstance data;
                    // If the row already carries the custom columns, for example through the join
                    // added in RetrieveDataTable, they are read from the row. Otherwise a separate
                    // query by item.ID is made, inside the given transaction. That query relies on
                    // the key being set by the loop above.
                    if (CustomFields.CustomFieldsDBSet.DataRowContainsCustomFields(dr))
                    {
                        data = CustomFields.CustomFieldsDBSet.ToEntity(dr, enforceColumnPropertyPresence);
                    }
                    else
                    {
                        data = ((CustomFieldsDBSet)CustomFields.CustomFieldsDBSet).Retrieve(item.ID, true, transaction);
                    }

                    if (data != null)
                    {
                        iDataEnt.CustomData = data;
                    }
                }
            }
            return item;        
        }
    }
}
