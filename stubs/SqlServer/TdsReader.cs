// Stands in for SQL Server: reads the typed values that clients send (RPC parameters and bulk
// load rows): TYPE_INFO followed by the value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
   internal sealed class TypeInfo
   {
      public byte Tds;
      public int MaxLen;
      public byte Precision, Scale;
      public bool Plp;
      public bool Unicode;

      public ColumnInfo ToColumn(string name)
      {
         var c = new ColumnInfo { Name = name };
         switch (Tds)
         {
            case 0x30: c.Type = SqlType.TinyInt; break;
            case 0x34: c.Type = SqlType.SmallInt; break;
            case 0x38: c.Type = SqlType.Int; break;
            case 0x7F: c.Type = SqlType.BigInt; break;
            case 0x26: c.Type = MaxLen == 1 ? SqlType.TinyInt : MaxLen == 2 ? SqlType.SmallInt : MaxLen == 8 ? SqlType.BigInt : SqlType.Int; break;
            case 0x32: case 0x68: c.Type = SqlType.Bit; break;
            case 0x3B: c.Type = SqlType.Real; break;
            case 0x3E: c.Type = SqlType.Float; break;
            case 0x6D: c.Type = MaxLen == 4 ? SqlType.Real : SqlType.Float; break;
            case 0x3C: case 0x7A: case 0x6E: c.Type = SqlType.Money; break;
            case 0x28: c.Type = SqlType.Date; break;
            case 0x3A: case 0x3D: case 0x6F: case 0x2A: case 0x2B: c.Type = SqlType.DateTime; break;
            case 0x6A: case 0x6C: case 0x37: case 0x3F: c.Type = SqlType.Decimal; c.Precision = Precision; c.Scale = Scale; break;
            case 0x24: c.Type = SqlType.Guid; break;
            case 0xA5: case 0xAD: case 0x22: case 0x25: case 0x2D:
               c.Type = SqlType.VarBinary; c.Length = Plp || Tds == 0x22 ? -1 : MaxLen; break;
            default:
               c.Type = SqlType.NVarChar;
               c.Length = Plp || Tds == 0x23 || Tds == 0x63 || Tds == 0xF1 ? -1 : Unicode ? MaxLen / 2 : MaxLen;
               break;
         }
         return c;
      }
   }

   /// <summary>A table-valued parameter: its table type's name and its rows.</summary>
   internal sealed class TableValue
   {
      public string TypeName;
      public List<string> Columns = new List<string>();
      public List<object[]> Rows = new List<object[]>();
   }

   internal static class TdsReader
   {
      private static string BVarChar(BinaryReader r) => Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));

      private static TableValue ReadTableValue(BinaryReader r)
      {
         var tv = new TableValue();
         string db = BVarChar(r), schema = BVarChar(r), name = BVarChar(r);
         tv.TypeName = string.IsNullOrEmpty(schema) ? name : schema + "." + name;
         ushort count = r.ReadUInt16();
         var types = new List<TypeInfo>();
         if (count != 0xFFFF)
            for (int i = 0; i < count; i++)
            {
               r.ReadUInt32(); r.ReadUInt16();
               types.Add(ReadTypeInfo(r));
               tv.Columns.Add(BVarChar(r));
            }
         while (true)
         {
            byte t = r.ReadByte();
            if (t == 0x00) break;
            if (t == 0x10) { int n = r.ReadUInt16(); r.ReadBytes(n * 3); }
            else if (t == 0x11) { int n = r.ReadUInt16(); r.ReadBytes(n * 2); }
            else throw new NotSupportedException("table-valued parameter token 0x" + t.ToString("X2"));
         }
         while (r.ReadByte() == 0x01)
         {
            var row = new object[types.Count];
            for (int i = 0; i < types.Count; i++) row[i] = ReadValue(r, types[i]);
            tv.Rows.Add(row);
         }
         return tv;
      }

      private static readonly Encoding Latin1 = Encoding.Latin1;

      public static object ReadTypedValue(BinaryReader r, out ColumnInfo column)
      {
         if (PeekByte(r) == 0xF3)
         {
            r.ReadByte();
            column = new ColumnInfo(null, SqlType.NVarChar, -1);
            return ReadTableValue(r);
         }
         var ti = ReadTypeInfo(r);
         column = ti.ToColumn(null);
         return ReadValue(r, ti);
      }

      public static TypeInfo ReadTypeInfo(BinaryReader r)
      {
         var ti = new TypeInfo { Tds = r.ReadByte() };
         switch (ti.Tds)
         {
            // fixed length
            case 0x1F: case 0x30: case 0x32: case 0x34: case 0x38: case 0x3A: case 0x3B:
            case 0x3C: case 0x3D: case 0x3E: case 0x7A: case 0x7F:
               break;
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
               ti.MaxLen = r.ReadByte(); break;
            case 0x6A: case 0x6C: case 0x37: case 0x3F:
               ti.MaxLen = r.ReadByte(); ti.Precision = r.ReadByte(); ti.Scale = r.ReadByte(); break;
            case 0x28: break;
            case 0x29: case 0x2A: case 0x2B: ti.Scale = r.ReadByte(); break;
            case 0xA5: case 0xAD:
               ti.MaxLen = r.ReadUInt16(); ti.Plp = ti.MaxLen == 0xFFFF; break;
            case 0xA7: case 0xAF:
               ti.MaxLen = r.ReadUInt16(); ti.Plp = ti.MaxLen == 0xFFFF; r.ReadBytes(5); break;
            case 0xE7: case 0xEF:
               ti.MaxLen = r.ReadUInt16(); ti.Plp = ti.MaxLen == 0xFFFF; r.ReadBytes(5); ti.Unicode = true; break;
            case 0x22:
               ti.MaxLen = r.ReadInt32(); break;
            case 0x23: case 0x63:
               ti.MaxLen = r.ReadInt32(); r.ReadBytes(5); ti.Unicode = ti.Tds == 0x63; break;
            case 0xF1:
               if (r.ReadByte() != 0) { SkipBVarChar(r); SkipBVarChar(r); r.ReadBytes(r.ReadUInt16() * 2); }
               ti.Plp = true; ti.Unicode = true; break;
            default:
               throw new NotSupportedException("TDS type 0x" + ti.Tds.ToString("X2") + " is not supported by the stand-in.");
         }
         return ti;
      }

      private static byte PeekByte(BinaryReader r)
      {
         long pos = r.BaseStream.Position;
         int b = r.BaseStream.ReadByte();
         r.BaseStream.Position = pos;
         return (byte)b;
      }

      private static void SkipBVarChar(BinaryReader r) => r.ReadBytes(r.ReadByte() * 2);

      public static object ReadValue(BinaryReader r, TypeInfo ti, bool bulk = false)
      {
         switch (ti.Tds)
         {
            case 0x1F: return null;
            case 0x30: return (long)r.ReadByte();
            case 0x32: return r.ReadByte() != 0;
            case 0x34: return (long)r.ReadInt16();
            case 0x38: return (long)r.ReadInt32();
            case 0x7F: return r.ReadInt64();
            case 0x3B: return (double)r.ReadSingle();
            case 0x3E: return r.ReadDouble();
            case 0x3A: return ReadSmallDateTime(r);
            case 0x3D: return ReadDateTime(r);
            case 0x3C: return ReadMoney(r);
            case 0x7A: return r.ReadInt32() / 10000m;
         }
         if (ti.Plp) return ReadPlp(r, ti);
         int len;
         switch (ti.Tds)
         {
            case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF:
               len = r.ReadUInt16();
               if (len == 0xFFFF) return null;
               break;
            case 0x22: case 0x23: case 0x63:
               {
                  // Large legacy types carry a text pointer and timestamp first in bulk rows
                  // (none in RPC parameters); a pointer length of 0 is a null.
                  if (bulk)
                  {
                     int ptr = r.ReadByte();
                     if (ptr == 0) return null;
                     r.ReadBytes(ptr + 8);
                  }
                  len = r.ReadInt32();
                  if (len == -1) return null;
                  break;
               }
            default:
               len = r.ReadByte();
               if (len == 0) return null;
               break;
         }
         var bytes = r.ReadBytes(len);
         return Decode(ti, bytes);
      }

      private static object ReadPlp(BinaryReader r, TypeInfo ti)
      {
         ulong total = r.ReadUInt64();
         if (total == ulong.MaxValue) return null;
         var ms = new MemoryStream();
         while (true)
         {
            int chunk = r.ReadInt32();
            if (chunk == 0) break;
            var b = r.ReadBytes(chunk);
            ms.Write(b, 0, b.Length);
         }
         return Decode(ti, ms.ToArray());
      }

      private static object Decode(TypeInfo ti, byte[] b)
      {
         switch (ti.Tds)
         {
            case 0x26:
               switch (b.Length)
               {
                  case 1: return (long)b[0];
                  case 2: return (long)BitConverter.ToInt16(b, 0);
                  case 4: return (long)BitConverter.ToInt32(b, 0);
                  default: return BitConverter.ToInt64(b, 0);
               }
            case 0x68: return b[0] != 0;
            case 0x6D: return b.Length == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
            case 0x6E:
               if (b.Length == 4) return BitConverter.ToInt32(b, 0) / 10000m;
               return (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
            case 0x6F:
               {
                  var br = new BinaryReader(new MemoryStream(b));
                  return b.Length == 4 ? ReadSmallDateTime(br) : ReadDateTime(br);
               }
            case 0x6A: case 0x6C: case 0x37: case 0x3F:
               {
                  var bits = new int[4];
                  // Only the first 12 bytes of the magnitude are read, since System.Decimal holds
                  // 96 bits; SQL Server sends up to 16 for a precision above 28.
                  for (int i = 0; i < 3 && 1 + i * 4 < b.Length; i++)
                     bits[i] = BitConverter.ToInt32(Pad(b, 1 + i * 4), 0);
                  return new decimal(bits[0], bits[1], bits[2], b[0] == 0, ti.Scale);
               }
            case 0x24: return new Guid(b);
            case 0x28: return DateTime.MinValue.AddDays(b[0] | (b[1] << 8) | (b[2] << 16));
            case 0x29: case 0x2A: case 0x2B:
               {
                  int timeLen = ti.Scale <= 2 ? 3 : ti.Scale <= 4 ? 4 : 5;
                  long units = 0;
                  for (int i = timeLen - 1; i >= 0; i--) units = (units << 8) | b[i];
                  long ticks = units;
                  for (int i = ti.Scale; i < 7; i++) ticks *= 10;
                  if (ti.Tds == 0x29) return new DateTime(ticks);
                  int days = b[timeLen] | (b[timeLen + 1] << 8) | (b[timeLen + 2] << 16);
                  var dt = DateTime.MinValue.AddDays(days).AddTicks(ticks);
                  // The time on the wire is UTC. Adding the offset gives local time and drops the
                  // offset, where SQL Server keeps both.
                  if (ti.Tds == 0x2B) dt = dt.AddMinutes(BitConverter.ToInt16(b, timeLen + 3));
                  return dt;
               }
            case 0xA5: case 0xAD: case 0x22: return b;
            case 0xF1:
               // xml arrives as UTF-16 text, with a byte order mark in front.
               return Encoding.Unicode.GetString(b).TrimStart('\uFEFF');
            default:
               // Non-Unicode text is always read as Latin-1, and the collation in the type info is
               // skipped. SQL Server uses the collation's code page instead.
               return ti.Unicode ? Encoding.Unicode.GetString(b) : Latin1.GetString(b);
         }
      }

      private static byte[] Pad(byte[] b, int off)
      {
         var r = new byte[4];
         Buffer.BlockCopy(b, off, r, 0, Math.Min(4, b.Length - off));
         return r;
      }

      private static DateTime ReadDateTime(BinaryReader r)
      {
         int days = r.ReadInt32();
         uint ticks = r.ReadUInt32();
         return new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
      }

      private static DateTime ReadSmallDateTime(BinaryReader r)
      {
         int days = r.ReadUInt16();
         int minutes = r.ReadUInt16();
         return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(minutes);
      }

      private static decimal ReadMoney(BinaryReader r)
      {
         long hi = r.ReadInt32();
         uint lo = r.ReadUInt32();
         return ((hi << 32) | lo) / 10000m;
      }
   }
}
