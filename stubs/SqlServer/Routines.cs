// Stands in for SQL Server: user functions (scalar and table-valued), table variables, OPENXML
// with sp_xml_preparedocument, and FOR XML PATH results.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
   internal sealed partial class Session
   {
      private int _tempCounter;
      private readonly List<string> _requestTemps = new List<string>();
      private readonly Dictionary<long, XmlDocument> _xmlDocs = new Dictionary<long, XmlDocument>();
      private long _xmlHandles;

      private string NewTempName(string kind) => "standin_" + kind + "_" + (++_tempCounter);

      private void RegisterSessionFunctions()
      {
         _conn.CreateFunction("tsql_udf", (object[] args) => CallScalarFunction(args), false);
      }

      /// <summary>Temporary tables made for one request (function results, OPENXML rows) go at its end.</summary>
      private void DropRequestTemps()
      {
         foreach (var t in _requestTemps)
            try { Raw.Exec(Db, "DROP TABLE IF EXISTS temp." + Names.Quote(t)); } catch { }
         _requestTemps.Clear();
      }

      private void DropTableVariables(Scope scope)
      {
         foreach (var t in scope.TableVars.Values)
            try { Raw.Exec(Db, "DROP TABLE IF EXISTS temp." + Names.Quote(t)); } catch { }
         scope.TableVars.Clear();
      }

      private string CreateTempTable(string physical, TableDefinition def, Scope scope)
      {
         var em = new Emitter(this, scope) { Inline = true };
         var record = new List<string>();
         var identity = def.ColumnDefinitions.FirstOrDefault(c => c.IdentityOptions != null);
         var cols = def.ColumnDefinitions.Select(c => ColumnText(c, em, physical, true, c == identity, record)).ToList();
         foreach (var c in TableConstraints(def))
         {
            var t = TableConstraintText(c, em, physical, true, identity?.ColumnIdentifier.Value, record, out _);
            if (t != null) cols.Add(t);
         }
         Raw.Exec(Db, "CREATE TEMP TABLE " + Names.Quote(physical) + " (" + string.Join(", ", cols) + ")");
         return physical;
      }

      private void DeclareTableVariable(DeclareTableVariableBody body, Scope scope)
      {
         string physical = NewTempName("tv");
         CreateTempTable(physical, body.Definition, scope);
         scope.TableVars[body.VariableName.Value] = physical;
      }

      public object EvaluateForEmitter(ScalarExpression e, Scope scope) => Evaluate(e, scope);

      // ------------------------------------------------------------ functions

      private readonly Dictionary<string, FunctionStatementBody> _functionCache = new Dictionary<string, FunctionStatementBody>();

      private FunctionStatementBody LoadFunction(string name, out string physical)
      {
         physical = Names.PhysicalFromText(name);
         var def = Scalar("SELECT definition FROM main.standin_procedures WHERE name = @b0 COLLATE NOCASE AND type <> 'P'",
                          new Dictionary<string, object> { ["@b0"] = physical }) as string;
         if (def == null) return null;
         if (!_functionCache.TryGetValue(def, out var body))
         {
            body = (FunctionStatementBody)Parse(def).Batches[0].Statements[0];
            _functionCache[def] = body;
         }
         return body;
      }

      public TypeMap FunctionReturnType(string name)
      {
         var body = LoadFunction(name, out _);
         return body?.ReturnType is ScalarFunctionReturnType s ? TypeMap.Parse(Emitter.TypeText(s.DataType)) : null;
      }

      private Scope FunctionScope(FunctionStatementBody body, IList<object> args, string name)
      {
         var scope = new Scope { InProc = true, IsFunction = true, ProcName = Names.BaseName(name) };
         for (int i = 0; i < body.Parameters.Count; i++)
         {
            var p = body.Parameters[i];
            var tm = TypeMap.Parse(Emitter.TypeText(p.DataType));
            // A missing argument takes the parameter's default here, or null if there is none. SQL
            // Server refuses a function call with too few arguments, and a default has to be asked
            // for with DEFAULT.
            object v = i < args.Count ? args[i] : (p.Value != null ? Evaluate(p.Value, new Scope()) : null);
            if (v is DBNull) v = null;
            scope.Vars[p.VariableName.Value] = new Variable { Type = tm, Value = ToVariable(v, tm) };
         }
         return scope;
      }

      /// <summary>dbo.Function(args) inside a query: runs the function's body for these values.</summary>
      private object CallScalarFunction(object[] args)
      {
         string name = Values.ToText(args[0]);
         var body = LoadFunction(name, out _);
         if (body == null || !(body.ReturnType is ScalarFunctionReturnType ret))
            throw new TsqlException(4121, "Cannot find either column \"dbo\" or the user-defined function or aggregate \"" + name + "\", or the name is ambiguous.");
         var scope = FunctionScope(body, args.Skip(1).ToList(), name);
         var saved = _w;
         _w = new TdsWriter();
         try { ExecList(body.StatementList.Statements, scope); }
         finally { _w = saved; DropTableVariables(scope); }
         var value = ToVariable(scope.ReturnObject, TypeMap.Parse(Emitter.TypeText(ret.DataType)));
         return value ?? DBNull.Value;
      }

      /// <summary>A table-valued function in a FROM clause: its rows, in a temporary table.</summary>
      public string RunTableFunction(SchemaObjectName name, List<object> args)
      {
         string text = (name.SchemaIdentifier != null ? name.SchemaIdentifier.Value + "." : "") + name.BaseIdentifier.Value;
         var body = LoadFunction(text, out _);
         if (body == null) throw new TsqlException(208, "Invalid object name '" + text + "'.");
         var scope = FunctionScope(body, args, text);
         var saved = _w;
         _w = new TdsWriter();
         try
         {
            switch (body.ReturnType)
            {
               case TableValuedFunctionReturnType tv:
                  {
                     DeclareTableVariable(tv.DeclareTableVariableBody, scope);
                     ExecList(body.StatementList.Statements, scope);
                     string physical = scope.TableVars[tv.DeclareTableVariableBody.VariableName.Value];
                     scope.TableVars.Remove(tv.DeclareTableVariableBody.VariableName.Value);
                     _requestTemps.Add(physical);
                     return physical;
                  }
               case SelectFunctionReturnType sel:
                  {
                     var em = new Emitter(this, scope);
                     string sql = em.With(sel.SelectStatement.WithCtesAndXmlNamespaces) + em.Query(sel.SelectStatement.QueryExpression);
                     RefreshCatalog(em);
                     string physical = NewTempName("fn");
                     Run("CREATE TEMP TABLE " + Names.Quote(physical) + " AS " + sql, em.Binds);
                     _requestTemps.Add(physical);
                     return physical;
                  }
               default: throw new TsqlException(208, "'" + text + "' is not a table-valued function.");
            }
         }
         finally { _w = saved; DropTableVariables(scope); }
      }

      /// <summary>
      /// The body is stored without any check of what it does. SQL Server refuses a function whose
      /// body has side effects, such as an INSERT into a table that is not a table variable.
      /// </summary>
      private void CreateFunction(FunctionStatementBody fb, Scope scope)
      {
         string physical = Names.Physical(fb.Name.SchemaIdentifier?.Value, fb.Name.BaseIdentifier.Value);
         int start = fb.FirstTokenIndex;
         while (start <= fb.LastTokenIndex && fb.ScriptTokenStream[start].TokenType != TSqlTokenType.Function) start++;
         string text = "CREATE " + string.Concat(Enumerable.Range(start, fb.LastTokenIndex - start + 1).Select(i => fb.ScriptTokenStream[i].Text));
         string type = fb.ReturnType is ScalarFunctionReturnType ? "FN" : fb.ReturnType is SelectFunctionReturnType ? "IF" : "TF";
         bool exists = Scalar("SELECT 1 FROM main.standin_procedures WHERE name = @b0", new Dictionary<string, object> { ["@b0"] = physical }) != null;
         if (fb is CreateFunctionStatement && exists) throw new TsqlException(2714, "There is already an object named '" + fb.Name.BaseIdentifier.Value + "' in the database.", 16, 3);
         if (fb is AlterFunctionStatement && !exists) throw new TsqlException(208, "Invalid object name '" + fb.Name.BaseIdentifier.Value + "'.", 16, 1);
         string now = DateTime.Now.ToString(Values.DateFormat);
         Run("INSERT INTO main.standin_procedures (name, definition, created, modified, type) VALUES (@b0, @b1, @b2, @b2, @b3) "
             + "ON CONFLICT(name) DO UPDATE SET definition = excluded.definition, modified = excluded.modified, type = excluded.type",
             new Dictionary<string, object> { ["@b0"] = physical, ["@b1"] = text, ["@b2"] = now, ["@b3"] = type });
         StatementDone(scope, -1);
      }

      // ------------------------------------------------------------ XML

      private int PrepareXmlDocument(List<Arg> args)
      {
         var doc = new XmlDocument();
         doc.LoadXml((Values.ToText(args.Count > 1 ? args[1].Value : null) ?? "<root/>").TrimStart('\uFEFF'));
         long handle = ++_xmlHandles;
         _xmlDocs[handle] = doc;
         if (args.Count > 0) args[0].Value = handle;
         return 0;
      }

      /// <summary>OPENXML(@handle, 'row pattern', flags) WITH (columns): the matching nodes as rows.</summary>
      public string OpenXml(OpenXmlTableReference ox, Emitter em, Scope scope)
      {
         long handle = Values.ToLong(Evaluate(ox.Variable, scope));
         if (!_xmlDocs.TryGetValue(handle, out var doc))
            throw new TsqlException(6600, "XML error: the document handle " + handle + " is not valid.");
         string pattern = Values.ToText(Evaluate(ox.RowPattern, scope));
         long flags = ox.Flags == null ? 0 : Values.ToLong(Evaluate(ox.Flags, scope));
         bool elements = (flags & 2) != 0, attributes = (flags & 1) != 0 || (flags & 3) == 0;
         var cols = ox.SchemaDeclarationItems.Select(i => (name: i.ColumnDefinition.ColumnIdentifier.Value,
                                                              type: TypeMap.Parse(Emitter.TypeText(i.ColumnDefinition.DataType)),
                                                              decl: Emitter.TypeText(i.ColumnDefinition.DataType),
                                                              mapping: i.Mapping == null ? null : Values.ToText(Evaluate(i.Mapping, scope)))).ToList();
         string physical = NewTempName("openxml");
         Raw.Exec(Db, "CREATE TEMP TABLE " + Names.Quote(physical) + " (" + string.Join(", ", cols.Select(c => Names.Quote(c.name) + " " + c.decl)) + ")");
         _requestTemps.Add(physical);
         string insert = "INSERT INTO temp." + Names.Quote(physical) + " VALUES (" + string.Join(", ", cols.Select((c, i) => "@b" + i)) + ")";
         foreach (XmlNode node in doc.SelectNodes(pattern))
         {
            var binds = new Dictionary<string, object>();
            for (int i = 0; i < cols.Count; i++)
            {
               var c = cols[i];
               string text = null;
               if (c.mapping != null) text = node.SelectSingleNode(c.mapping)?.InnerText;
               else
               {
                  if (attributes) text = node.Attributes?[c.name]?.Value;
                  if (text == null && elements) text = node[c.name]?.InnerText;
               }
               binds["@b" + i] = text == null ? null : ToVariable(text, c.type);
            }
            Run(insert, binds);
         }
         return physical;
      }

      /// <summary>The rows of a FOR XML PATH query, as SQL Server writes them: one string.</summary>
      private static string ForXmlPath(XmlForClause xml, ResultSet rs)
      {
         string rowName = "row";
         foreach (var o in xml.Options.OfType<XmlForClauseOption>())
            if (o.OptionKind == XmlForClauseOptions.Path && o.Value != null) rowName = o.Value.Value;
         var sb = new StringBuilder();
         foreach (var row in rs.Rows)
         {
            if (rowName != "") sb.Append('<').Append(rowName).Append('>');
            for (int i = 0; i < rs.Columns.Count; i++)
            {
               if (row[i] == null) continue;
               string text = SecurityElement.Escape(row[i] is DateTime d ? d.ToString("yyyy-MM-ddTHH:mm:ss.fff") : Values.ToText(row[i] is bool b ? (b ? 1L : 0L) : row[i]));
               string name = rs.Columns[i].Name;
               // Each column name is written as an element name as it stands. SQL Server makes a
               // name starting with @ an attribute, and reads a name with / as a path of nested
               // elements.
               if (string.IsNullOrEmpty(name)) sb.Append(text);
               else sb.Append('<').Append(name).Append('>').Append(text).Append("</").Append(name).Append('>');
            }
            if (rowName != "") sb.Append("</").Append(rowName).Append('>');
         }
         return sb.ToString();
      }
   }
}
