/*
 * Maps a type T to one SQL Server table through attributes on its properties, and runs insert,
 * select-all, update, delete, upsert and CREATE TABLE commands for it. On the first data call,
 * InitializeOMDAL reflects over T once to find the table attribute, the mapped columns and the
 * single key property, then caches one T-SQL text per operation in _Queries under a fixed name.
 * Each public operation looks up its text by that name and turns the item's mapped properties into
 * name/value parameter pairs with ToParams. It then runs the text through the inherited Inline
 * helper, either on the connection provider or inside a given transaction. Rows read back become
 * new T instances by matching result column names to the mapped properties.
 */
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.DAL;
using static DALRINOR.Common.DB.PCL.DALUtils;
using DALRINOR.Common.Extensions.PCL;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

namespace DALRINOR.Entity.Storage.TSQL
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "There are more lines on this file that can not be refactored.")]
    public class GenericTSQLDAL<T> : GenericDAL<T>, ITableDAL<T>, IEntityDAL<T> where T : new()
    {
        /// <summary>
        /// Key property and its ColumnAttribute; it stays an empty pair until InitializeOMDAL fills
        /// it from the single property carrying KeyAttribute.
        /// </summary>
        protected KeyValuePair<PropertyInfo, ColumnAttribute> _KeyPair = new KeyValuePair<PropertyInfo, ColumnAttribute>(null, null);
        private const string DBO = "dbo";
        /// <summary>
        /// Whether the key is generated by the database; it decides whether Create parses the
        /// returned scalar and whether CreateOrUpdate writes the new key back into the item.
        /// </summary>
        private bool _KeyIsIdentity = true;
        /// <summary>
        /// Column name to ColumnAttribute, used by ToItem to pick the SqlDbType for converting each
        /// result column.
        /// </summary>
        private Dictionary<string, ColumnAttribute> _ColNameColAttributes;
        /// <summary>
        /// Column name to property, used by ToItem to find which property a result column fills.
        /// </summary>
        private Dictionary<string, PropertyInfo> _ColNamePropInfo;
        /// <summary>
        /// Property to ColumnAttribute for every mapped property, key included; its enumeration
        /// order sets the order of ToParams pairs.
        /// </summary>
        private Dictionary<PropertyInfo, ColumnAttribute> _ColumnAttributes;
        private int _CommandTimeout = 60;
        /// <summary>
        /// Set only at the end of InitializeOMDAL, so parsing and query building run once per
        /// instance.
        /// </summary>
        private bool _IsInitialized;
        /// <summary>
        /// Cached T-SQL keyed by "Retrieve", "Create", "Delete", "Update", "InitializeTable" and
        /// "CreateOrUpdate"; the operation methods look texts up by these exact strings.
        /// </summary>
        private Dictionary<string, string> _Queries;
        private TableAttribute _TableAttribute;
        /// <summary>
        /// Properties that carry ForeignAttribute but no ColumnAttribute, filled during parsing.
        /// </summary>
        private List<PropertyInfo> _ForeignObjects;

        /// <summary>
        /// Timeout with a floor of 30; the operations pass the field _CommandTimeout directly, and
        /// because the setter rejects values under 30 the field stays at 60 or a value of at least
        /// 30.
        /// </summary>
        public int CommandTimeout
        {
            get
            {
                if (_CommandTimeout < 30)
                {
                    _CommandTimeout = 30;
                }
                return _CommandTimeout;
            }
            set
            {
                // Values under 30 are silently ignored, so setting 10 leaves the previous value,
                // for example the default 60, in place.
                if (value < 30) { return; }

                if (_CommandTimeout != value)
                {
                    _CommandTimeout = value;
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionProvider">Provider for the connection that the records will be saved against.</param>
        public GenericTSQLDAL(IDBConnectionProvider connectionProvider, ISchemaDAL schemaDAL)
            : base(connectionProvider)
        {

        }

        /// <summary>
        /// Does nothing beyond the base constructor; mapping is deferred to InitializeOMDAL.
        /// </summary>
        public GenericTSQLDAL(IDBConnectionProvider connectionProvider)
            : base(connectionProvider)
        {
           
        }

        private string BuildCreate(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string cols = "";
            string vals = "";

            foreach (KeyValuePair<PropertyInfo, ColumnAttribute> ca in columnAttributes)
            {
                if (_KeyIsIdentity && ca.Key.Name == keyPair.Key.Name) { continue; }

                var pi = ca.Key;
                var colAtt = ca.Value;

                cols += "[" + colAtt.Name + "], ";
                vals += "@" + colAtt.Name + ", ";
            }
            // Trimming drops the trailing ", " left by the loop; with no non-key columns both
            // lists become empty.
            vals = vals.Trim(',', ' ');
            cols = cols.Trim(',', ' ');

            string results = "INSERT INTO [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] (" + cols + ") VALUES(" + vals + "); " + Environment.NewLine;

            // A key with IdentityAttribute and IsIdentity false selects the literal '-1', because
            // SCOPE_IDENTITY would not describe a key the caller supplied; with no
            // IdentityAttribute the key is treated as an identity.
            var attrs = keyPair.Key.GetCustomAttributes<IdentityAttribute>();
            if (attrs.Any())
            {
                if (attrs.First().IsIdentity)
                {
                    results += "SELECT SCOPE_IDENTITY() AS [" + keyPair.Value.Name + "];";
                }
                else
                {
                    results += "SELECT '-1' AS [" + keyPair.Value.Name + "];";
                }
            }
            else
            {
                results += "SELECT SCOPE_IDENTITY() AS [" + keyPair.Value.Name + "];";
            }
            return results;
        }

        /// <summary>
        /// Returns the bracketed column name followed by the lower-cased SqlDbType name in brackets
        /// and NOT NULL, so a Bit column Flag gives "[Flag][bit] NOT NULL". Types in the final case
        /// group, and any type not listed, throw ArgumentOutOfRangeException.
        /// </summary>
        private string BuildCreateColumnDefinition(PropertyInfo pi, ColumnAttribute ca)
        {
            string colDef = "[" + ca.Name + "]";
            switch (ca.Type)
            {
                case System.Data.SqlDbType.Int:
                    colDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                // The varchar length comes from the property's validation attributes: a
                // StringLengthAttribute with MaximumLength 50 gives "[Name][varchar](50) NOT
                // NULL", while 8000 or more, another kind of validation attribute, or no
                // validation attributes give (MAX).
                case System.Data.SqlDbType.VarChar:
                    {
                        colDef += "[" + ca.Type.ToString().ToLower() + "]";

                        var attributes = pi.ValidationAttributes();
                        if (attributes.Any())
                        {
                            foreach (var att in attributes)
                            {
                                if (att is StringLengthAttribute sla)
                                {
                                    if (sla.MaximumLength < 8000)
                                    {
                                        colDef += string.Format("({0}) NOT NULL", sla.MaximumLength);
                                    }
                                    else
                                    {
                                        colDef += "(MAX) NOT NULL";
                                    }
                                }
                                else
                                {
                                    colDef += "(MAX) NOT NULL";
                                }
                            }
                        }
                        else
                        {
                            colDef += "(MAX) NOT NULL";
                        }
                    }
                    break;
                case System.Data.SqlDbType.BigInt:
                case System.Data.SqlDbType.Binary:
                case System.Data.SqlDbType.Bit:
                case System.Data.SqlDbType.Char:
                case System.Data.SqlDbType.DateTime:
                    colDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                case System.Data.SqlDbType.Decimal:
                case System.Data.SqlDbType.Float:
                case System.Data.SqlDbType.Image:
                case System.Data.SqlDbType.Money:
                case System.Data.SqlDbType.NChar:
                case System.Data.SqlDbType.NText:
                case System.Data.SqlDbType.NVarChar:
                case System.Data.SqlDbType.Real:
                case System.Data.SqlDbType.UniqueIdentifier:
                case System.Data.SqlDbType.SmallDateTime:
                    colDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                case System.Data.SqlDbType.SmallInt:
                case System.Data.SqlDbType.SmallMoney:
                case System.Data.SqlDbType.Text:
                case System.Data.SqlDbType.Timestamp:
                case System.Data.SqlDbType.TinyInt:
                    colDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                case System.Data.SqlDbType.VarBinary:
                case System.Data.SqlDbType.Variant:
                case System.Data.SqlDbType.Xml:
                case System.Data.SqlDbType.Udt:
                case System.Data.SqlDbType.Structured:
                case System.Data.SqlDbType.Date:
                case System.Data.SqlDbType.Time:
                case System.Data.SqlDbType.DateTime2:
                case System.Data.SqlDbType.DateTimeOffset:
                default:
                    // Reached for every SqlDbType in this group and for values not named above.
                    throw new ArgumentOutOfRangeException();
            }
            return colDef;
        }

        /// <summary>
        /// Builds one batch that checks whether a row with the key exists. If it does, the batch
        /// updates the Update-flagged columns and returns the key with Created 0; if not, it
        /// inserts and returns SCOPE_IDENTITY with Created 1. CreateOrUpdate reads both result
        /// columns from the first row.
        /// </summary>
        private string BuildCreateOrUpdate(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string cols = "";
            string colsIns = "";
            string vals = "";
            foreach (KeyValuePair<PropertyInfo, ColumnAttribute> ca in columnAttributes)
            {
                if (_KeyIsIdentity && ca.Key.Name == keyPair.Key.Name) { continue; }
                var pi = ca.Key;
                var colAtt = ca.Value;
                // Only columns with Update set enter the SET list, while every non-skipped column
                // enters the INSERT lists.
                if (colAtt.Update) { cols += "[" + colAtt.Name + "]=@" + colAtt.Name + ", "; }
                colsIns += colAtt.Name + ", ";
                vals += "@" + colAtt.Name + ", ";
            }
            cols = cols.Trim(',', ' ');
            vals = vals.Trim(',', ' ');
            colsIns = colsIns.Trim(',', ' ');

            string sql = @"
            IF EXISTS (SELECT * FROM [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] WHERE [" + keyPair.Value.Name + @"]=@" + keyPair.Value.Name + @")
               BEGIN
                  UPDATE [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] SET " + cols + " WHERE [" + keyPair.Value.Name + @"]=@" + keyPair.Value.Name + @"
                  SELECT (SELECT [" + keyPair.Value.Name + "] FROM [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name + @") 
                             AS [" + keyPair.Value.Name + @"], CAST(0 AS BIT) AS [Created];
               END
            ELSE
               BEGIN
                  INSERT INTO [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] (" + colsIns + ") VALUES(" + vals + @"); 
                  SELECT SCOPE_IDENTITY() AS [" + keyPair.Value.Name + @"], CAST(1 AS BIT) AS [Created];
               END";

            return sql;
        }

        private string BuildDelete(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string sql = "DELETE FROM [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name;
            return sql;
        }

        /// <summary>
        /// Builds CREATE TABLE with the key column first, then every other column from
        /// BuildCreateColumnDefinition, then a clustered primary key named "pkDBO" + table + "_" +
        /// key, for example pkDBOPerson_Id, whatever the schema.
        /// </summary>
        private string BuildInitializeTable(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string cols = "";
            foreach (KeyValuePair<PropertyInfo, ColumnAttribute> ca in columnAttributes)
            {
                // The key is always skipped here because pkDDL below emits it separately, whether
                // or not it is an identity.
                if (ca.Key.Name == keyPair.Key.Name) { continue; }

                var pi = ca.Key;
                var colAtt = ca.Value;

                // Each definition ends with ", " and a newline so the CONSTRAINT clause can follow
                // the last column directly.
                cols += BuildCreateColumnDefinition(pi, colAtt) + ", " + Environment.NewLine;
            }

            var attIden = keyPair.Key.GetCustomAttributes<IdentityAttribute>();
            string pkDDL = "";
            // A key without IdentityAttribute, or with IsIdentity true, becomes IDENTITY(1,1)
            // using the raw type name; only an explicit IsIdentity false goes through
            // BuildCreateColumnDefinition.
            if (attIden.Any() == false || attIden.First().IsIdentity)
            {                
                pkDDL = "[" + keyPair.Value.Name + "] [" + keyPair.Value.Type.ToString().ToLower() + "] IDENTITY(1,1) NOT NULL";                
            }
            else
            {
                pkDDL = BuildCreateColumnDefinition(keyPair.Key, keyPair.Value);
            }

            string results = @"CREATE TABLE [" + (ta.Schema ?? DBO) + "].[" + ta.Name + @"] (
             " + pkDDL + @", 
             " + cols + @"
                   CONSTRAINT [pkDBO" + ta.Name + "_" + keyPair.Value.Name + "] PRIMARY KEY CLUSTERED ([" + keyPair.Value.Name + @"] ASC)
                   WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON));";

            return results;
        }

        /// <summary>
        /// Selects every mapped column, key included, with no WHERE clause, so the result column
        /// names equal the ColumnAttribute names that ToItem looks up.
        /// </summary>
        private string BuildRetrive(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string cols = "";
            foreach (KeyValuePair<PropertyInfo, ColumnAttribute> ca in columnAttributes)
            {
                var pi = ca.Key;
                var colAtt = ca.Value;
                cols += colAtt.Name + ", ";
            }
            cols = cols.Trim(',', ' ');
            string sql = "SELECT " + cols + " FROM [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "]";
            return sql;
        }

        /// <summary>
        /// Sets each Update-flagged non-key column by name and filters on the key parameter; the
        /// key itself is never in the SET list.
        /// </summary>
        private string BuildUpdate(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair)
        {
            string cols = "";
            foreach (KeyValuePair<PropertyInfo, ColumnAttribute> ca in columnAttributes)
            {
                if (ca.Key.Name == keyPair.Key.Name) { continue; }
                var pi = ca.Key;
                var colAtt = ca.Value;
                if (colAtt.Update) { cols += "[" + colAtt.Name + "]=@" + colAtt.Name + ", "; }
            }
            cols = cols.Trim(',', ' ');
            string sql = "UPDATE [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] SET " + cols + " WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name + ";";
            return sql;
        }

        /// <summary>
        /// Creates the item in the DB and returns the primary key of the new object
        /// which is very helpful when object have a childs that need to know their
        /// parents primary key.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override int Create(T item, DbTransaction transaction = null)
        {
            // Makes sure _Queries and the column maps exist before the cached text is read.
            InitializeOMDAL();

            string sql;
            _Queries.TryGetValue("Create", out sql);

            // The parameters cover every mapped column, key included, so @KeyColumn is available
            // even when the INSERT skips it.
            object[] paramaters = ToParams(item);

            object results = transaction == null ? Inline.GetScalar(base.ConnectionProvider, sql, _CommandTimeout, paramaters)
                                                  : Inline.GetScalar(transaction, sql, _CommandTimeout, paramaters);

            // For an identity key the scalar's text is parsed as an int, so a SCOPE_IDENTITY of 42
            // becomes "42" and then 42; otherwise the result is not read and -1 is returned.
            return (_KeyIsIdentity ? int.Parse(results.ToString()) : -1);
        }

        public override int CreateOrUpdate(T item, out bool wasCreated, DbTransaction transaction = null)
        {
            InitializeOMDAL();

            string sql;
            _Queries.TryGetValue("CreateOrUpdate", out sql);

            object[] paramaters = ToParams(item);

            // With no transaction the provider overload is used, which also takes an extra true
            // argument; with one, the command joins that transaction.
            DataTable dt = transaction == null ? Inline.GetDataTable(base.ConnectionProvider, true, sql, _CommandTimeout, paramaters)
                                               : Inline.GetDataTable(transaction, sql, _CommandTimeout, paramaters);
            // The upsert batch returns a single row holding the key column and the Created flag.
            DataRow dr = dt.Rows[0];
            // The Created bit arrives as a Boolean, whose text "True" or "False" bool.Parse
            // accepts.
            wasCreated = bool.Parse(dr["Created"].ToString());

            var ca = _KeyPair.Value;
            var pi = _KeyPair.Key;

            // The key is written back only after an insert of an identity key, because after an
            // update, or an insert with a non-identity key, the item already holds its key.
            if (wasCreated && _KeyIsIdentity)
            {
                // The returned key is converted by SQLToDotNETUtils according to the key column's
                // SqlDbType before being assigned to the key property.
                pi.SetValue(item, SQLToDotNETUtils.ToDotNET(dr[ca.Name], ca.Type));
            }

            // The result reaches the caller through wasCreated and the item's key property; the
            // return value is -1 on every path.
            return -1;
        }

        /// <summary>
        /// Convenience overload that runs outside a transaction and discards the created flag.
        /// </summary>
        public int CreateOrUpdate(T item)
        {
            bool created;
            return CreateOrUpdate(item, out created, null);
        }
        /// <summary>
        /// Deletes the given item from the DB.
        /// </summary>
        /// <param name="item"></param>
        public override void Delete(T item, DbTransaction transaction = null)
        {
            InitializeOMDAL();

            string sql;
            _Queries.TryGetValue("Delete", out sql);

            // Only the key is bound, named "@" plus the key column name, with its value read from
            // the item; the affected-row count is not used.
            var results = transaction == null ? Inline.ExecuteNonQuery(base.ConnectionProvider, sql, _CommandTimeout,
                                                                                                "@" + _KeyPair.Value.Name, _KeyPair.Key.GetValue(item))
                                              : Inline.ExecuteNonQuery(transaction, sql, _CommandTimeout, "@" + _KeyPair.Value.Name, _KeyPair.Key.GetValue(item));
        }

        /// <summary>
        /// Used by methods to do lazy object relational mapping initialization.
        /// </summary>
        protected void InitializeOMDAL()
        {
            // Later calls return at once, so the reflection work and query building happen once
            // per instance.
            if (_IsInitialized == true) { return; }

            Type type = typeof(T);

            // Fresh collections are handed to the parser, which also clears them, so a retry after
            // a failed parse starts empty.
            _KeyPair = new KeyValuePair<PropertyInfo, ColumnAttribute>(null, null);
            _ColumnAttributes = new Dictionary<PropertyInfo, ColumnAttribute>();
            _ColNamePropInfo = new Dictionary<string, PropertyInfo>();
            _ColNameColAttributes = new Dictionary<string, ColumnAttribute>();
            _ForeignObjects = new List<PropertyInfo>();

            bool bInherit = true;
            // Passing true makes the parser consider every runtime property of T, inherited ones
            // included.
            ParseEntityDefinition(type, out _KeyPair, out _TableAttribute, _ColumnAttributes, _ColNamePropInfo, _ColNameColAttributes, out _KeyIsIdentity, _ForeignObjects, bInherit);

            // The keys added here must match the strings the operation methods pass to
            // TryGetValue; a mismatch would give those methods a null SQL text.
            _Queries = new Dictionary<string, string>();
            _Queries.Add("Retrieve", TsqlScriptDefinitionsOriginal.BuildRetrive(_TableAttribute, _ColumnAttributes, _KeyPair));
            string crDef = TsqlScriptDefinitionsOriginal.BuildCreate(_TableAttribute, _ColumnAttributes, _KeyPair, _KeyIsIdentity);
            _Queries.Add("Create", crDef);
            _Queries.Add("Delete", TsqlScriptDefinitionsOriginal.BuildDelete(_TableAttribute, _ColumnAttributes, _KeyPair));
            string uDef = TsqlScriptDefinitionsOriginal.BuildUpdate(_TableAttribute, _ColumnAttributes, _KeyPair);
            _Queries.Add("Update", uDef);

            _Queries.Add("InitializeTable", TsqlScriptDefinitionsOriginal.BuildInitializeTable(_TableAttribute, _ColumnAttributes, _KeyPair, true));

            _Queries.Add("CreateOrUpdate", TsqlScriptDefinitionsOriginal.BuildCreateOrUpdate(_TableAttribute, _ColumnAttributes, _KeyPair, _KeyIsIdentity));

            // Set last, so an exception from parsing leaves the flag false and the next call tries
            // again.
            _IsInitialized = true;
        }

        /// <summary>
        /// Fills the given maps from attributes on T. A property with exactly one ColumnAttribute
        /// is mapped, one without ColumnAttribute but with ForeignAttribute is listed, and one with
        /// several ColumnAttributes throws. Exactly one mapped property may carry KeyAttribute, and
        /// a duplicate column name makes Dictionary.Add throw.
        /// </summary>
        private static void ParseEntityDefinition(Type type,
                                                    out KeyValuePair<PropertyInfo, ColumnAttribute> keyPair,
                                                    out TableAttribute tableAttribute,
                                                    Dictionary<PropertyInfo, ColumnAttribute> columnAttributes,
                                                    Dictionary<string, PropertyInfo> colNamePropInfo,
                                                    Dictionary<string, ColumnAttribute> colNameColAttributes,
                                                    out bool keyIsIdentity,
                                                    List<PropertyInfo> foreignObjects,
                                                    bool inherit)
        {
            // Defaults to an identity key; only an IdentityAttribute on the key can change it.
            keyIsIdentity = true;
            keyPair = new KeyValuePair<PropertyInfo, ColumnAttribute>(null, null);

            tableAttribute = type.GetTypeInfo().GetCustomAttribute<TableAttribute>();

            columnAttributes.Clear();
            colNamePropInfo.Clear();
            colNameColAttributes.Clear();

            IEnumerable<PropertyInfo> props;

            if (inherit)
            {
                props = type.GetRuntimeProperties();
            }
            else
            {
                // With inherit false only properties declared on T itself, plus any carrying
                // KeyAttribute, are considered.
                props = type.GetRuntimeProperties()
                            .Where(pi => pi.DeclaringType == type
                                        || pi.GetCustomAttributes<KeyAttribute>(true).Any());
            }

            PropertyInfo likelyPrimaryKey = null;

            foreach (PropertyInfo pi in props)
            {
                IEnumerable<ColumnAttribute> atts = pi.GetCustomAttributes<ColumnAttribute>(true);

                if (atts.Count() == 1)
                {
                    columnAttributes.Add(pi, atts.First());
                    colNamePropInfo.Add(atts.First().Name, pi);
                    colNameColAttributes.Add(atts.First().Name, atts.First());

                    var keys = pi.GetCustomAttributes<KeyAttribute>(true);
                    if (keys.Any())
                    {
                        // Throws both for several KeyAttributes on one property and for a second
                        // key property.
                        if (keys.Count() > 1) { throw new DALInitializationException("Too many KeyAttribute's were found on " + pi.Name + ".", type); }
                        else if (keyPair.Key != null) { throw new DALInitializationException("'KeyAttribute' property was found a second time on " + pi.Name + ".", type); }
                        keyPair = new KeyValuePair<PropertyInfo, ColumnAttribute>(pi, atts.First());

                        var idens = pi.GetCustomAttributes<IdentityAttribute>(true);
                        if (idens.Any())
                        {
                            var by = idens.First();
                            // keyIsIdentity stays true, as BuildInitializeTable makes such a key
                            // IDENTITY(1,1), unless the key carries an IdentityAttribute with
                            // IsIdentity false.
                            keyIsIdentity = by.IsIdentity;
                        }
                    }
                    else if (pi.Name.EqualsIgnoreCase("id"))
                    {
                        likelyPrimaryKey = pi;
                    }
                }
                else if (pi.GetCustomAttributes<ForeignAttribute>(true).Any())
                {
                    foreignObjects.Add(pi);
                }
                else if (atts.Count() > 1)
                {
                    throw new DALInitializationException("Too many ColumnAttribute's were found on " + pi.Name + ".", type);
                }
            }

            // Having no key is fatal, because every generated statement filters or returns by the
            // key column.
            if (keyPair.Value == null)
            {
                if (likelyPrimaryKey == null)
                {
                    throw new DALInitializationException("'KeyAttribute' property was not found.", type);
                }
                else
                {
                    throw new DALInitializationException("'KeyAttribute' property was not found. Suspected key field: " + likelyPrimaryKey.Name, type);
                }
            }
        }

        /// <summary>
        /// Checks sys.schemas for the table's schema and creates it unless exactly one match is
        /// found, then runs the cached CREATE TABLE. Both statements run without the command
        /// timeout argument.
        /// </summary>
        public virtual void InitializeTable()
        {
            InitializeOMDAL();

            string schemaName = _TableAttribute.Schema ?? DBO;
            string checkSchemaSql = "select count(*) from sys.schemas where name=@schemaName";
            DAL gd = Inline;
            object results = gd.GetScalar(base.ConnectionProvider, checkSchemaSql, "@schemaName", schemaName);
            int count = int.Parse(results.ToString());
            if (count != 1)
            {
                string createSchemaSql = "CREATE SCHEMA " + schemaName;
                gd.ExecuteNonQuery(base.ConnectionProvider, createSchemaSql);
            }

            string sql;
            _Queries.TryGetValue("InitializeTable", out sql);
            gd.ExecuteNonQuery(base.ConnectionProvider, sql);
        }

        /// <summary>
        /// Counts INFORMATION_SCHEMA.TABLES rows matching the schema, defaulting to dbo, and the
        /// table name; any positive count means the table exists.
        /// </summary>
        public virtual bool IsTableInitialized()
        {
            InitializeOMDAL();

            string sql = "select count(*) from information_schema.tables where TABLE_SCHEMA=@schemaName AND TABLE_NAME=@tableName";
            var results = Inline.GetScalar(base.ConnectionProvider, sql, _CommandTimeout,
                                                                    // parameters
                                                                    "@schemaName", _TableAttribute.Schema ?? DBO,
                                                                    "@tableName", _TableAttribute.Name);
            int count = int.Parse(results.ToString());
            return count > 0;
        }

        /// <summary>
        /// Retrieves all the records for the object.
        /// </summary>
        /// <returns></returns>
        public override List<T> Retrieve() => Retrieve(null);

        public override List<T> Retrieve(DbTransaction transaction = null)
        {
            InitializeOMDAL();

            string sql;
            _Queries.TryGetValue("Retrieve", out sql);

            DataTable dt;
            if (transaction == null)
            {
                dt = Inline.GetDataTable(base.ConnectionProvider, true, sql, _CommandTimeout);
            }
            else
            {
                dt = Inline.GetDataTable(transaction, sql, _CommandTimeout);
            }

            List<T> dalItems = new List<T>();

            // Each returned row becomes one new T, in the order the rows come back.
            foreach (DataRow dr in dt.Rows)
            {
                dalItems.Add(ToItem(dr));
            }

            return dalItems;
        }

        /// <summary>
        /// Creates a T with its parameterless constructor and, for each result column, finds the
        /// property and ColumnAttribute with that column name. A DBNull value is skipped, so that
        /// property keeps the value the constructor gave it.
        /// </summary>
        private T ToItem(DataRow dr)
        {
            T item = new T();
            Type type = typeof(T);

            for (int i = 0; i < dr.ItemArray.Length; i++)
            {
                DataColumn dc = dr.Table.Columns[i];
                PropertyInfo pi;
                _ColNamePropInfo.TryGetValue(dc.ColumnName, out pi);
                ColumnAttribute ca;
                _ColNameColAttributes.TryGetValue(dc.ColumnName, out ca);

                if ((dr.ItemArray[i] is DBNull) == false)
                {
                    // The column's SqlDbType drives the conversion from the database value to the
                    // property's .NET value.
                    var val = SQLToDotNETUtils.ToDotNET(dr.ItemArray[i], ca.Type);
                    pi.SetValue(item, val);
                }
            }
            return item;
        }

        protected object[] ToParams(T item)
        {
            List<object> pars = new List<object>();

            foreach (KeyValuePair<PropertyInfo, ColumnAttribute> ca in _ColumnAttributes)
            {
                var pi = ca.Key;
                var colAtt = ca.Value;
                pars.Add("@" + colAtt.Name);
                pars.Add(pi.GetValue(item));
            }

            return pars.ToArray();
        }

        /// <summary>
        /// updates the item in the database
        /// </summary>
        /// <param name="item"></param>
        public override void Update(T item, DbTransaction transaction = null)
        {
            // All mapped columns are bound, even those outside the SET list, so the key parameter
            // used by the WHERE clause is always present.
            InitializeOMDAL();

            string sql;
            _Queries.TryGetValue("Update", out sql);

            object[] paramaters = ToParams(item);

            var results = transaction == null ? Inline.ExecuteNonQuery(base.ConnectionProvider, sql, _CommandTimeout, paramaters)
                                              : Inline.ExecuteNonQuery(transaction, sql, _CommandTimeout, paramaters);
        }
    }
}
