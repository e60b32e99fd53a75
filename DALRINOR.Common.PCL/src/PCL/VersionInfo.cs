using System;
using System.Reflection;

namespace DALRINOR.Common.PCL
{
    /// <summary>
    /// The name and versions of one assembly, as an about box lists them.
    /// </summary>
    public class VersionInfo
    {
        public VersionInfo(Assembly assembly, Version assemblyVersion, Version fileVersion)
        {
            var name = assembly.GetName();
            AssemblyName = name.Name;
            AssemblyFullName = assembly.FullName;
            AssemblyVersion = assemblyVersion ?? name.Version;
            FileVersion = fileVersion;
            var token = name.GetPublicKeyToken();
            PublicKeyTokenString = token == null ? string.Empty : BitConverter.ToString(token).Replace("-", string.Empty).ToLowerInvariant();
        }

        public string AssemblyName { get; }
        public string AssemblyFullName { get; }
        public Version AssemblyVersion { get; }
        public Version FileVersion { get; }
        /// <summary>The assembly's public key token in hex; empty for an unsigned assembly.</summary>
        public string PublicKeyTokenString { get; }

        public override string ToString()
        {
            return AssemblyName + " " + AssemblyVersion;
        }
    }
}
