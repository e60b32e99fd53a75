/*
 * Contract for moving a list item, given either its index or the item itself.
 */
namespace DALRINOR.Common.PCL.BindingLists
{
    public interface IMovableList<T>
    {
        void Move(int fromIndex, int toIndex);
        void Move(T item, int index);
    }
}
