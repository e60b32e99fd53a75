using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.TSQL;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// A database of the program on the SQL Server stand-in (stubs/SqlServer, named through
    /// SQLSERVER_STANDIN_PORT/_USER/_PASSWORD), made from the program's scripts
    /// (VELVATEC.ZENMEDOR.Core/DatabaseScripts), batch by batch.
    /// </summary>
    internal static class PluginDatabase
    {
        /// <summary>
        /// Any database of the same name is dropped first, so each call starts from the scripts
        /// alone.
        /// </summary>
        public static SqlDBConnectionInfo Create(string name)
        {
            var port = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT");
            Assert.False(string.IsNullOrEmpty(port), "SQLSERVER_STANDIN_PORT is not set: source stubs/start-services.sh first");
            var user = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_USER");
            var password = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD");
            // Unpooled: the stand-in does not take back a pooled connection's reset.
            var master = new SqlDBConnectionInfo("127.0.0.1," + port, "master", user, password, false);
            DALUtils.Inline.ExecuteNonQuery(master, "IF DB_ID('" + name + "') IS NOT NULL DROP DATABASE [" + name + "]");
            DALUtils.Inline.ExecuteNonQuery(master, "CREATE DATABASE [" + name + "]");
            var db = new SqlDBConnectionInfo("127.0.0.1," + port, name, user, password, false);

            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder to the folder that holds the program's sources.
            while (!Directory.Exists(Path.Combine(root, "VELVATEC.ZENMEDOR.Core")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            var scripts = Path.Combine(root, "VELVATEC.ZENMEDOR.Core", "DatabaseScripts");
            // Ordinal order, so the scripts run in the same order on every machine.
            foreach (var file in Directory.GetFiles(scripts, "*.sql", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                // GO is not T-SQL but a batch separator, so each file is split on lines holding
                // only GO (in any case), and empty pieces are skipped.
                foreach (var batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    if (batch.Trim().Length > 0)
                        DALUtils.Inline.ExecuteNonQuery(db, batch);
                }
            }
            return db;
        }
    }
}
