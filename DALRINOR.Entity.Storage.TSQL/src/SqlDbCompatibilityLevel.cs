namespace DALRINOR.Entity.Store
{
    /// <summary>
    /// Database compatibility levels, each valued by its level number, which
    /// SMO.ConvertValueToSqlDbCompatibilityLevel parses straight to this enum. 2008 R2 shares level
    /// 100 with 2008, so it takes a value no level has.
    /// </summary>
    public enum SqlDbCompatibilityLevel
    {
        unknown = 0,
        SQL2000 = 80,
        SQL2005 = 90,
        SQL2008 = 100,
        SQL2008R2 = 105,
        SQL2012 = 110,
        SQL2014 = 120,
        SQL2016 = 130,
        SQL2017 = 140,
        SQL2019 = 150,
        SQL2022 = 160
    }
}
