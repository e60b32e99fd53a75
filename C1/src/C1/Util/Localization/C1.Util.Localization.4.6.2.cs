/*
 * Looks up localized strings for a "Strings" class by searching several resource sources in a
 * fixed order and falling back along the culture's parent chain. GetCustomString first asks the
 * class's own ResourceManager, then .resources streams in the entry assembly or its satellites.
 * Next come resources in or beside the class's own assembly, and finally the caller's default
 * value. The static constructor prepares reflection handles for a non-public satellite loader and
 * a fallback "Strings" class. Three dictionaries cache resource sets per type and culture name,
 * including misses, each under its own lock.
 */
namespace C1.Util.Localization
{
    public static class StringsManager
    {
        /// <summary>
        /// Names looked up by reflection: a usable Strings class must expose public static readable
        /// properties ResourceManager, of type ResourceManager, and UICulture, of type CultureInfo.
        /// </summary>
        internal const string c_ResourceManagerPropertyName = "ResourceManager";
        internal const string c_UICulturePropertyName = "UICulture";
        public const string c_LocalizeFolderName = "C1LocalizedResources";
        internal const string c_StringsClassName = "Strings";

        /// <summary>
        /// Selects the three-argument call in GetSatelliteAssembly. The static constructor sets it
        /// to false, so the five-argument call is used whenever the non-public method was found.
        /// </summary>
        private static bool s_UseOldInternalGetSatelliteAssembly;
        /// <summary>
        /// Null when the non-public loader or its parameter types are not found, which routes
        /// GetSatelliteAssembly to the public Assembly.GetSatelliteAssembly.
        /// </summary>
        private static global::System.Reflection.MethodInfo s_InternalGetSatelliteAssemblyMI;
        private static global::System.Type s_StackCrawlMarkType;
        private static global::System.Type s_StackCrawlMarkTypeRef;
        private static global::System.Reflection.MethodInfo s_GetSimpleNameMI;
        /// <summary>
        /// Caches keyed by type, then culture name: this one for the entry assembly, the next for
        /// satellite-only lookups, and the third for culture-prefixed resources in the type's own
        /// assembly. A null value records a miss.
        /// </summary>
        private static global::System.Collections.Generic.Dictionary<global::System.Type, global::System.Collections.Generic.Dictionary<string, global::System.Resources.ResourceSet>> s_ResourceSets;
        private static global::System.Collections.Generic.Dictionary<global::System.Type, global::System.Collections.Generic.Dictionary<string, global::System.Resources.ResourceSet>> s_C1LocalizableResourceSets;
        private static global::System.Collections.Generic.Dictionary<global::System.Type, global::System.Collections.Generic.Dictionary<string, global::System.Resources.ResourceSet>> s_C1BuiltinResourceSets;
        private static bool s_SkipUserResources;
        /// <summary>
        /// Fallback Strings class found in this assembly. Its property handles are used when a
        /// caller's type lacks the expected properties.
        /// </summary>
        private static global::System.Type s_StringsType;
        private static global::System.Reflection.PropertyInfo s_CultureInfoPI;
        private static global::System.Reflection.PropertyInfo s_ResourceManagerPI;

        static StringsManager()
        {
            // Runs first so the reflection handles exist before any lookup; the caches are created
            // before the type scan.
            BuildInternalSatelliteAssemblyMethodInfoExt();
            s_UseOldInternalGetSatelliteAssembly = false;
            s_ResourceSets = new global::System.Collections.Generic.Dictionary<global::System.Type, global::System.Collections.Generic.Dictionary<string, global::System.Resources.ResourceSet>>();
            s_C1LocalizableResourceSets = new global::System.Collections.Generic.Dictionary<global::System.Type, global::System.Collections.Generic.Dictionary<string, global::System.Resources.ResourceSet>>();
            s_C1BuiltinResourceSets = new global::System.Collections.Generic.Dictionary<global::System.Type, global::System.Collections.Generic.Dictionary<string, global::System.Resources.ResourceSet>>();

            var assembly = global::System.Reflection.Assembly.GetExecutingAssembly();
            s_StringsType = null;
            global::System.Type[] types;
            try
            {
                // When some types fail to load, the loadable ones are still returned, with null
                // entries for the rest, hence the null check below.
                types = assembly.GetTypes();
            }
            catch (global::System.Reflection.ReflectionTypeLoadException ex)
            {
                types = ex.Types;
            }

            foreach (var type in types)
            {
                // Only classes named exactly "Strings" are candidates. Each candidate overwrites
                // s_ResourceManagerPI and s_CultureInfoPI while being checked. The loop returns at
                // the first type passing all checks and leaves s_StringsType null when none does.
                if (type == null || !type.IsClass || type.Name != c_StringsClassName)
                    continue;

                s_ResourceManagerPI = type.GetProperty(c_ResourceManagerPropertyName, global::System.Reflection.BindingFlags.Static | global::System.Reflection.BindingFlags.Public);
                if (s_ResourceManagerPI == null || s_ResourceManagerPI.PropertyType != typeof(global::System.Resources.ResourceManager) || !s_ResourceManagerPI.CanRead)
                    continue;

                s_CultureInfoPI = type.GetProperty(c_UICulturePropertyName, global::System.Reflection.BindingFlags.Static | global::System.Reflection.BindingFlags.Public);
                if (s_CultureInfoPI == null || s_CultureInfoPI.PropertyType != typeof(global::System.Globalization.CultureInfo) || !s_CultureInfoPI.CanRead)
                    continue;

                s_StringsType = type;
                return;
            }
        }

        private static void BuildInternalSatelliteAssemblyMethodInfoExt()
        {
            var coreAssembly = typeof(global::System.Reflection.Assembly).Assembly;
            // throwOnError is false, so a runtime lacking these types yields null instead of an
            // exception; this lookup also ignores case.
            s_StackCrawlMarkType = coreAssembly.GetType("System.Threading.StackCrawlMark", false, true);
            // The by-ref type is needed because the target method takes this value as a ref
            // parameter.
            s_StackCrawlMarkTypeRef = s_StackCrawlMarkType != null ? s_StackCrawlMarkType.MakeByRefType() : null;

            var runtimeAssemblyType = coreAssembly.GetType("System.Reflection.RuntimeAssembly", false);
            if (runtimeAssemblyType == null || s_StackCrawlMarkType == null || s_StackCrawlMarkTypeRef == null)
            {
                s_InternalGetSatelliteAssemblyMI = null;
                return;
            }

            s_GetSimpleNameMI = runtimeAssemblyType.GetMethod("GetSimpleName",
                global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic,
                null, new global::System.Type[0], null);

            // Marks the fifth parameter as by-ref, matching the ref type in the signature (string,
            // CultureInfo, Version, bool, ref StackCrawlMark).
            var modifier = new global::System.Reflection.ParameterModifier(5);
            modifier[4] = true;
            s_InternalGetSatelliteAssemblyMI = runtimeAssemblyType.GetMethod("InternalGetSatelliteAssembly",
                global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic,
                null,
                new global::System.Type[] { typeof(string), typeof(global::System.Globalization.CultureInfo), typeof(global::System.Version), typeof(bool), s_StackCrawlMarkTypeRef },
                new global::System.Reflection.ParameterModifier[] { modifier });
        }

        /// <summary>
        /// Returns null for any name the CultureInfo constructor rejects, null included, so callers
        /// treat bad names as "not found".
        /// </summary>
        private static global::System.Globalization.CultureInfo GetCulture(string cultureName)
        {
            try
            {
                return new global::System.Globalization.CultureInfo(cultureName);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Prefers the given type's own UICulture, then the fallback class's. A null result makes
        /// GetCustomString skip both culture-chain loops.
        /// </summary>
        private static global::System.Globalization.CultureInfo GetCurrentCulture(global::System.Type stringsType)
        {
            var cultureProperty = stringsType.GetProperty(c_UICulturePropertyName, global::System.Reflection.BindingFlags.Static | global::System.Reflection.BindingFlags.Public);
            if (cultureProperty != null && cultureProperty.PropertyType == typeof(global::System.Globalization.CultureInfo) && cultureProperty.CanRead)
                return (global::System.Globalization.CultureInfo)cultureProperty.GetValue(null, null);

            if (s_CultureInfoPI != null)
                return (global::System.Globalization.CultureInfo)s_CultureInfoPI.GetValue(null, null);

            return null;
        }

        /// <summary>
        /// Returns the first manifest name ending with resName plus ".resources", minus that
        /// extension. Example: ".Strings.fr" matches "MyLib.Strings.fr.resources" and yields
        /// "MyLib.Strings.fr".
        /// </summary>
        private static string FindResourceName(global::System.Reflection.Assembly assembly, string resName)
        {
            var names = assembly.GetManifestResourceNames();
            resName += ".resources";
            foreach (var name in names)
            {
                if (name.EndsWith(resName))
                    return name.Substring(0, name.Length - ".resources".Length);
            }
            return null;
        }

        /// <summary>
        /// Same preference order as GetCurrentCulture: the caller's type first, then the fallback
        /// property, otherwise null.
        /// </summary>
        private static void GetInfo(global::System.Type stringsType, out global::System.Resources.ResourceManager userResourceManager)
        {
            var managerProperty = stringsType.GetProperty(c_ResourceManagerPropertyName, global::System.Reflection.BindingFlags.Static | global::System.Reflection.BindingFlags.Public);
            if (managerProperty != null && managerProperty.PropertyType == typeof(global::System.Resources.ResourceManager) && managerProperty.CanRead)
            {
                userResourceManager = (global::System.Resources.ResourceManager)managerProperty.GetValue(null, null);
                return;
            }

            if (s_ResourceManagerPI != null)
            {
                userResourceManager = (global::System.Resources.ResourceManager)s_ResourceManagerPI.GetValue(null, null);
                return;
            }

            userResourceManager = null;
        }

        private static global::System.Reflection.Assembly GetSatelliteAssembly(global::System.Reflection.Assembly assembly, string cultureName)
        {
            // An unparseable or null culture name ends the search with no satellite.
            var culture = GetCulture(cultureName);
            if (culture == null)
                return null;

            global::System.Reflection.Assembly satellite;
            // Picks one of three paths: the public API when the non-public method is absent, the
            // three-argument form when s_UseOldInternalGetSatelliteAssembly is set, otherwise the
            // five-argument form. Each path returns null on any exception.
            if (s_InternalGetSatelliteAssemblyMI == null)
            {
                try
                {
                    satellite = assembly.GetSatelliteAssembly(culture);
                }
                catch
                {
                    satellite = null;
                }
            }
            else if (s_UseOldInternalGetSatelliteAssembly)
            {
                try
                {
                    satellite = (global::System.Reflection.Assembly)s_InternalGetSatelliteAssemblyMI.Invoke(assembly, new object[] { culture, null, false });
                }
                catch
                {
                    satellite = null;
                }
            }
            else
            {
                var simpleName = s_GetSimpleNameMI.Invoke(assembly, null) as string;
                if (string.IsNullOrEmpty(simpleName))
                    return null;

                try
                {
                    // Passes the first value Enum.GetValues returns for StackCrawlMark as the ref
                    // argument, and the assembly's simple name plus ".resources" as the name.
                    var stackMark = global::System.Enum.GetValues(s_StackCrawlMarkType).GetValue(0);
                    var args = new object[] { simpleName + ".resources", culture, null, false, stackMark };
                    satellite = (global::System.Reflection.Assembly)s_InternalGetSatelliteAssemblyMI.Invoke(assembly, args);
                }
                catch
                {
                    satellite = null;
                }
            }
            return satellite;
        }

        /// <summary>
        /// Builds a culture-prefixed name, using "en" when no culture is given, and searches only
        /// the given assembly. Example: "C1.Win.Grid.Strings" with "de" looks for a name ending
        /// "de.C1.Win.Grid.Strings.resources".
        /// </summary>
        private static global::System.IO.Stream GetC1BuiltinResourceStream(string resourceName, global::System.Reflection.Assembly assembly, string cultureName)
        {
            string name = resourceName;
            if (!string.IsNullOrEmpty(cultureName))
                name = cultureName + "." + name;
            else
                name = "en." + name;

            var fullName = FindResourceName(assembly, name);
            if (fullName == null)
                return null;

            return assembly.GetManifestResourceStream(fullName + ".resources");
        }

        /// <summary>
        /// Builds a culture-suffixed name with a leading dot, so ".Strings.de" matches
        /// "App.Strings.de.resources" but not "App.MyStrings.de.resources". The main assembly is
        /// searched first unless searchInSatelliteOnly is set, then the satellite for cultureName.
        /// </summary>
        private static global::System.IO.Stream GetResourceStream(string resourceName, global::System.Reflection.Assembly assembly, string cultureName, bool searchInSatelliteOnly)
        {
            string name = "." + resourceName;
            if (!string.IsNullOrEmpty(cultureName))
                name = name + "." + cultureName;
            else
                name += ".en";

            global::System.IO.Stream stream = null;
            if (!searchInSatelliteOnly)
            {
                var fullName = FindResourceName(assembly, name);
                if (fullName != null)
                    stream = assembly.GetManifestResourceStream(fullName + ".resources");
            }

            if (stream == null)
            {
                var satellite = GetSatelliteAssembly(assembly, cultureName);
                if (satellite != null)
                {
                    var satelliteName = FindResourceName(satellite, name);
                    if (satelliteName != null)
                        stream = satellite.GetManifestResourceStream(satelliteName + ".resources");
                }
            }
            return stream;
        }

        /// <summary>
        /// Checks the cache under its lock, then tries the type's full name and, failing that, its
        /// AlterNamespace variant. The result, found or not, is cached for this type and culture.
        /// </summary>
        private static global::System.Resources.ResourceSet GetC1BuiltinResourceSet(global::System.Type stringsType, string cultureName)
        {
            lock (s_C1BuiltinResourceSets)
            {
                global::System.Resources.ResourceSet resourceSet;
                global::System.Collections.Generic.Dictionary<string, global::System.Resources.ResourceSet> sets;
                if (s_C1BuiltinResourceSets.TryGetValue(stringsType, out sets))
                {
                    if (sets.TryGetValue(cultureName, out resourceSet))
                        return resourceSet;
                }
                else
                {
                    sets = new global::System.Collections.Generic.Dictionary<string, global::System.Resources.ResourceSet>();
                    s_C1BuiltinResourceSets.Add(stringsType, sets);
                }

                var fullName = stringsType.FullName;
                var stream = GetC1BuiltinResourceStream(fullName, stringsType.Assembly, cultureName);
                if (stream == null)
                {
                    var alteredName = AlterNamespace(fullName);
                    if (alteredName != fullName)
                        stream = GetC1BuiltinResourceStream(alteredName, stringsType.Assembly, cultureName);
                }

                if (stream == null)
                {
                    // Caching the miss spares later calls for this culture a rescan of the
                    // manifest resources.
                    sets.Add(cultureName, null);
                    return null;
                }

                resourceSet = new global::System.Resources.ResourceSet(stream);
                sets.Add(cultureName, resourceSet);
                return resourceSet;
            }
        }

        /// <summary>
        /// Toggles a "C1" prefix on the third dotted segment when the first segment starts with
        /// "C1" and there are four segments. Example: "C1.Win.C1Grid.Strings" becomes
        /// "C1.Win.Grid.Strings", and the reverse adds the prefix. Other names return unchanged.
        /// </summary>
        internal static string AlterNamespace(string fullName)
        {
            string result = fullName;
            // Splitting into at most four parts keeps further dots in the last part, so
            // "C1.A.B.C.D" yields a fourth part "C.D".
            var parts = fullName.Split(new char[] { '.' }, 4);
            if (parts.Length == 4 && parts[0].StartsWith("C1"))
            {
                if (parts[2].StartsWith("C1"))
                    parts[2] = parts[2].Substring(2);
                else
                    parts[2] = "C1" + parts[2];
                result = string.Join(".", parts);
            }
            return result;
        }

        private static global::System.Resources.ResourceSet GetC1LocalizableResourceSet(global::System.Type stringsType, string cultureName)
        {
            lock (s_C1LocalizableResourceSets)
            {
                global::System.Resources.ResourceSet resourceSet;
                global::System.Collections.Generic.Dictionary<string, global::System.Resources.ResourceSet> sets;
                if (s_C1LocalizableResourceSets.TryGetValue(stringsType, out sets))
                {
                    if (sets.TryGetValue(cultureName, out resourceSet))
                        return resourceSet;
                }
                else
                {
                    sets = new global::System.Collections.Generic.Dictionary<string, global::System.Resources.ResourceSet>();
                    s_C1LocalizableResourceSets.Add(stringsType, sets);
                }

                // Passes true, so only the satellite of the type's assembly is searched, under the
                // type's full name.
                var stream = GetResourceStream(stringsType.FullName, stringsType.Assembly, cultureName, true);
                if (stream == null)
                {
                    sets.Add(cultureName, null);
                    return null;
                }

                resourceSet = new global::System.Resources.ResourceSet(stream);
                sets.Add(cultureName, resourceSet);
                return resourceSet;
            }
        }

        private static global::System.Resources.ResourceSet GetDefaultResourceSet(global::System.Type stringsType, string cultureName)
        {
            lock (s_ResourceSets)
            {
                global::System.Resources.ResourceSet resourceSet;
                global::System.Collections.Generic.Dictionary<string, global::System.Resources.ResourceSet> sets;
                if (s_ResourceSets.TryGetValue(stringsType, out sets))
                {
                    if (sets.TryGetValue(cultureName, out resourceSet))
                        return resourceSet;
                }
                else
                {
                    sets = new global::System.Collections.Generic.Dictionary<string, global::System.Resources.ResourceSet>();
                    s_ResourceSets.Add(stringsType, sets);
                }

                // Without an entry assembly nothing is cached, so the next call tries again.
                var entryAssembly = global::System.Reflection.Assembly.GetEntryAssembly();
                if (entryAssembly == null)
                    return null;

                // Tries a resource named after the type's assembly simple name first, then the
                // type's full name, each in the entry assembly and then its satellite.
                var stream = GetResourceStream(stringsType.Assembly.GetName().Name, entryAssembly, cultureName, false);
                if (stream == null)
                {
                    stream = GetResourceStream(stringsType.FullName, entryAssembly, cultureName, false);
                    if (stream == null)
                    {
                        sets.Add(cultureName, null);
                        return null;
                    }
                }

                resourceSet = new global::System.Resources.ResourceSet(stream);
                sets.Add(cultureName, resourceSet);
                return resourceSet;
            }
        }

        /// <summary>
        /// Returns the next culture name to try, or null to end the chain. Example: "de-AT" gives
        /// "de", "de" gives the invariant culture's name, and that gives null because the invariant
        /// culture is its own parent.
        /// </summary>
        private static string GetParentCulture(string cultureName)
        {
            if (cultureName == "zh")
                return global::System.Globalization.CultureInfo.InvariantCulture.Name;

            var culture = GetCulture(cultureName);
            if (culture == null)
                return null;

            var parent = culture.Parent;
            if (culture.Equals(parent))
                return null;

            // Chinese names whose parent is the invariant culture are routed through "zh", and
            // "zh" maps straight to the invariant name above.
            if (object.ReferenceEquals(parent, global::System.Globalization.CultureInfo.InvariantCulture) && culture.Name.StartsWith("zh-"))
                return "zh";

            return parent.Name;
        }

        /// <summary>
        /// When true, GetCustomString skips the caller's ResourceManager and the entry-assembly
        /// resources and searches only the final loop's sources.
        /// </summary>
        public static bool SkipUserResources
        {
            get { return s_SkipUserResources; }
            set { s_SkipUserResources = value; }
        }

        public static string GetCustomString(global::System.Type stringsType, string resourceName, string defaultValue)
        {
            return GetCustomString(stringsType, resourceName, defaultValue, GetCurrentCulture(stringsType));
        }

        /// <summary>
        /// Searches the user ResourceManager, then entry-assembly sets for the culture and each
        /// parent. Next, per culture, it tries the satellite-only set or, when that set is missing,
        /// the built-in set. defaultValue is returned when every source yields null.
        /// </summary>
        public static string GetCustomString(global::System.Type stringsType, string resourceName, string defaultValue, global::System.Globalization.CultureInfo culture)
        {
            string str = null;

            var cultureName = culture == null ? null : culture.Name;

            global::System.Resources.ResourceManager userResourceManager;
            GetInfo(stringsType, out userResourceManager);

            if (!SkipUserResources)
            {
                if (userResourceManager != null)
                {
                    try
                    {
                        // Any exception from the ResourceManager is swallowed and treated as "not
                        // found".
                        str = userResourceManager.GetString(resourceName, culture);
                    }
                    catch
                    {
                        str = null;
                    }
                    if (str != null)
                        return str;
                }

                // Example: "fr-CA" tries "fr-CA", then "fr", then the invariant name, before
                // moving on.
                string cname = cultureName;
                while (cname != null)
                {
                    var defaultResourceSet = GetDefaultResourceSet(stringsType, cname);
                    if (defaultResourceSet != null)
                    {
                        str = defaultResourceSet.GetString(resourceName);
                        if (str != null)
                            return str;
                    }
                    cname = GetParentCulture(cname);
                }
            }

            // Runs even when user resources are skipped; the str == null condition stops at the
            // first culture that yields a string.
            for (var cname = cultureName; str == null && cname != null; cname = GetParentCulture(cname))
            {
                var defaultResourceSet = GetC1LocalizableResourceSet(stringsType, cname);
                if (defaultResourceSet == null)
                {
                    // The built-in set is used only when no satellite-only set exists for this
                    // culture, not when that set merely lacks the key.
                    defaultResourceSet = GetC1BuiltinResourceSet(stringsType, cname);
                }
                if (defaultResourceSet != null)
                    str = defaultResourceSet.GetString(resourceName);
            }

            if (str != null)
                return str;

            return defaultValue;
        }

        /// <summary>
        /// A null culture defers to the type's UICulture; any other culture is used as given.
        /// </summary>
        public static string GetString(global::System.Type type, string resourceName, string defaultValue, global::System.Globalization.CultureInfo culture)
        {
            return culture == null
                ? GetCustomString(type, resourceName, defaultValue)
                : GetCustomString(type, resourceName, defaultValue, culture);
        }

        /// <summary>
        /// Derives the key from a getter and its nesting. For get_Title declared in Dialogs nested
        /// in Strings, stripping "get_" leaves "Title" and the walk prepends "Dialogs.". The walk
        /// stops at Strings, the outermost type, which is then looked up with key "Dialogs.Title".
        /// </summary>
        public static string GetString(global::System.Reflection.MethodBase mi, string defaultValue)
        {
            var resNameBuilder = new global::System.Text.StringBuilder(mi.Name.Substring("get_".Length));
            var stringsType = mi.DeclaringType;
            while (stringsType.DeclaringType != null)
            {
                resNameBuilder.Insert(0, ".");
                resNameBuilder.Insert(0, stringsType.Name);
                stringsType = stringsType.DeclaringType;
            }
            return GetCustomString(stringsType, resNameBuilder.ToString(), defaultValue);
        }
    }
}
