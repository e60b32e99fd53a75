// Stands in for SQL Server: runs each T-SQL statement of a batch or stored procedure body.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using SQLitePCL;

namespace SqlServerStandIn
{
   internal sealed class Arg
   {
      public string Name;      // null: by position
      public object Value;     // SQLite form
      public bool Output;
   }

   internal sealed partial class Session
   {
      private byte DoneToken(Scope scope) => scope.InProc ? TdsWriter.DONEINPROC : TdsWriter.DONE;

      private void StatementDone(Scope scope, long count, ushort cmd = 0)
      {
         _w.Done(DoneToken(scope), _noCount ? -1 : count, cmd: cmd);
      }

      private Flow Exec(TSqlStatement st, Scope scope)
      {
         try
         {
            return ExecInner(st, scope);
         }
         catch (TsqlException e)
         {
            if (e.Line == 0) e.Line = st.StartLine;
            if (e.Procedure == null) e.Procedure = scope.ProcName;
            throw;
         }
      }

      private Flow ExecList(IEnumerable<TSqlStatement> list, Scope scope)
      {
         foreach (var s in list)
         {
            var f = Exec(s, scope);
            if (f != Flow.Next) return f;
         }
         return Flow.Next;
      }

      private bool Condition(BooleanExpression b, Scope scope)
      {
         var em = new Emitter(this, scope);
         string sql = "SELECT CASE WHEN " + em.Bool(b) + " THEN 1 ELSE 0 END";
         RefreshCatalog(em);
         return Values.ToLong(Scalar(sql, em.Binds)) == 1;
      }

      private object Evaluate(ScalarExpression e, Scope scope)
      {
         var em = new Emitter(this, scope);
         string sql = "SELECT " + em.Expr(e);
         RefreshCatalog(em);
         return Scalar(sql, em.Binds);
      }

      private Flow ExecInner(TSqlStatement st, Scope scope)
      {
         switch (st)
         {
            case BeginEndBlockStatement b: return ExecList(b.StatementList.Statements, scope);
            case IfStatement i:
               if (Condition(i.Predicate, scope)) return Exec(i.ThenStatement, scope);
               return i.ElseStatement != null ? Exec(i.ElseStatement, scope) : Flow.Next;
            case WhileStatement wh:
               {
                  int guard = 0;
                  while (Condition(wh.Predicate, scope))
                  {
                     // SQL Server sets no limit on WHILE iterations. This stub stops with error
                     // 40518 after ten million passes.
                     if (++guard > 10_000_000) throw new TsqlException(40518, "WHILE loop ran too long in the stand-in.");
                     var f = Exec(wh.Statement, scope);
                     if (f == Flow.Break) break;
                     if (f == Flow.Return) return f;
                  }
                  return Flow.Next;
               }
            case BreakStatement _: return Flow.Break;
            case ContinueStatement _: return Flow.Continue;
            case ReturnStatement r:
               if (scope.IsFunction) scope.ReturnObject = r.Expression != null ? Evaluate(r.Expression, scope) : null;
               else if (r.Expression != null) scope.ReturnValue = (int)Values.ToLong(Evaluate(r.Expression, scope) ?? 0L);
               return Flow.Return;
            case DeclareTableVariableStatement dtv: DeclareTableVariable(dtv.Body, scope); return Flow.Next;
            case FunctionStatementBody fb: CreateFunction(fb, scope); return Flow.Next;
            case CreateTypeTableStatement ctt:
               {
                  string physical = Names.Physical(ctt.Name.SchemaIdentifier?.Value, ctt.Name.BaseIdentifier.Value);
                  if (Scalar("SELECT 1 FROM main.standin_procedures WHERE name = @b0", new Dictionary<string, object> { ["@b0"] = physical }) != null)
                     throw new TsqlException(219, "The type '" + ctt.Name.BaseIdentifier.Value + "' already exists, or you do not have permission to create it.");
                  Run("INSERT INTO main.standin_procedures (name, definition, created, modified, type) VALUES (@b0, @b1, @b2, @b2, 'TT')",
                      new Dictionary<string, object> { ["@b0"] = physical, ["@b1"] = Text(ctt), ["@b2"] = DateTime.Now.ToString(Values.DateFormat) });
                  StatementDone(scope, -1);
                  return Flow.Next;
               }
            case DropFunctionStatement df: DropObjects(df, "function", scope); return Flow.Next;
            case AlterIndexStatement ai:
               {
                  // SQLite's REINDEX rebuilds a table's indexes; there is nothing to reorganize.
                  string table = Names.Physical(ai.OnName.SchemaIdentifier?.Value, ai.OnName.BaseIdentifier.Value);
                  if (ai.AlterIndexType == AlterIndexType.Rebuild) Raw.Exec(Db, "REINDEX " + Names.Quote(table));
                  StatementDone(scope, -1);
                  return Flow.Next;
               }
            case UpdateStatisticsStatement us:
               Raw.Exec(Db, "ANALYZE " + Names.Quote(Names.Physical(us.SchemaObjectName.SchemaIdentifier?.Value, us.SchemaObjectName.BaseIdentifier.Value)));
               StatementDone(scope, -1);
               return Flow.Next;
            case DeclareVariableStatement d:
               foreach (var v in d.Declarations)
               {
                  var tm = TypeMap.Parse(Emitter.TypeText(v.DataType));
                  object value = v.Value != null ? ToVariable(Evaluate(v.Value, scope), tm) : null;
                  scope.Vars[v.VariableName.Value] = new Variable { Type = tm, Value = value };
               }
               return Flow.Next;
            case SetVariableStatement sv:
               {
                  var target = scope.Get(sv.Variable.Name);
                  object value = Evaluate(sv.Expression, scope);
                  target.Value = ToVariable(Compound(sv.AssignmentKind, target.Value, value), target.Type);
                  return Flow.Next;
               }
            case SelectStatement sel: Select(sel, scope); return Flow.Next;
            case InsertStatement ins: Insert(ins.InsertSpecification, scope, ins.WithCtesAndXmlNamespaces); return Flow.Next;
            case UpdateStatement up: Update(up.UpdateSpecification, scope, up.WithCtesAndXmlNamespaces); return Flow.Next;
            case DeleteStatement del: Delete(del.DeleteSpecification, scope, del.WithCtesAndXmlNamespaces); return Flow.Next;
            case TruncateTableStatement tr:
               {
                  var em = new Emitter(this, scope);
                  string name = em.TableName(tr.TableName, out var physical);
                  Run("DELETE FROM " + name, null);
                  if (HasIdentity(physical))
                     Run("DELETE FROM " + (physical.StartsWith("#") ? "temp" : "main") + ".sqlite_sequence WHERE name = @b0", new Dictionary<string, object> { ["@b0"] = physical });
                  StatementDone(scope, -1);
                  return Flow.Next;
               }
            case ExecuteStatement ex: ExecuteStatement(ex, scope); return Flow.Next;
            case PrintStatement pr:
               _w.Message(false, 0, 1, 0, Values.ToText(Evaluate(pr.Expression, scope)) ?? "", _server.Name, scope.ProcName ?? "", pr.StartLine);
               return Flow.Next;
            case RaiseErrorStatement re: RaiseError(re, scope); return Flow.Next;
            case ThrowStatement th:
               {
                  if (th.ErrorNumber == null)
                  {
                     if (scope.CaughtError != null) throw scope.CaughtError;
                     throw new TsqlException(10704, "To rethrow an error, a THROW statement must be used inside a CATCH block.", 15);
                  }
                  int number = (int)Values.ToLong(Evaluate(th.ErrorNumber, scope));
                  // SQL Server rejects a THROW error number below 50000. This stub passes any
                  // number through.
                  throw new TsqlException(number, Values.ToText(Evaluate(th.Message, scope)), 16, (byte)Values.ToLong(Evaluate(th.State, scope)));
               }
            case TryCatchStatement tc:
               try { return ExecList(tc.TryStatements.Statements, scope); }
               catch (TsqlException e)
               {
                  var saved = scope.CaughtError;
                  scope.CaughtError = e;
                  try { return ExecList(tc.CatchStatements.Statements, scope); }
                  finally { scope.CaughtError = saved; }
               }
            case BeginTransactionStatement _: BeginTransaction(_w); return Flow.Next;
            case CommitTransactionStatement _:
               if (_tranCount == 0) throw new TsqlException(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
               CommitTransaction(_w); return Flow.Next;
            case RollbackTransactionStatement _:
               if (_tranCount == 0) throw new TsqlException(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
               RollbackTransaction(_w); return Flow.Next;
            // SAVE TRANSACTION sets no savepoint in this stub, so a later rollback has none to
            // return to. In SQL Server, ROLLBACK TRANSACTION with the savepoint name undoes work
            // back to it.
            case SaveTransactionStatement _: return Flow.Next;
            case UseStatement u: SwitchDatabase(u.DatabaseName.Value, _w); return Flow.Next;
            case PredicateSetStatement ps:
               if ((ps.Options & SetOptions.NoCount) != 0) _noCount = ps.IsOn;
               if ((ps.Options & SetOptions.FmtOnly) != 0) _fmtOnly = ps.IsOn;
               if ((ps.Options & SetOptions.NoBrowsetable) != 0) _browse = ps.IsOn;
               return Flow.Next;
            // Options that SQLite has no use for: identity insert is always allowed, isolation is
            // serializable, and row counts, language and the like don't change results here.
            case SetIdentityInsertStatement _:
            case SetTransactionIsolationLevelStatement _:
            case SetCommandStatement _:
            // SET ROWCOUNT is ignored here. SQL Server stops a statement after that many rows.
            case SetRowCountStatement _:
            case SetOnOffStatement _:
               return Flow.Next;
            case CreateDatabaseStatement cd:
               if (!_server.Databases.Create(cd.DatabaseName.Value))
                  throw new TsqlException(1801, "Database '" + cd.DatabaseName.Value + "' already exists. Choose a different database name.");
               StatementDone(scope, -1);
               return Flow.Next;
            case DropDatabaseStatement dd:
               foreach (var db in dd.Databases)
               {
                  if (!_server.Databases.Exists(db.Value))
                  {
                     if (dd.IsIfExists) continue;
                     throw new TsqlException(3701, "Cannot drop the database '" + db.Value + "', because it does not exist or you do not have permission.");
                  }
                  if (db.Value.Equals(Database, StringComparison.OrdinalIgnoreCase))
                     throw new TsqlException(3702, "Cannot drop database \"" + db.Value + "\" because it is currently in use.");
                  _server.Databases.Drop(db.Value);
               }
               StatementDone(scope, -1);
               return Flow.Next;
            case CreateSchemaStatement cs:
               Run("INSERT INTO main.standin_schemas (name) VALUES (@b0)", new Dictionary<string, object> { ["@b0"] = cs.Name.Value });
               if (cs.StatementList != null) ExecList(cs.StatementList.Statements, scope);
               StatementDone(scope, -1);
               return Flow.Next;
            case DropSchemaStatement ds:
               // SQL Server refuses to drop a schema that still holds objects. This stub deletes
               // the schema row without that check.
               Run("DELETE FROM main.standin_schemas WHERE name = @b0", new Dictionary<string, object> { ["@b0"] = ds.Schema.BaseIdentifier.Value });
               StatementDone(scope, -1);
               return Flow.Next;
            case CreateTableStatement ct: CreateTable(ct, scope); return Flow.Next;
            case AlterTableAddTableElementStatement at: AlterTableAdd(at, scope); return Flow.Next;
            case AlterTableDropTableElementStatement adt: AlterTableDrop(adt, scope); return Flow.Next;
            // ALTER TABLE ... CHECK or NOCHECK CONSTRAINT does nothing in this stub. In SQL Server
            // it turns checking of the named constraints on or off.
            case AlterTableConstraintModificationStatement _: return Flow.Next;
            case AlterTableAlterColumnStatement ac: AlterColumn(ac, scope); return Flow.Next;
            case CreateIndexStatement ci: CreateIndex(ci, scope); return Flow.Next;
            case DropIndexStatement di:
               foreach (DropIndexClause c in di.DropIndexClauses.OfType<DropIndexClause>())
               {
                  string table = Names.Physical(c.Object.SchemaIdentifier?.Value, c.Object.BaseIdentifier.Value);
                  Raw.Exec(Db, "DROP INDEX " + (di.IsIfExists ? "IF EXISTS " : "") + Names.Quote(table + "." + c.Index.Value));
               }
               StatementDone(scope, -1);
               return Flow.Next;
            case ViewStatementBody vs: CreateView(vs, scope); return Flow.Next;
            case ProcedureStatementBody pb: CreateProcedure(pb, scope); return Flow.Next;
            case DropTableStatement dt: DropObjects(dt, "table", scope); return Flow.Next;
            case DropViewStatement dv: DropObjects(dv, "view", scope); return Flow.Next;
            case DropProcedureStatement dp: DropObjects(dp, "procedure", scope); return Flow.Next;
            // Logins, users, roles and permissions: the stand-in has its one login and no rights to keep.
            case SecurityStatement _:
            case CreateUserStatement _:
            case CreateLoginStatement _:
            case AlterDatabaseSetStatement _:
               StatementDone(scope, -1);
               return Flow.Next;
            default:
               throw Emitter.Unsupported(st);
         }
      }

      private object Compound(AssignmentKind kind, object old, object value)
      {
         switch (kind)
         {
            case AssignmentKind.Equals: return value;
            case AssignmentKind.AddEquals:
               if (old == null || value == null) return null;
               if (old is string || value is string) return Values.ToText(old) + Values.ToText(value);
               if (old is long a && value is long b) return a + b;
               return Values.ToDouble(old) + Values.ToDouble(value);
            case AssignmentKind.SubtractEquals:
               if (old == null || value == null) return null;
               if (old is long a2 && value is long b2) return a2 - b2;
               return Values.ToDouble(old) - Values.ToDouble(value);
            case AssignmentKind.MultiplyEquals:
               if (old == null || value == null) return null;
               if (old is long a3 && value is long b3) return a3 * b3;
               return Values.ToDouble(old) * Values.ToDouble(value);
            // SQL Server also accepts /=, %= and the bitwise compound forms on variables. Here
            // they throw error 40519.
            default: throw new TsqlException(40519, "Assignment " + kind + " is not supported by the stand-in.");
         }
      }

      // ------------------------------------------------------------ queries and changes

      private void Select(SelectStatement sel, Scope scope)
      {
         var em = new Emitter(this, scope);
         var shape = new Emitter.QueryShape();
         string with = em.With(sel.WithCtesAndXmlNamespaces);
         string sql = with + em.Query(sel.QueryExpression, shape);
         RefreshCatalog(em);
         if (sel.Into != null)
         {
            string into = em.TableName(sel.Into, out var physical);
            long n = Run("CREATE " + (physical.StartsWith("#") ? "TEMP " : "") + "TABLE " + Names.Quote(physical) + " AS " + sql, em.Binds);
            _columnCache.Clear();
            RowCount = (long)Scalar("SELECT count(*) FROM " + into, null);
            StatementDone(scope, RowCount, TdsWriter.CmdInsert);
            return;
         }
         var rows = Query(sql, em.Binds, out var names, out var decls, _fmtOnly);
         if (shape.Assignments.Count > 0)
         {
            // SELECT @a = x, @b = y: the variables keep the values of the last row.
            if (rows.Count > 0)
            {
               var last = rows[rows.Count - 1];
               for (int i = 0; i < shape.Assignments.Count; i++)
               {
                  var a = shape.Assignments[i];
                  var target = scope.Get(a.Variable.Name);
                  target.Value = ToVariable(Compound(a.AssignmentKind, target.Value, last[i]), target.Type);
               }
            }
            RowCount = rows.Count;
            return;
         }
         var rs = BuildResult(rows, names, decls, shape);
         if (sel.QueryExpression.ForClause is XmlForClause xml)
         {
            string text = ForXmlPath(xml, rs);
            rs = new ResultSet();
            rs.Columns.Add(new ColumnInfo("XML_F52E2B61-18A1-11d1-B105-00805F49916B", SqlType.NVarChar, -1));
            rs.Rows.Add(new object[] { text });
         }
         else if (sel.QueryExpression.ForClause != null) throw Emitter.Unsupported(sel.QueryExpression.ForClause);
         _w.Result(rs);
         RowCount = rows.Count;
         _w.Done(DoneToken(scope), _noCount ? -1 : rows.Count, cmd: TdsWriter.CmdSelect);
      }

      /// <summary>The table a change statement writes to: a table of the database or a table variable.</summary>
      private string Target(TableReference t, Emitter em, Scope scope, out string physical, out string baseName, out string aliasName)
      {
         switch (t)
         {
            case NamedTableReference n:
               baseName = n.SchemaObject.BaseIdentifier.Value;
               aliasName = n.Alias?.Value;
               return em.TableName(n.SchemaObject, out physical);
            case VariableTableReference v:
               physical = scope.TableVariable(v.Variable.Name);
               baseName = physical;
               aliasName = v.Alias?.Value;
               return "temp." + Names.Quote(physical);
            default: throw Emitter.Unsupported(t);
         }
      }

      private void AfterInsert(string physical, long changes)
      {
         if (changes > 0 && HasIdentity(physical))
         {
            ScopeIdentity = raw.sqlite3_last_insert_rowid(Db);
            Identity = ScopeIdentity;
         }
      }

      private string Returning(OutputClause output, Emitter em, Emitter.QueryShape shape)
      {
         if (output == null) return "";
         var cols = new List<string>();
         foreach (var e in output.SelectColumns)
         {
            if (e is SelectScalarExpression se && se.Expression is ColumnReferenceExpression cr)
            {
               var ids = cr.MultiPartIdentifier.Identifiers;
               string col = ids[ids.Count - 1].Value;
               string alias = se.ColumnName?.Value ?? col;
               cols.Add(Names.Quote(col) + " AS " + Names.Quote(alias));
               shape.Names.Add(alias);
               shape.Hints.Add(null);
            }
            else throw Emitter.Unsupported(e);
         }
         return " RETURNING " + string.Join(", ", cols);
      }

      private long RunChange(string sql, Emitter em, OutputClause output, Emitter.QueryShape shape, Scope scope)
      {
         RefreshCatalog(em);
         if (output == null) return Run(sql, em.Binds);
         var rows = Query(sql, em.Binds, out var names, out var decls);
         var rs = BuildResult(rows, names, decls, null);
         _w.Result(rs);
         return rows.Count;
      }

      private void Insert(InsertSpecification ins, Scope scope, WithCtesAndXmlNamespaces with)
      {
         var em = new Emitter(this, scope);
         string withSql = em.With(with);
         string table = Target(ins.Target, em, scope, out var physical, out _, out _);
         var sb = new StringBuilder(withSql + "INSERT INTO " + table);
         var columns = ins.Columns.Select(c => c.MultiPartIdentifier.Identifiers.Last().Value).ToList();
         switch (ins.InsertSource)
         {
            case ValuesInsertSource v when v.IsDefaultValues:
               sb.Append(" DEFAULT VALUES");
               break;
            case ValuesInsertSource v:
               {
                  // DEFAULT in a single row of VALUES: that column is left out.
                  var keep = Enumerable.Range(0, columns.Count).ToList();
                  if (v.RowValues.Count == 1 && columns.Count > 0)
                     keep = keep.Where(i => !(v.RowValues[0].ColumnValues[i] is DefaultLiteral)).ToList();
                  if (columns.Count > 0) sb.Append(" (" + string.Join(", ", keep.Select(i => Names.Quote(columns[i]))) + ")");
                  if (columns.Count > 0 && keep.Count == 0) { sb.Clear().Append(withSql + "INSERT INTO " + table + " DEFAULT VALUES"); break; }
                  sb.Append(" VALUES ");
                  sb.Append(string.Join(", ", v.RowValues.Select(r =>
                     "(" + string.Join(", ", (columns.Count > 0 && v.RowValues.Count == 1 ? keep.Select(i => r.ColumnValues[i]) : r.ColumnValues).Select(x => ValueFor(em, x, physical, columns, r.ColumnValues.IndexOf(x)))) + ")")));
                  break;
               }
            case SelectInsertSource s:
               if (columns.Count > 0) sb.Append(" (" + string.Join(", ", columns.Select(Names.Quote)) + ")");
               sb.Append(" " + em.Query(s.Select));
               break;
            case ExecuteInsertSource ex:
               {
                  // INSERT ... EXEC: the procedure's last result set becomes the rows.
                  var rows = CaptureExec(ex.Execute, scope);
                  long total = 0;
                  foreach (var r in rows)
                  {
                     var e2 = new Emitter(this, scope);
                     string sql = "INSERT INTO " + table + (columns.Count > 0 ? " (" + string.Join(", ", columns.Select(Names.Quote)) + ")" : "")
                                  + " VALUES (" + string.Join(", ", r.Select(x => e2.Bind(x))) + ")";
                     long n = Run(sql, e2.Binds);
                     AfterInsert(physical, n);
                     total += n;
                  }
                  RowCount = total;
                  StatementDone(scope, total, TdsWriter.CmdInsert);
                  return;
               }
            default: throw Emitter.Unsupported(ins.InsertSource);
         }
         var shape = new Emitter.QueryShape();
         sb.Append(Returning(ins.OutputClause, em, shape));
         long changes = RunChange(sb.ToString(), em, ins.OutputClause, shape, scope);
         AfterInsert(physical, changes);
         RowCount = changes;
         StatementDone(scope, changes, TdsWriter.CmdInsert);
      }

      /// <summary>A value for a datetime column given as a string is stored in the date format.</summary>
      private string ValueFor(Emitter em, ScalarExpression x, string physical, List<string> columns, int index)
      {
         string s = em.Expr(x);
         if (x is StringLiteral && index >= 0 && index < columns.Count
             && ColumnTypes(physical).TryGetValue(columns[index], out var decl)
             && TypeMap.Parse(decl) is TypeMap t && (t.Sql == SqlType.DateTime || t.Sql == SqlType.Date))
            return "tsql_todate(" + s + ")";
         return s;
      }

      private void Update(UpdateSpecification up, Scope scope, WithCtesAndXmlNamespaces with)
      {
         var em = new Emitter(this, scope);
         string withSql = em.With(with);
         string table = Target(up.Target, em, scope, out var physical, out var baseName, out var aliasName);
         var tables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
         string targetName = aliasName ?? baseName;
         var sets = new List<string>();
         var varSets = new List<(Variable v, ScalarExpression e)>();
         string sql;
         if (up.FromClause == null)
         {
            string alias = aliasName != null ? " AS " + Names.Quote(aliasName)
                         : physical != baseName ? " AS " + Names.Quote(baseName) : "";
            foreach (var c in up.SetClauses)
               sets.Add(SetClause(c, em, scope, varSets, physical));
            string where = up.WhereClause?.SearchCondition != null ? " WHERE " + em.Bool(up.WhereClause.SearchCondition) : "";
            if (up.TopRowFilter != null)
               where = " WHERE rowid IN (SELECT rowid FROM " + table + alias + where + em.Limit(up.TopRowFilter, null) + ")";
            sql = "UPDATE " + table + alias + " SET " + string.Join(", ", sets) + where;
         }
         else
         {
            // UPDATE t SET ... FROM t JOIN u ... : each set value is looked up through the FROM
            // clause for the target row.
            string from = string.Join(", ", up.FromClause.TableReferences.Select(t => em.Table(t, tables)));
            string where = up.WhereClause?.SearchCondition != null ? " WHERE " + em.Bool(up.WhereClause.SearchCondition) : "";
            string key = Names.Quote(tables.ContainsKey(targetName) ? targetName : baseName) + ".rowid";
            foreach (var c in up.SetClauses)
            {
               if (!(c is AssignmentSetClause a) || a.Column == null) throw Emitter.Unsupported(c);
               string col = Names.Quote(a.Column.MultiPartIdentifier.Identifiers.Last().Value);
               sets.Add(col + " = (SELECT " + AssignValue(a, em, col) + " FROM " + from + (where == "" ? " WHERE " : where + " AND ") + key + " = standin_target.rowid)");
            }
            sql = "UPDATE " + table + " AS standin_target SET " + string.Join(", ", sets) + " WHERE rowid IN (SELECT " + key + " FROM " + from + where + em.Limit(up.TopRowFilter, null) + ")";
         }
         sql = withSql + sql;
         var shape = new Emitter.QueryShape();
         sql += Returning(up.OutputClause, em, shape);
         long n = RunChange(sql, em, up.OutputClause, shape, scope);
         foreach (var (v, e) in varSets) v.Value = ToVariable(Evaluate(e, scope), v.Type);
         RowCount = n;
         StatementDone(scope, n, TdsWriter.CmdUpdate);
      }

      private string SetClause(SetClause c, Emitter em, Scope scope, List<(Variable, ScalarExpression)> varSets, string physical)
      {
         if (!(c is AssignmentSetClause a)) throw Emitter.Unsupported(c);
         if (a.Column == null) throw Emitter.Unsupported(c);
         string name = a.Column.MultiPartIdentifier.Identifiers.Last().Value;
         string col = Names.Quote(name);
         if (a.NewValue is StringLiteral && a.AssignmentKind == AssignmentKind.Equals)
            return col + " = " + ValueFor(em, a.NewValue, physical, new List<string> { name }, 0);
         return col + " = " + AssignValue(a, em, col);
      }

      private static string AssignValue(AssignmentSetClause a, Emitter em, string col)
      {
         string v = em.Expr(a.NewValue);
         switch (a.AssignmentKind)
         {
            case AssignmentKind.Equals: return v;
            case AssignmentKind.AddEquals: return "tsql_add(" + col + ", " + v + ")";
            case AssignmentKind.SubtractEquals: return "(" + col + " - " + v + ")";
            case AssignmentKind.MultiplyEquals: return "(" + col + " * " + v + ")";
            case AssignmentKind.DivideEquals: return "(" + col + " / " + v + ")";
            default: throw Emitter.Unsupported(a);
         }
      }

      private void Delete(DeleteSpecification del, Scope scope, WithCtesAndXmlNamespaces with)
      {
         var em = new Emitter(this, scope);
         string withSql = em.With(with);
         string table = Target(del.Target, em, scope, out var physical, out var baseName, out var aliasName);
         string sql;
         if (del.FromClause == null)
         {
            string alias = aliasName != null ? " AS " + Names.Quote(aliasName)
                         : physical != baseName ? " AS " + Names.Quote(baseName) : "";
            string where = del.WhereClause?.SearchCondition != null ? " WHERE " + em.Bool(del.WhereClause.SearchCondition) : "";
            if (del.TopRowFilter != null)
               where = " WHERE rowid IN (SELECT rowid FROM " + table + alias + where + em.Limit(del.TopRowFilter, null) + ")";
            sql = "DELETE FROM " + table + alias + where;
         }
         else
         {
            var tables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string from = string.Join(", ", del.FromClause.TableReferences.Select(t => em.Table(t, tables)));
            string where = del.WhereClause?.SearchCondition != null ? " WHERE " + em.Bool(del.WhereClause.SearchCondition) : "";
            string targetName = aliasName ?? baseName;
            sql = "DELETE FROM " + table + " WHERE rowid IN (SELECT " + Names.Quote(targetName) + ".rowid FROM " + from + where + em.Limit(del.TopRowFilter, null) + ")";
         }
         sql = withSql + sql;
         var shape = new Emitter.QueryShape();
         sql += Returning(del.OutputClause, em, shape);
         long n = RunChange(sql, em, del.OutputClause, shape, scope);
         RowCount = n;
         StatementDone(scope, n, TdsWriter.CmdDelete);
      }

      // ------------------------------------------------------------ EXEC and procedures

      private void ExecuteStatement(ExecuteStatement ex, Scope scope)
      {
         var spec = ex.ExecuteSpecification;
         switch (spec.ExecutableEntity)
         {
            case ExecutableStringList list:
               {
                  var sb = new StringBuilder();
                  foreach (var s in list.Strings) sb.Append(Values.ToText(Evaluate(s, scope)));
                  // Dynamic SQL runs as its own batch: it sees none of the caller's variables.
                  var inner = new Scope { InProc = scope.InProc, ProcName = scope.ProcName };
                  RunScript(sb.ToString(), inner);
                  return;
               }
            case ExecutableProcedureReference pr:
               {
                  string name;
                  if (pr.ProcedureReference.ProcedureVariable != null) name = Values.ToText(Evaluate(pr.ProcedureReference.ProcedureVariable, scope));
                  else
                  {
                     var n = pr.ProcedureReference.ProcedureReference.Name;
                     name = n.SchemaIdentifier != null ? n.SchemaIdentifier.Value + "." + n.BaseIdentifier.Value : n.BaseIdentifier.Value;
                  }
                  var args = new List<Arg>();
                  foreach (var p in pr.Parameters)
                  {
                     object v = p.ParameterValue is ColumnReferenceExpression cr && cr.ColumnType == ColumnType.Regular && cr.MultiPartIdentifier.Count == 1
                        ? cr.MultiPartIdentifier.Identifiers[0].Value   // EXEC p @x = bareword
                        : p.ParameterValue is DefaultLiteral ? DefaultMarker : Evaluate(p.ParameterValue, scope);
                     args.Add(new Arg { Name = p.Variable?.Name, Value = v, Output = p.IsOutput });
                  }
                  var inner = new Scope { InProc = true, ProcName = name };
                  int ret = name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || name.Equals("sys.sp_executesql", StringComparison.OrdinalIgnoreCase)
                     ? ExecSqlFromArgs(args, scope)
                     : ExecProcedure(name, args, inner);
                  for (int i = 0; i < args.Count; i++)
                  {
                     var p = pr.Parameters[i];
                     if (p.IsOutput && p.ParameterValue is VariableReference vr)
                     {
                        var target = scope.Get(vr.Name);
                        target.Value = ToVariable(args[i].Value, target.Type);
                     }
                  }
                  if (spec.Variable != null)
                  {
                     var target = scope.Get(spec.Variable.Name);
                     target.Value = ToVariable((long)ret, target.Type);
                  }
                  return;
               }
            default: throw Emitter.Unsupported(spec.ExecutableEntity);
         }
      }

      private static readonly object DefaultMarker = new object();

      private int ExecSqlFromArgs(List<Arg> args, Scope scope)
      {
         var ps = args.Select(a => new Param { Name = a.Name, Value = a.Value, Output = a.Output, Type = GuessColumn(a.Value) }).ToList();
         ExecuteSql(ps, scope, null);
         return 0;
      }

      private static ColumnInfo GuessColumn(object v)
      {
         switch (v)
         {
            case long _: return new ColumnInfo(null, SqlType.BigInt);
            case double _: return new ColumnInfo(null, SqlType.Float);
            case byte[] _: return new ColumnInfo(null, SqlType.VarBinary, -1);
            default: return new ColumnInfo(null, SqlType.NVarChar, -1);
         }
      }

      private List<object[]> CaptureExec(ExecuteSpecification spec, Scope scope)
      {
         var saved = _w;
         var capture = new CapturingWriter();
         _w = capture;
         try { ExecuteStatement(new ExecuteStatement { ExecuteSpecification = spec }, scope); }
         finally { _w = saved; }
         return capture.LastRows ?? new List<object[]>();
      }

      private sealed class CapturingWriter : TdsWriter
      {
         public List<object[]> LastRows;
         /// <summary>
         /// Each result set replaces the one kept before it, so INSERT ... EXEC takes only the
         /// final set. SQL Server inserts the rows of every result set the procedure returns.
         /// </summary>
         public override void Result(ResultSet rs) => LastRows = rs.Rows.Select(r => r.Select(Values.ToSqlite).Select(x => x is DBNull ? null : x).ToArray()).ToList();
      }

      /// <summary>Runs a stored procedure kept in the database: its body statement by statement.</summary>
      private int ExecProcedure(string name, List<Arg> args, Scope scope)
      {
         string physical = Names.PhysicalFromText(name);
         string baseName = Names.BaseName(physical).ToLowerInvariant();
         var def = Scalar("SELECT definition FROM main.standin_procedures WHERE name = @b0 COLLATE NOCASE", new Dictionary<string, object> { ["@b0"] = physical }) as string;
         if (def == null)
         {
            if (SystemProcedure(baseName, args, scope, out int sysRet)) return sysRet;
            throw new TsqlException(2812, "Could not find stored procedure '" + name + "'.", 16, 62);
         }
         if (!_procCache.TryGetValue(def, out var body))
         {
            body = (ProcedureStatementBodyBase)Parse(def).Batches[0].Statements[0];
            _procCache[def] = body;
         }
         scope.ProcName = Names.BaseName(physical);
         var outputs = new List<(int argIndex, string var)>();
         var used = new HashSet<int>();
         for (int i = 0; i < body.Parameters.Count; i++)
         {
            var p = body.Parameters[i];
            string pname = p.VariableName.Value;
            var tm = TypeMap.Parse(Emitter.TypeText(p.DataType));
            int ai = args.FindIndex(a => a.Name != null && a.Name.Equals(pname, StringComparison.OrdinalIgnoreCase));
            if (ai < 0 && i < args.Count && args[i].Name == null) ai = i;
            object value;
            if (ai >= 0 && args[ai].Value != DefaultMarker)
            {
               used.Add(ai);
               value = args[ai].Value;
               if (args[ai].Output && p.Modifier == ParameterModifier.Output) outputs.Add((ai, pname));
            }
            else if (p.Value != null)
            {
               if (ai >= 0) used.Add(ai);
               value = Evaluate(p.Value, new Scope());
            }
            else
               throw new TsqlException(201, "Procedure or function '" + scope.ProcName + "' expects parameter '" + pname + "', which was not supplied.", 16, 4);
            if (!tm.Known && TableType(Emitter.TypeText(p.DataType)) is TableDefinition tableType)
            {
               // A table-valued parameter: its rows go into a table variable of the table type.
               string tv = NewTempName("tvp");
               CreateTempTable(tv, tableType, scope);
               scope.TableVars[pname] = tv;
               if (value is TableValue rows && rows.Rows.Count > 0)
               {
                  var cols = ColumnTypes(tv).Keys.ToList();
                  string insert = "INSERT INTO temp." + Names.Quote(tv) + " (" + string.Join(", ", cols.Take(rows.Columns.Count).Select(Names.Quote)) + ") VALUES ("
                                  + string.Join(", ", rows.Columns.Select((c, k) => "@b" + k)) + ")";
                  foreach (var row in rows.Rows)
                     Run(insert, row.Select((v, k) => (k, v)).ToDictionary(x => "@b" + x.k, x => Values.ToSqlite(x.v)));
               }
               continue;
            }
            scope.Vars[pname] = new Variable { Type = tm, Value = ToVariable(value, tm) };
         }
         for (int i = 0; i < args.Count; i++)
            if (!used.Contains(i) && args[i].Name != null)
               throw new TsqlException(8145, args[i].Name + " is not a parameter for procedure " + scope.ProcName + ".", 16, 2);
         var savedNoCount = _noCount;
         try
         {
            ExecList(body.StatementList?.Statements ?? new List<TSqlStatement>(), scope);
         }
         finally { _noCount = savedNoCount; DropTableVariables(scope); }
         foreach (var (ai, v) in outputs) args[ai].Value = scope.Get(v).Value;
         return scope.ReturnValue ?? 0;
      }

      /// <summary>The columns of a table type made by CREATE TYPE ... AS TABLE, or null.</summary>
      private TableDefinition TableType(string name)
      {
         var def = Scalar("SELECT definition FROM main.standin_procedures WHERE name = @b0 COLLATE NOCASE AND type = 'TT'",
                          new Dictionary<string, object> { ["@b0"] = Names.PhysicalFromText(name) }) as string;
         if (def == null) return null;
         return ((CreateTypeTableStatement)Parse(def).Batches[0].Statements[0]).Definition;
      }

      private bool SystemProcedure(string name, List<Arg> args, Scope scope, out int ret)
      {
         ret = 0;
         string Arg(int i) => i < args.Count ? Values.ToText(args[i].Value) : null;
         switch (name)
         {
            case "sp_rename":
               {
                  string obj = Arg(0), newName = Arg(1), kind = (Arg(2) ?? "").ToUpperInvariant();
                  var parts = Names.Split(obj);
                  if (kind == "COLUMN")
                  {
                     string table = Names.Physical(parts.Count >= 3 ? parts[parts.Count - 3] : null, parts[parts.Count - 2]);
                     Raw.Exec(Db, "ALTER TABLE " + Names.Quote(table) + " RENAME COLUMN " + Names.Quote(parts.Last()) + " TO " + Names.Quote(newName));
                  }
                  else
                  {
                     string from = Names.PhysicalFromText(obj);
                     string to = Names.Physical(Names.SchemaName(from), newName);
                     Raw.Exec(Db, "ALTER TABLE " + Names.Quote(from) + " RENAME TO " + Names.Quote(to));
                  }
                  _columnCache.Clear();
                  return true;
               }
            case "sp_tablecollations_100":
            case "sp_tablecollations_90":
               {
                  // Bulk copy asks for the collation of each column before it sends rows.
                  string physical = Names.PhysicalFromText(Arg(0) ?? "");
                  var rs = new ResultSet();
                  rs.Columns.Add(new ColumnInfo("colid", SqlType.Int));
                  rs.Columns.Add(new ColumnInfo("name", SqlType.NVarChar, 128));
                  rs.Columns.Add(new ColumnInfo("tds_collation_100", SqlType.VarBinary, 5));
                  rs.Columns.Add(new ColumnInfo("collation_100", SqlType.NVarChar, 128));
                  int id = 1;
                  foreach (var kv in ColumnTypes(physical))
                  {
                     bool text = TypeMap.Parse(kv.Value).Sql == SqlType.NVarChar;
                     var coll = text ? TdsWriter.Collation : null;
                     // Every text column reports this one collation name here, whatever collation
                     // it was declared with. SQL Server reports each column's own collation.
                     var cn = text ? "SQL_Latin1_General_CP1_CI_AS" : null;
                     rs.Rows.Add(new object[] { (long)id++, kv.Key, coll, cn });
                  }
                  _w.Result(rs);
                  _w.Done(DoneToken(scope), rs.Rows.Count, cmd: TdsWriter.CmdSelect);
                  return true;
               }
            case "sp_xml_preparedocument": ret = PrepareXmlDocument(args); return true;
            case "sp_xml_removedocument":
               if (args.Count > 0 && args[0].Value != null) _xmlDocs.Remove(Values.ToLong(args[0].Value));
               return true;
            case "sp_helptext":
               {
                  var def = Scalar("SELECT definition FROM standin_objects WHERE physical = @b0 COLLATE NOCASE", new Dictionary<string, object> { ["@b0"] = Names.PhysicalFromText(Arg(0) ?? "") }) as string;
                  if (def == null) throw new TsqlException(15009, "The object '" + Arg(0) + "' does not exist in database '" + Database + "' or is invalid for this operation.");
                  var rs = new ResultSet();
                  rs.Columns.Add(new ColumnInfo("Text", SqlType.NVarChar, 255));
                  foreach (var line in def.Split('\n')) rs.Rows.Add(new object[] { line + "\n" });
                  _w.Result(rs);
                  _w.Done(DoneToken(scope), rs.Rows.Count, cmd: TdsWriter.CmdSelect);
                  return true;
               }
            default: return false;
         }
      }

      private void RaiseError(RaiseErrorStatement re, Scope scope)
      {
         object first = Evaluate(re.FirstParameter, scope);
         int severity = (int)Values.ToLong(Evaluate(re.SecondParameter, scope) ?? 16L);
         int state = (int)Values.ToLong(Evaluate(re.ThirdParameter, scope) ?? 1L);
         var fmtArgs = re.OptionalParameters.Select(p => Evaluate(p, scope)).ToList();
         int number = 50000;
         string msg;
         // SQL Server looks up a message number in sys.messages to get its text. This stub gives a
         // fixed text that names the number.
         if (first is long id) { number = (int)id; msg = "Error " + id + " raised by RAISERROR."; }
         else msg = Format(Values.ToText(first) ?? "", fmtArgs);
         if (severity <= 10)
         {
            _w.Message(false, number, (byte)state, (byte)severity, msg, _server.Name, scope.ProcName ?? "", re.StartLine);
            return;
         }
         throw new TsqlException(number, msg, (byte)Math.Min(severity, 25), (byte)state) { Line = re.StartLine };
      }

      private static string Format(string fmt, List<object> args)
      {
         var sb = new StringBuilder();
         int ai = 0;
         for (int i = 0; i < fmt.Length; i++)
         {
            if (fmt[i] != '%' || i + 1 >= fmt.Length) { sb.Append(fmt[i]); continue; }
            if (fmt[i + 1] == '%') { sb.Append('%'); i++; continue; }
            int j = i + 1;
            while (j < fmt.Length && "-+ #0123456789.lhI".IndexOf(fmt[j]) >= 0) j++;
            if (j >= fmt.Length) { sb.Append(fmt.Substring(i)); break; }
            object a = ai < args.Count ? args[ai++] : null;
            // Flags, width, precision and the type letter are skipped, and each argument is
            // written as plain text. SQL Server's RAISERROR formats by them, as with %5d or %.3s.
            sb.Append(a == null ? "(null)" : Values.ToText(a));
            i = j;
         }
         return sb.ToString();
      }
   }
}
