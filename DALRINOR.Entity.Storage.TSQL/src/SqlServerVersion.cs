namespace DALRINOR.Entity.Storage.TSQL
{
    /// <summary>
    /// SQL Server releases, each valued by its major version number, which SMO.GetServerVersion
    /// casts straight to this enum. 2008 R2 shares major version 10 with 2008, so it takes a value
    /// no major version has.
    /// </summary>
    public enum SqlServerVersion
    {
        unknown = 0,
        Unknown = unknown,
        SQL2000 = 8,
        SQL2005 = 9,
        SQL2008 = 10,
        SQL2008R2 = 105,
        SQL2012 = 11,
        SQL2014 = 12,
        SQL2016 = 13,
        SQL2017 = 14,
        SQL2019 = 15,
        SQL2022 = 16
    }
}
