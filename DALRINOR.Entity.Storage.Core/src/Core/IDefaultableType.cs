/*
 * Entity contract that holds its own defaults instance and can apply or save those defaults.
 */
namespace DALRINOR.Entity.Storage.Core
{
    public interface IDefaultableType : IEntityModel
    {
        bool UseDefaults { get; set; }

        IDefaultableType Defaults { get; }
        void ApplyDefaultsToModel();
        void SaveDefaults();
    }
}
