/*
 * Updates stored rows for an entity type, together with the entities and link rows that hang off
 * it. Update first saves related entities through ApplyActionToForeignRelationshipEntities with
 * CreateOrUpdate as the per-entity action. That step also returns the host foreign-key columns as
 * a flat name/value parameter list, to which the entity's own columns are added. After the host
 * row is written, custom fields, default junction tables and defined junction tables are updated,
 * in that order. UpdateBatch writes one value into one column for a list of IDs through a
 * temporary stored procedure. UpdateFieldByScalingFactor multiplies one column in every row of the
 * table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using DALRINOR.Common.Extensions.PCL;

using System.Data.Common;
using DALRINOR.Common.DB.PCL;

using static DALRINOR.Common.DB.PCL.DALUtils;

namespace DALRINOR.Entity.Storage
{
   public class DBSetUpdate<TEntity> 
       where TEntity : IEntityModel, new()
   {
      /// <summary>
      /// Command customizers; Update applies only those registered for the update command term.
      /// </summary>
      private readonly IEnumerable<CrudMechanic> _CrudBuilders;
      private readonly ISQLLanguageService _LanguageProvider;
      private readonly QueryBag _Queries;
      private readonly IDBSet _DBSet;

      /// <summary>
      /// Keeps the collaborators as given; nothing is queried or validated here.
      /// </summary>
      public DBSetUpdate(QueryBag queries, IDBSet dbSet, IDBConnectionProvider connectionProvider, ISQLLanguageService languageProvider, IEnumerable<CrudMechanic> crudBuilders, IEntityDBInitializer entityInitializer, CustomFieldHelper<TEntity> customFields, IStorageContext dbContext)
      {
         EntityInitializer = entityInitializer;
         CustomFields = customFields;
         _Queries = queries;
         _DBSet = dbSet;
         _LanguageProvider = languageProvider;
         _CrudBuilders = crudBuilders;
         DBContext = dbContext;
         ConnectionProvider = connectionProvider;
      }

      protected IDBConnectionProvider ConnectionProvider { get; }
      private CustomFieldHelper<TEntity> CustomFields { get; }
      private IStorageContext DBContext { get; }
      private IEntityDBInitializer EntityInitializer { get; }

      /// <summary>
      /// Asks the junction table to build one clear-and-insert command for the item's collection.
      /// An empty command means there is nothing to write, and no call is made.
      /// </summary>
      protected void AddRelationshipsEntriesToJunctionTable(TEntity item, IRelationshipResolver junction, DbTransaction transaction = null)
      {
         junction.RelData.JunctionTable.BuildClearAndInsertForOneToMany(item, EntityInitializer, junction, out string command, out object[] parameters);
         if (!command.IsNullOrEmpty())
         {
            try
            {
               // Runs inside the caller's transaction when there is one, so the link rows commit
               // or roll back with the host row; otherwise it runs on its own connection from the
               // provider.
               if (transaction != null)
                  Inline.ExecuteNonQuery(transaction, command, parameters);
               else
                  Inline.ExecuteNonQuery(ConnectionProvider, command, parameters);
            }
            catch (Exception ex)
            {
               // Wraps any failure and keeps the original as the inner exception.
               throw new Exception("Failed to add relationships to the junction table.", ex);
            }
         }
      }

      protected List<object> ApplyActionToForeignRelationshipEntities(TEntity item, Func<IEntityModel, IDBSetInternal, DbTransaction, int> action, List<IRelationshipResolver> linkCollectionDataAfter, DbTransaction transaction = null)
      {
         List<object> hostColumnLinks = new List<object>();
         IEntityDBInitializer currentLevel = EntityInitializer;
         while (currentLevel != null)
         {
            foreach (IRelationshipResolver relationship in currentLevel.RelationshipResolvers)
            {
               var foreignType = relationship.ForeignInitializer.Type;
               var dbSet = DBContext.GetDBSetInternal(foreignType, relationship.ForeignInitializer);
               if (dbSet != null)
               {
                  if (relationship.RelData.HasJunctionTable)
                  {
                     // Junction relationships are handled only for collection properties; a
                     // single-valued one throws.
                     if (!relationship.InputData.IsCollection) throw new NotImplementedException();

                     var val = relationship.GetRelationshipValue(item);

                     // A null collection is rejected with the property name, so an unset list is
                     // never read as "no links".
                     if (val == null)
                     {
                        string msg = "All collections should be initialized to an object and not left null. Please initialize ";
                        msg += typeof(TEntity).Name + "." + relationship.InputData.RelationshipName;
                        throw new Exception(msg);
                     }
                     // Read-only foreign tables are never written; the relationship is still
                     // queued for linking below.
                     if (dbSet.EntityInitializer.TableInitAttribute.ReadDataOnly == false)
                     {
                        foreach (IEntityModel childEntity in (IEnumerable)val)
                        {
                           if (relationship.InputData.ForeignAttribute.Actions.HasFlag(ForeignAttribute.RelationalAction.UpdateForeign))
                           {
                              // The set is looked up again from each child's runtime type, so a
                              // derived child is saved through the set for its own type.
                              dbSet = DBContext.GetDBSetInternal(childEntity.GetType(), relationship.ForeignInitializer);
                              var id = action.Invoke(childEntity, dbSet, transaction);
                              // Writes the returned ID back, so a new child (negative ID) carries
                              // its stored ID into the later junction insert.
                              childEntity.ID = id;
                           }
                        }
                     }

                     linkCollectionDataAfter.Add(relationship);
                  }
                  else if (relationship.RelData.HasForeignColumnsInHostTable)
                  {
                     // Only single-column keys are supported; the first relationship column is the
                     // host column.
                     if (relationship.RelData.ForeignInitializer.IsCompositeKey) throw new NotImplementedException();

                     var hostColumn = relationship.RelData.RelationshipColumns.First();

                     var relationshipEntity = relationship.GetRelationshipValue(item) as IEntityModel;
                     if (dbSet.EntityInitializer.TableInitAttribute.ReadDataOnly == false)
                     {
                        // Lookup types are saved only when new (negative ID); existing lookup
                        // values are only referenced. Other entity types are saved whenever they
                        // are non-null.
                        if (relationshipEntity != null && (!CrudHelper.IsLookupValue(dbSet.EntityInitializer.Type) || (relationshipEntity.ID < 0)))
                        {
                           if (relationship.InputData.ForeignAttribute.Actions.HasFlag(ForeignAttribute.RelationalAction.UpdateForeign))
                           {
                              int id;
                              // Entities that save themselves do so here, and their ID is read
                              // back afterwards.
                              if ((relationshipEntity is IDatabaseEntity dbEntity))
                              {
                                 dbEntity.Save(transaction);
                                 id = relationshipEntity.ID;
                              }
                              else
                              {
                                 id = action.Invoke(relationshipEntity, dbSet, transaction);
                              }
                              relationshipEntity.ID = id;
                           }
                        }
                     }

                     hostColumnLinks.Add($"@{hostColumn.Name}");
                     // A null related entity yields ID 0. For example, an empty Customer
                     // relationship adds "@CustomerID", 0.
                     hostColumnLinks.Add(relationshipEntity?.ID ?? 0);
                  }
               }
               else
               {
                  // No set exists for the foreign type, so nothing can be saved. A link is added
                  // only when it points at an existing row (ID >= 0) or is empty; an unsaved
                  // entity's column is left out of the parameters.
                  if (relationship.RelData.HasForeignColumnsInHostTable)
                  {
                     if (relationship.RelData.ForeignInitializer.IsCompositeKey) throw new NotImplementedException();

                     var hostColumn = relationship.RelData.RelationshipColumns.First();

                     var relationshipEntity = relationship.GetRelationshipValue(item) as IEntityModel;

                     if (relationshipEntity == null || relationshipEntity.ID >= 0)
                     {
                        hostColumnLinks.Add($"@{hostColumn.Name}");
                        hostColumnLinks.Add(relationshipEntity?.ID ?? 0);
                     }
                  }
               }
            }
            currentLevel = currentLevel.BaseInitializer;
         }

         return hostColumnLinks;
      }

      /// <summary>
      /// Chooses the write for one related entity. Self-saving entities call Save and report their
      /// ID. Others are created when the ID is negative and updated otherwise. For example, ID -1
      /// returns the ID produced by Create, while ID 7 stays 7 after Update.
      /// </summary>
      private int CreateOrUpdate(IEntityModel iem, IDBSetInternal dbSet, DbTransaction transaction = null)
      {
         if (iem is IDatabaseEntity entity)
         {
            entity.Save(transaction);
            return iem.ID;
         }
         else
         {
            if (iem.ID < 0)
               return dbSet.Create(transaction, iem);
            else
            {
               dbSet.Update(transaction, iem);
               return iem.ID;
            }
         }
      }

      /// <summary>
      /// Looks the property up level by level; the most derived level that maps it wins. It throws
      /// only when no level maps it and enforceColumnPresence is true; otherwise it returns null.
      /// </summary>
      private ColumnAttribute FindColumnAttributeForPropertyInfo(PropertyInfo pi, bool enforceColumnPresence = true)
      {
         ColumnAttribute res = null;
         IEntityDBInitializer currentLevel = EntityInitializer;
         while (currentLevel != null)
         {
            if (currentLevel.ColumnAttributes.TryGetValue(pi, out res))
            {
               break;
            }
            currentLevel = currentLevel.BaseInitializer;
         }

         if (res == null & enforceColumnPresence)
            throw new DALInitializationException("Could not locate column attribute for " + pi.Name + " on " + typeof(TEntity).Name + " or one of it's base types", typeof(TEntity));

         return res;
      }

      private void ResolveDefinedJunctionTables(TEntity entity, DbTransaction transaction = null)
      {
         ResolveDefinedJunctionTables(entity, EntityInitializer, transaction);
      }

      /// <summary>
      /// Only the given initializer's DefinedJunctionTables are scanned, not those of its
      /// BaseInitializer.
      /// </summary>
      private void ResolveDefinedJunctionTables(TEntity entity, IEntityDBInitializer initializer, DbTransaction transaction = null)
      {
         foreach (var jtPair in initializer.DefinedJunctionTables)
         {
            // Finds the property marked with JunctionTableAttribute whose foreign type matches
            // this junction table's entity type. Its value must be an enumerable of IEntityModel.
            var pi = initializer.Type.GetRuntimeProperties().FirstOrDefault(rp => rp.GetCustomAttribute<JunctionTableAttribute>() != null && RelationshipResolver.GetForeignType(initializer.Type, rp) == jtPair.EntityDescriptor.Type);

            Type jtaType = null;
            IEntityDBInitializer subsetDefinition = null;

            jtaType = RelationshipResolver.GetForeignType(initializer.Type, pi);
            subsetDefinition = initializer.ManyToManyPropertyInitializers.First(init => init.Type == jtaType);

            // Builds a fresh set from the many-to-many initializer for that type and binds it to
            // the same storage context.
            var dbSet = EntityDBInitializer.CreateDBSet(ConnectionProvider, _LanguageProvider, subsetDefinition);
            dbSet.DBContext = DBContext;

            var taCollection = (IEnumerable)pi.GetValue(entity);
            foreach (IEntityModel taDefinition in taCollection)
            {
               // Only an ID of exactly -1 creates a row; any other ID, including other negative
               // values, goes to Update.
               if (taDefinition.ID == -1)
               {
                  ((IDBSetInternal)dbSet).Create(transaction, taDefinition);
               }
               else
               {
                  ((IDBSetInternal)dbSet).Update(transaction, taDefinition);
               }
            }
         }
      }

      /// <summary>
      /// The order of steps matters. Related entities are saved first so that their IDs can fill
      /// the host foreign-key columns. The host row is written next, and link rows are written
      /// last, when every ID is known.
      /// </summary>
      public virtual void Update(TEntity item, DbTransaction transaction = null)
      {
         List<IRelationshipResolver> linkCollectionDataAfter = new List<IRelationshipResolver>();
         List<object> parameters = ApplyActionToForeignRelationshipEntities(item, CreateOrUpdate, linkCollectionDataAfter, transaction);

         // Scalar column parameters are appended after the foreign-key pairs, giving one flat
         // name/value list for the update command.
         var originalParams = CrudHelper.ToParams(EntityInitializer, item, false);

         parameters.AddRange(originalParams);

         var command = _Queries.Update;

         var crudBuilder = _CrudBuilders.Where(cm => cm.Op == CrudOp.Update && cm.Term == QueryTerm.Command);

         // Each matching customizer receives the output of the previous one, and it may also
         // change the shared parameter list before it is converted to an array.
         foreach (var cb in crudBuilder)
         {
            command = cb.UpdateCustomization(command, parameters);
         }


         if (transaction != null)
            Inline.ExecuteNonQuery(transaction, command, parameters.ToArray());
         else
            Inline.ExecuteNonQuery(ConnectionProvider, command, parameters.ToArray());

         // Assumes the item implements IInstanceDataEntity whenever the helper reports custom
         // fields; otherwise the cast throws.
         if (CustomFields.HasCustomFields)
         {
            var instBase = (IInstanceDataEntity)item;

            if (CustomFields.Count > 0)
            {
               // Copies the host ID so that the custom-field row is updated for this entity.
               instBase.CustomData.ID = item.ID;
               CustomFields.CustomFieldsDBSet.Update((CustomFieldTableInstance)instBase.CustomData, transaction);
            }
         }

         foreach (var relnship in linkCollectionDataAfter)
         {
            // Only default junction tables are rewritten here; defined junction tables are handled
            // by ResolveDefinedJunctionTables.
            if (relnship.RelData.JunctionTable.IsDefaultJunctionTable)
               AddRelationshipsEntriesToJunctionTable(item, relnship, transaction);
         }

         ResolveDefinedJunctionTables(item, transaction);
      }

      /// <summary>
      /// Sets one column to the property's value on the entity for every row whose ID is in
      /// selectedIDs. The entity only supplies the value. It opens its own connections and takes no
      /// outer transaction.
      /// </summary>
      public void UpdateBatch(TEntity entity, PropertyDefinitionWrapper prop, IEnumerable<int> selectedIDs)
      {
         IEnumerable<object> parameters;
         string columnName;
         TableAttribute table;
         ColumnAttribute attribute = null;

         // Custom properties target the custom-field table, and their value is converted to its
         // database form first.
         if (prop.IsCustom)
         {
            parameters = new List<object>() { $"@{prop.CustomColumn.Name}", prop.CustomColumn.CustomType.ImitationTypeToDBColumnValue(prop.GetValue(entity)) };
            table = CustomFields.CustomFieldsDBSet.EntityInitializer.Table;
            columnName = prop.CustomColumn.Name;
            attribute = prop.CustomColumn.Attribute;
         }
         else
         {
            // Plain properties are resolved only on the entity's own initializer level.
            // LookupValue properties map to the host foreign-key column whose relationship hosts
            // the property.
            if (!typeof(LookupValue).GetTypeInfo().IsAssignableFrom(prop.PropertyInfo.PropertyType.GetTypeInfo()))
            {
               EntityInitializer.ColumnAttributes.TryGetValue(prop.PropertyInfo, out attribute);
            }
            else
            {
               foreach (var initRelSelector in EntityInitializer.RelationshipResolvers)
               {
                  if (initRelSelector.RelData.HasForeignColumnsInHostTable)
                  {
                     if (((RelationshipInputData)initRelSelector.InputData).IsPropertyHost(prop))
                     {
                        attribute = initRelSelector.RelData.RelationshipColumns.First();
                     }
                  }

                  if (attribute != null) break;
               }
               if (attribute == null) throw new InvalidConstraintException("Column must be found.");
            }


            if (typeof(LookupValue).GetTypeInfo().IsAssignableFrom(prop.PropertyInfo.PropertyType.GetTypeInfo()))
            {
               // Lookup properties write the lookup's ID, not the object.
               parameters = new List<object>()
               {
                  $"@{attribute.Name}",
                  ((LookupValue)prop.PropertyInfo.GetValue(entity)).ID
               };
            }
            else
            {
               parameters = CrudHelper.ToParam(prop.PropertyInfo, attribute, entity);
            }

            table = EntityInitializer.Table;
            columnName = attribute.Name;
         }

         // Any leftover procedure with this fixed name is dropped first, so the CREATE below does
         // not fail.
         var dropExistingStoredProcedure = $@"
         IF EXISTS (SELECT * FROM sys.objects WHERE object_id=OBJECT_ID(N'dbo.EntityMirrorBatchUpdate') AND TYPE IN(N'P', N'PC') )
                     BEGIN
                        DROP PROCEDURE [dbo].[EntityMirrorBatchUpdate];
                     END{Environment.NewLine}";

         //should not fail if already exists
         var createTableType = $@"IF TYPE_ID(N'dbo.IDList') IS NULL
                           BEGIN
                              CREATE TYPE dbo.IDList AS TABLE(ID INT);
                           END{Environment.NewLine}";

         // Declares the procedure parameter for the new value from the same column attribute. Its
         // name matches parameters.First(), which is the "@Column" name used in the SET clause.
         var updatedValueDefinition = _LanguageProvider.CreateParameterDefinition(attribute, null);


         var createStoredProcedure = $@"CREATE PROCEDURE [dbo].[EntityMirrorBatchUpdate]
                        @ids dbo.IDList READONLY,
                        {updatedValueDefinition}
                     AS
                     BEGIN
                        UPDATE [{table.Schema}].[{table.Name}] SET [{columnName}]={parameters.First()} 
                              FROM [{table.Schema}].[{table.Name}]
                              INNER JOIN @ids idList ON idList.ID=[{table.Schema}].[{table.Name}].ID;
                     END";

         // should be dropped after procedure completes
         var dropCreatedStoredProcedure = "DROP PROCEDURE [dbo].[EntityMirrorBatchUpdate];";

         // Mirrors dbo.IDList: one int column named ID, one row per selected ID. An empty list
         // gives an empty table, so no row matches the join.
         var table2 = new DataTable();
         table2.Columns.Add("ID", typeof(int));
         foreach (int selectedProp in selectedIDs)
         {
            DataRow row = table2.NewRow();
            row["ID"] = selectedProp;
            table2.Rows.Add(row);
         }


         // The type check and the drop are committed on their own connection before the procedure
         // is created on a second one.
         using (var conn = ConnectionProvider.CreateConnection())
         {
            conn.Open();

            using (var transaction = conn.BeginTransaction())
            {
               try
               {
                  Inline.ExecuteNonQuery(transaction, createTableType);
                  Inline.ExecuteNonQuery(transaction, dropExistingStoredProcedure);
                  transaction.Commit();
               }
               catch (Exception eserr)
               {
                  transaction.Rollback();
                  throw eserr;
               }
            }
         }

         using (var conn = ConnectionProvider.CreateConnection())
         {
            conn.Open();

            using (var transaction = conn.BeginTransaction())
            {
               try
               {
                  // CREATE PROCEDURE has to be the first statement in its batch, so it is sent as
                  // a separate command within the same transaction.
                  Inline.ExecuteNonQuery(transaction, createStoredProcedure);

                  using (var command = (SqlCommand)transaction.CreateCommand())
                  {
                     command.CommandType = System.Data.CommandType.StoredProcedure;

                     var parameter = command.CreateParameter();
                     parameter.ParameterName = "@ids";
                     parameter.Value = table2;
                     // The ID table travels as a table-valued parameter, which requires
                     // SqlDbType.Structured.
                     parameter.SqlDbType = System.Data.SqlDbType.Structured;
                     command.Parameters.Add(parameter);

                     Procs.ExecuteNonQuery(command, $"dbo.EntityMirrorBatchUpdate", parameters.ToArray());
                  }

                  // Dropping the procedure in the same transaction means a failure rolls back its
                  // creation too.
                  Inline.ExecuteNonQuery(transaction, dropCreatedStoredProcedure);
                  transaction.Commit();
                  return;
               }
               catch (Exception err)
               {
                  transaction.Rollback();
                  throw new Exception("Rolled back transaction.", err);
               }
            }
         }
      }

      /// <summary>
      /// Multiplies the mapped column in every row of the table, because the statement has no WHERE
      /// clause. For example, a factor of 1.5 turns 10 into 15. It throws when the property has no
      /// column mapping.
      /// </summary>
      public void UpdateFieldByScalingFactor(PropertyInfo scalePropertyInfo, decimal scalingFactor)
      {
         var attribute = this.FindColumnAttributeForPropertyInfo(scalePropertyInfo, true);
         var table = EntityInitializer.Table;
         string cmd_selectstring = "UPDATE " + table.Schema + "." + table.Name + " SET " + attribute.Name + "=" + attribute.Name + "*@Scale";
         Inline.ExecuteNonQuery(ConnectionProvider, cmd_selectstring, new object[] { "@Scale", scalingFactor });
      }
   }
}
