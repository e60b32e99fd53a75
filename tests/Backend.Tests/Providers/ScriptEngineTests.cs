using System;
using System.IO;
using System.Linq;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.Entity.Storage.TSQL.ScriptEngine;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// DALRINOR.Entity.Storage.TSQL's script engine choosing, from a folder of .sql files, the ones a database at a
    /// given version still has to run, and in which order.
    /// </summary>
    public class ScriptEngineTests : IDisposable
    {
        /// <summary>A script whose version is the name of the folder it sits in.</summary>
        public class FolderVersionScript : Script
        {
            protected override Version GetDBVersion()
            {
                Version version;
                return Version.TryParse(Path.GetFileName(Path.GetDirectoryName(RelativePath.AbsolutePath)), out version) ? version : UNKNOWNVERSION;
            }

            protected override void SetDBVersion(Version version)
            {
            }
        }

        private sealed class VersionInfo : IDBVersionInfoProvider
        {
            public Version CurrentDBVersion { get; set; }
            public Version ExpectedVersion { get; set; }
            public void SetVersion(Version version) { CurrentDBVersion = version; }
            public void Bootstrap(SqlDBConnectionInfo connectionInfo) { }
        }

        private readonly string _Root = Path.Combine(Path.GetTempPath(), "scripts_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(_Root, true);
        }

        private void AddScript(string relativePath)
        {
            string path = Path.Combine(_Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "USE [Jobs]\nSELECT 1");
        }

        [Fact]
        public void ScriptsNewerThanTheDatabaseRunInVersionOrder()
        {
            AddScript("1.0.0.2/b_alter.sql");
            AddScript("1.0.0.10/a_last.sql");
            AddScript("1.0.0.1/a_old.sql");
            AddScript("1.0.0.2/a_create.sql");
            AddScript("unversioned/tools.sql");
            AddScript("1.0.0.2/notes.txt");
            var versionInfo = new VersionInfo { CurrentDBVersion = new Version(1, 0, 0, 1), ExpectedVersion = new Version(1, 0, 0, 10) };

            var engine = new ScriptEngine<FolderVersionScript>(versionInfo, null, _Root, null);

            Assert.Equal(5, engine.Scripts.Count());
            Assert.Equal(new[] { "a_create.sql", "b_alter.sql", "a_last.sql" }, engine.GetScriptsToRun().Select(s => s.Name));
            // A leading USE is dropped: the engine runs every script on its own connection's database.
            Assert.Equal("SELECT 1", engine.GetScriptsToRun().First().Contents);
            // Numeric, not textual, version order, with the unknown version after every known one.
            var versions = new[] { Script.UNKNOWNVERSION, new Version(1, 0, 0, 10), new Version(1, 0, 0, 9) };
            Assert.Equal(new[] { new Version(1, 0, 0, 9), new Version(1, 0, 0, 10), Script.UNKNOWNVERSION }, versions.OrderBy(v => v, new ScriptVersionComparer()));
        }
    }
}
