/*
 * Items expose a read-only display label, and list items add a settable inclusion flag.
 */
namespace DALRINOR.Common.Extensions.PCL
{
    public interface IDynamicLabel
    {
        string DisplayLabel { get; }
    }

    public interface IIncludeableList: IDynamicLabel
    {
        bool IsIncluded { get; set; }
    }
}
