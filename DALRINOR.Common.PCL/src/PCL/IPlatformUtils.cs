/*
 * Generic over the form type, exposing a CurrentForm plus Push and Pop operations.
 */
namespace DALRINOR.Common.PCL
{
    public interface IPlatformUtils<TFORM>
    {
        TFORM CurrentForm { get; }
        void Push(TFORM form);
        TFORM Pop();
    }
}
