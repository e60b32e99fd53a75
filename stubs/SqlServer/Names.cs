// Stands in for SQL Server: object names (schema.name as stored in SQLite), declared T-SQL types,
// and the error type that carries SQL Server's error numbers back to the client.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
   internal sealed class TsqlException : Exception
   {
      public TsqlException(int number, string message, byte severity = 16, byte state = 1) : base(message)
      {
         Number = number; Severity = severity; State = state;
      }
      public int Number { get; }
      public byte Severity { get; }
      public byte State { get; }
      public int Line { get; set; }
      public string Procedure { get; set; }
   }

   internal static class Names
   {
      /// <summary>A table in dbo is stored under its own name, one in schema S as "S.Name".</summary>
      public static string Physical(string schema, string name)
      {
         if (string.IsNullOrEmpty(schema) || schema.Equals("dbo", StringComparison.OrdinalIgnoreCase)) return name;
         return schema + "." + name;
      }

      public static string BaseName(string physical)
      {
         if (physical == null) return null;
         int i = physical.IndexOf('.');
         return i < 0 ? physical : physical.Substring(i + 1);
      }

      public static string SchemaName(string physical)
      {
         if (physical == null) return null;
         int i = physical.IndexOf('.');
         return i < 0 ? "dbo" : physical.Substring(0, i);
      }

      /// <summary>Splits "[a].[b]", "a.b" or "db..b" into its parts, brackets and quotes removed.</summary>
      public static List<string> Split(string text)
      {
         var parts = new List<string>();
         var sb = new StringBuilder();
         for (int i = 0; i < text.Length; i++)
         {
            char ch = text[i];
            if (ch == '[')
            {
               int j = text.IndexOf(']', i + 1);
               while (j >= 0 && j + 1 < text.Length && text[j + 1] == ']') j = text.IndexOf(']', j + 2);
               if (j < 0) j = text.Length;
               sb.Append(text.Substring(i + 1, j - i - 1).Replace("]]", "]"));
               i = j;
            }
            else if (ch == '"')
            {
               // A doubled quote inside a quoted name is not read as one quote in this stub, so
               // "a""b" gives ab. SQL Server reads it as a"b.
               int j = text.IndexOf('"', i + 1);
               if (j < 0) j = text.Length;
               sb.Append(text.Substring(i + 1, j - i - 1));
               i = j;
            }
            else if (ch == '.') { parts.Add(sb.ToString()); sb.Clear(); }
            else sb.Append(ch);
         }
         parts.Add(sb.ToString());
         return parts;
      }

      public static string PhysicalFromText(string text)
      {
         var parts = Split(text.Trim());
         string name = parts[parts.Count - 1].Trim();
         string schema = parts.Count >= 2 ? parts[parts.Count - 2].Trim() : null;
         return Physical(schema, name);
      }

      public static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
   }

   internal sealed class TypeMap
   {
      public string Name = "sql_variant";
      public int TypeId = 98;
      public int MaxLength = 8016;
      public int Precision, Scale;
      public long? CharLength;
      public SqlType Sql = SqlType.NVarChar;
      public int Length = -1;
      public bool Known;

      private static readonly Regex Decl = new Regex(@"^\s*\[?([A-Za-z_0-9 ]+?)\]?\s*(?:\(\s*(max|-?\d+)\s*(?:,\s*(\d+)\s*)?\))?\s*$", RegexOptions.IgnoreCase);

      public static TypeMap Parse(string decl)
      {
         var t = new TypeMap();
         if (string.IsNullOrWhiteSpace(decl)) return t;
         var m = Decl.Match(decl);
         if (!m.Success) return t;
         string n = m.Groups[1].Value.Trim().ToLowerInvariant();
         string a = m.Groups[2].Success ? m.Groups[2].Value.ToLowerInvariant() : null;
         int arg = a == null || a == "max" ? -1 : Math.Max(-1, int.Parse(a));
         int arg2 = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
         t.Known = true;
         switch (n)
         {
            case "int": case "integer": Set(t, "int", 56, 4, SqlType.Int, 10); break;
            case "bigint": Set(t, "bigint", 127, 8, SqlType.BigInt, 19); break;
            case "smallint": Set(t, "smallint", 52, 2, SqlType.SmallInt, 5); break;
            case "tinyint": Set(t, "tinyint", 48, 1, SqlType.TinyInt, 3); break;
            case "bit": case "boolean": Set(t, "bit", 104, 1, SqlType.Bit, 1); break;
            // float(n) keeps precision 53 here whatever n is. SQL Server makes float(1) to
            // float(24) a real.
            case "float": case "double": case "double precision": Set(t, "float", 62, 8, SqlType.Float, 53); break;
            case "real": Set(t, "real", 59, 4, SqlType.Real, 24); break;
            case "money": Set(t, "money", 60, 8, SqlType.Money, 19); t.Scale = 4; break;
            case "smallmoney": Set(t, "smallmoney", 122, 4, SqlType.Money, 10); t.Scale = 4; break;
            case "decimal": case "numeric":
               Set(t, n, n == "decimal" ? 106 : 108, 9, SqlType.Decimal, arg > 0 ? arg : 18);
               t.Scale = arg > 0 ? arg2 : 0;
               break;
            case "datetime": Set(t, "datetime", 61, 8, SqlType.DateTime, 23); t.Scale = 3; break;
            case "smalldatetime": Set(t, "smalldatetime", 58, 4, SqlType.DateTime, 16); break;
            case "datetime2": Set(t, "datetime2", 42, 8, SqlType.DateTime, 27); t.Scale = 7; break;
            case "datetimeoffset": Set(t, "datetimeoffset", 43, 10, SqlType.DateTime, 34); break;
            case "date": Set(t, "date", 40, 3, SqlType.Date, 10); break;
            case "uniqueidentifier": Set(t, "uniqueidentifier", 36, 16, SqlType.Guid, 0); break;
            case "nvarchar": case "nchar": case "ntext": case "xml": case "sysname": case "text": case "varchar": case "char": case "clob":
               {
                  bool unicode = n.StartsWith("n") || n == "xml" || n == "sysname" || n == "text";
                  if (n == "sysname") arg = 128;
                  if (n == "nchar" || n == "char") { if (arg == 0 && a == null) arg = 1; }
                  // varchar or nvarchar with no length becomes max in this stub. SQL Server gives
                  // it length 1 in a declaration and length 30 in CAST or CONVERT.
                  if (a == null && (n == "nvarchar" || n == "varchar")) arg = -1;
                  if (n == "ntext" || n == "xml" || n == "text") arg = -1;
                  t.Name = n;
                  t.TypeId = n == "nvarchar" ? 231 : n == "nchar" ? 239 : n == "varchar" ? 167 : n == "char" ? 175 : n == "ntext" ? 99 : n == "xml" ? 241 : n == "sysname" ? 231 : 35;
                  t.MaxLength = arg < 0 ? -1 : unicode ? arg * 2 : arg;
                  t.CharLength = arg < 0 ? (n == "ntext" || n == "text" ? 1073741823 : -1) : arg;
                  t.Sql = SqlType.NVarChar;
                  t.Length = arg;
                  break;
               }
            case "varbinary": case "binary": case "image": case "blob": case "timestamp": case "rowversion":
               t.Name = n == "blob" ? "varbinary" : n;
               t.TypeId = n == "binary" ? 173 : n == "image" ? 34 : n == "timestamp" || n == "rowversion" ? 189 : 165;
               t.MaxLength = a == null && n == "binary" ? 1 : n == "timestamp" || n == "rowversion" ? 8 : arg;
               t.CharLength = t.MaxLength;
               t.Sql = SqlType.VarBinary;
               t.Length = t.MaxLength;
               break;
            default:
               t.Known = false;
               break;
         }
         return t;
      }

      private static void Set(TypeMap t, string name, int id, int len, SqlType sql, int precision)
      {
         t.Name = name; t.TypeId = id; t.MaxLength = len; t.Sql = sql; t.Precision = precision; t.Length = len;
      }

      public ColumnInfo Column(string name)
      {
         var c = new ColumnInfo(name, Sql, Length);
         if (Sql == SqlType.Decimal) { c.Precision = (byte)Math.Min(38, Math.Max(1, Precision)); c.Scale = (byte)Scale; }
         return c;
      }
   }
}
