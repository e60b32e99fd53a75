/*
 * Maps a one-to-many relationship in which each foreign row holds its host's key in a "leaf"
 * column of the foreign table. Initialize checks that a leaf property name is configured, then
 * calls BuildOneToManyLeaf and BuildLeaf. These resolve the foreign initializer, register the leaf
 * column on it, and assemble the SQL scripts that add or drop that column and its foreign key. The
 * resulting DefaultRelationshipData stores the leaf column as the single entry of
 * RelationshipColumns. BuildJoin, DoesHostHaveRelationshipToForeignValue, ToString and
 * InstanceForeignRelationships all read that first entry, so they rely on Initialize having run
 * for the same resolver. AssignDataFromDataSet later sorts loaded foreign objects into each host's
 * collection by comparing their leaf value with the host ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;


namespace DALRINOR.Entity.Storage
{
	public class OneToManyIDInForeignStrategy : RelationshipTypeStrategy
	{
		public const string ATTRIBUTE_TAG = "BB772DAE-5B88-448C-A87E-1DD78133585B";


		/// <summary>
		/// Produces the same concrete data type that Initialize fills in, so both paths yield a
		/// DefaultRelationshipData.
		/// </summary>
		protected override RelationshipTypeData CreateRelationshipData()
		{
			return new DefaultRelationshipData();
		}


		/// <summary>
		/// Being internal, the constructor lets only code in this assembly create the strategy.
		/// </summary>
		internal OneToManyIDInForeignStrategy()
		{
		}


		/// <summary>
		/// Thin wrapper that fixes the join kind to INNER JOIN and forwards every other argument
		/// unchanged.
		/// </summary>
		public override string BuildInnerJoin(RelationshipResolver rel, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
		{
			return BuildJoin(rel, JoinType.InnerJoin, foreignAlias: foreignAlias, hostAlias: hostAlias, inverted: inverted, skipHostToJoinTable: skipHostToJoinTable);
		}


		/// <summary>
		/// Builds one join clause that matches the foreign table's leaf column against the host key
		/// column. For example, with foreignAlias "f" and no host alias the result reads "INNER
		/// JOIN  &lt;foreign TableKey&gt; AS f ON [f].[OrderID]=&lt;host TableKey&gt;.[&lt;host
		/// key&gt;]", ending in a newline.
		/// </summary>
		public override string BuildJoin(RelationshipResolver rel, JoinType joinType = JoinType.InnerJoin, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
		{
			TableAttribute fTable = rel.ForeignInitializer.Table;
			ColumnAttribute foreignkeyPair = rel.ForeignInitializer.KeyPair.Value;
			TableAttribute hTable = rel.InputData.HostInitializer.Table;

			// With an alias, the joined table gets "AS alias" and column references use the
			// bracketed alias. Without one, the initializer's TableKey both names the table and
			// qualifies its columns.
			var fTableAlias = "";
			if (!foreignAlias.IsNullOrEmpty()) {
				fTableAlias = "AS " + foreignAlias;
				foreignAlias = "[" + foreignAlias + "]";
			} else {
				foreignAlias = rel.ForeignInitializer.TableKey;
			}
			var hTableAlias = "";
			if (!hostAlias.IsNullOrEmpty()) {
				hTableAlias = "AS " + hostAlias;
				hostAlias = "[" + hostAlias + "]";
			} else {
				hostAlias = rel.InputData.HostInitializer.TableKey;
			}

			var joinString = "";
			// Only inner and left outer joins are supported; any other JoinType throws
			// ArgumentOutOfRangeException.
			switch (joinType) {
				case JoinType.InnerJoin:
					joinString = "INNER JOIN ";
					break;
				case JoinType.LeftOuterJoin:
					joinString = "LEFT OUTER JOIN ";
					break;
				default:
					throw new ArgumentOutOfRangeException("joinType", joinType, null);
			}

			// Inverted mode joins the host table instead of the foreign one. The ON condition is
			// unchanged, so the foreign table, under foreignAlias, must already be in the query.
			if (inverted) {
				return joinString + " " + rel.InputData.HostInitializer.TableKey + " " + hTableAlias + " ON " + foreignAlias + ".[" + rel.RelData.RelationshipColumns.First().Name + "]="+ hostAlias + ".[" + rel.InputData.HostInitializer.KeyPair.Value.Name + "]" + Environment.NewLine;
			}

			// RelationshipColumns.First() is the leaf column that Initialize stored, so the ON
			// clause reads foreign.leaf = host.key.
			return joinString + " " + rel.ForeignInitializer.TableKey + " " + fTableAlias + " ON " + foreignAlias + ".[" + rel.RelData.RelationshipColumns.First().Name + "]=" + hostAlias + ".[" + rel.InputData.HostInitializer.KeyPair.Value.Name + "]" + Environment.NewLine;
		}


		/// <summary>
		/// Resolves the foreign initializer, decides the leaf column, registers it on both sides,
		/// and builds the schema scripts. It returns the leaf column and hands back the initializer
		/// and the scripts through the out parameters.
		/// </summary>
		ColumnAttribute BuildLeaf(IEntityDBInitializer entityInitializer, Type foreignRelationshipPropertyType, string relationshipName,
																 ForeignAttribute foreignAttribute, bool isOneToMany, TableAttribute customForeignTable,
																 out IEntityDBInitializer foreignInitializer, out RelationshipQueries queries)
		{
			TableAttribute hostTable = entityInitializer.Table;
			var entityPropName = entityInitializer.KeyPair.Value;
			var foreignRelationshipType = foreignRelationshipPropertyType;
			// When BuildOneToManyLeaf synthesized a table, the foreign type is resolved against
			// that table rather than its own mapping.
			foreignInitializer = EntityDBInitializer.GetOrCreate(foreignRelationshipType, entityInitializer.LanguageService, null, customForeignTable);
			var foreignTable = foreignInitializer.Table;

			// The foreign key is marked cascadable when either the null-on-delete or the
			// cascade-on-delete flag is set; it is false only when neither is present.
			bool isDeleteCascadable = true;
			if (!foreignAttribute.Actions.HasFlag(ForeignAttribute.RelationalAction.DELETE_NULL_ON_DELETE) &&
					!foreignAttribute.Actions.HasFlag(ForeignAttribute.RelationalAction.DELETE_CASCADE_ON_DELETE)) {
				isDeleteCascadable = false;
			}

			// The default leaf column is the host table name plus "ID", typed int; a host table
			// "Order" gives "OrderID". A LeafKeyPropertyName of exactly "WOItemID" replaces the
			// name with "WOItemID".
			var leafKey = new ColumnAttribute(hostTable.Name + "ID", System.Data.SqlDbType.Int);
			if (!foreignAttribute.LeafKeyPropertyName.IsNullOrEmpty() &&
					foreignAttribute.LeafKeyPropertyName == "WOItemID") {
				leafKey = new ColumnAttribute("WOItemID", System.Data.SqlDbType.Int);
			}

			//Add a relationship to the foreignInitializer even if it doesn't know about the host entity yet:
			if (!foreignInitializer.HasHostRelationshipMembership(entityInitializer)) {
				// The membership is recorded only once per host initializer, under the
				// relationship name, with the leaf column.
				foreignInitializer.AddHostRelationshipMembership(relationshipName, leafKey, entityInitializer);
			}

			//Add leafPropertyName to foreign initializer manually (since it wont get added when the foreign initializer's DBset is initialized):
			if (!foreignAttribute.LeafKeyPropertyName.IsNullOrEmpty()) {
				// If the foreign type has no property with that name, nothing is mapped. The
				// ContainsKey check keeps a repeated build from adding the same mapping twice.
				var leafProp = foreignRelationshipType.GetRuntimeProperty(foreignAttribute.LeafKeyPropertyName);
				if (leafProp != null && !foreignInitializer.ColumnAttributes.ContainsKey(leafProp)) {
					foreignInitializer.ColumnAttributes.Add(leafProp, leafKey);
				}
			}

			string fkCreationQuery, fkDropQuery;
			// The returned script is the one later embedded in the guarded create query.
			// fkCreationQuery goes into the foreign create query, and the last two outputs are
			// discarded.
			var createFKQuery = entityInitializer.LanguageService.CreateForeignKey(foreignTable, leafKey, hostTable, entityPropName,
																																		 isDeleteCascadable,
																																		 out fkCreationQuery, out fkDropQuery, out _, out _);

			//Ensure table is initialized so that the QA/Live tables can be modified below:
			if (!foreignInitializer.IsInitializing) {
				// EnsureInitialized is skipped while the foreign initializer is already in the
				// middle of initializing.
				foreignInitializer.EnsureInitialized();
			}

			//The tableAddColumnQuery only gets passed in to the queries because it is needed to place the foreign-key column (since the foreign column 
			//is placed in a table with a different initializer than the host, which cant be done reliably in a query):
			var foreignAlterTableAddColumnQuery = entityInitializer.LanguageService.CreateAlterTableAddColumn(foreignTable, leafKey, CustomTypeHelper.GetDefaultValue(leafKey.Type), false);
			// SQL Server refuses to drop a column that still has a default constraint, so the drop
			// script removes the constraint first.
			var removeDefaultConstraintIfExists = entityInitializer.LanguageService.DropDefaultConstraintOnColumn(foreignTable, leafKey);

			// Drops the leaf column only when INFORMATION_SCHEMA shows it exists in the foreign
			// table, after removing any default constraint.
			var dropColumnIfExists = @"
               " + removeDefaultConstraintIfExists + @"
               IF EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + foreignTable.Schema + @"' AND Table_Name='" + foreignTable.Name + @"' AND Column_Name='" + leafKey.Name + @"')
                                    BEGIN
                                       ALTER TABLE [" + foreignTable.Schema + @"].[" + foreignTable.Name + @"] DROP COLUMN " + leafKey.Name + @"
                                    END";
			// The add-column statement always runs; the foreign key script is appended only when
			// the attribute's CreateForeignKey is set.
			var createQueryCoreContent = foreignAlterTableAddColumnQuery + Environment.NewLine;
			if (foreignAttribute.CreateForeignKey) {
				createQueryCoreContent += createFKQuery + Environment.NewLine;
			}
			// The IF NOT EXISTS guard makes the script a no-op once the leaf column is present, so
			// it can run repeatedly.
			var ensureNotExistCreateQuery = @"IF NOT EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + foreignTable.Schema + @"' AND Table_Name='" + foreignTable.Name + @"' AND Column_Name='" + leafKey.Name + @"')
                                    BEGIN
                                       " + createQueryCoreContent + @"
                                    END";

			// The foreign key creation script comes first, then the conditional drop. Both sit
			// under the same column-absence guard, and the result becomes the first argument of
			// RelationshipQueries.
			var foreignCreateQuery = fkCreationQuery + Environment.NewLine + dropColumnIfExists + Environment.NewLine;
			var ensureNotExistForeignCreateQuery = @"IF NOT EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + foreignTable.Schema + @"' AND Table_Name='" + foreignTable.Name + @"' AND Column_Name='" + leafKey.Name + @"')
                                    BEGIN
                                       " + foreignCreateQuery + @"
                                    END";

			// The name is only composed, since Initialize reports no junction table. Host
			// dbo.Order, relationship "Lines" and foreign dbo.Order_Lines give
			// "dbo_Order_Lines_JunctionedWith_dbo_Order_Lines".
			var junctionTableName = hostTable.Schema + "_" + hostTable.Name + "_" + relationshipName + "_JunctionedWith_" + foreignTable.Schema + "_" + foreignTable.Name;
			// The scalar is 1 when the leaf column exists in the foreign table and 0 otherwise.
			var foreignColumnInHostTableExistsQuery = @"IF EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + foreignTable.Schema + @"' AND Table_Name='" + foreignTable.Name + @"' AND Column_Name='" + leafKey.Name + @"')
                                    BEGIN
                                       SELECT 1
                                    END
                                 ELSE
                                    BEGIN
                                       SELECT 0 
                                    END";
			// This runs the same 1-or-0 check for a column of the leaf name in the host table.
			var hostColumnInForeignTableExistsQuery = @"IF EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + hostTable.Schema + @"' AND Table_Name='" + hostTable.Name + @"' AND Column_Name='" + leafKey.Name + @"')
                                    BEGIN
                                       SELECT 1
                                    END
                                 ELSE
                                    BEGIN
                                       SELECT 0 
                                    END";
			// Argument order matters here: the guarded foreign script, the guarded create script,
			// the junction name, then the two existence checks.
			queries = new RelationshipQueries(ensureNotExistForeignCreateQuery, ensureNotExistCreateQuery,
															junctionTableName, foreignColumnInHostTableExistsQuery,
															hostColumnInForeignTableExistsQuery);
			return leafKey;
		}


		public override string BuildLeftOuterJoin(RelationshipResolver rel, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false)
		{
			return BuildJoin(rel, JoinType.LeftOuterJoin, foreignAlias: foreignAlias, hostAlias: hostAlias, inverted: inverted, skipHostToJoinTable: skipHostToJoinTable);
		}


		/// <summary>
		/// When no custom table is given and the foreign type has no TableAttribute, a table is
		/// synthesized in the host's schema. For host table "Order" and relationship "Lines" it is
		/// named "Order_Lines". It has no custom-fields or settings table and copies the host's
		/// IsDataCollectEditable.
		/// </summary>
		ColumnAttribute BuildOneToManyLeaf(IEntityDBInitializer entityInitializer, Type foreignRelationshipPropertyType, string relationshipName,
																 ForeignAttribute foreignAttribute, TableAttribute customForeignTable,
																 out IEntityDBInitializer foreignInitializer, out RelationshipQueries queries)
		{
			const bool isOneToMany = true;
			if (customForeignTable == null && foreignRelationshipPropertyType.GetTypeInfo().GetCustomAttribute<TableAttribute>() == null) {
				customForeignTable = new TableAttribute(entityInitializer.Table.Name + "_" + relationshipName, entityInitializer.Table.Schema) {
					IncludeCustomFieldsTable = false,
					IncludeSettingsTable = false,
					IsDataCollectEditable = entityInitializer.Table.IsDataCollectEditable
				};
			}

			return BuildLeaf(entityInitializer, foreignRelationshipPropertyType, relationshipName, foreignAttribute, isOneToMany,
											customForeignTable, out foreignInitializer, out queries);
		}


		public override RelationshipTypeData Initialize(IRelationshipInputData inputData)
		{
			// Unpacks the input data into the explicit overload below.
			return Initialize(inputData.HostInitializer, inputData.ForeignRelationshipPropertyType, inputData.ForeignAttribute, inputData.CustomTableAttribute,
											 inputData.RelationshipName);
		}


		public override RelationshipTypeData Initialize(IEntityDBInitializer entityInitializer, Type foreignRelationshipPropertyType,
																									 ForeignAttribute foreignAttribute,
																									 TableAttribute customForeignTable, string relationshipName)
		{
			// The check runs before any initializer is touched. AssignDataFromDataSet later reads
			// the leaf value through the property of this name.
			if (foreignAttribute.LeafKeyPropertyName.IsNullOrEmpty()) {
				var msg = "When using " + nameof(OneToManyIDInForeignStrategy) + " relationship the LeafKeyPropertyName must be specified.";
				throw new EntityConfigurationException(msg);
			}
			var leafColumn = BuildOneToManyLeaf(entityInitializer, foreignRelationshipPropertyType, relationshipName, foreignAttribute, customForeignTable,
																					out var foreignInitializer, out var queries);
			// The relationship column lives only in the foreign table, and no junction table is
			// involved.
			const bool hasForeignColumnsInHostTable = false;
			const bool hasHostColumnsInForeignTable = true;
			const bool hasJunctionTable = false;

			// RelationshipColumns holds exactly the leaf column; the other methods read it with
			// First().
			var returnData = new DefaultRelationshipData() {
				Queries = queries,
				HasForeignColumnsInHostTable = hasForeignColumnsInHostTable,
				HasHostColumnsInForeignTable = hasHostColumnsInForeignTable,
				HasJunctionTable = hasJunctionTable,
				ForeignInitializer = foreignInitializer,
				RelationshipColumns = new List<ColumnAttribute>() { leafColumn }
			};

			return returnData;
		}


		/// <summary>
		/// The foreign row is related when its leaf column holds the key of an existing host row.
		/// </summary>
		public override bool DoesHostHaveRelationshipToForeignValue(RelationshipResolver rel, IDBConnectionProvider connectionProvider, IEntityModel foreignEntity)
		{
			var leafColumn = rel.RelData.RelationshipColumns.First();
			var foreignKey = rel.ForeignInitializer.KeyPair;
			var hostKeyColumn = rel.InputData.HostInitializer.KeyPair.Value;
			// Counts foreign rows whose key equals @val and whose leaf value matches some existing
			// host key.
			var sqlCommand = "SELECT COUNT(" + leafColumn.Name + ") FROM " + rel.ForeignInitializer.TableKey + " WHERE [" + foreignKey.Value.Name + "]=@val AND [" + leafColumn.Name + "] IN (SELECT [" + hostKeyColumn.Name + "] FROM " + rel.InputData.HostInitializer.TableKey + ")";

			var count = DALUtils.Inline.GetScalar(connectionProvider, sqlCommand, "@val", foreignKey.Key.GetValue(foreignEntity));

			// The scalar is parsed through its string form. A count of 0 means unrelated, and any
			// other count, such as 1, means related.
			return int.Parse(count.ToString()) != 0;
		}


		/// <summary>
		/// Host TableKey "H", leaf "OrderID" and foreign TableKey "F" give "H =&gt; OrderID-F".
		/// </summary>
		public override string ToString(RelationshipResolver rel)
		{
			var hostForeignKey = rel.InputData.HostInitializer.TableKey;
			string foreignForeignKey = rel.ForeignInitializer.TableKey;
			string between = " => ";

			foreignForeignKey = rel.RelData.RelationshipColumns.First().Name + "-" + foreignForeignKey;
			return hostForeignKey + between + foreignForeignKey;
		}


		[Obsolete]
		public override Dictionary<int, List<object>> InstanceForeignRelationships(RelationshipResolver rel, IStorageContext dbContext,
																																 bool populateAdditionalCollections,
																																 DbTransaction transaction, int id)
		{
			// This overload forwards with a null recursion shield.
			return InstanceForeignRelationships(rel, dbContext, populateAdditionalCollections, null, transaction, id);
		}


		/// <summary>
		/// Returns a single-entry dictionary keyed by id, holding every foreign entity whose leaf
		/// column equals id.
		/// </summary>
		public override Dictionary<int, List<object>> InstanceForeignRelationships(RelationshipResolver rel, IStorageContext dbContext,
																																 bool populateAdditionalCollections,
																																 IRelationshipRecursionShield recursionShield,
																																 DbTransaction transaction, int id)
		{
			var dict = new Dictionary<int, List<object>>();
			IDBSetInternal dbSetInternal = dbContext.GetDBSetInternal(rel.InputData.ForeignRelationshipPropertyType, rel.ForeignInitializer);
			// The lookup fails with NotImplementedException when the context has no DBSet for the
			// foreign type and initializer.
			if (dbSetInternal == null) {
				throw new NotImplementedException("Failed to find DBSet for: " + rel.InputData.ForeignRelationshipPropertyType.FullName + " on initializer " +
																					rel.ForeignInitializer.Type.FullName);
			}
			// The id is written straight into the filter text, so id 42 with leaf "OrderID" gives
			// "OrderID=42" and the parameter list stays empty.
			var query = $"{rel.RelData.RelationshipColumns.First().Name}={id}";
			var results = dbSetInternal.Retrieve(query, new List<object>(), transaction);
			var items = new List<object>();
			foreach (object item in results) {
				items.Add(item);
			}
			dict.Add(id, items);
			return dict;
		}


		/// <summary>
		/// Adds each foreign object to the host's relationship collection when its leaf value
		/// equals the host's ID; the DataRow and DataSet are not read.
		/// </summary>
		public override void AssignDataFromDataSet(RelationshipResolver relationshipResolver, IEntityModel hostEntity, DataRow hostEntityDataRow,
																							 DataSet dataSet, IEnumerable<object> foreignObjects)
		{
			var hostPropertyName = relationshipResolver.InputData.ForeignAttribute.LeafKeyPropertyName;
			var hostLeafKeyProperty =
					relationshipResolver.InputData.ForeignRelationshipPropertyType.GetRuntimeProperty(hostPropertyName);

			var collectionToAddTo = relationshipResolver.GetRelationshipValue(hostEntity);

			foreach (var foreignElement in foreignObjects) {
				// The leaf property is unboxed to int and compared with hostEntity.ID; objects
				// belonging to other hosts are skipped.
				var hostIDInLeaf = (int)hostLeafKeyProperty.GetValue(foreignElement);
				if (hostIDInLeaf != hostEntity.ID) {
					//Only add if the host ID in the entity matches the host ID in the leaf column
					continue;
				}

				// The collection's type is not known statically, so the first runtime method named
				// "Add" is located and invoked with the element.
				var addMethod = collectionToAddTo.GetType().GetRuntimeMethods().First(m => m.Name == "Add");
				addMethod.Invoke(collectionToAddTo, new[] { foreignElement });
			}
		}


		/// <summary>
		/// Leaves the host insert unchanged, as Initialize reports no foreign columns in the host
		/// table.
		/// </summary>
		public override void AppendForeignInsertQueryElementsToHostInsert(RelationshipResolver resolver, IDatabaseEntity model,
																																 ref string insertColNames, ref string insertColValues,
																																 List<object> tempParms, List<string> addedCols, ref int paramCount)
		{
		}


	}
}
