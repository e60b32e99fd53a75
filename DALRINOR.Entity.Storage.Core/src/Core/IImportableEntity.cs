/*
 * Entity that carries an external unique ID alongside its own ID.
 */
namespace DALRINOR.Entity.Storage.Core
{
    public interface IImportableEntity : IEntityModel
    {
        string ExternalUniqueID { get; set; }
    }
}
