using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    ///  This class represents the information needed to understand a junction table in a database.  A junction table
    ///  is a table that relates to things that have a many to many relationship.
    /// </summary>
    public class JunctionTableDefinition
    {
        private readonly ISQLLanguageService _LanguageService;

        /// <summary>
        /// This constructor leaves EntityDescriptor null and IsDefaultJunctionTable false.
        /// </summary>
        [System.Obsolete]
        public JunctionTableDefinition(TableAttribute table, ColumnAttribute hostColumn, ColumnAttribute foreignColumn, bool isSelfReference, ISQLLanguageService languageService)
        {
            _LanguageService = languageService;
            Table = table;
            PrimaryColumn = hostColumn;
            ForeignColumn = foreignColumn;
            IsSelfReference = isSelfReference;
        }

        /// <summary>
        /// This property describes the junction table if it is a custom junction table.  Custom junction tables have a user generated SQL
        /// schema.
        /// </summary>
        public IEntityDBInitializer EntityDescriptor { get; }

        /// <summary>
        /// This is the constructor that should be used in all but exceptional circumstances.
        /// </summary>
        /// <param name="initializer">Describes the junction table</param>
        /// <param name="hostColumn">Describes the column in the junction table that corresponds to the primary table for a query. </param>
        /// <param name="foreignColumn">Describes the column in the junction table that corresponds to the table referenced in the query </param>
        /// <param name="isSelfReference">True if both the primary and references columns reference a table of the same type.</param>
        /// <param name="languageService">The language service that will be used to modify the junction table's SQL representation for easier use in code</param>
        public JunctionTableDefinition(IEntityDBInitializer initializer, ColumnAttribute hostColumn, ColumnAttribute foreignColumn, bool isSelfReference, ISQLLanguageService languageService, bool isDefaultJunctionTable)
        {
            // initializer must not be null; Table is read from it.
            _LanguageService = languageService;

            EntityDescriptor = initializer;
            Table = initializer.Table;
            PrimaryColumn = hostColumn;
            ForeignColumn = foreignColumn;
            IsSelfReference = isSelfReference;
            IsDefaultJunctionTable = isDefaultJunctionTable;
        }

        /// <summary>
        /// The definition of the junction table.  This is an attribute defined by the DALRINOR common libraries that details the name,
        /// and schema of the table in a database.
        /// </summary>
        public TableAttribute Table { get; }

        /// <summary>
        /// This corresponds to the primary table that initiated the query.  Adding items to the query will modify the 
        /// PrimaryCol of the new entries.  Deleting items from that table will delete rows whose primary column corresponds to the relevant row
        /// in the table for which the query was initiated.
        /// </summary>
        public ColumnAttribute PrimaryColumn { get; }

        /// <summary>
        /// This corresponds to the table referenced by the initiating query.  Adding items to the query will modify the ForeignCol of the new entries.
        /// </summary>
        public ColumnAttribute ForeignColumn { get; }

        /// <summary>
        /// If the relationships are self referential then it is important to know the table that initiated the relationships over the other that was
        /// </summary>
        public bool IsSelfReference { get; }

        /// <summary>
        /// Returns true if the table described by this class is the default junction table used by the tools.  False if it is a user specified
        /// junction table.
        /// </summary>
        public bool IsDefaultJunctionTable { get; }

        /// <summary>
        /// A string representation of the TableKey that is used by the entire library as a shortcode
        /// of the table name.
        /// </summary>
        /// <returns>String containing a shortcode for a table.</returns>
        public string TableKey()
        {
            return _LanguageService.TableKey(Table);
        }

        public void BuildClearAndInsertForOneToMany(IEntityModel item, IEntityDBInitializer initializer, IRelationshipResolver relationship, out string script, out object[] args)
        {
            var key = TableKey();
            var stmtTerm = _LanguageService.StatementDelimiter;
            // The relationship value must be a non-null sequence whose elements are
            // IDatabaseEntity, because the foreach casts each one.
            var en = (IEnumerable)relationship.GetRelationshipValue(item);

            string tempScript = "";

            var tempparams = new List<object>();
            // @PrimaryID is shared by the DELETE and every INSERT, so it is added to args only
            // once.
            tempScript += $"DELETE FROM {key} WHERE [{PrimaryColumn.Name}]=@PrimaryID{stmtTerm}{Environment.NewLine}";
            tempparams.Add("@PrimaryID");
            tempparams.Add(item.ID);
            var paramCount = 0;
            // An empty sequence leaves paramCount at zero and the script holding only the DELETE.
            foreach (IDatabaseEntity foreignEntity in en)
            {
                if (IsDefaultJunctionTable)
                {
                    // paramCount gives each row its own parameter name inside the single script.
                    tempScript += $"INSERT INTO {key} ({PrimaryColumn.Name}, {ForeignColumn.Name}) VALUES(@PrimaryID, @Model{paramCount}){stmtTerm}{Environment.NewLine}";
                    tempparams.Add($"@Model{paramCount}");
                    tempparams.Add(foreignEntity.ID);
                }
                else
                {
                    var multiInsertParams = new List<object>();
                    // Custom junction tables take their extra columns from EntityDescriptor.
                    BuildMultiInsertStatement(foreignEntity, EntityDescriptor, paramCount, multiInsertParams, out var multiInsertColumn, out var multiInsertValues);

                    tempScript += $"INSERT INTO {key} ({multiInsertColumn}) VALUES({multiInsertValues}){stmtTerm}{Environment.NewLine}";
                    tempparams.AddRange(multiInsertParams);
                }
                paramCount++;

            }

            if (paramCount != 0)
            {
                script = tempScript;
                args = tempparams.ToArray();
            }
            else
            {
                script = tempScript;
                args = tempparams.ToArray();
            }
        }

        private void BuildMultiInsertStatement(IDatabaseEntity model, IEntityDBInitializer initializer, int paramCount, List<object> tempParms, out string insertColNames, out string insertColValues)
        {
            var insertedCols = new List<string>();
            insertColNames = PrimaryColumn.Name + ", " + ForeignColumn.Name + ", ";
            var foreignParm = ForeignColumn.Name + paramCount;
            insertColValues = "@PrimaryID, @" + foreignParm + ", ";
            tempParms.Add("@" + foreignParm);
            tempParms.Add(model.ID);
            // insertedCols stops a column already written, such as the two key columns, from
            // appearing twice.
            insertedCols.Add(PrimaryColumn.Name);
            insertedCols.Add(ForeignColumn.Name);
            foreach (var c in initializer.ColumnAttributes)
            {
                var c1 = c.Value;
                if (!insertedCols.Contains(c1.Name))
                {
                    var data = c.Key.GetValue(model);
                    var parm = string.Format("{0}{1}", c1.Name, paramCount);
                    insertedCols.Add(c1.Name);
                    insertColNames = insertColNames + c1.Name + ", ";
                    insertColValues = insertColValues + "@" + parm + ", ";
                    tempParms.Add("@" + parm);
                    tempParms.Add(data);
                }
            }

            foreach (var resolver in initializer.RelationshipResolvers.Where(f => f.RelData.HasForeignColumnsInHostTable))
            {
                // Resolvers whose relationship keeps a foreign key in this table append their own
                // columns, values and parameters.
                resolver.AppendForeignEntityInsertElements(model, ref insertColNames, ref insertColValues, tempParms, insertedCols, ref paramCount);
            }

            // Removes the trailing ", " left by the appends.
            insertColNames = insertColNames.Trim(new[] { ',', ' ' });
            insertColValues = insertColValues.Trim(new[] { ',', ' ' });
        }

        /// <summary>
        /// Removes every link row for item, whatever it points to.
        /// </summary>
        public void CreateDeleteForEntity(IEntityModel item, IEntityDBInitializer initializer, IRelationshipResolver relationship, out string script, out object[] args)
        {
            var key = TableKey();
            string tempScript = "";
            var tempparams = new List<object>();
            tempScript += $"DELETE FROM {key} WHERE [{PrimaryColumn.Name}]=@PrimaryID{Environment.NewLine}";
            tempparams.Add("@PrimaryID");
            tempparams.Add(item.ID);
            args = tempparams.ToArray();
            script = tempScript;
        }

        /// <summary>
        /// Removes only the one row linking parentItem to childItem.
        /// </summary>
        public void CreateDeleteForSingleItem(IEntityModel parentItem, IEntityModel childItem, SqlImplementation implementation, out string script, out object[] args)
        {
            string tempScript = "";
            var tempparams = new List<object>();

            var key = TableKey();
            tempScript += $"DELETE FROM {key} WHERE [{PrimaryColumn.Name}]=@PrimaryID AND [{ForeignColumn.Name}]=@ItemID{Environment.NewLine}";
            tempparams.Add("@PrimaryID");
            tempparams.Add(parentItem.ID);

            tempparams.Add("@ItemID");
            tempparams.Add(childItem.ID);
            args = tempparams.ToArray();
            script = tempScript;
        }

        /// <summary>
        /// Writes only the two key columns, so any other column in the junction table must allow
        /// null or have a default.
        /// </summary>
        public void CreateInsertForSingleItem(IEntityModel item, IEntityModel childEntity, SqlImplementation implementation, out string script, out object[] args)
        {
            string tempScript = "";
            var tempparams = new List<object>();
            var key = TableKey();
            tempparams.Add("@PrimaryID");
            tempparams.Add(item.ID);
            tempparams.Add("@ChildID");
            tempparams.Add(childEntity.ID);
            tempScript += $"INSERT INTO {key} ({PrimaryColumn.Name}, {ForeignColumn.Name}) VALUES(@PrimaryID, @ChildID){Environment.NewLine}";

            script = tempScript;
            args = tempparams.ToArray();
        }

        /// <summary>
        /// Runs at once against the given provider, outside any script built by the other methods.
        /// </summary>
        public void RemoveLink(IEntityModel entity, IEntityModel childEntity, IDBConnectionProvider dbSetConnectionProvider)
        {
            CreateDeleteForSingleItem(entity, childEntity, dbSetConnectionProvider.Implementation, out string query, out object[] parms);
            DALUtils.Inline.ExecuteNonQuery(dbSetConnectionProvider, query, parms);
        }

        /// <summary>
        /// Inserts one link row immediately; the columns written are those of
        /// CreateInsertForSingleItem.
        /// </summary>
        public void AddLink(IEntityModel entity, IEntityModel childEntity, IDBConnectionProvider dbSetConnectionProvider)
        {
            CreateInsertForSingleItem(entity, childEntity, dbSetConnectionProvider.Implementation, out string query, out object[] parms);
            DALUtils.Inline.ExecuteNonQuery(dbSetConnectionProvider, query, parms);
        }
    }
}
