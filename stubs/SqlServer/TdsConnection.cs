// Stands in for SQL Server: one client connection speaking TDS 7.4 as the framework's SqlClient
// uses it - pre-login (no encryption), login7, SQL batches, RPC, transaction manager requests,
// bulk load and attention.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
   internal sealed class Param
   {
      public string Name;
      public ColumnInfo Type;
      public object Value;
      public bool Output;
   }

   internal sealed class TdsConnection
   {
      private const byte PktBatch = 0x01, PktRpc = 0x03, PktReply = 0x04, PktAttention = 0x06, PktBulk = 0x07,
                         PktTransaction = 0x0E, PktLogin7 = 0x10, PktPreLogin = 0x12;

      private readonly Server _server;
      private readonly TcpClient _client;
      private readonly NetworkStream _stream;
      private int _packetSize = 4096;
      private readonly int _spid;
      private Session _session;
      private readonly TdsWriter _w = new TdsWriter();

      public TdsConnection(Server server, TcpClient client)
      {
         _server = server;
         _client = client;
         _stream = client.GetStream();
         _spid = server.NextSpid();
      }

      public void Run()
      {
         try
         {
            while (true)
            {
               var msg = ReadMessage(out byte type, out byte status);
               if (msg == null) break;
               try
               {
                  // The client asks for a reset when it takes a pooled connection again.
                  // 0x08 resets everything; 0x10 keeps the open transaction (a connection given back
                  // to the pool inside a TransactionScope).
                  if (Trace) Log("spid " + _spid + " request 0x" + type.ToString("X2") + " status 0x" + status.ToString("X2") + " length " + msg.Length
                                 + (type == PktBatch ? ": " + Encoding.Unicode.GetString(msg, SkipAllHeaders(msg), Math.Min(200, msg.Length - SkipAllHeaders(msg))) : "")
                                 + (type == PktTransaction ? ": request " + BitConverter.ToUInt16(msg, SkipAllHeaders(msg)) : ""));
                  if ((status & 0x18) != 0 && _session != null)
                  {
                     _session.Reset((status & 0x10) != 0);
                     _w.EnvChangeBytes(18, new byte[0], new byte[0]); // reset acknowledged
                  }
                  Dispatch(type, msg);
               }
               catch (IOException) { throw; }
               catch (Exception e) when (_session != null && type != PktLogin7 && type != PktPreLogin)
               {
                  // Any other failure becomes an error for this request; the connection stays.
                  Log(e.ToString());
                  _w.Message(true, e is TsqlException t ? t.Number : 50000, 1, 16, e.Message, _server.Name, "", 1);
                  _w.Done(TdsWriter.DONE, -1, error: true);
                  Send(_w.Finish(TdsWriter.DONE));
               }
               if (_closed) return;
            }
         }
         catch (IOException) { }
         catch (Exception e) { Log(e.ToString()); }
         finally
         {
            _session?.Dispose();
            _client.Close();
         }
      }

      private bool _closed;

      private void Dispatch(byte type, byte[] msg)
      {
               switch (type)
               {
                  case PktPreLogin: PreLogin(msg); break;
                  case PktLogin7: if (!Login(msg)) _closed = true; break;
                  case PktBatch: Batch(msg); break;
                  case PktRpc: Rpc(msg); break;
                  case PktTransaction: Transaction(msg); break;
                  case PktBulk: Bulk(msg); break;
                  case PktAttention:
                     _w.Done(TdsWriter.DONE, -1, attention: true);
                     Send(_w.Finish(TdsWriter.DONE));
                     break;
                  default:
                     Log("unhandled packet type " + type);
                     _closed = true;
                     break;
               }
      }

      private static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_TRACE") == "1";

      private static void Log(string s) => Console.Error.WriteLine("[sqlserver-standin] " + s);

      private byte[] ReadMessage(out byte type, out byte status)
      {
         type = 0; status = 0;
         var ms = new MemoryStream();
         var header = new byte[8];
         bool first = true;
         while (true)
         {
            if (!ReadExactly(header, 8)) return null;
            if (first) { type = header[0]; status = header[1]; first = false; }
            int len = (header[2] << 8) | header[3];
            var body = new byte[len - 8];
            if (!ReadExactly(body, body.Length)) return null;
            ms.Write(body, 0, body.Length);
            if ((header[1] & 0x01) != 0) return ms.ToArray();
         }
      }

      private bool ReadExactly(byte[] buf, int count)
      {
         int off = 0;
         while (off < count)
         {
            int n = _stream.Read(buf, off, count - off);
            if (n <= 0) return false;
            off += n;
         }
         return true;
      }

      private void Send(byte[] payload, byte type = PktReply)
      {
         int max = _packetSize - 8;
         int off = 0;
         byte id = 1;
         do
         {
            int n = Math.Min(max, payload.Length - off);
            bool last = off + n >= payload.Length;
            var pkt = new byte[n + 8];
            pkt[0] = type;
            pkt[1] = last ? (byte)1 : (byte)0;
            pkt[2] = (byte)((n + 8) >> 8);
            pkt[3] = (byte)(n + 8);
            pkt[4] = (byte)(_spid >> 8);
            pkt[5] = (byte)_spid;
            pkt[6] = id++;
            Buffer.BlockCopy(payload, off, pkt, 8, n);
            _stream.Write(pkt, 0, pkt.Length);
            off += n;
         } while (off < payload.Length);
         _stream.Flush();
      }

      /// <summary>
      /// The client's pre-login options are never read: the same reply goes back whatever it asked
      /// for, where SQL Server answers the client's own encryption and MARS requests.
      /// </summary>
      private void PreLogin(byte[] msg)
      {
         // Options: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off), terminator.
         var opts = new List<(byte token, byte[] data)>
         {
            (0x00, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }),
            (0x01, new byte[] { 0x02 }),
            (0x02, new byte[] { 0 }),
            (0x03, new byte[0]),
            (0x04, new byte[] { 0 }),
         };
         int headerLen = opts.Count * 5 + 1;
         var ms = new MemoryStream();
         int offset = headerLen;
         foreach (var o in opts)
         {
            ms.WriteByte(o.token);
            ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
            ms.WriteByte((byte)(o.data.Length >> 8)); ms.WriteByte((byte)o.data.Length);
            offset += o.data.Length;
         }
         ms.WriteByte(0xFF);
         foreach (var o in opts) ms.Write(o.data, 0, o.data.Length);
         Send(ms.ToArray());
      }

      private static string ReadLoginString(byte[] msg, int pos, bool password = false)
      {
         int off = BitConverter.ToUInt16(msg, pos);
         int len = BitConverter.ToUInt16(msg, pos + 2) * 2;
         if (len == 0) return "";
         var bytes = new byte[len];
         Buffer.BlockCopy(msg, off, bytes, 0, len);
         if (password)
            for (int i = 0; i < bytes.Length; i++)
            {
               byte b = (byte)(bytes[i] ^ 0xA5);
               bytes[i] = (byte)((b << 4) | (b >> 4));
            }
         return Encoding.Unicode.GetString(bytes);
      }

      private bool Login(byte[] msg)
      {
         int requested = BitConverter.ToInt32(msg, 8);
         byte optionFlags3 = msg[27];
         string user = ReadLoginString(msg, 40);
         string password = ReadLoginString(msg, 44, true);
         string database = ReadLoginString(msg, 68);
         if (string.IsNullOrEmpty(database)) database = "master";

         if (user != _server.User || password != _server.Password)
         {
            _w.Message(true, 18456, 1, 14, "Login failed for user '" + user + "'.", _server.Name, "", 1);
            _w.Done(TdsWriter.DONE, -1, error: true);
            Send(_w.Finish(TdsWriter.DONE));
            return false;
         }
         if (!_server.Databases.Exists(database))
         {
            _w.Message(true, 4060, 1, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.", _server.Name, "", 1);
            _w.Message(true, 18456, 1, 14, "Login failed for user '" + user + "'.", _server.Name, "", 1);
            _w.Done(TdsWriter.DONE, -1, error: true);
            Send(_w.Finish(TdsWriter.DONE));
            return false;
         }

         _session = new Session(_server, database, _spid);
         string dbName = _session.Database;
         _w.EnvChange(1, dbName, "master");
         _w.Message(false, 5701, 2, 0, "Changed database context to '" + dbName + "'.", _server.Name, "", 1);
         _w.EnvChange(2, "us_english", "");
         _w.EnvChangeBytes(7, TdsWriter.Collation, new byte[0]);
         if (requested >= 512 && requested <= 32767) _packetSize = requested;
         _w.EnvChange(4, _packetSize.ToString(), "4096");
         // This always acknowledges TDS 7.4, whatever version the client asked for; SQL Server
         // acknowledges the version the two sides agree on.
         _w.LoginAck("Microsoft SQL Server");
         if ((optionFlags3 & 0x10) != 0) _w.FeatureExtAck();
         _w.Done(TdsWriter.DONE, -1);
         Send(_w.Finish(TdsWriter.DONE));
         return true;
      }

      private static int SkipAllHeaders(byte[] msg)
      {
         if (msg.Length < 4) return 0;
         int total = BitConverter.ToInt32(msg, 0);
         // The stream headers are there from TDS 7.2 on; their total length is at most the message.
         return total >= 4 && total <= msg.Length ? total : 0;
      }

      private void Batch(byte[] msg)
      {
         int pos = SkipAllHeaders(msg);
         string sql = Encoding.Unicode.GetString(msg, pos, msg.Length - pos);
         if (sql.TrimStart().StartsWith("insert bulk", StringComparison.OrdinalIgnoreCase))
         {
            _session.PrepareBulk(sql, _w);
         }
         else
         {
            _session.ExecuteBatch(sql, _w);
         }
         Send(_w.Finish(TdsWriter.DONE));
      }

      private void Rpc(byte[] msg)
      {
         var r = new BinaryReader(new MemoryStream(msg), Encoding.Unicode);
         r.BaseStream.Position = SkipAllHeaders(msg);
         while (r.BaseStream.Position < msg.Length)
         {
            string proc;
            ushort nameLen = r.ReadUInt16();
            if (nameLen == 0xFFFF)
            {
               ushort id = r.ReadUInt16();
               // Procedures sent by any other number get a made-up name here, not one of SQL
               // Server's built-in procedures.
               proc = id == 10 ? "sp_executesql" : id == 13 ? "sp_prepexec" : "procid" + id;
            }
            else proc = Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2));
            r.ReadUInt16(); // option flags
            var ps = new List<Param>();
            while (r.BaseStream.Position < msg.Length)
            {
               byte peek = msg[r.BaseStream.Position];
               if (peek == 0x80 || peek == 0xFF) { r.ReadByte(); break; }
               var p = new Param();
               p.Name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
               byte flags = r.ReadByte();
               p.Output = (flags & 0x01) != 0;
               p.Value = TdsReader.ReadTypedValue(r, out p.Type);
               ps.Add(p);
            }
            _session.ExecuteRpc(proc, ps, _w);
         }
         Send(_w.Finish(TdsWriter.DONEPROC));
      }

      private void Transaction(byte[] msg)
      {
         int pos = SkipAllHeaders(msg);
         ushort request = BitConverter.ToUInt16(msg, pos);
         switch (request)
         {
            case 5: _session.BeginTransaction(_w); break;
            case 7: _session.CommitTransaction(_w); break;
            case 8: _session.RollbackTransaction(_w); break;
            case 9: break; // save point: kept inside the one SQLite transaction
            default:
               _w.Message(true, 40000, 1, 16, "Transaction request " + request + " is not supported.", _server.Name, "", 1);
               break;
         }
         _w.Done(TdsWriter.DONE, -1, error: _w.HasErrors);
         Send(_w.Finish(TdsWriter.DONE));
      }

      private void Bulk(byte[] msg)
      {
         _session.ExecuteBulk(msg, _w);
         Send(_w.Finish(TdsWriter.DONE));
      }
   }
}
