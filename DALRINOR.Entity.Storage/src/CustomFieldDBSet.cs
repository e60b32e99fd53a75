/*
 * Reads and writes the row of custom field values that belongs to a host entity, using queries
 * from a QueryBag. Create and Update flatten each definition/value pair into alternating parameter
 * names and converted database values, then add ID and Guid. They run on the given transaction, or
 * otherwise on the connection provider. Retrieve loads the row by key into a fresh instance, and
 * ToEntity converts each column back, resolving foreign-entity columns through a lookup or a
 * foreign DB set. The parameter names built here must match those used in the bag's SQL.
 */
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.View.Core;
using DALRINOR.Common.DB.PCL.CustomFields;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Entity.Storage
{
    public class CustomFieldCreate : DBSetCreate<CustomFieldTableInstance>
    {
        private readonly QueryBag _Queries;

        public CustomFieldCreate(QueryBag queryBag, CustomFieldsDBSet dbSet, IDBConnectionProvider connectionProvider, ISQLLanguageService languageService, IEnumerable<CrudMechanic> crudBuilders, IEntityDBInitializer entityInitializer, CustomFieldHelper<CustomFieldTableInstance> customFields, IStorageContext dbContext)
            : base(queryBag, dbSet, connectionProvider, languageService, crudBuilders, entityInitializer, customFields, dbContext)
        {
            _Queries = queryBag;
        }

        protected override int CreateInternal(CustomFieldTableInstance item, bool identityInsert, DbTransaction transaction = null)
        {
            var defValueList = item.DataPairs;
            var def_value_list = new List<object>();
            foreach (var defValue in defValueList)
            {
                var val = defValue.Definition.CustomType.ImitationTypeToDBColumnValue(defValue.Data.ValueAsObject);
                def_value_list.Add("@" + defValue.Definition.Name);
                def_value_list.Add(val);
            }
            def_value_list.Add("@ID");
            def_value_list.Add(item.ID);
            def_value_list.Add("@Guid");
            def_value_list.Add(item.Guid);

            if (transaction != null)
            {
                // The identity-insert query writes the caller's ID, so the method returns item.ID
                // rather than a generated key.
                DALUtils.Inline.ExecuteNonQuery(transaction, _Queries.CreateIdentityInsert, def_value_list.ToArray());
            }
            else
            {
                DALUtils.Inline.ExecuteNonQuery(ConnectionProvider, _Queries.CreateIdentityInsert, def_value_list.ToArray());
            }

            return item.ID;
        }
    }
    public class CustomFieldRetrieve : DBSetRetrieve<CustomFieldTableInstance>
    {
        private readonly CustomFieldsDBSet _CustomDBSet;
        /// <summary>
        /// For each foreign-entity column, the lookup or DB set used to turn a stored key into an
        /// object.
        /// </summary>
        private readonly Dictionary<ICustomColumn, CustomFieldForeignEntityEditEventArgs> _CustomLookupFields;
        private readonly QueryBag _Queries;

        public CustomFieldRetrieve(IDBSetInternal hostDBSet, IDBConnectionProvider connectionProvider, CustomFieldsDBSet customDBSet, IEnumerable<ICustomColumn> customColumns, Dictionary<ICustomColumn, CustomFieldForeignEntityEditEventArgs> customLookupFields, QueryBag queryBag, ISQLLanguageService languageService, IEnumerable<CrudMechanic> crudBuilders, IEntityDBInitializer entityInitializer, CustomFieldHelper<CustomFieldTableInstance> customFields, IStorageContext dbContext)
            : base(queryBag, customDBSet, connectionProvider, languageService, crudBuilders, entityInitializer, customFields, dbContext)
        {
            HostDBSet = hostDBSet;
            CustomColumns = customColumns;
            _CustomDBSet = customDBSet;
            _CustomLookupFields = customLookupFields;
            _Queries = queryBag;
        }

        public override CustomFieldTableInstance ToEntity(DataRow row, bool enforceColumnPropertyPresence = true, CustomFieldTableInstance inst = null, DbTransaction transaction = null)
        {
            // inst must already hold its DataPairs. Columns are read by each definition's name, so
            // every definition needs a matching column in the row.
            foreach (var defData in inst.DataPairs)
            {
                var value = defData.Definition.CustomType.DBColumnValueToImitationType(row[defData.Definition.Name]);
                if (defData.Definition.CustomType.IsForeignEntity)
                {
                    var objProp = (ObjectPropertyInstance)defData.Data;
                    // A foreign-entity column stores the integer key of the referenced item.
                    var fKey = (int)value;
                    _CustomLookupFields.TryGetValue(defData.Definition, out CustomFieldForeignEntityEditEventArgs customFieldArgs);
                    // A configured lookup takes priority, and a key it cannot resolve becomes the
                    // lookup's Undefined value instead of null.
                    if (customFieldArgs.Lookup != null)
                    {
                        var lookup = (EntityMirrorLookup<CustomLookupValue>)(object)customFieldArgs.Lookup;
                        value = lookup.GetByID(fKey);
                        objProp.PickerOptions = "ValueOptions";
                        objProp.ValueOptions = customFieldArgs.Lookup;
                        if (value == null)
                        {
                            value = CustomLookupValue.Undefined(lookup);
                        }
                    }
                    else
                    {
                        // Without a lookup, the foreign DB set is queried, and a missing row falls
                        // back to that set's Default() entity.
                        value = customFieldArgs.DBSet.Retrieve(fKey);
                        defData.Definition.CustomType.ConfigureObjectPropertyInstance(objProp);
                        if (value == null)
                        {
                            value = customFieldArgs.DBSet.Default();
                        }
                    }
                }
                defData.Data.ValueAsObject = value;
            }

            var defDataList = inst.DataPairs;
            inst.ID = Convert.ToInt32(row["ID"]);
            // Select is deferred, so CustomFields reads the same Data objects that were just
            // filled, not copies of them.
            inst.CustomFields = defDataList.Select(defData => defData.Data);
            inst.SourceTable = this.EntityInitializer.Table;
            inst.CustomColumns = CustomColumns;
            inst.CustomDBSet = _CustomDBSet;

            return inst;
        }

        public IDBSetInternal HostDBSet { get; }

        public IEnumerable<ICustomColumn> CustomColumns { get; }

        public override CustomFieldTableInstance Retrieve(int id, DALRINOR.Common.DB.PCL.IRelationshipRecursionShield recursionShield, bool populateCollections = true, DbTransaction transaction = null)
        {
            // The instance is built with its column definitions so that DataPairs exists before
            // ToEntity fills it.
            var result = new CustomFieldTableInstance(CustomColumns, _CustomLookupFields, ConnectionProvider);
            var defDataList = result.DataPairs;

            System.Data.DataTable data;
            try
            {
                if (transaction != null)
                {
                    // The parameter is named after the entity's key column; for example, "@ID"
                    // when the key column is ID.
                    data = DALUtils.Inline.GetDataTable(transaction, _Queries.RetrieveByID, "@" + this.EntityInitializer.KeyPair.Value.Name, id);
                }
                else
                {
                    data = DALUtils.Inline.GetDataTable(this.ConnectionProvider, true, _Queries.RetrieveByID, "@" + this.EntityInitializer.KeyPair.Value.Name, id);
                }
            }
            catch (Exception e)
            {
                string paramsUsed = String.Format("@{0}, {1}", this.EntityInitializer.KeyPair.Value.Name, id);
                string stackInfo = "Query: " + _Queries.RetrieveByID + Environment.NewLine + " Params: " + paramsUsed;
                // The wrapper carries the query text and the parameter used, with the original
                // error as its inner exception.
                throw new DALInitializationException(stackInfo, typeof(CustomFieldTableInstance), e);
            }

            using (data)
            {
                // Each host entity is expected to have a custom field row, so having none is
                // treated as an error. Only the first row is used.
                if (data.Rows.Count == 0)
                {
                    var entityName = HostDBSet.EntityInitializer.Type.Name;
                    throw new Exception(String.Format("No custom field row for this {0} ID: {1} was found. A program error has occurred.", entityName, id));
                }
                var row0 = data.Rows[0];
                result.ID = id;

                // enforceColumnPropertyPresence is passed as false. The ID assigned above is set
                // again from the row's ID column.
                return this.ToEntity(row0, false, result);
            }


        }
    }

    public class CustomFieldUpdate : DBSetUpdate<CustomFieldTableInstance>
    {
        private readonly QueryBag _Queries;

        public CustomFieldUpdate(QueryBag queryBag, CustomFieldsDBSet dbSet, IDBConnectionProvider connectionProvider, ISQLLanguageService languageService, IEnumerable<CrudMechanic> crudBuilders, IEntityDBInitializer entityInitializer, CustomFieldHelper<CustomFieldTableInstance> customFields, IStorageContext dbContext)
            : base(queryBag, dbSet, connectionProvider, languageService, crudBuilders, entityInitializer, customFields, dbContext)
        {
            _Queries = queryBag;
        }

        /// <summary>
        /// Builds the same parameter list as CustomFieldCreate.CreateInternal, so the two must
        /// change together with the column definitions.
        /// </summary>
        public override void Update(CustomFieldTableInstance item, DbTransaction transaction = null)
        {
            var defValueList = item.DataPairs;

            var def_value_list = new List<object>();
            foreach (var defValue in defValueList)
            {
                var val = defValue.Definition.CustomType.ImitationTypeToDBColumnValue(defValue.Data.ValueAsObject);
                def_value_list.Add("@" + defValue.Definition.Name);
                def_value_list.Add(val);
            }
            def_value_list.Add("@ID");
            def_value_list.Add(item.ID);
            def_value_list.Add("@Guid");
            def_value_list.Add(item.Guid);

            if (transaction != null)
            {
                DALUtils.Inline.ExecuteNonQuery(transaction, _Queries.Update, def_value_list.ToArray());
            }
            else
            {
                DALUtils.Inline.ExecuteNonQuery(ConnectionProvider, _Queries.Update, def_value_list.ToArray());
            }
        }
    }
}
