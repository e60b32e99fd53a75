// Stands in for SQL Server: a TDS endpoint on 127.0.0.1 that hands the T-SQL it receives to
// SQLite files (one per database), for the program's own System.Data.SqlClient code to run on.
// Usage: SqlServer --port 14330 --data /tmp/sqldata --user sa --password secret
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
   internal static class Program
   {
      private static int Main(string[] args)
      {
         int port = 0;
         string data = null, user = null, password = null;
         for (int i = 0; i + 1 < args.Length; i += 2)
         {
            switch (args[i].TrimStart('-').ToLowerInvariant())
            {
               case "port": port = int.Parse(args[i + 1]); break;
               case "data": data = args[i + 1]; break;
               case "user": user = args[i + 1]; break;
               case "password": password = args[i + 1]; break;
               default: return Usage("unknown option " + args[i]);
            }
         }
         if (port <= 0 || data == null || user == null || password == null)
            return Usage("port, data, user and password are all needed");

         Directory.CreateDirectory(data);
         var server = new Server(Path.GetFullPath(data), user, password);
         server.Databases.Ensure("master");

         var listener = new TcpListener(IPAddress.Loopback, port);
         listener.Start();
         Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", data in " + server.DataFolder);
         while (true)
         {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            var thread = new Thread(() => new TdsConnection(server, client).Run()) { IsBackground = true };
            thread.Start();
         }
      }

      private static int Usage(string why)
      {
         Console.Error.WriteLine(why);
         Console.Error.WriteLine("usage: SqlServer --port N --data FOLDER --user LOGIN --password PASSWORD");
         return 2;
      }
   }

   /// <summary>What every connection shares: the data folder, the one login, the databases.</summary>
   internal sealed class Server
   {
      public Server(string dataFolder, string user, string password)
      {
         DataFolder = dataFolder;
         User = user;
         Password = password;
         Databases = new DatabaseFolder(dataFolder);
      }

      public string DataFolder { get; }
      public string User { get; }
      public string Password { get; }
      public DatabaseFolder Databases { get; }
      public string Name => "SQLSTANDIN";
      private int _spid = 50;
      public int NextSpid() => Interlocked.Increment(ref _spid);
   }
}
