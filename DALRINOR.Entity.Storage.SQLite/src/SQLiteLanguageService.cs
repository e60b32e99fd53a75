using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.DAL;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.Extensions.PCL;
using static DALRINOR.Common.DB.PCL.DBContextUpdateAttribute;

namespace DALRINOR.Entity.Storage.SQLite
{
    /// <summary>
    /// Language Service for Sqlite
    /// </summary>
    public class SQLiteLanguageService : ISQLLanguageService
    {
        /// <summary>
        /// Stores the implementation behind the Current Interface under construction
        /// </summary>
        static ISQLLanguageService _Current;

        /// <summary>
        /// Sets the Language to be of type SQLiteLanguageService
        /// </summary>
        public static void Install()
        {
            SQLLanguageService.Install(Current, SqlImplementation.SQLite);
        }

        /// <summary>
        /// Interface for defining how the Database should be Created and Updated
        /// </summary>
        public static ISQLLanguageService Current
        {
            get
            {
                // Created on the first read of Current and reused for every later call.
                return _Current ?? (_Current = new SQLiteLanguageService());
            }
        }


        /// <summary>
        /// Hiding the Default Constructor
        /// </summary>
        SQLiteLanguageService()
        {

        }


        /// <summary>
        /// Creates the Parameter Definition for a column for parameterized stored procedures
        /// </summary>
        /// <param name="ca">The column attribute of the property</param>
        /// <param name="pi">The property for looking up added attributes</param>
        /// <returns>A string containing the parameter definition</returns>
        public string CreateParameterDefinition(ColumnAttribute ca, PropertyInfo pi = null)
        {
            // A parameter definition is "@" plus the column name followed by the bracketed
            // lower-case type, for example "@Age[int]".
            string propertyDef = "@" + ca.Name;

            switch (ca.Type)
            {
                case System.Data.SqlDbType.Int:
                    propertyDef += "[" + ca.Type.ToString().ToLower() + "]";
                    break;

                case System.Data.SqlDbType.VarChar:
                    propertyDef += "[" + ca.Type.ToString().ToLower() + "]";
                    int count = ca.VarcharCount;
                    if (count > 0)
                    {
                        propertyDef += String.Format("({0})", count);
                    }
                    else
                    {
                        // With no property, an empty validation set is used and VarChar falls back
                        // to (MAX).
                        var validationAttributes = pi?.ValidationAttributes() ?? new ValidationAttribute[0];
                        if (validationAttributes.Any(va => va.GetType() == typeof(StringLengthAttribute)))
                        {
                            // This matches the exact StringLengthAttribute type only, unlike
                            // CreateColumnDefinition, which also accepts derived types.
                            var vs = validationAttributes.First(va => va.GetType() == typeof(StringLengthAttribute)) as StringLengthAttribute;
                            if (vs != null)
                            {
                                // A StringLength under 8000 gives an explicit size, and anything
                                // larger gives (MAX). For example, 50 gives "(50)" and 9000 gives
                                // "(MAX)".
                                if (vs.MaximumLength < 8000)
                                {
                                    propertyDef += String.Format("({0})", vs.MaximumLength);
                                }
                                else
                                {
                                    propertyDef += "(MAX)";
                                }
                            }
                            else
                            {
                                propertyDef += "(MAX)";
                            }
                        }
                        else
                        {
                            propertyDef += "(MAX)";
                        }
                    }
                    break;

                case System.Data.SqlDbType.Binary:
                    propertyDef += "[" + ca.Type.ToString().ToLower() + "]";
                    break;

                case System.Data.SqlDbType.VarBinary:
                    propertyDef += "[" + ca.Type.ToString().ToLower() + "]";
                    break;

                case System.Data.SqlDbType.SmallDateTime:
                    propertyDef += "[" + ca.Type.ToString().ToLower() + "]";
                    break;

                case System.Data.SqlDbType.TinyInt:
                    propertyDef += "[" + ca.Type.ToString().ToLower() + "]";
                    break;

                case System.Data.SqlDbType.Decimal:
                    // Decimal parameters carry precision and scale, such as "@Price[decimal](19,
                    // 4)".
                    propertyDef += String.Format("[{0}]({1}, {2})", ca.Type.ToString().ToLower(), ca.Precision, ca.Scale);
                    break;

                case System.Data.SqlDbType.DateTime:
                    propertyDef += "[" + ca.Type.ToString().ToLower() + "]";
                    break;

                case System.Data.SqlDbType.DateTime2:
                case System.Data.SqlDbType.BigInt:
                case System.Data.SqlDbType.Bit:
                case System.Data.SqlDbType.Char:
                case System.Data.SqlDbType.Float:
                case System.Data.SqlDbType.Image:
                case System.Data.SqlDbType.Money:
                case System.Data.SqlDbType.NChar:
                case System.Data.SqlDbType.NText:
                case System.Data.SqlDbType.NVarChar:
                case System.Data.SqlDbType.Real:
                case System.Data.SqlDbType.UniqueIdentifier:
                case System.Data.SqlDbType.SmallInt:
                case System.Data.SqlDbType.SmallMoney:
                case System.Data.SqlDbType.Text:
                case System.Data.SqlDbType.Timestamp:
                case System.Data.SqlDbType.Variant:
                case System.Data.SqlDbType.Xml:
                case System.Data.SqlDbType.Udt:
                case System.Data.SqlDbType.Structured:
                case System.Data.SqlDbType.Date:
                case System.Data.SqlDbType.Time:
                case System.Data.SqlDbType.DateTimeOffset:
                    propertyDef += "[" + ca.Type.ToString().ToLower() + "]";
                    break;

                default:
                    throw new ArgumentOutOfRangeException(ca.Type.ToString());
            }

            return propertyDef;
        }

        /// <summary>
        /// Creates an alter table command to add a column if needed
        /// </summary>
        /// <param name="ta">The table attribute of the table</param>
        /// <param name="ca">The column attribute of the ...column</param>
        /// <param name="defaultValue">If needed provide a valid default</param>
        /// <param name="applyDefault">True to add the column as NOT NULL with the given default</param>
        /// <returns>SQL that alters a table and creates the indicated column</returns>
        public string CreateAlterTableAddColumn(TableAttribute ta, ColumnAttribute ca, string defaultValue, bool applyDefault = false)
        {
            // This overwrites Precision and Scale on the caller's attribute object, so the caller
            // sees NUMERIC(19, 4) afterwards too.
            if (ca.Type == System.Data.SqlDbType.Decimal)
            {
                // Computations in the client side require a compatible max size.
                ca.Precision = 19;
                ca.Scale = 4;
            }
            string colDef = CreateColumnDefinition(ca);
            // NOT NULL is stripped so the added column allows nulls and existing rows need no
            // value. It comes back only through the default branch below.
            colDef = colDef.Replace("NOT NULL", "");

            // Both applyDefault and a non-null defaultValue are needed. For example, a default of
            // 0 yields "... NOT NULL DEFAULT (0)", which gives the new column a value on rows that
            // already exist.
            if (applyDefault && defaultValue != null)
            {
                return "ALTER TABLE " + TableKey(ta) + " ADD COLUMN " + colDef + " NOT NULL DEFAULT (" + defaultValue + "); " + Environment.NewLine;
            }
            else
            {
                return "ALTER TABLE " + TableKey(ta) + " ADD COLUMN " + colDef + "; " + Environment.NewLine;
            }            
        }

        /// <summary>
        /// Creates an alter table to remove a column
        /// </summary>
        /// <param name="ta">The table attribute of the entity</param>
        /// <param name="col">The column attribute of the property</param>
        /// <returns>SQL required if a property is marked as no longer needed in the database</returns>
        public string CreateAlterTableRemoveColumn(TableAttribute ta, ColumnAttribute col)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates an SQL alter table process for an entityInitializer that has refreshed
        /// </summary>
        /// <param name="entityInitializer">The Entity initializer (to get the table's name)</param>
        /// <param name="cols">The list of updated columns of the table</param>
        /// <returns>SQL Alter table statements</returns>
        public string CreateAlterTable(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> cols)
        {
            // SQLite has no variables, and adding a column needs none: the script starts empty.
            string sql = "";

            TableAttribute table = entityInitializer.Table;
            string alterCmd = "";

            string key = TableKey(table);

            foreach (var col in cols)
            {
                if (col.IsNew)
                {
                    var ca = new ColumnAttribute(col.Name, col.DbType);
                    alterCmd += CreateAlterTableAddColumn(table, ca, col.CustomType.DefaultValue, false);
                }
                else if (col.IsDeleted)
                {
                    sql += "\r\n                  SELECT @ConstraintName = Name FROM SYS.DEFAULT_CONSTRAINTS \r\n                        WHERE PARENT_OBJECT_ID = OBJECT_ID('" + key + @"') 
                           AND PARENT_COLUMN_ID = (SELECT column_id FROM sys.columns   
                                                      WHERE NAME = N'" + col.Name + @"' AND object_id = OBJECT_ID(N'" + key + @"'))
                  IF @ConstraintName IS NOT NULL
                  EXEC('ALTER TABLE " + key + @" DROP CONSTRAINT ' + @ConstraintName)
                  IF EXISTS (SELECT * FROM syscolumns WHERE id=object_id('" + key + @"') AND name='" + col.Name + @"')
                  EXEC('ALTER TABLE " + key + " DROP COLUMN " + col.Name + @"')
                  SET @ConstraintName = NULL";
                }
            }

            sql += alterCmd;

            return sql;
        }

        /// <summary>
        /// Creates an SQL alter table process for an entityInitializer that has refreshed
        /// </summary>
        /// <param name="update">The DBContext update for which the SQL applies</param>
        /// <returns>SQL Alter table statements</returns>
        public string CreateAlterTable(DBContextUpdate update)
        {
            // SQLite has no variables, and adding a column needs none: the script starts empty.
            string sql = "";

            TableAttribute table = update.Initer.Table;
            string alterCmd = "";

            string key = TableKey(table);

            // Get the Properties ColumnAttribute
            ColumnAttribute colAttr = update.PropInfo.GetCustomAttribute<ColumnAttribute>();

            if (update.UpdateAttribute.Type == UpdateType.Add)
            {
                string col = CreateColumnDefinition(colAttr);

                alterCmd += "ALTER TABLE " + key + " ADD " + col + " DEFAULT (" + CustomTypeHelper.GetDefaultValue(colAttr.Type) + "); " + Environment.NewLine;
            }
            else if (update.UpdateAttribute.Type == UpdateType.Remove)
            {
                // NOT SUPPORTED!
                throw new NotImplementedException();
            }

            sql += alterCmd;

            return sql;
        }

        /// <summary>
        /// Formats a table attribute as a table key
        /// </summary>
        /// <param name="ta">The Table Attribute</param>
        /// <returns>An SQL dot-formatted string with a schema and table name</returns>
        public string TableKey(TableAttribute ta)
        {
            return TableKey(ta.Schema, ta.Name);
        }

        /// <summary>
        /// Formats a schema and table name into a dot-formatted tablekey
        /// </summary>
        /// <param name="schema">Table schema</param>
        /// <param name="name">Table name</param>
        /// <returns>An SQL dot-formatted string with a schema and table name</returns>
        public string TableKey(string schema, string name)
        {
            return TableKey(schema, name, ".");
        }

        /// <summary>
        /// Formats a schema and table name into a joiner-character-formatted table key
        /// </summary>
        /// <param name="schema">Table schema</param>
        /// <param name="name">Table name</param>
        /// <param name="joiner">Character string to join the schema and table</param>
        /// <returns>An SQL joiner delimited string with a schema and table name</returns>
        public string TableKey(string schema, string name, string joiner)
        {
            // With no schema the name is used bare, and a null name becomes an empty string.
            if (schema == null)
            {
                return (name ?? "");
            }

            // The brackets wrap schema, joiner and name as one identifier. For example, schema
            // "dbo" and name "User" give "[dbo.User]", a single table whose name contains the dot.
            return "[" + schema + joiner + name + "]";
        }

        /// <summary>
        /// Formats a table attribute as a table key
        /// </summary>
        /// <param name="ta">The Table Attribute</param>
        /// <returns>An SQL schema.name formatted table name</returns>
        public string TableKeyMinusBrackets(TableAttribute ta)
        {
            // This yields the unbracketed form, such as "dbo.User", which is the name stored in
            // sqlite_master for a table created as "[dbo.User]".
            if (ta.Schema == null)
            {
                return (ta.Name ?? "");
            }
            return ta.Schema + "." + ta.Name;
        }

        /// <summary>
        /// Checks if the schema is present
        /// </summary>
        /// <param name="schema">Schema to check</param>
        /// <returns>True is the schema is in the database</returns>
        public string IsSchemaPresent(string schema)
        {
            // DEPRECATED
            return "SELECT 1";
        }

        /// <summary>
        /// Creates SQL that will drop a default constraint on a column of a table
        /// </summary>
        /// <param name="objectTable">The table attribute of the entity objects table</param>
        /// <param name="column">The column holding the default constraint</param>
        /// <returns>SQL that will drop a default constraint on a column</returns>
        public string DropDefaultConstraintOnColumn(TableAttribute objectTable, ColumnAttribute column)
        {
            // DEPRECATED
            return "";
        }

        /// <summary>
        /// Sql to create database schema
        /// </summary>
        /// <param name="schemaName">Schema name</param>
        /// <returns>Sql to crete database schema</returns>
        public string EnsureSchemaExists(string schemaName)
        {
            // DEPRECATED
            return "SELECT 1";
        }

        /// <summary>
        /// Creates SQL to tell if a table exists.
        /// </summary>
        /// <param name="table">The table attribute holding the table's schema and name</param>
        /// <returns>Returns SQL to tell if the table exists</returns>
        public string TableExists(TableAttribute table)
        {
            // The name is compared against the dotted, unbracketed form because TableKey creates
            // the table under that single name.
            return "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='" + TableKeyMinusBrackets(table) + "'";
        }

        /// <summary>
        /// Creates an SQL String to define a table based on its declared attributes
        /// </summary>
        /// <param name="ta">The Table Attribute</param>
        /// <param name="columnAttributes">A Collection of column attributes of the table</param>
        /// <param name="keyPair">The KeyPair of the entity</param>
        /// <param name="baseType">The base type of what the entity ineherits from</param>
        /// <param name="inheritProperties">True if this type inherits the properties of its parents</param>
        /// <returns>An SQL (DDL) string defining a table</returns>
        public string CreateTable(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes,
            KeyValuePair<PropertyInfo, ColumnAttribute> keyPair, IEntityDBInitializer baseType, bool inheritProperties = true)
        {
            string addAttrs = "";
            foreach (var colDef in columnAttributes)
            {
                // The key column is skipped here because keyDef always writes it as the first
                // column.
                if (colDef.Key.Name == keyPair.Key.Name)
                    continue;
                var pi = colDef.Key;
                var col = colDef.Value;
                
                addAttrs += Environment.NewLine + CreateColumnDefinition(col, pi) + ", ";
            }
            var idAttr = keyPair.Key.GetCustomAttributes<IdentityAttribute>(true);
            string keyDef = "";
            // A key with no IdentityAttribute, or with IsIdentity set, is written as a bare typed
            // NOT NULL column when properties are inherited. Otherwise it goes through the full
            // column definition.
            if ((idAttr.Any() == false || idAttr.First().IsIdentity) && inheritProperties)
            {
                keyDef = "[" + keyPair.Value.Name + "] [" + keyPair.Value.Type.ToString().ToLower() + "] NOT NULL";
            }
            else
            {
                keyDef = CreateColumnDefinition(keyPair.Value, keyPair.Key);
            }

            string createTable = "";
            // This removes the trailing ", " left by the loop. With no other columns the string
            // becomes empty and the shorter CREATE form is used.
            addAttrs = addAttrs.Trim(new[] { ',', ' ' });

            if (addAttrs.IsNullOrEmpty())
            {
                createTable = "CREATE TABLE IF NOT EXISTS " + TableKey(ta) + " (\r\n                " + keyDef + ")";
            }
            else
            {
                createTable = "CREATE TABLE IF NOT EXISTS " + TableKey(ta) + " (\r\n                " + keyDef + ", \r\n                " + addAttrs + ")";
            }
            return createTable;
        }

        public string CreateJunctionTable(TableAttribute ta, List<ColumnAttribute> junctionCols, List<ColumnAttribute> keyColumns)
        {
            return "CreateJunctionTable Is Not Implemented"; //DEPRECATED
        }

        /// <summary>
        /// Creates an SQL String to insert an entity into its supporting table
        /// </summary>
        /// <param name="typeInitializer">The entity's DB Initializer</param>
        /// <param name="useIdentityInsert">Checks if we are responsive for creating ID properties</param>
        /// <param name="customColumns">(Name, PropertyInfo) Collection of columns from custom attributes</param>
        /// <returns>An SQL string to update an entity</returns>
        public string CreateEntity(IEntityDBInitializer typeInitializer, bool useIdentityInsert, IEnumerable<ICustomColumn> customColumns = null)
        {
            string insertCols = "";
            string insertVars = "";

            TableAttribute tiTable = typeInitializer.Table;
            Dictionary<PropertyInfo, ColumnAttribute> tiColumnAttributes = typeInitializer.ColumnAttributes;
            KeyValuePair<PropertyInfo, ColumnAttribute> tiKeyPair = typeInitializer.KeyPair;
            IEntityDBInitializer tiBaseInitializer = typeInitializer.BaseInitializer;

            var idAttr = tiKeyPair.Key.GetCustomAttributes<IdentityAttribute>(true);

            foreach (var colDef in tiColumnAttributes)
            {
                // The key is left out only for a root type (no base initializer) whose key is an
                // identity when identity insert is off. Subtypes always insert their key, since it
                // is the base row's key.
                if (!useIdentityInsert && idAttr.Any() && idAttr.First().IsIdentity && colDef.Key.Name == tiKeyPair.Key.Name && tiBaseInitializer == null)
                {
                    // Don't insert default type instances ID if we have an identity insert and there are no inherited tables.
                    // Inherited types use the base types as the pkey.
                    continue;
                }
                
                var pi = colDef.Key;
                var col = colDef.Value;

                insertCols += "[" + col.Name + "], ";
                insertVars += "@" + col.Name + ", ";
            }
            //Don't forget about relationships
            foreach (var relres in typeInitializer.RelationshipResolvers)
            {
                if (relres.RelData.HasForeignColumnsInHostTable)
                {
                    foreach (var col in relres.RelData.RelationshipColumns)
                    {
                        insertCols += "[" + col.Name + "], ";
                        insertVars += "@" + col.Name + ", ";
                    }
                }
            }
            if (customColumns != null)
            {
                foreach (var customColumn in customColumns)
                {
                    insertCols += "[" + customColumn.Name + "], ";
                    insertVars += "@" + customColumn.Name + ", ";
                }
            }
            // Parameter and column lists are built in the same order, so the trimmed lists stay
            // position-aligned.
            insertVars = insertVars.Trim(new[] { ',', ' ' });
            insertCols = insertCols.Trim(new[] { ',', ' ' });

            // Without identity insert, the next ID is computed in SQL. An empty table gives 1, and
            // IDs 3 and 7 give MAX+1 = 8. Only the whole parameter "@ID" is replaced, so this relies
            // on the key parameter being named ID.
            if (!useIdentityInsert)
            {
                // Get next available ID
                string count = "CASE WHEN (SELECT COUNT(*) FROM " + TableKey(typeInitializer.Table) + ") = 0 THEN 1 ELSE (SELECT MAX(ID)+1 FROM " + TableKey(typeInitializer.Table) + ") END";
                // A derived row takes the key its base row was just given, the base table's MAX(ID).
                if (typeInitializer.HasBaseTypeTables) count = "SELECT MAX(ID) FROM " + TableKey(tiBaseInitializer.Table);
                insertVars = (insertVars + ", ").Replace("@ID, ", "(" + count + "), ").Trim(',', ' ');
            }

            string createStatement = "";
            if (!typeInitializer.HasBaseTypeTables)
            {
                createStatement += "INSERT INTO " + TableKey(tiTable) + " (" + insertCols + ") VALUES(" + insertVars + "); " + Environment.NewLine;
                // The trailing SELECT returns the new key under the key column's name. A
                // non-identity key returns '-1' because the caller supplied the key value.
                if (idAttr.Any())
                {
                    // using defined id
                    if (idAttr.First().IsIdentity)
                        createStatement += "SELECT MAX(ID) FROM " + TableKey(typeInitializer.Table) + " AS [" + tiKeyPair.Value.Name + @"];";
                    else
                        createStatement += "SELECT '-1' AS [" + tiKeyPair.Value.Name + @"];";
                }
                else
                {
                    createStatement += "SELECT MAX(ID) FROM " + TableKey(typeInitializer.Table) + " AS [" + tiKeyPair.Value.Name + @"];";
                }
            }
            else
            {   //Modified insert statement to find pkey for subtypes
                // The base type's rows are inserted first by recursion, so every ancestor row
                // exists before the subtype row that shares its key.
                createStatement +=
                    CreateEntity(tiBaseInitializer, useIdentityInsert) + Environment.NewLine;
                // SQLite has no variables: the base row's key reaches the derived row through its
                // key value, the parameter with identity insert, else the base table's MAX(ID).
                createStatement += "INSERT INTO " + TableKey(tiTable) + " (" +
                        insertCols + ") VALUES(" + insertVars + "); " + Environment.NewLine;
            }
            return createStatement;
        }

        /// <summary>
        /// Creates an SQL String to define a column for a DDL command
        /// </summary>
        /// <param name="ca">The column attribute of the property</param>
        /// <param name="vals">The Validation Attribute Collection of the property</param>
        /// <returns>A DDL string for creating a column within the table</returns>
        public string CreateColumnDefinition(ColumnAttribute ca, ValidationAttribute[] vals)
        {
            // The type is appended directly after the bracketed name, for example "[Age][int] NOT
            // NULL".
            string col = "[" + ca.Name + "]";

            switch (ca.Type)
            {
                case System.Data.SqlDbType.Int:
                    col += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;

                case System.Data.SqlDbType.VarChar:
                    col += "[" + ca.Type.ToString().ToLower() + "]";
                    int count = ca.VarcharCount;

                    // For VarChar an explicit VarcharCount greater than 0 wins. Next a
                    // StringLength under 8000 is used, and anything else becomes 7999. For
                    // example, StringLength(255) gives "(255) NOT NULL" and StringLength(10000)
                    // gives "(7999) NOT NULL".
                    if (count > 0)
                    {
                        col += String.Format("({0}) NOT NULL", count);
                    }
                    else if (vals.Any())
                    {
                        // Only the first StringLengthAttribute is used, and a derived attribute
                        // type also matches here.
                        var vs = vals.OfType<StringLengthAttribute>().FirstOrDefault();
                        if (vs != null)
                        {
                            if (vs.MaximumLength < 8000)
                            {
                                col += String.Format("({0}) NOT NULL", vs.MaximumLength);
                            }
                            else
                            {
                                col += "(7999) NOT NULL";
                            }
                        }
                        else
                        {
                            col += "(7999) NOT NULL";
                        }
                    }
                    else
                    {
                        col += "(7999) NOT NULL";
                    }
                    break;

                case System.Data.SqlDbType.Binary:
                    col += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;

                case System.Data.SqlDbType.VarBinary:
                    col += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;

                case System.Data.SqlDbType.SmallDateTime:
                    col += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;

                case System.Data.SqlDbType.TinyInt:
                    col += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;

                case System.Data.SqlDbType.Decimal:
                    // Decimal is written as NUMERIC with the attribute's precision and scale, such
                    // as "[NUMERIC](19, 4) NOT NULL".
                    col += String.Format("[NUMERIC]({0}, {1}) NOT NULL", ca.Precision, ca.Scale);
                    break;

                case System.Data.SqlDbType.DateTime:
                    col += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;

                case System.Data.SqlDbType.DateTime2:
                case System.Data.SqlDbType.BigInt:
                case System.Data.SqlDbType.Bit:
                case System.Data.SqlDbType.Char:
                case System.Data.SqlDbType.Float:
                case System.Data.SqlDbType.Image:
                case System.Data.SqlDbType.Money:
                case System.Data.SqlDbType.NChar:
                case System.Data.SqlDbType.NText:
                case System.Data.SqlDbType.NVarChar:
                case System.Data.SqlDbType.Real:
                case System.Data.SqlDbType.UniqueIdentifier:
                case System.Data.SqlDbType.SmallInt:
                case System.Data.SqlDbType.SmallMoney:
                case System.Data.SqlDbType.Text:
                case System.Data.SqlDbType.Timestamp:
                case System.Data.SqlDbType.Variant:
                case System.Data.SqlDbType.Xml:
                case System.Data.SqlDbType.Udt:
                case System.Data.SqlDbType.Structured:
                case System.Data.SqlDbType.Date:
                case System.Data.SqlDbType.Time:
                case System.Data.SqlDbType.DateTimeOffset:
                    col += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;

                // Any type value not listed throws, so a new SqlDbType member must be added to
                // this switch.
                default:
                    throw new ArgumentOutOfRangeException(ca.Type.ToString());
            }

            return col;
        }

        /// <summary>
        /// Creates an SQL String to define a column for a DDL command
        /// </summary>
        /// <param name="ca">The column attribute of the property</param>
        /// <param name="pi">The Property for lookup of attribuetes</param>
        /// <returns>A DDL string for creating a column within the table</returns>
        public string CreateColumnDefinition(ColumnAttribute ca, PropertyInfo pi = null)
        {
            var col = ca;
            // With no property, an empty validation array is passed so the VarChar branch falls
            // back to 7999.
            var vals = pi?.ValidationAttributes() ?? new ValidationAttribute[0];
            return CreateColumnDefinition(col, vals);
        }

        /// <summary>
        /// Creates a schema check and a string will drop the schema if empty
        /// </summary>
        /// <param name="schemaName">Schema to ensure is dropped</param>
        /// <returns>A string dropping a specified schema</returns>
        public string EnsureSchemaDropped(string schemaName)
        {
            // DEPRECATED
            return "SELECT 1";
        }
        
        /// <summary>
        /// Creates an SQL String to Create or Update an entity's supporting table
        /// </summary>
        /// <param name="tiTable">Table</param>
        /// <param name="tiColumnAttributes">(PropertyInfo, ColumnAttribute) Collection of column attributes of the entity type</param>
        /// <param name="tiKeyPair">PropertyInfo, ColumnAttribute) Collection of the key attribute of the entity type</param>
        /// <param name="tiBaseInitializer">The base ORM entity of the entity's type</param>
        /// <returns>An SQL string to create or update an entity</returns>
        public string CreateOrUpdateEntity(TableAttribute tiTable, Dictionary<PropertyInfo, ColumnAttribute> tiColumnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> tiKeyPair, IEntityDBInitializer tiBaseInitializer)
        {
            //Not Implemented
            throw new NotImplementedException();
        }
        
        /// <summary>
        /// Builds an SQL Retrieve statement (Select) to get a List of Entities from the database
        /// </summary>
        /// <param name="entityInitializer">The target entity type</param>
        /// <param name="byKey">Flags this request as a get by primary key</param>
        /// <param name="customColumns">A list of fully loaded custom columns</param>
        /// <param name="excludeAttributeTypes">Optional list of Attribute types that should exclude a property from retrieval</param>
        /// <returns>An SQL statement for retrieving a List of Entities</returns>
        public string RetrieveEntities(IEntityDBInitializer entityInitializer, bool byKey = false, IEnumerable<ICustomColumn> customColumns = null, IEnumerable<Type> excludeAttributeTypes = null)
        {
            Dictionary<PropertyInfo, ColumnAttribute> source2 = entityInitializer.ColumnAttributes;
            KeyValuePair<PropertyInfo, ColumnAttribute> pair2 = entityInitializer.KeyPair;
            IEntityDBInitializer baseTypeInitializer = entityInitializer.BaseInitializer;
            TableAttribute table2 = entityInitializer.Table;
            string select = BuildCommaDelimetedSelectList(entityInitializer, byKey, null, customColumns: customColumns, excludeAttributeTypes: excludeAttributeTypes);
            string from = BuildEntityFromAndJoins(entityInitializer, byKey);

            // For a by-key read, the WHERE clause filters on the entity table's key column, using
            // a parameter with the same name.
            if (byKey)
            {
                // reduce the requested item to a single item by filtering with a where clause
                from += "WHERE " + TableKey(table2) + ".[" + entityInitializer.KeyPair.Value.Name + "]=@" + entityInitializer.KeyPair.Value.Name + Environment.NewLine;
            }
            
            string sql = "SELECT " + select + " " + @from;

            if (entityInitializer.TableInitAttribute != null)
            {
                // SelectWhereClause is appended as raw text after the FROM, joins and any by-key
                // WHERE, so it must fit whatever precedes it.
                if (!entityInitializer.TableInitAttribute.SelectWhereClause.IsNullOrEmpty())
                {
                    sql += entityInitializer.TableInitAttribute.SelectWhereClause;
                }
            }

            return sql;
        }

        /// <summary>
        /// Builds the required joins from the Common (shared) tests
        /// </summary>
        /// <param name="entityInitializer">The target entity type</param>
        /// <param name="byKey">Flags this request as a Get By ID request</param>
        /// <param name="customColumnTable">Custom Column (and parent) table required in the Join</param>
        /// <returns>An SQL string of joined tables to be used in a SQL statement</returns>
        public string BuildEntityFromAndJoins(IEntityDBInitializer entityInitializer, bool byKey, TableAttribute customColumnTable = null)
        {
            TableAttribute table = entityInitializer.Table;

            string from = "FROM " + TableKey(table) + Environment.NewLine;

            if (entityInitializer.HasBaseTypeTables)
            {
                // One join is appended for each ancestor level found by walking BaseInitializer
                // until null.
                for (IEntityDBInitializer tmpInitializer = entityInitializer; tmpInitializer.BaseInitializer != null; tmpInitializer = tmpInitializer.BaseInitializer)
                {
                    from += JoinWithBaseType(tmpInitializer) + Environment.NewLine;
                }
            }

            if (customColumnTable != null)
            {
                // The custom column table is joined on a column literally named ID on both sides.
                from += "INNER JOIN " + TableKey(customColumnTable) + " ON " + TableKey(customColumnTable) + ".[ID] = " +
                        TableKey(table) + ".[ID]" + Environment.NewLine;
            }
            return from;
        }

        /// <summary>
        /// Creates the comma delimited list of columns to select in a Select statement
        /// </summary>
        /// <param name="entityInitializer">The target entity type</param>
        /// <param name="byKey">Flags this request as a Get By ID Request</param>
        /// <param name="columnNameToCaption">An optional mapping of custom column names to captions</param>
        /// <param name="customColumns">Optional custom properties that will be selected</param>
        /// <param name="customTable">Optional custom table to be included</param>
        /// <param name="onlyBrowsable">Flags this request as a Browse request</param>
        /// <param name="excludeAttributeTypes">Optional Attribute Types that will exclude the attributed properties from selection</param>
        /// <returns>A comma-delimited SQL select list</returns>
        public string BuildCommaDelimetedSelectList(IEntityDBInitializer entityInitializer, bool byKey, Dictionary<string, string> columnNameToCaption, IEnumerable<ICustomColumn> customColumns = null, TableAttribute customTable = null, bool onlyBrowsable = false, IEnumerable<Type> excludeAttributeTypes = null)
        {
            string cdl = "";
            List<ColumnAttribute> addedColumns = new List<ColumnAttribute>();

            // Columns are gathered from every table in the inheritance chain, each qualified by
            // the table that owns it.
            entityInitializer.ForInheritanceChain(initializer =>
            {
                TableAttribute tiTable = initializer.Table;
                Dictionary<PropertyInfo, ColumnAttribute> tiColumnAttributes = initializer.ColumnAttributes;

                foreach (var colDef in tiColumnAttributes)
                {
                    PropertyInfo pi = colDef.Key;
                    ColumnAttribute col = colDef.Value;

                    bool isExcluded = false;

                    if (excludeAttributeTypes != null)
                    {
                        foreach (Type excludeAttrType in excludeAttributeTypes)
                        {
                            // A column carrying any one of the excluding attribute types is left
                            // out of the select list.
                            if (colDef.Key.GetCustomAttribute(excludeAttrType) != null)
                            {
                                isExcluded = true;
                            }

                            if (isExcluded)
                            {
                                break;
                            }
                        }
                    }


                    // addedColumns prevents the same ColumnAttribute from being selected twice
                    // across the chain. The first table that yields it wins.
                    if (!isExcluded && !addedColumns.Contains(col))
                    {
                        addedColumns.Add(col);

                        cdl += TableKey(tiTable) + ".[" + col.Name + "] AS [" + col.Name + "], ";
                    }
                }

                foreach (var relres in initializer.RelationshipResolvers)
                {
                    if (relres.RelData.HasForeignColumnsInHostTable)
                    {
                        IEntityDBInitializer hostInitializer = relres.InputData.HostInitializer;
                        foreach (var col in relres.RelData.RelationshipColumns)
                        {
                            // Relationship columns already selected as ordinary columns are not
                            // repeated.
                            if (addedColumns.Contains(col)) continue;

                            addedColumns.Add(col);

                            // Relationship columns are qualified by the host initializer's table,
                            // which may differ from the table currently being walked.
                            string sel = TableKey(hostInitializer.Table) + ".[" + col.Name + "] AS [" + col.Name + "], ";
                            cdl += sel;
                        }
                    }
                }
            });

            if (customColumns != null)
            {
                foreach (var customColumn in customColumns)
                {
                    // Custom columns are always read from the most-derived entity's table.
                    cdl += TableKey(entityInitializer.Table) + ".[" + customColumn.Name + "] AS [" + customColumn.Name + "], ";
                }
            }
            // This removes the trailing ", ". An entity with nothing selectable yields an empty
            // list.
            cdl = cdl.Trim(new[] { ',', ' ' });
            return cdl;
        }

        /// <summary>
        /// Reads to tables together
        /// </summary>
        /// <param name="entityInitializer">The target entity type</param>
        /// <returns>A joined tables section</returns>
        public string JoinWithBaseType(IEntityDBInitializer entityInitializer)
        {
            TableAttribute tiTable = entityInitializer.Table;
            TableAttribute tiBaseTable = entityInitializer.BaseInitializer.Table;
            ColumnAttribute tiKeyCol = entityInitializer.KeyPair.Value;
            ColumnAttribute tiBaseKeyCol = entityInitializer.BaseInitializer.KeyPair.Value;

            // The base table is joined where its key equals this table's key, because a subtype
            // shares its base's key value.
            string join = "INNER JOIN " + TableKey(tiBaseTable) + " ON " + TableKey(tiBaseTable) + ".[" + tiBaseKeyCol.Name + "] = " + TableKey(tiTable) + ".[" + tiKeyCol.Name + "]";

            return join;
        }

        /// <summary>
        /// Builds an SQL statement to Update an entity
        /// </summary>
        /// <param name="entityInitializer">The target entity</param>
        /// <param name="customColumns">Custom properties for the entity type</param>
        /// <returns>An SQL string to Update an entity</returns>
        public string UpdateEntity(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> customColumns = null)
        {
            TableAttribute table = entityInitializer.Table;
            Dictionary<PropertyInfo, ColumnAttribute> tiColumnAttributes = entityInitializer.ColumnAttributes;
            KeyValuePair<PropertyInfo, ColumnAttribute> tiKeyPair = entityInitializer.KeyPair;
            IEntityDBInitializer tiBaseInitializer = entityInitializer.BaseInitializer;

            string updateSetList = "";
            foreach (var colDef in tiColumnAttributes)
            {
                // Handle key & identity
                var pi = colDef.Key;
                var col = colDef.Value;
                // The primary key is never included in the SET list, because it is the WHERE
                // condition.
                if (colDef.Key.Name == tiKeyPair.Key.Name)
                    continue; // NEVER EVER UPDATE THE PKEY!
                if (col.Update == false)
                    continue; // Skip if property is marked with [Update(false)] attribute

                updateSetList += "[" + col.Name + "]=@" + col.Name + ", ";
            }

            //Don't forget about relationships
            foreach (var relres in entityInitializer.RelationshipResolvers.Where(f => f.RelData.HasForeignColumnsInHostTable))
            {
                foreach (var col in relres.RelData.RelationshipColumns)
                {
                    updateSetList += "[" + col.Name + "]=@" + col.Name + ", ";
                    // Parameter name must match name generated in QueryUtility.FillParameters!
                }
            }

            if (customColumns != null)
            {
                foreach (var customColumn in customColumns)
                {
                    updateSetList += "[" + customColumn.Name + "]=@" + customColumn.Name + ", ";
                }
            }
            updateSetList = updateSetList.Trim(new[] { ',', ' ' });

            string updateSql = "";
            // The base table's UPDATE is emitted first by recursion. Custom columns are not passed
            // to the base level.
            if (entityInitializer.HasBaseTypeTables)
            {
                updateSql = UpdateEntity(tiBaseInitializer) + Environment.NewLine;
            }

            // When this level has no updatable columns, no UPDATE is emitted for it, and the
            // result may be only the base update or an empty string.
            if (!updateSetList.Trim().IsNullOrEmpty())
                updateSql += "UPDATE " + TableKey(table) + " SET " + updateSetList + " WHERE " + TableKey(table.Schema, table.Name) + ".[" + tiKeyPair.Value.Name + "]=@" + tiKeyPair.Value.Name + ";";

            return updateSql;
        }

        /// <summary>
        /// Builds an SQL statement to Delete an entity
        /// </summary>
        /// <param name="entityInitializer">The target entity</param>
        /// <param name="cols">Custom properties for the entity type</param>
        /// <returns>An SQL string to Delete an entity</returns>
        public string DeleteEntity(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> cols = null)
        {
            // Read-only tables produce no delete SQL.
            if (entityInitializer.TableInitAttribute != null && entityInitializer.TableInitAttribute.ReadDataOnly)
                return String.Empty;

            string sql = "";
            // One DELETE is emitted per table in the inheritance chain, each filtered by that
            // table's key parameter, in the order ForInheritanceChain visits them.
            sql = entityInitializer.ForInheritanceChain<string>((initializer, del) =>
            {
                TableAttribute itTable = initializer.Table;
                KeyValuePair<PropertyInfo, ColumnAttribute> itKeyPair = initializer.KeyPair;

                del += " DELETE FROM " + TableKey(itTable) + " WHERE [" + itKeyPair.Value.Name + "]=@" + itKeyPair.Value.Name + ";" + Environment.NewLine;
                return del;
            }, sql);

            return sql;
        }

        /// <summary>
        /// Creates a drop script for the given table
        /// </summary>
        /// <param name="tableAttribute">The table to drop</param>
        /// <returns>SQL that drops the table if it exists</returns>
        public string DropTable(TableAttribute tableAttribute)
        {
            // This bracketed "schema.name" form matches the single identifier that TableKey
            // creates when a schema is set.
            string sql = "DROP TABLE IF EXISTS " + TableKey(tableAttribute);
            return sql;
        }

        /// <summary>
        /// Creates a foreign key
        /// </summary>
        /// <param name="referencingTable">The table that will reference the foreign key</param>
        /// <param name="constrainedColumn">The table column on the referencing table that will crate the foreign key</param>
        /// <param name="referencedTable">The referenced table containing its key</param>
        /// <param name="referencedColumn">The referenced key column</param>
        /// <param name="cascade">Toggle on cascading deletes</param>
        /// <param name="dropScript">Will hold the drop script needed to remove the foreign key when your done</param>
        /// <param name="keyName">Will have the referenced key name when completed</param>
        /// <param name="isForeignKeyPresent">Will hold the SQL required to determine if a foreign key is present in the database, returns 1 if so, ELSE 0</param>
        /// <param name="isForeignKeyNotPresent">Will hold the SQL required to determine if a foreign key is NOT present in the database, returns 1 if it is NOT, ELSE 0</param>
        /// <returns>A compilation of Alter Table, Constraint SQL in the referencingTable that references the referencedTable's columns</returns>
        public string CreateForeignKey(TableAttribute referencingTable, ColumnAttribute constrainedColumn, TableAttribute referencedTable, ColumnAttribute referencedColumn, bool cascade, out string dropScript, out string keyName, out string isForeignKeyPresent, out string isForeignKeyNotPresent)
        {
            isForeignKeyPresent = "";
            isForeignKeyNotPresent = "";

            keyName = "FK_" + referencingTable.Schema + "_" + referencingTable.Name + "_" + constrainedColumn.Name + "_References_" + referencedTable.Schema + "_" + referencedTable.Name + "_" + referencedColumn.Name;
            // Names over 128 characters are cut to their first 128, so two long names sharing that
            // prefix produce the same key name.
            if (keyName.Length > 128)
            {
                // SQL Server is limited to 128 character table names.  Later implementations of keyName will break if not trimmed to size!
                keyName = keyName.Substring(0, 128);
            }

            dropScript = "IF EXISTS (SELECT * FROM sys.foreign_keys \r\n                              WHERE object_id = OBJECT_ID(N'" + keyName + "')\r\n                              AND parent_object_id = OBJECT_ID(N'" + TableKeyMinusBrackets(referencingTable) + "'))\r\n                             ALTER TABLE " + TableKey(referencingTable) + " DROP CONSTRAINT [" + keyName + "];";

            string createKey = "ALTER TABLE " + TableKey(referencingTable) + "\r\n               ADD CONSTRAINT [" + keyName + "] FOREIGN KEY (" + constrainedColumn.Name + ")\r\n                   REFERENCES " + TableKey(referencedTable) + " (" + referencedColumn.Name + ")" + Environment.NewLine;

            // With cascade on, deleting or updating the referenced key also applies to the
            // referencing rows.
            if (cascade)
            {
                createKey += "ON DELETE CASCADE\r\n                            ON UPDATE CASCADE;";
            }
            else
            {
                createKey += ";";
            }

            return createKey;
        }

        /// <summary>
        /// Builds an SQL Retrieve statement (Select) to get a List of Junctions from the database
        /// </summary>
        /// <param name="entityInitializer">The target entity type</param>
        /// <param name="junction">The definition of the Junction we are an owner of</param>
        /// <returns>An SQL statement for retrieving a List of Junctions</returns>
        public string RetrieveForeignJunction(IEntityDBInitializer entityInitializer, JunctionTableDefinition junction)
        {
            Dictionary<PropertyInfo, ColumnAttribute> source2 = entityInitializer.ColumnAttributes;
            KeyValuePair<PropertyInfo, ColumnAttribute> pair2 = entityInitializer.KeyPair;
            IEntityDBInitializer baseTypeInitializer = entityInitializer.BaseInitializer;
            TableAttribute table2 = entityInitializer.Table;

            string select = "";

            List<ColumnAttribute> addedColumns = new List<ColumnAttribute>();
            // NOTICE: This breaks if any of our base tables have the same column names as is likely to happen on select * from 

            select = entityInitializer.ForInheritanceChain<string>((initializer, commaList) =>
            {
                TableAttribute tiTable = initializer.Table;
                Dictionary<PropertyInfo, ColumnAttribute> tiColumnAttributes = initializer.ColumnAttributes;

                foreach (var colDef in tiColumnAttributes)
                {
                    PropertyInfo pi = colDef.Key;
                    ColumnAttribute col = colDef.Value;

                    if (!addedColumns.Contains(col))
                    {
                        addedColumns.Add(col);

                        commaList += TableKey(tiTable) + ".[" + col.Name + "], ";
                    }

                }
                return commaList;
            }, select);

            foreach (var relres in entityInitializer.RelationshipResolvers)
            {
                if (relres.RelData.HasForeignColumnsInHostTable)
                {
                    foreach (var col in relres.RelData.RelationshipColumns)
                    {
                        IEntityDBInitializer hostInitializer = relres.InputData.HostInitializer;
                        if (addedColumns.Contains(col))
                            continue;

                        addedColumns.Add(col);
                        select += TableKey(hostInitializer.Table) + " .[" + col.Name + "], ";
                    }
                }
            }

            select += TableKey(junction.Table) + ".[" + junction.PrimaryColumn.Name + "], ";
            select += TableKey(junction.Table) + ".[" + junction.ForeignColumn.Name + "], ";

            select = select.Trim(new[] { ',', ' ' });


            string from = "FROM " + TableKey(table2) + Environment.NewLine;

            if (entityInitializer.HasBaseTypeTables)
            {
                for (IEntityDBInitializer tmpInitializer = entityInitializer; tmpInitializer.BaseInitializer != null; tmpInitializer = tmpInitializer.BaseInitializer)
                {
                    from += JoinWithBaseType(tmpInitializer) + Environment.NewLine;
                }
            }

            from += "INNER JOIN " + TableKey(junction.Table) + " ON " + TableKey(junction.Table) + ".[" + junction.ForeignColumn.Name + "] = " + TableKey(table2) + ".[" + entityInitializer.KeyPair.Value.Name + "]";

            // DISTINCT collapses rows repeated by the joins.
            string sql = "SELECT DISTINCT " + select + " " + @from;
            return sql;
        }

        /// <summary>
        /// Retrieves an entity from a DataBase
        /// </summary>
        /// <param name="entityInitializer">The target entity type</param>
        /// <param name="customColumns">Custom properties for the entity type</param>
        /// <returns>An SQL retrieve statement by selecting a single ID</returns>
        public string RetrieveByID(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> customColumns = null)
        {
            bool byKey = true;
            return RetrieveEntities(entityInitializer, byKey, customColumns);
        }


        /// <summary>
        /// Joins two tables together
        /// </summary>
        /// <param name="parentInitializer">The parent entity type</param>
        /// <param name="initializer">The target entity type to join to</param>
        /// <returns>The inheritance joins found along the relationship path</returns>
        /// <exception cref="DALInitializationException">Thrown when no relationship path between the types is found</exception>
        public string JoinTables(IEntityDBInitializer parentInitializer, IEntityDBInitializer initializer)
        {
            // Joining a type to itself needs no joins.
            if (parentInitializer == initializer)
            {
                return String.Empty;
            }

            List<string> inheritanceJoins = new List<string>();
            string joins = "";


            List<IRelationshipResolver> relationshipsBetween = new List<IRelationshipResolver>();
            List<IRelationshipResolver> traversed = new List<IRelationshipResolver>();
            List<IEntityDBInitializer> traversedEntities = new List<IEntityDBInitializer>();
            Func<IEntityDBInitializer, IRelationshipResolver, IRelationshipResolver> createJoins = null;

            createJoins = (dbInitializer, rel) =>
            {
                // Every type visited that has base tables adds its inheritance join, and it is
                // marked so that relationships leading back to it are not followed again.
                if (dbInitializer.HasBaseTypeTables)
                {
                    inheritanceJoins.Add(JoinWithBaseType(dbInitializer));
                    traversedEntities.Add(dbInitializer);
                }

                foreach (IRelationshipResolver resolver in dbInitializer.RelationshipResolvers)
                {
                    // traversed and traversedEntities stop the walk from revisiting resolvers or
                    // entities, which prevents endless recursion on cyclic relationships.
                    if (!traversed.Contains(resolver) && !traversedEntities.Contains(resolver.ForeignInitializer))
                    {
                        traversed.Add(resolver);

                        // The search is depth-first: the foreign type's whole inheritance chain is
                        // searched before the next resolver at this level.
                        IRelationshipResolver found = resolver.ForeignInitializer.ForInheritanceChain<IRelationshipResolver>(createJoins, null);
                        // A resolver is kept when it reaches the target directly or leads to a
                        // deeper match. The first hit ends the loop at this level.
                        if (resolver.ForeignInitializer == initializer || found != null)
                        {
                            relationshipsBetween.Add(resolver);
                            rel = resolver;
                            break;
                        }
                    }
                }
                return rel;
            };

            IRelationshipResolver result1 = parentInitializer.ForInheritanceChain<IRelationshipResolver>(createJoins, null);


            // A null result means no resolver path reached the target from any type in the
            // parent's chain.
            if (result1 == null)
            {
                throw new DALInitializationException("Relationship path between EntityDBInitializers could not be found", parentInitializer.Type);
            }

            // Only inheritance joins are returned, in the order the types were visited.
            foreach (string join in inheritanceJoins)
            {
                joins += join + Environment.NewLine;
            }


            relationshipsBetween.Reverse();
            var distilledRelations = new HashSet<IRelationshipResolver>(relationshipsBetween);

            return joins;
        }

        /// <summary>
        /// Counts the records the table
        /// </summary>
        /// <param name="entityInitializerTable">The associated table</param>
        /// <returns>An SQL statement that counts a table's records</returns>
        public string Count(TableAttribute entityInitializerTable)
        {
            var sql = "SELECT COUNT(*) FROM " + TableKey(entityInitializerTable);
            return sql;
        }

        /// <summary>
        /// String defines the end of an SQL statement.
        /// </summary>
        public string StatementDelimiter
        {
            get { return ";"; }
        }

        /// <summary>
        /// Builds a GenericDAL that has the best chance of working with this language service
        /// </summary>
        /// <returns>An SQL specific GenericDAL</returns>
        public GenericDAL<T> GenericSQLDAL<T>(IDBConnectionProvider connectionProvider) where T : ILookupValue, new()
        {
            return new GenericSqliteDAL<T>(connectionProvider);
        }

        /// <summary>
        /// Creates an SQL string to determine if a foreign key exists between two tables
        /// </summary>
        /// <param name="fromTable">From Table</param>
        /// <param name="toTable">To Table</param>
        /// <returns>SQL that determines whether a foreign key is in the database</returns>
        public string ForeignKeyExists(TableAttribute fromTable, TableAttribute toTable)
        {
            // The check is a text match on the stored CREATE statement. It reports 1 when that
            // text mentions FOREIGN KEY and a REFERENCES to the bracketed "schema.name" of the
            // target table.
            string sql = "SELECT CASE WHEN EXISTS (SELECT * FROM sqlite_master WHERE tbl_name='" + fromTable.Schema + "." + fromTable.Name +  "' AND sql LIKE '%FOREIGN KEY%' AND sql LIKE '%REFERENCES [" + toTable.Schema + "." + toTable.Name + "]%') THEN 1 ELSE 0 END";
            return sql;
        }

        /// <summary>
        /// Returns a query that will determine if a column exists in a table.
        /// </summary>
        /// <param name="table">The table to look in</param>
        /// <param name="col">The column to look for</param>
        /// <returns>SQL returning 1 if the column exists, ELSE 0</returns>
        public string ColumnExists(TableAttribute table, ColumnAttribute col)
        {
            var sql = "\r\n            SELECT CASE WHEN EXISTS (SELECT * FROM pragma_table_info('" + table.Schema + "." + table.Name + "') AS t WHERE t.name = '" + col.Name + "') THEN 1 ELSE 0 END";
            return sql;
        }

        /// <summary>
        /// Removes the given column from the given table
        /// </summary>
        /// <param name="ta">The table holding the column</param>
        /// <param name="columnAttribute">The column to remove</param>
        public string RemoveColumn(TableAttribute ta, ColumnAttribute columnAttribute)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns a query to determine if a column is NOT in a table
        /// </summary>
        /// <param name="ta">The table to look in</param>
        /// <param name="columnAttribute">The column to look for</param>
        /// <returns>SQL returning 1 if the column is missing, ELSE 0</returns>
        public string IsColumnNotPresent(TableAttribute ta, ColumnAttribute columnAttribute)
        {
            // The result is inverted relative to ColumnExists: 0 when the column is found and 1
            // when it is missing.
            var sql = "\r\n            SELECT CASE WHEN EXISTS (SELECT * FROM pragma_table_info('" + ta.Schema + "." + ta.Name + "') AS t WHERE t.name = '" + columnAttribute.Name + "') THEN 0 ELSE 1 END";
            return sql;
        }

        /// <summary>
        /// Returns a query to determine if a column IS present in a table
        /// </summary>
        /// <param name="ta">The table to look in</param>
        /// <param name="columnAttribute">The column to look for</param>
        public string IsColumnPresent(TableAttribute ta, ColumnAttribute columnAttribute)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns a query to determine if a table IS NOT PRESENT in a database
        /// </summary>
        /// <param name="ta">The table to look for</param>
        /// <returns>SQL counting the tables with the given name</returns>
        public string IsTableNotPresent(TableAttribute ta)
        {
            // This returns a count of matching tables, so 0 means the table is not present.
            return "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='" + TableKeyMinusBrackets(ta) + "'";
        }

        /// <summary>
        /// Returns an enumerator that describes the type of SQL language implemented by this class.
        /// </summary>
        public SqlImplementation Language
        {
            get { return SqlImplementation.SqlServer; }
        }
    }
}
