/*
 * Three access levels ordered by value, None 0 < Read 1 < ReadWrite 2. They are visible to COM
 * under a fixed GUID and have Description text for display.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using DALRINOR.Common.PCL;

namespace VELVATEC.ZENMEDOR.Core
{
    [Guid("819853A2-C9E0-486A-880E-5C3A8640D3CD")]
    [ComVisible(true)]
    [TypeConverter(typeof(EnumDescriptionTypeConverter<PluginPermissions>))]
    public enum PluginPermissions
    {
        [Description("No access")]
        None = 0,

        [Description("Read-only access")]
        Read = 1,

        [Description("Read/Write access")]
        ReadWrite = 2,
    }
}
