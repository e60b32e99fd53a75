/*
 * Models a relationship in which host and foreign rows are linked through a separate junction
 * table, so neither entity table gets a new column. Initialize gets the junction definition and
 * its queries from the inherited BuildJunction through BuildOneToMany, and stores them in
 * DefaultRelationshipData with an empty RelationshipColumns list. BuildJoin chains two joins
 * through the junction table. InstanceForeignRelationships hands loading to the foreign type's
 * DBSet, and AssignDataFromDataSet fills the host's collection property from junction rows in a
 * DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using DataColumn = System.Data.DataColumn;

namespace DALRINOR.Entity.Storage
{
   public class OneToManyJunctionTableStrategy : RelationshipTypeStrategy
   {
      public const string ATTRIBUTE_TAG = "3EE4C5BA-D44F-475A-AE7C-581A5B71D29C";

      protected override RelationshipTypeData CreateRelationshipData()
      {
         return new DefaultRelationshipData();
      }

      internal OneToManyJunctionTableStrategy()
      {
      }

      /// <summary>
      /// Calls BuildJunction with doesPrimaryHaveInversion set to true. BuildJunction returns the
      /// junction definition and also supplies the foreign initializer and the table queries.
      /// </summary>
      private static JunctionTableDefinition BuildOneToMany(IEntityDBInitializer entityInitializer, Type foreignRelationshipPropertyType, string relationshipName, TableAttribute customForeignTable, ISQLLanguageService languageService, out IEntityDBInitializer foreignInitializer, out RelationshipQueries queries)
      {
         bool doesPrimaryHaveInversion = true;

         JunctionTableDefinition junctionTable = BuildJunction(entityInitializer, foreignRelationshipPropertyType, relationshipName, doesPrimaryHaveInversion, customForeignTable, languageService, out foreignInitializer, out queries);

         return junctionTable;
      }

      public override string BuildInnerJoin(RelationshipResolver rel, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
      {
         return BuildJoin(rel, JoinType.Inner, foreignAlias, hostAlias, inverted, skipHostToJoinTable);
      }

      /// <summary>
      /// Builds two joins: the host key to the junction's PrimaryColumn, and the junction's
      /// ForeignColumn to the foreign key. The junction table gets no alias; the ON clauses refer
      /// to it as [table.Name].
      /// </summary>
      public override string BuildJoin(RelationshipResolver rel, JoinType joinType = JoinType.Inner, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
      {
         TableAttribute farTable = rel.ForeignInitializer.Table;
         ColumnAttribute farKeyCol = rel.ForeignInitializer.KeyPair.Value;
         TableAttribute hostTable = rel.InputData.HostInitializer.Table;

         string cloak = "";
         if (!foreignAlias.IsNullOrEmpty())
         {
            cloak = "AS " + foreignAlias;
            foreignAlias = "[" + foreignAlias + "]";
         }
         else
         {
            foreignAlias = rel.ForeignInitializer.TableKey;
         }

         string hostCloak = "";
         if (!hostAlias.IsNullOrEmpty())
         {
            hostCloak = "AS " + hostAlias;
            hostAlias = "[" + hostAlias + "]";
         }
         else
         {
            hostAlias = rel.InputData.HostInitializer.TableKey;
         }

         string joinText;

         switch (joinType)
         {
            case JoinType.Inner:
               joinText = "INNER JOIN ";
               break;
            case JoinType.LeftOuter:
               joinText = "LEFT OUTER JOIN ";
               break;
            default:
               throw new ArgumentOutOfRangeException("joinType", joinType, null);
         }

         TableAttribute table = rel.RelData.JunctionTable.Table;

         string sqlFarJoin = "";

         // Inverted starts from the foreign side: the junction is joined first, then the host. Not
         // inverted and without aliases, the output is "join <junction> ON
         // [Junc].[HostCol]=<host>.[HostKey]" followed by "join <foreign> ON
         // <foreign>.[FarKey]=[Junc].[ForeignCol]".
         if (inverted)
         {
            //farJoin = 'INNER JOIN [{{JunctionTable}}] ON [{{FarTable}}].[{{FarKeyName}}]=[{{JunctionTable}}].[{{FarJuncCol}}]'
            sqlFarJoin += joinText + " " + rel.RelData.JunctionTable.TableKey() + " ON " + foreignAlias + ".[" + farKeyCol.Name + "]=[" + table.Name + "].[" + rel.RelData.JunctionTable.ForeignColumn.Name + "]" + Environment.NewLine;
            if (!skipHostToJoinTable)
            {
               //hostJoin = 'INNER JOIN [{{HostTable}}] ON [{{JunctionTable}}].[{{HostJuncCol}}]=[{{HostTable}}].[{{HostKeyName}}]'
               sqlFarJoin += joinText + " " + rel.InputData.HostInitializer.TableKey + " " + hostCloak + " ON [" + table.Name + "].[" + rel.RelData.JunctionTable.PrimaryColumn.Name + "]=" + hostAlias + ".[" + rel.InputData.HostInitializer.KeyPair.Value.Name + "]" + Environment.NewLine;
            }
         }
         else
         {
            // With skipHostToJoinTable set, only the foreign join is emitted, so the junction
            // table must already be in the query.
            if (!skipHostToJoinTable)
            {
               //   hostJoin = 'INNER JOIN [{{JunctionTable}}] ON [{{JunctionTable}}].[{{HostJuncCol}}]=[{{HostTable}}].[{{HostKeyName}}]'
               sqlFarJoin += joinText + " " + rel.RelData.JunctionTable.TableKey() + " ON [" + table.Name + "].[" + rel.RelData.JunctionTable.PrimaryColumn.Name + "]=" + hostAlias + ".[" + rel.InputData.HostInitializer.KeyPair.Value.Name + "]" + Environment.NewLine;
            }

            //farJoin = 'INNER JOIN [{{FarTable}}] ON [{{FarTable}}].[{{FarKeyName}}]=[{{JunctionTable}}].[{{FarJuncCol}}]'
            sqlFarJoin += joinText + " " + rel.ForeignInitializer.TableKey + " " + cloak + " ON " + foreignAlias + ".[" + farKeyCol.Name + "]=[" + table.Name + "].[" + rel.RelData.JunctionTable.ForeignColumn.Name + "]" + Environment.NewLine;

         }

         return sqlFarJoin;

      }

      public override string BuildLeftOuterJoin(RelationshipResolver rel, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
      {
         return BuildJoin(rel, JoinType.LeftOuter, foreignAlias, hostAlias, inverted, skipHostToJoinTable);
      }


      public override bool DoesHostHaveRelationshipToForeignValue(RelationshipResolver rel, IDBConnectionProvider connectionProvider, IEntityModel foreignEntity)
      {
         throw new NotImplementedException();
      }


      /// <summary>
      /// No IsCollection check is made here, so collection properties are accepted.
      /// </summary>
      public override RelationshipTypeData Initialize(IRelationshipInputData inputData)
      {
         return this.Initialize(inputData.HostInitializer, inputData.ForeignRelationshipPropertyType, inputData.ForeignAttribute,
                inputData.CustomTableAttribute, inputData.RelationshipName);
      }

      /// <summary>
      /// The returned data has no relationship columns in either entity table; the link lives
      /// entirely in JunctionTable.
      /// </summary>
      public override RelationshipTypeData Initialize(IEntityDBInitializer entityInitializer, Type foreignRelationshipPropertyType, ForeignAttribute foreignAttribute,
          TableAttribute customForeignTable, string relationshipName)
      {

         IEntityDBInitializer foreignInitializer;
         RelationshipQueries queries;
         JunctionTableDefinition junctionTable = BuildOneToMany(entityInitializer, foreignRelationshipPropertyType, relationshipName, customForeignTable, entityInitializer.LanguageService, out foreignInitializer, out queries);

         var hasForeignColumnsInHostTable = false;
         var hasHostColumnsInForeignTable = false;
         var hasJunctionTable = true;

         DefaultRelationshipData relationshipData = new DefaultRelationshipData()
         {
            RelationshipColumns = new List<ColumnAttribute>(),
            Queries = queries,
            HasForeignColumnsInHostTable = hasForeignColumnsInHostTable,
            HasHostColumnsInForeignTable = hasHostColumnsInForeignTable,
            HasJunctionTable = hasJunctionTable,
            JunctionTable = junctionTable,
            ForeignInitializer = foreignInitializer
         };

         return relationshipData;
      }

      /// <summary>
      /// Reads junction rows from the DataSet table named by the junction's EntityDescriptor and
      /// keeps the pairs whose host ID equals this entity's ID. Each matching foreign object is
      /// added to the host's collection through its runtime Add method. First throws
      /// InvalidOperationException if a junction row names a foreign ID missing from
      /// foreignObjects. The int casts require both junction columns to hold non-null ints.
      /// </summary>
      public override void AssignDataFromDataSet(RelationshipResolver relationshipResolver, IEntityModel hostEntity, DataRow hostEntityDataRow, DataSet dataSet, IEnumerable<object> foreignObjects)
      {
         JunctionTableDefinition junctionTableDef = relationshipResolver.RelData.JunctionTable;
         string junctionDataSetTableName = junctionTableDef.EntityDescriptor.DataSetTableName;
         DataTable junctionDataSetTable = dataSet.Tables[junctionDataSetTableName];

         // The query is lazy: rows are converted and filtered only as the foreach below walks
         // them.
         IEnumerable<JunctionPair<int, int>> junctionTableEntriesForThisEntityResolver = junctionDataSetTable.Rows.Cast<DataRow>().
             Select(dr => { return new JunctionPair<int, int>((int)dr[junctionTableDef.PrimaryColumn.Name], (int)dr[junctionTableDef.ForeignColumn.Name]); }).
             Where(junc => junc.HostID == hostEntity.ID);

         foreach (var juncEntry in junctionTableEntriesForThisEntityResolver)
         {
            var foreignObject = foreignObjects.First(obj => ((IEntityModel)obj).ID == juncEntry.ForeignID);

            // The collection must already exist on the host entity, because items are added to it
            // and no new collection is assigned.
            var relationshipObject = relationshipResolver.GetRelationshipValue(hostEntity);
            // Uses the first runtime method named Add, whichever overload reflection returns
            // first.
            var addMethod = relationshipObject.GetType().GetRuntimeMethods().First(m => m.Name == "Add");
            addMethod.Invoke(relationshipObject, new[] { foreignObject });
         }
      }

      public override string ToString(RelationshipResolver rel)
      {

         string hostName = rel.InputData.HostInitializer.TableKey;

         string foreignName = rel.ForeignInitializer.TableKey;

         string separator = " => ";

         // The junction table sits between the two names, for example "<host> =>
         // [dbo].[OrderCustomer] => <foreign>".
         separator = " => [" + rel.RelData.JunctionTable.Table.Schema + "].[" + rel.RelData.JunctionTable.Table.Name + "] => ";

         return hostName + separator + foreignName;
      }
      /// <summary>
      /// Forwards to the newer overload with a null recursion shield.
      /// </summary>
      [Obsolete]
      public override Dictionary<int, List<object>> InstanceForeignRelationships(RelationshipResolver rel, IStorageContext dbContext, bool populateAdditionalCollections, DbTransaction transaction, int id)
      {
         return InstanceForeignRelationships(rel, dbContext, populateAdditionalCollections, null, transaction, id);
      }

      /// <summary>
      /// Looks up the DBSet for the foreign property type and lets it build the map from host ID to
      /// a list of foreign entities through the junction table. If no DBSet is found,
      /// NotImplementedException is thrown naming both types.
      /// </summary>
      public override Dictionary<int, List<object>> InstanceForeignRelationships(RelationshipResolver rel, IStorageContext dbContext, bool populateAdditionalCollections, IRelationshipRecursionShield recursionShield, DbTransaction transaction, int id)
      {
         Dictionary<int, List<object>> hostToForeignDictionary = new Dictionary<int, List<object>>();

         IDBSetInternal dbSet = dbContext.GetDBSetInternal(rel.InputData.ForeignRelationshipPropertyType, rel.ForeignInitializer);

         if (dbSet == null)
         {
            throw new NotImplementedException("Failed to find DBSet for: " + rel.InputData.ForeignRelationshipPropertyType.FullName + " on initializer " + rel.ForeignInitializer.Type.FullName);
         }

         hostToForeignDictionary = dbSet.InstantiateForeignCollectionEntities(rel.RelData.JunctionTable, recursionShield, populateAdditionalCollections, transaction, id);

         return hostToForeignDictionary;
      }

      /// <summary>
      /// Adds nothing to the host insert, because this relationship keeps no column in the host
      /// table; RelationshipColumns is empty.
      /// </summary>
      public override void AppendForeignInsertQueryElementsToHostInsert(
         RelationshipResolver resolver, IDatabaseEntity model, ref string insertColNames, ref string insertColValues, List<object> tempParms, List<string> addedCols,
         ref int paramCount)
      {
      }
   }
}
