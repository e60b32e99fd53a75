/*
 * Models a relationship where the host table holds an int column that points at the foreign
 * entity's key. Initialize calls BuildOneToOne, which sets up the foreign type's initializer,
 * names the column and builds guarded SQL that adds or drops that column and, if asked, a foreign
 * key constraint. The result is stored in a DefaultRelationshipData whose single
 * RelationshipColumns entry every other method reads with First(). BuildJoin matches the foreign
 * key column to that host column. AppendForeignInsertQueryElementsToHostInsert writes the related
 * entity's ID into the host insert, and AssignDataFromDataSet maps that ID back to a loaded
 * foreign object when rows are read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DataColumn = System.Data.DataColumn;

namespace DALRINOR.Entity.Storage
{
   public class OneToManyIDInHostStrategy : RelationshipTypeStrategy
   {
      public const string ATTRIBUTE_TAG = "E1A09AE8-FE26-44FE-A0C4-1B6F322A9051";

      protected override RelationshipTypeData CreateRelationshipData()
      {
         return new DefaultRelationshipData();
      }

      /// <summary>
      /// Internal, so instances can only be created from inside this assembly.
      /// </summary>
      internal OneToManyIDInHostStrategy()
      {
      }

      /// <summary>
      /// Works out the host column and the SQL for this relationship. The column is an int named
      /// after the relationship plus "ID" unless the attribute gives OneToOneForeignColumnName; for
      /// example, relationship "Owner" gives "OwnerID". The out parameters return the guarded
      /// initialize and drop scripts, the relationship name, the foreign initializer, and the same
      /// scripts bundled in queries.
      /// </summary>
      private static ColumnAttribute BuildOneToOne(IEntityDBInitializer entityInitializer, string relationshipName, ForeignAttribute foreignAttribute, TableAttribute customForeignTable, ISQLLanguageService languageService, Type foreignRelationshipPropertyType, out string initializeQuery, out string dropQuery, out string name, out IEntityDBInitializer foreignInitializer, out RelationshipQueries queries)
      {
         TableAttribute table = entityInitializer.Table;
         ColumnAttribute keyCol = entityInitializer.KeyPair.Value;

         ColumnAttribute foreignColumn;
         if (foreignAttribute.OneToOneForeignColumnName.IsNullOrEmpty())
         {
            foreignColumn = new ColumnAttribute(relationshipName + "ID", SqlDbType.Int);
         }
         else
         {
            foreignColumn = new ColumnAttribute(foreignAttribute.OneToOneForeignColumnName, SqlDbType.Int);
         }

         foreignInitializer = EntityDBInitializer.GetOrCreate(foreignRelationshipPropertyType, languageService, null, customForeignTable);

         // Initialization is skipped while the foreign initializer is already in progress, which
         // keeps two types that reference each other from re-entering each other's setup. The
         // foreign KeyPair and Table are read right after, so they must be available by then.
         if (!foreignInitializer.IsInitializing && !foreignInitializer.IsInitialized)
         {
            foreignInitializer.EnsureInitialized();
         }

         ColumnAttribute foreignKeyCol = foreignInitializer.KeyPair.Value;
         TableAttribute foreignTable = foreignInitializer.Table;

         string alterTableAddColFields = languageService.CreateColumnDefinition(foreignColumn);

         string dropDefaultConstraint = languageService.DropDefaultConstraintOnColumn(table, foreignColumn);

         // The column type's default value from CustomTypeHelper is passed as the column default.
         string sqlAddCol = entityInitializer.LanguageService.CreateAlterTableAddColumn(table, foreignColumn, CustomTypeHelper.GetDefaultValue(foreignColumn.Type), false);
         // The default constraint is dropped before the column because SQL Server refuses to drop
         // a column that a default constraint still depends on.
         string sqlDropCol = string.Concat("BEGIN\r\n                                       ",
                                           dropDefaultConstraint,
                                           "\r\n                                       ALTER TABLE [", table.Schema, "].[", table.Name, "] DROP COLUMN ", foreignColumn.Name,
                                            "\r\n                                    END");
         // Example: host dbo.Order, column CustomerID and foreign dbo.Customer keyed by ID give
         // "dbo_Order_CustomerID_ForeignRelationship_dbo_Customer_ID".
         name = table.Schema + "_" + table.Name + "_" + foreignColumn.Name + "_ForeignRelationship_" +
                       foreignTable.Schema + "_" + foreignTable.Name + "_" + foreignKeyCol.Name;

         string fkString = "FK_" + table.Schema + "_" + table.Name + "_" + foreignColumn.Name + "_References_" +
                       foreignTable.Schema + "_" + foreignTable.Name + "_" + foreignKeyCol.Name;

         // 128 characters is the SQL Server identifier limit. Each step shortens the name: this
         // one drops both schemas and uses "_Ref_", and the next also cuts the foreign table name
         // to its first three characters.
         if (fkString.Length > 128)
         {
            fkString = "FK_" + table.Name + "_" + foreignColumn.Name + "_Ref_" + foreignTable.Name + "_" +
                       foreignKeyCol.Name;
         }

         if (fkString.Length > 128)
         {
            fkString = "FK_" + table.Name + "_" + foreignColumn.Name + "_Ref_" + foreignTable.Name.Substring(0, 3) + "_" +
                       foreignKeyCol.Name;
         }

         // If even the shortest form is over 128 characters, initialization stops with an
         // exception.
         if (fkString.Length > 128)
         {
            throw new Exception("Foreign key '" + fkString + "' length too long.");
         }

         string sqlDropFK;
         string foreignKeyInitializeQuery;
         string foreignKeyDropQuery;

         // Besides the constraint script, CreateForeignKey returns the statement that drops the
         // constraint and separate initialize and drop scripts for the key alone. These go into
         // RelationshipQueries.
         string foreignKey = languageService.CreateForeignKey(table, foreignColumn, foreignTable, foreignKeyCol, false, out sqlDropFK, out fkString, out foreignKeyInitializeQuery, out foreignKeyDropQuery);

         initializeQuery = sqlAddCol + Environment.NewLine;

         // The column is always added, but the constraint is added only when the attribute sets
         // CreateForeignKey.
         if (foreignAttribute.CreateForeignKey)
         {
            initializeQuery += foreignKey;
         }

         // The IF NOT EXISTS check against INFORMATION_SCHEMA.COLUMNS makes the script rerunnable:
         // once the column is present, nothing is added again.
         initializeQuery = "IF NOT EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + table.Schema + "' AND Table_Name='" + table.Name + "' AND Column_Name='" + foreignColumn.Name + "')\r\n" +
                           "                                    BEGIN\r\n" +
                           "                                       " + initializeQuery + "\r\n" +
                           "                                    END";

         // The constraint drop comes before the column drop because SQL Server will not drop a
         // column that a foreign key constraint still references.
         dropQuery = sqlDropFK + Environment.NewLine + sqlDropCol;

         // Guarded the same way, so the drop runs only while the column exists.
         dropQuery = "IF EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + table.Schema + "' AND Table_Name='" + table.Name + "' AND Column_Name='" + foreignColumn.Name + "')\r\n" +
                     "                                    BEGIN\r\n" +
                     "                                       " + dropQuery + "\r\n" +
                     "                                    END";

         // Arguments are passed in this order: drop script, initialize script, name, then the
         // foreign key's own initialize and drop scripts.
         queries = new RelationshipQueries(dropQuery, initializeQuery, name, foreignKeyInitializeQuery, foreignKeyDropQuery);


         return foreignColumn;
      }



      public override string BuildInnerJoin(RelationshipResolver rel, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
      {
         return BuildJoin(rel, DALRINOR.Common.DB.PCL.JoinType.Inner, foreignAlias, hostAlias, inverted, skipHostToJoinTable);
      }

      /// <summary>
      /// Builds one JOIN clause that equates the foreign key column with the host relationship
      /// column. A given alias is bracketed in the ON clause and added after the table as "AS
      /// alias"; without an alias, the initializer's TableKey is used in both places. Example, with
      /// no aliases, an inner join and not inverted: "INNER JOIN  &lt;foreign TableKey&gt;  ON
      /// &lt;foreign TableKey&gt;.[ID]=&lt;host TableKey&gt;.[CustomerID]".
      /// </summary>
      public override string BuildJoin(RelationshipResolver rel, DALRINOR.Common.DB.PCL.JoinType joinType = DALRINOR.Common.DB.PCL.JoinType.Inner, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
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
            case DALRINOR.Common.DB.PCL.JoinType.Inner:
               joinText = "INNER JOIN ";
               break;
            case DALRINOR.Common.DB.PCL.JoinType.LeftOuter:
               joinText = "LEFT OUTER JOIN ";
               break;
            default:
               throw new ArgumentOutOfRangeException("joinType", joinType, null);
         }

         string joinClause = foreignAlias + ".[" + farKeyCol.Name + "]=" + hostAlias + ".[" + rel.RelData.RelationshipColumns.First().Name + "]" + Environment.NewLine;

         // Inverted brings in the host table instead of the foreign one, so the foreign table must
         // already be in the query. The ON condition is the same in both cases.
         if (inverted)
         {
            return joinText + " " + rel.InputData.HostInitializer.TableKey + " " + hostCloak + " ON " + joinClause;
         }
            return joinText + " " + rel.ForeignInitializer.TableKey + " " + cloak + " ON " + joinClause;
      }

      public override string BuildLeftOuterJoin(RelationshipResolver rel, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
      {
         return BuildJoin(rel, DALRINOR.Common.DB.PCL.JoinType.LeftOuter, foreignAlias, hostAlias, inverted, skipHostToJoinTable);
      }

      public override bool DoesHostHaveRelationshipToForeignValue(RelationshipResolver rel, IDBConnectionProvider connectionProvider, IEntityModel foreignEntity)
      {
         ColumnAttribute column = rel.RelData.RelationshipColumns.First();

         PropertyInfo foreignKeyPropInfo = rel.ForeignInitializer.KeyPair.Key;

         object foreignKeyValue = foreignKeyPropInfo.GetValue(foreignEntity);

         TableAttribute table = rel.InputData.HostInitializer.Table;

         string query = "SELECT COUNT(" + column.Name + ") FROM [" + table.Schema + "].[" + table.Name + "] WHERE [" + column.Name + "]=@val";
         var result = DALUtils.Inline.GetScalar(connectionProvider, query, new object[] { "@val", foreignKeyValue });

         int count = Int32.Parse(result.ToString());

         return count != 0;
      }

      /// <summary>
      /// Produces the host TableKey, a dash and the column name, then " =&gt; " and the foreign
      /// TableKey.
      /// </summary>
      public override string ToString(RelationshipResolver rel)
      {
         string hostName = rel.InputData.HostInitializer.TableKey;

         string foreignName = rel.ForeignInitializer.TableKey;

         string separator = " => ";

         hostName += "-" + rel.RelData.RelationshipColumns.First().Name;

         return hostName + separator + foreignName;
      }

      /// <summary>
      /// The data is built before the collection check, so a collection property still sets up the
      /// foreign initializer before ConstraintException is thrown. This strategy stores one ID per
      /// host row.
      /// </summary>
      public override RelationshipTypeData Initialize(IRelationshipInputData inputData)
      {
         var data = this.Initialize(inputData.HostInitializer, inputData.ForeignRelationshipPropertyType, inputData.ForeignAttribute,
                inputData.CustomTableAttribute, inputData.RelationshipName);

         if (inputData.IsCollection)
         {
            throw new ConstraintException("This relationship type does not support a collection property.");
         }

         return data;
      }
      /// <summary>
      /// The returned data has the new host column as its only relationship column, no junction
      /// table, and no host columns in the foreign table.
      /// </summary>
      public override RelationshipTypeData Initialize(IEntityDBInitializer entityInitializer, Type foreignRelationshipPropertyType, ForeignAttribute foreignAttribute,
    TableAttribute customForeignTable, string inputDataRelationshipName)
      {
         string sqlAddCol;
         string sqlDropCol;
         string name;
         IEntityDBInitializer foreignInitializer;
         RelationshipQueries queries;
         ColumnAttribute foreignColumn = BuildOneToOne(entityInitializer, inputDataRelationshipName, foreignAttribute, customForeignTable, entityInitializer.LanguageService, foreignRelationshipPropertyType,
             out sqlAddCol, out sqlDropCol, out name, out foreignInitializer, out queries);

         var hasForeignColumnsInHostTable = true;
         var hasHostColumnsInForeignTable = false;
         var hasJunctionTable = false;
         JunctionTableDefinition junctionTable = null;

         DefaultRelationshipData relationshipData = new DefaultRelationshipData()
         {
            RelationshipColumns = new List<ColumnAttribute>()
                                                    {
                                                        foreignColumn
                                                    },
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
      /// Forwards to the newer overload with a null recursion shield.
      /// </summary>
      [Obsolete]
      public override Dictionary<int, List<object>> InstanceForeignRelationships(RelationshipResolver rel, IStorageContext dbContext, bool populateAdditionalCollections, DbTransaction transaction, int id)
      {
         return InstanceForeignRelationships(rel, dbContext, populateAdditionalCollections, null, transaction, id);
      }

      /// <summary>
      /// Returns a new empty dictionary for any id, without running a query.
      /// </summary>
      public override Dictionary<int, List<object>> InstanceForeignRelationships(RelationshipResolver rel, IStorageContext dbContext, bool populateAdditionalCollections, IRelationshipRecursionShield recursionShield, DbTransaction transaction, int id)
      {
         Dictionary<int, List<object>> hostToForeignDictionary = new Dictionary<int, List<object>>();

         return hostToForeignDictionary;
      }

      /// <summary>
      /// foreignObjects must already hold the loaded foreign entities; this method only matches IDs
      /// and runs no query.
      /// </summary>
      public override void AssignDataFromDataSet(RelationshipResolver relationshipResolver, IEntityModel hostEntity, DataRow hostEntityDataRow, DataSet dataSet, IEnumerable<object> foreignObjects)
      {
         string foreignColName = relationshipResolver.RelData.RelationshipColumns.First().Name;

         // A DBNull column value or an ID with no loaded foreign object leaves the relationship
         // value empty.
         int foreignID = hostEntityDataRow.IsNull(foreignColName) ? 0 : Convert.ToInt32(hostEntityDataRow[foreignColName]);

         var foreignObject = foreignObjects.FirstOrDefault(obj => ((IEntityModel) obj).ID == foreignID);

         relationshipResolver.SetRelationshipValue(hostEntity, foreignObject);
      }

      public override void AppendForeignInsertQueryElementsToHostInsert(
          RelationshipResolver resolver, IDatabaseEntity model, ref string insertColNames, ref string insertColValues, List<object> tempParms, List<string> addedCols,
          ref int paramCount)
      {
         // Composite foreign keys are rejected because only one column and one ID value are
         // written.
         if (resolver.RelData.ForeignInitializer.IsCompositeKey)
         {
            throw new NotImplementedException("Composite keys are not yet supported by Entity Mirror");
         }

         var column = resolver.RelData.RelationshipColumns.First();
         // An unset relationship value stores the column type's default value.
         var value = (IDatabaseEntity)resolver.GetRelationshipValue(model);
         object valueParam = value == null ? CustomTypeHelper.GetDefaultValue(column.Type) : value.ID;

         string alias = string.Format("{0}{1}", column.Name, paramCount);

         addedCols.Add(column.Name);

         insertColNames += column.Name + ", ";
         insertColValues += "@" + alias + ", ";
         tempParms.Add("@" + alias);
         tempParms.Add(valueParam);

         paramCount++;
      }
   }
}
