/*
 * Adds a settable external unique ID string to an entity's identity.
 */
namespace DALRINOR.Common.DB.PCL
{
    public interface IImportableEntity : IEntityModel
	{
        string ExternalUniqueID { get; set; }
    }
}
