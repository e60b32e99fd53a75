namespace DALRINOR.Entity.Storage
{
    using DALRINOR.Common.DB.PCL;
    using DALRINOR.Common.Extensions.PCL;
    using DALRINOR.Common.PCL;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    public class ManyToManyStrategy : RelationshipTypeStrategy
    {
        public const string ATTRIBUTE_TAG = "7C6DE3D7-267D-46AC-9A69-B996BFCE70B7";

        internal ManyToManyStrategy()
        {
        }

        /// <summary>
        /// A many-to-many link is always built as a junction with the one-to-one flag off; the
        /// foreign initializer and queries come back through the out parameters.
        /// </summary>
        private static JunctionTableDefinition BuildManyToMany(
            IEntityDBInitializer entityInitializer,
            Type foreignRelationshipPropertyType,
            TableAttribute customForeignTable,
            ISQLLanguageService languageService,
            string relationshipName,
            out IEntityDBInitializer foreignInitializer,
            out RelationshipQueries queries)
        {
            var isOneToOneRelationship = false;

            return BuildJunction(
                entityInitializer,
                foreignRelationshipPropertyType,
                relationshipName,
                isOneToOneRelationship,
                customForeignTable,
                languageService,
                out foreignInitializer,
                out queries);
        }

        protected override RelationshipTypeData CreateRelationshipData()
        {
            return new DefaultRelationshipData();
        }

        /// <summary>
        /// Builds a inner join string with the provided parameters
        /// 'inverted' handles the absence/presence of the "[dbo].[BlogToTag] AS BlogTag" alias as well
        /// as the on clause: ON " + hostAlias + ".[ID] =[BlogTag].[BlogId]"
        ///Handles manytomany relationship joins
        /// </summary>
        /// <seealso cref="BuildJoin"/>
        /// <param name="rel"></param>
        /// <param name="foreignAlias">Provides a custom query alias name to be used for the foreign entity table(aka Tag)</param>
        /// <param name="hostAlias">Provides a custom query alias name to be used for the host entity table(aka Blog)</param>
        /// <param name="inverted">Effects the table join order, if Relationship R&lt;Blog, Tag&gt; is inverted then is appears as R&lt;Tag, Blog&gt;</param>
        /// <param name="skipHostToJoinTable">For complex queries this will not write:"[dbo].[Item] AS Item LEFT OUTER JOIN [dbo].[ItemToMaterialLookups] AS [ItemToMaterialLookups] ON " + hostAlias + ".[ID] =[ItemToMaterialLookups].[ItemId]" + Environment.NewLine;</param>
        /// <returns></returns>
        public override string BuildInnerJoin(RelationshipResolver rel, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
        {
            return BuildJoin(rel, JoinType.InnerJoin, foreignAlias, hostAlias, inverted, skipHostToJoinTable);
        }

        public override string BuildJoin(RelationshipResolver rel, JoinType joinType = JoinType.InnerJoin, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
        {
            TableAttribute foreignTableAtt = rel.ForeignInitializer.Table;
            ColumnAttribute foreignColumn = rel.ForeignInitializer.KeyPair.Value;

            TableAttribute hostTableAtt = rel.InputData.HostInitializer.Table;

            String foreignAlias_AsStatement = String.Empty;
            // A given alias is used bare after AS but bracketed in the ON clause; for example
            // "Tag" yields "AS Tag" and "[Tag].[ID]". When no alias is given, the table key is
            // used on both sides.
            if (!foreignAlias.IsNullOrEmpty())
            {
                foreignAlias_AsStatement = "AS " + foreignAlias;
                foreignAlias = "[" + foreignAlias + "]";
            }
            else
            {
                foreignAlias = rel.ForeignInitializer.TableKey;
            }

            String hostAlias_AsStatement = String.Empty;
            if (!hostAlias.IsNullOrEmpty())
            {
                hostAlias_AsStatement = "AS " + hostAlias;
                hostAlias = "[" + hostAlias + "]";
            }
            else
            {
                hostAlias = rel.InputData.HostInitializer.TableKey;
            }

            String joinType_s = String.Empty;
            // Only inner and left outer joins are supported; any other JoinType value throws
            // ArgumentOutOfRangeException.
            switch (joinType)
            {
                case JoinType.InnerJoin:
                    joinType_s = "INNER JOIN ";
                    break;
                case JoinType.LeftOuterJoin:
                    joinType_s = "LEFT OUTER JOIN ";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(joinType), joinType, null);
            }
            TableAttribute junctionTableAtt = rel.RelData.JunctionTable.Table;

            var result = String.Empty;
            // Inverted output joins the junction table off the foreign alias first and then the
            // host table, so the foreign table must already stand in the FROM clause; the plain
            // branch assumes the host is already there.
            if (inverted)

            {
                // Only the host table gets an AS clause in this branch; the foreign table is
                // referenced by alias but never introduced here, so the caller must have declared
                // it under that alias.
                result += joinType_s + " " + rel.RelData.JunctionTable.TableKey() + " ON " + foreignAlias + ".[" + foreignColumn.Name + "]=[" + junctionTableAtt.Name + "].[" +
                          rel.RelData.JunctionTable.ForeignColumn.Name + "]" + Environment.NewLine;
                // With skipHostToJoinTable set, only the link from the foreign table to the
                // junction table is written and the host join is left to the caller.
                if (!skipHostToJoinTable)
                {
                    result += joinType_s + " " + rel.InputData.HostInitializer.TableKey +" " +hostAlias_AsStatement+ " ON [" + junctionTableAtt.Name + "].[" +
                              rel.RelData.JunctionTable.PrimaryColumn.Name + "]=" + hostAlias + ".[" + rel.InputData.HostInitializer.KeyPair.Value.Name + "]" + Environment.NewLine;
                }
            }
            else
            {
                // Skipping leaves just the foreign join, so the junction table must already be
                // joined elsewhere under its own name, since the ON clause refers to it by name.
                if (!skipHostToJoinTable)
                {
                    result += joinType_s + " " + rel.RelData.JunctionTable.TableKey() + " ON [" + junctionTableAtt.Name + "].[" +
                              rel.RelData.JunctionTable.PrimaryColumn.Name + "]=" + hostAlias + ".[" + rel.InputData.HostInitializer.KeyPair.Value.Name + "]" + Environment.NewLine;
                }

                // The ON clauses use the bare junction table name in brackets, so TableKey() must
                // not add a different alias for the junction table.
                result += joinType_s +" "+ rel.ForeignInitializer.TableKey + " " + foreignAlias_AsStatement +  " ON " + foreignAlias + ".[" + foreignColumn.Name + "]=[" + junctionTableAtt.Name + "].[" +
                          rel.RelData.JunctionTable.ForeignColumn.Name + "]" + Environment.NewLine;
            }

            return result;
        }

        /// <summary>
        /// Builds the 'LEFT OUTER JOIN' portion of a sql expression for a manytomany '(m:n)' relationship.
        /// <remarks>Given entity: Blogs and Tags with an assumed many-to-many relationship this method
        /// creates the joins between the host table, the junction table and the foreign table.
        /// The join is made based on the foreign entity key.</remarks>
        /// </summary>
        /// <seealso cref="BuildJoin"/>
        ///  <param name="rel"></param>
        /// <param name="foreignAlias"></param>
        /// <param name="hostAlias">The caller provided host alias name to be used to overwrite the host names,
        /// otherwise the host table key is used.</param>
        /// <param name="inverted">Effects the table join order, if Relationship R&lt;Blog, Tag&gt; is inverted then is appears as R&lt;Tag, Blog&gt;</param>
        /// <param name="skipHostToJoinTable">For complex queries this will not write:"[dbo].[Item] AS Item LEFT OUTER JOIN [dbo].[ItemToMaterialLookups] AS [ItemToMaterialLookups] ON " + hostAlias + ".[ID] =[ItemToMaterialLookups].[ItemId]" + Environment.NewLine;</param>
        /// <returns>The LEFT OUTER JOIN clauses for the junction table and the foreign table.</returns>
        public override string BuildLeftOuterJoin(RelationshipResolver rel, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
        {
            return BuildJoin(rel, JoinType.LeftOuterJoin, foreignAlias, hostAlias, inverted, skipHostToJoinTable);
        }

        public override bool DoesHostHaveRelationshipToForeignValue(RelationshipResolver rel, IDBConnectionProvider connectionProvider, IEntityModel foreignEntity)
        {
            throw new NotImplementedException();
        }

        public override RelationshipTypeData Initialize(IRelationshipInputData inputData)
        {
            return Initialize(
                inputData.HostInitializer,
                inputData.ForeignRelationshipPropertyType,
                inputData.ForeignAttribute,
                inputData.CustomTableAttribute,
                inputData.RelationshipName);
        }

        /// <summary>
        /// The description always reports a junction table and no link columns in either the host
        /// or the foreign table, so the data from BuildManyToMany fully describes the link.
        /// </summary>
        public override RelationshipTypeData Initialize(
            IEntityDBInitializer entityInitializer,
            Type foreignRelationshipPropertyType,
            ForeignAttribute foreignAttribute,
            TableAttribute customForeignTable,
            string relationshipName)
        {
            var queries = default(RelationshipQueries);
            var foreignInitializer = default(IEntityDBInitializer);

            var junctionTableDef = BuildManyToMany(
                entityInitializer,
                foreignRelationshipPropertyType,
                customForeignTable,
                entityInitializer.LanguageService,
                relationshipName,
                out foreignInitializer,
                out queries);


            var hasForeignColumnsInHostTable = false;
            var hasHostColumnsInForeignTable = false;
            var hasJunctionTable = true;

            var junctionTable = junctionTableDef;


            var result = new DefaultRelationshipData()
            {
                Queries = queries,
                HasForeignColumnsInHostTable = hasForeignColumnsInHostTable,
                HasHostColumnsInForeignTable = hasHostColumnsInForeignTable,
                HasJunctionTable = hasJunctionTable,
                JunctionTable = junctionTable,
                ForeignInitializer = foreignInitializer,
            };
            // The list is empty because the link columns live only in the junction table.
            result.RelationshipColumns = new List<ColumnAttribute>();

            return result;
        }


        /// <summary>
        /// ToString()'s after this relationship's Initialize(...) call
        /// </summary>
        /// <remarks>After initialization this method be quite effecticent in producing a map of this relationship</remarks>
        /// <returns>HostTableKey => [JunctionSchema].[JunctionTable] => ForeignTableKey</returns>
        public override String ToString(RelationshipResolver res)
        {
            String hostName = res.InputData.HostInitializer.TableKey;
            String foreignName = res.ForeignInitializer.TableKey;

            String left = " => ";

            // This assignment replaces the initial separator, so the output always has the form
            // host => [schema].[junction] => foreign; for example [dbo].[Blog] =>
            // [dbo].[BlogToTag] => [dbo].[Tag].
            left = " => [" + res.RelData.JunctionTable.Table.Schema + "].[" +
                    res.RelData.JunctionTable.Table.Name + "] => ";

            return
                hostName + left +
                foreignName;
        }

        [Obsolete]
        public override Dictionary<int, List<Object>> InstanceForeignRelationships(RelationshipResolver rel, IStorageContext dbContext, bool populateAdditionalCollections, DbTransaction transaction, int id)
        {
            // The obsolete overload passes a null recursion shield through to the newer overload.
            return InstanceForeignRelationships(rel, dbContext, populateAdditionalCollections, null, transaction, id);
        }

        /// <summary>
        /// Populates the foreign objects with TableDataModels
        /// </summary>
        /// <param name="rel"></param>
        /// <param name="dbContext"></param>
        /// <param name="populateAdditionalCollections"></param>
        /// <param name="id"></param>
        /// <returns>Dictionary&lt;int, List&lt;Object&gt;  &gt; (HostID, List&lt;ForeignTableDataModels&gt;)</returns>
        public override Dictionary<Int32, List<Object>> InstanceForeignRelationships(RelationshipResolver rel, IStorageContext dbContext, bool populateAdditionalCollections,
            IRelationshipRecursionShield recursionShield, DbTransaction transaction, int id)
        {
            var results = new Dictionary<Int32, List<Object>>();

            IDBSetInternal foreignDbSetInternal = dbContext.GetDBSetInternal(rel.InputData.ForeignRelationshipPropertyType, rel.ForeignInitializer);

            // No DBSet registered for the foreign property type is treated as an error rather than
            // an empty result.
            if (foreignDbSetInternal == null)
                throw new NotImplementedException("Failed to find DBSet for: " + rel.InputData.ForeignRelationshipPropertyType.FullName + " on initializer " + rel.ForeignInitializer.Type.FullName);


            // Loading is handed to the foreign set, which uses the junction definition; the result
            // maps each host ID to its foreign entities.
            results = foreignDbSetInternal.InstantiateForeignCollectionEntities(rel.RelData.JunctionTable, populateAdditionalCollections, transaction, id);
            return results;
        }

        public override void AssignDataFromDataSet(RelationshipResolver relationshipResolver, IEntityModel hostEntity, DataRow hostEntityDataRow, DataSet dataSet, IEnumerable<object> foreignObjects)
        {
            var junctionTableDef = relationshipResolver.RelData.JunctionTable;

            var junctionTableName = junctionTableDef.EntityDescriptor.DataSetTableName;

            // The junction rows are looked up by the descriptor's data set table name, so the data
            // set must already hold a table under that name; otherwise the Rows access throws.
            var junctionTable = dataSet.Tables[junctionTableName];

            // Only junction rows whose host column equals this host's ID are used; the host and
            // foreign columns are cast straight to Int32, so each value in them must be a non-null
            // boxed int or the cast throws.
            var potentialJuncRows = junctionTable.Rows
                .Cast<DataRow>()
                .Select(dr => new
                {
                    HostID = (Int32)dr[junctionTableDef.PrimaryColumn.Name],
                    ForeignID = (Int32)dr[junctionTableDef.ForeignColumn.Name],
                })
                .Where(junc => junc.HostID == hostEntity.ID);

            foreach (var juncEntry in potentialJuncRows)
            {
                // First throws when no loaded foreign object has the linked ID, so every foreign
                // ID named in the junction rows for this host must be present in foreignObjects.
                var foreignEntity = foreignObjects.First(obj => ((IEntityModel)obj).ID == juncEntry.ForeignID);
                // The collection is fetched again on each pass; the returned value must be
                // non-null, or the GetType call on the next line throws.
                var foreignList = relationshipResolver.GetRelationshipValue(hostEntity);

                // Add is found by name through reflection, so the collection type must expose a
                // runtime method named Add; when several overloads exist, the first match is
                // taken.
                var foreignListAddMethod = foreignList.GetType().GetRuntimeMethods().First(m => m.Name == nameof(IList.Add));
                foreignListAddMethod.Invoke(foreignList, new[] { foreignEntity });
            }
        }

        public override void AppendForeignInsertQueryElementsToHostInsert(RelationshipResolver resolver, IDatabaseEntity model, ref String insertColNames, ref String insertColValues, List<Object> tempParms, List<String> addedCols, ref int paramCount)
        {
        }
    }
}
