/*
 * Factory contract returning IProgressHelper instances, with overloads taking no arguments, a
 * status string, a status plus an integer top, or a string plus a useCurrentForm flag; each result
 * is IDisposable.
 */
namespace DALRINOR.Common.PCL.Gui
{
    public interface IProgressHelperCreator
    {
        IProgressHelper GetHelper(string status);
        IProgressHelper GetHelper(string status, int top);
        IProgressHelper GetHelper();
        IProgressHelper GetHelper(string rebuildingIndexes, bool useCurrentForm);
    }
}
