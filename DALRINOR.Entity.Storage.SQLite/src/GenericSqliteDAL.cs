/*
 * Maps a class T, through its TableAttribute, ColumnAttribute, KeyAttribute and IdentityAttribute
 * markings, onto one SQLite table and runs insert, read, update, delete, upsert and table-creation
 * commands for it. On the first public call, InitializeOMDAL reflects over T once, fills the
 * column and key maps, and has the Build methods turn them into SQL text cached in _Queries under
 * fixed names. Each operation then looks up its text, turns the item into alternating name/value
 * parameters with ToParams, and runs it through Inline on the connection provider or the given
 * transaction. Returned rows become new T instances through ToItem, which matches result column
 * names against the maps.
 */
using DALRINOR.Common.DB.PCL;
using static DALRINOR.Common.DB.PCL.DALUtils;
using DALRINOR.Common.DB.PCL.DAL;
using DALRINOR.Common.Extensions.PCL;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Data;
using System.Data.Common;

namespace DALRINOR.Entity.Storage.SQLite
{
    /// <summary>
    /// T needs a parameterless constructor so ToItem can create one per row; the maps and queries
    /// below stay unset until InitializeOMDAL first runs.
    /// </summary>
    public class GenericSqliteDAL<T> : GenericDAL<T>, ITableDAL<T>, IEntityDAL<T> where T : new()
    {
        /// <summary>
        /// Key property with its column attribute; starts as a null pair and is replaced by
        /// ParseEntityDefinition, which throws when no key exists, so after initialization both
        /// halves are set.
        /// </summary>
        protected KeyValuePair<PropertyInfo, ColumnAttribute> _KeyPair = new KeyValuePair<PropertyInfo, ColumnAttribute>(null, null);
        /// <summary>
        /// Column name to attribute, and below column name to property; ToItem uses both to map
        /// each result column back onto T.
        /// </summary>
        private Dictionary<string, ColumnAttribute> _ColNameColAttributes;
        private Dictionary<string, PropertyInfo> _ColNamePropInfo;
        /// <summary>
        /// Every mapped property with its single ColumnAttribute, in reflection order; the Build
        /// methods and ToParams walk it, so this order fixes both column and parameter order.
        /// </summary>
        private Dictionary<PropertyInfo, ColumnAttribute> _ColumnAttributes;
        private bool _IsInitialized;
        /// <summary>
        /// SQL text built once per instance, keyed by operation name such as "Create" or "Update".
        /// </summary>
        private Dictionary<string, string> _Queries;
        private TableAttribute _TableAttribute;
        /// <summary>
        /// Passed to Combine by every builder; both constructors set it true, so a table schema,
        /// when present, is always put in front of the name.
        /// </summary>
        private bool _appendSchema;
        private List<PropertyInfo> _ForeignObjects;
        /// <summary>
        /// True unless the key carries an IdentityAttribute with IsIdentity false; while true the
        /// key is left out of insert parameters and its value is computed in SQL.
        /// </summary>
        private bool _KeyIsIdentity = true;

        /// <summary>
        /// The schemaDAL argument is accepted and ignored; behaviour matches the single-argument
        /// constructor.
        /// </summary>
        [Obsolete("SchemaDAL is no longer used.")]
        public GenericSqliteDAL(IDBConnectionProvider connectionProvider, ISchemaDAL schemaDAL) : base(connectionProvider)
        {
            _appendSchema = true;
        }

        public GenericSqliteDAL(IDBConnectionProvider connectionProvider) : base(connectionProvider)
        {
            _appendSchema = true;
        }

        /// <summary>
        /// Builds the table name the queries wrap in brackets: Schema "main" and Name "Person" give
        /// "main.Person", which callers write as the single identifier "[main.Person]"; with no
        /// schema, or useSchema false, the result is just "Person".
        /// </summary>
        private string Combine(TableAttribute ta, bool useSchema)
        {
            if (useSchema && ta.Schema != null)
            {
                return String.Join(".", ta.Schema, ta.Name);
            }
            return ta.Name;
        }

        private string BuildCreate(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string colNames = "";
            string colVals = "";

            foreach (var da in columnAttributes)
            {
                var pi = da.Key;
                var ca = da.Value;

                colNames += "[" + ca.Name + "], ";

                if (_KeyIsIdentity && da.Key.Name == keyPair.Key.Name)
                {
                    colVals += "(SELECT COALESCE(MAX("+ ca.Name + ")+1, 1) FROM [" + Combine(ta, _appendSchema) + "]), ";
                }
                else
                {
                    colVals += "@" + ca.Name + ", ";
                }
            }
            // Trim removes the trailing ", " the loop leaves after the last entry.
            colVals = colVals.Trim().Trim(',', ' ');
            colNames = colNames.Trim().Trim(',', ' ');
            string query = "INSERT INTO [" + Combine(ta, _appendSchema) + "] (" + colNames + ") VALUES(" + colVals + "); " + System.Environment.NewLine;

            // The trailing SELECT follows the key's IdentityAttribute: IsIdentity true reads
            // last_insert_rowid(), false returns the constant '-1', and no attribute reads the key
            // column of the row whose rowid was just inserted.
            var idAttributes = keyPair.Key.GetCustomAttributes<IdentityAttribute>();
            if (idAttributes.Any())
            {
                if (idAttributes.First().IsIdentity == true)
                {
                    query += "SELECT last_insert_rowid() AS [" + keyPair.Value.Name + "];";
                }
                else
                {
                    query += "SELECT '-1' AS [" + keyPair.Value.Name + "];";
                }
            }
            else
            {
                query += "SELECT [" + keyPair.Value.Name + "] FROM [" + Combine(ta, _appendSchema) + "] " + @"WHERE rowid = last_insert_rowid();";
            }
            return query;  
        }

        /// <summary>
        /// Appends a bracketed lower-case type name and NOT NULL to the bracketed column name, e.g.
        /// an Int column Age gives [Age][int] NOT NULL. Every non-key column passes through here
        /// while InitializeOMDAL builds the table script, so one column of a throwing type fails
        /// initialization and with it every operation of this instance.
        /// </summary>
        private string BuildCreateColumnDefinition(PropertyInfo pi, ColumnAttribute ca)
        {
            string def = "[" + ca.Name + "]";
            switch (ca.Type)
            {

                case SqlDbType.Int:
                    def += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                // VarChar is the only type that gets a size suffix.
                case SqlDbType.VarChar:

                    def += "[" + ca.Type.ToString().ToLower() + "]";
                    // Only a length attribute sizes the column, so one beside Required gives one suffix.
                    var valTypes = pi.ValidationAttributes().Where(vt => vt is StringLengthAttribute);
                    if (valTypes.Any())
                    {
                        foreach (var vt in valTypes)
                        {
                            if (vt is StringLengthAttribute)
                            {
                                var sla = vt as StringLengthAttribute;
                                // Lengths under 8000 become an explicit size, e.g.
                                // StringLength(50) gives "(50) NOT NULL". Larger lengths, and a
                                // column without a length attribute, give "(7999)": SQLite reads
                                // no "(MAX)".
                                if (sla.MaximumLength < 8000)
                                {
                                    def += string.Format("({0}) NOT NULL", sla.MaximumLength);
                                }
                                else
                                {
                                    def += "(7999) NOT NULL";
                                }
                            }
                            else
                            {
                                def += "(7999) NOT NULL";
                            }
                        }
                    }
                    else
                    {
                        def += "(7999) NOT NULL";
                    }
                    break;
                case SqlDbType.DateTime:
                    def += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                case SqlDbType.BigInt:
                case SqlDbType.Binary:
                case SqlDbType.Bit:
                case SqlDbType.Char:
                case SqlDbType.Decimal:
                case SqlDbType.Float:
                case SqlDbType.Image:
                case SqlDbType.Money:
                case SqlDbType.NChar:
                case SqlDbType.NText:
                case SqlDbType.NVarChar:
                case SqlDbType.Real:
                case SqlDbType.UniqueIdentifier:
                case SqlDbType.SmallDateTime:
                    def += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                case SqlDbType.SmallInt:
                case SqlDbType.SmallMoney:
                case SqlDbType.Text:
                case SqlDbType.Timestamp:
                case SqlDbType.TinyInt:
                    def += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                case SqlDbType.VarBinary:
                case SqlDbType.Variant:
                case SqlDbType.Xml:
                case SqlDbType.Udt:
                case SqlDbType.Structured:
                case SqlDbType.Date:
                case SqlDbType.Time:
                case SqlDbType.DateTime2:
                case SqlDbType.DateTimeOffset:
                // Each type listed here, and any value not named above, ends in
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return def;
        }

        /// <summary>
        /// Builds the upsert batch CreateOrUpdate reads as a table: when a row with the key
        /// parameter exists, it sets only columns whose attribute has Update set; otherwise it
        /// inserts every column except an identity key. Either branch returns one row holding the
        /// key column and a Created bit, 0 for update and 1 for insert, which CreateOrUpdate
        /// parses.
        /// </summary>
        private string BuildCreateOrUpdate(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string query = "";
            string updateParamList = "";
            string insertParamList = "";
            string columnNames = "";
            foreach (var da in columnAttributes)
            {
                // An identity key is never written here, only matched in the WHERE clauses, which
                // is why ToParams(item, true) must still supply it.
                if (_KeyIsIdentity && da.Key.Name == keyPair.Key.Name)
                {
                    continue;
                }
                var pi = da.Key;
                var ca = da.Value;
                if (ca.Update)
                {
                    updateParamList += "[" + ca.Name + "]=@" + ca.Name + ", ";
                }
                columnNames += ca.Name + ", ";
                insertParamList += "@" + ca.Name + ", ";
            }
            updateParamList = updateParamList.Trim().Trim(',', ' ');
            insertParamList = insertParamList.Trim().Trim(',', ' ');
            columnNames = columnNames.Trim().Trim(',', ' ');
            query = @"
            IF EXISTS (SELECT * FROM [" + Combine(ta, _appendSchema) + "] WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name  +  @")
               BEGIN
                  UPDATE [" + Combine(ta, _appendSchema) + "] SET " + updateParamList + " "
                        + "WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name + @"
                  SELECT (SELECT [" + keyPair.Value.Name + "] FROM [" + Combine(ta, _appendSchema) + "] "
                              + "WHERE [" + keyPair.Value.Name + @"]=@" + keyPair.Value.Name + @") 
                             AS [" + keyPair.Value.Name + @"], CAST(0 AS BIT) AS [Created];
               END
            ELSE
               BEGIN
                  INSERT INTO [" + Combine(ta, _appendSchema) + "] (" + columnNames + @") VALUES(" + insertParamList + @"); 
                  SELECT last_insert_rowid() AS [" + keyPair.Value.Name + @"], CAST(1 AS BIT) AS [Created];
               END";
            return query;
        }

        /// <summary>
        /// Deletes by key alone, so Delete binds just the key's name and value.
        /// </summary>
        private string BuildDelete(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string query = "DELETE FROM [" + Combine(ta, _appendSchema)+ "] WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name;
            return query;
        }

        /// <summary>
        /// Builds CREATE TABLE with the key definition first, then each other column through
        /// BuildCreateColumnDefinition, one per line.
        /// </summary>
        private string BuildInitializeTable(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string cols = "";
            foreach (var da in columnAttributes)
            {
                if (da.Key.Name == keyPair.Key.Name)
                {
                    continue;
                }
                var pi = da.Key;
                var ca = da.Value;
                cols += BuildCreateColumnDefinition(pi, ca) + ", " + System.Environment.NewLine;
            }
            // Cuts the last ", " and line break. This needs at least one non-key column: with
            // none, cols is empty and the negative length makes Substring throw.
            cols = cols.Substring(0, cols.Length - (2 + System.Environment.NewLine.Length));  // get rid of comma
            var identity = keyPair.Key.GetCustomAttributes<IdentityAttribute>();
            string querypk = "";
            // A key without IdentityAttribute, or with IsIdentity true, becomes e.g. [Id] [int]
            // PRIMARY KEY NOT NULL; a key with IsIdentity false gets a plain column definition and
            // no PRIMARY KEY clause.
            if (identity.Any() == false || identity.First().IsIdentity == true)
            {
                querypk = "[" + keyPair.Value.Name + "] [" + keyPair.Value.Type.ToString().ToLower() + "] PRIMARY KEY NOT NULL";
            }
            else
            {
                querypk = BuildCreateColumnDefinition(keyPair.Key, keyPair.Value);
            }
            string query = "CREATE TABLE [" + Combine(ta, _appendSchema) + @"] (
             " + querypk + ", \r\n             " + cols + ");";
            return query;
        }

        /// <summary>
        /// Selects every mapped column, key included, by its unbracketed name, so each result
        /// column name equals a ColumnAttribute name and ToItem can find its property.
        /// </summary>
        private string BuildRetrive(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string columnList = "";
            foreach (var da in columnAttributes)
            {
                {
                    var pi = da.Key;
                    var ca = da.Value;
                    columnList += ca.Name + ", ";
                }
            }
            columnList = columnList.Trim().Trim(',', ' ');

            string query = "SELECT " + columnList + " FROM [" + Combine(ta, _appendSchema) + "]";
            return query;
        }

        /// <summary>
        /// Same column list as BuildRetrive, filtered on the key parameter, which RetrieveSingular
        /// binds as its only parameter.
        /// </summary>
        private string BuildRetriveSingular(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string columnList = "";
            foreach (var da in columnAttributes)
            {
                var pi = da.Key;
                var ca = da.Value;
                columnList += ca.Name + ", ";
            }
            columnList = columnList.Trim().Trim(',', ' ');

            string query = "SELECT " + columnList + " FROM [" + Combine(ta, _appendSchema) + "]"
                    + " WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name + ";";
            return query;
        }

        /// <summary>
        /// Sets each non-key column whose attribute has Update set and matches on the key. The key
        /// is skipped whatever _KeyIsIdentity says; Update binds ToParams(item, true) so the key
        /// value is present for the WHERE clause.
        /// </summary>
        private string BuildUpdate(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string paramList = "";
            foreach (var da in columnAttributes)
            {
                if (da.Key.Name == keyPair.Key.Name)
                {
                    continue;
                }
                {
                    var pi = da.Key;
                    var ca = da.Value;
                    if (ca.Update)
                    {
                        paramList += "[" + ca.Name + "]=@" + ca.Name + ", ";
                    }
                }
            }
            paramList = paramList.Trim().Trim(',', ' ');
            string query = "UPDATE [" + Combine(ta, _appendSchema) + "] SET " + paramList
                           + " WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name + ";";
            return query;
        }

        public override int Create(T item, DbTransaction transaction = null)
        {
            InitializeOMDAL();

            string query;
            _Queries.TryGetValue("Create", out query);

            object[] parameters = ToParams(item);

            object scalar = null;
            
            if (transaction == null)
            {
                scalar = Inline.GetScalar(ConnectionProvider, query, parameters);
            }
            else
            {
                scalar = Inline.GetScalar(transaction, query, parameters);
            }

            if (_KeyIsIdentity)
            {
                // The trailing SELECT must return a value whose text reads as a 32-bit integer,
                // otherwise parsing throws here.
                return Int32.Parse(scalar.ToString());
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Reads only the first row's Created flag. When the row was inserted, the key value from
        /// that row is converted with the key's SqlDbType and written into the item's key property,
        /// so the caller finds the new key on the item. The return value is -1 in every case.
        /// </summary>
        public override int CreateOrUpdate(T item, out bool wasCreated, DbTransaction transaction = null)
        {
            InitializeOMDAL();

            string query;
            _Queries.TryGetValue("CreateOrUpdate", out query);

            // The existence check and the WHERE clause need the key parameter, so the identity
            // pair is appended here.
            object[] parameters = ToParams(item, true);
            DataTable dt = null;

            if (transaction == null)
            {
                dt = Inline.GetDataTable(ConnectionProvider, true, query, parameters);
            }
            else
            {
                dt = Inline.GetDataTable(transaction, query, parameters);
            }

            // Rows[0] requires the batch to return at least one row.
            var row = dt.Rows[0];
            wasCreated = Boolean.Parse(row["Created"].ToString());

            ColumnAttribute ca = _KeyPair.Value;
            PropertyInfo pi = _KeyPair.Key;
            if (wasCreated)
            {
                pi.SetValue(item, SQLToDotNETUtils.ToDotNET(row[ca.Name], ca.Type));
            }
            return -1;
        }

        /// <summary>
        /// Overload that discards wasCreated and runs outside any transaction.
        /// </summary>
        public int CreateOrUpdate(T item)
        {
            bool wasCreated;
            return CreateOrUpdate(item, out wasCreated, null);
        }

        public override void Delete(T item, DbTransaction transaction = null)
        {
            InitializeOMDAL();

            string query;
            _Queries.TryGetValue("Delete", out query);

            if (transaction == null)
            {
                // Only the key is bound, named as the key column with an @ prefix to match
                // BuildDelete; the affected-row count is ignored in both branches.
                var drt = Inline.ExecuteNonQuery(ConnectionProvider, query, "@"+_KeyPair.Value.Name, _KeyPair.Key.GetValue(item));
            }
            else
            {
                var dr = Inline.ExecuteNonQuery(transaction, query, "@"+_KeyPair.Value.Name, _KeyPair.Key.GetValue(item)); 
            }
        }

        /// <summary>
        /// Runs once per instance: reflects over T, then builds every query. ParseEntityDefinition
        /// must run first, since the builders read the _KeyIsIdentity, _KeyPair and column map it
        /// fills. If parsing or any builder throws, _IsInitialized stays false and the next call
        /// starts over with fresh maps.
        /// </summary>
        protected void InitializeOMDAL()
        {
            if (_IsInitialized)
            {
                return;
            }
            var type = typeof(T);

            _KeyPair = new KeyValuePair<PropertyInfo, ColumnAttribute>(null, null);
            _ColumnAttributes = new Dictionary<PropertyInfo, ColumnAttribute>();
            _ColNamePropInfo = new Dictionary<string, PropertyInfo>();
            _ColNameColAttributes = new Dictionary<string, ColumnAttribute>();
            _ForeignObjects = new List<PropertyInfo>();
            // True takes every runtime property of T, inherited ones included.
            bool includeInherit = true;
            ParseEntityDefinition(type, out _KeyPair, out _TableAttribute, _ColumnAttributes, _ColNamePropInfo, _ColNameColAttributes, out _KeyIsIdentity, _ForeignObjects, includeInherit);

            _Queries = new Dictionary<string, string>();

            _Queries.Add("Retrieve", BuildRetrive(_TableAttribute, _ColumnAttributes, _KeyPair));
            _Queries.Add("RetrieveSingular", BuildRetriveSingular(_TableAttribute, _ColumnAttributes, _KeyPair));
            string create = BuildCreate(_TableAttribute, _ColumnAttributes, _KeyPair);
            _Queries.Add("Create", create);
            _Queries.Add("Delete", BuildDelete(_TableAttribute, _ColumnAttributes, _KeyPair));
            string update = BuildUpdate(_TableAttribute, _ColumnAttributes, _KeyPair);
            _Queries.Add("Update", update);
            _Queries.Add("InitializeTable", BuildInitializeTable(_TableAttribute, _ColumnAttributes, _KeyPair));
            // All queries are built here even if only one is ever run, so a failure in any builder
            // blocks every operation.
            _Queries.Add("CreateOrUpdate", BuildCreateOrUpdate(_TableAttribute, _ColumnAttributes, _KeyPair));

            foreach (var query in _Queries.Values)
            {
                // Writes each query to the trace listeners, separated by blank lines.
                Trace.WriteLine(query + System.Environment.NewLine + System.Environment.NewLine);
            }
            _IsInitialized = true;
        }

        /// <summary>
        /// Fills the caller's maps from T's attributes: a property with exactly one ColumnAttribute
        /// becomes a column, and such a property with a KeyAttribute becomes the key. A property
        /// without a ColumnAttribute but with a ForeignAttribute goes to foreignObjects; other
        /// properties are ignored. It throws DALInitializationException for several KeyAttributes
        /// on one property, a second key property, several ColumnAttributes, or no key; two
        /// properties sharing a column name make Dictionary.Add throw.
        /// </summary>
        private static void ParseEntityDefinition(Type type, out KeyValuePair<PropertyInfo, ColumnAttribute> keyPair, out TableAttribute tableAttribute, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, Dictionary<string, PropertyInfo> colNamePropInfo, Dictionary<string, ColumnAttribute> colNameColAttributes, out bool keyIsIdentity, List<PropertyInfo> foreignObjects, bool inherit)
        {
            keyIsIdentity = true;
            keyPair = new KeyValuePair<PropertyInfo, ColumnAttribute>(null, null);
            // Null when T has no TableAttribute; every builder reads it through Combine, so T must
            // carry one.
            tableAttribute = type.GetTypeInfo().GetCustomAttribute<TableAttribute>();
            columnAttributes.Clear();
            colNamePropInfo.Clear();
            colNameColAttributes.Clear();
            IEnumerable<PropertyInfo> pis;
            if (inherit)
            {
                pis = type.GetRuntimeProperties();
            }
            else
            {
                // With inherit false, only properties T declares, plus inherited ones marked with
                // KeyAttribute.
                pis = type.GetRuntimeProperties().Where((pi) => pi.DeclaringType == type || pi.GetCustomAttributes<KeyAttribute>(true).Any());
            }
            PropertyInfo likelyID = null;
            foreach (var pi in pis)
            {
                var attributes = pi.GetCustomAttributes<ColumnAttribute>(true);
                if (attributes.Count() == 1)
                {
                    columnAttributes.Add(pi, attributes.First());
                    colNamePropInfo.Add(attributes.First().Name, pi);
                    colNameColAttributes.Add(attributes.First().Name, attributes.First());
                    var keyAttributes = pi.GetCustomAttributes<KeyAttribute>(true);
                    if (keyAttributes.Any())
                    {
                        if (keyAttributes.Count() > 1)
                        {
                            throw new DALInitializationException("Too many KeyAttribute's were found on " + pi.Name + ".", type);
                        }
                        if (keyPair.Key != null)
                        {
                            throw new DALInitializationException("'KeyAttribute' property was found a second time on " + pi.Name + ".", type);
                        }
                        keyPair = new KeyValuePair<PropertyInfo, ColumnAttribute>(pi, attributes.First());
                        var idents = pi.GetCustomAttributes<IdentityAttribute>(true);
                        // keyIsIdentity stays true, as BuildInitializeTable makes a key without
                        // IdentityAttribute the PRIMARY KEY whose value BuildCreate computes,
                        // unless the key carries an IdentityAttribute with IsIdentity false.
                        if (idents.Any())
                        {
                            var ident = idents.First();
                            keyIsIdentity = ident.IsIdentity;
                        }
                    }
                    else if (pi.Name.EqualsIgnoreCase("id"))
                    {
                        // A column named id in any letter case but lacking KeyAttribute stays
                        // mapped as an ordinary column; it is only remembered to name it in the
                        // missing-key error.
                        likelyID = pi;
                        continue;
                    }
                }
                else if (pi.GetCustomAttributes<ForeignAttribute>(true).Any())
                {
                    // Checked before the count above one, so a ForeignAttribute property is listed
                    // here even when it has several ColumnAttributes.
                    foreignObjects.Add(pi);
                    continue;
                }
                else if (attributes.Count() > 1)
                {
                    throw new DALInitializationException("Too many ColumnAttribute's were found on " + pi.Name + ".", type);
                }
            }
            // All properties have been seen; a missing key is fatal, and the message names the
            // likely id property when one was found.
            if (keyPair.Value == null)
            {
                if (likelyID == null)
                {
                    throw new DALInitializationException("'KeyAttribute' property was not found.", type);
                }
                else
                {
                    throw new DALInitializationException("'KeyAttribute' property was not found. Suspected key field: " + likelyID.Name, type);
                }
            }
        }

        /// <summary>
        /// Runs the CREATE TABLE script on the connection provider, outside any transaction; it
        /// does not look at whether the table already exists.
        /// </summary>
        public virtual void InitializeTable()
        {
            InitializeOMDAL();

            string query;
            _Queries.TryGetValue("InitializeTable", out query);

            var drt = Inline.ExecuteNonQuery(ConnectionProvider, query);
        }

        public virtual bool IsTableInitialized()
        {
            InitializeOMDAL();

            string q = "select count(*) from sqlite_master where type='table' AND name=@tableName";

            // SQLite has no information_schema: the table is looked up under the name
            // InitializeTable gave it, schema and name joined as Combine joins them.
            var result = Inline.GetScalar(ConnectionProvider, q, "@tableName", Combine(_TableAttribute, _appendSchema));

            var num = Int32.Parse(result.ToString());

            // Any count above zero means a table with that exact name exists.
            return num > 0;
        }

        /// <summary>
        /// Same as Retrieve with a null transaction.
        /// </summary>
        public override List<T> Retrieve()
        {
            return Retrieve(null);
        }

        /// <summary>
        /// Loads every row and maps each to a new T through ToItem; the list is empty when the
        /// table is.
        /// </summary>
        public override List<T> Retrieve(DbTransaction transaction = null)
        {
            InitializeOMDAL();

            string query;
            _Queries.TryGetValue("Retrieve", out query);

            DataTable dt;
            if (transaction == null)
            {
                dt = Inline.GetDataTable(ConnectionProvider, true, query);
            }
            else
            {
                dt = Inline.GetDataTable(transaction, query);
            }

            List<T> results = new List<T>();
            foreach (DataRow dr in dt.Rows)
            {
                results.Add(ToItem(dr));
            }
            return results;
        }
        /// <summary>
        /// Looks one row up by key value; the parameter is an int, so this serves integer keys
        /// only.
        /// </summary>
        public T Retrieve(int id)
        {
            return RetrieveSingular(id);
        }


        private T RetrieveSingular(int id)
        {
            InitializeOMDAL();

            string query;
            _Queries.TryGetValue("RetrieveSingular", out query);

            var dr = Inline.GetDataRow(ConnectionProvider, true, query, "@"+_KeyPair.Value.Name, id);
            return ToItem(dr);
        }

        private T ToItem(DataRow dr)
        {
            var item = new T();
            var type = typeof(T);
            for (int i = 0; i < dr.ItemArray.Length; i++)
            {
                var col = dr.Table.Columns[i];
                PropertyInfo pi;
                _ColNamePropInfo.TryGetValue(col.ColumnName, out pi);
                ColumnAttribute ca;
                _ColNameColAttributes.TryGetValue(col.ColumnName, out ca);
                if (!(dr.ItemArray[i] is DBNull))
                {
                    object newVal = ToDotNet(dr.ItemArray[i], ca.Type, pi.PropertyType);
                    var t = newVal.GetType();
                    pi.SetValue(item, newVal);
                }
            }
            return item;
        }

        protected object[] ToParams(T item, bool appendIdentity = false)
        {
            List<object> others = new List<object>();
            List<object> ids = new List<object>();
            foreach (var da in _ColumnAttributes)
            {
                var pi = da.Key;
                var ca = da.Value;

                if (_KeyIsIdentity && da.Key.Name == _KeyPair.Key.Name)
                {
                    ids.Add("@" + ca.Name);
                    ids.Add(pi.GetValue(item));
                }
                else
                {
                    others.Add("@" + ca.Name);
                    others.Add(pi.GetValue(item));
                }
            }

            if (appendIdentity)
            {
                foreach (var i in ids)
                {
                    others.Add(i);
                }
            }
            return others.ToArray();
        }

        /// <summary>
        /// Binds every column, with an identity key appended last, and runs the cached UPDATE; the
        /// affected-row count is ignored.
        /// </summary>
        public override void Update(T item, DbTransaction transaction = null)
        {
            InitializeOMDAL();

            string query;
            _Queries.TryGetValue("Update", out query);

            object[] paramaters = ToParams(item, true);
            if (transaction == null)
            {
                var drt = Inline.ExecuteNonQuery(ConnectionProvider, query, paramaters);
            }
            else
            {
                var dr = Inline.ExecuteNonQuery(transaction, query, paramaters);
            }
        }
    }
}
