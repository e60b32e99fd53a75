// Stands in for SQL Server: writes the TDS tokens of a response (column metadata, rows, done,
// errors, environment changes, return values) and sends them as packets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
   internal enum SqlType
   {
      Int, BigInt, SmallInt, TinyInt, Bit, Float, Real, Decimal, Money, DateTime, Date, NVarChar, VarBinary, Guid
   }

   internal sealed class ColumnInfo
   {
      public string Name;
      public SqlType Type;
      public int Length;      // NVarChar: characters (-1 = MAX); VarBinary: bytes (-1 = MAX)
      public byte Precision = 38, Scale;
      public bool Identity;
      public ColumnInfo() { }
      public ColumnInfo(string name, SqlType type, int length = 0) { Name = name; Type = type; Length = length; }
   }

   internal sealed class ResultSet
   {
      public List<ColumnInfo> Columns = new List<ColumnInfo>();
      public List<object[]> Rows = new List<object[]>();
      // Browse mode (SET NO_BROWSETABLE ON): the base tables, and for each column its table
      // (1-based, 0 for an expression), whether it is a key, and its base column name.
      public List<string[]> BrowseTables;
      public List<(byte table, bool key, string baseColumn)> BrowseColumns;
   }

   internal class TdsWriter
   {
      public const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
      public const ushort DoneMore = 0x1, DoneError = 0x2, DoneCount = 0x10, DoneAttn = 0x20;
      public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1_General_CI_AS, LCID 1033

      private readonly MemoryStream _buf = new MemoryStream();
      private readonly BinaryWriter _w;
      // The last done token is held back: it gets the "more" bit only if something follows it.
      private byte _pendingDoneToken;
      private ushort _pendingDoneStatus;
      private long _pendingDoneCount;
      private ushort _pendingDoneCmd;
      private bool _hasPendingDone;

      public TdsWriter() { _w = new BinaryWriter(_buf, Encoding.Unicode); }

      public bool HasErrors { get; private set; }

      private void FlushPendingDone(bool more)
      {
         if (!_hasPendingDone) return;
         _hasPendingDone = false;
         _w.Write(_pendingDoneToken);
         _w.Write((ushort)(_pendingDoneStatus | (more ? DoneMore : 0)));
         _w.Write(_pendingDoneCmd); // the client counts rows only for commands other than SELECT (0xC1)
         _w.Write(_pendingDoneCount);
      }

      private BinaryWriter Token(byte token)
      {
         FlushPendingDone(true);
         _w.Write(token);
         return _w;
      }

      public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;

      public void Done(byte token, long rowCount, bool error = false, bool attention = false, ushort cmd = 0)
      {
         FlushPendingDone(true);
         _pendingDoneCmd = cmd;
         _pendingDoneToken = token;
         _pendingDoneStatus = (ushort)((rowCount >= 0 ? DoneCount : 0) | (error ? DoneError : 0) | (attention ? DoneAttn : 0));
         _pendingDoneCount = Math.Max(rowCount, 0);
         _hasPendingDone = true;
      }

      public byte[] Finish(byte tokenIfNone)
      {
         if (!_hasPendingDone) Done(tokenIfNone, -1);
         FlushPendingDone(false);
         var bytes = _buf.ToArray();
         _buf.SetLength(0);
         HasErrors = false;
         return bytes;
      }

      public static void WriteBVarChar(BinaryWriter w, string s)
      {
         s = s ?? "";
         w.Write((byte)s.Length);
         w.Write(Encoding.Unicode.GetBytes(s));
      }

      public static void WriteUsVarChar(BinaryWriter w, string s)
      {
         s = s ?? "";
         w.Write((ushort)s.Length);
         w.Write(Encoding.Unicode.GetBytes(s));
      }

      private static byte[] Sub(Action<BinaryWriter> body)
      {
         var ms = new MemoryStream();
         var w = new BinaryWriter(ms, Encoding.Unicode);
         body(w);
         return ms.ToArray();
      }

      public void Message(bool error, int number, byte state, byte severity, string text, string server, string proc, int line)
      {
         if (error) HasErrors = true;
         if (error && Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_TRACE") == "1") Console.Error.WriteLine("[sqlserver-standin] error " + number + ": " + text);
         var body = Sub(w =>
         {
            w.Write(number);
            w.Write(state);
            w.Write(severity);
            WriteUsVarChar(w, text);
            WriteBVarChar(w, server);
            WriteBVarChar(w, proc);
            w.Write(line);
         });
         var t = Token(error ? (byte)0xAA : (byte)0xAB);
         t.Write((ushort)body.Length);
         t.Write(body);
      }

      public void EnvChange(byte type, string newValue, string oldValue)
      {
         var body = Sub(w => { w.Write(type); WriteBVarChar(w, newValue); WriteBVarChar(w, oldValue); });
         var t = Token(0xE3);
         t.Write((ushort)body.Length);
         t.Write(body);
      }

      public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
      {
         var body = Sub(w =>
         {
            w.Write(type);
            w.Write((byte)newValue.Length); w.Write(newValue);
            w.Write((byte)oldValue.Length); w.Write(oldValue);
         });
         var t = Token(0xE3);
         t.Write((ushort)body.Length);
         t.Write(body);
      }

      public void LoginAck(string progName)
      {
         var body = Sub(w =>
         {
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
            WriteBVarChar(w, progName);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });     // 15.0.2000
         });
         var t = Token(0xAD);
         t.Write((ushort)body.Length);
         t.Write(body);
      }

      /// <summary>
      /// This lists no features, only the terminator. Every feature the client asked for is left
      /// unacknowledged, where SQL Server acknowledges the ones it supports.
      /// </summary>
      public void FeatureExtAck()
      {
         Token(0xAE).Write((byte)0xFF);
      }

      public void ReturnStatus(int value)
      {
         Token(0x79).Write(value);
      }

      public void ReturnValue(ushort ordinal, string name, ColumnInfo type, object value)
      {
         var t = Token(0xAC);
         t.Write(ordinal);
         WriteBVarChar(t, name);
         t.Write((byte)0x01);
         t.Write(0); // user type
         t.Write((ushort)0x0009); // nullable, updateable
         WriteTypeInfo(t, type);
         WriteValue(t, type, value);
      }

      public virtual void Result(ResultSet rs)
      {
         var t = Token(0x81);
         t.Write((ushort)rs.Columns.Count);
         foreach (var c in rs.Columns)
         {
            t.Write(0); // user type
            // Every column other than an identity is reported nullable, whatever its real
            // nullability.
            t.Write(c.Identity ? (ushort)0x0010 : (ushort)0x0009); // identity (not null) or nullable
            WriteTypeInfo(t, c);
            WriteBVarChar(t, c.Name);
         }
         if (rs.BrowseTables != null) WriteBrowseInfo(rs);
         foreach (var row in rs.Rows)
         {
            t.Write((byte)0xD1);
            for (int i = 0; i < rs.Columns.Count; i++)
               WriteValue(t, rs.Columns[i], row[i]);
         }
      }

      private void WriteBrowseInfo(ResultSet rs)
      {
         var tables = Sub(w =>
         {
            foreach (var parts in rs.BrowseTables)
            {
               w.Write((byte)parts.Length);
               foreach (var p in parts) WriteUsVarChar(w, p);
            }
         });
         _w.Write((byte)0xA4);
         _w.Write((ushort)tables.Length);
         _w.Write(tables);
         var cols = Sub(w =>
         {
            for (int i = 0; i < rs.BrowseColumns.Count; i++)
            {
               var (table, key, baseColumn) = rs.BrowseColumns[i];
               bool different = baseColumn != null && baseColumn != rs.Columns[i].Name;
               w.Write((byte)(i + 1));
               w.Write(table);
               w.Write((byte)((table == 0 ? 0x04 : 0) | (key ? 0x08 : 0) | (different ? 0x20 : 0)));
               if (different) WriteBVarChar(w, baseColumn);
            }
         });
         _w.Write((byte)0xA5);
         _w.Write((ushort)cols.Length);
         _w.Write(cols);
      }

      public static void WriteTypeInfo(BinaryWriter w, ColumnInfo c)
      {
         // An identity column is NOT NULL: sent as the fixed-length INT4/INT8, as SQL Server does.
         if (c.Identity && c.Type == SqlType.Int) { w.Write((byte)0x38); return; }
         if (c.Identity && c.Type == SqlType.BigInt) { w.Write((byte)0x7F); return; }
         if (c.Identity && c.Type == SqlType.SmallInt) { w.Write((byte)0x34); return; }
         if (c.Identity && c.Type == SqlType.TinyInt) { w.Write((byte)0x30); return; }
         switch (c.Type)
         {
            case SqlType.Int: w.Write((byte)0x26); w.Write((byte)4); break;
            case SqlType.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
            case SqlType.SmallInt: w.Write((byte)0x26); w.Write((byte)2); break;
            case SqlType.TinyInt: w.Write((byte)0x26); w.Write((byte)1); break;
            case SqlType.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
            case SqlType.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
            case SqlType.Real: w.Write((byte)0x6D); w.Write((byte)4); break;
            case SqlType.Money: w.Write((byte)0x6E); w.Write((byte)8); break;
            case SqlType.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
            case SqlType.Date: w.Write((byte)0x28); break;
            case SqlType.Guid: w.Write((byte)0x24); w.Write((byte)16); break;
            // Decimal metadata and values always use the 17-byte maximum, whatever the precision;
            // SQL Server sends the length that fits the precision.
            case SqlType.Decimal: w.Write((byte)0x6A); w.Write((byte)17); w.Write(c.Precision); w.Write(c.Scale); break;
            case SqlType.NVarChar:
               w.Write((byte)0xE7);
               w.Write(c.Length < 0 || c.Length > 4000 ? (ushort)0xFFFF : (ushort)(Math.Max(c.Length, 1) * 2));
               w.Write(Collation);
               break;
            case SqlType.VarBinary:
               w.Write((byte)0xA5);
               w.Write(c.Length < 0 || c.Length > 8000 ? (ushort)0xFFFF : (ushort)Math.Max(c.Length, 1));
               break;
            default: throw new NotSupportedException(c.Type.ToString());
         }
      }

      private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);

      public static void WriteValue(BinaryWriter w, ColumnInfo c, object v)
      {
         if (v is DBNull) v = null;
         switch (c.Type)
         {
            case SqlType.Int:
            case SqlType.BigInt:
            case SqlType.SmallInt:
            case SqlType.TinyInt:
               {
                  int len = c.Type == SqlType.Int ? 4 : c.Type == SqlType.BigInt ? 8 : c.Type == SqlType.SmallInt ? 2 : 1;
                  if (v == null) { w.Write((byte)0); break; }
                  long l = Values.ToLong(v);
                  if (!c.Identity) w.Write((byte)len);
                  if (len == 8) w.Write(l); else if (len == 4) w.Write((int)l); else if (len == 2) w.Write((short)l); else w.Write((byte)l);
                  break;
               }
            case SqlType.Bit:
               if (v == null) { w.Write((byte)0); break; }
               w.Write((byte)1); w.Write(Values.ToBool(v) ? (byte)1 : (byte)0);
               break;
            case SqlType.Float:
               if (v == null) { w.Write((byte)0); break; }
               w.Write((byte)8); w.Write(Values.ToDouble(v));
               break;
            case SqlType.Real:
               if (v == null) { w.Write((byte)0); break; }
               w.Write((byte)4); w.Write((float)Values.ToDouble(v));
               break;
            case SqlType.Money:
               {
                  if (v == null) { w.Write((byte)0); break; }
                  long m = (long)decimal.Round(Values.ToDecimal(v) * 10000m);
                  w.Write((byte)8); w.Write((int)(m >> 32)); w.Write((uint)(m & 0xFFFFFFFF));
                  break;
               }
            case SqlType.DateTime:
               {
                  if (v == null) { w.Write((byte)0); break; }
                  var d = Values.ToDateTime(v);
                  int days = (int)(d.Date - Epoch1900).TotalDays;
                  uint ticks = (uint)Math.Round((d - d.Date).Ticks / (TimeSpan.TicksPerMillisecond * 10 / 3.0));
                  if (ticks >= 25920000) { ticks = 0; days++; }
                  w.Write((byte)8); w.Write(days); w.Write(ticks);
                  break;
               }
            case SqlType.Date:
               {
                  if (v == null) { w.Write((byte)0); break; }
                  int days = (int)(Values.ToDateTime(v).Date - DateTime.MinValue).TotalDays;
                  w.Write((byte)3); w.Write((byte)(days & 0xFF)); w.Write((byte)((days >> 8) & 0xFF)); w.Write((byte)((days >> 16) & 0xFF));
                  break;
               }
            case SqlType.Guid:
               if (v == null) { w.Write((byte)0); break; }
               w.Write((byte)16); w.Write(Values.ToGuid(v).ToByteArray());
               break;
            case SqlType.Decimal:
               {
                  if (v == null) { w.Write((byte)0); break; }
                  decimal d = decimal.Round(Values.ToDecimal(v), c.Scale);
                  bool positive = d >= 0;
                  decimal scaled = Math.Abs(d);
                  for (int i = 0; i < c.Scale; i++) scaled *= 10;
                  var bits = decimal.GetBits(decimal.Truncate(scaled));
                  w.Write((byte)17);
                  w.Write(positive ? (byte)1 : (byte)0);
                  w.Write(bits[0]); w.Write(bits[1]); w.Write(bits[2]); w.Write(0);
                  break;
               }
            case SqlType.NVarChar:
               {
                  byte[] bytes = v == null ? null : Encoding.Unicode.GetBytes(Values.ToText(v));
                  if (c.Length < 0 || c.Length > 4000) WritePlp(w, bytes);
                  else if (bytes == null) w.Write((ushort)0xFFFF);
                  else { w.Write((ushort)bytes.Length); w.Write(bytes); }
                  break;
               }
            case SqlType.VarBinary:
               {
                  byte[] bytes = v == null ? null : Values.ToBytes(v);
                  if (c.Length < 0 || c.Length > 8000) WritePlp(w, bytes);
                  else if (bytes == null) w.Write((ushort)0xFFFF);
                  else { w.Write((ushort)bytes.Length); w.Write(bytes); }
                  break;
               }
         }
      }

      private static void WritePlp(BinaryWriter w, byte[] bytes)
      {
         if (bytes == null) { w.Write(ulong.MaxValue); return; }
         w.Write((ulong)bytes.Length);
         if (bytes.Length > 0) { w.Write(bytes.Length); w.Write(bytes); }
         w.Write(0);
      }
   }
}
