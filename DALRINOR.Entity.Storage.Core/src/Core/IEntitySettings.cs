using DALRINOR.Entity.Core;

namespace DALRINOR.Entity.Storage.Core
{
    /// <summary>
    /// Adds one string property. All other settings members come from ICTTSettings.
    /// </summary>
    public interface IEntitySettings : ICTTSettings
    {
        /// <summary>
        /// Defines the settings used in the field view of the SchemaModelType having a given GUID.
        /// </summary>
        string ModulePropertyGridAssetFieldViewSettings { get; set; }
    }
}
