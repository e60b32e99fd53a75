/*
 * Lets an entity hold, apply and save a set of default values.
 */
namespace DALRINOR.Common.DB.PCL
{
	public interface IDefaultableType : IEntityModel
	{
        bool UseDefaults { get; set; }

        IDefaultableType Defaults { get; }

        void ApplyDefaultsToModel();

        void SaveDefaults();
    }
}
