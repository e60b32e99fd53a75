/*
 * Deletes TEntity rows from the database, either one item by its key or every row matched by a
 * caller-supplied where expression. Both paths first clear junction-table rows for collection
 * relationships marked for cascading delete. They then run the stored delete query after passing
 * it through any postfix delete customizers, and finally delete each item's custom-field data when
 * the entity type has custom fields. Every statement runs on the given transaction if one is
 * passed, otherwise through the connection provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Linq;
using DALRINOR.Common.DB.PCL;
using static DALRINOR.Common.DB.PCL.DALUtils;

namespace DALRINOR.Entity.Storage
{
    
    public class DBSetDelete<TEntity> where TEntity : DALRINOR.Common.DB.PCL.IEntityModel, new()
    {
        /// <summary>
        /// Query customizers. Only those with Op Delete and Term PostFix are applied here, in
        /// enumeration order, each receiving the previous one's output.
        /// </summary>
        private readonly IEnumerable<CrudMechanic> _CrudBuilders;
        private readonly ISQLLanguageService _LanguageService;
        private readonly QueryBag _Queries;
        private readonly IDBSet _DBSet;

        public DBSetDelete(QueryBag queries, IDBSet dbSet,  IDBConnectionProvider connectionProvider, ISQLLanguageService languageProvider, IEnumerable<CrudMechanic> crudBuilders, IEntityDBInitializer entityInitializer, CustomFieldHelper<TEntity> customFields, IStorageContext dbContext)
        {
            this.EntityInitializer = entityInitializer;
            this.CustomFields = customFields;
            this._Queries = queries;
            _DBSet = dbSet;
            _LanguageService = languageProvider;
            _CrudBuilders = crudBuilders;
            this.DBContext = dbContext;
            this.ConnectionProvider = connectionProvider;
        }

        IDBConnectionProvider ConnectionProvider { get; }

        CustomFieldHelper<TEntity> CustomFields { get; }
        IStorageContext DBContext { get; }
        IEntityDBInitializer EntityInitializer { get; }
        public virtual void Delete(TEntity item, DbTransaction transaction = null)
        {
            this.RemoveForeignJunctions(item, transaction);
            string Query = "";
            try
            {
                // Customizers get an empty where expression on this path, since the stored query
                // already filters by key.
                Query = this._Queries.Delete;
                foreach (var cm in _CrudBuilders.Where(cm => cm.Op == CrudOp.Delete && cm.Term == QueryTerm.PostFix))
                {
                    Query = cm.QueryCustomization(EntityInitializer, _LanguageService, Query, "");
                }
                if (transaction != null)
                {                                        
                    Query.ExecuteNonQuery(transaction, "@" + EntityInitializer.KeyPair.Value.Name, EntityInitializer.KeyPair.Key.GetValue(item));
                }
                else
                {                                        
                    Query.ExecuteNonQuery(this.ConnectionProvider, "@" + EntityInitializer.KeyPair.Value.Name, EntityInitializer.KeyPair.Key.GetValue(item));
                }                
                if (this.CustomFields.HasCustomFields)
                {

                    // Requires the entity to implement IInstanceDataEntity whenever
                    // HasCustomFields is true; otherwise the cast throws and the catch below wraps
                    // it.
                    var kvp = (IInstanceDataEntity)item;
                    // With a transaction, the set is cast to the concrete CustomFieldsDBSet to
                    // reach its transactional overload, so the custom data joins the same
                    // transaction as the main delete.
                    if (transaction != null)
                    {
                        ((CustomFieldsDBSet)this.CustomFields.CustomFieldsDBSet).Delete((CustomFieldTableInstance)kvp.CustomData, transaction);
                    }
                    else
                    {
                        this.CustomFields.CustomFieldsDBSet.Delete(kvp.CustomData);
                    }
                }

            }
            catch (Exception ex)
            {
                // Rebuilds the key parameter text only for the error message; it is not used to
                // run anything.
                var parms = "@" + EntityInitializer.KeyPair.Value.Name + " " + EntityInitializer.KeyPair.Key.GetValue(item);
                var exstr = "Query: " + Query + Environment.NewLine + " Params: " + parms;
                throw new DALInitializationException(exstr, typeof(TEntity), ex);
            }

        }
        /// <summary>
        /// Matching entities are retrieved before anything is deleted, because junction cleanup and
        /// custom-field deletes need the rows while they still exist. Retrieval and junction
        /// cleanup sit outside the try, so their exceptions propagate unwrapped.
        /// </summary>
        internal virtual void Delete(string whereExpression, List<object> whereArgs, DbTransaction transaction = null)
        {
            var entities = this._DBSet.Retrieve(whereExpression, whereArgs, transaction);
            var Query = "";


            foreach (TEntity result in entities)
            {
                this.RemoveForeignJunctions(result, transaction);
            } 
            try
            {
                Query = this._Queries.Delete;
                // Keeps the stored query up to the first case-sensitive "WHERE" and appends the
                // caller's expression. For example, text shaped like "DELETE FROM T WHERE Id=@Id"
                // with "Name=@p0" becomes "DELETE FROM T  WHERE Name=@p0".
                var left = Query.IndexOf("WHERE");
                Query = Query.Substring(0, left);
                Query = Query + " WHERE "+ whereExpression;
                foreach (var cm in _CrudBuilders.Where(cm => cm.Op == CrudOp.Delete && cm.Term == QueryTerm.PostFix))
                {
                    // Unlike the single-item path, customizers here receive the caller's where
                    // expression.
                    Query = cm.QueryCustomization(EntityInitializer, _LanguageService, Query, whereExpression);
                }
                if (transaction != null)
                {
                    // whereArgs are passed positionally and must line up with the placeholders in
                    // whereExpression.
                    Query.ExecuteNonQuery(transaction, whereArgs.ToArray());
                }
                else
                {
                    Query.ExecuteNonQuery(this.ConnectionProvider, whereArgs.ToArray());
                }                
                // Custom-field data is removed per retrieved entity only after the main delete has
                // succeeded.
                foreach (TEntity result in entities)
                {
                   if (
                 
                    this.CustomFields.HasCustomFields)
                    {
                        var kvp = (IInstanceDataEntity)result;

                       
                        if (transaction != null)
                        {
                            ((CustomFieldsDBSet)this.CustomFields.CustomFieldsDBSet).Delete((CustomFieldTableInstance)kvp.CustomData, transaction);
                        }
                        else
                        {
                            this.CustomFields.CustomFieldsDBSet.Delete(kvp.CustomData);
                        }
                    } 
                }

            }
            catch (Exception ex)
            {
                var parms = "Where: " + whereExpression + " With Arguments: ";
                // Null arguments appear as empty entries in the message.
                foreach (var nextArg in whereArgs) parms += nextArg?.ToString() + ", ";
                var exstr = "Query: " + Query + Environment.NewLine + " Params: " + parms;
                throw new DALInitializationException(exstr, typeof(TEntity), ex);
            }

        }

        /// <summary>
        /// Walks from this entity's initializer up the BaseInitializer chain, so relationships
        /// declared on base types are cleaned too. A relationship is handled only when it has a
        /// junction table, carries the Delete action, resolves to a foreign set, is a collection,
        /// and its target is not ReadDataOnly.
        /// </summary>
        void RemoveForeignJunctions(TEntity item, DbTransaction transaction = null)
        {
            string Query;
            object[] NameValuePairs;

            IEntityDBInitializer Initializer = this.EntityInitializer;
            while (Initializer !=null)
            {
                var foreignCollections =Initializer.RelationshipResolvers.Where(kvp => kvp.RelData.HasJunctionTable);
                foreach (var foreignResolver in foreignCollections)
                {
                    if (foreignResolver.ForeignAttribute.Actions.HasFlag(ForeignAttribute.RelationalAction.Delete))
                    {
                        Type propertyType = foreignResolver.InputData.ForeignRelationshipPropertyType;
                        // A null result means no set is registered for the property type; the
                        // relationship is then skipped.
                        var foreignDBSet = this.DBContext.GetDBSetInternal(propertyType, foreignResolver.ForeignInitializer);
                        if (foreignDBSet != null)
                        {

                            // only have to deal with collections
                            // for the table with the foreign key field
                            // the internal saving handles it
                            if (foreignResolver.InputData.IsCollection)
                            {
                                if (foreignDBSet.EntityInitializer.TableInitAttribute.ReadDataOnly)
                                {
                                    // we don't delete content from ReadDataOnly records.
                                    continue;
                                }
                                // Produces the delete text and its parameter array for the
                                // junction rows that reference this item through the current
                                // initializer level.
                                foreignResolver.RelData.JunctionTable.CreateDeleteForEntity(
                                    item, Initializer, foreignResolver,
                                    out Query, out NameValuePairs);
                                if (transaction != null)
                                {
                                    Query.ExecuteNonQuery(transaction, NameValuePairs);
                                }
                                else
                                {
                                    Query.ExecuteNonQuery(this.ConnectionProvider, NameValuePairs);
                                }

                            }
                        }
                    }
                }
                // The loop ends when an initializer has no base.
                Initializer = Initializer.BaseInitializer;
            }
        }

        

    }
}
