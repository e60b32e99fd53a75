/*
 * Maps a one-to-one relationship in which the host table holds an int link column storing the
 * foreign row's ID. Initialize calls BuildOneToOne, which names the column, makes sure the foreign
 * initializer is initialized, and builds guarded setup and teardown SQL that add or drop the
 * column and its foreign key. On insert, AppendForeignInsertQueryElementsToHostInsert writes the
 * linked object's ID, or a default, as a parameter. On load, AssignDataFromDataSet reads that
 * column from the host row and picks the foreign object with the same ID.
 * InstanceForeignRelationships returns an empty dictionary and queries nothing.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Data;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Entity.Storage;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using static DALRINOR.Common.DB.PCL.DALUtils;

namespace DALRINOR.Entity.Storage
{
    public class OneToOneIDInHostStrategy : RelationshipTypeStrategy
    {
        public const string ATTRIBUTE_TAG = "0B2D4AC0-A80A-4F9D-A73F-384EF983C20E";
        #region Initializers And Factories

        /// <summary>
        /// Returns the same DefaultRelationshipData type that Initialize fills in.
        /// </summary>
        protected override RelationshipTypeData CreateRelationshipData()
        {
            return new DefaultRelationshipData();
        }

        internal OneToOneIDInHostStrategy() { }
        #endregion
        /// <summary>
        /// Without a configured column name, the link column is the relationship name plus "ID".
        /// Relationship "Owner" gives an int column "OwnerID".
        /// </summary>
        private static ColumnAttribute BuildOneToOne(IEntityDBInitializer entityInitializer, Type foreignRelationshipPropertyType, string relationshipName, ForeignAttribute foreignAttribute, TableAttribute customForeignTable, ISQLLanguageService languageService, out IEntityDBInitializer foreignInitializer, out RelationshipQueries queries)
        {
            TableAttribute tableAttribute = entityInitializer.Table;
            ColumnAttribute dataColumnAttribute = entityInitializer.KeyPair.Value;

            ColumnAttribute columnAttribute;
            if (foreignAttribute.OneToOneForeignColumnName.IsNullOrEmpty())
            {
                columnAttribute = new ColumnAttribute(relationshipName + "ID", SqlDbType.Int);
            }
            else
            {
                columnAttribute = new ColumnAttribute(foreignAttribute.OneToOneForeignColumnName, SqlDbType.Int);
            }

            foreignInitializer = EntityDBInitializer.GetOrCreate(foreignRelationshipPropertyType, languageService, null, customForeignTable);

            // The foreign initializer is initialized only when it is neither initializing nor
            // done. This avoids re-entering it, and its key column and table are read right after.
            if((!foreignInitializer.IsInitializing) && !foreignInitializer.IsInitialized)
            {
                // Do no try to initialize if it is initializing! 
                foreignInitializer.EnsureInitialized(); // ensures table initialized before making link! :)
            }

            var foreignKeyAttribute = foreignInitializer.KeyPair.Value;
            var foreignTableAttribute = foreignInitializer.Table;

            var columnDef = languageService.CreateColumnDefinition(columnAttribute, (System.Reflection.PropertyInfo)null);

            // SQL Server refuses to drop a column bound to a default constraint, so teardown drops
            // that constraint first.
            var cascadeDeleteEnableStr = languageService.DropDefaultConstraintOnColumn(tableAttribute, columnAttribute);
            var setup = entityInitializer.LanguageService.CreateAlterTableAddColumn(tableAttribute, columnAttribute, CustomTypeHelper.GetDefaultValue(columnAttribute.Type), false);
            var teardown = "BEGIN\r\n" +
                       "                                       " + cascadeDeleteEnableStr + "\r\n" +
                       "                                       ALTER TABLE [" + tableAttribute.Schema + "].[" + tableAttribute.Name + "] DROP COLUMN " + columnAttribute.Name + "\r\n" +
                       "                                    END";


            // Consider host dbo.Car, column OwnerID and foreign dbo.Person with key ID. The hash
            // is "dbo_Car_OwnerID_ForeignRelationship_dbo_Person_ID".
            var hash = tableAttribute.Schema + "_" + tableAttribute.Name + "_" + columnAttribute.Name + "_ForeignRelationship_" + foreignTableAttribute.Schema + "_" + foreignTableAttribute.Name + "_" + foreignKeyAttribute.Name;
            var foreignKeyRefName = "FK_" + tableAttribute.Schema + "_" + tableAttribute.Name + "_" + columnAttribute.Name + "_References_" + foreignTableAttribute.Schema + "_" + foreignTableAttribute.Name + "_" + foreignKeyAttribute.Name;
            // The name is shortened in up to two steps to stay within SQL Server's 128-character
            // identifier limit. The first step drops the schemas and turns "_References_" into
            // "_Ref_", and the second keeps only three characters of the foreign table name.
            if (foreignKeyRefName.Length > 128)
            {
                foreignKeyRefName = "FK_" + tableAttribute.Name + "_" + columnAttribute.Name + "_Ref_" + foreignTableAttribute.Name + "_" + foreignKeyAttribute.Name;
            }

            if (foreignKeyRefName.Length > 128)
            {
                foreignKeyRefName = "FK_" + tableAttribute.Name + "_" + columnAttribute.Name + "_Ref_" + foreignTableAttribute.Name.Substring(0, 3) + "_" + foreignKeyAttribute.Name;
            }
            if (foreignKeyRefName.Length > 128)
            {
                // Initialization stops here if even the shortest form is longer than 128
                // characters.
                throw new Exception("Foreign key '" + foreignKeyRefName + "' length too long.");
            }

            string strForeignTeardown;
            string strDropFK; string strAlterAddFK;
            // Builds the constraint from the host link column to the foreign key column. The first
            // output goes into teardown ahead of the column drop, and the last two are passed to
            // RelationshipQueries.
            var strForeignKeyName = languageService.CreateForeignKey(tableAttribute, columnAttribute, foreignTableAttribute, foreignKeyAttribute, false, out strForeignTeardown, out foreignKeyRefName, out strDropFK, out strAlterAddFK);

            var strSetup = setup + Environment.NewLine;
            // The foreign key statement joins setup only when the attribute asks for it.
            if(foreignAttribute.CreateForeignKey)
            {
                strSetup += strForeignKeyName;
            }

            // Setup runs only when the host table lacks the column, so it can be applied
            // repeatedly.
            strSetup = "IF NOT EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + tableAttribute.Schema + "' AND Table_Name='" + tableAttribute.Name + "' AND Column_Name='" + columnAttribute.Name + "')\r\n" +
                       "                                    BEGIN\r\n" +
                       "                                       " + strSetup + "\r\n" +
                       "                                    END";

            // The foreign key teardown precedes the constraint and column drops. The whole block
            // is guarded so it does nothing once the column is gone.
            var strTeardown = strForeignTeardown + Environment.NewLine + teardown;

            strTeardown = "IF EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + tableAttribute.Schema + "' AND Table_Name='" + tableAttribute.Name + "' AND Column_Name='" + columnAttribute.Name + "')\r\n" +
                          "                                    BEGIN\r\n" +
                          "                                       " + strTeardown + "\r\n" +
                          "                                    END";

            // This form takes teardown, setup, hash and then the two foreign key statements, not
            // the exists queries that the foreign-side strategy passes.
            queries = new RelationshipQueries(strTeardown,
                                              strSetup,
                                              hash,
                                              strDropFK,
                                              strAlterAddFK
                                             );

            return columnAttribute;
        }

        public override string BuildInnerJoin(RelationshipResolver rel, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
        {
            return BuildJoin(rel, JoinType.InnerJoin, foreignAlias, hostAlias, inverted, skipHostToJoinTable);
        }

        /// <summary>
        /// ON compares the foreign key column with the host link column. With host alias "c" and no
        /// foreign alias, the result is "&lt;join&gt; &lt;foreign table key&gt;  ON &lt;foreign
        /// table key&gt;.[ID]=[c].[OwnerID]". Inverted joins name the host table instead.
        /// </summary>
        public override string BuildJoin(RelationshipResolver rel, JoinType joinType = JoinType.InnerJoin, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
        {
            var foreignTable = rel.ForeignInitializer.Table;
            var foreignAttr = rel.ForeignInitializer.KeyPair.Value;
            var hostTable = rel.InputData.HostInitializer.Table;

            string foreignAliasStr = "";
            if (!foreignAlias.IsNullOrEmpty())
            {
                foreignAliasStr = "AS " + foreignAlias;
                foreignAlias = "[" + foreignAlias + "]";
            }
            else
            {
                foreignAlias = rel.ForeignInitializer.TableKey;
            }

            string hostAliasStr = "";
            if (!hostAlias.IsNullOrEmpty())
            {
                hostAliasStr = "AS " + hostAlias;
                hostAlias = "[" + hostAlias + "]";
            }
            else
            {
                hostAlias = rel.InputData.HostInitializer.TableKey;
            }

            string joinName = "";
            switch(joinType)
            {
                case JoinType.InnerJoin: joinName = "INNER JOIN ";break;
                case JoinType.LeftOuterJoin: joinName = "LEFT OUTER JOIN ";break;
                // Only inner and left outer joins are built. Other JoinType values throw
                // ArgumentOutOfRangeException.
                default: throw new ArgumentOutOfRangeException("joinType", joinType, null);
            }

            var strJoin = foreignAlias + ".[" + foreignAttr.Name + "]=" + hostAlias + ".[" + rel.RelData.RelationshipColumns.First().Name + "]" + Environment.NewLine;

            if (inverted)
            {
                var joinInverted = joinName + " " + rel.InputData.HostInitializer.TableKey + " " + hostAliasStr + " ON " + strJoin;
                return joinInverted;
            }
            else
            {
                var join = joinName + " " + rel.ForeignInitializer.TableKey + " " + foreignAliasStr + " ON " + strJoin;
                return join;
            }
        }

        public override string BuildLeftOuterJoin(RelationshipResolver rel, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
        {
            return BuildJoin(rel, JoinType.LeftOuterJoin, foreignAlias, hostAlias, inverted, skipHostToJoinTable);
        }

        public override bool DoesHostHaveRelationshipToForeignValue(RelationshipResolver rel, IDBConnectionProvider connectionProvider, IEntityModel foreignEntity)
        {
            var colAttr = rel.RelData.RelationshipColumns.First();
            var foreignKeyAttr = rel.ForeignInitializer.KeyPair.Key;
            var foreignKeyValue = foreignKeyAttr.GetValue(foreignEntity);
            var hostTableName = rel.InputData.HostInitializer.TableKey;

            // Counts host rows whose link column equals the foreign entity's key. With key 12 and
            // two host rows holding 12, the count is 2 and the method returns true.
            var sqlCommand = "SELECT COUNT(" + colAttr.Name + ") FROM " + hostTableName + " WHERE [" + colAttr.Name + "]=@val";

            var count = Inline.GetScalar(connectionProvider, sqlCommand, "@val", foreignKeyValue);
        
            // The scalar is parsed from its string form, so only an integer result is accepted.
            var countInt = int.Parse(count.ToString());
        
            return countInt != 0;
        }
        /// <summary>
        /// Produces "&lt;host table key&gt;-&lt;link column&gt; =&gt; &lt;foreign table key&gt;",
        /// placing the column next to the host table that owns it.
        /// </summary>
        public override string ToString(RelationshipResolver rel)
        {
            var hostStr = rel.InputData.HostInitializer.TableKey;
            var foreignStr = rel.ForeignInitializer.TableKey;

            string arrowStr = " => ";
            hostStr = hostStr + "-" + rel.RelData.RelationshipColumns.First().Name;

            return hostStr + arrowStr + foreignStr;
        }

        public override void AppendForeignInsertQueryElementsToHostInsert(RelationshipResolver resolver, IDatabaseEntity model, ref string insertColNames, ref string insertColValues, List<object> tempParms, List<string> addedCols, ref int paramCount)
        {
            // Foreign initializers with composite keys throw NotImplementedException.
            if (resolver.RelData.ForeignInitializer.IsCompositeKey)
            {
                throw new NotImplementedException("Composite keys are not yet supported by Entity Mirror");
            }
            else
            {
                var col = resolver.RelData.RelationshipColumns.First();
                // An unset relationship value stores the column type's default value.
                var otherModel = (IDatabaseEntity)resolver.GetRelationshipValue(model);
                object val = otherModel == null ? CustomTypeHelper.GetDefaultValue(col.Type) : otherModel.ID;
            
                var theStr = String.Format("{0}{1}", col.Name, paramCount);

                addedCols.Add(col.Name);

                insertColNames += col.Name + ", ";
                insertColValues += "@" + theStr + ", ";


                tempParms.Add("@" + theStr);
                tempParms.Add(val);
                paramCount++;
            }
        }

        public override void AssignDataFromDataSet(RelationshipResolver relationshipResolver, IEntityModel hostEntity, DataRow hostEntityDataRow, DataSet dataSet, IEnumerable<object> foreignObjects)
        {
            string colName = relationshipResolver.RelData.RelationshipColumns.First().Name;
            // A DBNull column value or an ID with no loaded foreign object leaves the relationship
            // value empty.
            int foreignID = hostEntityDataRow.IsNull(colName) ? 0 : Convert.ToInt32(hostEntityDataRow[colName]);

            // Each foreign object is cast to IEntityModel and matched on its ID.
            // SetRelationshipValue is called even when nothing matches, in which case it receives
            // null.
            var foreignObject = foreignObjects.FirstOrDefault(obj => ((IEntityModel)obj).ID == foreignID);

            relationshipResolver.SetRelationshipValue(hostEntity, foreignObject);
        }

        /// <summary>
        /// The relationship data is built, including ensuring the foreign initializer, before a
        /// collection property is rejected with ConstraintException.
        /// </summary>
        public override RelationshipTypeData Initialize(IRelationshipInputData inputData)
        {
            var ret = Initialize(inputData.HostInitializer, inputData.ForeignRelationshipPropertyType, inputData.ForeignAttribute, inputData.CustomTableAttribute, inputData.RelationshipName);

            if (inputData.IsCollection)
            {
                throw new ConstraintException("This relationship type does not support a collection property.");
            }

            return ret;
        }
        /// <summary>
        /// Unlike the foreign-side strategy, this needs no leaf key property. The data it returns
        /// marks the single relationship column as living in the host table, with no junction
        /// table.
        /// </summary>
        public override RelationshipTypeData Initialize(IEntityDBInitializer entityInitializer, Type foreignRelationshipPropertyType, ForeignAttribute foreignAttribute, TableAttribute customForeignTable, string relationshipName)
        {
            RelationshipQueries queries;
            var correctProp = BuildOneToOne(entityInitializer, foreignRelationshipPropertyType, relationshipName, foreignAttribute, customForeignTable, entityInitializer.LanguageService, out var otherInit, out queries);

            var hasForeignColumnsInHostTable = true;
            var hasHostColumnsInForeignTable = false;
            var hasJunctionTable = false;
            JunctionTableDefinition junctionTable = null;

            var data = new DefaultRelationshipData()
            {
                Queries = queries,
                HasForeignColumnsInHostTable = hasForeignColumnsInHostTable,
                HasHostColumnsInForeignTable = hasHostColumnsInForeignTable,
                HasJunctionTable = hasJunctionTable,
                JunctionTable = junctionTable,
                ForeignInitializer = otherInit,
                RelationshipColumns = new List<ColumnAttribute>() { correctProp }
            };

            return data;
        }

        /// <summary>
        /// Forwards with a null recursion shield.
        /// </summary>
        [Obsolete]
        public override Dictionary<int, List<object>> InstanceForeignRelationships(RelationshipResolver rel, IStorageContext dbContext, bool populateAdditionalCollections, DbTransaction transaction, int id)
        {
             return InstanceForeignRelationships(rel, dbContext, populateAdditionalCollections, null, transaction, id);
        }

        /// <summary>
        /// Returns an empty dictionary without querying the database.
        /// </summary>
        public override Dictionary<int, List<object>> InstanceForeignRelationships(RelationshipResolver rel, IStorageContext dbContext, bool populateAdditionalCollections, IRelationshipRecursionShield recursionShield, DbTransaction transaction, int id)
        {
            Dictionary<int, List<object>> idsToForeignObjects = new Dictionary<int, List<object>>();

            return idsToForeignObjects;
        }
    }
}
