using DALRINOR.Common.DB.PCL;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Represents a values in the District lookup.
    /// </summary>
    public class DistrictLookupValue : LookupValue
    {
        private string _Code;

        public DistrictLookupValue() : base()
        {
        }
        /// <summary>
        /// The ID is the description's hash code, not id, so entries with equal descriptions share
        /// an ID.
        /// </summary>
        public DistrictLookupValue(int id, string desc, string code) :
            base(desc.GetHashCode(), desc)
        {
            _Code = code;
        }

        public string Code
        {
            get { return _Code; }
        }
    }

    /// <summary>
    /// Represents the District lookup.
    /// </summary>
    public class DistrictLookup : Lookup<DistrictLookupValue>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DistrictLookup"/> class.
        /// </summary>
        public DistrictLookup() : base("SELECT 0, id + ': ' + district, id FROM dbo.zlkDistricts ORDER BY District", CoreDBUtils.DBConnectionProvider)
        {
        }
    }
}
