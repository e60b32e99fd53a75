// Stands in for SQL Server: the T-SQL built-in functions that SQLite lacks (dates, string '+',
// CHARINDEX, NEWID...) and the helpers the catalog views use, added to each SQLite connection.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
   internal static class Functions
   {
      private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

      public static void Register(SqliteConnection c)
      {
         string dbName = Path.GetFileNameWithoutExtension(c.DataSource);
         c.CreateFunction("tsql_db_name", () => dbName);
         c.CreateFunction("tsql_basename", (string n) => Names.BaseName(n), true);
         c.CreateFunction("tsql_schemaname", (string n) => Names.SchemaName(n), true);
         c.CreateFunction("tsql_objname", (string n) => n == null ? null : Names.PhysicalFromText(n), true);
         c.CreateFunction("tsql_typeid", (string d) => (long)TypeMap.Parse(d).TypeId, true);
         c.CreateFunction("tsql_typename", (string d) => TypeMap.Parse(d).Name, true);
         c.CreateFunction("tsql_maxlength", (string d) => (long)TypeMap.Parse(d).MaxLength, true);
         c.CreateFunction("tsql_charlength", (string d) => TypeMap.Parse(d).CharLength, true);
         c.CreateFunction("tsql_precision", (string d) => (long)TypeMap.Parse(d).Precision, true);
         c.CreateFunction("tsql_scale", (string d) => (long)TypeMap.Parse(d).Scale, true);

         c.CreateFunction("tsql_getdate", () => DateTime.Now.ToString(Values.DateFormat, Inv));
         c.CreateFunction("tsql_getutcdate", () => DateTime.UtcNow.ToString(Values.DateFormat, Inv));
         c.CreateFunction("tsql_newid", () => Guid.NewGuid().ToString("D").ToUpperInvariant());
         c.CreateFunction("tsql_todate", (object v) => ToDateText(v), true);
         c.CreateFunction("tsql_datediff", (string part, object a, object b) => DateDiff(part, a, b), true);
         c.CreateFunction("tsql_dateadd", (string part, object n, object d) => DateAdd(part, n, d), true);
         c.CreateFunction("tsql_datepart", (string part, object d) => DatePart(part, d), true);
         c.CreateFunction("tsql_datename", (string part, object d) => DateName(part, d), true);
         c.CreateFunction("tsql_add", (object a, object b) => Add(a, b), true);
         c.CreateFunction("tsql_charindex", (string find, string s, object start) => CharIndex(find, s, start), true);
         c.CreateFunction("tsql_len", (string s) => s == null ? (long?)null : s.TrimEnd(' ').Length, true);
         c.CreateFunction("tsql_isnumeric", (object v) => IsNumeric(v), true);
         c.CreateFunction("tsql_floor", (object v) => Math(v, System.Math.Floor), true);
         c.CreateFunction("tsql_ceiling", (object v) => Math(v, System.Math.Ceiling), true);
         c.CreateFunction("tsql_power", (double? a, double? b) => a == null || b == null ? (double?)null : System.Math.Pow(a.Value, b.Value), true);
         c.CreateFunction("tsql_sqrt", (double? a) => a == null ? (double?)null : System.Math.Sqrt(a.Value), true);
         c.CreateFunction("tsql_convert", (string type, object v, object style) => Convert(type, v, style), true);
         // A negative count gives an empty string here. SQL Server's SPACE returns NULL for it.
         c.CreateFunction("tsql_space", (long? n) => n == null ? null : new string(' ', (int)System.Math.Max(0, n.Value)), true);
         // A negative count gives an empty string here. SQL Server's REPLICATE returns NULL for
         // it.
         c.CreateFunction("tsql_replicate", (string s, long? n) => s == null || n == null ? null : string.Concat(System.Linq.Enumerable.Repeat(s, (int)System.Math.Max(0, n.Value))), true);
         c.CreateFunction("tsql_reverse", (string s) => s == null ? null : new string(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Reverse(s))), true);
         c.CreateFunction("tsql_stuff", (string s, long? start, long? len, string repl) => start == null || len == null ? null : Stuff(s, start.Value, len.Value, repl), true);
         c.CreateFunction("tsql_like", (string v, string pattern, string escape) => Like(v, pattern, escape), true);
         c.CreateFunction("tsql_parsename", (string s, long? n) => s == null || n == null || s.Split('.').Length > 4 || n < 1 || n > s.Split('.').Length ? null : s.Split('.')[s.Split('.').Length - (int)n.Value], true);
         c.CreateFunction("tsql_patindex", (string pattern, string s) => PatIndex(pattern, s), true);
      }

      private static object Math(object v, Func<double, double> f)
      {
         if (v == null || v is DBNull) return null;
         if (v is long l) return l;
         return f(Values.ToDouble(v));
      }

      public static string ToDateText(object v)
      {
         if (v == null || v is DBNull) return null;
         return Values.ToDateTime(v).ToString(Values.DateFormat, Inv);
      }

      private static DateTime? D(object v)
      {
         if (v == null || v is DBNull) return null;
         return Values.ToDateTime(v);
      }

      public static string Part(string p)
      {
         switch ((p ?? "").ToLowerInvariant())
         {
            case "yy": case "yyyy": case "year": return "year";
            case "qq": case "q": case "quarter": return "quarter";
            case "mm": case "m": case "month": return "month";
            case "dy": case "y": case "dayofyear": return "dayofyear";
            case "dd": case "d": case "day": return "day";
            case "wk": case "ww": case "week": return "week";
            case "dw": case "w": case "weekday": return "weekday";
            case "hh": case "hour": return "hour";
            case "mi": case "n": case "minute": return "minute";
            case "ss": case "s": case "second": return "second";
            case "ms": case "millisecond": return "millisecond";
            default: throw new TsqlException(155, "'" + p + "' is not a recognized datediff option.");
         }
      }

      private static long? DateDiff(string part, object a, object b)
      {
         var x = D(a); var y = D(b);
         if (x == null || y == null) return null;
         var s = x.Value; var e = y.Value;
         switch (Part(part))
         {
            case "year": return e.Year - s.Year;
            case "quarter": return (e.Year * 4 + (e.Month - 1) / 3) - (s.Year * 4 + (s.Month - 1) / 3);
            case "month": return (e.Year * 12 + e.Month) - (s.Year * 12 + s.Month);
            case "day": case "dayofyear": case "weekday": return (long)(e.Date - s.Date).TotalDays;
            case "week": return (long)((e.Date.AddDays(-(int)e.DayOfWeek)) - s.Date.AddDays(-(int)s.DayOfWeek)).TotalDays / 7;
            case "hour": return e.Ticks / TimeSpan.TicksPerHour - s.Ticks / TimeSpan.TicksPerHour;
            case "minute": return e.Ticks / TimeSpan.TicksPerMinute - s.Ticks / TimeSpan.TicksPerMinute;
            case "second": return e.Ticks / TimeSpan.TicksPerSecond - s.Ticks / TimeSpan.TicksPerSecond;
            default: return e.Ticks / TimeSpan.TicksPerMillisecond - s.Ticks / TimeSpan.TicksPerMillisecond;
         }
      }

      private static string DateAdd(string part, object n, object d)
      {
         var x = D(d);
         if (x == null || n == null || n is DBNull) return null;
         long k = Values.ToLong(n);
         DateTime r;
         switch (Part(part))
         {
            case "year": r = x.Value.AddYears((int)k); break;
            case "quarter": r = x.Value.AddMonths((int)k * 3); break;
            case "month": r = x.Value.AddMonths((int)k); break;
            case "week": r = x.Value.AddDays(k * 7); break;
            case "hour": r = x.Value.AddHours(k); break;
            case "minute": r = x.Value.AddMinutes(k); break;
            case "second": r = x.Value.AddSeconds(k); break;
            case "millisecond": r = x.Value.AddMilliseconds(k); break;
            default: r = x.Value.AddDays(k); break;
         }
         return r.ToString(Values.DateFormat, Inv);
      }

      private static long? DatePart(string part, object d)
      {
         var x = D(d);
         if (x == null) return null;
         var v = x.Value;
         switch (Part(part))
         {
            case "year": return v.Year;
            case "quarter": return (v.Month - 1) / 3 + 1;
            case "month": return v.Month;
            case "dayofyear": return v.DayOfYear;
            case "day": return v.Day;
            case "week": return (v.DayOfYear + (int)new DateTime(v.Year, 1, 1).DayOfWeek - 1) / 7 + 1;
            case "weekday": return (int)v.DayOfWeek + 1;
            case "hour": return v.Hour;
            case "minute": return v.Minute;
            case "second": return v.Second;
            default: return v.Millisecond;
         }
      }

      private static string DateName(string part, object d)
      {
         var x = D(d);
         if (x == null) return null;
         switch (Part(part))
         {
            case "month": return x.Value.ToString("MMMM", Inv);
            case "weekday": return x.Value.DayOfWeek.ToString();
            default: return DatePart(part, d)?.ToString(Inv);
         }
      }

      private static object Add(object a, object b)
      {
         if (a == null || a is DBNull || b == null || b is DBNull) return null;
         if (a is string sa && b is string sb) return sa + sb;
         if (a is string || b is string)
         {
            // T-SQL turns the string into the number's type when one side is a number.
            var s = a as string ?? (string)b;
            var n = a is string ? b : a;
            if (n is long ln && long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out var ls)) return ln + ls;
            // A long plus text like '1.5' gives a double here. SQL Server converts the text to
            // int, so it raises error 245.
            if (double.TryParse(s.Trim(), NumberStyles.Float, Inv, out var ds)) return Values.ToDouble(n) + ds;
            throw new TsqlException(245, "Conversion failed when converting the varchar value '" + s + "' to data type int.");
         }
         if (a is long la && b is long lb) return la + lb;
         if (a is byte[] ba && b is byte[] bb)
         {
            var r = new byte[ba.Length + bb.Length];
            ba.CopyTo(r, 0); bb.CopyTo(r, ba.Length);
            return r;
         }
         return Values.ToDouble(a) + Values.ToDouble(b);
      }

      private static long? CharIndex(string find, string s, object start)
      {
         if (find == null || s == null) return null;
         int st = start == null || start is DBNull ? 0 : (int)System.Math.Max(0, Values.ToLong(start) - 1);
         if (st > s.Length) return 0;
         return s.IndexOf(find, st, StringComparison.OrdinalIgnoreCase) + 1;
      }

      private static long IsNumeric(object v)
      {
         if (v == null || v is DBNull) return 0;
         if (v is long || v is double) return 1;
         return double.TryParse(Values.ToText(v).Trim(), NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol, Inv, out _) ? 1 : 0;
      }

      private static string Stuff(string s, long start, long len, string repl)
      {
         if (s == null || start < 1 || start > s.Length) return null;
         int st = (int)start - 1;
         // A negative length is not checked here. SQL Server's STUFF returns NULL for it.
         int l = (int)System.Math.Min(len, s.Length - st);
         return s.Substring(0, st) + (repl ?? "") + s.Substring(st + l);
      }

      /// <summary>T-SQL's LIKE, with its [set] and [^set] classes, ignoring case.</summary>
      private static long? Like(string v, string pattern, string escape)
      {
         if (v == null || pattern == null) return null;
         var rx = new System.Text.StringBuilder("^");
         for (int i = 0; i < pattern.Length; i++)
         {
            char ch = pattern[i];
            if (escape != null && escape.Length == 1 && ch == escape[0] && i + 1 < pattern.Length) { rx.Append(Regex.Escape(pattern[++i].ToString())); continue; }
            if (ch == '%') rx.Append(".*");
            else if (ch == '_') rx.Append('.');
            else if (ch == '[')
            {
               int end = pattern.IndexOf(']', i + 1);
               if (end < 0) { rx.Append(@"\["); continue; }
               string set = pattern.Substring(i + 1, end - i - 1);
               bool negate = set.StartsWith("^");
               if (negate) set = set.Substring(1);
               rx.Append('[').Append(negate ? "^" : "").Append(set.Replace("\\", "\\\\").Replace("[", "\\[")).Append(']');
               i = end;
            }
            else rx.Append(Regex.Escape(ch.ToString()));
         }
         rx.Append('$');
         return Regex.IsMatch(v, rx.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline) ? 1 : 0;
      }

      private static long? PatIndex(string pattern, string s)
      {
         if (pattern == null || s == null) return null;
         var rx = "^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
         // Only the leading and trailing % are dropped, and brackets are matched as plain
         // characters. SQL Server's PATINDEX keeps the [ ] classes, and a pattern without a
         // leading % must match at the start of the string.
         var core = pattern.Trim('%');
         var m = Regex.Match(s, Regex.Escape(core).Replace("_", "."), RegexOptions.IgnoreCase);
         return m.Success ? m.Index + 1 : 0;
      }

      /// <summary>CONVERT(type, value, style) for the character and date styles.</summary>
      private static object Convert(string type, object v, object style)
      {
         if (v == null || v is DBNull) return null;
         type = (type ?? "").ToLowerInvariant();
         int st = style == null || style is DBNull ? -1 : (int)Values.ToLong(style);
         if (type.Contains("char") || type.Contains("text"))
         {
            if (v is string s && st >= 0 && Values.ParseDate(s) is DateTime d && s.Length >= 10 && s[4] == '-')
            {
               switch (st)
               {
                  case 101: return d.ToString("MM/dd/yyyy", Inv);
                  case 103: return d.ToString("dd/MM/yyyy", Inv);
                  case 104: return d.ToString("dd.MM.yyyy", Inv);
                  case 108: return d.ToString("HH:mm:ss", Inv);
                  case 110: return d.ToString("MM-dd-yyyy", Inv);
                  case 111: return d.ToString("yyyy/MM/dd", Inv);
                  case 112: return d.ToString("yyyyMMdd", Inv);
                  case 120: return d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
                  case 121: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
                  case 126: return d.ToString("yyyy-MM-ddTHH:mm:ss.fff", Inv);
                  // Any style not listed falls back to this format. SQL Server rejects a date
                  // style it does not know with an error.
                  default: return d.ToString("MMM d yyyy h:mmtt", Inv);
               }
            }
            return Values.ToText(v);
         }
         if (type.Contains("date")) return ToDateText(v);
         return v;
      }
   }
}
