using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Common.DB.PCL
{
    public sealed class ForeignAttribute : Attribute
    {
        public ForeignAttribute.TableAttributeSource TableSource { get; }

        [Obsolete("Use the contructor that takes the guid key.")]
        public Relationships Relationship { get; }

        /// <summary>
        /// Property reads the TableAttribute on the property itself, giving null if there is none.
        /// CustomTableProvider requires a TableProviderAttribute on the property and creates a
        /// fresh provider on every call. ForeignType is not handled here and ends in
        /// ArgumentOutOfRangeException.
        /// </summary>
        public TableAttribute GetCustomForeignTable(Type typeWherePropertyIsDefined, PropertyInfo propertyInfo)
        {
            switch (TableSource)
            {
                case TableAttributeSource.Property:
                    return propertyInfo.GetCustomAttribute<TableAttribute>();
                case TableAttributeSource.CustomTableProvider:
                    {
                        var tableAttr = propertyInfo.GetCustomAttribute<TableProviderAttribute>();
                        // The provider type needs a public parameterless constructor and must
                        // implement ITableProvider. Otherwise this line throws.
                        var instance = (ITableProvider)Activator.CreateInstance(tableAttr.TableProviderClass);
                        return instance.BuildTable(typeWherePropertyIsDefined, propertyInfo);
                    }
            }
            throw new ArgumentOutOfRangeException();
        }

        public string OneToOneForeignColumnName { get; set; }

        public string LeafKeyPropertyName { get; set; }

        public bool IsDefaultRelationship { get; }

        public string RelationshipName { get; set; }

        /// <summary>
        /// The default set is the same as Rel.ALL.
        /// </summary>
        public RelationshipFeature Features { get; set; } = RelationshipFeature.Reports | RelationshipFeature.Annotation | RelationshipFeature.ImportExport | RelationshipFeature.Filter;

        public bool CreateForeignKey { get; set; } = true;

        public RelationalAction Actions { get; set; } = RelationalAction.Create | RelationalAction.Retrieve | RelationalAction.Update | RelationalAction.Delete;

        public static class Rel
        {
            /// <summary>
            /// ALL is 2|4|8|22 = 30. Filter already carries the Reports and Annotation bits.
            /// ANNOTION_FILTER_REPORTS is 22, which equals Filter on its own.
            /// </summary>
            public const RelationshipFeature ALL = RelationshipFeature.Reports | RelationshipFeature.Annotation |
                                                   RelationshipFeature.ImportExport | RelationshipFeature.Filter;

            public const RelationshipFeature ANNOTION_FILTER_REPORTS = RelationshipFeature.Annotation | RelationshipFeature.Reports | RelationshipFeature.Filter;
        }

        /// <summary>
        /// The default Actions value sets all four bits, 15.
        /// </summary>
        [Flags]
        public enum RelationalAction
        {
            Create = 1,
            Retrieve = 1 << 1,
            Update = 1 << 2,
            Delete = 1 << 3,

            /// <summary>
            /// The names callers also use for the same bits. DELETE_NULL_ON_DELETE has a bit of
            /// its own.
            /// </summary>
            Read = Retrieve,
            Select = Retrieve,
            RetrieveForeignData = Retrieve,
            UpdateForeign = Update,
            SaveNewRecordsOnSave = Create,
            DELETE_CASCADE_ON_DELETE = Delete,
            DELETE_NULL_ON_DELETE = 1 << 4,
        }

        /// <summary>
        /// None is 1, not 0, so it is a real bit. HasFlag(None) is false for ALL (30). Filter =
        /// 2|4|16 = 22, so setting Filter also sets Reports and Annotation, and HasFlag(Filter)
        /// needs all three bits.
        /// </summary>
        [Flags]
        public enum RelationshipFeature
        {
            None = 1,
            Reports = 1 << 1,
            Annotation = 1 << 2,
            ImportExport = 1 << 3,
            Filter = Reports | Annotation | (1 << 4)
        }

        [Obsolete("Rely on strategies based on the type.")]
        public enum Relationships
        {
            Undefined,
            OneToOne,
            OneToManyLeaf,
            OneToManyJunction,
            ManyToMany,
            OneToOneLeaf,

            /// <summary>
            /// The names callers also use, each mapped to a relationship strategy by the resolver.
            /// </summary>
            Parent,
            Collection,
            HierarchyParent,
            HierarchyCollection
        }

        /// <summary>
        /// Instructs the Dynamic Reporter where to look for the table attribute.
        /// </summary>
        public enum TableAttributeSource
        {
            ForeignType,
            Property,
            CustomTableProvider,

            /// <summary>
            /// The names callers also use for the foreign type's own table.
            /// </summary>
            Default = ForeignType,
            Primary = ForeignType
        }

        /// <summary>
        /// Define that the relationship describe by this property and foreign type can also generate an SQL join to arrive at the custom relationship.
        /// To use the old system..use the constructor that takes the ForeignAttribute.Relationship enum.
        /// </summary>
        [Obsolete("All refernces to the Relationships enum should be removed and convert to using the strategy for all functions and behaviors.")]
        public ForeignAttribute(Relationships relationship, TableAttributeSource tableSource = TableAttributeSource.ForeignType)
        {
            TableSource = tableSource;
            Relationship = relationship;
            // Only this constructor marks the relationship as the default one. The string
            // constructors set IsDefaultRelationship to false.
            IsDefaultRelationship = true;
        }

        [Obsolete("Switch to using the string, string, TableNameSource constructor and pass in the PropertyName + the string 'ID' as the relationshipName.")]
        public ForeignAttribute(string relationshipTypeIdentifier, TableAttributeSource tableSource = TableAttributeSource.ForeignType)
        {
            TableSource = tableSource;
            RelationshipIdentifier = relationshipTypeIdentifier;
            IsDefaultRelationship = false;
        }

        /// <summary>
        /// Define that the relationship describe by this property and foreign type can also generate an SQL join to arrive at the custom relationship.
        /// </summary>
        /// <param name="relationshipTypeIdentifier">Must match the string used in the element xml that defines this property. e.g. <element ... ><Relationships><Relationship type="StudyGroupName" ... /></Relationships></element></param>
        /// <param name="relationshipName">Used as an alias to definitively locate a specific relationship. Must not be null or empty.</param>
        /// <param name="tableSource"></param>

        public ForeignAttribute(string relationshipTypeIdentifier, string relationshipName, TableAttributeSource tableSource = TableAttributeSource.ForeignType)
        {
            TableSource = tableSource;
            RelationshipIdentifier = relationshipTypeIdentifier;
            IsDefaultRelationship = false;
            RelationshipName = relationshipName;
        }

        /// <summary>
        /// This is a unique identifier for the relationship.
        /// </summary>
        public string RelationshipIdentifier { get; }
    }
    
    public class TableProviderAttribute : Attribute
    {
        public Type TableProviderClass { get; }

        public TableProviderAttribute(Type tableProviderClass)
        {
            TableProviderClass = tableProviderClass;
        }
    }

    /// <summary>
    /// The self-referencing constraint with new() keeps every provider creatable through
    /// Activator.CreateInstance in GetCustomForeignTable.
    /// </summary>
    public abstract class TableProvider<T> : ITableProvider where T : TableProvider<T>, new()
    {
        public abstract TableAttribute BuildTable(Type typeWherePropertyIsDefined, PropertyInfo propertyInfo);
    }

    public sealed class ForeignKeyAttribute : Attribute
    {
        /// <summary>
        /// identifies another property that needs to b loaded when this property is loaded.
        /// </summary>
        public string PropertyName { get; }

        public ForeignKeyAttribute(string propName)
        {
            PropertyName = propName;
        }
    }

    [Obsolete("Moving to the ForeignLookupAttribute in the Core.Beta namespace.")]
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ForeignLookupAttribute : Attribute
    {
        /// <summary>
        /// key to lookup schema.bin file to define table, schema, foreignColumn names - will also be used to determine if
        /// we are using the schema info or some extra properties
        /// </summary>
        public string BriefLookupName { get; }

        public bool PursueProperty { get; }

        /// <summary>
        /// values defined in the foreign table that will be used as the actual values for the other property
        /// example would be "StateName" if we are returning a State field that we want the name of the state and not the ID (stored in this instance).
        /// </summary>
        public string ForeignColumnName { get; set; }

        /// <summary>
        /// names of the table where this lookup value comes from
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// will use the schema.bin to discover the values needed for the lookup...."State" for example
        /// </summary>
        /// <param name="briefLookupName"></param>
        public ForeignLookupAttribute(string briefLookupName)
        {
            BriefLookupName = briefLookupName;
        }

        /// <summary>
        /// The brief will not work for this entitiy...pursue another property..which should be defined within the settings instance.
        /// </summary>
        /// <param name="property"></param>
        /// <param name="pursueProperty"></param>
        public ForeignLookupAttribute(string property, bool pursueProperty)
        {
            BriefLookupName = property;
            PursueProperty = pursueProperty;
        }

        /// <summary>
        /// Leaves BriefLookupName null and PursueProperty false.
        /// </summary>
        public ForeignLookupAttribute()
        {

        }

    }

    public sealed class IdentityAttribute : Attribute
    {
        public bool IsIdentity { get; }

        public IdentityAttribute(bool isIdentity)
        {
            IsIdentity = isIdentity;
        }
    }

    /// <summary>
    /// Defines the columns used to generate a one to many or many to many relationship as defined in the table att
    /// </summary>
    public sealed class JunctionTableAttribute : Attribute
    {
        public string PrimaryColumn { get; }

        public string ForeignColumn { get; }

        public string AppendName { get; } = "";

        /// <summary>
        /// Initialize the explicit table name used to hold the relationship when the name of the table of the host property is not enough to identify you want.
        /// </summary>
        public string TableName { get; } = "";

        public string SchemaName { get; } = "";

        /// <summary>
        /// This JucntionTable name is not ambigious...the hostColumn itself must be unique enough to create a junction table based on itself.
        /// </summary>
        /// <param name="hostColumn"></param>
        /// <param name="foreignColumn"></param>
        public JunctionTableAttribute(string hostColumn, string foreignColumn)
        {
            PrimaryColumn = hostColumn;
            ForeignColumn = foreignColumn;
        }

        /// <summary>
        /// Only this constructor sets TableName and SchemaName. The other constructors leave them,
        /// and AppendName, as empty strings, never null.
        /// </summary>
        public JunctionTableAttribute(string hostColumn, string foreignColumn, string tableName, string schemaName)
        {
            PrimaryColumn = hostColumn;
            ForeignColumn = foreignColumn;
            TableName = tableName;
            SchemaName = schemaName;
        }

        /// <summary>
        /// This JunctionTable name is ambigious...the hostColumn must be appended a  name to create this unique junction table.
        /// </summary>
        /// <param name="hostColumn"></param>
        /// <param name="foreignColumn"></param>
        /// <param name="appendName"></param>
        public JunctionTableAttribute(string hostColumn, string foreignColumn, string appendName)
        {
            PrimaryColumn = hostColumn;
            AppendName = appendName;
            ForeignColumn = foreignColumn;
        }
    }

    public class ManualInitializationAttribute : Attribute
    {
        /// <summary>
        /// Does nothing in itself. Helps to identify leaf classes that require manually initialize these classes.
        /// Example: HistoryManager initialize - default settings.xml is not built for DAL, causing these classes to be null.
        /// </summary>
        public bool IsManualInitialization { get; set; }

        public ManualInitializationAttribute(bool isManual)
        {
            IsManualInitialization = isManual;
        }
    }

    public sealed class NotNullAttribute : Attribute
    {
    }
 
    [DebuggerDisplay("Table={Schema}.{Name} IsDataCollectEditable={IsDataCollectEditable} IncludeCustomFieldsTable={IncludeCustomFieldsTable} IncludeSettingsTable={IncludeSettingsTable} ")]
    public sealed class TableAttribute : Attribute, IEquatable<TableAttribute>
    {
        /*
         * Returns indication of whether a database view should be created for the type with the database table retrieval logic.
        */
        public bool CreateView
        {
            get;
            set;
        }

        public enum InheritanceRule
        {
            TablePerConcreteType,
            TablePerType,
            TablePerHierarchy,

            /// <summary>
            /// The name callers also use for a table per type, the base type getting a table of
            /// its own.
            /// </summary>
            CREATEBASE = TablePerType
        }

        /// <summary>
        /// Describes the schema the table is defined in.
        /// </summary>
        public string Schema { get; }

        /// <summary>
        /// Describes the name of the table.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The schema defaults to "dbo" and inheritance to TablePerConcreteType.
        /// </summary>
        public TableAttribute(string name, string schema = "dbo") : this(name, schema, InheritanceRule.TablePerConcreteType)
        {
            
        }

        public TableAttribute(string name, InheritanceRule inheritance, string schema = "dbo") : this(name, schema, inheritance)
        {
            
        }

        /// <summary>
        /// Enable or disable reading and using table specific settings
        /// </summary>
        public bool IncludeSettingsTable { get; set; } = true;

        /// <summary>
        /// Enable or disable reading and using custom fields defined by the user
        /// </summary>
        public bool IncludeCustomFieldsTable { get; set; } = true;

        public bool InitializeDBContext { get; set; } = true;

        public TableAttribute(string name, string schema, InheritanceRule inheritance)
        {
            Name = name;
            Schema = schema;
            Inheritance = inheritance;
        }

        public InheritanceRule Inheritance { get; }

        private bool _IsDataCollectEditable = false;

        /// <summary>
        /// DataCollect Editable type is marked read only if this set to false
        /// </summary>
        public bool IsDataCollectEditable {
            get
            {
                return _IsDataCollectEditable;
            }
            set
            {
                // Only a change from true to false is traced. Setting true, or setting the same
                // value again, is silent.
                if(_IsDataCollectEditable && !value)
                {
                    System.Diagnostics.Trace.WriteLine("Data collect editable being set from True to False.");
                }
                _IsDataCollectEditable = value;
            }
        }

        #region Equality

        public bool Equals(TableAttribute other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // string.Equals is ordinal and case-sensitive, so "dbo" and "DBO" differ. base.Equals
            // compares the attribute's fields too, so flags such as IncludeSettingsTable must also
            // match.
            return base.Equals(other) && string.Equals(Schema, other.Schema) && string.Equals(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is TableAttribute && Equals((TableAttribute)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ (Schema != null ? Schema.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                return hashCode;
            }
        }

        public static bool operator ==(TableAttribute left, TableAttribute right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(TableAttribute left, TableAttribute right)
        {
            return !Equals(left, right);
        }

        #endregion
    }

    public sealed class TableInitializationAttribute : Attribute
    {
        /// <summary>
        /// Specify a where clause that will be applied when retrieving data for the type.
        /// </summary>
        public string SelectWhereClause { get; set; } = "";

        public bool SkipSchemaChanges { get; set; }
        public bool ReadDataOnly { get; set; }
    }

    public delegate void BulkFileImporterStatusUpdatedEventHandler(object sender, BulkFileImporterEventArgs reloadProgressEvent);

    public class BulkFileImporter
    {
        public event BulkFileImporterStatusUpdatedEventHandler BulkFileImporterStatusUpdated;

        private void OnBulkFileImporterStatusUpdated(int pctDone)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate.
            BulkFileImporterStatusUpdatedEventHandler handler = BulkFileImporterStatusUpdated;
            if (handler != null)
            {
                handler(this, new BulkFileImporterEventArgs(pctDone));
            }
        }

        private void OnBulkFileImporterStatusUpdated(string status)
        {
            BulkFileImporterStatusUpdatedEventHandler handler = BulkFileImporterStatusUpdated;
            if (handler != null)
            {
                handler(this, new BulkFileImporterEventArgs(status));
            }

        }

        /// <summary>
        /// Empty strings are rejected with ArgumentNullException, just like nulls. The transaction
        /// must belong to a SqlConnection, because Import_SaveToDB casts it to one.
        /// </summary>
        public void Import(DbTransaction transaction, string textFile, string delimiter, string tableName, bool append)
        {
            if (transaction == null)
            {
                throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null.");
            }

            if (String.IsNullOrEmpty(textFile))
            {
                throw new ArgumentNullException("textFile", "Parameter 'textFile' can not be null.");
            }

            if (String.IsNullOrEmpty(delimiter))
            {
                throw new ArgumentNullException("delimiter", "Parameter 'delimiter' can not be null.");
            }

            if (String.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName", "Parameter 'tableName' can not be null.");
            }

            IList<string> lines = null;
            try
            {
                // The whole file is read up front, because lines.Count is needed for the progress
                // percentage.
                lines = DALRINOR.Common.PCL.PortableUtils.ReadWeirdTextFile(textFile, Environment.NewLine, Encoding.Default);				
            }
            catch (Exception e)
            {
                throw new DALRINOR.Common.PCL.DALRINORCommonPortableException("Exception parsing textfile into lines.", e);
            }
            int size = 0;
            // WHERE 1=0 returns no rows but gives the DataTable the destination's columns and
            // types in table order. File fields map to columns by position, not by name.
            using (DataTable data = DALUtils.Inline.GetDataTable(transaction, String.Format("SELECT * FROM {0} WHERE 1=0", tableName)))
            {
                Dictionary<string, string> defaultDbValues = new Dictionary<string, string>();
                List<string> functionDefaults = new List<string>();

                // Only columns that have a default constraint are read. The schema and name are
                // resolved from the table name, the same way the table itself is selected.
                string defaultQuery = "select COLUMN_NAME, COLUMN_DEFAULT from INFORMATION_SCHEMA.COLUMNS where TABLE_SCHEMA = (select SCHEMA_NAME(schema_id) from sys.objects where object_id = OBJECT_ID(@tableName)) and TABLE_NAME = OBJECT_NAME(OBJECT_ID(@tableName)) and COLUMN_DEFAULT is not null";

                //In case, we are dealing with a temporary named table
                if (tableName.StartsWith("#"))
                {
                    // Temp tables live in tempdb under a padded, suffixed name, hence the lookup
                    // of this session's name through OBJECT_ID. The batch then switches back to the transaction's database, with ]
                    // doubled for the bracketed identifier.
                    defaultQuery = string.Format("USE tempdb; select COLUMN_NAME, COLUMN_DEFAULT from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME = OBJECT_NAME(OBJECT_ID('tempdb..' + @tableName)) and COLUMN_DEFAULT is not null; USE [{0}]", transaction.Connection.Database.Replace("]", "]]"));
                }

                using (DataTable defaultTable = DALUtils.Inline.GetDataTable(transaction, defaultQuery, "@tableName", tableName))
                {
                    foreach (DataRow row in defaultTable.Rows)
                    {
                        string cleanDefault = row["COLUMN_DEFAULT"].ToString();
                        // Strips every parenthesis and single quote. For example, ((0)) becomes 0
                        // and ('abc') becomes abc. A default that calls a function, such as
                        // (getdate()), is evaluated on the server instead; one of a
                        // uniqueidentifier column, such as (newid()), is made per row.
                        if (Regex.IsMatch(cleanDefault, @"\w\s*\("))
                        {
                            functionDefaults.Add(row["COLUMN_NAME"].ToString());
                            if (data.Columns[row["COLUMN_NAME"].ToString()].DataType != typeof(Guid))
                            {
                                cleanDefault = Convert.ToString(DALUtils.Inline.GetScalar(transaction, "select " + cleanDefault));
                            }
                        }
                        else
                        {
                            cleanDefault = cleanDefault.Replace("(", string.Empty).Replace(")", string.Empty).Replace("'", string.Empty);
                        }
						defaultDbValues.Add(row["COLUMN_NAME"].ToString(), cleanDefault);
                    }
                }
                int lastReportedProgess = 0;
                int lineCounter = 0;

                try
                {
                    foreach (string line in lines)
                    {
                        lineCounter++;
                        // Approximates the chunk size as characters plus 2 per line break. Empty
                        // lines count too, so a 98-character line adds 100.
                        size += line.Length + 2;

                        // An empty line adds no row, but it still counts toward progress and size.
                        if (!line.IsNullOrEmpty())
                        {
                            string[] parts = line.Split(new string[] { delimiter }, StringSplitOptions.None);
                            DataRow dataRow = data.NewRow();
                            // This default data value logic can be moved to a better location, but it needs to be in here now since the boolean value doesn't set correctly
                            //We will do this once per line populated
                            DateTime minSQLDateTime_JavaUse = new DateTime(1900, 1, 1, 0, 0, 0);
                            DateTime maxSQLDateTime_JavaUse = new DateTime(2079, 6, 6, 11, 59, 59);
                            // A line with more fields than the table has columns fails at
                            // Columns[index] and is reported as Invalid Column Data.
                            for (int columnCounter = 0; columnCounter < parts.Length; columnCounter++)
                            {
                                string columnName = string.Empty;
                                string textFileColumnData = parts[columnCounter];

                                try
                                {
                                    columnName = data.Columns[columnCounter].ColumnName;

                                    if (!string.IsNullOrEmpty(textFileColumnData))
                                    {
                                        if (data.Columns[columnCounter].DataType == typeof(bool))
                                        {
                                            // Only the exact text "1" is true. "true", "t" and "0"
                                            // all become false.
                                            dataRow[columnCounter] = textFileColumnData == "1";
                                        }
                                        else if (data.Columns[columnCounter].DataType == typeof(DateTime))
                                        {
                                            // limit checks that use the datetime objects
                                            if (DateTime.Compare((DateTime)Convert.ChangeType(textFileColumnData, data.Columns[columnCounter].DataType), minSQLDateTime_JavaUse) < 0)
                                            {
                                                dataRow[columnCounter] = minSQLDateTime_JavaUse;
                                            }
                                            else if (DateTime.Compare((DateTime)Convert.ChangeType(textFileColumnData, data.Columns[columnCounter].DataType), maxSQLDateTime_JavaUse) > 0)
                                            {
                                                dataRow[columnCounter] = maxSQLDateTime_JavaUse;
                                            }
                                            else
                                            {
                                                dataRow[columnCounter] = Convert.ChangeType(textFileColumnData, data.Columns[columnCounter].DataType);
                                            }
                                        }
                                        else
                                        {
                                            // Convert.ChangeType parses with the current culture,
                                            // so numbers and dates must be written in that
                                            // culture's format.
                                            dataRow[columnCounter] = Convert.ChangeType(textFileColumnData, data.Columns[columnCounter].DataType);
                                        }
                                    }
                                    else
                                    {
                                        //Might need to check the default constraint of this table (or the default type) and populate the data explicitly
                                        DataColumn currColumn = data.Columns[columnCounter];
                                        // An empty field in a nullable column stays DBNull. A
                                        // non-null column gets the database default if one was
                                        // read and otherwise stays DBNull, unlike missing trailing
                                        // columns below.
                                        if (!currColumn.AllowDBNull)
                                        {
                                            if (defaultDbValues.ContainsKey(currColumn.ColumnName))
                                            {
                                                //Java uses t/f (instead of 1/0)
                                                //Using the default value as read out of INFORMATION_SCHEMA
                                                if (data.Columns[columnCounter].DataType == typeof(bool))
                                                {
                                                    dataRow[columnCounter] = defaultDbValues[currColumn.ColumnName] == "1";
                                                }
                                                else if (data.Columns[columnCounter].DataType == typeof(Guid))
                                                {
                                                    // Convert.ChangeType makes no Guid from text, and each row needs its own new GUID.
                                                    dataRow[columnCounter] = functionDefaults.Contains(currColumn.ColumnName) ? Guid.NewGuid() : new Guid(defaultDbValues[currColumn.ColumnName]);
                                                }
                                                else
                                                {
                                                    dataRow[columnCounter] = Convert.ChangeType(defaultDbValues[currColumn.ColumnName], data.Columns[columnCounter].DataType);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {

                                    throw new DALRINOR.Common.PCL.DALRINORCommonPortableException("Invalid Column Data. Column Index: " + columnCounter + ". Column Name: " + columnName + ". File Column Data: " + textFileColumnData);
                                }
                            }

                            // Columns after the last field are filled only when they are not
                            // nullable: first from the database default, otherwise from the CLR
                            // default such as 0 or false, or an empty string for a string column.
                            for (int completeColumns = parts.Length; completeColumns < data.Columns.Count; completeColumns++)
                            {
                                DataColumn currColumn = data.Columns[completeColumns];
                                if (!currColumn.AllowDBNull)
                                {
                                    if (defaultDbValues.ContainsKey(currColumn.ColumnName))
                                    {
                                        //Java uses t/f (instead of 1/0)
                                        //Using the default value as read out of INFORMATION_SCHEMA
                                        if (data.Columns[completeColumns].DataType == typeof(bool))
                                        {
                                            dataRow[completeColumns] = defaultDbValues[currColumn.ColumnName] == "1";
                                        }
                                        else if (data.Columns[completeColumns].DataType == typeof(Guid))
                                        {
                                            dataRow[completeColumns] = functionDefaults.Contains(currColumn.ColumnName) ? Guid.NewGuid() : new Guid(defaultDbValues[currColumn.ColumnName]);
                                        }
                                        else
                                        {
                                            dataRow[completeColumns] = Convert.ChangeType(defaultDbValues[currColumn.ColumnName], data.Columns[completeColumns].DataType);
                                        }
                                    }
                                    else
                                    {
                                        //If the column has no default constraint...we need to supply at a bare minimium a value for instances not-null constraints.
                                        dataRow[completeColumns] = data.Columns[completeColumns].DataType == typeof(string) ? string.Empty : Activator.CreateInstance(data.Columns[completeColumns].DataType);
                                    }
                                }
                            }

                            data.Rows.Add(dataRow);
                        }

                        int pctDone = lineCounter * 100 / lines.Count;
                        if (pctDone != lastReportedProgess)
                        {
                            lastReportedProgess = pctDone;
                            OnBulkFileImporterStatusUpdated(lastReportedProgess);
                        }

                        // The chunk is flushed once it passes 1,000,000 counted characters. append
                        // is then forced to true so later chunks do not empty the table again.
                        if (size > 1000000)
                        {
                            Import_SaveToDB(transaction, data, append, tableName);
                            size = 0;
                            append = true;

                            data.Rows.Clear();
                        }
                    }

                    //Because of the 1,000,000 limit on size, this has the chance to execute twice, so check size amount.
                    if (size > 0)
                        Import_SaveToDB(transaction, data, append, tableName);

                    // -1 signals completion and is sent only after the final write.
                    OnBulkFileImporterStatusUpdated(-1);
                }
                catch (Exception e)
                {
                    throw new DALRINOR.Common.PCL.DALRINORCommonPortableException("Exception importing text file (Line #" + lineCounter + ")", e);
                }
            }
        }

        public void Import(DbTransaction transaction, string textFile, string delimiter, string tableName)
        {
            this.Import(transaction, textFile, delimiter, tableName, false);
        }

        public void Import(DbTransaction transaction, string textFile, string tableName)
        {
            this.Import(transaction, textFile, "\t", tableName, false);
        }

        public void Import(DbTransaction transaction, string textFile, string tableName, bool append)
        {
            this.Import(transaction, textFile, "\t", tableName, append);
        }

        public void Import(IDBConnectionProvider sqlConnectionInfo, string textFile, string delimiter, string tableName, bool append)
        {
            // All chunks, including the emptying of the table, run in one transaction. If Import
            // throws, the transaction is disposed uncommitted and the whole import rolls back.
            using (var _connection = sqlConnectionInfo.CreateConnection(ConnectionString.ADONET))
            {
                _connection.Open();
                using (var transaction = _connection.BeginTransaction())
                {
                    this.Import(transaction, textFile, delimiter, tableName, append);
                    transaction.Commit();
                }
                _connection.Close();
            }
        }

        public void Import(IDBConnectionProvider sqlConnectionInfo, string textFile, string delimiter, string tableName)
        {
            this.Import(sqlConnectionInfo, textFile, delimiter, tableName, false);
        }
      
        public void Import(IDBConnectionProvider sqlConnectionInfo, string textFile, string tableName)
        {
            this.Import(sqlConnectionInfo, textFile, "\t", tableName, false);
        }

        public void Import(IDBConnectionProvider sqlConnectionInfo, string textFile, string tableName, bool append)
        {
            this.Import(sqlConnectionInfo, textFile, "\t", tableName, append);
        }

        private void Import_SaveToDB(DbTransaction transaction, DataTable table, bool append, string tableName)
        {
            try
            {
                string script = string.Empty;
                // The table is emptied only on the first write of a non-append import, inside the
                // caller's transaction.
                if (!append)
                {
                    try
                    {
                        script = String.Format(DbDAL.Common.DbScripts.UtilEmptyTableSQL, tableName);
                        DALUtils.Inline.ExecuteNonQuery(transaction, script);
                    }
                    catch (Exception e)
                    {
                        string exceptionMessage = String.Format("Error while importing data into table '{0}': Unable to empty table using SQL:{2}{2}--------{2}{1}{2}--------", tableName, script, Environment.NewLine);
                        throw new DALRINOR.Common.PCL.DALRINORCommonPortableException(exceptionMessage, e);
                    }
                }

                // KeepIdentity inserts identity values from the file as they are instead of
                // generating new ones. A connection that is not SqlConnection fails the cast and
                // is wrapped below.
                System.Data.SqlClient.SqlBulkCopy sbc = new System.Data.SqlClient.SqlBulkCopy((System.Data.SqlClient.SqlConnection)transaction.Connection, System.Data.SqlClient.SqlBulkCopyOptions.KeepIdentity, (System.Data.SqlClient.SqlTransaction)transaction);
                sbc.BatchSize = 500;

                sbc.DestinationTableName = tableName;
                // No column mappings are set, so SqlBulkCopy maps by ordinal, matching the column
                // order from the WHERE 1=0 query.
                sbc.WriteToServer(table);                
            }
            catch (Exception e)
            {
                throw new DALRINOR.Common.PCL.DALRINORCommonPortableException("Exception inserting data into table: " + tableName, e);
            }
        }

    }

    public class BulkFileImporterEventArgs : EventArgs
    {
        /// <summary>
        /// Built from a percentage, Status stays null. Built from a status, PctDone stays 0.
        /// </summary>
        public BulkFileImporterEventArgs(int pctDone)
        {
            PctDone = pctDone;
        }

        public BulkFileImporterEventArgs(string status)
        {
            Status = status;
        }

        public int PctDone { get; set; }

        public string Status { get; set; }
    }
}
