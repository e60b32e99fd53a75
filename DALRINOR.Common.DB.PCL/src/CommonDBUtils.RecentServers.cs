using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DALRINOR.Common.PCL;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// The recent-servers list the database forms of VELVATEC.Common.DB offer (their copy of CommonDBUtils is
    /// left out of the build; these two members, which only it had, are taken from it as they stand).
    /// </summary>
    public static partial class CommonDBUtils
    {
        private static string RecentServersSettingsFileLegacy {
            get { return Path.Combine(PortableUtils.LocalAppDataPath, "RecentServers.dat"); }
        }

        private static string RecentServersSettingsFile {
            get { return Path.Combine(PortableUtils.LocalAppDataPath, "RecentServers.xml"); }
        }

        public static List<string> GetRecentServersList() {
            List<string> results;

            object loadResults = null;

            // This is the same one-time migration from .dat to .xml as for the backup folders.
            if(File.Exists(RecentServersSettingsFileLegacy)) {
                try {
                    loadResults = PortableUtils.LoadSavedSettings(RecentServersSettingsFileLegacy);
                } catch(Exception) { }

                if(loadResults != null) {
                    PortableUtils.SaveSettingsToXmlFile(loadResults, RecentServersSettingsFile);
                }

                try {
                    File.Delete(RecentServersSettingsFileLegacy);
                } catch(Exception ex) {
                    Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") deleting legacy settings file: " + ex.ToString(), typeof(CommonDBUtils).Name);
                }
            }

            loadResults = PortableUtils.LoadSavedXmlSettings(RecentServersSettingsFile, typeof(List<string>));

            // A missing or unreadable file gives an empty list.
            if(loadResults == null) {
                results = new List<string>();
            } else {
                results = (List<string>) loadResults;
            }

            return results;
        }

        public static void SaveRecentServersSettings(List<string> saveList) {
            PortableUtils.SaveSettingsToXmlFile(saveList, RecentServersSettingsFile);
        }
    }
}
