/*
 * Maps a one-to-one relationship in which the foreign table holds the link column, an int that
 * stores the host row's key. Initialize requires LeafKeyPropertyName, then goes through
 * BuildOneToManyLeaf, which may pick a table name, and on to BuildLeaf. BuildLeaf registers the
 * link column on the foreign initializer and builds setup, teardown and exists SQL, each guarded
 * by INFORMATION_SCHEMA checks. The resulting DefaultRelationshipData holds one relationship
 * column, which the join, ToString and existence methods read with First(). When loading,
 * InstanceForeignRelationships fetches foreign rows by link value, and AssignDataFromDataSet
 * matches them to a host through the leaf property.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Data;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Entity.Storage
{
    public class OneToOneIDInForeignStrategy : RelationshipTypeStrategy
    {
        public const string ATTRIBUTE_TAG = "3FE39F68-295D-42A1-BF08-8FE7CE371705";

        #region Initializers And Factories
        /// <summary>
        /// Returns the same DefaultRelationshipData type that Initialize fills in.
        /// </summary>
        protected override RelationshipTypeData CreateRelationshipData()
        {
            return new DefaultRelationshipData();
        }

        /// <summary>
        /// Internal, so only code in this assembly can create the strategy.
        /// </summary>
        internal OneToOneIDInForeignStrategy() { }
        #endregion

        #region Building Joins
        public override string BuildInnerJoin(RelationshipResolver rel, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
        {
            return BuildJoin(rel, JoinType.InnerJoin, foreignAlias, hostAlias, inverted, skipHostToJoinTable);
        }

        /// <summary>
        /// The ON clause always compares the foreign link column (the first relationship column)
        /// with the host key column. With foreignAlias "f", no host alias, InnerJoin and not
        /// inverted, the result is "INNER JOIN  &lt;foreign table key&gt; AS f ON
        /// [f].[&lt;link&gt;]=&lt;host table key&gt;.[&lt;host key&gt;]" plus a newline.
        /// </summary>
        public override string BuildJoin(RelationshipResolver rel, JoinType joinType = JoinType.InnerJoin, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
        {
            var foreignTable = rel.ForeignInitializer.Table;
            var foreignAttr = rel.ForeignInitializer.KeyPair.Value;
            var hostTable = rel.InputData.HostInitializer.Table;

            // With an alias, "AS alias" follows the table name and the bracketed alias qualifies
            // the ON columns. Without one, the table key qualifies them directly.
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
            // Only inner and left outer joins are built. Any other JoinType throws
            // ArgumentOutOfRangeException.
            switch(joinType)
            {
                case JoinType.InnerJoin: joinName = "INNER JOIN ";break;
                case JoinType.LeftOuterJoin: joinName = "LEFT OUTER JOIN ";break;
                default: throw new ArgumentOutOfRangeException("joinType", joinType, null);
            }

            if(inverted)
            {
                // Inverted joins name the host table after the join keyword instead of the foreign
                // one, but they keep the same ON comparison. The foreign table must therefore
                // already be in the query under foreignAlias or its table key.
                var strJoin2 = joinName + " " + rel.InputData.HostInitializer.TableKey + " " + hostAliasStr + " ON " + foreignAlias + ".[" + rel.RelData.RelationshipColumns.First().Name + "]=" + hostAlias + ".[" + rel.InputData.HostInitializer.KeyPair.Value.Name + "]" + Environment.NewLine;
                return strJoin2;
            }
            var strJoin = joinName + " " + rel.ForeignInitializer.TableKey + " " + foreignAliasStr + " ON " + foreignAlias + ".[" + rel.RelData.RelationshipColumns.First().Name + "]=" + hostAlias + ".[" + rel.InputData.HostInitializer.KeyPair.Value.Name + "]" + Environment.NewLine;
            return strJoin;
        }
        
        /// <summary>
        /// Resolves the foreign initializer, which uses customForeignTable when one is given. It
        /// then fixes the link column, registers that column with the foreign initializer, makes
        /// sure the foreign table is initialized, and builds the RelationshipQueries that are
        /// returned through queries.
        /// </summary>
        private ColumnAttribute BuildLeaf(IEntityDBInitializer entityInitializer, Type foreignRelationshipPropertyType, string relationshipName, ForeignAttribute foreignAttribute, bool isOneToMany, TableAttribute customForeignTable, out IEntityDBInitializer foreignInitializer, out RelationshipQueries queries)
        {
            TableAttribute tableAttribute = entityInitializer.Table;

            ColumnAttribute dataColumnAttribute = entityInitializer.KeyPair.Value;
            var foreignType = foreignRelationshipPropertyType;

            foreignInitializer = EntityDBInitializer.GetOrCreate(foreignType, entityInitializer.LanguageService, null, customForeignTable);

            var foreignTableAttribute = foreignInitializer.Table;

            ColumnAttribute columnAttribute;
            if (foreignAttribute.OneToOneForeignColumnName.IsNullOrEmpty())
            {
                columnAttribute = new ColumnAttribute(foreignTableAttribute.Name + "ID", SqlDbType.Int);
                throw new NotImplementedException();
            }
            else
            {
                // The configured name becomes an int column, matching the int host ID that
                // AssignDataFromDataSet compares it with.
                columnAttribute = new ColumnAttribute(foreignAttribute.OneToOneForeignColumnName, SqlDbType.Int);
            }

            bool createForeignKeyRef = true;

            // add column
            if (!foreignInitializer.HasHostRelationshipMembership(entityInitializer)) // do not reateLetAlter if it already has membership
            {
                foreignInitializer.AddHostRelationshipMembership(relationshipName, columnAttribute, entityInitializer);
            }

            // If the foreign type has a property with the leaf key name, that property is mapped
            // to the link column unless it is already mapped. This lets the foreign entity read
            // and write the column. When no such property exists, GetRuntimeProperty returns null
            // and nothing is mapped.
            if (!foreignAttribute.LeafKeyPropertyName.IsNullOrEmpty())
            {
                var oneToOneProp = foreignType.GetRuntimeProperty(foreignAttribute.LeafKeyPropertyName);
                if(oneToOneProp != null)
                {
                    if(!foreignInitializer.ColumnAttributes.ContainsKey(oneToOneProp))
                    {
                        foreignInitializer.ColumnAttributes.Add(oneToOneProp, columnAttribute);
                    }
                }
            }

            string alterAdd;  string drop;
            string dropKeyConstraintName; string alterDropConstraint;
            // Builds the constraint from the foreign link column to the host key column. The
            // returned statement is used in setup only when CreateForeignKey is set, and the drop
            // output goes first in teardown.
            var foreignKeyName = entityInitializer.LanguageService.CreateForeignKey(foreignTableAttribute, columnAttribute, tableAttribute, dataColumnAttribute, createForeignKeyRef, out drop, out alterAdd, out dropKeyConstraintName, out alterDropConstraint);

            // The foreign initializer is skipped while it is initializing, which keeps this call
            // from re-entering it mid-initialization.
            if(!foreignInitializer.IsInitializing)
            {
                foreignInitializer.EnsureInitialized(); // ensures table initialized before making link! :)
            }

            // The column is added with the default value that CustomTypeHelper gives for its type.
            string addOneToOneColumn = entityInitializer.LanguageService.CreateAlterTableAddColumn(foreignTableAttribute, columnAttribute, CustomTypeHelper.GetDefaultValue(columnAttribute.Type), false);
            // Yields a single row holding 1 when the link column exists in the foreign table, and
            // 0 otherwise.
            string existsSql = "IF EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + foreignTableAttribute.Schema + "' AND Table_Name='" + foreignTableAttribute.Name + "' AND Column_Name='" + columnAttribute.Name + "')\r\n" +
                "                                    BEGIN\r\n" +
                "                                       SELECT 1\r\n" +
                "                                    END\r\n" +
                "                                 ELSE\r\n" +
                "                                    BEGIN\r\n" +
                "                                       SELECT 0 \r\n" +
                "                                    END";

            string existsSqlInverted = "IF EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + foreignTableAttribute.Schema + "' AND Table_Name='" + foreignTableAttribute.Name + "' AND Column_Name='" + columnAttribute.Name + "')\r\n" +
                "                                    BEGIN\r\n" +
                "                                       SELECT 1\r\n" +
                "                                    END\r\n" +
                "                                 ELSE\r\n" +
                "                                    BEGIN\r\n" +
                "                                       SELECT 0 \r\n" +
                "                                    END";
            // SQL Server will not drop a column that still has a default constraint bound to it,
            // so that constraint is dropped before the column.
            var dropDefaultConstraintOnColumn = entityInitializer.LanguageService.DropDefaultConstraintOnColumn(foreignTableAttribute, columnAttribute); // I realize this is defined again in other strategies, but not enough to bother creating a whole new stratagy.
            string commandedDrop = "\r\n\r\n               " + dropDefaultConstraintOnColumn + 
                "\r\n               " + "IF EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + foreignTableAttribute.Schema + "' AND Table_Name='" + foreignTableAttribute.Name + "' AND Column_Name='" + columnAttribute.Name + "')\r\n" +
                "                                    BEGIN\r\n" +
                "                                       ALTER TABLE [" + foreignTableAttribute.Schema + "].[" + foreignTableAttribute.Name + "] DROP COLUMN " + columnAttribute.Name + "\r\n" +
                "                                    END";
            string setup = addOneToOneColumn + Environment.NewLine;
            // The foreign key statement is part of setup only when the attribute asks for it.
            if (foreignAttribute.CreateForeignKey)
            {
                setup += foreignKeyName + Environment.NewLine;
            }

            // Setup runs only when the column is absent, so running it again after the column
            // exists does nothing.
            setup = "IF NOT EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + foreignTableAttribute.Schema + "' AND Table_Name='" + foreignTableAttribute.Name + "' AND Column_Name='" + columnAttribute.Name + "')\r\n" +
                                    "                                    BEGIN\r\n" +
                                    "                                       " + setup + "\r\n" +
                                    "                                    END";

            // The foreign key drop comes before the column drop, because the column cannot be
            // removed while the constraint references it. The IF EXISTS guard makes teardown a
            // no-op once the column is gone.
            var teardown = drop + Environment.NewLine;
            teardown += commandedDrop + Environment.NewLine;
            teardown = "IF EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + foreignTableAttribute.Schema + "' AND Table_Name='" + foreignTableAttribute.Name + "' AND Column_Name='" + columnAttribute.Name + "')\r\n" +
                       "                                    BEGIN\r\n" +
                       "                                       " + teardown + "\r\n" +
                       "                                    END";


            // Consider host dbo.Person, relationship "Passport" and foreign table dbo.Passport.
            // The hash is "dbo_Person_Passport_JunctionedWith_dbo_Passport".
            string hash = tableAttribute.Schema + "_" + tableAttribute.Name + "_" + relationshipName + "_JunctionedWith_" + foreignTableAttribute.Schema + "_" + foreignTableAttribute.Name;

            // Argument order is teardown, setup, hash, exists query, inverted exists query.
            queries = new RelationshipQueries(teardown, setup, 
                hash,// hash
                existsSql,
                existsSqlInverted // inverted exists sql
            );

            return columnAttribute;
        }

        public override string BuildLeftOuterJoin(RelationshipResolver rel, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
        {
            return BuildJoin(rel, JoinType.LeftOuterJoin, foreignAlias, hostAlias, inverted, skipHostToJoinTable);
        }

        /// <summary>
        /// Consider a host table "Person" and relationship "Passport", with no custom table given
        /// and no TableAttribute on the foreign type. The foreign rows then go to "Person_Passport"
        /// in the host's schema. That table has no custom-field or settings tables and copies the
        /// host's IsDataCollectEditable.
        /// </summary>
        private ColumnAttribute BuildOneToManyLeaf(IEntityDBInitializer entityInitializer, Type foreignRelationshipPropertyType, string relationshipName, ForeignAttribute foreignAttribute, TableAttribute customForeignTable, out IEntityDBInitializer foreignInitializer, out RelationshipQueries queries)
        {
            var isOneToMany = true; 

            if(customForeignTable == null)
            {
                // check if the type doesn't already have a table attribute at least.
                var tableAtt = foreignRelationshipPropertyType.GetTypeInfo().GetCustomAttribute<TableAttribute>();
                if(tableAtt == null)
                {
                    customForeignTable = new TableAttribute(entityInitializer.Table.Name + "_" + relationshipName, entityInitializer.Table.Schema)
                    {
                        IncludeCustomFieldsTable = false,
                        IncludeSettingsTable = false,
                        IsDataCollectEditable = entityInitializer.Table.IsDataCollectEditable
                    };
                }
            }

            return BuildLeaf(entityInitializer, foreignRelationshipPropertyType, relationshipName, foreignAttribute, isOneToMany, customForeignTable, out foreignInitializer, out queries);
        }

        #endregion

        /// <summary>
        /// The link column belongs to the foreign table, so the host insert gains no column or
        /// parameter here.
        /// </summary>
        public override void AppendForeignInsertQueryElementsToHostInsert(RelationshipResolver resolver, IDatabaseEntity model, ref string insertColNames, ref string insertColValues, List<object> tempParms, List<string> addedCols, ref int paramCount)
        {
            // foreign key side/type, so nothing should be done here?
        }

        public override void AssignDataFromDataSet(RelationshipResolver relationshipResolver, IEntityModel hostEntity, DataRow hostEntityDataRow, DataSet dataSet, IEnumerable<object> foreignObjects)
        {
            // The leaf property is looked up by name on the foreign type each call. If several
            // loaded objects hold this host's ID, only the first in enumeration order is assigned.
            var leafKeyName = relationshipResolver.InputData.ForeignAttribute.LeafKeyPropertyName;
            var leafKeyProp = relationshipResolver.InputData.ForeignRelationshipPropertyType.GetRuntimeProperty(leafKeyName);

            // When no loaded foreign object carries this host's ID the relationship is left
            // empty. The leaf property must hold an int, or the cast fails.
            var foreignObject = foreignObjects.FirstOrDefault(obj => (int)leafKeyProp.GetValue(obj) == hostEntity.ID);
            if (foreignObject == null)
            {
                return;
            }

            relationshipResolver.SetRelationshipValue(hostEntity, foreignObject);
        }

        /// <summary>
        /// The relationship data is built before the collection check. By the time the
        /// ConstraintException is thrown, BuildLeaf has already registered the column on the
        /// foreign initializer.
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
        /// Throws EntityConfigurationException when no leaf key property is named. Otherwise it
        /// returns data with one relationship column, marked as living in the foreign table with no
        /// junction table.
        /// </summary>
        public override RelationshipTypeData Initialize(IEntityDBInitializer entityInitializer, Type foreignRelationshipPropertyType, ForeignAttribute foreignAttribute, TableAttribute customForeignTable, string relationshipName)
        {
            RelationshipQueries queries;

            if (foreignAttribute.LeafKeyPropertyName.IsNullOrEmpty())
            {
                var msg = "When using OneToOneIDInForeignStrategy relationship the LeafKeyPropertyName must be specified.";
                throw new EntityConfigurationException(msg);
            }

            var correctProp = BuildOneToManyLeaf(entityInitializer, foreignRelationshipPropertyType, relationshipName, foreignAttribute, customForeignTable, out var otherInit, out queries);

            var hasForeignColumnsInHostTable = false;
            var hasHostColumnsInForeignTable = true;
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
        /// The foreign row is related when its leaf column holds the key of an existing host row.
        /// </summary>
        public override bool DoesHostHaveRelationshipToForeignValue(RelationshipResolver rel, IDBConnectionProvider connectionProvider, IEntityModel foreignEntity)
        {
            var leafColumn = rel.RelData.RelationshipColumns.First();
            var foreignKey = rel.ForeignInitializer.KeyPair;
            var hostKeyColumn = rel.InputData.HostInitializer.KeyPair.Value;
            // Consider a foreign entity with key 7 whose link column holds 3. The count is 1 while
            // host row 3 exists, so the method returns true. Once that host row is deleted, the
            // count is 0 and it returns false.
            var sqlCommand = "SELECT COUNT(" + leafColumn.Name + ") FROM " + rel.ForeignInitializer.TableKey + " WHERE [" + foreignKey.Value.Name + "]=@val AND [" + leafColumn.Name + "] IN (SELECT [" + hostKeyColumn.Name + "] FROM " + rel.InputData.HostInitializer.TableKey + ")";

            var count = DALUtils.Inline.GetScalar(connectionProvider, sqlCommand, "@val", foreignKey.Key.GetValue(foreignEntity));

            // The scalar is parsed from its string form, so a non-integer result makes int.Parse
            // throw.
            return int.Parse(count.ToString()) != 0;
        }


        /// <summary>
        /// Produces "&lt;host table key&gt; =&gt; &lt;link column&gt;-&lt;foreign table key&gt;",
        /// placing the column next to the table that owns it.
        /// </summary>
        public override string ToString(RelationshipResolver rel)
        {
            var hostStr = rel.InputData.HostInitializer.TableKey;
            var foreignStr = rel.ForeignInitializer.TableKey;

            string arrowStr = " => ";
            foreignStr = rel.RelData.RelationshipColumns.First().Name + "-" + foreignStr;

            return hostStr + arrowStr + foreignStr;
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
        /// Returns a dictionary with one entry that maps id to every foreign object retrieved. The
        /// list is empty when no foreign row links to that id.
        /// </summary>
        public override Dictionary<int, List<object>> InstanceForeignRelationships(RelationshipResolver rel, IStorageContext dbContext, bool populateAdditionalCollections, IRelationshipRecursionShield recursionShield, DbTransaction transaction, int id)
        {
            Dictionary<int, List<object>> idsToForeignObjects = new Dictionary<int, List<object>>();

            var dbSetForeignType = dbContext.GetDBSetInternal(rel.InputData.ForeignRelationshipPropertyType, rel.ForeignInitializer);
            
            // A missing DBSet throws NotImplementedException naming the foreign type and the
            // initializer's type.
            if(dbSetForeignType == null)
            {
                throw new NotImplementedException("Failed to find DBSet for: " + rel.InputData.ForeignRelationshipPropertyType.FullName + " on initializer " + rel.ForeignInitializer.Type.FullName);
            }

            // With link column "PersonID" and id 5, the criteria is "PersonID=5". It is passed
            // with an empty parameter list and the caller's transaction.
            var strCriteria = String.Format("{0}={1}", rel.RelData.RelationshipColumns.First().Name, id);

            var foreignObjects = dbSetForeignType.Retrieve(strCriteria, new List<object>() { }, transaction);

            var lst = new List<object>();
            foreach (object fObj in foreignObjects)
            {
                lst.Add(fObj);
            }

            idsToForeignObjects.Add(id, lst);

            return idsToForeignObjects;
        }
    }
}
