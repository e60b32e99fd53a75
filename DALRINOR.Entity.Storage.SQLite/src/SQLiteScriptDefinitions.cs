/*
 * Builds SQLite script text from entity initializers: table creation, insert, select, update,
 * delete, drop, count and foreign-key statements. Every member is a static string builder that
 * executes nothing; callers run the returned text and bind the "@Name" parameters it refers to.
 * Tables are named through TableKey. Inheritance chains are handled by recursing into
 * BaseInitializer or by calling ForInheritanceChain, and by joining each derived table to its base
 * on their key columns. Column lists are built by appending "item, " pieces and trimming the
 * trailing separator at the end.
 */
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.Extensions.PCL;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Reflection;

namespace DALRINOR.Entity.Storage.SQLite
{
    /// <summary>
    /// Stateless static class: every method depends only on its arguments, so calls can be made in
    /// any order.
    /// </summary>
    [Obsolete("Use the service instance 'SQLiteLanguageService' for SQLite")]
    public static class SQLiteScriptDefinitions
    {
        /// <summary>
        /// Shared bit-typed column descriptors; passed to CreateColumnDefinition, the Bit case
        /// renders them as "[IsNew][bit] NOT NULL".
        /// </summary>
        public static readonly ColumnAttribute IsNew = new ColumnAttribute("IsNew", SqlDbType.Bit);
        public static readonly ColumnAttribute IsUpdated = new ColumnAttribute("IsUpdated", SqlDbType.Bit);
        public static readonly ColumnAttribute IsDeleted = new ColumnAttribute("IsDeleted", SqlDbType.Bit);
        public static readonly ColumnAttribute IsAdjusted = new ColumnAttribute("IsAdjusted", SqlDbType.Bit);
        /// <summary>
        /// Uses the attribute's Schema and Name with "." as the joiner.
        /// </summary>
        public static string TableKey(TableAttribute ta)
        {
            return TableKey(ta.Schema, ta.Name);
        }

        /// <summary>
        /// Same as the three-argument overload with "." as the joiner.
        /// </summary>
        public static string TableKey(string schema, string name)
        {
            return TableKey(schema, name, ".");
        }

        /// <summary>
        /// With no schema, gives the bare name, or "" when the name is also null: (null, "Person")
        /// gives "Person", while ("main", "Person", "_") gives "main_Person". Scripts wrap the
        /// result in one pair of brackets, so "[main.Person]" is a single identifier that contains
        /// a dot.
        /// </summary>
        public static string TableKey(string schema, string name, string joiner)
        {
            // A null name with a non-null schema is not caught here and gives "main." plus
            // nothing.
            if (schema == null) return name ?? "";
            return schema + joiner + name;
        }

        /// <summary>
        /// Returns a statement that selects a constant and changes nothing, so a caller running a
        /// schema step still gets a valid script.
        /// </summary>
        public static string EnsureSchemaExists(string schemaName)
        {
            return "SELECT 1";
        }

        /// <summary>
        /// Counts sqlite_master rows of type 'table' whose name equals the full TableKey string,
        /// schema prefix included; a result of 0 means not found. The name is inserted inline as a
        /// string literal, not bound as a parameter.
        /// </summary>
        public static string TableExists(TableAttribute table)
        {
            return "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='" + TableKey(table) + "'";
        }

        /// <summary>
        /// Builds CREATE TABLE IF NOT EXISTS with the key column first and then every other mapped
        /// column in dictionary order. The baseType argument is not read here.
        /// </summary>
        public static string CreateTable(TableAttribute ta,
            Dictionary<PropertyInfo, ColumnAttribute> columnAttributes, KeyValuePair<PropertyInfo, ColumnAttribute> keyPair,
            IEntityDBInitializer baseType, bool inheritProperties = true)
        {
            var columns = "";
            foreach (var columnAttribute in columnAttributes)
            {
                // The key is matched by property name and written separately below, so it never
                // appears twice.
                if (columnAttribute.Key.Name == keyPair.Key.Name) continue;
                var pi = columnAttribute.Key;
                var ca = columnAttribute.Value;
                columns += CreateColumnDefinition(ca, pi) + ", " + System.Environment.NewLine;
            }
            // Inherited IdentityAttribute instances are included, so the key's identity setting
            // can come from a base class property.
            var idInfo = keyPair.Key.GetCustomAttributes<IdentityAttribute>(true);
            var identityKeyColumnDefinition = "";
            // With no IdentityAttribute, or one marked as identity, and inheritProperties true,
            // the key gets only "[ID] [int] NOT NULL": a type name with no length or precision.
            // Otherwise it goes through CreateColumnDefinition, so a varchar key gets its length.
            // Because '&' is used, both operands are evaluated, which gives the same result as
            // '&&'.
            if ((!idInfo.Any() || idInfo.First().IsIdentity) & inheritProperties)
            {
                identityKeyColumnDefinition = "[" + keyPair.Value.Name + "] [" + keyPair.Value.Type.ToString().ToLower() + "] NOT NULL";
            }
            else
            {
                identityKeyColumnDefinition = CreateColumnDefinition(keyPair.Value, keyPair.Key);
            }
            // The key column always comes first; the separator left after the last column is cut,
            // as SQLite takes none before the closing parenthesis.
            var script = "CREATE TABLE IF NOT EXISTS [" + TableKey(ta) + "] (\r\n" +
                ("                " + identityKeyColumnDefinition + ", \r\n" +
                "                " + columns).TrimEnd(',', ' ', '\r', '\n') +
                ")"; 
            return script;
        }

        public static string CreateEntity(IEntityDBInitializer typeInitializer, bool useIdentityInsert, IEnumerable<ICustomColumn> customColumns = null)
        {
            var cols = "";
            var values = "";

            var ta = typeInitializer.Table;
            var columnAttributes = typeInitializer.ColumnAttributes;
            var keyPair = typeInitializer.KeyPair;
            var baseType = typeInitializer.BaseInitializer;

            // Read once for the key property and used both to filter columns and to choose the
            // trailing SELECT.
            var idInfo = keyPair.Key.GetCustomAttributes<IdentityAttribute>(true);
            foreach (var columnAttribute in columnAttributes)
            {
                // The key column is left out only when all four conditions hold: no identity
                // insert, an IdentityAttribute marked identity, the current column is the key, and
                // no base initializer. A derived type always includes its key so that it can take
                // the base row's value.
                if (!useIdentityInsert && idInfo.Any() && idInfo.First().IsIdentity &&
                    columnAttribute.Key.Name == keyPair.Key.Name && baseType == null) continue;

                var pi = columnAttribute.Key;
                var ca = columnAttribute.Value;

                cols += "[" + ca.Name + "], ";
                values += "@" + ca.Name + ", ";
            }
            // Foreign-key columns that a relationship stores in this host table are inserted
            // alongside the mapped columns.
            foreach (var entityRelationshipResolver in typeInitializer.RelationshipResolvers)
            {
                if (entityRelationshipResolver.RelData.HasForeignColumnsInHostTable)
                {
                    foreach (var col in entityRelationshipResolver.RelData.RelationshipColumns)
                    {
                        cols += "[" + col.Name + "], ";
                        values += "@" + col.Name + ", ";
                    }
                }
            }
            if (customColumns != null)
            {
                foreach (var customColumn in customColumns)
                {
                    cols += "[" + customColumn.Name + "], ";
                    values += "@" + customColumn.Name + ", ";
                }
            }
            // Removes only the final ", " separator. With no columns at all, both lists are empty
            // and the statement becomes "INSERT INTO [T] () VALUES()".
            values = values.Trim(',', ' ');
            cols = cols.Trim(',', ' ');
            if (!useIdentityInsert)
            {
                // Next key for a root table: 1 when the table is empty, otherwise MAX(ID)+1. For
                // example, existing IDs 3 and 7 give 8.
                var insert = "CASE WHEN (SELECT COUNT(*) FROM [" + TableKey(typeInitializer.Table) + "]) = 0 THEN 1 ELSE (SELECT MAX(ID)+1 FROM [" + TableKey(typeInitializer.Table) + "]) END";
                // A derived row takes the key its base row was just given, the base table's MAX(ID).
                if (typeInitializer.HasBaseTypeTables) insert = "SELECT MAX(ID) FROM [" + TableKey(baseType.Table) + "]";
                // A ", " is appended first so that "@ID" as the last value still matches "@ID, ".
                // For example, "@ID, @Name" becomes "(CASE ... END), @Name". Only a parameter
                // named exactly "@ID" is rewritten. If the key was skipped earlier, nothing
                // matches and the column is simply absent.
                values = (values + ", ").Replace("@ID, ", "(" + insert + "), ").Trim(',', ' ');
            }
            var script = "";
            // A root table inserts and then returns a key. A derived table inserts its base rows
            // first by recursing, without custom columns, and returns no SELECT of its own; the
            // base's SELECT comes from the recursive call.
            if (!typeInitializer.HasBaseTypeTables)
            {
                script += "INSERT INTO [" + TableKey(ta) + "] (" + cols + ") VALUES(" + values + "); " + System.Environment.NewLine;
                if (idInfo.Any())
                {
                    if (idInfo.First().IsIdentity)
                    {
                        script += "SELECT MAX(ID) FROM [" + TableKey(typeInitializer.Table) + "] AS [" + keyPair.Value.Name + "];";
                    }
                    else
                    {
                        // A key not marked as identity is returned as the constant '-1' rather
                        // than read back from the table.
                        script += "SELECT '-1' AS [" + keyPair.Value.Name + "];";
                    }
                }
                else
                {
                    // With no IdentityAttribute at all, the key is treated as an identity and read
                    // back as MAX(ID).
                    script += "SELECT MAX(ID) FROM [" + TableKey(typeInitializer.Table) + "] AS [" +
                              keyPair.Value.Name + "];";
                }
            }
            else
            {
                script += CreateEntity(baseType, useIdentityInsert) + System.Environment.NewLine;
                // SQLite has no variables: the base row's key reaches the derived row through its
                // key value, the parameter with identity insert, else the base table's MAX(ID).
                script += "INSERT INTO [" + TableKey(ta) + "] (" + cols + ") VALUES(" + values + "); " + System.Environment.NewLine;
            }
            return script;
        }

        /// <summary>
        /// Renders one column as "[Name][type] NOT NULL", with no space between the two brackets.
        /// Every branch adds NOT NULL, so no column created here accepts nulls.
        /// </summary>
        public static string CreateColumnDefinition(ColumnAttribute ca, PropertyInfo pi = null)
        {
            var colDef = "[" + ca.Name + "]";
            switch (ca.Type)
            {
                case SqlDbType.Int:
                    // The type name is SqlDbType.ToString() in lower case, for example Int gives
                    // "[int]".
                    colDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                case SqlDbType.VarChar:
                    colDef += "[" + ca.Type.ToString().ToLower() + "]";
                    // Length precedence: an explicit VarcharCount above 0, then a StringLength
                    // validation attribute below 8000, then 7999.
                    var varcharCount = ca.VarcharCount;
                    if (varcharCount > 0)
                    {
                        colDef += $"({varcharCount}) NOT NULL";
                    }
                    else
                    {
                        // With no property, or no validation attributes, an empty array is used so
                        // the StringLength lookup below yields null.
                        var validationAtts = pi == null ? null : pi.ValidationAttributes();
                        if (validationAtts == null) validationAtts = new ValidationAttribute[]{};
                        var maxLen = validationAtts.OfType<StringLengthAttribute>().FirstOrDefault();
                        // StringLength(200) gives "(200)". StringLength(10000), or no StringLength
                        // attribute, falls through to "(7999)".
                        if (maxLen != null && maxLen.MaximumLength < 8000)
                        {
                            colDef += $"({maxLen.MaximumLength}) NOT NULL";
                        }
                        else
                        {
                            colDef += "(7999) NOT NULL";
                        }
                    }
                    break;
                case SqlDbType.Binary:
                    colDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                case SqlDbType.VarBinary:
                    colDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                case SqlDbType.SmallDateTime:
                    colDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                case SqlDbType.TinyInt:
                    colDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                case SqlDbType.Decimal:
                    // Decimal is written as NUMERIC with the attribute's precision and scale, for
                    // example Precision 18 and Scale 2 give "[NUMERIC](18, 2) NOT NULL".
                    colDef += $"[NUMERIC]({ca.Precision}, {ca.Scale}) NOT NULL";
                    break;
                case SqlDbType.DateTime:
                    colDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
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
                    colDef += "[" + ca.Type.ToString().ToLower() + "] NOT NULL";
                    break;
                default:
                    // Every named SqlDbType member is listed above, so only a value outside the
                    // enum, such as a cast integer, gets here; the type's text is used as the
                    // exception's parameter name.
                    throw new ArgumentOutOfRangeException(ca.Type.ToString());
            }
            return colDef;
        }

        /// <summary>
        /// Like EnsureSchemaExists, returns a constant select that drops nothing.
        /// </summary>
        public static string EnsureSchemaDropped(string schemaName)
        {
            return "SELECT 1";
        }

        public static string RetrieveEntities(IEntityDBInitializer entityInitializer, bool byKey = false,
            IEnumerable<ICustomColumn> customColumns = null, IEnumerable<Type> excludeAttributeTypes = null)
        {
            var columnAttributes = entityInitializer.ColumnAttributes;
            var keyPair = entityInitializer.KeyPair;
            var baseType = entityInitializer.BaseInitializer;
            var ta = entityInitializer.Table;
            
            var select = BuildCommaDelimetedSelectList(entityInitializer, byKey, customColumns, excludeAttributeTypes);

            var from = BuildEntityFromAndJoins(entityInitializer, byKey);

            if (byKey)
            {
                from += "WHERE [" + TableKey(ta) + "].[" + entityInitializer.KeyPair.Value.Name + "]=@" +
                        entityInitializer.KeyPair.Value.Name + System.Environment.NewLine;
            }

            var script = "SELECT " + select + " " + from;
            // SelectWhereClause is appended verbatim after the FROM and joins, or after the key
            // WHERE when byKey is set, with no separator or keyword added.
            if (entityInitializer.TableInitAttribute != null && !entityInitializer.TableInitAttribute.SelectWhereClause.IsNullOrEmpty())
            {
                script += entityInitializer.TableInitAttribute.SelectWhereClause;
            }
            return script;
        }

        /// <summary>
        /// Emits FROM for the entity's table plus one INNER JOIN per ancestor, walking
        /// BaseInitializer links until one is null. For example, Manager : Employee : Person joins
        /// Employee on Manager's key and then Person on Employee's key. byKey is not read.
        /// </summary>
        public static string BuildEntityFromAndJoins(IEntityDBInitializer entityInitializer, bool byKey)
        {
            var ta = entityInitializer.Table;
            var from = "FROM [" + TableKey(ta) + "]" + System.Environment.NewLine;
            if (entityInitializer.HasBaseTypeTables)
            {
                var baseInitializer = entityInitializer.BaseInitializer;
                var derivedInitializer = entityInitializer;
                while (baseInitializer != null)
                {
                    from += JoinWithBaseType(derivedInitializer) + System.Environment.NewLine;
                    derivedInitializer = baseInitializer;
                    baseInitializer = baseInitializer.BaseInitializer;
                }
            }
            return from;
        }

        /// <summary>
        /// Collects "[Table].[Column] AS [Column]" for every initializer ForInheritanceChain
        /// visits, qualifying each column with the table of the initializer it was found on.
        /// </summary>
        public static string BuildCommaDelimetedSelectList(IEntityDBInitializer entityInitializer, bool byKey,
            IEnumerable<ICustomColumn> customColumns = null, IEnumerable<Type> excludeAttributeTypes = null)
        {
            var cdl = "";
            // Shared across the whole chain walk; List.Contains compares ColumnAttribute instances
            // with Equals, so a column met again on a later initializer keeps its first table
            // qualifier.
            var addedColumns = new List<ColumnAttribute>();
            entityInitializer.ForInheritanceChain((initializer =>
            {
                var ta = initializer.Table;
                var columnAttributes = initializer.ColumnAttributes;

                foreach (var columnAttribute in columnAttributes)
                {
                    var pi = columnAttribute.Key;
                    var ca = columnAttribute.Value;
                    var add = true;
                    // A property carrying any one of the given attribute types is dropped from the
                    // list. The inner loop stops at the first match.
                    if (excludeAttributeTypes != null)
                    {
                        foreach (var excludeAttributeType in excludeAttributeTypes)
                        {
                            if (columnAttribute.Key.GetCustomAttribute(excludeAttributeType) != null)
                            {
                                add = false;
                            }
                            if (!add) break;
                        }
                    }
                    if (!add) continue;
                    if (!addedColumns.Contains(ca))
                    {
                        addedColumns.Add(ca);
                        cdl += "[" + TableKey(ta) + "].[" + ca.Name + "] AS [" + ca.Name + "], ";
                    }
                }
                foreach (var relationshipResolver in initializer.RelationshipResolvers)
                {
                    if (relationshipResolver.RelData.HasForeignColumnsInHostTable)
                    {
                        // Relationship columns are qualified with the relationship's host table,
                        // which need not be the initializer currently being visited.
                        var hostInitializer = relationshipResolver.InputData.HostInitializer;
                        foreach (var col in relationshipResolver.RelData.RelationshipColumns)
                        {
                            if (!addedColumns.Contains(col))
                            {
                                addedColumns.Add(col);
                                var foreignKeyCol = "[" + TableKey(hostInitializer.Table) + "].[" + col.Name + "] AS [" +
                                                    col.Name + "], ";
                                cdl += foreignKeyCol;
                            }
                        }
                    }
                }
            }));
            // Custom columns are not de-duplicated and are always qualified with the entity's own
            // table, never a base table.
            if (customColumns != null)
            {
                foreach (var customColumn in customColumns)
                {
                    cdl += "[" + TableKey(entityInitializer.Table) + "].[" + customColumn.Name + "] AS [" + customColumn.Name + "], ";
                }
            }
            cdl = cdl.Trim(',', ' ');
            return cdl;
        }

        /// <summary>
        /// Joins the entity's direct base table on base key = derived key. BaseInitializer must be
        /// non-null, since its Table and KeyPair are read without a check.
        /// </summary>
        static string JoinWithBaseType(IEntityDBInitializer entityInitializer)
        {
            var ta = entityInitializer.Table;
            var baseTa = entityInitializer.BaseInitializer.Table;
            var ida = entityInitializer.KeyPair.Value;
            var baseIda = entityInitializer.BaseInitializer.KeyPair.Value;
            var inject =
                $"INNER JOIN [{TableKey(baseTa)}] ON [{TableKey(baseTa)}].[{baseIda.Name}] = [{TableKey(ta)}].[{ida.Name}]";
            return inject;
        }

        public static string UpdateEntity(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> customColumns = null)
        {
            var ta = entityInitializer.Table;
            var columnAttributes = entityInitializer.ColumnAttributes;
            var keyPair = entityInitializer.KeyPair;
            var baseType = entityInitializer.BaseInitializer;

            var set = "";
            foreach (var columnAttribute in columnAttributes)
            {
                if (columnAttribute.Key.Name == keyPair.Key.Name) continue;
                var pi = columnAttribute.Key;
                var ca = columnAttribute.Value;
                // Columns whose Update flag is false are never written by the UPDATE.
                if (!ca.Update) continue;
                set += "[" + ca.Name + "]=@" + ca.Name + ", ";
            }
            foreach (var relationshipResolver in entityInitializer.RelationshipResolvers.Where((f) => f.RelData.HasForeignColumnsInHostTable))
            {
                foreach (var col in relationshipResolver.RelData.RelationshipColumns)
                {
                    set += "[" + col.Name + "]=@" + col.Name + ", ";
                }
            }
            if (customColumns != null)
            {
                foreach (var customColumn in customColumns)
                {
                    set += "[" + customColumn.Name + "]=@" + customColumn.Name + ", ";
                }
            }

            set = set.Trim(',', ' ');
            var script = "";
            if (entityInitializer.HasBaseTypeTables)
            {
                script = UpdateEntity(baseType) + System.Environment.NewLine;
            }
            // When nothing is left to set, for example a derived table holding only its key, no
            // UPDATE is emitted for this table and the script holds only the base statements.
            if (!set.Trim().IsNullOrEmpty())
                script += "UPDATE [" + TableKey(ta) + "] SET " + set +
                          " WHERE [" + TableKey(ta.Schema, ta.Name) + "].[" + keyPair.Value.Name + "]=@" + keyPair.Value.Name +
                          ";";
            return script;
        }

        public static string DeleteEntity(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> cols = null)
        {
            // A read-only table gets an empty script, so running it deletes nothing. The cols
            // argument is not used.
            if (entityInitializer.TableInitAttribute != null && entityInitializer.TableInitAttribute.ReadDataOnly)
            {
                return string.Empty;
            }
            var script = "";
            // The lambda receives the text built so far and returns it extended; the final
            // accumulated string becomes the script.
            script = entityInitializer.ForInheritanceChain<string>((initializer, del) =>
            {
                var ta = initializer.Table;
                var keyPair = initializer.KeyPair;

                del += " DELETE FROM [" + TableKey(ta) + "] WHERE [" + keyPair.Value.Name + "]=@" + keyPair.Value.Name +
                     ";" + System.Environment.NewLine;
                return del;
            }, script);

            return script;
        }

        /// <summary>
        /// IF EXISTS makes dropping a table that is missing a no-op rather than an error.
        /// </summary>
        public static string DropTable(TableAttribute tableAttribute)
        {
            return "DROP TABLE IF EXISTS [" + TableKey(tableAttribute) + "];";
        }

        /// <summary>
        /// Builds the constraint name and returns it through keyName, along with an ALTER TABLE ...
        /// ADD CONSTRAINT script and, through dropScript, a conditional drop.
        /// </summary>
        public static string CreateForeignKey(TableAttribute referencingTable, ColumnAttribute constrainedColumn,
            TableAttribute referencedTable, ColumnAttribute referencedColumn,
            bool cascade, out string dropScript, out string keyName)
        {
            // For example, dbo.Order.CustomerID referencing dbo.Customer.ID gives
            // "FK_dbo_Order_CustomerID_References_dbo_Customer_ID". A null schema drops that part,
            // giving "FK_Order_...".
            keyName = "FK_" + TableKey(referencingTable.Schema, referencingTable.Name, "_") + "_" + constrainedColumn.Name + "_References_"
                      + TableKey(referencedTable.Schema, referencedTable.Name, "_") + "_" + referencedColumn.Name;
            // Names longer than 128 characters are cut to their first 128, so two long names with
            // the same prefix can produce the same key name.
            if (keyName.Length > 128)
            {
                keyName = keyName.Substring(0, 128);
            }
            // Looks the key up by name in the sys.foreign_keys catalog view, under the referencing
            // table's schema and its parent table, and drops the constraint only if the lookup
            // finds it.
            dropScript = "IF EXISTS (SELECT * FROM sys.foreign_keys \r\n" +
                         "                              WHERE object_id = OBJECT_ID(N'" + TableKey(referencingTable.Schema, keyName) + "')\r\n" +
                         "                              AND parent_object_id = OBJECT_ID(N'" + TableKey(referencingTable) + "'))\r\n" +
                         "                             ALTER TABLE [" + TableKey(referencingTable) + "] DROP CONSTRAINT [" + keyName + "];";
            var script = "ALTER TABLE [" + TableKey(referencingTable) + "]\r\n" +
                         "               ADD CONSTRAINT [" + keyName + "] FOREIGN KEY (" + constrainedColumn.Name + ")\r\n" +
                         "                   REFERENCES " + TableKey(referencedTable) + " (" + referencedColumn.Name + ")" + System.Environment.NewLine;
            // With cascade, deleting or re-keying a referenced row propagates to the referencing
            // rows.
            if (cascade)
            {
                script += "ON DELETE CASCADE\r\n" +
                          "                            ON UPDATE CASCADE;";
            }
            else
            {
                script += ";";
            }
            return script;
        }

        /// <summary>
        /// Selects the entity's columns across its inheritance chain, plus the junction table's
        /// primary and foreign columns, inner-joined where the junction's foreign column equals the
        /// entity's key. DISTINCT collapses repeated rows. Unlike the select list, columns carry no
        /// AS alias.
        /// </summary>
        public static string RetrieveForeignJunction(IEntityDBInitializer entityInitializer,
            JunctionTableDefinition junction)
        {
            var columnAttributes = entityInitializer.ColumnAttributes;
            var keyPair = entityInitializer.KeyPair;
            var baseType = entityInitializer.BaseInitializer;
            var ta = entityInitializer.Table;

            var commaList = "";
            var addedColumns = new List<ColumnAttribute>();
            commaList = entityInitializer.ForInheritanceChain<string>((initializer, columnList) =>
            {
                var ta2 = initializer.Table;
                var columnAttributes2 = initializer.ColumnAttributes;
                foreach (var columnAttribute in columnAttributes2)
                {
                    var pi = columnAttribute.Key;
                    var ca = columnAttribute.Value;
                    if (!addedColumns.Contains(ca))
                    {
                        addedColumns.Add(ca);
                        columnList += "[" + TableKey(ta2) + "].[" + ca.Name + "], ";
                    }
                }
                return columnList;
            }, commaList);
            // Only the entity's own relationship resolvers are read here, not those of its base
            // initializers. Columns already taken from the chain are skipped.
            foreach (var eri in entityInitializer.RelationshipResolvers)
            {
                if (eri.RelData.HasForeignColumnsInHostTable)
                {
                    foreach (var col in eri.RelData.RelationshipColumns)
                    {
                        var hostInitializer = eri.InputData.HostInitializer;
                        if (!addedColumns.Contains(col))
                        {
                            addedColumns.Add(col);
                            commaList += "[" + TableKey(hostInitializer.Table) + "] .[" + col.Name + "], ";
                        }
                    }
                }
            }
            // The junction's two columns are appended without a de-duplication check.
            commaList += "[" + TableKey(junction.Table) + "] .[" + junction.PrimaryColumn.Name + "], ";
            commaList += "[" + TableKey(junction.Table) + "] .[" + junction.ForeignColumn.Name + "], ";

            commaList = commaList.Trim(',', ' ');
            var from = "FROM [" + TableKey(ta) + "]" + System.Environment.NewLine;
            if (entityInitializer.HasBaseTypeTables)
            {
                var baseInitializer = entityInitializer.BaseInitializer;
                var derivedInitializer = entityInitializer;
                while (baseInitializer != null)
                {
                    from += JoinWithBaseType(derivedInitializer) + System.Environment.NewLine;
                    derivedInitializer = baseInitializer;
                    baseInitializer = baseInitializer.BaseInitializer;
                }
            }
            from += "INNER JOIN [" + TableKey(junction.Table) + "] ON [" + TableKey(junction.Table) + "].[" +
                    junction.ForeignColumn.Name + "] = [" + TableKey(ta) + "].[" + entityInitializer.KeyPair.Value.Name + "]";

            var script = "SELECT DISTINCT " + commaList + " " + from;

            return script;
        }

        /// <summary>
        /// The keyed form of RetrieveEntities, with no attribute exclusions; the caller must bind
        /// the key parameter.
        /// </summary>
        public static string RetrieveByID(IEntityDBInitializer entityInitializer, IEnumerable<ICustomColumn> customColumns = null)
        {
            var byKey = true;
            return RetrieveEntities(entityInitializer, byKey, customColumns);
        }

        /// <summary>
        /// Searches depth-first through relationship resolvers, starting from parentInitializer's
        /// inheritance chain, for a path that reaches initializer. It returns only the base-type
        /// joins recorded during the search, one per line, and an empty string when both arguments
        /// are the same.
        /// </summary>
        public static string JoinTables(IEntityDBInitializer parentInitializer, IEntityDBInitializer initializer)
        {
            if (parentInitializer == initializer) return string.Empty;
            var inheritanceJoins = new List<string>();
            var join = "";
            var relationshipsBetween = new List<IRelationshipResolver>();
            // The visited resolvers and entities stop the recursive search from looping through
            // cyclic relationships.
            var traversed = new List<IRelationshipResolver>();
            var traversedEntities = new List<IEntityDBInitializer>();
            Func<IEntityDBInitializer, IRelationshipResolver, IRelationshipResolver> pathFinder = null;
            // Used as the ForInheritanceChain callback with a null seed. The accumulator is
            // returned unchanged unless a resolver leads to the target, either directly or through
            // the foreign side's own chain, in which case that resolver is returned and the loop
            // stops.
            pathFinder = (IEntityDBInitializer dbInitializer, IRelationshipResolver rel) =>
            {
                // Inheritance joins are recorded for every entity the search visits, including
                // entities on branches that do not lead to the target.
                if (dbInitializer.HasBaseTypeTables)
                {
                    inheritanceJoins.Add(JoinWithBaseType(dbInitializer));
                    traversedEntities.Add(dbInitializer);
                }
                foreach (var relationshipResolver in dbInitializer.RelationshipResolvers)
                {
                    if (!traversed.Contains(relationshipResolver) && !traversedEntities.Contains(relationshipResolver.ForeignInitializer))
                    {
                        traversed.Add(relationshipResolver);
                        var foreignInitInheritanceMatch = relationshipResolver.ForeignInitializer.ForInheritanceChain<IRelationshipResolver>(pathFinder, null);
                        if (relationshipResolver.ForeignInitializer == initializer || foreignInitInheritanceMatch != null)
                        {
                            relationshipsBetween.Add(relationshipResolver);
                            rel = relationshipResolver;
                            break;
                        }
                    }
                }
                return rel;
            };
            var path = parentInitializer.ForInheritanceChain<IRelationshipResolver>(pathFinder, null);
            // A null result means no relationship path exists, which is reported as an
            // initialization error for the parent type.
            if (path == null)
            {
                throw new DALInitializationException("Relationship path between EntityDBInitializers could not be found", parentInitializer.Type);
            }
            foreach (var inheritanceJoin in inheritanceJoins)
            {
                join += inheritanceJoin + System.Environment.NewLine;
            }
            relationshipsBetween.Reverse();
            var smallestHashSet = new HashSet<IRelationshipResolver>(relationshipsBetween);
            return join;
        }

        /// <summary>
        /// Counts every row of the table, with no filter.
        /// </summary>
        public static string Count(TableAttribute entityInitializerTable)
        {
            return "SELECT COUNT(*) FROM [" + TableKey(entityInitializerTable) + "]";
        }

    }
}
