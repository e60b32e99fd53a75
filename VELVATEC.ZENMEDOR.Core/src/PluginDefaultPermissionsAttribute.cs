using System;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// The permissions a user has on a plugin type until set otherwise.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PluginDefaultPermissionsAttribute : Attribute
    {
        public PluginDefaultPermissionsAttribute(PluginPermissions permissions)
        {
            Permissions = permissions;
        }

        public PluginPermissions Permissions { get; }
    }
}
