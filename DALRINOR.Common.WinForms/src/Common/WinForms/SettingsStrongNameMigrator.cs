/*
 * Fills in a missing per-user config file by copying user.config from another settings folder.
 * That folder is a sibling whose name contains the given assembly name. Nothing is copied when the
 * current file already exists or when no such folder or file is found.
 */
namespace DALRINOR.Common.WinForms
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    
    using DALRINOR.Common.Extensions.PCL;

    public static class SettingsStrongNameMigrator
    {
        public static void MigrateSettings(string thisAssemblyFullName)
        {
            // This is the roaming-and-local per-user config file, whose folder is usually created
            // per application and version.
            string currentSettingsPath = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;

            // Settings that already exist are never overwritten.
            if (File.Exists(currentSettingsPath))
            {
                return;
            }

            var currentSettingsFile = new FileInfo(currentSettingsPath);
            var currentSettingsDirectory = new DirectoryInfo(currentSettingsFile.DirectoryName);

            if (!Directory.Exists(currentSettingsFile.DirectoryName))
            {
                Directory.CreateDirectory(currentSettingsFile.DirectoryName);
            }

            string oldSettingsDirectory = "";
            // Goes two folders up from the current settings file and scans every folder there.
            foreach (string directory in Directory.EnumerateDirectories(currentSettingsDirectory.Parent.Parent.FullName))
            {
                // A folder matches when it contains the assembly name but is not part of the
                // current settings path. When several match, the last one enumerated wins.
                if (directory.Contains(thisAssemblyFullName) && !currentSettingsPath.Contains(directory))
                {
                    oldSettingsDirectory = directory;
                }
            }

            if (oldSettingsDirectory.IsNullOrEmpty())
                return;

            // Takes the last subfolder in enumeration order.
            var settingsPath = Directory.EnumerateDirectories(oldSettingsDirectory).LastOrDefault();
            if (settingsPath == null)
                return;
            string strongNameSettings = Path.Combine(settingsPath, "user.config");

            var possibleSettingsFile = Directory.EnumerateFiles(settingsPath);
            // Uses an exact, case-sensitive comparison of full paths; the copy happens only when
            // user.config sits directly in that subfolder.
            if (!possibleSettingsFile.Any(file => (file == strongNameSettings)))
            {
                return;
            }

            System.IO.File.Copy(strongNameSettings, currentSettingsPath);
        }
    }
}
