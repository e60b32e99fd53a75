// Stands in for SQL Server: converts between the values SQLite stores and the values the TDS
// protocol carries (datetime is kept in SQLite as text 'yyyy-MM-dd HH:mm:ss.fff', bit as 0/1,
// uniqueidentifier as upper-case text, decimal and money as real numbers).
using System;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn
{
   internal static class Values
   {
      public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
      private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

      /// <summary>Turns a protocol value into what SQLite stores.</summary>
      public static object ToSqlite(object v)
      {
         switch (v)
         {
            case null: return DBNull.Value;
            case DBNull _: return DBNull.Value;
            case bool b: return b ? 1L : 0L;
            // Milliseconds are kept as given, while SQL Server's datetime rounds them to steps of
            // 1/300 s.
            case DateTime d: return d.ToString(DateFormat, Inv);
            case Guid g: return g.ToString("D").ToUpperInvariant();
            // A double holds about 15 significant digits, so wider decimal or money values lose
            // digits that SQL Server keeps.
            case decimal m: return (double)m;
            case float f: return (double)f;
            case int i: return (long)i;
            case short s: return (long)s;
            case byte b8: return (long)b8;
            default: return v;
         }
      }

      public static long ToLong(object v)
      {
         switch (v)
         {
            case long l: return l;
            case int i: return i;
            case bool b: return b ? 1 : 0;
            case double d: return (long)d;
            case decimal m: return (long)m;
            case string s:
               if (long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out var r)) return r;
               return (long)double.Parse(s.Trim(), Inv);
            default: return Convert.ToInt64(v, Inv);
         }
      }

      public static double ToDouble(object v)
      {
         switch (v)
         {
            case double d: return d;
            case long l: return l;
            case string s: return double.Parse(s.Trim(), Inv);
            default: return Convert.ToDouble(v, Inv);
         }
      }

      public static decimal ToDecimal(object v)
      {
         switch (v)
         {
            case decimal m: return m;
            case double d: return (decimal)d;
            case long l: return l;
            case string s: return decimal.Parse(s.Trim(), NumberStyles.Float, Inv);
            default: return Convert.ToDecimal(v, Inv);
         }
      }

      public static bool ToBool(object v)
      {
         switch (v)
         {
            case bool b: return b;
            case string s:
               if (bool.TryParse(s, out var r)) return r;
               return ToLong(s) != 0;
            default: return ToDouble(v) != 0;
         }
      }

      public static DateTime ToDateTime(object v)
      {
         switch (v)
         {
            case DateTime d: return d;
            case string s: return ParseDate(s) ?? throw new FormatException("Conversion failed when converting date and/or time from character string.");
            case double d: return new DateTime(1900, 1, 1).AddDays(d);
            case long l: return new DateTime(1900, 1, 1).AddDays(l);
            default: return Convert.ToDateTime(v, Inv);
         }
      }

      public static DateTime? ParseDate(string s)
      {
         if (s == null) return null;
         s = s.Trim();
         if (DateTime.TryParseExact(s, new[] { DateFormat, "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyyMMdd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF" }, Inv, DateTimeStyles.None, out var d))
            return d;
         if (DateTime.TryParse(s, Inv, DateTimeStyles.None, out d)) return d;
         return null;
      }

      public static Guid ToGuid(object v)
      {
         switch (v)
         {
            case Guid g: return g;
            case byte[] b when b.Length == 16: return new Guid(b);
            default: return Guid.Parse(ToText(v));
         }
      }

      public static string ToText(object v)
      {
         switch (v)
         {
            case null: return null;
            case string s: return s;
            case double d: return d.ToString("R", Inv);
            case bool b: return b ? "1" : "0";
            case DateTime d: return d.ToString(DateFormat, Inv);
            case byte[] b: return Encoding.UTF8.GetString(b);
            case IFormattable f: return f.ToString(null, Inv);
            default: return v.ToString();
         }
      }

      public static byte[] ToBytes(object v)
      {
         switch (v)
         {
            case byte[] b: return b;
            case string s: return Encoding.UTF8.GetBytes(s);
            // On little-endian machines the low byte comes first, while SQL Server casts bigint to
            // binary with the high byte first.
            case long l: return BitConverter.GetBytes(l);
            default: return Encoding.UTF8.GetBytes(ToText(v));
         }
      }
   }
}
