using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// The base class fo the strategies for each <see cref="RelationshipType"/>.
    /// </summary>
    public abstract class RelationshipTypeStrategy
    {
        /// <summary>
        /// Gets a string value that represents the full relationship between the host 
        /// and the foreign entity.
        /// </summary>
        public abstract string ToString(RelationshipResolver res);

        /// <summary>
        /// Creates the instance of <see cref="RelationshipTypeData"/> for this flavored
        /// strategy of relationships.
        /// </summary>
        protected abstract RelationshipTypeData CreateRelationshipData();

        /// <summary>
        /// Determines if a foreign entity is related to a host entity.
        /// </summary>
        public abstract bool DoesHostHaveRelationshipToForeignValue(RelationshipResolver res, IDBConnectionProvider connectionProvider, IEntityModel foreignEntity);

        /// <summary>
        /// Initializes <see cref="RelationshipResolver"/> with a type of <see cref="RelationshipTypeData"/>.
        /// </summary>
        public abstract RelationshipTypeData Initialize(IRelationshipInputData inputData);

		/// <summary>
		/// Initializes <see cref="RelationshipResolver"/> with a type of <see cref="RelationshipTypeData"/>.
		/// </summary>
		public abstract RelationshipTypeData Initialize(IEntityDBInitializer entityInitializer, Type foreignRelationshipPropertyType, ForeignAttribute foreignAttribute, TableAttribute customForeignTable, string inputDataRelationshipName);

        /// <summary>
        /// Returns a <see cref="Dictionary{TKey,TValue}"/> where <see cref="KeyValuePair{TKey,TValue}.Key"/>
        /// is the host entity ID and <see cref="KeyValuePair{TKey,TValue}.Value"/> is a collection
        /// of foreign entity objects related to the host entity.
        /// </summary>
        /// <remarks>
        /// For constructing <see cref="RelationshipType.OneToMany"/> relationships, some entities might 
        /// be constructed several times. Example, some "host" entities might have one or more related "foreign"
        /// entities and each of those "foreign" entities might have one or more related "host" entities.
        /// Imagine Steve Student is enrolled in three classes and Mark Math has six students. Then 
        /// this function would only construct Mark once for the Math class with six students where
        /// the "host" is Mark Math and the foreign entities are the six students in his class (6x Student Objects).
        /// Each student would have three instances of the class constructed for a total of 18 class instances 
        /// "inside" of the various students. It is then the job of this method to combine those 18 instances
        /// into a new list of 11 classes contained within a <see cref="Dictionary{TKey,TValue}"/> where their
        /// main key is the host object's ID primary key. Remember: every class has an ID from the database and
        /// only one instance of this object (class) is going to be constructed for the host. However 
        /// many instances of a "foreign" object that relates to the host are constructed is not controlled 
        /// by this method.
        /// </remarks>
        [Obsolete]
		public abstract Dictionary<int, List<object>> InstanceForeignRelationships(RelationshipResolver res, IStorageContext dbContext, bool populateAdditionalCollections, DbTransaction transaction, int id);

		public abstract Dictionary<int, List<object>> InstanceForeignRelationships(RelationshipResolver res, IStorageContext dbContext, bool populateAdditionalCollections, IRelationshipRecursionShield recursionShield, DbTransaction transaction, int id);

        /// <summary>
        /// Builds a SQL query INNER join for the host and foreign entity.
        /// </summary>
        /// <param name="inverted">
        /// The <see cref="RelationshipResolver.IsPropertyInline"/> is supposed to be value for the <see cref="res"/>
        /// of which it is passed in for. But if you pass in a wrong value then you can invert for the proper
        /// inline calculated column lookup expression to the proper inverted value.
        /// </param>
        public abstract string BuildInnerJoin(RelationshipResolver res, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false);

        /// <summary>
        /// Builds a SQL query LEFT OUTER join for the host and foreign entity.
        /// </summary>
        /// <param name="res">Required.</param>
        /// <param name="foreignAlias">Optional.</param>
        /// <param name="hostAlias">Optional.</param>
        /// <param name="inverted">
        /// The <see cref="RelationshipResolver.IsPropertyInline"/> is supposed to be value for the <see cref="res"/>
        /// of which it is passed in for. But if you pass in a wrong value then you can invert for the proper
        /// inline calculated column lookup expression to the proper inverted value.
        /// </param>
        public abstract string BuildLeftOuterJoin(RelationshipResolver res, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false);

        /// <summary>
        /// Builds a join exression for host and foreig entity.
        /// </summary>
        /// <param name="inverted">
        /// The <see cref="RelationshipResolver.IsPropertyInline"/>
        /// is supposed to be value for the <see cref="res"/>
        /// of which it is passed in for. But if you pass in a wrong value
        /// then you can invert for the proper inline calculated column lookup
        /// expression to the proper inverted value.
        /// </param>
        public abstract string BuildJoin(RelationshipResolver res, JoinType joinType = JoinType.FullOuter, string foreignAlias = "", string hostAlias = "", bool inverted = false, bool skipHostToJoinTable = false);

        /// <summary>
        /// Assign properties on a host and a collection of foreign entity objects to a <see cref="DataSet"/>
        /// to support loading many records at once from the database in a single query.
        /// </summary>
        /// <param name="relationshipResolver"></param>
        /// <param name="hostEntity"></param>
        /// <param name="hostEntityDataRow"></param>
        /// <param name="dataSet"></param>
        /// <param name="foreignObjects">
        /// Required.  Expecting a collection of fully instanced foreign objects.
        /// If you have no foreign entities based on property inline than feel empty this collection.
        /// If you only have one foreign entity one-to-one property based on a reference field on the host,
        /// you can just read the value from the read in the <see cref="DataRow"/>. It is when you've got one-to-many
        /// foreign objects then you need to supply this collection.
        /// </param>
        public abstract void AssignDataFromDataSet(RelationshipResolver relationshipResolver, IEntityModel hostEntity, DataRow hostEntityDataRow, DataSet dataSet, IEnumerable<object> foreignObjects);

        /// <summary>
        /// Sets up column names and values in a query if one has elements that have been
        /// appended to the host entity's insert relationship define query. The originally
        /// setup collections "addCols", "tempParms" and "paramCount" are supposed to have all the
        /// names and values of the already built up query. This method continues the query
        /// with those already passed over values.
        /// 
        /// Note: this does the work to setup properties based on AlsoInsert queries that match
        /// with the built up strategy.
        /// </summary>
        /// <param name="hostEntity">
        /// The host entity of which is having it's insert query built. The strategy
        /// for it's "AlsoInsert" attribute elements that match the current "type" of
        /// relationship where those param names and values are added into the collection parameters.
        /// </param>
        public abstract void AppendForeignInsertQueryElementsToHostInsert(RelationshipResolver relationshipResolver, IDatabaseEntity model, ref string insertColNames, ref string insertColValues, List<object> tempParms, List<string> addedCols, ref int paramCount);

        /// <summary>
        /// Builds the link-table definition and its create, foreign-key, key and drop scripts for a
        /// host type and a foreign property type. Both out values are assigned before the method
        /// returns, on either path. When no JunctionTableAttribute is found, a default two-column
        /// table is synthesized; otherwise the attributed type supplies the table and its columns.
        /// </summary>
        protected static JunctionTableDefinition BuildJunction(IEntityDBInitializer entityInitializer, Type foreignRelationshipPropertyType, string relationshipName, bool isOneToMany, TableAttribute customForeignTable, ISQLLanguageService languageService, out IEntityDBInitializer foreignInitializer, out RelationshipQueries queries)
        {
            var sTable = entityInitializer.Table;
            var sPK = entityInitializer.KeyPair.Value;

            var foreignType = foreignRelationshipPropertyType;
            foreignInitializer = EntityDBInitializer.GetOrCreate(foreignType, languageService, null, customForeignTable);
            // EnsureInitialized is skipped while the foreign initializer is still initializing, so
            // a cycle of relationships does not re-enter its own setup.
            if (!foreignInitializer.IsInitializing)
            {
                foreignInitializer.EnsureInitialized(); //We need this done already by now, don't try to lazy initialize.
            }

            // Only the first property on the foreign type that carries JunctionTableAttribute is
            // considered; any others are ignored here.
            var hostPropertyInfo = foreignType.GetRuntimeProperties().FirstOrDefault(rp => rp.GetCustomAttribute<JunctionTableAttribute>() != null);
            Type type = null;
            JunctionTableAttribute jta = null;
            EntityDBInitializer jtInit = null;
            if (hostPropertyInfo != null)
            {
                type = RelationshipResolver.GetForeignType(null, hostPropertyInfo);
                jta = hostPropertyInfo.GetCustomAttribute<JunctionTableAttribute>();
            }

            var foreignTable = foreignInitializer.Table;
            var foreignPK = foreignInitializer.KeyPair.Value;

            // Named after the foreign table plus "ID"; it is used only to compose the fallback
            // join-table name below.
            var hostCol = new ColumnAttribute(foreignTable.Name + "ID", SqlDbType.Int);
            TableAttribute joinTable;
            ColumnAttribute fkJoinHost, fkJoinTarget;

            //If there is no junction table defined.
            if (jta == null)
            {
                // Default naming example: host "Order" and foreign "Product" give
                // "Order_JoinTo_Product" in the host schema, with columns OrderID and ProductID.
                joinTable = new TableAttribute(sTable.Name + "_JoinTo_" + foreignTable.Name, sTable.Schema);
                joinTable.IncludeSettingsTable = false;
                joinTable.IncludeCustomFieldsTable = false;

                joinTable.IsDataCollectEditable = foreignTable.IsDataCollectEditable;
                fkJoinHost = new ColumnAttribute(sTable.Name + "ID", SqlDbType.Int);
                fkJoinTarget = new ColumnAttribute(foreignTable.Name + "ID", SqlDbType.Int);
            }
            else
            {
                // type is non-null here because jta is only set when hostPropertyInfo was found. A
                // TableAttribute on that type wins over every naming option below.
                joinTable = type.GetTypeInfo().GetCustomAttribute<TableAttribute>();

                if (joinTable == null)
                {
                    var jtTableAppend = sTable.Name + "_" + hostCol.Name + "_" + foreignTable.Name;
                    var schemaAppend = sTable.Schema;

                    // Precedence: TableName overrides AppendName, which overrides the default
                    // "host_hostCol_foreign" name. SchemaName overrides whichever schema was
                    // chosen.
                    if (!string.IsNullOrEmpty(jta.AppendName))
                    {
                        jtTableAppend = foreignTable.Name + jta.AppendName;
                        schemaAppend = foreignTable.Schema;
                    }

                    if (!string.IsNullOrEmpty(jta.TableName))
                    {
                        jtTableAppend = jta.TableName;
                    }

                    if (!string.IsNullOrEmpty(jta.SchemaName))
                    {
                        schemaAppend = jta.SchemaName;
                    }

                    joinTable = new TableAttribute(jtTableAppend, schemaAppend);
                    joinTable.IncludeSettingsTable = false;
                    joinTable.IncludeCustomFieldsTable = false;
                }

                // Applied on both paths, including to a TableAttribute read from the type.
                joinTable.IsDataCollectEditable = foreignTable.IsDataCollectEditable;

                jtInit = EntityDBInitializer.GetOrCreate(type, languageService, null, joinTable);

                // First throws if the attributed type has no column named PrimaryColumn or
                // ForeignColumn, so those names must match column names on the junction type
                // exactly.
                fkJoinHost =
                    jtInit.ColumnAttributes.First(kvp => kvp.Key.Name == jta.PrimaryColumn)
                        .Value;
                fkJoinTarget =
                    jtInit.ColumnAttributes.First(kvp => kvp.Key.Name == jta.ForeignColumn)
                        .Value;
            }

            //Figure out if we must use the nullable constraint for the foreign keys.
            var isNullable = true;
            var isRecursive = false;
            // A self-referencing relationship needs two distinct column names. With the default
            // table, both would otherwise be "<Table>ID", so the target becomes
            // "Affiliated<Table>ID".
            if (foreignInitializer == entityInitializer)
            {
                //Recursive many-to-many.
                if (jtInit == null)
                {
                    fkJoinHost = new ColumnAttribute(sTable.Name + "ID", SqlDbType.Int);
                    fkJoinTarget = new ColumnAttribute("Affiliated" + foreignTable.Name + "ID", SqlDbType.Int);
                }

                // Recursive links make both foreign keys non-nullable; all other links keep them
                // nullable.
                isNullable = false;
                isRecursive = true;
            }

            List<ColumnAttribute> joinTableColumns;
            if (jtInit == null) { joinTableColumns = new List<ColumnAttribute>(){fkJoinHost, fkJoinTarget}; }
            else { joinTableColumns = jtInit.ColumnAttributes.Values.ToList(); }

            //We want the Junction table to have a unique name across more than one schema.
            var jtable = sTable.Schema + "_" + sTable.Name + "_" + 
                         relationshipName + "_JunctionedWith_" + foreignTable.Schema + "_" + foreignTable.Name + "_" + fkJoinTarget.Name;
            // For one-to-many only the target column is passed, so only the target column is in
            // the drop set; otherwise both key columns are.
            List<ColumnAttribute> fkHostDropColumns;
            if(isOneToMany)
                fkHostDropColumns = new List<ColumnAttribute>(){fkJoinTarget};
            else
                fkHostDropColumns = new List<ColumnAttribute>() { fkJoinHost, fkJoinTarget };

            string strCreateTable;

            //Need to build a new table definition or just grab the type info of an existing table definition from jta for a reduced scope
            //for generating Foreign key constraints from this junction table.
            if (jtInit == null) { strCreateTable = languageService.CreateJunctionTable(joinTable, joinTableColumns, fkHostDropColumns); }
            else { strCreateTable = jtInit.CreateSqlScript; }

            var createPk = "";
            var dropPK = "";
            var deletePK = "";
            var selectPK = "";
            var dropTable = languageService.DropTable(joinTable);

            string fkHostName, fkTargetName, copy;

            // Both CreateForeignKey calls write the same copy variable, so only the second value
            // survives. The key scripts kept in the queries come from the host call only; deletePK
            // and selectPK from the target call are not used further.
            var fkHost = languageService.CreateForeignKey(joinTable, fkJoinHost, sTable, sPK, isNullable, out fkHostName,
                out copy, out createPk, out dropPK);
            var fkTarget = languageService.CreateForeignKey(joinTable, fkJoinTarget, foreignTable, foreignPK, isNullable, out fkTargetName,
                out copy, out deletePK, out selectPK);

            var strCreationScript = strCreateTable + Environment.NewLine + fkHost + Environment.NewLine + fkTarget;
            // Drop order is both foreign-key names first and then the table, because the table
            // cannot be dropped while constraints still reference it.
            var strJTDropScript = fkHostName + Environment.NewLine + fkTargetName + dropTable + Environment.NewLine;
            var strJTDatabasePK = createPk;
            var strJTDatabaseDeletePK = dropPK;

            queries = new RelationshipQueries(strJTDropScript, strCreationScript, jtable, strJTDatabasePK, strJTDatabaseDeletePK);

            if (jtInit == null)
            {
                // The synthesized table is mapped onto DefaultJunctionTable, with ForeignID and
                // HostID bound to the generated columns, so it can be loaded like any entity.
                var atType = typeof(DefaultJunctionTable);
                var propToColumn = new Dictionary<PropertyInfo, ColumnAttribute>();
                propToColumn.Add(atType.GetRuntimeProperty("ForeignID"), fkJoinTarget);
                propToColumn.Add(atType.GetRuntimeProperty("HostID"), fkJoinHost);

                jtInit = EntityDBInitializer.CreateCustom(atType, languageService, joinTable, propToColumn);
                jtInit.EnsureInitialized();
                return new JunctionTableDefinition(jtInit, fkJoinHost, fkJoinTarget, isRecursive, languageService, true);
            }
            else
            {
                // Attributed junction types are registered on the foreign initializer. That list
                // is not de-duplicated, but DefinedJunctionTables is de-duplicated by table.
                foreignInitializer.ManyToManyPropertyInitializers.Add(jtInit);

                var jun = new JunctionTableDefinition(jtInit, fkJoinHost, fkJoinTarget, isRecursive, languageService, false);
                if (!foreignInitializer.DefinedJunctionTables.Any(j => j.Table.Equals(jun.Table)))
                {
                    foreignInitializer.DefinedJunctionTables.Add(jun);
                    // More than one distinct junction table per foreign type is only traced, not
                    // rejected; the definition is still added and returned.
                    if (foreignInitializer.DefinedJunctionTables.Count > 1)
                    {
                        Trace.WriteLine("Found undefined behavior, only a single defined junction table is supported at this time.");
                    }
                }
                return jun;
            }
        }

        class DefaultJunctionTable : DatabaseEntity
        {
            public int HostID { get; set; }
            public int ForeignID { get; set; }

            /// <summary>
            /// ID and Guid are hidden from property browsers because only HostID and ForeignID are
            /// meaningful for a link row.
            /// </summary>
            [Browsable(false)]
            public override int ID { get; set; }
            [Browsable(false)]
            public override string Guid { get; set; }
        }
    }
}
