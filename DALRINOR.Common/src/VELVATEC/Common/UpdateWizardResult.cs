namespace VELVATEC.Common {
    /// <summary>
    /// This is an enum for the result passed back from the Update Wizard.
    /// </summary>
    public enum UpdateWizardResult {
        /// <summary>
        /// This means that there is no update available at this time.
        /// </summary>
        NoUpdate,

        /// <summary>
        /// This means that no update could be found in the specified folder.
        /// </summary>
        UpdateNotFound,

        /// <summary>
        /// This means that an update is available and the new version is indicated in the NewVersion string.
        /// </summary>
        UpdateAvailable,

        /// <summary>
        /// This means that there was an error checking for an application update.
        /// </summary>
        Error,

        /// <summary>
        /// The names the program's update check uses for NoUpdate and UpdateNotFound.
        /// </summary>
        NoUpdateAvailable = NoUpdate,
        UnableToUpdate_FileNotFound = UpdateNotFound
    }
}
