/*
 * Produces T-SQL script text for SQL Server from entity metadata (TableAttribute, ColumnAttribute
 * and IEntityDBInitializer) and runs none of it, leaving execution to callers. The scripts cover
 * schema and table checks, CREATE TABLE and junction tables, column and parameter definitions,
 * foreign keys, ALTER TABLE column changes, and INSERT, SELECT, UPDATE and DELETE statements. One
 * lazily created instance is registered with SQLLanguageService through Install. Entity types that
 * span several tables are handled by walking BaseInitializer links: INSERT and UPDATE recurse into
 * the base first, and SELECT joins each table to its base on the key columns. Most scripts put
 * "dbo" in place of a null schema, but some concatenate Schema as it stands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Reflection;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.DB.PCL.DAL;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Entity.Storage.TSQL
{
   /// <summary>
   /// Exposes no public constructor, so the only instance is the one held by Current; every member
   /// returns a fresh string built by concatenation.
   /// </summary>
   public class TsqlLanguageService : ISQLLanguageService
   {
      /// <summary>
      /// Holds the single instance; it stays null until Current is first read.
      /// </summary>
      static TsqlLanguageService _Current;

      /// <summary>
      /// Schema name used wherever a TableAttribute has a null Schema and the script applies the
      /// fallback.
      /// </summary>
      const string DBO = "dbo";

      /// <summary>
      /// Registers the shared instance as the T-SQL implementation, creating it on the way if
      /// Current has not yet been read.
      /// </summary>
      public static void Install()
      {
         SQLLanguageService.Install(Current, SqlImplementation.TSQL);
      }

      /// <summary>
      /// The first read creates the instance and stores it, and every later read returns that same
      /// object.
      /// </summary>
      public static ISQLLanguageService Current => _Current ?? (_Current =  new TsqlLanguageService());

      TsqlLanguageService()
      {}


      #region ISchemaLanguageService Members

      /// <summary>
      /// Returns a batch that yields one row holding 1 when sys.schemas has the given name and 0
      /// otherwise. For example, "sales" produces WHERE name='sales'.
      /// </summary>
      public string IsSchemaPresent(string schema)
      {
         var  language = @"  IF EXISTS(SELECT 1 FROM sys.schemas WHERE name='" + schema + "')\r\n" +
                        "                        BEGIN \r\n" +
                        "                           SELECT 1\r\n" +
                        "                        END\r\n" +
                        "                     ELSE\r\n" +
                        "                        BEGIN\r\n" +
                        "                           SELECT 0\r\n" +
                        "                        END";

         return language;
      }

      /// <summary>
      /// CREATE SCHEMA must be the only statement in its batch, so it is run through sp_executesql,
      /// which lets it sit inside the IF NOT EXISTS guard. The script does nothing when the schema
      /// already exists.
      /// </summary>
      public string EnsureSchemaExists(string schemaName)
      {
         var language = @"IF NOT EXISTS(SELECT 1 FROM sys.schemas WHERE name='" + schemaName + "')\r\n" +
                        "                                 BEGIN \r\n" +
                        "                                    EXEC sp_executesql N'CREATE SCHEMA " + schemaName + "'\r\n" +
                        "                                 END";
         return language;
      }

      #endregion

      #region ITableLanguageService Members

      /// <summary>
      /// Yields a single column named ret, holding 1 when INFORMATION_SCHEMA.TABLES lists the table
      /// under its schema, or under dbo when Schema is null, and 0 otherwise. IsTableNotPresent
      /// returns the same query with the values swapped.
      /// </summary>
      public string TableExists(TableAttribute table)
      {
         var language = "IF (EXISTS (SELECT * \r\n" +
                        "                    FROM INFORMATION_SCHEMA.TABLES \r\n" +
                        "                    WHERE TABLE_SCHEMA = '" + (table.Schema ?? DBO) + "' \r\n" +
                        "                    AND  TABLE_NAME = '" + table.Name + "'))\r\n" +
                        "                     BEGIN\r\n" +
                        "                         SELECT 1 as [ret];\r\n" +
                        "                     END\r\n" +
                        "                  ELSE \r\n" +
                        "                     BEGIN\r\n" +
                        "                         SELECT 0 as [ret];\r\n" +
                        "                     END";

         return language;
      }

      /// <summary>
      /// Returns the script the update's initializer already holds, unchanged.
      /// </summary>
      public string CreateTable(DBContextUpdate update)
      {
         return update.Initer.CreateSqlScript;
      }

      /// <summary>
      /// Builds an idempotent CREATE TABLE, guarded by a sys.objects lookup restricted to user
      /// tables (type U). The key column comes first, then every other mapped column, and the
      /// script ends with a clustered primary key on the key column.
      /// </summary>
      public string CreateTable(TableAttribute ta, Dictionary<PropertyInfo, ColumnAttribute> columnAttributes,
                                                   KeyValuePair<PropertyInfo, ColumnAttribute> keyPair,
                                                   IEntityDBInitializer baseType,
                                                   bool inheritProperties = true)
      {
         var fieldDefinitions = "";

         foreach (var kv in columnAttributes)
         {
            // The key property is written separately as primaryFieldDefinition, so it is skipped
            // here. The match is on property name.
            if (kv.Key.Name == keyPair.Key.Name)
               continue;

            var columnPI = kv.Key;
            var ca = kv.Value;

            // Every definition ends with a comma and newline, so the last one runs straight into
            // the CONSTRAINT clause and no trailing trim is needed.
            fieldDefinitions += CreateColumnDefinition(ca, columnPI) + ", " + Environment.NewLine;
         }

         // The key becomes IDENTITY(1,1) when the property has no IdentityAttribute or the first
         // one has IsIdentity set, and inheritProperties is true. Otherwise it gets an ordinary
         // NOT NULL definition from CreateColumnDefinition.
         var identityAttributes = keyPair.Key.GetCustomAttributes<IdentityAttribute>(true);

         string primaryFieldDefinition = "";
         if ((!identityAttributes.Any() || identityAttributes.First().IsIdentity) && inheritProperties)
         {
            // The SQL type name is the SqlDbType enum name in lower case. For example, a key named
            // ID of type Int gives "[ID] [int] IDENTITY(1,1) NOT NULL".
            primaryFieldDefinition = "[" + keyPair.Value.Name + "] [" + keyPair.Value.Type.ToString().ToLower() + "] IDENTITY(1,1) NOT NULL";
         }
         else
         {
            primaryFieldDefinition = CreateColumnDefinition(keyPair.Value, keyPair.Key);
         }

         // Example constraint name: a null schema, table Orders and key ID give pk_dbo_Orders_ID.
         // The type N'U' filter means a view or other object with the same name does not count as
         // the table.
         var tableCreationStatement = @"IF NOT EXISTS (SELECT * FROM sys.objects 
            WHERE object_id = OBJECT_ID(N'[" + (ta.Schema ?? DBO) + "].[" + ta.Name + @"]') AND type in (N'U'))
            BEGIN
            CREATE TABLE [" + (ta.Schema ?? DBO) + "].[" + ta.Name + @"] (
                " + primaryFieldDefinition + @", 
                " + fieldDefinitions + @"
                CONSTRAINT [pk_" + (ta.Schema ?? DBO) + "_" + ta.Name + "_" + keyPair.Value.Name + @"] PRIMARY KEY CLUSTERED ([" + keyPair.Value.Name + @"] ASC)
                WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON));
            END
            ";
         return tableCreationStatement;
      }

      /// <summary>
      /// Unlike CreateTable, this script has no existence guard, so running it against an existing
      /// table fails. Columns are defined without a PropertyInfo, so a varchar with no VarcharCount
      /// becomes varchar(MAX). The primary key is composite over keyColumns.
      /// </summary>
      public string CreateJunctionTable(TableAttribute ta, List<ColumnAttribute> junctionCols, List<ColumnAttribute> keyColumns)
      {
         var fieldDefinitions = "";
         string pkFieldNameList = "";

         foreach (var ca in junctionCols)
         {
            // Each definition is preceded by a newline and followed by a comma, so the comma is
            // always the last character and the Trim below removes only the final one.
            fieldDefinitions += Environment.NewLine + CreateColumnDefinition(ca) + ",";
         }

         foreach (var ca in keyColumns)
         {
            pkFieldNameList += Environment.NewLine + " ["+ca.Name+"],";
         }

         // For example, "\n[A] [int] NOT NULL,\n[B] [int] NOT NULL," becomes the same text without
         // the trailing comma, and " [A], [B]," becomes " [A], [B]". An empty list stays empty.
         fieldDefinitions = fieldDefinitions.Trim(',');
         pkFieldNameList = pkFieldNameList.Trim(',');

         var tableCreationStatement =  "CREATE TABLE [" + (ta.Schema ?? DBO) + "].[" + ta.Name + @"] (
             " + fieldDefinitions + @"
                   CONSTRAINT [pk_" + (ta.Schema ?? DBO) + "_" + ta.Name + "] PRIMARY KEY (" + pkFieldNameList + @")
                   WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON));";
         return tableCreationStatement;
      }

      public string CreateEntity(IEntityDBInitializer typeInitializer, bool useIdentityInsert, IEnumerable<ICustomColumn> customColumns = null)
      {
         var foreignColumns = typeInitializer.ForeignColumns.Values;

         string columnNameList = "";
         string paramsList = "";

         var addedNames = new List<string>();

         var tableData = typeInitializer.Table;
         var colData = typeInitializer.ColumnAttributes;

         var keyPair = typeInitializer.KeyPair;

         var baseType = typeInitializer.BaseInitializer;

         var keyIdentityAttributes = keyPair.Key.GetCustomAttributes<IdentityAttribute>(true);

         //if we are inserting into parent table ignore the key value on an identity column as sql will throw 
         //an exception about an explicit value for an identity column being invalid

         foreach (var kv in colData)
         {
            // The key column is left out of the list only for the root table (baseType null) when
            // identity insert is off and the key counts as identity. Here a missing
            // IdentityAttribute counts as identity. Derived tables always keep their key column,
            // so their @Key parameter can be filled by the variable declared further down.
            if (!useIdentityInsert && (!keyIdentityAttributes.Any() || keyIdentityAttributes.First().IsIdentity) && kv.Key.Name == keyPair.Key.Name &&
                baseType == null)
            {
               continue;
            }

            var piColumnPair = kv.Key;
            var caColumnAttribute = kv.Value;

            // Names are compared by column name, so the first source to supply a name wins and
            // later sources with the same name add nothing.
            if (!addedNames.Contains(caColumnAttribute.Name))
            {
               //add the column name to the comma delimited column list
               columnNameList += "[" + caColumnAttribute.Name + "], ";

               //add the column value to the comma delimited parameter list
               paramsList += "@" + caColumnAttribute.Name + ", ";

               addedNames.Add(caColumnAttribute.Name);
            }
         }

         foreach (var rel in typeInitializer.RelationshipResolvers)
         {
            try
            {
               // Only relationships whose foreign key columns live in this host table add columns.
               // Relationships stored elsewhere have nothing to insert here.
               if (rel.RelData.HasForeignColumnsInHostTable)
               {
                  foreach (var ca in rel.RelData.RelationshipColumns)
                  {
                     if (!addedNames.Contains(ca.Name))
                     {
                        columnNameList += "[" + ca.Name + "], ";
                        paramsList += "@" + ca.Name + ", ";
                        addedNames.Add(ca.Name);
                     }
                  }
               }
            }
            catch (Exception e)
            {
               // Any failure while reading relationship data is rethrown wrapped, with the
               // original exception kept as the inner exception.
               throw new Exception("", e);
            }
         }

         if (foreignColumns.Any())
         {
            foreach (var ca in foreignColumns)
            {
               if (!addedNames.Contains(ca.Name))
               {
                  columnNameList += "[" + ca.Name + "], ";
                  paramsList += "@" + ca.Name + ", ";
                  addedNames.Add(ca.Name);
               }
            }
         }

         if (customColumns != null)
         {
            // Custom columns are not checked against addedNames. A custom column sharing a name
            // with a mapped column appears twice in both lists.
            foreach (var c in customColumns)
            {
               columnNameList += "[" + c.Name + "], ";
               paramsList += "@" + c.Name + ", ";
            }
         }

         // Strips the trailing separator. For example, "[Name], [Qty], " becomes "[Name], [Qty]"
         // and "@Name, @Qty, " becomes "@Name, @Qty".
         paramsList = paramsList.Trim(',', ' ');
         columnNameList = columnNameList.Trim(',', ' ');

         // Here a missing IdentityAttribute leaves the flag false, so the IDENTITY_INSERT wrapper
         // is emitted only for a key that explicitly carries IdentityAttribute with IsIdentity
         // set.
         bool keyIdentityIsIdentity = false;
         
         if (keyIdentityAttributes.Any())
         {
            keyIdentityIsIdentity = keyIdentityAttributes.First().IsIdentity;
         }

         var insertStatement = "";
         // IDENTITY_INSERT is switched on before the inserts and off at the end, only for the
         // table with no base type, which holds the identity column. Only one table per session
         // can have it ON, so the base-type recursion turns it on and off for that table.
         if (useIdentityInsert && keyIdentityIsIdentity && !typeInitializer.HasBaseTypeTables)
            insertStatement = "SET IDENTITY_INSERT [" + (tableData.Schema ?? DBO) + "].[" + tableData.Name + "] ON " + Environment.NewLine;

         // Root table: a single INSERT followed by a SELECT that returns the new key as a result
         // column named after the key column.
         if (!typeInitializer.HasBaseTypeTables)
         {
            insertStatement += "INSERT INTO [" + (tableData.Schema ?? DBO) + "].[" + tableData.Name + "] (" + columnNameList + ") VALUES(" + paramsList + "); " + Environment.NewLine;

            if (keyIdentityAttributes.Any())
            {
               if (keyIdentityAttributes.First().IsIdentity)
               {
                  insertStatement += "SELECT SCOPE_IDENTITY() AS [" + keyPair.Value.Name + "];";
               }
               else
               {
                  // An explicitly non-identity key has no generated value to report, so the script
                  // returns the literal '-1' under the key's column name instead.
                  insertStatement += "SELECT '-1' AS [" + keyPair.Value.Name + "];";
               }
            }
            else
            {
               // No IdentityAttribute is treated like an identity key, and SCOPE_IDENTITY()
               // reports the value the INSERT just generated.
               insertStatement += "SELECT SCOPE_IDENTITY() AS [" + keyPair.Value.Name + "];";  
            }

         }
         else
         {
            // Recursion builds the base table's insert first, including its SELECT of the key.
            // Custom columns are not passed down, so they go only into this entity's own table.
            insertStatement += CreateEntity(baseType, useIdentityInsert) + Environment.NewLine;

            // SCOPE_IDENTITY() is read right after the base insert, so @Key holds the base row's
            // generated key and this table's INSERT stores the same value in its key column. The
            // variable is always declared as int, whatever the key's SqlDbType.
            string inlineDeclare = "DECLARE @" + keyPair.Value.Name + " [int]" + Environment.NewLine +
                                   "SET @" + keyPair.Value.Name + " = SCOPE_IDENTITY()" + Environment.NewLine;

            // T-SQL rejects declaring the same variable twice in one batch. In a three-level chain
            // C : B : A that all use key ID, the script from B already contains the declaration,
            // so C does not add it again.
            if (!insertStatement.Contains(inlineDeclare))
            {
               insertStatement += inlineDeclare;
            }

            insertStatement += "INSERT INTO [" + (tableData.Schema ?? DBO) + "].[" + tableData.Name + "] (" + columnNameList + ") VALUES(" + paramsList + "); " + Environment.NewLine;
         }

         // Closes the IDENTITY_INSERT opened above, after the SELECT of the key, under the same
         // condition so ON and OFF always come as a pair.
         if (useIdentityInsert && keyIdentityIsIdentity && !typeInitializer.HasBaseTypeTables)
            insertStatement += "SET IDENTITY_INSERT [" + (tableData.Schema ?? DBO) + "].[" + tableData.Name + "] OFF";

         return insertStatement;
      }

      public string CreateParameterDefinition(ColumnAttribute ca, PropertyInfo pi = null)
      {
         var paramName = "@" + ca.Name;

         switch (ca.Type)
         {
            case SqlDbType.BigInt:
            case SqlDbType.Bit:
            case SqlDbType.Char:
            case SqlDbType.DateTime:
            case SqlDbType.Float:
            case SqlDbType.Image:
            case SqlDbType.Int:
            case SqlDbType.Money:
            case SqlDbType.NChar:
            case SqlDbType.NText:
            case SqlDbType.NVarChar:
            case SqlDbType.Real:
            case SqlDbType.UniqueIdentifier:
            case SqlDbType.SmallDateTime:
            case SqlDbType.SmallInt:
            case SqlDbType.SmallMoney:
            case SqlDbType.Text:
            case SqlDbType.Timestamp:
            case SqlDbType.TinyInt:
            case SqlDbType.Variant:
            case SqlDbType.Xml:
            case SqlDbType.Udt:
            case SqlDbType.Structured:
            case SqlDbType.Date:
            case SqlDbType.Time:
            case SqlDbType.DateTime2:
            case SqlDbType.DateTimeOffset:
               paramName += "[" + ca.Type.ToString().ToLower() + "]";
               return paramName;
            case SqlDbType.Decimal:
               paramName += String.Format("[{0}]({1}, {2})", ca.Type.ToString().ToLower(), ca.Precision, ca.Scale);
               return paramName;
            case SqlDbType.Binary:
               paramName += "[" + ca.Type.ToString().ToLower() + "]";
               return paramName;
            case SqlDbType.VarChar:
               paramName += "[" + ca.Type.ToString().ToLower() + "]";
               var vc = ca.VarcharCount;

               // A varchar length is resolved in this order: an explicit VarcharCount above 0 is
               // used as is. Otherwise a StringLengthAttribute on the property gives its
               // MaximumLength when that is below 8000, and anything else becomes MAX. For
               // example, MaximumLength 50 gives "(50)", while 8000 or a missing attribute gives
               // "(MAX)".
               if (vc > 0)
               {
                  paramName += String.Format("({0})", vc);
               }
               else
               {
                  var validationAttributes =
                     pi?.ValidationAttributes() ??
                     new ValidationAttribute[]  { };

                  // The attribute is matched by exact type, so a class derived from
                  // StringLengthAttribute is not recognised and the length falls to MAX.
                  if (validationAttributes.Any(va=> va.GetType() == typeof(StringLengthAttribute)))
                  {
                     var stringLengthAttribute = (System.ComponentModel.DataAnnotations.StringLengthAttribute) validationAttributes.First(va=> va.GetType() == typeof(StringLengthAttribute));
                     if (stringLengthAttribute != null)
                     {
                        if (stringLengthAttribute.MaximumLength < 8000)
                        {
                           paramName += String.Format("({0})", stringLengthAttribute.MaximumLength);
                        }
                        else
                        {
                           paramName += "(MAX)";
                        }
                     }
                     else
                     {
                        paramName += "(MAX)";
                     }
                  }
                  else
                  {
                     paramName += "(MAX)";
                  }
               }

               return paramName;

            case SqlDbType.VarBinary:
               paramName += "[" + ca.Type.ToString().ToLower() + "]";
               return paramName;
            default:
               throw new ArgumentOutOfRangeException(ca.Type.ToString());
         }
      }

      /// <summary>
      /// Uses the same type mapping as CreateParameterDefinition but in column form, and every
      /// column is NOT NULL. For example, "[Price][decimal](19, 4) NOT NULL". VarBinary is always
      /// (max). The varchar length follows the same order: VarcharCount, then a
      /// StringLengthAttribute in vals below 8000, then MAX.
      /// </summary>
      public string CreateColumnDefinition(ColumnAttribute ca, ValidationAttribute[] vals)
      {
         var paramName = "[" + ca.Name + "]";

         switch (ca.Type)
         {
            case SqlDbType.BigInt:
            case SqlDbType.Bit:
            case SqlDbType.Char:
            case SqlDbType.DateTime:
            case SqlDbType.Float:
            case SqlDbType.Image:
            case SqlDbType.Int:
            case SqlDbType.Money:
            case SqlDbType.NChar:
            case SqlDbType.NText:
            case SqlDbType.NVarChar:
            case SqlDbType.Real:
            case SqlDbType.UniqueIdentifier:
            case SqlDbType.SmallDateTime:
            case SqlDbType.SmallInt:
            case SqlDbType.SmallMoney:
            case SqlDbType.Text:
            case SqlDbType.Timestamp:
            case SqlDbType.TinyInt:
            case SqlDbType.Variant:
            case SqlDbType.Xml:
            case SqlDbType.Udt:
            case SqlDbType.Structured:
            case SqlDbType.Date:
            case SqlDbType.Time:
            case SqlDbType.DateTime2:
            case SqlDbType.DateTimeOffset:
               paramName += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
               return paramName;
            case SqlDbType.Decimal:
               paramName += String.Format("[{0}]({1}, {2}) NOT NULL", ca.Type.ToString().ToLower(), ca.Precision, ca.Scale);
               return paramName;
            case SqlDbType.Binary:
               paramName += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
               return paramName;
            case SqlDbType.VarChar:
               paramName += "[" + ca.Type.ToString().ToLower() + "]";
               var vc = ca.VarcharCount;

               if (vc > 0)
               {
                  paramName += String.Format("({0}) NOT NULL", vc);
               }
               else if (vals.Any(va => va.GetType() == typeof(StringLengthAttribute)))
               {
                  var stringLengthAttribute = (StringLengthAttribute) vals.First(va => va.GetType() == typeof(StringLengthAttribute));
                  if (stringLengthAttribute != null)
                  {
                     if (stringLengthAttribute.MaximumLength < 8000)
                     {
                        paramName += String.Format("({0}) NOT NULL", stringLengthAttribute.MaximumLength);
                     }
                     else
                     {
                        paramName += "(MAX) NOT NULL";
                     }
                  }
                  else
                  {
                     paramName += "(MAX) NOT NULL";
                  }
               }
               else
               {
                  paramName += "(MAX) NOT NULL";
               }

               return paramName;

            case SqlDbType.VarBinary:
               paramName += "[" + ca.Type.ToString().ToLower() + "](max) NOT NULL";
               return paramName;
            default:
               throw new ArgumentOutOfRangeException(ca.Type.ToString());
         }
      }

      /// <summary>
      /// Reads validation attributes from the property. Without a PropertyInfo the array is empty,
      /// so a varchar with no VarcharCount always becomes varchar(MAX) NOT NULL.
      /// </summary>
      public string CreateColumnDefinition(ColumnAttribute ca, PropertyInfo pi = null)
      {
         ColumnAttribute column = ca;
         var vals = pi?.ValidationAttributes() ??
                     new ValidationAttribute[] { };
         return CreateColumnDefinition(column, vals);
      }

      /// <summary>
      /// Drops the schema only if it exists. SQL Server refuses to drop a schema that still
      /// contains objects, so its tables must be dropped first.
      /// </summary>
      public string EnsureSchemaDropped(string schemaName)
      {
         string language = @"IF EXISTS (SELECT name FROM sys.schemas WHERE name = N'" + schemaName + @"')
                  BEGIN
                     DROP SCHEMA [" + schemaName + @"]
                  END";
         return language;
      }

      public string CreateOrUpdateEntity(TableAttribute tiTable, Dictionary<PropertyInfo, ColumnAttribute> tiColumnAttributes,
                                                   KeyValuePair<PropertyInfo, ColumnAttribute> tiKeyPair, IEntityDBInitializer tiBaseInitializer)
      {
         throw new NotImplementedException();
      }

      #endregion

      #region ICRUDLanguageService Members

      public string RetrieveEntities(IEntityDBInitializer entityInitializer, bool byKey = false, IEnumerable<ICustomColumn> customColumns = null, IEnumerable<Type> excludeAttributeTypes = null)
      {
         var colData = entityInitializer.ColumnAttributes;
         var keyPair = entityInitializer.KeyPair;
         var baseType = entityInitializer.BaseInitializer;
         var tableData = entityInitializer.Table;

         //Sparate sections for building the SELECT Statement
         var nameToCaptionMapping = new Dictionary<string, string>();

         var selectList = BuildCommaDelimetedSelectList(entityInitializer, byKey, nameToCaptionMapping, customColumns, null, false, excludeAttributeTypes);
         var fromAndJoins = BuildEntityFromAndJoins(entityInitializer, byKey, null);
         
         //Create the WHERE clause if only selecting one row by key.
         if (byKey)
         {
            fromAndJoins += "WHERE [" + tableData.Name + "].[" + entityInitializer.KeyPair.Value.Name + "]=@" + entityInitializer.KeyPair.Value.Name + Environment.NewLine;
         }
         
         var selectEntity = "SELECT " + selectList + " " + fromAndJoins + " ";

         // The table's SelectWhereClause text is appended verbatim after the FROM and joins. When
         // byKey has already added a WHERE, this text follows that clause directly.
         if (entityInitializer.TableInitAttribute != null && !StringExtensions.IsNullOrEmpty(entityInitializer.TableInitAttribute.SelectWhereClause))
         {
            selectEntity += entityInitializer.TableInitAttribute.SelectWhereClause;
         }

         return selectEntity;
      }

      /// <summary>
      /// Starts with FROM on the entity's own table, then adds one INNER JOIN per base link,
      /// walking up until an initializer has no base. For C : B : A this joins B to C, then A to B.
      /// A custom column table is joined on columns literally named ID in both tables.
      /// </summary>
      public string BuildEntityFromAndJoins(IEntityDBInitializer entityInitializer, bool byKey, TableAttribute customColumnTable=null)
      {
         var tableData = entityInitializer.Table;
         string fromAndJoins = "FROM [" + (tableData.Schema ?? DBO) + "].[" + tableData.Name + "]" + Environment.NewLine;

         if (entityInitializer.HasBaseTypeTables)
         {
            for (IEntityDBInitializer bt = entityInitializer; bt.BaseInitializer != null; bt = bt.BaseInitializer)
            {
               fromAndJoins += JoinWithBaseType(bt) + Environment.NewLine;
            }

         }
         //Custom column joins...
         if (customColumnTable != null)
         {
            fromAndJoins += "INNER JOIN [" + (customColumnTable.Schema ?? DBO) + "].[" + customColumnTable.Name + "] ON [" + (customColumnTable.Schema ?? DBO) + "].[" + customColumnTable.Name + "].[ID] = [" + (tableData.Schema ?? DBO) + "].[" + tableData.Name + "].[ID]";
         }

         return fromAndJoins;
      }

      /// <summary>
      /// Builds a comma-separated column list for every initializer in the inheritance chain and
      /// records each column's caption in columnNameToCaption. Columns are qualified by table name
      /// without schema, for example "[Orders].[Total] , [Orders].[ID]". Dictionary.Add throws on a
      /// repeated key, so the caption map must not already hold a column name that gets added.
      /// </summary>
      public string BuildCommaDelimetedSelectList(IEntityDBInitializer entityInitializer, bool byKey, Dictionary<string, string> columnNameToCaption, IEnumerable<ICustomColumn> customColumns = null, TableAttribute customTable=null, bool onlyBrowsable = false, IEnumerable<Type> excludeAttributeTypes = null)
      {
         var columnNameList = "";
         List<ColumnAttribute> addedColumns = new List<ColumnAttribute>();

         entityInitializer.ForInheritanceChain(initializer =>
         {
            var tableData = initializer.Table;
            foreach (var kv in initializer.ColumnAttributes)
            {
               var columnPI = kv.Key;
               var caColumnAttribute = kv.Value;

               bool exclude = false;
               // A property carrying any of the excluded attribute types is skipped completely, so
               // it gets neither a column entry nor a caption.
               if (excludeAttributeTypes != null)
               {
                  foreach (var t in excludeAttributeTypes)
                  {
                     if (kv.Key.GetCustomAttribute(t) != null)
                     {
                        exclude = true;
                     }

                     if (exclude)
                     {
                        break;
                     }
                  }
               }

               if (exclude)
                  continue;

               // Repeats are detected by ColumnAttribute equality, not by name. With onlyBrowsable
               // set, properties that are not browsable are left out.
               bool shouldAddToColumnList = !addedColumns.Contains(caColumnAttribute);
               shouldAddToColumnList = shouldAddToColumnList && (columnPI.IsBrowsable() || !onlyBrowsable);

               if (shouldAddToColumnList)
               {
                  addedColumns.Add(caColumnAttribute);
                  columnNameList += "[" + tableData.Name + "].[" + caColumnAttribute.Name + "] ";
                  columnNameList += ", ";
                  columnNameToCaption.Add(caColumnAttribute.Name, columnPI.DisplayName());
               }
            }

            foreach (var rel in initializer.RelationshipResolvers)
            {
               if (rel.RelData.HasForeignColumnsInHostTable)
               {
                  foreach (var ca in rel.RelData.RelationshipColumns)
                  {
                     // Relationship columns are qualified with the host initializer's table, and
                     // their caption is the relationship property's display name rather than the
                     // column name.
                     var hostInit = rel.InputData.HostInitializer;

                     bool shouldAddToColumnList = !addedColumns.Contains(ca);
                     shouldAddToColumnList = shouldAddToColumnList && (rel.InputData.IsBrowsable || !onlyBrowsable);

                     if (shouldAddToColumnList)
                     {
                        addedColumns.Add(ca);
                        columnNameList += "[" + hostInit.Table.Name + "].[" + ca.Name + "] ";
                        columnNameList += ", ";
                        columnNameToCaption.Add(ca.Name, rel.InputData.PropertyDisplayName);
                     }
                  }
               }
            }
            // Foreign columns skip the browsable filter and use their own name as the caption.
            foreach (var ca in initializer.ForeignColumns.Values)
            {
               bool shouldAddToColumnList = !addedColumns.Contains(ca);
               if (shouldAddToColumnList)
               {
                  addedColumns.Add(ca);
                  columnNameList += "[" + initializer.Table.Name + "].[" + ca.Name + "] ";
                  columnNameList += ", ";
                  columnNameToCaption.Add(ca.Name, ca.Name);
               }
            }
            return;
         });

         // Custom columns are qualified by customTable, or by the entity's own table when none is
         // given, and are aliased to their own name. They are not checked for repeats.
         if (customColumns != null)
         {
            if (customTable == null)
               customTable = entityInitializer.Table;

            foreach (var c in customColumns)
            {
               columnNameList += "[" + customTable.Name + "].[" + c.Name + "] AS [" + c.Name + "] ";
               columnNameList += ", ";
               columnNameToCaption.Add(c.Name, c.DisplayName);
            }
         }

         //get rid of the comma and white-space at the end of the comma delimetered column list.
         columnNameList = columnNameList.Trim(',', ' ');

         return columnNameList;
      }

      /// <summary>
      /// Builds an INNER JOIN from the entity's table to its base type's table on their key columns.
      /// </summary>
      /// <returns></returns>
      public string JoinWithBaseType(IEntityDBInitializer entityInitializer)
      {
         // Requires BaseInitializer to be non-null. Example: Manager with key ManagerID and base
         // Employee with key ID gives "INNER JOIN [dbo].[Employee] ON [dbo].[Employee].[ID] =
         // [dbo].[Manager].[ManagerID]".
         var tableData = entityInitializer.Table;
         var baseTableData = entityInitializer.BaseInitializer.Table;

         var ca = entityInitializer.KeyPair.Value;
         var baseCa = entityInitializer.BaseInitializer.KeyPair.Value;
         var connectingStatement = "INNER JOIN [" + (baseTableData.Schema ?? DBO) + "].[" + baseTableData.Name + "] ON [" + (baseTableData.Schema ?? DBO) + "].[" + baseTableData.Name + "].[" + baseCa.Name + "] = [" + (tableData.Schema ?? DBO) + "].[" + tableData.Name + "].[" + ca.Name + "]";
         return connectingStatement;
      }

      /// <summary>
      /// Builds the UPDATE script. The base table's UPDATE comes first through recursion, then this
      /// table's. Only mapped columns with Update set are written. Relationship columns stored in
      /// this table are always written, and custom columns are passed only to this entity's own
      /// table. Each statement filters on its own key column through a parameter named after it.
      /// </summary>
      public string UpdateEntity(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> customColumns = null)
      {
         var tableData = entityInitializer.Table;
         var colData = entityInitializer.ColumnAttributes;
         var keyPair = entityInitializer.KeyPair;
         var baseType = entityInitializer.BaseInitializer;

         var insertStatement = "";
         var updateCols = "";

         foreach (var kv in colData)
         {
            if (kv.Key.Name == keyPair.Key.Name)
               continue;

            var columnPI = kv.Key;
            var caColumnAttribute = kv.Value;

            if (caColumnAttribute.Update)
            {
               updateCols += "[" + caColumnAttribute.Name + "]=@" + caColumnAttribute.Name + ", ";
            }
         }

         foreach (var rel in entityInitializer.RelationshipResolvers.Where(f => f.RelData.HasForeignColumnsInHostTable))
         {
            foreach (var ca in rel.RelData.RelationshipColumns)
            {
               updateCols += "[" + ca.Name + "]=@" + ca.Name + ", ";
            }
         }

         if (customColumns != null)
         {
            foreach (var c in customColumns)
            {
               updateCols += "[" + c.Name + "]=@" + c.Name + ", ";
            }
         }
         updateCols = updateCols.Trim(',', ' ');


         insertStatement = "";
         if (entityInitializer.HasBaseTypeTables)
         {
            insertStatement = UpdateEntity(baseType) + Environment.NewLine;
         }

         // A table left with nothing to set, such as a derived table mapping only its key, gets no
         // UPDATE, and only the base statements are returned.
         if (!StringExtensions.IsNullOrEmpty(updateCols.Trim()))
         {
            insertStatement += "UPDATE [" + (tableData.Schema ?? DBO) + "].[" + tableData.Name + "] SET " + updateCols + " WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name + ";";
         }

         return insertStatement;
      }

      public string DeleteEntity(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> cols=null)
      {
         // A table marked ReadDataOnly produces an empty script, so nothing is deleted.
         if (entityInitializer.TableInitAttribute != null && entityInitializer.TableInitAttribute.ReadDataOnly)
         {
            return string.Empty;
         }
         var deleteStatement = String.Empty;

         // ForInheritanceChain passes the accumulated text from one initializer to the next. Each
         // table in the chain adds one DELETE on its own key, in the order the chain is visited.
         deleteStatement = entityInitializer.ForInheritanceChain(
            (initializer, del ) =>
            {
               var tableData = initializer.Table;
               var keyPair = initializer.KeyPair;

               del += " DELETE FROM [" + (tableData.Schema ?? DBO) + "].[" + tableData.Name + "] WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name + ";" +
                      Environment.NewLine;

               return del;
            }, deleteStatement);
 

         return deleteStatement;
      }

      public string DropTable(TableAttribute tableAttribute)
      {
         // OBJECT_ID with type N'U' finds only user tables, so the DROP runs only when such a
         // table exists.
         return "IF OBJECT_ID(N'" + (tableAttribute.Schema ?? DBO) + "." + tableAttribute.Name + "', N'U') IS NOT NULL   \r\n" +
                "                           DROP TABLE [" + (tableAttribute.Schema ?? DBO) + "].[" + tableAttribute.Name + "];";
      }

      /// <summary>
      /// Builds the ADD CONSTRAINT script and, through out parameters, the matching drop script,
      /// the key name and two 1/0 presence queries. The key name has to fit SQL Server's
      /// 128-character identifier limit, so it is shortened in steps. Example first form:
      /// FK_dbo_OrderLine_OrderID_References_dbo_Order_ID.
      /// </summary>
      public string CreateForeignKey(TableAttribute referencingTable, ColumnAttribute constrainedColumn, TableAttribute referencedTable, ColumnAttribute referencedColumn,
                                                  bool cascade, out string dropScript, out string keyName, out string isForeignKeyPresent, out string isForeignKeyNotPresent)
      {
         keyName = "FK_" + (referencingTable.Schema ?? DBO) + "_" + referencingTable.Name + "_" + constrainedColumn.Name + "_References_" + (referencedTable.Schema ?? DBO) + "_" + referencedTable.Name + "_" + referencedColumn.Name;
         if (keyName.Length > 128)
         {
            // The second form drops both schema names. The third form also uses _Ref_ and drops
            // the referenced table name. A name still over 128 characters throws.
            keyName = "FK_" + referencingTable.Name + "_" + constrainedColumn.Name + "_References_" + referencedTable.Name + "_" + referencedColumn.Name;
         }

         if (keyName.Length > 128)
         {
            keyName = "FK_" + referencingTable.Name + "_" + constrainedColumn.Name + "_Ref_" + referencedColumn.Name;
         }

         if (keyName.Length > 128)
         {
            string message =
               "Please enhance the keyname length check to support this ridiculously long name. Add another check and shorten it up a bit more while attempting to maintain it's briefness.";
            message += Environment.NewLine + "Key: " + keyName;

            throw new NotImplementedException(message);
         }

         // Drops the constraint only if sys.foreign_keys has it under this key name on the
         // referencing table, so running it a second time does nothing.
         dropScript = "IF EXISTS (SELECT * FROM sys.foreign_keys \r\n" +
                              "                              WHERE object_id = OBJECT_ID(N'" + (referencingTable.Schema ?? DBO) + "." + keyName + "')\r\n" +
                              "                              AND parent_object_id = OBJECT_ID(N'" + (referencingTable.Schema ?? DBO) + "." + referencingTable.Name + "'))\r\n" +
                              "                             ALTER TABLE [" + (referencingTable.Schema ?? DBO) + "].[" + referencingTable.Name + "] DROP CONSTRAINT [" + keyName + "];";


         // These two presence queries use Schema without the dbo fallback, and a null Schema
         // concatenates as an empty string. isForeignKeyNotPresent is the same query with 1 and 0
         // swapped.
         isForeignKeyPresent =
            @"
            IF EXISTS (SELECT * FROM sys.foreign_keys WHERE object_id = OBJECT_ID(N'" + referencingTable.Schema + "." + keyName + @"')
               AND parent_object_id = OBJECT_ID(N'" + referencingTable.Schema + "." + referencingTable.Name + @"')
            )
                BEGIN
                   SELECT 1;
                END
            ELSE 
                BEGIN
                   SELECT 0;
                END";


         isForeignKeyNotPresent =
            @"
            IF EXISTS (SELECT * FROM sys.foreign_keys WHERE object_id = OBJECT_ID(N'" + referencingTable.Schema + "." + keyName + @"')
               AND parent_object_id = OBJECT_ID(N'" + referencingTable.Schema + "." + referencingTable.Name + @"')
            )
                BEGIN
                   SELECT 0;
                END
            ELSE 
                BEGIN
                   SELECT 1;
                END";


         // Guarded by the same sys.foreign_keys lookup, so adding the key again does nothing. The
         // identifiers in the ALTER TABLE are not bracketed here.
         string createForeignKeyScript = @"
            IF NOT EXISTS (SELECT * FROM sys.foreign_keys 
               WHERE object_id = OBJECT_ID(N'" + (referencingTable.Schema ?? DBO) + "." + keyName + @"')
               AND parent_object_id = OBJECT_ID(N'" + (referencingTable.Schema ?? DBO) + "." + referencingTable.Name + @"'))
                     BEGIN
                        ALTER TABLE " + (referencingTable.Schema ?? DBO) + "." + referencingTable.Name + @"
                        ADD CONSTRAINT " + keyName + " FOREIGN KEY (" + constrainedColumn.Name + @")
                        REFERENCES " + (referencedTable.Schema ?? DBO) + "." + referencedTable.Name + " (" + referencedColumn.Name + ") " +
                                                Environment.NewLine;

         // Cascade applies to both delete and update. Without it, the REFERENCES line is followed
         // directly by END.
         if (cascade)
         {
            createForeignKeyScript += @"ON DELETE CASCADE
                            ON UPDATE CASCADE;";
         }


         createForeignKeyScript += "END;";

         return createForeignKeyScript;
      }

      /// <summary>
      /// Builds a SELECT DISTINCT of the entity's columns across its chain, plus the junction
      /// table's primary and foreign columns. The junction is joined where its foreign column
      /// equals the entity's key. DISTINCT collapses rows that the joins would otherwise repeat.
      /// </summary>
      public string RetrieveForeignJunction(IEntityDBInitializer entityInitializer, JunctionTableDefinition junction)
      {
         var colData = entityInitializer.ColumnAttributes;
         var keyPair = entityInitializer.KeyPair;
         var baseType = entityInitializer.BaseInitializer;
         var tableData = entityInitializer.Table;
         var selectList = "";

         var addedColumns = new List<ColumnAttribute>();

         selectList = entityInitializer.ForInheritanceChain((initializer, commaList) =>
         {
            var initializerTable = initializer.Table;
            foreach (var kv in initializer.ColumnAttributes)
            {
               var columnPI = kv.Key;
               var caColumnAttribute = kv.Value;

               if (!addedColumns.Contains(caColumnAttribute))
               {
                  addedColumns.Add(caColumnAttribute);
                  commaList += "[" + initializerTable.Name + "].[" + caColumnAttribute.Name + "], ";
               }
            }

            return commaList;
         }, selectList);

         // Unlike BuildCommaDelimetedSelectList, only the entity's own relationship resolvers are
         // read here, not those of its base initializers.
         foreach (var rel in entityInitializer.RelationshipResolvers)
         {
            if (rel.RelData.HasForeignColumnsInHostTable)
            {
               foreach (var ca in rel.RelData.RelationshipColumns)
               {
                  var hostInit = rel.InputData.HostInitializer;
                  if (!addedColumns.Contains(ca))
                  {
                     addedColumns.Add(ca);
                     selectList += "[" + hostInit.Table.Name + "].[" + ca.Name + "], ";
                  }
               }
            }
         }

         // The two junction columns are appended without a repeat check and are qualified by
         // junction table name only.
         selectList += "[" + junction.Table.Name + "].[" + junction.PrimaryColumn.Name + "], ";
         selectList += "[" + junction.Table.Name + "].[" + junction.ForeignColumn.Name + "], ";
         selectList = selectList.Trim(',', ' ');

         var fromAndJoinList = "FROM [" + (tableData.Schema ?? DBO) + "].[" + tableData.Name + "]" + Environment.NewLine;
         if (entityInitializer.HasBaseTypeTables)
         {
            for (IEntityDBInitializer bt = entityInitializer; bt.BaseInitializer != null; bt = bt.BaseInitializer)
            {
               fromAndJoinList += JoinWithBaseType(bt) + Environment.NewLine;
            }
         }
         fromAndJoinList += "INNER JOIN [" + (junction.Table.Schema ?? DBO) + "].[" + junction.Table.Name + "] ON [" + (junction.Table.Schema ?? DBO) + "].[" + junction.Table.Name + "].[" + junction.ForeignColumn.Name + "] = [" + (tableData.Schema ?? DBO) + "].[" + tableData.Name + "].[" + entityInitializer.KeyPair.Value.Name + "]";

         var selectEntity = "SELECT DISTINCT " + selectList + " " + fromAndJoinList;

         return selectEntity;
      }

      /// <summary>
      /// Builds a SELECT statement that retrieves a single entity by its key column.
      /// </summary>
      /// <param name="entityInitializer"></param>
      /// <param name="customColumns"></param>
      /// <returns></returns>
      public string RetrieveByID(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> customColumns = null)
      {
         // Adds the WHERE on the key column, so the caller must supply a parameter named after the
         // key, for example @ID.
         bool byKey = true;
         return RetrieveEntities(entityInitializer, byKey, customColumns);
      }


      /// <summary>
      /// Finds a chain of relationship resolvers from parentInitializer to initializer by
      /// depth-first search and returns the join text. All inheritance joins come first, then one
      /// INNER JOIN per relationship on the path. Identical initializers give an empty string, and
      /// a missing path throws DALInitializationException.
      /// </summary>
      public string JoinTables(IEntityDBInitializer parentInitializer, IEntityDBInitializer initializer)
      {
         if (parentInitializer == initializer)
            return string.Empty;

         var inheritanceJoins = new List<string>();
         string joinList = "";

         var relationshipsBetween = new List<IRelationshipResolver>();
         var traversed = new List<IRelationshipResolver>();
         var traversedEntities = new List<IEntityDBInitializer>();

         Func<IEntityDBInitializer, IRelationshipResolver, IRelationshipResolver> func = null;

         // func is the accumulator callback for ForInheritanceChain and recurses through each
         // foreign initializer. It returns the first resolver that reaches the target, or the
         // incoming rel (null at the start) when none does. traversed stops a resolver from being
         // followed twice, and traversedEntities records entities with base tables so they are not
         // entered again.
         func = (dbInitializer, rel) =>
         {
            if (dbInitializer.HasBaseTypeTables)
            {
               inheritanceJoins.Add(JoinWithBaseType(dbInitializer));
               // When the entity's custom field table is the target, its table is joined on
               // columns literally named ID.
               if (dbInitializer.CustomFieldsInitializer != null && dbInitializer.CustomFieldsInitializer == initializer)
               {
                  var tableData = dbInitializer.Table;
                  var cfdTableData = dbInitializer.CustomFieldsInitializer.Table;

                  var customFieldJoinStatement = "INNER JOIN [" + (cfdTableData.Schema ?? DBO) + "].[" + cfdTableData.Name + "] ON [" + (cfdTableData.Schema ?? DBO) + "].[" + cfdTableData.Name + "].[ID] = [" + (tableData.Schema ?? DBO) + "].[" + tableData.Name + "].[ID]";
                  inheritanceJoins.Add(customFieldJoinStatement);
               }
               traversedEntities.Add(dbInitializer);
            }


            foreach (var relr in dbInitializer.RelationshipResolvers)
            {
               if (!traversed.Contains(relr) && !traversedEntities.Contains(relr.ForeignInitializer))
               {
                  traversed.Add(relr);
                  // The foreign side is searched before this resolver is recorded, so deeper links
                  // are added to relationshipsBetween first. For Customer to Order to OrderLine,
                  // the list becomes [Order to OrderLine, Customer to Order].
                  var resolver = relr.ForeignInitializer.ForInheritanceChain(func, null);
                  if (relr.ForeignInitializer == initializer ||
                      (relr.ForeignInitializer.CustomFieldsInitializer != null && 
                      relr.ForeignInitializer.CustomFieldsInitializer == initializer) ||
                      resolver != null)
                  {
                     relationshipsBetween.Add(relr);
                     rel = relr;
                     break;
                  }
               }
            }

            return rel;
         };

         
         var targetRelationship = parentInitializer.ForInheritanceChain(func, null);

         if (targetRelationship == null)
         {
            throw new DALInitializationException("Relationship path between EntityDBInitializers could not be found", parentInitializer.Type);
         }

         foreach (var j in inheritanceJoins)
         {
            joinList += j + Environment.NewLine;
         }

         // Reversing restores the order from the parent side, for example [Customer to Order,
         // Order to OrderLine]. The HashSet drops any resolver added more than once before the
         // joins are written.
         relationshipsBetween.Reverse();

         var relationReversed = new HashSet<IRelationshipResolver>(relationshipsBetween);

         foreach (var r in relationReversed)
         {
            joinList += r.BuildJoin(JoinType.InnerJoin, "", "", false, false) + Environment.NewLine;
         }

         return joinList;
      }

      /// <summary>
      /// This method accepts a DBContextUpdate object.
      /// The object is used to build an 'ALTER TABLE ADD' statement.
      /// </summary>
      /// <param name="update"></param>
      public string CreateAlterTable(DBContextUpdate update)
      {
         string alterTableCommand = "DECLARE @ConstraintName varchar(200)" + Environment.NewLine;

         // The property must carry a ColumnAttribute, since the Add branch builds its definition
         // from it. An Add produces a NOT NULL column whose DEFAULT comes from CustomTypeHelper
         // for the column type, so existing rows get that value. Any other update type returns
         // just the DECLARE line.
         var ta = update.Initer.Table;

         string alterTableStatements = "";
         string tableName = "[" + (ta.Schema ?? DBO) + "].[" + ta.Name + "]";

         ColumnAttribute ca = update.PropInfo.GetCustomAttribute<ColumnAttribute>();

         //Creates Alter Table Language
         if (update.UpdateAttribute.Type == DBContextUpdateAttribute.UpdateType.Add)
         {
            var colDefinition = CreateColumnDefinition(ca);

            alterTableStatements += @"ALTER TABLE " + tableName + " ADD " + colDefinition + " DEFAULT (" +
                                    CustomTypeHelper.GetDefaultValue(ca.Type) + "); " + Environment.NewLine;
         }
         else if (update.UpdateAttribute.Type == DBContextUpdateAttribute.UpdateType.Remove)
         {
            throw new NotImplementedException();
         }

         return alterTableCommand + alterTableStatements;
      }

      /// <summary>
      /// Adds the column only if INFORMATION_SCHEMA.COLUMNS does not list it yet. A Decimal column
      /// is always set to (19, 4), and this changes the passed ColumnAttribute itself.
      /// </summary>
      public string CreateAlterTableAddColumn(TableAttribute ta, ColumnAttribute ca, string defaultValue, bool applyDefault = false)
      {
         string tableName = "[" + (ta.Schema ?? DBO) + "].[" + ta.Name + "]";

         if (ca.Type == SqlDbType.Decimal)
         {
            ca.Precision = 19;
            ca.Scale = 4;
         }

         string colDefinition = CreateColumnDefinition(ca);
         // The NOT NULL from CreateColumnDefinition is removed. With applyDefault it is added back
         // together with DEFAULT, and defaultValue is inserted verbatim, so string defaults need
         // their own quotes. Without applyDefault, the script states no nullability.
         colDefinition = colDefinition.Replace("NOT NULL", "");

         if (applyDefault)
         {
            return "IF NOT EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + (ta.Schema ?? DBO) + "' AND Table_Name='" + ta.Name + "' AND Column_Name='" + ca.Name + "')\r\n" +
            "   ALTER TABLE " + tableName + " ADD " + colDefinition + " NOT NULL DEFAULT (" + defaultValue + "); " + Environment.NewLine;
         }
         else
         {
            return "IF NOT EXISTS (SELECT Column_Name FROM INFORMATION_SCHEMA.COLUMNS WHERE Table_Schema='" + (ta.Schema ?? DBO) + "' AND Table_Name='" + ta.Name + "' AND Column_Name='" + ca.Name + "')\r\n" +
            "   ALTER TABLE " + tableName + " ADD " + colDefinition + "; " + Environment.NewLine;
         }
      }

      public string DropDefaultConstraintOnColumn(TableAttribute objectTable, ColumnAttribute column)
      {
         // Default constraint names are often generated by SQL Server, so the name is read from
         // sys.default_constraints and the drop runs as dynamic SQL. The outer column check
         // filters on table name only, not schema.
         var script = @"IF EXISTS (
                        SELECT 1
                        FROM INFORMATION_SCHEMA.COLUMNS
                        WHERE TABLE_NAME = '" + objectTable.Name + @"'
                          AND COLUMN_NAME = '" + column.Name + @"'
                       )
                BEGIN 

                    IF EXISTS ( SELECT 1 
                                FROM sys.default_constraints 
                                WHERE parent_object_id = OBJECT_ID('" + TableKey(objectTable) + @"') 
                                  AND parent_column_id = COLUMNPROPERTY(OBJECT_ID('" + TableKey(objectTable) + @"'), '" + column.Name + @"', 'ColumnId')
                              )
                        BEGIN 
                            ------  DROP Contraint
                            declare @command varchar(1000)

                            SELECT @command = 'ALTER TABLE " + TableKey(objectTable) + " DROP CONSTRAINT '+ name " + @"
                            FROM sys.default_constraints 
                            WHERE parent_object_id = OBJECT_ID('" + TableKey(objectTable) + @"') 
                              AND parent_column_id = COLUMNPROPERTY(OBJECT_ID('" + TableKey(objectTable) + @"'), '" + column.Name + @"', 'ColumnId')
                            execute (@command)
                        END
                END";

         return script;
      }

      public string CreateAlterTableRemoveColumn(TableAttribute ta, ColumnAttribute col)
      {
         string alterTableCommand = "DECLARE @ConstraintName varchar(200)" + Environment.NewLine;

         string tableName = "[" + (ta.Schema ?? DBO) + "].[" + ta.Name + "]";


         // SQL Server will not drop a column that a default constraint still references, so the
         // constraint is dropped first. SELECT @var = ... leaves the variable unchanged when no
         // row matches, so it is reset to NULL to keep a later block in the same batch from
         // reusing a stale name.
         alterTableCommand += @"
             SELECT @ConstraintName = Name FROM SYS.DEFAULT_CONSTRAINTS 
                    WHERE PARENT_OBJECT_ID = OBJECT_ID('" + tableName + @"') 
                       AND PARENT_COLUMN_ID = (SELECT column_id FROM sys.columns   
                                                  WHERE NAME = N'" + col.Name + @"' AND object_id = OBJECT_ID(N'" + tableName + @"'))
             IF @ConstraintName IS NOT NULL
             EXEC('ALTER TABLE " + tableName + @" DROP CONSTRAINT ' + @ConstraintName)
             IF EXISTS (SELECT * FROM sys.columns WHERE object_id=object_id('" + tableName + @"') AND name='" + col.Name + @"')
             EXEC('ALTER TABLE " + tableName + @" DROP COLUMN [" + col.Name + @"]')
             SET @ConstraintName = NULL";



         return alterTableCommand ?? "";
      }

      public string CreateAlterTable(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> cols)
      {
         string alterTableCommand = "DECLARE @ConstraintName varchar(200)" + Environment.NewLine;

         var ta = entityInitializer.Table;

         string alterTableStatements = "";
         string tableName = "[" + (ta.Schema ?? DBO) + "].[" + ta.Name + "]";

         // Columns marked IsNew are added as NOT NULL with their custom type's default. Columns
         // marked IsDeleted get the same constraint-then-column drop block as
         // CreateAlterTableRemoveColumn. Columns that are neither are ignored.
         foreach (var col in cols)
         {
            if (col.IsNew)
            {
               ColumnAttribute caCustomColumn = new ColumnAttribute(col.Name, col.DbType);

               alterTableStatements += CreateAlterTableAddColumn(ta, caCustomColumn, col.CustomType.DefaultValue, true);
            }
            else if(col.IsDeleted)
            {
               alterTableCommand += @"
                  SELECT @ConstraintName = Name FROM SYS.DEFAULT_CONSTRAINTS 
                        WHERE PARENT_OBJECT_ID = OBJECT_ID('" + tableName + @"') 
                           AND PARENT_COLUMN_ID = (SELECT column_id FROM sys.columns   
                                                      WHERE NAME = N'" + col.Name + @"' AND object_id = OBJECT_ID(N'" + tableName + @"'))
                  IF @ConstraintName IS NOT NULL
                  EXEC('ALTER TABLE " + tableName + @" DROP CONSTRAINT ' + @ConstraintName)
                  IF EXISTS (SELECT * FROM sys.columns WHERE object_id=object_id('" + tableName + @"') AND name='" + col.Name + @"')
                  EXEC('ALTER TABLE " + tableName + @" DROP COLUMN [" + col.Name + @"]')
                  SET @ConstraintName = NULL";   
            }
         }

         // All drop blocks follow the DECLARE, and every add statement comes after them, so drops
         // run before adds whatever the order of cols.
         return alterTableCommand + alterTableStatements;
      }

      /// <summary>
      /// This method is used to return the table name corresponding to a TableAttribute object.
      /// </summary>
      /// <param name="table"></param>
      /// <returns></returns>
      public string TableKeyMinusBrackets(TableAttribute table)
      {
         // No dbo fallback or brackets: a null Schema becomes an empty string, so table Orders
         // gives ".Orders".
         return table.Schema + "." + table.Name;
      }

      /// <summary>
      /// This method is used to return the bracketed table name corresponding to a TableAttribute object.
      /// </summary>
      /// <param name="table"></param>
      /// <returns></returns>
      public string TableKey(TableAttribute table)
      {
         // A null schema falls back to dbo, as in the other scripts.
         return "[" + (table.Schema ?? DBO) + "].[" + table.Name + "]";
      }

      /// <summary>
      /// This method is used to return a Count(*) Select language for a TableAttribute object.
      /// </summary>
      /// <returns></returns>
      public string Count(TableAttribute entityInitializerTable)
      {
         return "SELECT COUNT(*) FROM " + TableKey(entityInitializerTable);
      }

      #endregion

      public string StatementDelimiter => ";";

      // It is not recommended to return an existing instance. instead, override GenericDAL events if special behaviors are needed.
      public GenericDAL<T> GenericSQLDAL<T>(IDBConnectionProvider connectionProvider) where T : ILookupValue, new()
      {
         return new GenericTSQLDAL<T>(connectionProvider);
      }

      /// <summary>
      /// Yields 1 when any foreign key on parentObject references referencedObject, whatever its
      /// name or columns, and 0 otherwise. Schema is used without the dbo fallback.
      /// </summary>
      public string ForeignKeyExists(TableAttribute parentObject, TableAttribute referencedObject)
      {
         string term = @"
           IF EXISTS (SELECT * FROM sys.foreign_keys 
                        WHERE parent_object_id=OBJECT_ID('" + parentObject.Schema + "." + parentObject.Name + "') AND referenced_object_id=OBJECT_ID('" + referencedObject.Schema + "." + referencedObject.Name + @"'))
              BEGIN
               SELECT 1
            END
           ELSE
              BEGIN
               SELECT 0
            END";

         return term;
      }

      /// <summary>
      /// Yields 1 or 0 from sys.columns for the column name within the table's object id.
      /// IsColumnPresent returns the same query, and IsColumnNotPresent swaps the values.
      /// </summary>
      public string ColumnExists(TableAttribute table, ColumnAttribute colAttr)
      {
         string term = @"
            IF EXISTS(SELECT * FROM sys.columns WHERE Name=N'" + colAttr.Name + "' AND Object_ID = Object_ID(N'" + table.Schema + "." + table.Name + @"'))
              BEGIN
               SELECT 1
            END
           ELSE
              BEGIN
               SELECT 0
            END";

         return term;
      }

      public string IsColumnPresent(TableAttribute ta, ColumnAttribute columnAttribute)
      {
         return ColumnExists(ta, columnAttribute);
      }

      public string IsTableNotPresent(TableAttribute table)
      {
         return "IF (EXISTS (SELECT * \r\n" +
                        "                    FROM INFORMATION_SCHEMA.TABLES \r\n" +
                        "                    WHERE TABLE_SCHEMA = '" + (table.Schema ?? DBO) + "' \r\n" +
                        "                    AND  TABLE_NAME = '" + table.Name + "'))\r\n" +
                        "                     BEGIN\r\n" +
                        "                         SELECT 0 as [ret];\r\n" +
                        "                     END\r\n" +
                        "                  ELSE \r\n" +
                        "                     BEGIN\r\n" +
                        "                         SELECT 1 as [ret];\r\n" +
                        "                     END";
      }

      /// <summary>
      /// Drops the column only if it exists and does nothing about default constraints. A default
      /// on the column must be removed first, for example with DropDefaultConstraintOnColumn,
      /// because SQL Server rejects the drop otherwise.
      /// </summary>
      public string RemoveColumn(TableAttribute ta, ColumnAttribute ca)
      {
         string tableName = "[" + (ta.Schema ?? DBO) + "].[" + ta.Name + "]";
         return @"
            IF EXISTS(SELECT * FROM sys.columns WHERE Name=N'" + ca.Name + "' AND Object_ID = Object_ID(N'" + ta.Schema + "." + ta.Name + @"'))
               BEGIN
                  ALTER TABLE " + tableName + " DROP COLUMN [" + ca.Name + @"];
               END";
      }

      public string IsColumnNotPresent(TableAttribute table, ColumnAttribute colAttr)
      {
         string term = @"
            IF EXISTS(SELECT * FROM sys.columns WHERE Name=N'" + colAttr.Name + "' AND Object_ID = Object_ID(N'" + table.Schema + "." + table.Name + @"'))
              BEGIN
               SELECT 0 
            END
           ELSE
              BEGIN
               SELECT 1 
            END";

         return term;
      }

      public SqlImplementation Language => SqlImplementation.TSQL;
   }
}
