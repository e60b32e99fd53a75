// Stands in for SQL Server: schema statements (tables, columns, constraints, indexes, views,
// stored procedures) as SQLite schema, and bulk load (INSERT BULK and its rows).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using SQLitePCL;

namespace SqlServerStandIn
{
   internal sealed partial class Session
   {
      // Each column is written on its own line; this comment marks the end of the columns, so that
      // a column added later goes before the table's constraints.
      private const string EndOfColumns = "/*standin:end-of-columns*/";
      // An identity column is SQLite's INTEGER PRIMARY KEY; this comment after it keeps the declared type.
      private const string IdentityType = "standin:identity ";

      private static string Text(TSqlFragment f) =>
         string.Concat(Enumerable.Range(f.FirstTokenIndex, f.LastTokenIndex - f.FirstTokenIndex + 1).Select(i => f.ScriptTokenStream[i].Text));

      private static bool IsText(string decl) => TypeMap.Parse(decl).Sql == SqlType.NVarChar;

      private string ColumnText(ColumnDefinition cd, Emitter em, string physical, bool temp, bool allowIdentity, List<string> record)
      {
         string name = cd.ColumnIdentifier.Value;
         if (cd.ComputedColumnExpression != null)
            return Names.Quote(name) + " AS (" + em.Expr(cd.ComputedColumnExpression) + ")";
         string decl = cd.DataType != null ? Emitter.TypeText(cd.DataType) : "sql_variant";
         if (cd.IdentityOptions != null && allowIdentity)
            return Names.Quote(name) + " INTEGER PRIMARY KEY AUTOINCREMENT /*" + IdentityType + decl + "*/";
         var sb = new StringBuilder(Names.Quote(name) + " " + decl);
         foreach (var c in cd.Constraints)
         {
            switch (c)
            {
               case NullableConstraintDefinition n: if (!n.Nullable) sb.Append(" NOT NULL"); break;
               case UniqueConstraintDefinition u when u.Columns.Count > 0: break; // a table constraint: see TableConstraints
               case UniqueConstraintDefinition u:
                  sb.Append(u.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE");
                  // Unnamed column PRIMARY KEY, UNIQUE and CHECK constraints get no record, so
                  // DROP CONSTRAINT cannot find them. SQL Server gives every constraint a
                  // generated name.
                  if (c.ConstraintIdentifier != null && !temp) record.Add(Record(c.ConstraintIdentifier.Value, u.IsPrimaryKey ? "PK" : "UQ", physical, name, null, null, null, 0));
                  break;
               case ForeignKeyConstraintDefinition fk:
                  {
                     string refTable = Names.Physical(fk.ReferenceTableName.SchemaIdentifier?.Value, fk.ReferenceTableName.BaseIdentifier.Value);
                     string refCol = fk.ReferencedTableColumns.Count > 0 ? fk.ReferencedTableColumns[0].Value : null;
                     sb.Append(" REFERENCES " + Names.Quote(refTable) + (refCol != null ? "(" + Names.Quote(refCol) + ")" : "") + Actions(fk));
                     if (!temp) record.Add(Record(c.ConstraintIdentifier?.Value ?? AutoName("FK", physical, name), "F", physical, name, refTable, refCol, null, fk.DeleteAction == DeleteUpdateAction.Cascade ? 1 : 0));
                     break;
                  }
               case CheckConstraintDefinition ck:
                  sb.Append(" CHECK (" + em.Bool(ck.CheckCondition) + ")");
                  if (c.ConstraintIdentifier != null && !temp) record.Add(Record(c.ConstraintIdentifier.Value, "C", physical, name, null, null, Text(ck.CheckCondition), 0));
                  break;
            }
         }
         if (cd.DefaultConstraint != null)
         {
            sb.Append(" DEFAULT (" + em.Expr(cd.DefaultConstraint.Expression) + ")");
            if (!temp)
               record.Add(Record(cd.DefaultConstraint.ConstraintIdentifier?.Value ?? AutoName("DF", physical, name), "D", physical, name, null, null,
                                 "(" + Text(cd.DefaultConstraint.Expression) + ")", 0));
         }
         if (IsText(decl)) sb.Append(" COLLATE NOCASE");
         return sb.ToString();
      }

      /// <summary>The table's constraints, with a key written after a column without its comma (ScriptDom gives it to that column, with its own column list).</summary>
      private static IEnumerable<ConstraintDefinition> TableConstraints(TableDefinition def) =>
         def.TableConstraints.Concat(def.ColumnDefinitions.SelectMany(c => c.Constraints).OfType<UniqueConstraintDefinition>().Where(u => u.Columns.Count > 0));

      private static string AutoName(string prefix, string table, string column) =>
         prefix + "__" + Names.BaseName(table) + "__" + column + "__" + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();

      private static string Actions(ForeignKeyConstraintDefinition fk)
      {
         string A(DeleteUpdateAction a) => a == DeleteUpdateAction.Cascade ? "CASCADE" : a == DeleteUpdateAction.SetNull ? "SET NULL" : a == DeleteUpdateAction.SetDefault ? "SET DEFAULT" : null;
         string s = "";
         if (A(fk.DeleteAction) != null) s += " ON DELETE " + A(fk.DeleteAction);
         if (A(fk.UpdateAction) != null) s += " ON UPDATE " + A(fk.UpdateAction);
         return s;
      }

      private string Record(string name, string type, string table, string column, string refTable, string refColumn, string definition, int onDelete)
      {
         Run("INSERT OR REPLACE INTO main.standin_constraints (name, type, table_name, column_name, ref_table, ref_column, definition, on_delete) VALUES (@b0, @b1, @b2, @b3, @b4, @b5, @b6, @b7)",
             new Dictionary<string, object> { ["@b0"] = name, ["@b1"] = type, ["@b2"] = table, ["@b3"] = column, ["@b4"] = refTable, ["@b5"] = refColumn, ["@b6"] = definition, ["@b7"] = (long)onDelete });
         return name;
      }

      private string TableConstraintText(ConstraintDefinition c, Emitter em, string physical, bool temp, string identityColumn, List<string> record, out string extraIndex)
      {
         extraIndex = null;
         string named = c.ConstraintIdentifier != null ? "CONSTRAINT " + Names.Quote(c.ConstraintIdentifier.Value) + " " : "";
         switch (c)
         {
            case UniqueConstraintDefinition u:
               {
                  var cols = u.Columns.Select(x => x.Column.MultiPartIdentifier.Identifiers.Last().Value).ToList();
                  if (c.ConstraintIdentifier != null && !temp) Record(c.ConstraintIdentifier.Value, u.IsPrimaryKey ? "PK" : "UQ", physical, cols[0], null, null, null, 0);
                  if (u.IsPrimaryKey && identityColumn != null && cols.Count == 1 && cols[0].Equals(identityColumn, StringComparison.OrdinalIgnoreCase))
                     return null;
                  string list = "(" + string.Join(", ", cols.Select(Names.Quote)) + ")";
                  // SQL Server makes these columns the primary key, which also makes them NOT
                  // NULL. Here the identity column already holds SQLite's primary key, so the key
                  // is only UNIQUE and NULLs pass.
                  if (u.IsPrimaryKey && identityColumn != null) return named + "UNIQUE " + list;
                  return named + (u.IsPrimaryKey ? "PRIMARY KEY " : "UNIQUE ") + list;
               }
            case ForeignKeyConstraintDefinition fk:
               {
                  string refTable = Names.Physical(fk.ReferenceTableName.SchemaIdentifier?.Value, fk.ReferenceTableName.BaseIdentifier.Value);
                  var cols = fk.Columns.Select(x => x.Value).ToList();
                  var refCols = fk.ReferencedTableColumns.Select(x => x.Value).ToList();
                  string name = c.ConstraintIdentifier?.Value ?? AutoName("FK", physical, cols[0]);
                  if (!temp) Record(name, "F", physical, cols[0], refTable, refCols.FirstOrDefault(), null, fk.DeleteAction == DeleteUpdateAction.Cascade ? 1 : 0);
                  return "CONSTRAINT " + Names.Quote(name) + " FOREIGN KEY (" + string.Join(", ", cols.Select(Names.Quote)) + ") REFERENCES " + Names.Quote(refTable)
                         + (refCols.Count > 0 ? " (" + string.Join(", ", refCols.Select(Names.Quote)) + ")" : "") + Actions(fk);
               }
            case CheckConstraintDefinition ck:
               if (c.ConstraintIdentifier != null && !temp) Record(c.ConstraintIdentifier.Value, "C", physical, null, null, null, Text(ck.CheckCondition), 0);
               return named + "CHECK (" + em.Bool(ck.CheckCondition) + ")";
            case DefaultConstraintDefinition df:
               if (!temp) Record(c.ConstraintIdentifier?.Value ?? AutoName("DF", physical, df.Column.Value), "D", physical, df.Column.Value, null, null, "(" + Text(df.Expression) + ")", 0);
               return null;
            default: throw Emitter.Unsupported(c);
         }
      }

      private void CreateTable(CreateTableStatement ct, Scope scope)
      {
         var em = new Emitter(this, scope) { Inline = true };
         string schema = ct.SchemaObjectName.SchemaIdentifier?.Value;
         string baseName = ct.SchemaObjectName.BaseIdentifier.Value;
         bool temp = baseName.StartsWith("#");
         string physical = Names.Physical(temp ? null : schema, baseName);
         if (!temp && schema != null && !schema.Equals("dbo", StringComparison.OrdinalIgnoreCase))
            Run("INSERT OR IGNORE INTO main.standin_schemas (name) VALUES (@b0)", new Dictionary<string, object> { ["@b0"] = schema });
         if (Scalar("SELECT 1 FROM " + (temp ? "temp" : "main") + ".sqlite_master WHERE name = @b0 COLLATE NOCASE", new Dictionary<string, object> { ["@b0"] = physical }) != null)
            throw new TsqlException(2714, "There is already an object named '" + baseName + "' in the database.", 16, 6);
         var def = ct.Definition;
         var identity = def.ColumnDefinitions.FirstOrDefault(c => c.IdentityOptions != null);
         var record = new List<string>();
         var cols = def.ColumnDefinitions.Select(c => ColumnText(c, em, physical, temp, c == identity, record)).ToList();
         var cons = new List<string>();
         foreach (var c in TableConstraints(def))
         {
            var t = TableConstraintText(c, em, physical, temp, identity?.ColumnIdentifier.Value, record, out _);
            if (t != null) cons.Add(t);
         }
         var sql = new StringBuilder("CREATE " + (temp ? "TEMP " : "") + "TABLE " + Names.Quote(physical) + " (\n  ");
         sql.Append(string.Join(",\n  ", cols)).Append(" " + EndOfColumns);
         foreach (var c in cons) sql.Append(",\n  " + c);
         sql.Append("\n)");
         Raw.Exec(Db, sql.ToString());
         if (identity?.IdentityOptions?.IdentitySeed != null)
         {
            // Only the seed is kept, and the increment is ignored, so values always step by 1. SQL
            // Server honours IDENTITY(seed, increment).
            long seed = Values.ToLong(Evaluate(identity.IdentityOptions.IdentitySeed, scope));
            if (seed != 1)
               Run("INSERT INTO " + (temp ? "temp" : "main") + ".sqlite_sequence (name, seq) VALUES (@b0, @b1)", new Dictionary<string, object> { ["@b0"] = physical, ["@b1"] = seed - 1 });
         }
         // Indexes declared inside CREATE TABLE ignore the sort order and always ascend here.
         // CREATE INDEX below keeps DESC, as SQL Server does in both places.
         foreach (var ix in def.Indexes)
            Raw.Exec(Db, "CREATE " + (ix.Unique ? "UNIQUE " : "") + "INDEX " + Names.Quote(physical + "." + ix.Name.Value) + " ON " + Names.Quote(physical)
                         + " (" + string.Join(", ", ix.Columns.Select(c => Names.Quote(c.Column.MultiPartIdentifier.Identifiers.Last().Value))) + ")");
         _columnCache.Clear();
         StatementDone(scope, -1);
      }

      /// <summary>Changes a table's stored CREATE TABLE text (for what SQLite's ALTER TABLE can't do).</summary>
      private void RewriteSchema(string physical, Func<string, string> change)
      {
         var sql = Scalar("SELECT sql FROM main.sqlite_master WHERE type = 'table' AND name = @b0 COLLATE NOCASE", new Dictionary<string, object> { ["@b0"] = physical }) as string;
         if (sql == null) throw new TsqlException(4902, "Cannot find the object \"" + physical + "\" because it does not exist or you do not have permissions.");
         string updated = change(sql);
         if (updated == null) throw new TsqlException(40521, "The SQL Server stand-in cannot change the table \"" + physical + "\" this way.");
         long version = Values.ToLong(Scalar("PRAGMA schema_version", null));
         Raw.Exec(Db, "PRAGMA writable_schema=ON");
         try
         {
            Run("UPDATE main.sqlite_master SET sql = @b0 WHERE type = 'table' AND name = @b1 COLLATE NOCASE", new Dictionary<string, object> { ["@b0"] = updated, ["@b1"] = physical });
            Raw.Exec(Db, "PRAGMA schema_version=" + (version + 1));
         }
         finally { Raw.Exec(Db, "PRAGMA writable_schema=OFF"); }
         _columnCache.Clear();
      }

      private void AlterTableAdd(AlterTableAddTableElementStatement at, Scope scope)
      {
         var em = new Emitter(this, scope) { Inline = true };
         string physical = Names.Physical(at.SchemaObjectName.SchemaIdentifier?.Value, at.SchemaObjectName.BaseIdentifier.Value);
         var record = new List<string>();
         foreach (var cd in at.Definition.ColumnDefinitions)
         {
            if (ColumnTypes(physical).ContainsKey(cd.ColumnIdentifier.Value))
               throw new TsqlException(2705, "Column names in each table must be unique. Column name '" + cd.ColumnIdentifier.Value + "' in table '" + physical + "' is specified more than once.");
            string text = ColumnText(cd, em, physical, false, false, record);
            bool notNull = cd.Constraints.OfType<NullableConstraintDefinition>().Any(n => !n.Nullable);
            bool hasRows = Scalar("SELECT 1 FROM " + Names.Quote(physical) + " LIMIT 1", null) != null;
            if (notNull && cd.DefaultConstraint == null && hasRows)
               throw new TsqlException(4901, "ALTER TABLE only allows columns to be added that can contain nulls, or have a DEFAULT definition specified.");
            RewriteSchema(physical, sql =>
            {
               int i = sql.IndexOf(EndOfColumns, StringComparison.Ordinal);
               if (i >= 0) return sql.Substring(0, i) + ",\n  " + text + " " + sql.Substring(i);
               int close = sql.LastIndexOf(')');
               return close < 0 ? null : sql.Substring(0, close) + ", " + text + sql.Substring(close);
            });
            // Existing rows get the default when the column is NOT NULL (or WITH VALUES), as SQL Server does.
            if (cd.DefaultConstraint != null && hasRows && (notNull || cd.DefaultConstraint.WithValues))
            {
               var e2 = new Emitter(this, scope);
               Run("UPDATE " + Names.Quote(physical) + " SET " + Names.Quote(cd.ColumnIdentifier.Value) + " = " + e2.Expr(cd.DefaultConstraint.Expression), e2.Binds);
            }
         }
         foreach (var c in at.Definition.TableConstraints)
         {
            string text = TableConstraintText(c, em, physical, false, null, record, out _);
            if (c is DefaultConstraintDefinition df)
            {
               string expr = em.Expr(df.Expression);
               RewriteSchema(physical, sql => SetColumnDefault(sql, df.Column.Value, expr));
               continue;
            }
            if (text == null) continue;
            if (c is UniqueConstraintDefinition u)
            {
               // A key added by ALTER TABLE becomes only a unique index, so NULLs are allowed. SQL
               // Server requires the columns of a primary key to be NOT NULL.
               string ixName = c.ConstraintIdentifier?.Value ?? AutoName(u.IsPrimaryKey ? "PK" : "UQ", physical, "");
               Raw.Exec(Db, "CREATE UNIQUE INDEX " + Names.Quote(physical + "." + ixName) + " ON " + Names.Quote(physical)
                            + " (" + string.Join(", ", u.Columns.Select(x => Names.Quote(x.Column.MultiPartIdentifier.Identifiers.Last().Value))) + ")");
            }
            else
               RewriteSchema(physical, sql =>
               {
                  int close = sql.LastIndexOf(')');
                  return close < 0 ? null : sql.Substring(0, close).TrimEnd() + ",\n  " + text + "\n" + sql.Substring(close);
               });
         }
         StatementDone(scope, -1);
      }

      private void AlterTableDrop(AlterTableDropTableElementStatement adt, Scope scope)
      {
         string physical = Names.Physical(adt.SchemaObjectName.SchemaIdentifier?.Value, adt.SchemaObjectName.BaseIdentifier.Value);
         foreach (var e in adt.AlterTableDropTableElements)
         {
            string name = e.Name.Value;
            if (e.TableElementType == TableElementType.Column)
            {
               if (!ColumnTypes(physical).ContainsKey(name))
               {
                  if (e.IsIfExists) continue;
                  throw new TsqlException(4924, "ALTER TABLE DROP COLUMN failed because column '" + name + "' does not exist in table '" + physical + "'.");
               }
               Raw.Exec(Db, "ALTER TABLE " + Names.Quote(physical) + " DROP COLUMN " + Names.Quote(name));
               Run("DELETE FROM main.standin_constraints WHERE table_name = @b0 AND column_name = @b1 AND type IN ('D', 'C')", new Dictionary<string, object> { ["@b0"] = physical, ["@b1"] = name });
               _columnCache.Clear();
            }
            else
            {
               var type = Scalar("SELECT type FROM main.standin_constraints WHERE name = @b0", new Dictionary<string, object> { ["@b0"] = name }) as string;
               if (type == null)
               {
                  if (e.IsIfExists) continue;
                  throw new TsqlException(3728, "'" + name + "' is not a constraint.", 16, 1);
               }
               _lastDroppedColumn = Scalar("SELECT column_name FROM main.standin_constraints WHERE name = @b0", new Dictionary<string, object> { ["@b0"] = name }) as string;
               Run("DELETE FROM main.standin_constraints WHERE name = @b0", new Dictionary<string, object> { ["@b0"] = name });
               if (type == "F" || type == "C")
               {
                  var rx = new Regex(@",\s*CONSTRAINT " + Regex.Escape(Names.Quote(name)) + @" [^\n]*", RegexOptions.IgnoreCase);
                  RewriteSchema(physical, sql => rx.Replace(sql, ""));
               }
               else if (type == "PK" || type == "UQ")
                  Raw.Exec(Db, "DROP INDEX IF EXISTS " + Names.Quote(physical + "." + name));
               else if (type == "D")
               {
                  // The column's DEFAULT clause goes with the constraint.
                  RewriteSchema(physical, sql => DropDefault(sql, _lastDroppedColumn));
               }
            }
         }
         StatementDone(scope, -1);
      }

      private string _lastDroppedColumn;

      private static string DropDefault(string sql, string column) => column == null ? sql : SetColumnDefault(sql, column, null);

      /// <summary>
      /// Sets (or with null removes) the DEFAULT clause in a column's line of the stored CREATE
      /// TABLE text; each column is on a line of its own there.
      /// </summary>
      private static string SetColumnDefault(string sql, string column, string expr)
      {
         var line = new Regex(@"(?m)^[ \t]*" + Regex.Escape(Names.Quote(column)) + @" [^\n]*$", RegexOptions.IgnoreCase).Match(sql);
         if (!line.Success) return null;
         string def = line.Value;
         int d = def.IndexOf(" DEFAULT (", StringComparison.Ordinal);
         if (d >= 0)
         {
            int depth = 0, i = d + " DEFAULT ".Length;
            for (; i < def.Length; i++)
            {
               if (def[i] == '(') depth++;
               else if (def[i] == ')' && --depth == 0) { i++; break; }
               else if (def[i] == '\'') { int j = def.IndexOf('\'', i + 1); i = j < 0 ? def.Length : j; }
            }
            def = def.Substring(0, d) + def.Substring(i);
         }
         if (expr != null)
         {
            int at = def.IndexOf(" COLLATE NOCASE", StringComparison.Ordinal);
            if (at < 0) at = def.IndexOf(" " + EndOfColumns, StringComparison.Ordinal);
            if (at < 0) at = def.TrimEnd().EndsWith(",") ? def.TrimEnd().Length - 1 : def.TrimEnd().Length;
            def = def.Substring(0, at) + " DEFAULT (" + expr + ")" + def.Substring(at);
         }
         return sql.Substring(0, line.Index) + def + sql.Substring(line.Index + line.Length);
      }

      private void AlterColumn(AlterTableAlterColumnStatement ac, Scope scope)
      {
         string physical = Names.Physical(ac.SchemaObjectName.SchemaIdentifier?.Value, ac.SchemaObjectName.BaseIdentifier.Value);
         string col = ac.ColumnIdentifier.Value;
         // ALTER COLUMN without a data type (ADD ROWGUIDCOL, ADD SPARSE and the like) is accepted
         // and changes nothing here, whereas SQL Server applies the option.
         if (ac.DataType == null) { StatementDone(scope, -1); return; }
         string decl = Emitter.TypeText(ac.DataType);
         bool notNull = ac.AlterTableAlterColumnOption == AlterTableAlterColumnOption.NoOptionDefined
                        && Text(ac).IndexOf("NOT NULL", StringComparison.OrdinalIgnoreCase) >= 0;
         var rx = new Regex(@"(?m)^(\s*)" + Regex.Escape(Names.Quote(col)) + @" [^\n]*?(,?\s*(/\*standin:end-of-columns\*/)?)$", RegexOptions.IgnoreCase);
         RewriteSchema(physical, sql =>
         {
            var m = rx.Match(sql);
            if (!m.Success) return null;
            string oldDef = m.Value;
            string dflt = Regex.Match(oldDef, @" DEFAULT \(.*\)(?= COLLATE| REFERENCES|,|\s*/\*|$)").Value;
            string def = m.Groups[1].Value + Names.Quote(col) + " " + decl + (notNull ? " NOT NULL" : "") + dflt + (IsText(decl) ? " COLLATE NOCASE" : "") + m.Groups[2].Value;
            return sql.Substring(0, m.Index) + def + sql.Substring(m.Index + m.Length);
         });
         StatementDone(scope, -1);
      }

      private void CreateIndex(CreateIndexStatement ci, Scope scope)
      {
         string baseName = ci.OnName.BaseIdentifier.Value;
         bool temp = baseName.StartsWith("#");
         string physical = Names.Physical(temp ? null : ci.OnName.SchemaIdentifier?.Value, baseName);
         string cols = string.Join(", ", ci.Columns.Select(c => Names.Quote(c.Column.MultiPartIdentifier.Identifiers.Last().Value) + (c.SortOrder == SortOrder.Descending ? " DESC" : "")));
         Raw.Exec(Db, "CREATE " + (ci.Unique ? "UNIQUE " : "") + "INDEX " + (temp ? "temp." : "") + Names.Quote(physical + "." + ci.Name.Value) + " ON " + Names.Quote(physical) + " (" + cols + ")");
         StatementDone(scope, -1);
      }

      private void CreateView(ViewStatementBody vs, Scope scope)
      {
         string physical = Names.Physical(vs.SchemaObjectName.SchemaIdentifier?.Value, vs.SchemaObjectName.BaseIdentifier.Value);
         var em = new Emitter(this, scope) { Inline = true };
         string query = em.Query(vs.SelectStatement.QueryExpression);
         bool exists = Scalar("SELECT 1 FROM main.sqlite_master WHERE type = 'view' AND name = @b0 COLLATE NOCASE", new Dictionary<string, object> { ["@b0"] = physical }) != null;
         if (vs is CreateViewStatement && exists) throw new TsqlException(2714, "There is already an object named '" + physical + "' in the database.", 16, 3);
         if (vs is AlterViewStatement && !exists) throw new TsqlException(208, "Invalid object name '" + physical + "'.", 16, 1);
         if (exists) Raw.Exec(Db, "DROP VIEW " + Names.Quote(physical));
         string cols = vs.Columns != null && vs.Columns.Count > 0 ? " (" + string.Join(", ", vs.Columns.Select(c => Names.Quote(c.Value))) + ")" : "";
         Raw.Exec(Db, "CREATE VIEW " + Names.Quote(physical) + cols + " AS " + query);
         _columnCache.Clear();
         StatementDone(scope, -1);
      }

      private void CreateProcedure(ProcedureStatementBody pb, Scope scope)
      {
         var n = pb.ProcedureReference.Name;
         string physical = Names.Physical(n.SchemaIdentifier?.Value, n.BaseIdentifier.Value);
         // Kept as CREATE PROCEDURE text, whichever of CREATE, ALTER or CREATE OR ALTER made it.
         int start = pb.FirstTokenIndex;
         while (start <= pb.LastTokenIndex && pb.ScriptTokenStream[start].TokenType != TSqlTokenType.Procedure) start++;
         string text = "CREATE " + string.Concat(Enumerable.Range(start, pb.LastTokenIndex - start + 1).Select(i => pb.ScriptTokenStream[i].Text));
         bool exists = Scalar("SELECT 1 FROM main.standin_procedures WHERE name = @b0", new Dictionary<string, object> { ["@b0"] = physical }) != null;
         if (pb is CreateProcedureStatement && exists) throw new TsqlException(2714, "There is already an object named '" + n.BaseIdentifier.Value + "' in the database.", 16, 3);
         if (pb is AlterProcedureStatement && !exists) throw new TsqlException(208, "Invalid object name '" + n.BaseIdentifier.Value + "'.", 16, 1);
         string now = DateTime.Now.ToString(Values.DateFormat);
         Run("INSERT INTO main.standin_procedures (name, definition, created, modified) VALUES (@b0, @b1, @b2, @b2) "
             + "ON CONFLICT(name) DO UPDATE SET definition = excluded.definition, modified = excluded.modified",
             new Dictionary<string, object> { ["@b0"] = physical, ["@b1"] = text, ["@b2"] = now });
         StatementDone(scope, -1);
      }

      private void DropObjects(DropObjectsStatement d, string kind, Scope scope)
      {
         foreach (var o in d.Objects)
         {
            string baseName = o.BaseIdentifier.Value;
            bool temp = baseName.StartsWith("#");
            string physical = Names.Physical(temp ? null : o.SchemaIdentifier?.Value, baseName);
            bool exists;
            if (kind == "procedure" || kind == "function")
               exists = Run("DELETE FROM main.standin_procedures WHERE name = @b0 AND (type = 'P') = @b1", new Dictionary<string, object> { ["@b0"] = physical, ["@b1"] = kind == "procedure" ? 1L : 0L }) > 0;
            else
            {
               exists = Scalar("SELECT 1 FROM " + (temp ? "temp" : "main") + ".sqlite_master WHERE type = @b1 AND name = @b0 COLLATE NOCASE",
                               new Dictionary<string, object> { ["@b0"] = physical, ["@b1"] = kind }) != null;
               if (exists)
               {
                  Raw.Exec(Db, "DROP " + kind.ToUpperInvariant() + " " + (temp ? "temp." : "") + Names.Quote(physical));
                  if (kind == "table" && !temp)
                     Run("DELETE FROM main.standin_constraints WHERE table_name = @b0", new Dictionary<string, object> { ["@b0"] = physical });
               }
            }
            if (!exists && !d.IsIfExists)
               throw new TsqlException(3701, "Cannot drop the " + kind + " '" + baseName + "', because it does not exist or you do not have permission.", 11, 5);
         }
         _columnCache.Clear();
         StatementDone(scope, -1);
      }

      // ------------------------------------------------------------ bulk load

      private string _bulkTable;
      private List<string> _bulkColumns;

      private static readonly Regex InsertBulk = new Regex(@"^\s*insert\s+bulk\s+(?<table>(\[[^\]]*\]|[^\s(\[]+)(\.(\[[^\]]*\]|[^\s(\[.]+))*)\s*(\((?<cols>.*)\))?", RegexOptions.IgnoreCase | RegexOptions.Singleline);

      /// <summary>INSERT BULK table (columns): remembers where the rows that follow go.</summary>
      public void PrepareBulk(string sql, TdsWriter w)
      {
         _w = w;
         var m = InsertBulk.Match(sql);
         if (!m.Success)
         {
            w.Message(true, 102, 1, 15, "Incorrect syntax near 'bulk'.", _server.Name, "", 1);
            w.Done(TdsWriter.DONE, -1, error: true);
            return;
         }
         _bulkTable = Names.PhysicalFromText(m.Groups["table"].Value);
         _bulkColumns = new List<string>();
         if (m.Groups["cols"].Success)
            foreach (Match c in Regex.Matches(m.Groups["cols"].Value, @"(?:^|,)\s*(\[(?:[^\]]|\]\])*\]|[^\s,]+)"))
               _bulkColumns.Add(Names.Split(c.Groups[1].Value)[0]);
         w.Done(TdsWriter.DONE, -1);
      }

      /// <summary>The rows of a bulk load: column metadata, then one ROW token per row.</summary>
      public void ExecuteBulk(byte[] msg, TdsWriter w)
      {
         _w = w;
         var scope = new Scope();
         try
         {
            if (_bulkTable == null) throw new TsqlException(4804, "While reading current row from host, a premature end-of-message was encountered.");
            var r = new BinaryReader(new MemoryStream(msg), Encoding.Unicode);
            if (r.ReadByte() != 0x81) throw new TsqlException(4804, "Bulk load data did not start with column metadata.");
            int count = r.ReadUInt16();
            var types = new List<TypeInfo>();
            var names = new List<string>();
            for (int i = 0; i < count; i++)
            {
               r.ReadUInt32(); r.ReadUInt16();
               var ti = TdsReader.ReadTypeInfo(r);
               if (ti.Tds == 0x22 || ti.Tds == 0x23 || ti.Tds == 0x63) r.ReadBytes(r.ReadUInt16() * 2);
               types.Add(ti);
               names.Add(Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2)));
            }
            var cols = names.Select((n, i) => string.IsNullOrEmpty(n) && i < _bulkColumns.Count ? _bulkColumns[i] : n).ToList();
            string sql = "INSERT INTO " + Names.Quote(_bulkTable) + " (" + string.Join(", ", cols.Select(Names.Quote)) + ") VALUES ("
                         + string.Join(", ", cols.Select((c, i) => "@b" + i)) + ")";
            var decls = ColumnTypes(_bulkTable);
            long rows = 0;
            bool ownTx = raw.sqlite3_get_autocommit(Db) != 0;
            if (ownTx) Raw.Exec(Db, "BEGIN IMMEDIATE");
            try
            {
               while (r.BaseStream.Position < msg.Length)
               {
                  byte token = r.ReadByte();
                  if (token == 0xFD) break;
                  if (token != 0xD1) throw new TsqlException(4804, "Unexpected token 0x" + token.ToString("X2") + " in bulk load data.");
                  var binds = new Dictionary<string, object>();
                  for (int i = 0; i < count; i++)
                  {
                     object v = TdsReader.ReadValue(r, types[i], bulk: true);
                     if (v is string s && decls.TryGetValue(cols[i], out var decl) && TypeMap.Parse(decl) is TypeMap tm
                         && (tm.Sql == SqlType.DateTime || tm.Sql == SqlType.Date))
                        v = Functions.ToDateText(s);
                     binds["@b" + i] = Values.ToSqlite(v);
                  }
                  // Each row is an ordinary INSERT, so CHECK and foreign key constraints apply.
                  // SQL Server's bulk load skips them unless it is asked to check constraints.
                  rows += Run(sql, binds);
               }
               if (ownTx) Raw.Exec(Db, "COMMIT");
            }
            catch
            {
               if (ownTx && raw.sqlite3_get_autocommit(Db) == 0) Raw.Exec(Db, "ROLLBACK");
               throw;
            }
            RowCount = rows;
            w.Done(TdsWriter.DONE, rows, cmd: TdsWriter.CmdInsert);
         }
         catch (TsqlException e) { ReportError(e, scope); }
         finally { _bulkTable = null; }
      }
   }
}
