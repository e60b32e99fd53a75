/*
 * Builds T-SQL script text from entity metadata: schema and table DDL, foreign keys, column
 * changes, and the insert, select, update and delete statements used for entities. Most builders
 * read an IEntityDBInitializer, which supplies the table, its column attributes, the key pair,
 * relationship resolvers and the base initializer. Entities split across an inheritance chain are
 * stored one table per level, and those levels are linked by key joins. So an insert writes the
 * base row first and passes its SCOPE_IDENTITY on, an update covers the base first, and a select
 * joins the base tables. Every method only returns text; none of them runs SQL.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Reflection;
using DALRINOR.Common;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Entity.Storage.TSQL
{
    /// <summary>
    /// Provides methods to create language used for created tables, stored procedures etc. in TSQL
    /// </summary>
    [Obsolete("Use the service instance 'TsqlLanguageService' for TSQL")]
    public static class TsqlScriptDefinitions
    {
        #region Constants

        /// <summary>
        /// Schema name used whenever a TableAttribute has a null Schema. Some methods write the
        /// literal "dbo" instead, which gives the same text.
        /// </summary>
        internal const string DBO = "dbo";

        #endregion

        #region Public Methods

        /// <summary>
        /// Create the schema
        /// </summary>
        /// <returns></returns>
        public static string EnsureSchemaExists(string schemaName)
        {
            // CREATE SCHEMA must be the only statement in its batch, so it is run through
            // sp_executesql inside the IF. For "sales" the script creates the schema only when
            // sys.schemas has no row named 'sales'.
            return  @"IF NOT EXISTS(SELECT 1 FROM sys.schemas WHERE name='"+schemaName+@"')
                                 BEGIN 
                                    EXEC sp_executesql N'CREATE SCHEMA "+ schemaName + @"'
                                 END";
        }

        /// <summary>
        /// Check if table exists
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static string TableExists(TableAttribute table)
        {
            // Always returns a one-row, one-column result named ret, holding 1 when
            // INFORMATION_SCHEMA.TABLES lists the table in its schema and 0 otherwise. A null
            // schema is checked as dbo.
            return @"IF (EXISTS (SELECT * 
                    FROM INFORMATION_SCHEMA.TABLES 
                    WHERE TABLE_SCHEMA = '" + (table.Schema ?? "dbo") + @"' 
                    AND  TABLE_NAME = '" + table.Name + @"'))
                     BEGIN
                         SELECT 1 as [ret];
                     END
                  ELSE 
                     BEGIN
                         SELECT 0 as [ret];
                     END";
        }

        /// <summary>
        /// Return the create script of the updated initializer
        /// </summary>
        /// <returns></returns>
        public static string CreateTable(DBContextUpdate update)
        {
            // Hands back the create script the update's initializer has already built. No SQL is
            // generated here.
            return update.Initer.CreateSqlScript;
        }

        /// <summary>
        /// Create the database table if it does not exist
        /// </summary>
        /// <returns></returns>
        public static string CreateTable(
            TableAttribute ta,
            Dictionary<PropertyInfo, ColumnAttribute> columnAttributes,
            KeyValuePair<PropertyInfo, ColumnAttribute> keyPair,
            IEntityDBInitializer baseType,
            bool inheritProperties = true)
        {
            // Every non-key column definition is followed by ", " and a newline. The trailing
            // comma does no harm, because the PRIMARY KEY constraint always follows the last
            // column.
            var columns = "";
            foreach (var kvp in columnAttributes)
            {
                // The key is matched by property name and emitted separately as the first column,
                // so it is skipped here.
                if (kvp.Key.Name != keyPair.Key.Name)
                {
                    var columnPi = kvp.Key;
                    var colAtt = kvp.Value;

                    columns += CreateColumnDefinition(colAtt, columnPi) + ", " + Environment.NewLine;
                }
            }

            // The key becomes an IDENTITY(1,1) column when it has no IdentityAttribute or its
            // first one says IsIdentity, and only while inheritProperties is true. For a key
            // column ID of type Int this yields "[ID] [int] IDENTITY(1,1) NOT NULL".
            var attributes = keyPair.Key.GetCustomAttributes<IdentityAttribute>();

            string keyDefinition = "";
            if ((!attributes.Any() || attributes.First().IsIdentity) && inheritProperties)
            {
                keyDefinition = "[" + keyPair.Value.Name + "] [" + keyPair.Value.Type.ToString().ToLower() +
                                "] IDENTITY(1,1) NOT NULL";
            }
            else
            {
                // A non-identity key, or a call with inheritProperties false, goes through the
                // normal column definition. A derived table's key is then a plain NOT NULL column
                // that holds the base row's key.
                keyDefinition = CreateColumnDefinition(keyPair.Value, keyPair.Key);
            }

            // The sys.objects check (type U, user table) makes the script safe to run again:
            // nothing happens if the table exists. For table Person in schema hr keyed on ID, the
            // constraint is named pk_hr_Person_ID and is a clustered primary key on ID ascending.
            string sql =
                $@"IF NOT EXISTS (SELECT * FROM sys.objects 
         WHERE object_id = OBJECT_ID(N'[{ta.Schema ?? "dbo"}].[{ta.Name}]') AND type in (N'U'))
         BEGIN
            CREATE TABLE [{ta.Schema ?? "dbo"}].[{ta.Name}] (
                {keyDefinition}, 
                {columns}
                CONSTRAINT [pk_{ta.Schema ?? "dbo"}_{ta.Name}_{keyPair.Value.Name}] PRIMARY KEY CLUSTERED ([{keyPair.Value.Name}] ASC)
                WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON));
         END
";
            return sql;
        }
        
        /// <summary>
        /// Builds an unconditional CREATE TABLE for a junction table. The primary key is composite
        /// over keyColumns, which are only named here and must therefore also appear among
        /// junctionCols to exist as columns.
        /// </summary>
        public static string CreateJunctionTable(TableAttribute ta, List<ColumnAttribute> junctionCols, List<ColumnAttribute> keyColumns)
        {
            var columnDefList = "";
            var columnList = "";
            foreach (var junctionCol in junctionCols)
            {
                // Each definition is preceded by a newline and followed by a comma. The list
                // therefore begins with a newline and ends with a comma.
                columnDefList += Environment.NewLine + CreateColumnDefinition(junctionCol) + ",";
            }

            foreach (var keyCol in keyColumns)
            {
                // Key columns are quoted here by hand, not through QuoteIdentifier.
                columnList += Environment.NewLine + " [" + keyCol.Name + "],";
            }

            // Trim(',') strips only the trailing comma, because the leading character is a
            // newline. For columns A and B this leaves "\n[A][int] NOT NULL,\n[B][int] NOT NULL".
            columnDefList = columnDefList.Trim(',');
            columnList = columnList.Trim(',');
            // The constraint name is pk_schema_table, for example pk_dbo_UserRole. No existence
            // check is made, so running the script twice fails at the second CREATE TABLE.
            string sql =
                $@"CREATE TABLE [{ta.Schema ?? "dbo"}].[{ta.Name}] (
             {columnDefList}
                   CONSTRAINT [pk_{ta.Schema ?? "dbo"}_{ta.Name}] PRIMARY KEY ({columnList})
                   WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON));";

            return sql;
        }

        /// <summary>
        /// Create the query to insert the entity into a table
        /// </summary>
        /// <param name="typeInitializer"></param>
        /// <param name="useIdentityInsert"></param>
        /// <param name="customColumns"></param>
        /// <returns></returns>
        public static string CreateEntity(IEntityDBInitializer typeInitializer, bool useIdentityInsert, 
            IEnumerable<ICustomColumn> customColumns = null)
        {
            // col and param are built in step, so the Nth column name always matches the Nth
            // @parameter name in the VALUES list.
            string col = "";
            string param = "";
            TableAttribute ta = typeInitializer.Table;
            Dictionary<PropertyInfo, ColumnAttribute> columnAttributes = typeInitializer.ColumnAttributes;
            KeyValuePair<PropertyInfo, ColumnAttribute> keyPair = typeInitializer.KeyPair;
            IEntityDBInitializer baseType = typeInitializer.BaseInitializer;

            // Read once and reused both to decide whether the key column is written and whether an
            // identity value is returned.
            var identityAttributes = keyPair.Key.GetCustomAttributes<IdentityAttribute>();
            foreach (var kvp in columnAttributes)
            {
                // The key column is normally left out because the database fills it in. It is
                // written when useIdentityInsert is set, when the key's IdentityAttribute says it
                // is not an identity, or when a base initializer exists. In that last case the
                // derived row's key comes from the base insert.
                if (useIdentityInsert || (identityAttributes.Any() && !identityAttributes.First().IsIdentity) || kvp.Key.Name != keyPair.Key.Name || baseType != null)
                {
                    var columnPi = kvp.Key;
                    var colAtt = kvp.Value;

                    col += "[" + colAtt.Name + "], ";
                    param += "@" + colAtt.Name + ", ";
                }
            }

            // Relationship resolvers whose foreign key columns live in this host table add those
            // columns and parameters, using the unquoted column name.
            var relDefs = typeInitializer.RelationshipResolvers;
            foreach (IRelationshipResolver relDef in relDefs)
            {
                if (relDef.RelData.HasForeignColumnsInHostTable)
                {
                    foreach (var relationshipCol in relDef.RelData.RelationshipColumns)
                    {
                        col += "[" + relationshipCol.Name + "], ";
                        param += "@" + relationshipCol.Name + ", ";
                    }
                }
            }

            // Custom column names are bracket-quoted for the column list, but the parameter keeps
            // the raw name. @ plus the name must therefore form a valid parameter name.
            if (customColumns != null)
            {
                foreach (ICustomColumn customCol in customColumns ?? new List<ICustomColumn>())
                {
                    col += QuoteIdentifier(customCol.Name) + ", ";
                    param += "@" + customCol.Name + ", ";
                }
            }

            // The trailing separator is removed. For columns Name and Age, "[Name], [Age], "
            // becomes "[Name], [Age]" and "@Name, @Age, " becomes "@Name, @Age".
            param = param.Trim(',', ' ');
            col = col.Trim(',', ' ');

            // True only when an IdentityAttribute is present and says IsIdentity. A key with no
            // attribute counts as false here, so IDENTITY_INSERT is not switched on for it.
            bool keyIdentity = false;
            if (identityAttributes.Any())
            {
                keyIdentity = identityAttributes.First().IsIdentity;
            }

            string result = "";

            // IDENTITY_INSERT lets the supplied @Key value be written into an identity column. It
            // is only used for a single-table entity, and it is switched OFF again at the end of
            // the same script.
            if (useIdentityInsert && keyIdentity && !typeInitializer.HasBaseTypeTables)
            {
                result += "SET IDENTITY_INSERT [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] ON " + Environment.NewLine;
            }

            // Single-table entity: one INSERT, then one SELECT that returns the new key under the
            // key column's name.
            if (!typeInitializer.HasBaseTypeTables)
            {
                result +=
                    "INSERT INTO [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] (" + col + ") VALUES(" + param + "); " +
                    Environment.NewLine;

                if (identityAttributes.Any())
                {
                    if (identityAttributes.First().IsIdentity)
                    {
                        result += "SELECT SCOPE_IDENTITY() AS [" + keyPair.Value.Name + "];"; //Return the key new key value
                    }
                    else
                    {
                        // The key is not an identity, so SCOPE_IDENTITY would not report it. The
                        // literal '-1' is returned in the key column instead.
                        result += "SELECT '-1' AS [" + keyPair.Value.Name + "];"; //Return the key new key value
                    }
                }
                else
                {
                    // No IdentityAttribute on the key is treated as an identity key, matching
                    // CreateTable, so SCOPE_IDENTITY is returned.
                    result += "SELECT SCOPE_IDENTITY() AS [" + keyPair.Value.Name + "];"; //Return the key new key value
                }
            }
            else
            {
                // Inherited entity: the base level's insert script is produced first by recursion,
                // without custom columns. Its SCOPE_IDENTITY becomes the key for this level.
                result +=
                    CreateEntity(typeInitializer.BaseInitializer, useIdentityInsert, null) +
                    Environment.NewLine;

                // For key ID this is "DECLARE @ID [int]" and "SET @ID = SCOPE_IDENTITY()". The key
                // is assumed to be an int, and the variable it sets is the value the derived
                // INSERT passes as @ID.
                string declareKey = "DECLARE @" + keyPair.Value.Name + " [int]" + Environment.NewLine +
                                    "SET @" + keyPair.Value.Name + " = SCOPE_IDENTITY()" + Environment.NewLine;

                // In a chain Car → Vehicle → Entity with the same key name, Vehicle's script
                // already contains the DECLARE. Car's call then skips it rather than declaring the
                // variable twice. Different key names produce separate declarations.
                if (!result.Contains(declareKey))
                {
                    result += declareKey;
                }

                // The derived table's INSERT comes after the base row exists. This ordering is
                // needed because the key variable set just before must already hold the base
                // identity.
                result +=
                    "INSERT INTO [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] (" + col + ") VALUES(" + param + "); " +
                    Environment.NewLine;
            }

            // Same condition as the ON statement above, so ON and OFF always come in pairs.
            if (useIdentityInsert && keyIdentity && !typeInitializer.HasBaseTypeTables)
            {
                result += "SET IDENTITY_INSERT [" + (ta.Schema ?? DBO) + "].[" + ta.Name + "] OFF";
            }

            return result;
        }

        /// <summary>
        /// Create a parameter from a column attribute
        /// </summary>
        /// <param name="ca"></param>
        /// <param name="pi"></param>
        /// <returns></returns>
        public static string CreateParameterDefinition(ColumnAttribute ca, PropertyInfo pi = null)
        {
            // Builds a parameter declaration as "@" plus the name with the lower-cased SqlDbType
            // name in brackets appended directly. Decimal becomes, for example,
            // "@Price[decimal](19, 4)".
            string paramDef = "@" + ca.Name;
            switch (ca.Type)
            {
                case SqlDbType.Int:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "]";
                    return paramDef;
                case SqlDbType.VarChar:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "]";
                    // An explicit VarcharCount above zero takes precedence over any StringLength
                    // validation on the property.
                    int specifiedVarchar = ca.VarcharCount;
                    if (specifiedVarchar > 0)
                    {
                        paramDef += $"({specifiedVarchar})";
                        return paramDef;
                    }
                    
                    // Without a PropertyInfo there are no validation attributes, so the varchar
                    // falls through to (MAX).
                    var validationAtts = (pi?.ValidationAttributes()) ?? new ValidationAttribute[0];
                    if (validationAtts.Any(va => va.GetType() == typeof (StringLengthAttribute)))
                    {
                        var lengthAtt = (StringLengthAttribute) validationAtts.First(va => va.GetType() == typeof (StringLengthAttribute));
                        if (lengthAtt != null)
                        {
                            // Lengths below 8000 are used as written, so StringLength(50) gives
                            // "(50)". A length of 8000 or more becomes "(MAX)".
                            if (lengthAtt.MaximumLength < 8000)
                            {
                                paramDef += $"({lengthAtt.MaximumLength})"; //Set to length specified from attribute
                            }
                            else
                            {
                                paramDef += "(MAX)";
                            }
                        }
                        else
                        {
                            paramDef += "(MAX)";
                        }
                    }
                    else
                    {
                        paramDef += "(MAX)";
                    }
                    return paramDef;
                case SqlDbType.Binary:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "]";
                    return paramDef;
                case SqlDbType.VarBinary:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "]";
                    return paramDef;
                case SqlDbType.SmallDateTime:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "]";
                    return paramDef;
                case SqlDbType.TinyInt:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "]";
                    return paramDef;
                case SqlDbType.Decimal:
                    // Precision and Scale are taken from the attribute as they are, with no
                    // defaults applied here.
                    paramDef += $"[{ca.Type.ToString().ToLower()}]({ca.Precision}, {ca.Scale})";
                    return paramDef;
                case SqlDbType.DateTime:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "]";
                    return paramDef;
                case SqlDbType.BigInt:
                case SqlDbType.Bit:
                case SqlDbType.Char:
                case SqlDbType.Float:
                case SqlDbType.Image:
                case SqlDbType.Money:
                case SqlDbType.NChar:
                case SqlDbType.NText:
                case SqlDbType.NVarChar:
                case SqlDbType.Real:
                case SqlDbType.UniqueIdentifier:
                case SqlDbType.SmallInt:
                case SqlDbType.SmallMoney:
                case SqlDbType.Text:
                case SqlDbType.Timestamp:
                case SqlDbType.Variant:
                case SqlDbType.Xml:
                case SqlDbType.Udt:
                case SqlDbType.Structured:
                case SqlDbType.Date:
                case SqlDbType.Time:
                case SqlDbType.DateTime2:
                case SqlDbType.DateTimeOffset:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "]";
                    return paramDef;
                // Any SqlDbType not listed above, such as a value outside the named members,
                // throws ArgumentOutOfRangeException with the type's text as the message.
                default:
                    throw new ArgumentOutOfRangeException(ca.Type.ToString());
            }
        }

        /// <summary>
        /// Create a column from a column attribute
        /// </summary>
        /// <param name="ca">The column attribute</param>
        /// <param name="pi">Optionally specify a property info that this column represents (attributes such as length from validation will be applied to columns)</param>
        /// <returns></returns>
        public static string CreateColumnDefinition(ColumnAttribute ca, PropertyInfo pi = null)
        {
            // Mirrors CreateParameterDefinition, but starts from the bracket-quoted column name
            // and ends every definition with NOT NULL. For Title with VarcharCount 100 it returns
            // "[Title][varchar](100) NOT NULL".
            string paramDef = QuoteIdentifier(ca.Name);
            switch (ca.Type)
            {
                case SqlDbType.Int:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    return paramDef;
                case SqlDbType.VarChar:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "]";
                    int specifiedVarchar = ca.VarcharCount;
                    if (specifiedVarchar > 0)
                    {
                        paramDef += $"({specifiedVarchar}) NOT NULL";
                        return paramDef;
                    }

                    // Same length rule as for parameters: the explicit count first, then
                    // StringLength below 8000, else (MAX).
                    var validationAtts = (pi?.ValidationAttributes()) ?? new ValidationAttribute[0];
                    if (validationAtts.Any(va => va.GetType() == typeof(StringLengthAttribute)))
                    {
                        var lengthAtt = (StringLengthAttribute)validationAtts.First(va => va.GetType() == typeof(StringLengthAttribute));
                        if (lengthAtt != null)
                        {
                            if (lengthAtt.MaximumLength < 8000)
                            {
                                paramDef += $"({lengthAtt.MaximumLength}) NOT NULL"; //Set to length specified from attribute
                            }
                            else
                            {
                                paramDef += "(MAX) NOT NULL";
                            }
                        }
                        else
                        {
                            paramDef += "(MAX) NOT NULL";
                        }
                    }
                    else
                    {
                        paramDef += "(MAX) NOT NULL";
                    }
                    return paramDef;
                case SqlDbType.Binary:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    return paramDef;
                case SqlDbType.VarBinary:
                    // Unlike the parameter form, a varbinary column is always declared (max).
                    paramDef += "[" + ca.Type.ToString().ToLower() + "](max) NOT NULL";
                    return paramDef;
                case SqlDbType.SmallDateTime:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    return paramDef;
                case SqlDbType.TinyInt:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    return paramDef;
                case SqlDbType.Decimal:
                    paramDef += $"[{ca.Type.ToString().ToLower()}]({ca.Precision}, {ca.Scale}) NOT NULL";
                    return paramDef;
                case SqlDbType.DateTime:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    return paramDef;
                case SqlDbType.BigInt:
                case SqlDbType.Bit:
                case SqlDbType.Char:
                case SqlDbType.Float:
                case SqlDbType.Image:
                case SqlDbType.Money:
                case SqlDbType.NChar:
                case SqlDbType.NText:
                case SqlDbType.NVarChar:
                case SqlDbType.Real:
                case SqlDbType.UniqueIdentifier:
                case SqlDbType.SmallInt:
                case SqlDbType.SmallMoney:
                case SqlDbType.Text:
                case SqlDbType.Timestamp:
                case SqlDbType.Variant:
                case SqlDbType.Xml:
                case SqlDbType.Udt:
                case SqlDbType.Structured:
                case SqlDbType.Date:
                case SqlDbType.Time:
                case SqlDbType.DateTime2:
                case SqlDbType.DateTimeOffset:
                    paramDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    return paramDef;
                default:
                    throw new ArgumentOutOfRangeException(ca.Type.ToString());
            }
        }

        /// <summary>
        /// Drop the schema
        /// </summary>
        /// <returns></returns>
        public static string EnsureSchemaDropped(string schemaName)
        {
            // DROP SCHEMA only runs when sys.schemas has the name. SQL Server refuses to drop a
            // schema that still contains objects, so its tables must be dropped first.
            return  @"IF EXISTS (SELECT name FROM sys.schemas WHERE name = N'"+ schemaName + @"')
                  BEGIN
                     DROP SCHEMA [" + schemaName + @"]
                  END";
        }

        /// <summary>
        ///     Build a sql statement to return one or all of type entity
        /// </summary>
        /// <param name="byKey">Specify that you want a byKey query. If false all rows will be retrieved.</param>
        /// <param name="customColumns"></param>
        /// <param name="excludeAttributeTypes"></param>
        /// <returns></returns>
        public static string RetrieveEntities(IEntityDBInitializer entityInitializer, bool byKey = false,
            IEnumerable<ICustomColumn> customColumns = null, IEnumerable<Type> excludeAttributeTypes = null)
        {
            // Builds a SELECT over the whole inheritance chain. columnNameToCaption is filled as a
            // by-product but is not returned.
            Dictionary<PropertyInfo, ColumnAttribute> columnAttributes = entityInitializer.ColumnAttributes;
            KeyValuePair<PropertyInfo, ColumnAttribute> keyPair = entityInitializer.KeyPair;
            IEntityDBInitializer baseType = entityInitializer.BaseInitializer;
            TableAttribute t = entityInitializer.Table;

            //Key to the dictionary is actually the name of the column which is represented by the caption -- eg. Active =- Enabled.
            //This is used when the we should do a dictionary lookup based on what is currently shown in the browser and do another dictionary lookup to find out the original property name.
            Dictionary<string, string> columnNameToCaption = new Dictionary<string, string>();
            // The select list always starts with the key when byKey or not, since onlyBrowsable is
            // passed as false. Columns carrying any of the excluded attribute types are left out.
            string commaDelimitedSelectList = BuildCommaDelimetedSelectList(entityInitializer, byKey, columnNameToCaption, customColumns, null, false, excludeAttributeTypes);
            string fromAndJoins = BuildEntityFromAndJoins(entityInitializer, byKey);
            if (byKey)
            {
                // The key filter uses the table name without its schema, for example "WHERE
                // [Person].[ID]=@ID". The caller must therefore supply an @ID parameter.
                fromAndJoins += "WHERE [" + t.Name + "].[" + entityInitializer.KeyPair.Value.Name + "]=@" + entityInitializer.KeyPair.Value.Name + Environment.NewLine;
            }

            string sql = "SELECT " + commaDelimitedSelectList + " " + fromAndJoins + " ";
            // A table-level SelectWhereClause is appended as written, after a space, and after any
            // WHERE added above. Its text must fit that position.
            if (entityInitializer.TableInitAttribute != null &&
                !entityInitializer.TableInitAttribute.SelectWhereClause.IsNullOrEmpty())
            {
                sql += entityInitializer.TableInitAttribute.SelectWhereClause;
            }
            return sql;
        }

        /// <summary>
        /// Build the sql statement from and inner join on bases
        /// </summary>
        /// <param name="entityInitializer"></param>
        /// <param name="byKey"></param>
        /// <param name="customColumnTable"></param>
        /// <returns></returns>
        public static string BuildEntityFromAndJoins(IEntityDBInitializer entityInitializer, bool byKey, TableAttribute customColumnTable = null)
        {
            // Starts from the entity's own table and adds one INNER JOIN per inheritance level,
            // walking BaseInitializer until it is null.
            TableAttribute t = entityInitializer.Table;
            string fromAndJoins = "FROM [" + (t.Schema ?? DBO) + "].[" + t.Name + "]" + Environment.NewLine;
            if (entityInitializer.HasBaseTypeTables)
            {
                IEntityDBInitializer currentType = entityInitializer;
                while (currentType.BaseInitializer != null)
                {
                    fromAndJoins += JoinWithBaseType(currentType) + Environment.NewLine;
                    currentType = currentType.BaseInitializer;
                }
            }

            if (customColumnTable != null)
            {
                // A custom column table is joined on its [ID] column equal to the entity table's
                // [ID], whatever the key column is named.
                fromAndJoins += "INNER JOIN [" + (customColumnTable.Schema ?? DBO) + "].[" + customColumnTable.Name +
                                "] ON [" + (customColumnTable.Schema ?? DBO) + "].[" + customColumnTable.Name + "].[ID] = [" + (t.Schema ?? DBO) + "].[" +
                                t.Name + "].[ID]";
            }

            return fromAndJoins;
        }

        public static string BuildCommaDelimetedSelectList(IEntityDBInitializer entityInitializer,
            bool byKey,
            Dictionary<string, string> columnNameToCaption,
            IEnumerable<ICustomColumn> customColumns = null,
            TableAttribute customTable = null,
            bool onlyBrowsable = false,
            IEnumerable<Type> excludeAttributeTypes = null)
        {
            // addedColumns prevents the same ColumnAttribute being selected twice when the key or
            // a column recurs on several levels of the chain. List.Contains compares with the
            // attribute's Equals.
            string commaDelimitedSelectList = "";
            List<ColumnAttribute> addedColumns = new List<ColumnAttribute>();
            if (!onlyBrowsable)
            {
                // With onlyBrowsable set, the key is not force-added. It then appears only if its
                // property is browsable at some level.
                addedColumns.Add(entityInitializer.KeyPair.Value);
                commaDelimitedSelectList += "[" + entityInitializer.Table.Name + "].[" + entityInitializer.KeyPair.Value.Name + "] ";
                commaDelimitedSelectList += ", ";
                columnNameToCaption.Add(entityInitializer.KeyPair.Value.Name, entityInitializer.KeyPair.Key.DisplayName());
            }

            entityInitializer.ForInheritanceChain(initializer =>
            {
                TableAttribute t = initializer.Table;
                foreach (var kvp in initializer.ColumnAttributes)
                {
                    var columnPi = kvp.Key;
                    var colAtt = kvp.Value;

                    //Check if column is excluded.
                    bool excludeColumn = false;
                    if (excludeAttributeTypes != null)
                    {
                        // Stops at the first excluded attribute type found on the property.
                        foreach (Type excludeAttType in excludeAttributeTypes)
                        {
                            if (kvp.Key.GetCustomAttribute(excludeAttType) != null)
                            {
                                excludeColumn = true;
                            }
                            if (excludeColumn)
                            {
                                break;
                            }
                        }
                    }

                    if (!excludeColumn)
                    {
                        // A column is added when it is not yet present, and either it is browsable
                        // or the list is not limited to browsable columns.
                        var doAdd = !addedColumns.Contains(colAtt) && (columnPi.IsBrowsable() || !onlyBrowsable);
                        if (doAdd)
                        {
                            addedColumns.Add(colAtt);
                            commaDelimitedSelectList += "[" + t.Name + "].[" + colAtt.Name + "] ";
                            commaDelimitedSelectList += ", ";
                            // Dictionary.Add throws on a duplicate name. Every added column,
                            // relationship column and custom column must therefore have a distinct
                            // name across all levels.
                            columnNameToCaption.Add(colAtt.Name, columnPi.DisplayName());
                        }
                    }
                }

                var relDefs = initializer.RelationshipResolvers;
                foreach (IRelationshipResolver relDef in relDefs)
                {
                    if (relDef.RelData.HasForeignColumnsInHostTable)
                    {
                        foreach (var relationshipCol in relDef.RelData.RelationshipColumns)
                        {
                            var hostInitializer = relDef.InputData.HostInitializer;
                            // Relationship columns are qualified with the host initializer's
                            // table, which may be a different level of the chain than the current
                            // one.
                            var doAdd = !addedColumns.Contains(relationshipCol) && (relDef.InputData.IsBrowsable || !onlyBrowsable);
                            if (doAdd)
                            {
                                addedColumns.Add(relationshipCol);
                                commaDelimitedSelectList += "[" + hostInitializer.Table.Name + "].[" + relationshipCol.Name + "] ";
                                commaDelimitedSelectList += ", ";
                                columnNameToCaption.Add(relationshipCol.Name, relDef.PropertyDisplayName);
                            }
                        }
                    }
                }

            });

            if (customColumns != null)
            {
                if (customTable == null)
                {
                    customTable = entityInitializer.Table;
                }
                foreach (ICustomColumn customCol in customColumns)
                {
                    // Custom columns are not checked against addedColumns. They are aliased to
                    // their own quoted name and qualified by customTable, which defaults to the
                    // entity's own table.
                    commaDelimitedSelectList += "[" + customTable.Name + "]." + QuoteIdentifier(customCol.Name) + " AS " + QuoteIdentifier(customCol.Name) + " ";
                    commaDelimitedSelectList += ", ";
                    columnNameToCaption.Add(customCol.Name, customCol.DisplayName);
                }
            }
            // Removes the final ", " left by the loops. For columns ID and Name the result is
            // "[Person].[ID] , [Person].[Name]".
            commaDelimitedSelectList = commaDelimitedSelectList.Trim(',', ' ');
            return commaDelimitedSelectList;
        }

        /// <summary>
        /// Method to join between a type hierarchy.
        /// </summary>
        /// <param name="entityInitializer"></param>
        /// <returns></returns>
        static string JoinWithBaseType(IEntityDBInitializer entityInitializer)
        {
            // Joins one level to its direct base by key. For Car keyed CarID over Vehicle keyed ID
            // this gives "INNER JOIN [dbo].[Vehicle] ON [dbo].[Vehicle].[ID] =
            // [dbo].[Car].[CarID]". Callers must ensure BaseInitializer is not null.
            TableAttribute t = entityInitializer.Table;
            TableAttribute baseTableAttribute = entityInitializer.BaseInitializer.Table;
            ColumnAttribute typeKeyColAtt = entityInitializer.KeyPair.Value;
            ColumnAttribute baseKeyColAtt = entityInitializer.BaseInitializer.KeyPair.Value;

            string joinClause = "INNER JOIN [" + (baseTableAttribute.Schema ?? DBO) + "].[" + baseTableAttribute.Name + "] ON [" + (baseTableAttribute.Schema ?? DBO) + "].[" + baseTableAttribute.Name + "].[" + baseKeyColAtt.Name +
                                "] = [" + (t.Schema ?? DBO) + "].[" + t.Name + "].[" + typeKeyColAtt.Name + "]";
            return joinClause;
        }

        /// <summary>
        ///     Build a sql statement to update an entity
        /// </summary>
        /// <param name="customColumns"></param>
        /// <returns></returns>
        public static string UpdateEntity(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> customColumns = null)
        {
            // Only this level's own columns are set here. Columns of base levels are handled by
            // the recursive call below.
            TableAttribute t = entityInitializer.Table;
            Dictionary<PropertyInfo, ColumnAttribute> columnAttributes = entityInitializer.ColumnAttributes;
            KeyValuePair<PropertyInfo, ColumnAttribute> keyPair = entityInitializer.KeyPair;
            IEntityDBInitializer baseType = entityInitializer.BaseInitializer;

            string dataTuple = "";
            foreach (var kvp in columnAttributes)
            {
                if (kvp.Key.Name != keyPair.Key.Name)
                {
                    var columnPi = kvp.Key;
                    var colAtt = kvp.Value;

                    // Columns whose attribute has Update false are never written by updates, so
                    // they keep their inserted values.
                    if (colAtt.Update)
                    {
                        dataTuple += "[" + colAtt.Name + "]=@" + colAtt.Name + ", ";
                    }
                }

            }

            IEnumerable<IRelationshipResolver> relDefs = entityInitializer.RelationshipResolvers.Where(f => f.RelData.HasForeignColumnsInHostTable);
            foreach (IRelationshipResolver relDef in relDefs)
            {
                if (relDef.RelData.HasForeignColumnsInHostTable)
                {
                    foreach (var relationshipCol in relDef.RelData.RelationshipColumns)
                    {
                            dataTuple += "[" + relationshipCol.Name + "]=@" + relationshipCol.Name + ", ";
                    }
                }
            }

            // As in inserts, the column is quoted but the parameter uses the raw custom column
            // name.
            foreach (ICustomColumn customCol in customColumns ?? new List<ICustomColumn>())
            {
                dataTuple += QuoteIdentifier(customCol.Name) + "=@" + customCol.Name + ", ";
            }

            dataTuple = dataTuple.Trim(',', ' ');

            string sqlBaseUpdates = "";
            if (entityInitializer.HasBaseTypeTables)
            {
                // The base level's UPDATE comes first, and on a deep chain it recurses through
                // every level. Custom columns are not passed on.
                sqlBaseUpdates = UpdateEntity(baseType)+Environment.NewLine;
            }

            // When this level has nothing to set, no UPDATE is emitted for it. The result may then
            // hold only base updates, or be empty.
            if (!dataTuple.Trim().IsNullOrEmpty())
            {
                sqlBaseUpdates += "UPDATE [" + (t.Schema ?? DBO) + "].[" + t.Name + "] SET " + dataTuple + " WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name + ";";
            }

            return sqlBaseUpdates;
        }

        /// <summary>
        ///     Build a sql statement to delete an entity
        /// </summary>
        /// <returns></returns>
        public static string DeleteEntity(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> cols = null)
        {
            // Read-only tables get an empty script, so a delete is a no-op at the SQL level.
            if (entityInitializer.TableInitAttribute != null && entityInitializer.TableInitAttribute.ReadDataOnly)
            {
                return string.Empty;
            }

            //Loop up inheritance chain and ensure we delete all the rows at all levels.
            string sql = "";

            // The delegate receives the running text and appends one DELETE for each initializer
            // in the chain, keyed by that level's own key parameter. Each statement starts with a
            // space and ends with ";" and a newline.
            sql = entityInitializer.ForInheritanceChain(
                (initializer, del) =>
                {
                    TableAttribute t = initializer.Table;
                    KeyValuePair<PropertyInfo, ColumnAttribute> keyPair = initializer.KeyPair;
                    del += " DELETE FROM [" + (t.Schema ?? DBO) + "].[" + t.Name + "] WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name + ";" + Environment.NewLine;
                    return del;
                }, sql);

            return sql;
        }

        /// <summary>
        ///     Build a drop table statement
        /// </summary>
        /// <returns></returns>
        public static string DropTable(TableAttribute tableAttribute)
        {
            // OBJECT_ID with type U matches only a user table, so the DROP runs only when the
            // table exists. The check uses unbracketed schema.name.
            return @"IF OBJECT_ID(N'" + (tableAttribute.Schema ?? "dbo") + "." + tableAttribute.Name + @"', N'U') IS NOT NULL   
                           DROP TABLE [" + (tableAttribute.Schema ?? "dbo") + "].[" + tableAttribute.Name + "];";
        }

        /// <summary>
        /// Create a foreign key from the referencingTable to the referencedTable via the referencedColumn
        /// </summary>
        /// <param name="referencingTable">Table that will have a foreign key</param>
        /// <param name="constrainedColumn">Column that will be the foreign key column</param>
        /// <param name="referencedTable">Table that will be referenced by foreign key</param>
        /// <param name="referencedColumn">Column in the referenced table that will be referenced</param>
        /// <param name="cascade"></param>
        /// <returns></returns>
        public static string CreateForeignKey(TableAttribute referencingTable, ColumnAttribute constrainedColumn, TableAttribute referencedTable, ColumnAttribute referencedColumn, bool cascade,
            out string dropScript, out string keyName)
        {
            // The full form includes both schemas. For dbo.Order.CustomerID referencing
            // dbo.Customer.ID it is "FK_dbo_Order_CustomerID_References_dbo_Customer_ID".
            keyName = "FK_" + (referencingTable.Schema ?? DBO) + "_" + referencingTable.Name + "_" + constrainedColumn.Name + "_References_" +
                                      (referencedTable.Schema ?? DBO) + "_" + referencedTable.Name + "_" + referencedColumn.Name;

            //Test the length of keyname;
            if (keyName.Length > 128)
            {
                keyName = "FK_" + referencingTable.Name + "_" + constrainedColumn.Name + "_References_" +
                                      referencedTable.Name + "_" + referencedColumn.Name;
            }

            if (keyName.Length > 128)
            {
                // The second fallback also drops the referenced table name and shortens
                // "_References_" to "_Ref_".
                keyName = "FK_" + referencingTable.Name + "_" + constrainedColumn.Name + "_Ref_" +
                                      referencedColumn.Name;
            }

            if (keyName.Length > 128)
            {
                // Names still longer than 128 characters after both shortenings throw, so no
                // script is returned.
                throw new NotImplementedException(
                    "Please enhance the keyname length check to support this ridiculously long name $" + keyName +
                    ". Add another check and shorten it up a bit more while attempting to maintain it's briefness.");
            }

            // The drop script checks sys.foreign_keys for this name on the referencing table
            // before dropping. It can be run whether or not the key exists.
            dropScript = @"IF EXISTS (SELECT * FROM sys.foreign_keys 
                              WHERE object_id = OBJECT_ID(N'" + (referencingTable.Schema ?? DBO) + "." + keyName + @"')
                              AND parent_object_id = OBJECT_ID(N'" + (referencingTable.Schema ?? DBO) + "." + referencingTable.Name + @"'))
                             ALTER TABLE [" + (referencingTable.Schema ?? DBO) + "].[" + referencingTable.Name + "] DROP CONSTRAINT [" + keyName + "];";

            // Column names in the key and the referenced table are written without brackets.
            string result = "ALTER TABLE [" + (referencingTable.Schema ?? DBO) + "].[" + referencingTable.Name + @"]
               ADD CONSTRAINT [" + keyName + "] FOREIGN KEY (" + constrainedColumn.Name + @")
                   REFERENCES " + (referencedTable.Schema ?? DBO) +  "." + referencedTable.Name + " (" + referencedColumn.Name + ")" + Environment.NewLine;

            // With cascade, deletes and key updates in the referenced table propagate to
            // referencing rows. Otherwise the statement simply ends with ";".
            if (cascade)
            {
                result += @"ON DELETE CASCADE
                            ON UPDATE CASCADE;";
            }
            else
            {
                result += ";";
            }

            return result;
        }

        /// <summary>
        /// Build the query to retrieve the foreign entity ids stored on the junction table
        /// </summary>
        /// <returns></returns>
        public static string RetrieveForeignJunction(IEntityDBInitializer entityInitializer, JunctionTableDefinition junction)
        {
            // Selects every column of the entity's chain, plus the junction's two columns, for
            // rows linked through the junction table.
            Dictionary<PropertyInfo, ColumnAttribute> columnAttributes = entityInitializer.ColumnAttributes;
            KeyValuePair<PropertyInfo, ColumnAttribute> keyPair = entityInitializer.KeyPair;
            IEntityDBInitializer baseType = entityInitializer.BaseInitializer;
            TableAttribute t = entityInitializer.Table;

            string sql = "";
            
            List<ColumnAttribute> addedColumns = new List<ColumnAttribute>();

            // The same dedupe list is shared by the chain columns and the relationship columns
            // below, so a column already selected on any level is not repeated.
            sql = entityInitializer.ForInheritanceChain<string>((initializer, commaList) =>
            {
                TableAttribute t2 = initializer.Table;
                foreach (var kvp in initializer.ColumnAttributes)
                {
                    var columnPi = kvp.Key;
                    var colAtt = kvp.Value;

                    if (!addedColumns.Contains(colAtt))
                    {
                        addedColumns.Add(colAtt);
                        commaList += "[" + t2.Name + "].[" + colAtt.Name + "], ";
                    }
                }
                return commaList;
            }, sql);

            // Unlike the chain columns, only this initializer's own relationship resolvers are
            // read.
            foreach (IRelationshipResolver relDef in entityInitializer.RelationshipResolvers)
            {
                if (relDef.RelData.HasForeignColumnsInHostTable)
                {
                    foreach (var relationshipCol in relDef.RelData.RelationshipColumns)
                    {
                        IEntityDBInitializer hostInitializer = relDef.InputData.HostInitializer;
                        if (!addedColumns.Contains(relationshipCol))
                        {
                            addedColumns.Add(relationshipCol);
                            sql += "[" + hostInitializer.Table.Name + "].[" + relationshipCol.Name + "], ";
                        }
                    }
                }
            }

            //Important: Make sure the unique table column and key column are included.
            sql += "[" + junction.Table.Name + "].[" + junction.PrimaryColumn.Name + "], ";
            // The junction's primary and foreign columns are added without the dedupe check, since
            // they belong to the junction table.
            sql += "[" + junction.Table.Name + "].[" + junction.ForeignColumn.Name + "], ";
            sql = sql.Trim(',', ' ');
            string fromAndInners = "FROM [" + (t.Schema ?? DBO) + "].[" + t.Name + "]" + Environment.NewLine;
            if (entityInitializer.HasBaseTypeTables)
            {
                IEntityDBInitializer currentType = entityInitializer;
                while (currentType.BaseInitializer != null)
                {
                    fromAndInners += JoinWithBaseType(currentType) + Environment.NewLine;
                    currentType = currentType.BaseInitializer;
                }
            }
            // The junction's ForeignColumn is matched to this entity's key. Each selected row is
            // one junction link, and DISTINCT removes repeated rows.
            fromAndInners += "INNER JOIN [" + (junction.Table.Schema ?? DBO) + "].[" + junction.Table.Name + "] ON [" + (junction.Table.Schema ?? DBO) + "].[" + junction.Table.Name +
                                                        "].[" + junction.ForeignColumn.Name + "] = [" + (t.Schema ?? DBO) + "].[" + t.Name + "].[" + entityInitializer.KeyPair.Value.Name + "]";
            string finalSql = "SELECT DISTINCT " + sql + " " + fromAndInners;
            return finalSql;
        }

        /// <summary>
        ///     Build a sql statement to return one or all of type entity
        /// </summary>
        /// <param name="entityInitializer"></param>
        /// <param name="customColumns"></param>
        /// <returns></returns>
        public static string RetrieveByID(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> customColumns = null)
        {
            // Same as RetrieveEntities with byKey set, so the caller must bind the key parameter.
            bool byKey = true;
            return TsqlScriptDefinitions.RetrieveEntities(entityInitializer, byKey, customColumns);
        }

        /// <summary>
        /// Provides an inner join between the parentInitializer and the provided relationship initializer. The join will include all inheritance. Non column attribute columns are also joined assuming the property is a DBTable type.
        /// </summary>
        /// <param name="parentInitializer">The parent that most likely is the host provider.</param>
        /// <param name="initializer">The relationship initializer.</param>
        /// <returns></returns>
        public static string JoinTables(IEntityDBInitializer parentInitializer, IEntityDBInitializer initializer)
        {
            // Joining an initializer to itself needs no clause.
            if (parentInitializer == initializer)
            {
                return string.Empty;
            }
            List<string> inheritanceJoins = new List<string>();
            string joinClause = "";
            List<IRelationshipResolver> relationshipsBetween = new List<IRelationshipResolver>();
            var traversed = new List<IRelationshipResolver>();
            var traversedEntities = new List<IEntityDBInitializer>();
            //Find our relationship.
            Func<IEntityDBInitializer, IRelationshipResolver, IRelationshipResolver> func = null;
            // Recursive search run at each level of an inheritance chain. A level with base tables
            // records its join to its base, adds the custom table join when that custom
            // initializer is the target, and is marked visited. Each unvisited resolver is then
            // followed into its foreign initializer's chain. The resolver is kept when it reaches
            // the target directly, through the foreign side's custom fields, or through a deeper
            // match. The function returns the matched resolver or the value it was given.
            func = (dbInitializer, rel) =>
            {
                if (dbInitializer.HasBaseTypeTables)
                {
                    inheritanceJoins.Add(JoinWithBaseType(dbInitializer));
                    //Join the custom column initializer to us.
                    if (dbInitializer.CustomFieldsInitializer != null && dbInitializer.CustomFieldsInitializer == initializer)
                    {
                        TableAttribute t = dbInitializer.Table;
                        //Include our custom column table.
                        TableAttribute customTable = dbInitializer.CustomFieldsInitializer.Table;
                        string customJoin = "INNER JOIN [" + 
                                            (customTable.Schema ?? DBO) + "].[" + 
                            customTable.Name + "] ON [" +
                                            (customTable.Schema ?? DBO) +"].[" +
                                            customTable.Name + "].[ID] = [" +
                                            (t.Schema ?? DBO) + "].[" +t.Name + "].[ID]";
                        inheritanceJoins.Add(customJoin);
                    }
                    traversedEntities.Add(dbInitializer);
                }
                foreach (IRelationshipResolver relDef in dbInitializer.RelationshipResolvers)
                {
                    // traversed stops a resolver being followed twice and traversedEntities stops
                    // re-entering an initializer already recorded. This guards against cycles in
                    // the relationship graph.
                    if (!traversed.Contains(relDef) && !traversedEntities.Contains(relDef.ForeignInitializer))
                    {
                        traversed.Add(relDef);
                        IRelationshipResolver foreignResolver = relDef.ForeignInitializer.ForInheritanceChain<IRelationshipResolver>(func, null);
                        if (relDef.ForeignInitializer == initializer ||
                            (relDef.ForeignInitializer.CustomFieldsInitializer != null &&
                             relDef.ForeignInitializer.CustomFieldsInitializer == initializer) ||
                            foreignResolver != null)
                        {
                            // The resolver is recorded only after its recursive search returns, so
                            // deeper resolvers are added before shallower ones.
                            relationshipsBetween.Add(relDef);
                            rel = relDef;
                            break;
                        }
                    }
                }
                return rel;
            };
            IRelationshipResolver resolver = parentInitializer.ForInheritanceChain<IRelationshipResolver>(func, null);
            if (resolver == null)
            {
                // No resolver along any path reaches the target, so the join cannot be built and
                // initialization fails.
                throw new DALInitializationException("Relationship path between EntityDBInitializers could not be found", parentInitializer.Type);

            }
            // All inheritance and custom-table joins are written before any relationship join.
            foreach (string relStr in inheritanceJoins)
            {
                joinClause += relStr+Environment.NewLine;
            }
            // Reversing puts the resolver nearest the parent first, so joins run outward from the
            // parent table. The HashSet then drops any resolver listed twice.
            relationshipsBetween.Reverse();
            var firstJoin = new HashSet<IRelationshipResolver>(relationshipsBetween);
            foreach (IRelationshipResolver relDef in firstJoin)
            {
                joinClause += relDef.BuildJoin(JoinType.Inner)+Environment.NewLine;
            }
            return joinClause;
        }

        public static string CreateAlterTable(DBContextUpdate update)
        {
            // The script always starts by declaring @ConstraintName, so it has the same shape as
            // the custom column variant.
            string sqlDropConstraint = @"DECLARE @ConstraintName varchar(200)"+Environment.NewLine;
            TableAttribute t = update.Initer.Table;
            string sqlAlter = "";
            string tableName = "[" + (t.Schema ?? DBO) + "].[" + t.Name + "]";

            ColumnAttribute ca = update.PropInfo.GetCustomAttribute<ColumnAttribute>();
            // Only Add updates produce SQL; any other update type returns just the declaration.
            // The column comes from the ColumnAttribute on the update's property.
            if (update.UpdateAttribute.Type == DBContextUpdateAttribute.UpdateType.Add)
            {
                string colDef = CreateColumnDefinition(ca);
                // New columns are NOT NULL, so they carry a type default. That default fills
                // existing rows, and without it the ALTER fails on a non-empty table.
                sqlAlter += @"ALTER TABLE " + tableName +@" ADD " + colDef + @" DEFAULT (" + CustomTypeHelper.GetDefaultValue(ca.Type) + "); "+Environment.NewLine;
            }
            return sqlDropConstraint+sqlAlter;
        }

        public static string CreateAlterTableAddColumn(TableAttribute ta, ColumnAttribute ca, string defaultValue)
        {
            string tableName = "[" + (ta.Schema ?? DBO) + "].[" + ta.Name + "]";
            // Decimal columns are always forced to (19, 4), and this also changes the
            // ColumnAttribute object that was passed in.
            if (ca.Type == SqlDbType.Decimal)
            {
                ca.Precision = 19;
                ca.Scale = 4;
            }
                
            // The defaultValue text is placed inside DEFAULT (...) as given, so it must already be
            // a valid SQL expression or literal.
            string colDef = CreateColumnDefinition(ca);

            string sqlAlter = @"ALTER TABLE " + tableName + @" ADD " + colDef + @" DEFAULT (" +
                              defaultValue + "); " + Environment.NewLine;

            return sqlAlter;
        }

        public static string CreateAlterTable(IEntityDBInitializer entityInitializer, ObservableCollection<ICustomColumn> cols)
        {
            string sqlDropConstraint = @"DECLARE @ConstraintName varchar(200)" + Environment.NewLine;
            TableAttribute t = entityInitializer.Table;
            string sqlAlter = "";

            string tableName = "[" + (t.Schema ?? DBO) + "].[" + t.Name + "]";

            // Columns flagged neither new nor deleted produce no SQL.
            foreach (var ccUpdate in cols)
            {
                if (ccUpdate.IsNew)
                {
                    // A fresh ColumnAttribute is built from the custom column's name and DbType,
                    // so length and precision come only from the defaults applied later.
                    ColumnAttribute ca = new ColumnAttribute(ccUpdate.Name, ccUpdate.DbType);
                    sqlAlter += CreateAlterTableAddColumn(t, ca, ccUpdate.CustomType.DefaultValue);
                }
                else if (ccUpdate.IsDeleted)
                {
                    // The bracketed table name and the column name are placed inside string
                    // literals, so their single quotes are doubled.
                    string tableLiteral = EscapeLiteral(tableName);
                    string columnLiteral = EscapeLiteral(ccUpdate.Name);
                    // A column with a default constraint cannot be dropped, so the constraint name
                    // is found in sys.default_constraints and dropped first via EXEC with
                    // QUOTENAME. The column is then dropped if it still exists.
                    sqlDropConstraint += @"
                  SELECT @ConstraintName = Name FROM SYS.DEFAULT_CONSTRAINTS 
                        WHERE PARENT_OBJECT_ID = OBJECT_ID('" + tableLiteral + @"') 
                           AND PARENT_COLUMN_ID = (SELECT column_id FROM sys.columns   
                                                      WHERE NAME = N'" + columnLiteral + "' AND object_id = OBJECT_ID(N'" + tableLiteral + @"'))
                  IF @ConstraintName IS NOT NULL
                  EXEC('ALTER TABLE " + tableLiteral + @" DROP CONSTRAINT ' + QUOTENAME(@ConstraintName))
                  IF EXISTS (SELECT * FROM syscolumns WHERE id=object_id('" + tableLiteral + @"') AND name='" + columnLiteral + @"')
                  EXEC('ALTER TABLE " + tableLiteral + @" DROP COLUMN " + EscapeLiteral(QuoteIdentifier(ccUpdate.Name)) + @"')
                  SET @ConstraintName = NULL";
                }

            }

            // All drop statements are placed before all add statements, whatever order the
            // collection lists them in.
            return sqlDropConstraint + sqlAlter;
        }

        private static string QuoteIdentifier(string name)
        {
            // Wraps a name in brackets and doubles any closing bracket, so "a]b" becomes "[a]]b]".
            // Null becomes "[]".
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        private static string EscapeLiteral(string value)
        {
            // Doubles single quotes for use inside a T-SQL string literal, so "O'Neil" becomes
            // "O''Neil". Null becomes an empty string.
            return (value ?? string.Empty).Replace("'", "''");
        }

        public static string TableKey(TableAttribute table)
        {
            // Two-part bracketed name with dbo as the default schema, for example
            // "[dbo].[Person]". Names are not escaped here.
            return "[" + (table.Schema ?? DBO) + "].[" + table.Name + "]";
        }

        public static string Count(TableAttribute entityInitializerTable)
        {
            // Counts every row of the table, with no filter.
            return "SELECT COUNT(*) FROM " + TableKey(entityInitializerTable);
        }

        /// <summary>
        /// A single static list shared by every caller in the process. It starts empty and anyone
        /// may add to it.
        /// </summary>
        public static List<Type> ExcludeFromParseAttributes { get; } = new List<Type>();

        #endregion
    }
}
