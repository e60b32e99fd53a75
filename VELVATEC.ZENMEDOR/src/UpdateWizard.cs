using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DALRINOR.Common.AzureStorage;
using VELVATEC.Common;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// Checks the updates container (Settings.UpdatesConnString / UpdatesContainer) for a newer release of the program
    /// and downloads its installer. The container holds the installers and a release list, RELEASE_LIST_FILE:
    /// tab-delimited lines "Version	InstallerFile	Description" (a first line that is no version, a header, is skipped);
    /// the highest version above the running release is the update.
    /// </summary>
    internal sealed class UpdateWizard
    {
        internal const string RELEASE_LIST_FILE = "ZENMEDORReleases.txt";

        #region Private Locals

        private readonly string _ConnectionString;
        private readonly string _Container;

        #endregion

        /// <summary>
        /// Private so a wizard is only obtained through CheckForUpdatesAsync, after its check has
        /// run; a failed check throws rather than returning one.
        /// </summary>
        private UpdateWizard(string connectionString, string container, Version currentVersion)
        {
            this._ConnectionString = connectionString;
            this._Container = container;
            this.CurrentVersion = currentVersion;
        }

        #region Properties

        internal UpdateWizardResult CheckForUpdateResult { get; private set; }

        internal Version CurrentVersion { get; private set; }

        /// <summary>
        /// The newer release; null unless CheckForUpdateResult is UpdateAvailable.
        /// </summary>
        internal Version UpdateVersion { get; private set; }

        internal string UpdateInstallerFile { get; private set; }

        internal string UpdateDescription { get; private set; }

        #endregion

        internal static async Task<UpdateWizard> CheckForUpdatesAsync(string connectionString, string container, Version currentVersion)
        {
            var wizard = new UpdateWizard(connectionString, container, currentVersion);
            await wizard.CheckAsync();
            return wizard;
        }

        private async Task CheckAsync()
        {
            var tmpPath = Path.Combine(Path.GetTempPath(), "ZENMEDORUpdate");
            var helper = new AzureStorageHelper(this._ConnectionString);
            List<string> blobs;
            try
            {
                blobs = await helper.GetBlobList(this._Container);
            }
            catch (Azure.RequestFailedException exc) when (exc.Status == 404)
            {
                this.CheckForUpdateResult = UpdateWizardResult.UnableToUpdate_FileNotFound;
                return;
            }
            if (!blobs.Contains(RELEASE_LIST_FILE))
            {
                this.CheckForUpdateResult = UpdateWizardResult.UnableToUpdate_FileNotFound;
                return;
            }
            await helper.DownloadFileFromContainer(this._Container, RELEASE_LIST_FILE, tmpPath);
            var releaseListFile = Path.Combine(tmpPath, RELEASE_LIST_FILE);
            string[] lines;
            try
            {
                lines = File.ReadAllLines(releaseListFile);
            }
            finally
            {
                // Runs even when reading fails, so the downloaded list does not stay in the temp
                // folder.
                File.Delete(releaseListFile);
            }

            // Stays NoUpdateAvailable for an empty or header-only list.
            this.CheckForUpdateResult = UpdateWizardResult.NoUpdateAvailable;
            foreach (var line in lines)
            {
                var fields = line.Split('\t');
                Version version;
                // A line needs a version and an installer field. Headers, blank lines and a bare
                // "2" (Version.TryParse needs at least major.minor) are skipped.
                if (fields.Length < 2 || !Version.TryParse(fields[0].Trim(), out version)) { continue; }
                if (version <= this.CurrentVersion || (this.UpdateVersion != null && version <= this.UpdateVersion)) { continue; }
                this.UpdateVersion = version;
                this.UpdateInstallerFile = fields[1].Trim();
                this.UpdateDescription = fields.Length > 2 ? fields[2].Trim() : string.Empty;
                this.CheckForUpdateResult = UpdateWizardResult.UpdateAvailable;
            }
        }

        /// <summary>
        /// Downloads the update's installer into the ZENMEDORUpdate temp folder and returns its path.
        /// </summary>
        internal async Task<string> DownloadUpdateAsync()
        {
            if (this.CheckForUpdateResult != UpdateWizardResult.UpdateAvailable)
            {
                throw new ZENMEDORException("There is no update to download.");
            }
            var tmpPath = Path.Combine(Path.GetTempPath(), "ZENMEDORUpdate");
            var helper = new AzureStorageHelper(this._ConnectionString);
            await helper.GetBlobList(this._Container);
            await helper.DownloadFileFromContainer(this._Container, this.UpdateInstallerFile, tmpPath);
            // The path assumes the download keeps the blob name, as the release list read above
            // does.
            return Path.Combine(tmpPath, this.UpdateInstallerFile);
        }
    }
}
