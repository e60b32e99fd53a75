using DALRINOR.Common.DB.PCL;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Represents a values in the County lookup.
    /// </summary>
    public class CountyLookupValue : LookupValue
    {
        public CountyLookupValue()
        {
        }
        public CountyLookupValue(int id, string desc) :
            base(id, desc)
        {
        }
    }

    /// <summary>
    /// Represents the County lookup.
    /// </summary>
    public class CountyLookup : Lookup<CountyLookupValue>
    {
        /// <summary>
        /// The ID column becomes each value's ID and County its description, sorted by name.
        /// </summary>
        public CountyLookup() : base("SELECT ID, County FROM dbo.zlkCounties ORDER BY County", CoreDBUtils.DBConnectionProvider)
        {
        }
    }
}
