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
        }

        public string AssemblyName { get; }
        public string AssemblyFullName { get; }
        public Version AssemblyVersion { get; }
        public Version FileVersion { get; }

        public override string ToString()
        {
            return AssemblyName + " " + AssemblyVersion;
        }
    }
}
