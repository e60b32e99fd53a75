using System;

namespace DALRINOR.Entity.Storage.TSQL
{
    /// <summary>
    /// Tells the script engine which version a database is at and which it should reach, and
    /// records the version reached.
    /// </summary>
    public interface IDBVersionInfoProvider
    {
        Version CurrentDBVersion { get; }
        Version ExpectedVersion { get; }
        void SetVersion(Version version);
        void Bootstrap(SqlDBConnectionInfo connectionInfo);
    }
}
