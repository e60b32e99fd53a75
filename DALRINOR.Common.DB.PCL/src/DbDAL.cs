/*
 * Process-wide holder for two settable data-access services, both null until assigned.
 */
namespace DALRINOR.Common.DB.PCL
{
    public static class DbDAL
    {
        public static ICommonDbDAL Db { get; set; }

        public static ICommonDAL Common { get; set; }
    }
}
