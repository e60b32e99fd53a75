/*
 * Adds to ICTTSettings a string setting for the module property grid's asset field view.
 */
using DALRINOR.Common.PCL;

namespace DALRINOR.Common.DB.PCL
{
	public interface IEntitySettings : ICTTSettings
	{
        string ModulePropertyGridAssetFieldViewSettings { get; set; }
    }
}
