// Stands in for SQL Server: one login's session. It parses each batch with ScriptDom, runs the
// control flow (IF, WHILE, DECLARE/SET, EXEC, RETURN, RAISERROR, TRY/CATCH, transactions)
// itself, and hands each query, change and schema statement to the database's SQLite file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using SQLitePCL;

namespace SqlServerStandIn
{
   internal sealed class Variable
   {
      public TypeMap Type;
      public object Value;   // as SQLite stores it
   }

   internal sealed class Scope
   {
      public readonly Dictionary<string, Variable> Vars = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
      public bool InProc;
      public string ProcName;
      public TsqlException CaughtError;
      public int? ReturnValue;

      public bool IsFunction;
      public object ReturnObject;
      // Table variables: @name -> the temporary SQLite table that holds the rows.
      public readonly Dictionary<string, string> TableVars = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

      public string TableVariable(string name) =>
         TableVars.TryGetValue(name, out var t) ? t : throw new TsqlException(1087, "Must declare the table variable \"" + name + "\".", 15, 2);

      public Variable TryGet(string name) => Vars.TryGetValue(name, out var v) ? v : null;

      public Variable Get(string name) =>
         TryGet(name) ?? throw new TsqlException(137, "Must declare the scalar variable \"" + name + "\".", 15, 2);
   }

   internal enum Flow { Next, Return, Break, Continue }

   internal sealed partial class Session : IDisposable
   {
      private readonly Server _server;
      private readonly int _spid;
      private readonly string _loginDatabase;
      private SqliteConnection _conn;
      private TdsWriter _w;
      private bool _noCount;
      private bool _fmtOnly;
      private bool _browse;    // SET NO_BROWSETABLE ON: results say which base table each column has   // SET FMTONLY ON: queries answer with their columns and no rows
      private long _txId;
      private int _tranCount;
      private readonly Dictionary<string, Dictionary<string, string>> _columnCache = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
      private readonly Dictionary<string, ProcedureStatementBodyBase> _procCache = new Dictionary<string, ProcedureStatementBodyBase>();

      public Session(Server server, string database, int spid)
      {
         _server = server;
         _spid = spid;
         Database = server.Databases.Find(database);
         _loginDatabase = Database;
         _conn = server.Databases.Open(Database);
         RegisterSessionFunctions();
      }

      public string Database { get; private set; }
      public string UserName => _server.User;
      public object ScopeIdentity { get; private set; }
      public object Identity { get; private set; }
      public long RowCount { get; private set; }
      public int LastError { get; private set; }
      public bool InTransaction => _tranCount > 0;
      private sqlite3 Db => _conn.Handle;

      public void Dispose()
      {
         try { if (raw.sqlite3_get_autocommit(Db) == 0) Raw.Exec(Db, "ROLLBACK"); } catch { }
         _conn.Dispose();
      }

      /// <summary>A pooled connection handed to a new user: back to the login's state.</summary>
      public void Reset(bool keepTransaction)
      {
         if (!keepTransaction)
         {
            try { if (raw.sqlite3_get_autocommit(Db) == 0) Raw.Exec(Db, "ROLLBACK"); } catch { }
            _tranCount = 0;
         }
         _noCount = false;
         _fmtOnly = false;
         _browse = false;
         DropTempTables();
         if (!string.Equals(Database, _loginDatabase, StringComparison.OrdinalIgnoreCase) && !InTransaction) SwitchDatabase(_loginDatabase, null);
      }

      private void DropTempTables()
      {
         var names = QueryRows("SELECT name FROM temp.sqlite_master WHERE type = 'table' AND name LIKE '#%'", null).Select(r => (string)r[0]).ToList();
         foreach (var n in names) Raw.Exec(Db, "DROP TABLE temp." + Names.Quote(n));
      }

      private void SwitchDatabase(string name, TdsWriter w)
      {
         var found = _server.Databases.Find(name);
         if (found == null)
            throw new TsqlException(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
         // Unlike SQL Server, which lets USE change the database inside an open transaction, this
         // stub refuses a switch to any other database while a transaction is open and reports it
         // under number 3902.
         if (InTransaction && found != Database) throw new TsqlException(3902, "The stand-in cannot change databases inside a transaction.");
         var old = Database;
         if (found != Database)
         {
            var conn = _server.Databases.Open(found);
            _conn.Dispose();
            _conn = conn;
            RegisterSessionFunctions();
            Database = found;
            _columnCache.Clear();
         }
         if (w != null)
         {
            w.EnvChange(1, Database, old);
            w.Message(false, 5701, 1, 0, "Changed database context to '" + Database + "'.", _server.Name, "", 1);
         }
      }

      // ------------------------------------------------------------ requests

      public void ExecuteBatch(string sql, TdsWriter w)
      {
         _w = w;
         var scope = new Scope();
         try
         {
            RunScript(sql, scope);
         }
         catch (TsqlException e) { ReportError(e, scope); }
         finally { DropTableVariables(scope); DropRequestTemps(); }
      }

      private void ReportError(TsqlException e, Scope scope)
      {
         LastError = e.Number;
         _w.Message(true, e.Number, e.State, e.Severity, e.Message, _server.Name, e.Procedure ?? scope.ProcName ?? "", e.Line);
         _w.Done(scope.InProc ? TdsWriter.DONEINPROC : TdsWriter.DONE, -1, error: true);
      }

      private void RunScript(string sql, Scope scope)
      {
         var script = Parse(sql);
         foreach (var batch in script.Batches)
            foreach (var st in batch.Statements)
               if (Exec(st, scope) == Flow.Return) return;
      }

      private static TSqlScript Parse(string sql)
      {
         var parser = new TSql160Parser(true);
         IList<ParseError> errors;
         TSqlFragment tree;
         using (var reader = new StringReader(sql)) tree = parser.Parse(reader, out errors);
         if (errors.Count > 0)
         {
            var e = errors[0];
            // Every parse failure is reported as number 102 with the first message only, whereas
            // SQL Server also uses other numbers, such as 156 for a syntax error near a keyword.
            throw new TsqlException(102, e.Message, 15) { Line = e.Line };
         }
         return (TSqlScript)tree;
      }

      public void ExecuteRpc(string proc, List<Param> ps, TdsWriter w)
      {
         _w = w;
         var scope = new Scope { InProc = true };
         string lower = proc.ToLowerInvariant();
         try
         {
            if (lower == "sp_executesql" || lower == "sys.sp_executesql")
            {
               ExecuteSql(ps, scope, w);
            }
            else
            {
               var args = ps.Select(p => new Arg { Name = p.Name, Value = Values.ToSqlite(p.Value), Output = p.Output }).ToList();
               int ret = ExecProcedure(proc, args, scope);
               w.ReturnStatus(ret);
               for (int i = 0; i < ps.Count; i++)
                  if (ps[i].Output)
                     w.ReturnValue((ushort)i, ps[i].Name, ps[i].Type, Coerce(args[i].Value, ps[i].Type));
            }
         }
         catch (TsqlException e) { ReportError(e, scope); }
         finally { DropTableVariables(scope); DropRequestTemps(); }
         w.Done(TdsWriter.DONEPROC, -1, error: w.HasErrors);
      }

      private void ExecuteSql(List<Param> ps, Scope scope, TdsWriter w)
      {
         if (ps.Count == 0) throw new TsqlException(201, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
         string stmt = Values.ToText(ps[0].Value) ?? "";
         var inner = new Scope { InProc = true, ProcName = scope.ProcName };
         var declared = ps.Count > 1 ? ParseParameterList(Values.ToText(ps[1].Value)) : new List<ProcedureParameter>();
         foreach (var d in declared)
         {
            var tm = TypeMap.Parse(Emitter.TypeText(d.DataType));
            inner.Vars[d.VariableName.Value] = new Variable { Type = tm, Value = null };
         }
         for (int i = 2; i < ps.Count; i++)
         {
            string name = string.IsNullOrEmpty(ps[i].Name) ? (i - 2 < declared.Count ? declared[i - 2].VariableName.Value : null) : ps[i].Name;
            if (name == null) continue;
            var v = inner.TryGet(name);
            if (v == null)
               inner.Vars[name] = v = new Variable { Type = TypeMap.Parse(ColumnDecl(ps[i].Type)) };
            v.Value = ToVariable(Values.ToSqlite(ps[i].Value), v.Type);
         }
         try { RunScript(stmt, inner); }
         finally
         {
            DropTableVariables(inner);
            for (int i = 2; i < ps.Count; i++)
               if (ps[i].Output && w != null)
               {
                  var v = inner.TryGet(ps[i].Name);
                  w.ReturnValue((ushort)i, ps[i].Name, ps[i].Type, v == null ? null : Coerce(v.Value, ps[i].Type));
               }
         }
      }

      private static string ColumnDecl(ColumnInfo c)
      {
         switch (c.Type)
         {
            case SqlType.Int: return "int";
            case SqlType.BigInt: return "bigint";
            case SqlType.SmallInt: return "smallint";
            case SqlType.TinyInt: return "tinyint";
            case SqlType.Bit: return "bit";
            case SqlType.Float: return "float";
            case SqlType.Real: return "real";
            case SqlType.Decimal: return "decimal(" + c.Precision + "," + c.Scale + ")";
            case SqlType.Money: return "money";
            case SqlType.DateTime: return "datetime";
            case SqlType.Date: return "date";
            case SqlType.Guid: return "uniqueidentifier";
            case SqlType.VarBinary: return "varbinary(max)";
            default: return c.Length > 0 ? "nvarchar(" + c.Length + ")" : "nvarchar(max)";
         }
      }

      private static List<ProcedureParameter> ParseParameterList(string text)
      {
         if (string.IsNullOrWhiteSpace(text)) return new List<ProcedureParameter>();
         var script = Parse("CREATE PROCEDURE standin_params " + text + " AS RETURN");
         var body = (ProcedureStatementBodyBase)script.Batches[0].Statements[0];
         return body.Parameters.ToList();
      }

      // ------------------------------------------------------------ transactions

      private byte[] TxBytes() => BitConverter.GetBytes(_txId);

      public void BeginTransaction(TdsWriter w)
      {
         if (_tranCount == 0)
         {
            // Deferred, as SQL Server's BEGIN TRAN takes no lock itself: the write lock comes with the first write.
            Raw.Exec(Db, "BEGIN DEFERRED");
            _txId++;
            w.EnvChangeBytes(8, TxBytes(), new byte[0]);
         }
         _tranCount++;
      }

      public void CommitTransaction(TdsWriter w)
      {
         if (_tranCount == 0)
         {
            w.Message(true, 3902, 1, 16, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", _server.Name, "", 1);
            return;
         }
         _tranCount--;
         if (_tranCount == 0)
         {
            if (raw.sqlite3_get_autocommit(Db) == 0) Raw.Exec(Db, "COMMIT");
            w.EnvChangeBytes(9, new byte[0], TxBytes());
         }
      }

      public void RollbackTransaction(TdsWriter w)
      {
         if (_tranCount == 0)
         {
            w.Message(true, 3903, 1, 16, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", _server.Name, "", 1);
            return;
         }
         _tranCount = 0;
         if (raw.sqlite3_get_autocommit(Db) == 0) Raw.Exec(Db, "ROLLBACK");
         _columnCache.Clear();
         w.EnvChangeBytes(10, new byte[0], TxBytes());
      }

      // ------------------------------------------------------------ SQLite calls

      private sqlite3_stmt Prepare(string sql, Dictionary<string, object> binds)
      {
         int rc = raw.sqlite3_prepare_v2(Db, sql, out sqlite3_stmt stmt);
         if (rc != raw.SQLITE_OK) throw Translate(raw.sqlite3_errmsg(Db).utf8_to_string(), sql);
         int n = raw.sqlite3_bind_parameter_count(stmt);
         for (int i = 1; i <= n; i++)
         {
            string name = raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string();
            object v = null;
            if (name != null && binds != null) binds.TryGetValue(name, out v);
            switch (v)
            {
               case null: case DBNull _: raw.sqlite3_bind_null(stmt, i); break;
               case long l: raw.sqlite3_bind_int64(stmt, i, l); break;
               case int k: raw.sqlite3_bind_int64(stmt, i, k); break;
               case double d: raw.sqlite3_bind_double(stmt, i, d); break;
               case byte[] b: raw.sqlite3_bind_blob(stmt, i, b); break;
               default: raw.sqlite3_bind_text(stmt, i, Values.ToText(Values.ToSqlite(v))); break;
            }
         }
         return stmt;
      }

      private static object ColumnValue(sqlite3_stmt stmt, int i)
      {
         switch (raw.sqlite3_column_type(stmt, i))
         {
            case raw.SQLITE_INTEGER: return raw.sqlite3_column_int64(stmt, i);
            case raw.SQLITE_FLOAT: return raw.sqlite3_column_double(stmt, i);
            case raw.SQLITE_TEXT: return raw.sqlite3_column_text(stmt, i).utf8_to_string();
            case raw.SQLITE_BLOB: return raw.sqlite3_column_blob(stmt, i).ToArray();
            default: return null;
         }
      }

      /// <summary>Runs a statement that returns no rows; the number of rows it changed.</summary>
      private long Run(string sql, Dictionary<string, object> binds)
      {
         var stmt = Prepare(sql, binds);
         try
         {
            int rc;
            while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW) { }
            if (rc != raw.SQLITE_DONE) throw Translate(raw.sqlite3_errmsg(Db).utf8_to_string(), sql);
            return raw.sqlite3_changes(Db);
         }
         finally { raw.sqlite3_finalize(stmt); }
      }

      private List<object[]> QueryRows(string sql, Dictionary<string, object> binds) => Query(sql, binds, out _, out _);

      private (string table, string column)[] _lastOrigins;

      private List<object[]> Query(string sql, Dictionary<string, object> binds, out string[] names, out string[] decls, bool fmtOnly = false)
      {
         var stmt = Prepare(sql, binds);
         try
         {
            int n = raw.sqlite3_column_count(stmt);
            names = new string[n];
            decls = new string[n];
            var origins = new (string, string)[n];
            for (int i = 0; i < n; i++)
            {
               names[i] = raw.sqlite3_column_name(stmt, i).utf8_to_string();
               decls[i] = raw.sqlite3_column_decltype(stmt, i).utf8_to_string();
               origins[i] = (raw.sqlite3_column_table_name(stmt, i).utf8_to_string(), raw.sqlite3_column_origin_name(stmt, i).utf8_to_string());
            }
            var rows = new List<object[]>();
            _lastOrigins = origins;
            if (fmtOnly) return rows;
            int rc;
            while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
            {
               var row = new object[n];
               for (int i = 0; i < n; i++) row[i] = ColumnValue(stmt, i);
               rows.Add(row);
            }
            if (rc != raw.SQLITE_DONE) throw Translate(raw.sqlite3_errmsg(Db).utf8_to_string(), sql);
            // Set again after the rows: functions of the database run queries of their own meanwhile.
            _lastOrigins = origins;
            return rows;
         }
         finally { raw.sqlite3_finalize(stmt); }
      }

      private object Scalar(string sql, Dictionary<string, object> binds)
      {
         var rows = QueryRows(sql, binds);
         return rows.Count == 0 || rows[0].Length == 0 ? null : rows[0][0];
      }

      /// <summary>SQLite's error messages as SQL Server's numbered errors.</summary>
      public static TsqlException Translate(string msg, string sql)
      {
         msg = msg ?? "";
         if (msg.StartsWith("UNIQUE constraint failed"))
            return new TsqlException(2627, "Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key (" + msg.Substring(msg.IndexOf(':') + 1).Trim() + ").", 14);
         if (msg.StartsWith("NOT NULL constraint failed"))
            return new TsqlException(515, "Cannot insert the value NULL into column '" + msg.Substring(msg.IndexOf(':') + 1).Trim() + "'; column does not allow nulls. INSERT fails.", 16, 2);
         if (msg.StartsWith("FOREIGN KEY constraint failed"))
            return new TsqlException(547, "The statement conflicted with a FOREIGN KEY constraint.", 16, 0);
         if (msg.StartsWith("CHECK constraint failed"))
            return new TsqlException(547, "The statement conflicted with the CHECK constraint (" + msg.Substring(msg.IndexOf(':') + 1).Trim() + ").", 16, 0);
         if (msg.StartsWith("no such table"))
            return new TsqlException(208, "Invalid object name '" + msg.Substring(msg.IndexOf(':') + 1).Trim() + "'.", 16, 1);
         if (msg.StartsWith("no such column"))
            return new TsqlException(207, "Invalid column name '" + msg.Substring(msg.IndexOf(':') + 1).Trim() + "'.", 16, 1);
         if (msg.Contains("already exists"))
            return new TsqlException(2714, "There is already an object named " + msg.Replace("already exists", "").Trim() + " in the database.", 16, 6);
         if (msg.Contains("database is locked"))
            return new TsqlException(1222, "Lock request time out period exceeded.", 16, 56);
         // Any SQLite message not matched above becomes number 50000 with SQLite's text and up to
         // 300 characters of the SQL. SQL Server uses 50000 for user-raised errors, not for engine
         // failures.
         return new TsqlException(50000, "SQLite: " + msg + " [" + (sql.Length > 300 ? sql.Substring(0, 300) + "..." : sql) + "]", 16);
      }

      public Dictionary<string, string> ColumnTypes(string physical)
      {
         if (physical == null) return new Dictionary<string, string>();
         if (_columnCache.TryGetValue(physical, out var d)) return d;
         d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
         foreach (var r in QueryRows("SELECT name, type FROM pragma_table_info(@b0)", new Dictionary<string, object> { ["@b0"] = physical }))
            d[(string)r[0]] = (string)r[1];
         var m = Regex.Match(TableSql(physical) ?? "", "\"((?:[^\"]|\"\")+)\" INTEGER PRIMARY KEY AUTOINCREMENT /\\*" + IdentityType + "(.+?)\\*/");
         if (m.Success) d[m.Groups[1].Value.Replace("\"\"", "\"")] = m.Groups[2].Value;
         _columnCache[physical] = d;
         return d;
      }

      private string TableSql(string physical) =>
         Scalar("SELECT sql FROM sqlite_master WHERE name = @b0 COLLATE NOCASE UNION ALL SELECT sql FROM temp.sqlite_master WHERE name = @b0 COLLATE NOCASE",
                new Dictionary<string, object> { ["@b0"] = physical }) as string;

      private bool HasIdentity(string physical)
      {
         var sql = TableSql(physical);
         return sql != null && sql.IndexOf("AUTOINCREMENT", StringComparison.OrdinalIgnoreCase) >= 0;
      }

      // ------------------------------------------------------------ values

      /// <summary>A stored value in the SQL Server type that the result column has.</summary>
      public static object Coerce(object v, ColumnInfo c)
      {
         if (v == null || v is DBNull) return null;
         try
         {
            switch (c.Type)
            {
               case SqlType.Int: case SqlType.BigInt: case SqlType.SmallInt: case SqlType.TinyInt: return Values.ToLong(v);
               case SqlType.Bit: return Values.ToBool(v);
               case SqlType.Float: case SqlType.Real: return Values.ToDouble(v);
               case SqlType.Decimal: case SqlType.Money: return Values.ToDecimal(v);
               case SqlType.DateTime: case SqlType.Date: return Values.ToDateTime(v);
               case SqlType.Guid: return Values.ToGuid(v);
               case SqlType.VarBinary: return Values.ToBytes(v);
               default: return Values.ToText(v);
            }
         }
         catch (Exception e) when (!(e is TsqlException))
         {
            if (c.Type == SqlType.DateTime || c.Type == SqlType.Date)
               throw new TsqlException(241, "Conversion failed when converting date and/or time from character string.");
            throw new TsqlException(245, "Conversion failed when converting the value '" + Values.ToText(v) + "' to data type " + c.Type.ToString().ToLowerInvariant() + ".");
         }
      }

      /// <summary>A value stored into a variable of a declared type, in SQLite's form.</summary>
      public static object ToVariable(object v, TypeMap t)
      {
         if (v == null || v is DBNull || t == null || !t.Known) return v is DBNull ? null : v;
         var c = t.Column("");
         object typed = Coerce(v, c);
         if (typed is string s && t.Length > 0 && s.Length > t.Length) typed = s.Substring(0, t.Length);
         if (c.Type == SqlType.Decimal && typed is decimal m) typed = decimal.Round(m, c.Scale);
         var stored = Values.ToSqlite(typed);
         return stored is DBNull ? null : stored;
      }

      private ResultSet BuildResult(List<object[]> rows, string[] names, string[] decls, Emitter.QueryShape shape)
      {
         var rs = new ResultSet();
         int n = names.Length;
         bool useHints = shape != null && shape.Hints.Count == n;
         for (int i = 0; i < n; i++)
         {
            TypeMap hint = useHints ? shape.Hints[i] : null;
            if (hint == null || !hint.Known)
            {
               var fromDecl = TypeMap.Parse(decls[i]);
               hint = fromDecl.Known ? fromDecl : null;
            }
            ColumnInfo c;
            if (hint != null)
            {
               c = hint.Column(names[i]);
               if (c.Type == SqlType.Int && rows.Any(r => r[i] is long l && (l > int.MaxValue || l < int.MinValue))) c.Type = SqlType.BigInt;
               if (c.Type == SqlType.Int && rows.Any(r => r[i] is double)) c.Type = SqlType.Float;
               if (c.Type == SqlType.NVarChar && c.Length > 0 && rows.Any(r => r[i] != null && Values.ToText(r[i]).Length > c.Length)) c.Length = -1;
            }
            else c = Infer(names[i], rows, i);
            if (decls[i] == "INTEGER" && c.Type >= SqlType.Int && c.Type <= SqlType.TinyInt && rows.All(r => r[i] != null)) c.Identity = true;
            string name = useHints && shape.Names.Count == n && shape.Names[i] != null ? shape.Names[i] : names[i];
            c.Name = name;
            rs.Columns.Add(c);
         }
         foreach (var r in rows)
         {
            var row = new object[n];
            for (int i = 0; i < n; i++) row[i] = Coerce(r[i], rs.Columns[i]);
            rs.Rows.Add(row);
         }
         if (_browse && _lastOrigins != null && _lastOrigins.Length == n) AddBrowseInfo(rs);
         return rs;
      }

      private void AddBrowseInfo(ResultSet rs)
      {
         rs.BrowseTables = new List<string[]>();
         rs.BrowseColumns = new List<(byte, bool, string)>();
         var index = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
         foreach (var (table, column) in _lastOrigins)
         {
            if (table == null || column == null) { rs.BrowseColumns.Add((0, false, null)); continue; }
            if (!index.TryGetValue(table, out int t))
            {
               rs.BrowseTables.Add(new[] { Names.SchemaName(table), Names.BaseName(table) });
               t = index[table] = rs.BrowseTables.Count;
            }
            bool key = Values.ToLong(Scalar("SELECT pk FROM pragma_table_info(@b0) WHERE name = @b1", new Dictionary<string, object> { ["@b0"] = table, ["@b1"] = column }) ?? 0L) > 0;
            rs.BrowseColumns.Add(((byte)t, key, column));
         }
      }

      private static ColumnInfo Infer(string name, List<object[]> rows, int i)
      {
         bool anyLong = false, big = false, anyDouble = false, anyText = false, anyBlob = false;
         int maxText = 0;
         foreach (var r in rows)
         {
            switch (r[i])
            {
               case long l: anyLong = true; if (l > int.MaxValue || l < int.MinValue) big = true; break;
               case double _: anyDouble = true; break;
               case string s: anyText = true; maxText = Math.Max(maxText, s.Length); break;
               case byte[] _: anyBlob = true; break;
            }
         }
         if (anyText) return new ColumnInfo(name, SqlType.NVarChar, maxText > 4000 ? -1 : 4000);
         if (anyBlob) return new ColumnInfo(name, SqlType.VarBinary, -1);
         if (anyDouble) return new ColumnInfo(name, SqlType.Float);
         if (anyLong && big) return new ColumnInfo(name, SqlType.BigInt);
         return new ColumnInfo(name, SqlType.Int);
      }

      // ------------------------------------------------------------ globals

      public object GlobalVariable(string name, Scope scope)
      {
         switch (name.ToUpperInvariant())
         {
            case "@@ROWCOUNT": return RowCount;
            case "@@IDENTITY": return Identity;
            case "@@TRANCOUNT": return (long)_tranCount;
            case "@@ERROR": return (long)LastError;
            case "@@SPID": return (long)_spid;
            case "@@VERSION": return "Microsoft SQL Server stand-in 15.0.2000 on SQLite " + raw.sqlite3_libversion().utf8_to_string();
            case "@@SERVERNAME": return _server.Name;
            case "@@SERVICENAME": return "MSSQLSERVER";
            case "@@LANGUAGE": return "us_english";
            // Fixed at -1 in this stub, whereas SQL Server returns the outcome of the session's
            // last FETCH, such as 0 after a row was fetched.
            case "@@FETCH_STATUS": return -1L;
            // Here this is 1 in any procedure or RPC scope and 0 in a plain batch, whereas SQL
            // Server adds a level for each nested call, so a procedure called from another one
            // still reads 1 here.
            case "@@NESTLEVEL": return scope.InProc ? 1L : 0L;
            default: throw new TsqlException(137, "Must declare the scalar variable \"" + name + "\".", 15);
         }
      }

      public object ServerProperty(ScalarExpression e, Emitter em)
      {
         string p = (EvalConstant(e, em) as string ?? "").ToLowerInvariant();
         switch (p)
         {
            case "productversion": return "15.0.2000.5";
            case "productlevel": return "RTM";
            case "edition": return "SQLite stand-in";
            // These properties give fixed values whatever engine runs, while SQL Server reports
            // its real edition and build.
            case "engineedition": return 3L;
            case "servername": case "machinename": return _server.Name;
            case "instancename": return null;
            case "isintegratedsecurityonly": return 0L;
            case "collation": return "SQL_Latin1_General_CP1_CI_AS";
            case "processid": return (long)Environment.ProcessId;
            default: return null;
         }
      }

      private object EvalConstant(ScalarExpression e, Emitter em)
      {
         if (e is StringLiteral s) return s.Value;
         return Scalar("SELECT " + em.Expr(e), em.Binds);
      }

      public long DatabaseId(string name)
      {
         var names = _server.Databases.Names().ToList();
         int i = names.FindIndex(n => n.Equals(name, StringComparison.OrdinalIgnoreCase));
         // An ID is the 1-based position of the name in Names(), so it can change when that list
         // changes. SQL Server assigns each database a fixed ID, with the system databases first.
         return i < 0 ? 0 : i + 1;
      }

      public object DatabaseIdOf(ScalarExpression e, Emitter em)
      {
         var name = EvalConstant(e, em) as string;
         long id = name == null ? 0 : DatabaseId(name);
         return id == 0 ? null : id;
      }

      public object DatabaseNameOf(ScalarExpression e, Emitter em)
      {
         long id = Values.ToLong(EvalConstant(e, em));
         var names = _server.Databases.Names().ToList();
         return id >= 1 && id <= names.Count ? names[(int)id - 1] : null;
      }

      /// <summary>The catalog answers that live outside the file: databases and their files.</summary>
      private void RefreshCatalog(Emitter em)
      {
         foreach (var t in em.CatalogTablesUsed.Distinct())
         {
            switch (t)
            {
               case "sys_databases":
                  Raw.Exec(Db, "CREATE TEMP TABLE IF NOT EXISTS sys_databases (name TEXT, database_id INTEGER, create_date TEXT, compatibility_level INTEGER, state INTEGER, state_desc TEXT, recovery_model_desc TEXT, owner_sid BLOB); DELETE FROM temp.sys_databases;");
                  foreach (var n in _server.Databases.Names())
                  {
                     var created = File.GetCreationTime(_server.Databases.PathOf(n));
                     Run("INSERT INTO temp.sys_databases VALUES (@b0, @b1, @b2, 150, 0, 'ONLINE', 'SIMPLE', NULL)",
                         new Dictionary<string, object> { ["@b0"] = n, ["@b1"] = DatabaseId(n), ["@b2"] = created.ToString(Values.DateFormat) });
                  }
                  break;
               case "sys_database_files":
                  {
                     Raw.Exec(Db, "CREATE TEMP TABLE IF NOT EXISTS sys_database_files (file_id INTEGER, name TEXT, physical_name TEXT, type INTEGER, type_desc TEXT, size INTEGER, max_size INTEGER, growth INTEGER); DELETE FROM temp.sys_database_files;");
                     var path = _server.Databases.PathOf(Database);
                     long pages = (new FileInfo(path).Length + 8191) / 8192;
                     var wal = path + "-wal";
                     long walPages = File.Exists(wal) ? (new FileInfo(wal).Length + 8191) / 8192 : 0;
                     Run("INSERT INTO temp.sys_database_files VALUES (1, @b0, @b1, 0, 'ROWS', @b2, -1, 128), (2, @b3, @b4, 1, 'LOG', @b5, -1, 128)",
                         new Dictionary<string, object> { ["@b0"] = Database, ["@b1"] = path, ["@b2"] = pages, ["@b3"] = Database + "_log", ["@b4"] = wal, ["@b5"] = walPages });
                     break;
                  }
               case "sys_dm_db_index_physical_stats":
                  // One row for each table's own storage (index 1) and one for each index; SQLite
                  // keeps its b-trees without the fragmentation SQL Server reports, so 0 percent.
                  Raw.Exec(Db, "CREATE TEMP TABLE IF NOT EXISTS sys_dm_db_index_physical_stats (database_id INTEGER, object_id INTEGER, index_id INTEGER, partition_number INTEGER, index_type_desc TEXT, alloc_unit_type_desc TEXT, index_depth INTEGER, avg_fragmentation_in_percent REAL, fragment_count INTEGER, avg_fragment_size_in_pages REAL, page_count INTEGER); DELETE FROM temp.sys_dm_db_index_physical_stats;" +
                               "INSERT INTO temp.sys_dm_db_index_physical_stats SELECT " + DatabaseId(Database) + ", object_id, 1, 1, 'CLUSTERED INDEX', 'IN_ROW_DATA', 1, 0.0, 1, 1.0, 1 FROM sys_tables;" +
                               "INSERT INTO temp.sys_dm_db_index_physical_stats SELECT " + DatabaseId(Database) + ", object_id, index_id + 1, 1, 'NONCLUSTERED INDEX', 'IN_ROW_DATA', 1, 0.0, 1, 1.0, 1 FROM sys_indexes;");
                  break;
            }
         }
      }
   }
}
