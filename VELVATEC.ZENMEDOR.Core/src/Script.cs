using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A script of the program's database (a .sql file the script engine runs). Its version is the
    /// first line "-- DBVersion: 5.0"; a file without it is unversioned (never run) until the
    /// versioning tool writes that line.
    /// </summary>
    public class Script : DALRINOR.Entity.Storage.TSQL.ScriptEngine.Script
    {
        private static readonly Regex DBVersionLineRegex = new Regex(@"^\s*--\s*DBVersion\s*:\s*([0-9.]+)", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        protected override Version GetDBVersion()
        {
            var firstLine = File.ReadLines(RelativePath.AbsolutePath).FirstOrDefault() ?? string.Empty;
            var match = DBVersionLineRegex.Match(firstLine);
            Version version;
            return match.Success && Version.TryParse(match.Groups[1].Value, out version) ? version : UNKNOWNVERSION;
        }

        protected override void SetDBVersion(Version version)
        {
            var lines = File.ReadAllLines(RelativePath.AbsolutePath).ToList();
            var versionLine = "-- DBVersion: " + version;
            if (lines.Count > 0 && DBVersionLineRegex.IsMatch(lines[0]))
                lines[0] = versionLine;
            else
                lines.Insert(0, versionLine);
            File.WriteAllLines(RelativePath.AbsolutePath, lines);
        }
    }
}
