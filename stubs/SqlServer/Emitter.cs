// Stands in for SQL Server: turns the T-SQL expressions and queries that ScriptDom parsed into
// SQLite's dialect - names, TOP, the built-in functions, string '+', variables as bound
// parameters - and works out the SQL Server type of each selected column.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
   internal sealed class Emitter
   {
      private readonly Session _s;
      private readonly Scope _scope;
      public readonly Dictionary<string, object> Binds = new Dictionary<string, object>(StringComparer.Ordinal);
      private readonly Dictionary<string, string> _varParams = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      // FROM scopes for column types: qualifier -> physical table name.
      private readonly List<Dictionary<string, string>> _tables = new List<Dictionary<string, string>>();
      public readonly List<string> CatalogTablesUsed = new List<string>();
      public readonly HashSet<string> Ctes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

      /// <summary>WITH name (columns) AS (query), ... written before a statement.</summary>
      public string With(WithCtesAndXmlNamespaces w)
      {
         if (w == null) return "";
         var parts = new List<string>();
         foreach (var cte in w.CommonTableExpressions)
         {
            string cols = cte.Columns != null && cte.Columns.Count > 0 ? " (" + string.Join(", ", cte.Columns.Select(Id)) + ")" : "";
            Ctes.Add(cte.ExpressionName.Value);
            parts.Add(Names.Quote(cte.ExpressionName.Value) + cols + " AS (" + Query(cte.QueryExpression) + ")");
         }
         return "WITH " + string.Join(", ", parts) + " ";
      }

      public Emitter(Session s, Scope scope) { _s = s; _scope = scope; }

      private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

      /// <summary>Values are written into the SQL text (views, defaults and checks take no parameters).</summary>
      public bool Inline;

      public string Bind(object value)
      {
         if (Inline)
         {
            switch (Values.ToSqlite(value))
            {
               case DBNull _: return "NULL";
               case long l: return l.ToString(Inv);
               case double d: return d.ToString("R", Inv);
               case byte[] b: return "X'" + Convert.ToHexString(b) + "'";
               case object o: return "'" + Values.ToText(o).Replace("'", "''") + "'";
            }
         }
         string name = "@b" + Binds.Count;
         Binds[name] = Values.ToSqlite(value);
         return name;
      }

      private string BindVariable(string name)
      {
         if (_varParams.TryGetValue(name, out var p)) return p;
         var v = _scope.Get(name);
         p = Bind(v.Value);
         _varParams[name] = p;
         return p;
      }

      public static string Id(Identifier id) => Names.Quote(id.Value);

      // ---------------------------------------------------------------- names

      public string TableName(SchemaObjectName n, out string physical)
      {
         string schema = n.SchemaIdentifier?.Value;
         string name = n.BaseIdentifier.Value;
         if (n.DatabaseIdentifier != null && !string.IsNullOrEmpty(n.DatabaseIdentifier.Value)
             && !n.DatabaseIdentifier.Value.Equals(_s.Database, StringComparison.OrdinalIgnoreCase)
             && !(schema ?? "").Equals("sys", StringComparison.OrdinalIgnoreCase))
            throw new TsqlException(40515, "Reference to database and/or server name in '" + n.DatabaseIdentifier.Value + "." + schema + "." + name + "' is not supported by the SQL Server stand-in.");
         if (schema == null && Ctes.Contains(name)) { physical = null; return Names.Quote(name); }
         string catalog = CatalogView(schema, name);
         if (catalog != null) { physical = catalog; CatalogTablesUsed.Add(catalog); return catalog; }
         physical = Names.Physical(schema, name);
         if (name.StartsWith("#")) return "temp." + Names.Quote(physical);
         return Names.Quote(physical);
      }

      private static string CatalogView(string schema, string name)
      {
         string s = (schema ?? "").ToLowerInvariant(), n = name.ToLowerInvariant();
         if (s == "sys")
         {
            switch (n)
            {
               case "objects": case "all_objects": case "tables": case "views": case "procedures": case "columns": case "all_columns":
               case "schemas": case "foreign_keys": case "foreign_key_columns": case "default_constraints": case "indexes": case "databases":
               case "database_files":
                  return "sys_" + (n.StartsWith("all_") ? n.Substring(4) : n);
               case "sysobjects": case "syscolumns": case "sysindexes": return n;
            }
         }
         else if (s == "information_schema")
         {
            switch (n)
            {
               case "tables": case "columns": case "routines": case "views": return "information_schema_" + n;
            }
         }
         else if (s == "" || s == "dbo")
         {
            switch (n)
            {
               case "sysobjects": case "syscolumns": case "sysindexes": case "sysdatabases": return n == "sysdatabases" ? "sys_databases" : n;
            }
         }
         return null;
      }

      // ---------------------------------------------------------------- queries

      public sealed class QueryShape
      {
         public List<TypeMap> Hints = new List<TypeMap>();
         public List<string> Names = new List<string>();   // null: the name SQLite gives
         public List<SelectSetVariable> Assignments = new List<SelectSetVariable>();
      }

      public string Query(QueryExpression q, QueryShape shape = null)
      {
         switch (q)
         {
            case QuerySpecification spec: return Spec(spec, shape, q.OrderByClause, q.OffsetClause);
            case QueryParenthesisExpression p:
               {
                  if (p.OrderByClause == null && p.OffsetClause == null) return Query(p.QueryExpression, shape);
                  return "SELECT * FROM (" + Query(p.QueryExpression, shape) + ")" + OrderBy(p.OrderByClause) + Limit(null, p.OffsetClause);
               }
            case BinaryQueryExpression b:
               {
                  string op;
                  switch (b.BinaryQueryExpressionType)
                  {
                     case BinaryQueryExpressionType.Union: op = b.All ? " UNION ALL " : " UNION "; break;
                     case BinaryQueryExpressionType.Except: op = " EXCEPT "; break;
                     default: op = " INTERSECT "; break;
                  }
                  string left = Compound(b.FirstQueryExpression, shape);
                  string right = Compound(b.SecondQueryExpression, null);
                  return left + op + right + OrderBy(b.OrderByClause) + Limit(null, b.OffsetClause);
               }
            default: throw Unsupported(q);
         }
      }

      private string Compound(QueryExpression q, QueryShape shape)
      {
         var text = Query(q, shape);
         // SQLite takes no parentheses, ORDER BY or LIMIT in a compound's members: wrap them.
         if (q is QueryParenthesisExpression || q.OrderByClause != null || (q is QuerySpecification s && s.TopRowFilter != null))
            return "SELECT * FROM (" + text + ")";
         return text;
      }

      private string Spec(QuerySpecification q, QueryShape shape, OrderByClause orderBy, OffsetClause offset)
      {
         var sb = new StringBuilder("SELECT ");
         if (q.UniqueRowFilter == UniqueRowFilter.Distinct) sb.Append("DISTINCT ");
         var tables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
         _tables.Add(tables);
         try
         {
            string from = "";
            if (q.FromClause != null)
               from = " FROM " + string.Join(", ", q.FromClause.TableReferences.Select(t => Table(t, tables)));
            var cols = new List<string>();
            foreach (var e in q.SelectElements)
            {
               switch (e)
               {
                  case SelectStarExpression star:
                     cols.Add(star.Qualifier == null ? "*" : Qualifier(star.Qualifier, star.Qualifier.Count) + ".*");
                     if (shape != null)
                        foreach (var kv in StarColumns(star, tables)) { shape.Hints.Add(kv); shape.Names.Add(null); }
                     break;
                  case SelectScalarExpression se:
                     {
                        string expr = Expr(se.Expression);
                        string alias = se.ColumnName?.Value;
                        if (alias != null) cols.Add(expr + " AS " + Names.Quote(alias));
                        else if (se.Expression is ColumnReferenceExpression) cols.Add(expr);
                        else cols.Add(expr);
                        if (shape != null)
                        {
                           shape.Hints.Add(Hint(se.Expression));
                           shape.Names.Add(alias ?? (se.Expression is ColumnReferenceExpression cr && cr.ColumnType == ColumnType.Regular
                                                     ? cr.MultiPartIdentifier.Identifiers.Last().Value : ""));
                        }
                        break;
                     }
                  case SelectSetVariable sv:
                     cols.Add(Expr(sv.Expression));
                     shape?.Assignments.Add(sv);
                     break;
                  default: throw Unsupported(e);
               }
            }
            sb.Append(string.Join(", ", cols));
            sb.Append(from);
            if (q.WhereClause?.SearchCondition != null) sb.Append(" WHERE ").Append(Bool(q.WhereClause.SearchCondition));
            if (q.GroupByClause != null)
               sb.Append(" GROUP BY ").Append(string.Join(", ", q.GroupByClause.GroupingSpecifications.Select(g =>
                  g is ExpressionGroupingSpecification eg ? Expr(eg.Expression) : throw Unsupported(g))));
            if (q.HavingClause != null) sb.Append(" HAVING ").Append(Bool(q.HavingClause.SearchCondition));
            sb.Append(OrderBy(orderBy));
            sb.Append(Limit(q.TopRowFilter, offset));
         }
         finally { _tables.RemoveAt(_tables.Count - 1); }
         return sb.ToString();
      }

      private IEnumerable<TypeMap> StarColumns(SelectStarExpression star, Dictionary<string, string> tables)
      {
         IEnumerable<string> which = star.Qualifier == null ? tables.Values.Distinct()
            : tables.TryGetValue(star.Qualifier.Identifiers.Last().Value, out var p) ? new[] { p } : new string[0];
         foreach (var t in which)
            foreach (var c in _s.ColumnTypes(t)) yield return TypeMap.Parse(c.Value);
      }

      private string OrderBy(OrderByClause o)
      {
         if (o == null) return "";
         return " ORDER BY " + string.Join(", ", o.OrderByElements.Select(e =>
            Expr(e.Expression) + (e.SortOrder == SortOrder.Descending ? " DESC" : e.SortOrder == SortOrder.Ascending ? " ASC" : "")));
      }

      public string Limit(TopRowFilter top, OffsetClause offset)
      {
         if (top != null && top.Percent && top.Expression is IntegerLiteral hundred && hundred.Value == "100" && offset == null) return "";
         // TOP n PERCENT is refused here except for 100 PERCENT with no OFFSET, while SQL Server
         // accepts any percentage.
         if (top != null && top.Percent) throw new TsqlException(40516, "TOP ... PERCENT is not supported by the SQL Server stand-in.");
         if (offset != null)
            return " LIMIT " + (offset.FetchExpression != null ? Expr(offset.FetchExpression) : "-1") + " OFFSET " + Expr(offset.OffsetExpression);
         if (top != null) return " LIMIT " + Expr(top.Expression);
         return "";
      }

      public string Table(TableReference t, Dictionary<string, string> tables)
      {
         switch (t)
         {
            case NamedTableReference n:
               {
                  string name = TableName(n.SchemaObject, out var physical);
                  string alias = n.Alias?.Value;
                  string qualifier = alias ?? n.SchemaObject.BaseIdentifier.Value;
                  tables[qualifier] = physical;
                  if (alias != null) return name + " AS " + Names.Quote(alias);
                  // Every table is known in the query by its base name, whatever its schema: that
                  // is how "[schema].[table].[column]" and "sys.objects.name" are written here.
                  if (physical != null && physical != n.SchemaObject.BaseIdentifier.Value) return name + " AS " + Names.Quote(n.SchemaObject.BaseIdentifier.Value);
                  return name;
               }
            case VariableTableReference vt:
               {
                  string physical = _scope.TableVariable(vt.Variable.Name);
                  string alias = vt.Alias?.Value ?? vt.Variable.Name;
                  tables[alias] = physical;
                  return "temp." + Names.Quote(physical) + " AS " + Names.Quote(alias);
               }
            case OpenXmlTableReference ox:
               {
                  string physical = _s.OpenXml(ox, this, _scope);
                  string alias = ox.Alias?.Value ?? "openxml";
                  tables[alias] = physical;
                  return "temp." + Names.Quote(physical) + " AS " + Names.Quote(alias);
               }
            case QualifiedJoin j:
               {
                  string kind;
                  switch (j.QualifiedJoinType)
                  {
                     case QualifiedJoinType.Inner: kind = " INNER JOIN "; break;
                     case QualifiedJoinType.LeftOuter: kind = " LEFT JOIN "; break;
                     case QualifiedJoinType.RightOuter: kind = " RIGHT JOIN "; break;
                     default: kind = " FULL JOIN "; break;
                  }
                  string a = Table(j.FirstTableReference, tables);
                  string b = Table(j.SecondTableReference, tables);
                  return a + kind + b + " ON " + Bool(j.SearchCondition);
               }
            case UnqualifiedJoin u:
               if (u.UnqualifiedJoinType != UnqualifiedJoinType.CrossJoin) throw Unsupported(u);
               return Table(u.FirstTableReference, tables) + " CROSS JOIN " + Table(u.SecondTableReference, tables);
            case JoinParenthesisTableReference p:
               return "(" + Table(p.Join, tables) + ")";
            case QueryDerivedTable d:
               tables[d.Alias.Value] = null;
               return "(" + Query(d.QueryExpression) + ") AS " + Names.Quote(d.Alias.Value);
            case SchemaObjectFunctionTableReference f:
               {
                  string fn = f.SchemaObject.BaseIdentifier.Value.ToLowerInvariant();
                  if (fn == "dm_db_index_physical_stats")
                  {
                     // SQLite keeps no fragmentation: every table's indexes are reported unfragmented.
                     CatalogTablesUsed.Add("sys_dm_db_index_physical_stats");
                     string alias = f.Alias?.Value ?? "dm_db_index_physical_stats";
                     tables[alias] = null;
                     return "sys_dm_db_index_physical_stats AS " + Names.Quote(alias);
                  }
                  {
                     // A table-valued function of the database: run it into a table first.
                     var args = f.Parameters.Select(a => a is DefaultLiteral ? null : _s.EvaluateForEmitter(a, _scope)).ToList();
                     string physical = _s.RunTableFunction(f.SchemaObject, args);
                     string alias = f.Alias?.Value ?? f.SchemaObject.BaseIdentifier.Value;
                     tables[alias] = physical;
                     return "temp." + Names.Quote(physical) + " AS " + Names.Quote(alias);
                  }
               }
            default: throw Unsupported(t);
         }
      }

      // ---------------------------------------------------------------- expressions

      public string Expr(ScalarExpression e)
      {
         switch (e)
         {
            case null: return "NULL";
            case IntegerLiteral i: return i.Value;
            case NumericLiteral n: return n.Value;
            case RealLiteral r: return r.Value;
            case MoneyLiteral m: return m.Value.TrimStart('$');
            case StringLiteral s: return "'" + s.Value.Replace("'", "''") + "'";
            case NullLiteral _: return "NULL";
            case BinaryLiteral b:
               {
                  string hex = b.Value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? b.Value.Substring(2) : b.Value;
                  if (hex.Length % 2 == 1) hex = "0" + hex;
                  return "X'" + hex + "'";
               }
            case VariableReference v: return BindVariable(v.Name);
            case GlobalVariableExpression g: return Bind(_s.GlobalVariable(g.Name, _scope));
            case ColumnReferenceExpression c: return Column(c);
            case ParenthesisExpression p: return "(" + Expr(p.Expression) + ")";
            case UnaryExpression u:
               return (u.UnaryExpressionType == UnaryExpressionType.Negative ? "-" : u.UnaryExpressionType == UnaryExpressionType.BitwiseNot ? "~" : "+") + Expr(u.Expression);
            case BinaryExpression b: return Binary(b);
            case FunctionCall f: return Function(f);
            case LeftFunctionCall l: return "substr(" + Expr(l.Parameters[0]) + ", 1, " + Expr(l.Parameters[1]) + ")";
            case RightFunctionCall r:
               {
                  string s = Expr(r.Parameters[0]), n = Expr(r.Parameters[1]);
                  return "substr(" + s + ", max(length(" + s + ") - (" + n + ") + 1, 1))";
               }
            case CastCall c: return Cast(c.Parameter, c.DataType, null);
            case ConvertCall c: return Cast(c.Parameter, c.DataType, c.Style);
            case TryCastCall c: return Cast(c.Parameter, c.DataType, null);
            case TryConvertCall c: return Cast(c.Parameter, c.DataType, c.Style);
            case SearchedCaseExpression sc:
               return "CASE" + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Bool(w.WhenExpression) + " THEN " + Expr(w.ThenExpression)))
                      + (sc.ElseExpression != null ? " ELSE " + Expr(sc.ElseExpression) : "") + " END";
            case SimpleCaseExpression sc:
               return "CASE " + Expr(sc.InputExpression) + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Expr(w.WhenExpression) + " THEN " + Expr(w.ThenExpression)))
                      + (sc.ElseExpression != null ? " ELSE " + Expr(sc.ElseExpression) : "") + " END";
            case CoalesceExpression co: return "coalesce(" + string.Join(", ", co.Expressions.Select(Expr)) + ")";
            case NullIfExpression ni: return "nullif(" + Expr(ni.FirstExpression) + ", " + Expr(ni.SecondExpression) + ")";
            case IIfCall ii: return "CASE WHEN " + Bool(ii.Predicate) + " THEN " + Expr(ii.ThenExpression) + " ELSE " + Expr(ii.ElseExpression) + " END";
            case ScalarSubquery sq: return "(" + Query(sq.QueryExpression) + ")";
            case ParameterlessCall pc:
               switch (pc.ParameterlessCallType)
               {
                  case ParameterlessCallType.CurrentTimestamp: return "tsql_getdate()";
                  default: return Bind(_s.UserName);
               }
            default: throw Unsupported(e);
         }
      }

      private string Qualifier(MultiPartIdentifier m, int count)
      {
         // [schema].[table] qualifiers are written as the table's base name, which is also the
         // alias every table in a FROM clause gets.
         return Names.Quote(m.Identifiers[count - 1].Value);
      }

      private string Column(ColumnReferenceExpression c)
      {
         if (c.ColumnType == ColumnType.Wildcard)
            return c.MultiPartIdentifier == null ? "*" : Qualifier(c.MultiPartIdentifier, c.MultiPartIdentifier.Count) + ".*";
         if (c.ColumnType == ColumnType.IdentityCol || c.ColumnType == ColumnType.RowGuidCol) return "rowid";
         var ids = c.MultiPartIdentifier.Identifiers;
         string col = Names.Quote(ids[ids.Count - 1].Value);
         if (ids.Count == 1) return col;
         return Qualifier(c.MultiPartIdentifier, ids.Count - 1) + "." + col;
      }

      private string Binary(BinaryExpression b)
      {
         string l = Expr(b.FirstExpression), r = Expr(b.SecondExpression);
         switch (b.BinaryExpressionType)
         {
            case BinaryExpressionType.Add:
               {
                  var hl = Hint(b.FirstExpression); var hr = Hint(b.SecondExpression);
                  bool sl = hl?.Sql == SqlType.NVarChar, sr = hr?.Sql == SqlType.NVarChar;
                  if (sl && sr) return "(" + l + " || " + r + ")";
                  if (hl != null && hr != null && !sl && !sr && hl.Sql != SqlType.DateTime && hr.Sql != SqlType.DateTime) return "(" + l + " + " + r + ")";
                  if ((hl?.Sql == SqlType.DateTime) != (hr?.Sql == SqlType.DateTime))
                     return "tsql_dateadd('day', " + (hl?.Sql == SqlType.DateTime ? r + ", " + l : l + ", " + r) + ")";
                  return "tsql_add(" + l + ", " + r + ")";
               }
            case BinaryExpressionType.Subtract:
               if (Hint(b.FirstExpression)?.Sql == SqlType.DateTime && Hint(b.SecondExpression)?.Sql != SqlType.DateTime)
                  return "tsql_dateadd('day', -(" + r + "), " + l + ")";
               return "(" + l + " - " + r + ")";
            case BinaryExpressionType.Multiply: return "(" + l + " * " + r + ")";
            case BinaryExpressionType.Divide: return "(" + l + " / " + r + ")";
            case BinaryExpressionType.Modulo: return "(" + l + " % " + r + ")";
            case BinaryExpressionType.BitwiseAnd: return "(" + l + " & " + r + ")";
            case BinaryExpressionType.BitwiseOr: return "(" + l + " | " + r + ")";
            case BinaryExpressionType.BitwiseXor: return "((" + l + " | " + r + ") - (" + l + " & " + r + "))";
            default: throw Unsupported(b);
         }
      }

      public static string TypeText(DataTypeReference t)
      {
         // The declared type as written, brackets dropped: "nvarchar(50)", "decimal(18,2)".
         var sb = new StringBuilder();
         for (int i = t.FirstTokenIndex; i <= t.LastTokenIndex; i++)
         {
            var tok = t.ScriptTokenStream[i];
            if (tok.TokenType == TSqlTokenType.WhiteSpace) continue;
            string text = tok.Text;
            if (tok.TokenType == TSqlTokenType.QuotedIdentifier) text = text.Trim('[', ']', '"');
            sb.Append(text);
         }
         // SQLite takes only numbers in a type's parentheses: (max) is kept as (-1).
         return sb.ToString().ToLowerInvariant().Replace("(max)", "(-1)");
      }

      private string Cast(ScalarExpression value, DataTypeReference type, ScalarExpression style)
      {
         var tm = TypeMap.Parse(TypeText(type));
         string v = Expr(value);
         switch (tm.Sql)
         {
            case SqlType.Int: case SqlType.BigInt: case SqlType.SmallInt: case SqlType.TinyInt:
               return "CAST(" + v + " AS INTEGER)";
            case SqlType.Bit: return "(CASE WHEN " + v + " IS NULL THEN NULL WHEN " + v + " IN ('true','TRUE','True') THEN 1 WHEN CAST(" + v + " AS REAL) <> 0 THEN 1 ELSE 0 END)";
            case SqlType.Float: case SqlType.Real: case SqlType.Money: return "CAST(" + v + " AS REAL)";
            // The value goes through a SQLite REAL, so it keeps only double precision. SQL
            // Server's decimal is exact up to 38 digits.
            case SqlType.Decimal: return "round(CAST(" + v + " AS REAL), " + tm.Scale + ")";
            case SqlType.DateTime: return "tsql_todate(" + v + ")";
            // A date comes back with ' 00:00:00.000' appended, while SQL Server's date type
            // carries no time part.
            case SqlType.Date: return "(substr(tsql_todate(" + v + "), 1, 10) || ' 00:00:00.000')";
            case SqlType.Guid: return "upper(" + v + ")";
            case SqlType.VarBinary: return "CAST(" + v + " AS BLOB)";
            default:
               {
                  string text = style != null ? "tsql_convert('nvarchar', " + v + ", " + Expr(style) + ")" : CastText(value, v);
                  if (tm.Length > 0 && tm.Name != "ntext" && tm.Name != "text") text = "substr(" + text + ", 1, " + tm.Length + ")";
                  return text;
               }
         }
      }

      private string CastText(ScalarExpression value, string v)
      {
         var h = Hint(value);
         if (h?.Sql == SqlType.Float || h?.Sql == SqlType.Real) return "tsql_convert('nvarchar', " + v + ", NULL)";
         return "CAST(" + v + " AS TEXT)";
      }

      private string DatePartName(ScalarExpression e)
      {
         if (e is ColumnReferenceExpression c) return "'" + Functions.Part(c.MultiPartIdentifier.Identifiers.Last().Value) + "'";
         if (e is IdentifierLiteral il) return "'" + Functions.Part(il.Value) + "'";
         return Expr(e);
      }

      private string Args(FunctionCall f) => string.Join(", ", f.Parameters.Select(Expr));

      private string Function(FunctionCall f)
      {
         string name = f.FunctionName.Value.ToUpperInvariant();
         var p = f.Parameters;
         if (f.CallTarget is MultiPartIdentifierCallTarget target)
         {
            // dbo.Function(...): a scalar function kept in the database.
            string fname = string.Join(".", target.MultiPartIdentifier.Identifiers.Select(i => i.Value)) + "." + f.FunctionName.Value;
            return "tsql_udf(" + string.Join(", ", new[] { "'" + fname.Replace("'", "''") + "'" }.Concat(p.Select(Expr))) + ")";
         }
         if (f.CallTarget != null) throw Unsupported(f);
         if (f.OverClause != null)
         {
            if (name == "ROW_NUMBER" || name == "RANK" || name == "DENSE_RANK" || name == "COUNT" || name == "SUM")
               return name.ToLowerInvariant() + "(" + (name == "COUNT" && p.Count == 1 && p[0] is ColumnReferenceExpression cw && cw.ColumnType == ColumnType.Wildcard ? "*" : Args(f)) + ") OVER (" + Over(f.OverClause) + ")";
            throw Unsupported(f);
         }
         switch (name)
         {
            case "GETDATE": case "SYSDATETIME": case "CURRENT_TIMESTAMP": return "tsql_getdate()";
            case "GETUTCDATE": case "SYSUTCDATETIME": return "tsql_getutcdate()";
            case "ISNULL": return "ifnull(" + Args(f) + ")";
            case "LEN": return "tsql_len(" + Args(f) + ")";
            // This counts the bytes of SQLite's text encoding, UTF-8 by default. SQL Server counts
            // two bytes per nvarchar character.
            case "DATALENGTH": return "length(CAST(" + Expr(p[0]) + " AS BLOB))";
            // SQLite's substr counts a negative start from the end of the string. SQL Server
            // counts it as a position before the first character, so SUBSTRING('abc', -1, 3) gives
            // 'a' there but 'c' here.
            case "SUBSTRING": return "substr(" + Args(f) + ")";
            case "UPPER": case "LOWER": case "LTRIM": case "RTRIM": case "TRIM": case "REPLACE": case "ABS": case "ROUND": case "SIGN":
            case "UNICODE": case "CHAR": case "NCHAR": case "ASCII":
               {
                  string fn = name == "UNICODE" || name == "ASCII" ? "unicode" : name == "CHAR" || name == "NCHAR" ? "char" : name.ToLowerInvariant();
                  // A third ROUND argument is dropped here. In SQL Server a nonzero third argument
                  // truncates instead of rounding.
                  if (name == "ROUND" && p.Count > 2) return "round(" + Expr(p[0]) + ", " + Expr(p[1]) + ")";
                  return fn + "(" + Args(f) + ")";
               }
            case "CHARINDEX": return "tsql_charindex(" + Expr(p[0]) + ", " + Expr(p[1]) + ", " + (p.Count > 2 ? Expr(p[2]) : "NULL") + ")";
            case "PATINDEX": return "tsql_patindex(" + Args(f) + ")";
            case "SPACE": case "REPLICATE": case "REVERSE": case "STUFF": case "FLOOR": case "CEILING": case "POWER": case "SQRT": case "ISNUMERIC": case "PARSENAME":
               return "tsql_" + name.ToLowerInvariant() + "(" + Args(f) + ")";
            // STR's length and decimals arguments are ignored here. SQL Server pads the number to
            // the left to that length, 10 by default, and rounds it to that many decimals.
            case "STR": return "CAST(" + Expr(p[0]) + " AS TEXT)";
            case "CONCAT": return "(" + string.Join(" || ", p.Select(x => "ifnull(" + Expr(x) + ", '')")) + ")";
            case "DATEDIFF": case "DATEDIFF_BIG": return "tsql_datediff(" + DatePartName(p[0]) + ", " + Expr(p[1]) + ", " + Expr(p[2]) + ")";
            case "DATEADD": return "tsql_dateadd(" + DatePartName(p[0]) + ", " + Expr(p[1]) + ", " + Expr(p[2]) + ")";
            case "DATEPART": return "tsql_datepart(" + DatePartName(p[0]) + ", " + Expr(p[1]) + ")";
            case "DATENAME": return "tsql_datename(" + DatePartName(p[0]) + ", " + Expr(p[1]) + ")";
            case "YEAR": case "MONTH": case "DAY": return "tsql_datepart('" + name.ToLowerInvariant() + "', " + Expr(p[0]) + ")";
            case "SCOPE_IDENTITY": return Bind(_s.ScopeIdentity);
            case "IDENT_CURRENT":
               return "(SELECT seq FROM main.sqlite_sequence WHERE name = tsql_objname(" + Expr(p[0]) + ") COLLATE NOCASE)";
            case "NEWID": case "NEWSEQUENTIALID": return "tsql_newid()";
            case "COUNT": case "COUNT_BIG":
               if (p.Count == 1 && p[0] is ColumnReferenceExpression cr && cr.ColumnType == ColumnType.Wildcard) return "count(*)";
               return "count(" + (f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + Args(f) + ")";
            case "SUM": case "AVG": case "MIN": case "MAX":
               {
                  string inner = (f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + Args(f);
                  if (name == "AVG" && IsInteger(Hint(p[0]))) return "CAST(avg(" + inner + ") AS INTEGER)";
                  return name.ToLowerInvariant() + "(" + inner + ")";
               }
            case "OBJECT_ID":
               return "(SELECT standin_oid FROM standin_names WHERE standin_physical = tsql_objname(" + Expr(p[0]) + ") COLLATE NOCASE"
                      + (p.Count > 1 ? " AND standin_type = rtrim(" + Expr(p[1]) + ")" : "") + ")";
            case "STATS_DATE": return "NULL"; // SQLite keeps no date for its statistics
            case "TYPE_ID":
               return "(SELECT standin_oid FROM standin_names WHERE standin_physical = tsql_objname(" + Expr(p[0]) + ") COLLATE NOCASE AND standin_type = 'TT')";
            case "OBJECT_DEFINITION": return "(SELECT standin_definition FROM standin_names WHERE standin_oid = " + Expr(p[0]) + ")";
            case "OBJECT_NAME": return "(SELECT standin_name FROM standin_names WHERE standin_oid = " + Expr(p[0]) + ")";
            // With no argument these give the fixed 'dbo' and 1, while SQL Server gives the
            // caller's default schema.
            case "SCHEMA_NAME": return p.Count == 0 ? "'dbo'" : "(SELECT standin_s.name FROM sys_schemas AS standin_s WHERE standin_s.schema_id = " + Expr(p[0]) + ")";
            case "SCHEMA_ID": return p.Count == 0 ? "1" : "(SELECT standin_s.schema_id FROM sys_schemas AS standin_s WHERE standin_s.name = " + Expr(p[0]) + " COLLATE NOCASE)";
            case "DB_NAME":
               if (p.Count == 0) return "tsql_db_name()";
               return Bind(_s.DatabaseNameOf(p[0], this));
            case "DB_ID":
               if (p.Count == 0) return Bind(_s.DatabaseId(_s.Database));
               return Bind(_s.DatabaseIdOf(p[0], this));
            case "COLUMNPROPERTY":
               return "(SELECT CASE lower(" + Expr(p[2]) + ") WHEN 'columnid' THEN standin_column_id WHEN 'allowsnull' THEN standin_is_nullable WHEN 'isidentity' THEN standin_is_identity "
                      + "WHEN 'precision' THEN standin_precision WHEN 'scale' THEN standin_scale END FROM standin_colprops WHERE standin_oid = " + Expr(p[0]) + " AND standin_name = " + Expr(p[1]) + " COLLATE NOCASE)";
            case "OBJECTPROPERTY":
               return "(SELECT CASE lower(" + Expr(p[1]) + ") WHEN 'isusertable' THEN (standin_type = 'U') WHEN 'isview' THEN (standin_type = 'V') WHEN 'isprocedure' THEN (standin_type = 'P') "
                      + "WHEN 'isforeignkey' THEN (standin_type = 'F') WHEN 'isprimarykey' THEN (standin_type = 'PK') WHEN 'isconstraint' THEN (standin_type IN ('F','PK','D','C','UQ')) "
                      + "WHEN 'ismsshipped' THEN 0 END FROM standin_names WHERE standin_oid = " + Expr(p[0]) + ")";
            case "SERVERPROPERTY": return Bind(_s.ServerProperty(p[0], this));
            case "USER_NAME": case "SUSER_NAME": case "SUSER_SNAME": case "CURRENT_USER": case "SYSTEM_USER": case "ORIGINAL_LOGIN":
               return Bind(_s.UserName);
            case "HOST_NAME": return Bind(Environment.MachineName);
            // This is always empty here. SQL Server gives the application name the connection set.
            case "APP_NAME": return "''";
            // Membership and access checks always pass in this stub, while SQL Server checks the
            // caller's roles and database access.
            case "IS_MEMBER": case "IS_SRVROLEMEMBER": case "HAS_DBACCESS": return "1";
            case "ERROR_MESSAGE": return Bind(_scope.CaughtError?.Message);
            case "ERROR_NUMBER": return Bind(_scope.CaughtError?.Number);
            case "ERROR_SEVERITY": return Bind(_scope.CaughtError == null ? (int?)null : _scope.CaughtError.Severity);
            case "ERROR_STATE": return Bind(_scope.CaughtError == null ? (int?)null : _scope.CaughtError.State);
            case "ERROR_LINE": return Bind(_scope.CaughtError?.Line);
            case "ERROR_PROCEDURE": return Bind(_scope.CaughtError?.Procedure);
            // This gives only 1 or 0. SQL Server also gives -1 when the transaction can no longer
            // be committed.
            case "XACT_STATE": return Bind(_s.InTransaction ? 1 : 0);
            default:
               throw new TsqlException(195, "'" + f.FunctionName.Value + "' is not a recognized built-in function name.", 15);
         }
      }

      private string Over(OverClause o)
      {
         var parts = new List<string>();
         if (o.Partitions != null && o.Partitions.Count > 0) parts.Add("PARTITION BY " + string.Join(", ", o.Partitions.Select(Expr)));
         if (o.OrderByClause != null) parts.Add(OrderBy(o.OrderByClause).Trim());
         return string.Join(" ", parts);
      }

      // ---------------------------------------------------------------- predicates

      public string Bool(BooleanExpression b)
      {
         switch (b)
         {
            case BooleanComparisonExpression c:
               {
                  string op;
                  switch (c.ComparisonType)
                  {
                     case BooleanComparisonType.Equals: op = " = "; break;
                     case BooleanComparisonType.NotEqualToBrackets: case BooleanComparisonType.NotEqualToExclamation: op = " <> "; break;
                     case BooleanComparisonType.GreaterThan: op = " > "; break;
                     case BooleanComparisonType.LessThan: op = " < "; break;
                     case BooleanComparisonType.GreaterThanOrEqualTo: case BooleanComparisonType.NotLessThan: op = " >= "; break;
                     case BooleanComparisonType.LessThanOrEqualTo: case BooleanComparisonType.NotGreaterThan: op = " <= "; break;
                     default: throw Unsupported(c);
                  }
                  // Every comparison here is made case-insensitive whatever the column's
                  // collation. SQL Server follows the collation, so under a case-sensitive one 'a'
                  // = 'A' is false there but true in this stub.
                  return Operand(c.FirstExpression, c.SecondExpression) + op + Operand(c.SecondExpression, c.FirstExpression) + " COLLATE NOCASE";
               }
            case BooleanBinaryExpression bb:
               return Bool(bb.FirstExpression) + (bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + Bool(bb.SecondExpression);
            case BooleanNotExpression n: return "NOT (" + Bool(n.Expression) + ")";
            case BooleanParenthesisExpression p: return "(" + Bool(p.Expression) + ")";
            case BooleanIsNullExpression n: return Expr(n.Expression) + (n.IsNot ? " IS NOT NULL" : " IS NULL");
            case InPredicate i:
               return Expr(i.Expression) + " COLLATE NOCASE" + (i.NotDefined ? " NOT IN (" : " IN (")
                      + (i.Subquery != null ? Query(i.Subquery.QueryExpression) : string.Join(", ", i.Values.Select(Expr))) + ")";
            case LikePredicate l when l.SecondExpression is StringLiteral pl && pl.Value.Contains("["):
               // SQLite's LIKE has no [set] classes.
               return (l.NotDefined ? "NOT " : "") + "tsql_like(" + Expr(l.FirstExpression) + ", " + Expr(l.SecondExpression) + ", "
                      + (l.EscapeExpression != null ? Expr(l.EscapeExpression) : "NULL") + ")";
            case LikePredicate l:
               return Expr(l.FirstExpression) + (l.NotDefined ? " NOT LIKE " : " LIKE ") + Expr(l.SecondExpression)
                      + (l.EscapeExpression != null ? " ESCAPE " + Expr(l.EscapeExpression) : "");
            case ExistsPredicate e: return "EXISTS (" + Query(e.Subquery.QueryExpression) + ")";
            case BooleanTernaryExpression t:
               return Operand(t.FirstExpression, t.SecondExpression) + (t.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? " NOT BETWEEN " : " BETWEEN ")
                      + Operand(t.SecondExpression, t.FirstExpression) + " AND " + Operand(t.ThirdExpression, t.FirstExpression);
            default: throw Unsupported(b);
         }
      }

      /// <summary>
      /// An operand compared with a datetime column is written in the stored date format, so that a
      /// string like '2024-01-31' compares as SQL Server compares dates.
      /// </summary>
      private string Operand(ScalarExpression e, ScalarExpression other)
      {
         string s = Expr(e);
         if (e is StringLiteral && Hint(other) is TypeMap h && (h.Sql == SqlType.DateTime || h.Sql == SqlType.Date)) return "tsql_todate(" + s + ")";
         return s;
      }

      // ---------------------------------------------------------------- types of expressions

      private static bool IsInteger(TypeMap t) =>
         t != null && (t.Sql == SqlType.Int || t.Sql == SqlType.BigInt || t.Sql == SqlType.SmallInt || t.Sql == SqlType.TinyInt);

      private static TypeMap T(string decl) => TypeMap.Parse(decl);

      public TypeMap Hint(ScalarExpression e)
      {
         switch (e)
         {
            case null: return null;
            case IntegerLiteral i: return long.TryParse(i.Value, out var l) && (l > int.MaxValue || l < int.MinValue) ? T("bigint") : T("int");
            case NumericLiteral n:
               {
                  int dot = n.Value.IndexOf('.');
                  int scale = dot < 0 ? 0 : n.Value.Length - dot - 1;
                  return T("decimal(" + Math.Max(n.Value.Replace(".", "").TrimStart('-').Length, 1) + "," + scale + ")");
               }
            case RealLiteral _: return T("float");
            case MoneyLiteral _: return T("money");
            case StringLiteral s: return T((s.IsNational ? "nvarchar(" : "varchar(") + Math.Max(1, Math.Min(s.Value.Length, 4000)) + ")");
            case BinaryLiteral _: return T("varbinary(max)");
            case VariableReference v: return _scope.TryGet(v.Name)?.Type;
            case GlobalVariableExpression g:
               switch (g.Name.ToUpperInvariant())
               {
                  case "@@IDENTITY": return T("decimal(38,0)");
                  case "@@VERSION": case "@@SERVERNAME": case "@@SERVICENAME": case "@@LANGUAGE": return T("nvarchar(128)");
                  default: return T("int");
               }
            case ColumnReferenceExpression c: return ColumnHint(c);
            case ParenthesisExpression p: return Hint(p.Expression);
            case UnaryExpression u: return Hint(u.Expression);
            case BinaryExpression b:
               {
                  var l2 = Hint(b.FirstExpression); var r2 = Hint(b.SecondExpression);
                  if (b.BinaryExpressionType == BinaryExpressionType.Add && (l2?.Sql == SqlType.NVarChar || r2?.Sql == SqlType.NVarChar)
                      && !(IsNumeric(l2) || IsNumeric(r2)))
                     return T("nvarchar(max)");
                  if (l2?.Sql == SqlType.DateTime && (b.BinaryExpressionType == BinaryExpressionType.Add || b.BinaryExpressionType == BinaryExpressionType.Subtract)) return l2;
                  if (l2 == null || r2 == null) return l2 ?? r2;
                  return Rank(l2) >= Rank(r2) ? l2 : r2;
               }
            case CastCall c: return T(TypeText(c.DataType));
            case ConvertCall c: return T(TypeText(c.DataType));
            case TryCastCall c: return T(TypeText(c.DataType));
            case TryConvertCall c: return T(TypeText(c.DataType));
            case LeftFunctionCall _: case RightFunctionCall _: return T("nvarchar(max)");
            case SearchedCaseExpression sc: return sc.WhenClauses.Select(w => Hint(w.ThenExpression)).FirstOrDefault(h => h != null) ?? Hint(sc.ElseExpression);
            case SimpleCaseExpression sc: return sc.WhenClauses.Select(w => Hint(w.ThenExpression)).FirstOrDefault(h => h != null) ?? Hint(sc.ElseExpression);
            case CoalesceExpression co: return co.Expressions.Select(Hint).FirstOrDefault(h => h != null);
            case NullIfExpression ni: return Hint(ni.FirstExpression);
            case IIfCall ii: return Hint(ii.ThenExpression) ?? Hint(ii.ElseExpression);
            case ScalarSubquery sq:
               if (sq.QueryExpression is QuerySpecification qs && qs.SelectElements.Count == 1 && qs.SelectElements[0] is SelectScalarExpression se)
               {
                  var tables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                  if (qs.FromClause != null) foreach (var t in qs.FromClause.TableReferences) CollectTables(t, tables);
                  _tables.Add(tables);
                  try { return Hint(se.Expression); } finally { _tables.RemoveAt(_tables.Count - 1); }
               }
               return null;
            case ParameterlessCall pc:
               return pc.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp ? T("datetime") : T("nvarchar(128)");
            case FunctionCall f when f.CallTarget is MultiPartIdentifierCallTarget target:
               return _s.FunctionReturnType(string.Join(".", target.MultiPartIdentifier.Identifiers.Select(i => i.Value)) + "." + f.FunctionName.Value);
            case FunctionCall f:
               switch (f.FunctionName.Value.ToUpperInvariant())
               {
                  case "GETDATE": case "SYSDATETIME": case "CURRENT_TIMESTAMP": case "GETUTCDATE": case "SYSUTCDATETIME": case "DATEADD":
                     return T("datetime");
                  case "COUNT": case "LEN": case "DATALENGTH": case "CHARINDEX": case "PATINDEX": case "DATEDIFF": case "DATEPART": case "YEAR": case "MONTH": case "DAY":
                  case "OBJECT_ID": case "SCHEMA_ID": case "DB_ID": case "COLUMNPROPERTY": case "OBJECTPROPERTY": case "ISNUMERIC": case "ROW_NUMBER":
                  case "RANK": case "DENSE_RANK": case "ERROR_NUMBER": case "ERROR_SEVERITY": case "ERROR_STATE": case "ERROR_LINE": case "UNICODE": case "ASCII":
                  case "IS_MEMBER": case "IS_SRVROLEMEMBER": case "HAS_DBACCESS": case "XACT_STATE":
                     return T("int");
                  case "COUNT_BIG": case "DATEDIFF_BIG": return T("bigint");
                  case "SCOPE_IDENTITY": case "IDENT_CURRENT": return T("decimal(38,0)");
                  case "NEWID": case "NEWSEQUENTIALID": return T("uniqueidentifier");
                  case "ISNULL": case "MIN": case "MAX": case "ABS": case "ROUND": case "FLOOR": case "CEILING": case "SIGN":
                     return f.Parameters.Count > 0 ? Hint(f.Parameters[0]) : null;
                  case "SUM":
                     {
                        var h = f.Parameters.Count > 0 ? Hint(f.Parameters[0]) : null;
                        if (h?.Sql == SqlType.Decimal) return T("decimal(38," + h.Scale + ")");
                        if (h?.Sql == SqlType.BigInt) return h;
                        if (IsInteger(h)) return T("int");
                        return h;
                     }
                  case "AVG":
                     {
                        var h = f.Parameters.Count > 0 ? Hint(f.Parameters[0]) : null;
                        if (h?.Sql == SqlType.Decimal) return T("decimal(38,6)");
                        return h;
                     }
                  case "POWER": case "SQRT": return T("float");
                  case "SERVERPROPERTY": return T("nvarchar(128)");
                  case "STATS_DATE": return T("datetime");
                  case "TYPE_ID": return T("int");
                  default: return T("nvarchar(max)");
               }
            default: return null;
         }
      }

      private static bool IsNumeric(TypeMap t) => t != null && t.Sql != SqlType.NVarChar && t.Sql != SqlType.DateTime && t.Sql != SqlType.Date
                                                   && t.Sql != SqlType.Guid && t.Sql != SqlType.VarBinary;

      private static int Rank(TypeMap t)
      {
         switch (t.Sql)
         {
            case SqlType.Float: case SqlType.Real: return 6;
            case SqlType.Decimal: return 5;
            case SqlType.Money: return 4;
            case SqlType.BigInt: return 3;
            case SqlType.Int: return 2;
            case SqlType.SmallInt: case SqlType.TinyInt: case SqlType.Bit: return 1;
            default: return 0;
         }
      }

      private void CollectTables(TableReference t, Dictionary<string, string> tables)
      {
         switch (t)
         {
            case NamedTableReference n:
               {
                  string schema = n.SchemaObject.SchemaIdentifier?.Value;
                  string physical = CatalogView(schema, n.SchemaObject.BaseIdentifier.Value) ?? Names.Physical(schema, n.SchemaObject.BaseIdentifier.Value);
                  tables[n.Alias?.Value ?? n.SchemaObject.BaseIdentifier.Value] = physical;
                  break;
               }
            case JoinTableReference j: CollectTables(j.FirstTableReference, tables); CollectTables(j.SecondTableReference, tables); break;
            case JoinParenthesisTableReference p: CollectTables(p.Join, tables); break;
         }
      }

      private TypeMap ColumnHint(ColumnReferenceExpression c)
      {
         if (c.ColumnType != ColumnType.Regular || c.MultiPartIdentifier == null) return null;
         var ids = c.MultiPartIdentifier.Identifiers;
         string col = ids[ids.Count - 1].Value;
         string qualifier = ids.Count > 1 ? ids[ids.Count - 2].Value : null;
         for (int i = _tables.Count - 1; i >= 0; i--)
         {
            var scope = _tables[i];
            if (qualifier != null)
            {
               if (scope.TryGetValue(qualifier, out var phys))
                  return phys == null ? null : Lookup(phys, col);
               continue;
            }
            foreach (var phys in scope.Values)
            {
               if (phys == null) continue;
               var h = Lookup(phys, col);
               if (h != null) return h;
            }
         }
         return null;
      }

      private TypeMap Lookup(string physical, string column)
      {
         // The catalog views' columns are typed from their values.
         if (CatalogTablesUsed.Contains(physical)) return null;
         var cols = _s.ColumnTypes(physical);
         return cols.TryGetValue(column, out var decl) ? TypeMap.Parse(decl) is TypeMap t && t.Known ? t : null : null;
      }

      public static TsqlException Unsupported(TSqlFragment f)
      {
         string text = f == null ? "" : string.Concat(Enumerable.Range(f.FirstTokenIndex, Math.Max(0, f.LastTokenIndex - f.FirstTokenIndex + 1)).Select(i => f.ScriptTokenStream[i].Text));
         if (text.Length > 200) text = text.Substring(0, 200) + "...";
         return new TsqlException(40517, "The SQL Server stand-in does not handle " + f?.GetType().Name + ": " + text, 16);
      }
   }
}
