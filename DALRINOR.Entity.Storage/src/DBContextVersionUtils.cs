namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// DBContextVersions are based on the version number of BOSS that they
    /// were shipped in (YYYYMM); this class houses version constants corresponding
    /// to the various BOSS builds.
    /// </summary>
    public static class DBContextVersionUtils
    {
        /// <summary>
        /// The CCDbContext version for BOSS version 2018.09
        /// </summary>
        public const string V201809 = "2018.09";
        /// <summary>
        /// The CCDbContext version for BOSS version 2018.10
        /// </summary>
        public const string V201810 = "2018.10";
        /// <summary>
        /// The CCDbContext version for BOSS version 2018.11
        /// </summary>
        public const string V201811 = "2018.11";
        /// <summary>
        /// The CCDbContext version for BOSS version 2018.12
        /// </summary>
        public const string V201812 = "2018.12";
    }
}
