using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using DALRINOR.Common.PCL;
using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// Used to provide information on the Base Assembly (the RTC).
    /// </summary>
    internal sealed class VersionInfoProvider : IVersionInfoProvider
    {
        #region Locals

        private Assembly _BaseAssembly;
        #endregion

        /// <summary>
        /// The entry assembly is captured once, when the provider is constructed.
        /// </summary>
        public VersionInfoProvider()
        {
            _BaseAssembly = Assembly.GetEntryAssembly();
        }

        public Assembly Assembly { get { return _BaseAssembly; } }

        /// <summary>
        /// Base assembly entries are added before plugin entries. Grouping keeps the first item for
        /// each AssemblyFullName, so the base entry wins when a name repeats. Sorting by
        /// AssemblyName places "Foo, Version=1.0" and "Foo, Version=2.0" next to each other.
        /// </summary>
        public IEnumerable<VersionInfo> GetVersionInfos()
        {
            //Get information from Base Assembly...
            List<VersionInfo> infos = DALRINOR.Common.SimpleVersionProvider.GetAllAssemblyInfo(_BaseAssembly);

            //Get the information from the plugins...
            infos.AddRange(PluginManager.GetPluginAssemblyInfo());

            //Finally, we want to remove the dupilicates (the public/private keys and such) and just have unique assemblies (AssemblyFullName).
            var uniqueAssemblyInfos = from item in infos
                                      group item by item.AssemblyFullName into groupedItem
                                      select groupedItem.First();

            //For each "version", order by name. In this way, you will jump back and forth between each version.
            return new List<VersionInfo>(from uniqueItem in uniqueAssemblyInfos
                                         orderby uniqueItem.AssemblyName
                                         select uniqueItem);
        }
    }
}
