/*
 * Enumerates the four create, retrieve, update and delete operations.
 */
namespace DALRINOR.Entity.Storage.Core
{
    public enum CrudOp
    {
        Create,
        Retrieve,
        Update,
        Delete
    }
}
