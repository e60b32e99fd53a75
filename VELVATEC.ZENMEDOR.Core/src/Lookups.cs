namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// The program's shared lookup lists, each read from the database on first use.
    /// </summary>
    public static class Lookups
    {
        private static CountyLookup _CountyLookup;
        private static DistrictLookup _DistrictLookup;

        public static CountyLookup CountyLookup
        {
            get
            {
                if (_CountyLookup == null)
                    _CountyLookup = new CountyLookup();
                return _CountyLookup;
            }
        }

        public static DistrictLookup DistrictLookup
        {
            get
            {
                if (_DistrictLookup == null)
                    _DistrictLookup = new DistrictLookup();
                return _DistrictLookup;
            }
        }
    }
}
