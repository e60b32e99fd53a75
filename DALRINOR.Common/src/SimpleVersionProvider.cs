using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using DALRINOR.Common.PCL;

using static DALRINOR.Common.Extensions.PCL.MiscExtensions;

namespace DALRINOR.Common
{
    /// <summary>
    /// A very simple implementation of <see cref="IVersionInfoProvider"/>
    /// </summary>
    public sealed class SimpleVersionProvider : IVersionInfoProvider
    {
        private Assembly _Assembly;

        /// <summary>
        /// Gets all <see cref="VersionInfo"/> for the specified <paramref name="assembly"/>.
        /// </summary>
        /// <param name="assembly">The target <see cref="Assembly"/></param>
        /// <returns>A <see cref="List{VersionInfo}"/> of all information for the specified <paramref name="assembly"/></returns>
        public static List<VersionInfo> GetAllAssemblyInfo(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            // The referenced assemblies are collected first, and the target assembly is added
            // afterwards. The whole list is then sorted by name.
            var items = GetReferencedAssemblyInfo(assembly);

            System.Version ver = null;
            System.Version fileVer = null;

            GetVersionInfo(assembly, out ver, out fileVer);

            VersionInfo info = new VersionInfo(assembly, ver, fileVer);

            items.Add(info);

            // The result is ordered by AssemblyName, so the target assembly is not necessarily
            // first.
            return items.OrderBy(item => item.AssemblyName).ToList();
        }

        /// <summary>
        /// Returns the version info for the assemblies refered to by the specified assembly.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>A List of Version Info objects for each assembly referred to by the specified assembly.</returns>
        /// <remarks>Assemblies loaded by this method will be loaded into the current AppDomain - the assemblies will be
        /// subsequently unloaded but will remain in the MRU list in AppDomain.CurrentDomain.Evidence - this should not
        /// affect releasing file system locks.</remarks>
        public static List<VersionInfo> GetReferencedAssemblyInfo(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            List<VersionInfo> items = new List<VersionInfo>();

            AssemblyName[] referencedAssemblies = assembly.GetReferencedAssemblies();
            // References are loaded into a separate AppDomain that is unloaded afterwards, so
            // loading them for inspection does not keep them in the current domain.
            System.AppDomain loaderDomain = System.AppDomain.CreateDomain("VELVATECCommon_AboutForm_AppDomain", AppDomain.CurrentDomain.Evidence);

            try
            {
                foreach (AssemblyName referencedAssemblyName in referencedAssemblies)
                {
                    // A reference that fails to load is traced and skipped, so one missing
                    // dependency does not stop the listing.
                    try
                    {
                        Assembly tmpAssembly = loaderDomain.Load(referencedAssemblyName);
                        // The Equals check is meant to skip assemblies already listed. It compares
                        // each VersionInfo with an AssemblyName.
                        if (tmpAssembly != null && !items.Any(item => item.Equals(referencedAssemblyName)))
                        {
                            System.Version ver = null;
                            System.Version fileVer = null;

                            string fileVerString;

                            GetVersionInfo(tmpAssembly, out ver, out fileVer, out fileVerString);

                            VersionInfo item = new VersionInfo(tmpAssembly, ver, fileVer);

                            items.Add(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Loading " + referencedAssemblyName?.ToString() + ": " + ex.ToString(), nameof(SimpleVersionProvider));
                    }
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the per-reference handler reach this point. They are
                // wrapped together with the target assembly's full name.
                throw new DALRINORCommonPortableException("Exception thrown trying to load referenced assemblies for assembly: " + assembly.FullName, ex);
            }
            finally
            {
                // The domain is unloaded in finally, so it is released even when the loop throws.
                AppDomain.Unload(loaderDomain);
            }

            return items.OrderBy(item => item.AssemblyName).ToList();
        }

        /// <summary>
        /// Returns the version and file version of the specified <paramref name="assembly"/>.
        /// </summary>
        /// <param name="assembly">The <see cref="Assembly"/> for which to return the version and file version.</param>
        /// <param name="assemblyVersion">The parsed version of the assembly.</param>
        /// <param name="fileVersion">The file system version for the assembly.</param>
        public static void GetVersionInfo(Assembly assembly, out System.Version assemblyVersion, out System.Version fileVersion)
        {
            string fileVersionString;

            GetVersionInfo(assembly, out assemblyVersion, out fileVersion, out fileVersionString);
        }

        /// <summary>
        /// Returns the version and file version of the specified <paramref name="assembly"/>.
        /// </summary>
        /// <param name="assembly">The <see cref="Assembly"/> for which to return the version and file version.</param>
        /// <param name="assemblyVersion">The parsed version of the assembly.</param>
        /// <param name="fileVersion">The file system version for the assembly.</param>
        /// <param name="fileVersionString">The version as a string contained in the <see cref="AssemblyFileVersionAttribute"/></param>
        public static void GetVersionInfo(Assembly assembly, out System.Version assemblyVersion, out System.Version fileVersion, out string fileVersionString)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            assemblyVersion = assembly.GetName().Version;
            fileVersion = new Version("0.0.0.0");
            fileVersionString = "0.0.0.0";

            AssemblyFileVersionAttribute[] attributes = (AssemblyFileVersionAttribute[])assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), inherit: true);

            if (attributes != null && attributes.Length > 0)
            {
                fileVersionString = attributes[0].Version;

                // if the AssemblyFileVersionAttribute value has extra non-version characters
                // then remove them
                int j = fileVersionString.IndexOf(' ');

                // j > 0 rather than j >= 0: a value starting with a space is left whole and will
                // usually fail to parse.
                if (j > 0)
                {
                    fileVersionString = fileVersionString.Substring(0, j);
                }

                try
                {
                    fileVersion = new Version(fileVersionString);
                }
                catch (Exception ex)
                {
                    // A parse failure is traced and the default version is kept. The out string
                    // still holds the trimmed text that failed to parse.
                    Trace.WriteLine("Swallowed exception parsing FileVersionAttribute (" + attributes[0].Version + ") to Version instance: " + ex.ToHumanReadableString(), nameof(SimpleVersionProvider));
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleVersionProvider"/> class for the <see cref="Assembly.GetEntryAssembly"/>.
        /// </summary>
        public SimpleVersionProvider() : this(Assembly.GetEntryAssembly())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleVersionProvider"/> class with the specified <paramref name="assembly"/>.
        /// </summary>
        /// <param name="assembly">The target <see cref="Assembly"/></param>
        public SimpleVersionProvider(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            _Assembly = assembly;
        }

        /// <summary>
        /// Gets all version information for the <see cref="IVersionInfoProvider.Assembly"/>.
        /// </summary>
        /// <returns>A <see cref="VersionInfo"/>.</returns>
        public IEnumerable<VersionInfo> GetVersionInfos()
        {
            return GetAllAssemblyInfo(_Assembly);
        }

        /// <summary>
        /// Gets the target <see cref="Assembly"/>.
        /// </summary>
        public Assembly Assembly { [DebuggerStepThrough] get => _Assembly; }
    }// SimpleVersionProvider
} // DALRINOR.Common
