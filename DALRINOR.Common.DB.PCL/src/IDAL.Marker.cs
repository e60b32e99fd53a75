using DALRINOR.Common.PCL;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Marker interface with no members, used to tag data-access types.
    /// </summary>
    public partial interface IDAL
    {
    }
}
