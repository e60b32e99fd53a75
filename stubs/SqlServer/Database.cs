// Stands in for SQL Server: the databases are SQLite files in the data folder; this opens them,
// adds the T-SQL functions SQLite lacks, and answers the catalog views (sys.*, INFORMATION_SCHEMA)
// from each file's own schema.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn
{
   internal sealed class DatabaseFolder
   {
      private readonly string _folder;
      private readonly object _lock = new object();

      public DatabaseFolder(string folder) { _folder = folder; }

      public string PathOf(string name) => Path.Combine(_folder, name + ".sqlite");

      /// <summary>The stored spelling of a database name, or null when there is none.</summary>
      public string Find(string name)
      {
         foreach (var f in Directory.GetFiles(_folder, "*.sqlite"))
         {
            var n = Path.GetFileNameWithoutExtension(f);
            if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) return n;
         }
         return null;
      }

      public bool Exists(string name) => Find(name) != null;

      public IEnumerable<string> Names() =>
         Directory.GetFiles(_folder, "*.sqlite").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.OrdinalIgnoreCase);

      public void Ensure(string name)
      {
         lock (_lock)
         {
            if (Exists(name)) return;
            using (var c = Open(name)) { }
         }
      }

      public bool Create(string name)
      {
         lock (_lock)
         {
            if (Exists(name)) return false;
            using (var c = Open(name)) { }
            return true;
         }
      }

      public void Drop(string name)
      {
         var n = Find(name);
         if (n == null) return;
         SqliteConnection.ClearAllPools();
         foreach (var suffix in new[] { "", "-wal", "-shm", "-journal" })
            if (File.Exists(PathOf(n) + suffix)) File.Delete(PathOf(n) + suffix);
      }

      public SqliteConnection Open(string name)
      {
         var conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = PathOf(name), Pooling = false }.ToString());
         conn.Open();
         Functions.Register(conn);
         var db = conn.Handle;
         Raw.Exec(db, "PRAGMA busy_timeout=15000;");
         Raw.Exec(db, "PRAGMA journal_mode=WAL;");
         Raw.Exec(db, "PRAGMA foreign_keys=ON;");
         Raw.Exec(db, Catalog.MetadataTables);
         Raw.Exec(db, Catalog.Views);
         return conn;
      }
   }

   /// <summary>Thin calls on SQLite's own interface (the stand-in needs declared column types).</summary>
   internal static class Raw
   {
      public static void Exec(sqlite3 db, string sql)
      {
         int rc = raw.sqlite3_exec(db, sql, out var err);
         if (rc != raw.SQLITE_OK) throw Session.Translate(err ?? raw.sqlite3_errmsg(db).utf8_to_string(), sql);
      }
   }
}
