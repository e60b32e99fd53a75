namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Used to identify custom field versions in cached db sets, to prevent
    /// old databases from being used when the custom field cache is updated to a new version.
    /// </summary>
    internal static class CustomFieldVersions
    {
        /// <summary>
        /// The custom field version 2020.07.0
        /// </summary>
        public const string CF202007 = "2020.07.0";
        /// <summary>
        /// The custom field version 2020.10.0
        /// </summary>
        public const string CF202010 = "2020.10.0";
    }
}
