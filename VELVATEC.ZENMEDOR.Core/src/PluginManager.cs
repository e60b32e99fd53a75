using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DALRINOR.Common;
using DALRINOR.Common.PCL;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Finds the plugins beside the program (the assemblies in its folder with public classes
    /// that implement IMERLPlugin), creates and initializes them, passes their window and restart
    /// requests on, and builds their menus and common tasks into the main window.
    /// </summary>
    public class PluginManager : Component
    {
        private static List<PluginAssemblyPluginManagerInfo> _PluginAssemblies;
        private static readonly object _PluginAssembliesLock = new object();

        private readonly List<IMERLPlugin> _Plugins = new List<IMERLPlugin>();

        private ZENMEDOROverseer _ZENMEDOROverseer;

        public event PluginFormOpenedEventHandler PluginFormOpened;

        public event MainFormRestartRequestedEventHandler MainFormRestartRequested;

        /// <summary>
        /// The plugins created by InitializePlugins.
        /// </summary>
        public IEnumerable<IMERLPlugin> Plugins
        {
            get { return _Plugins.AsReadOnly(); }
        }

        #region Discovery

        /// <summary>
        /// The plugin assemblies of the program's folder with their plugin types, found once.
        /// </summary>
        private static List<PluginAssemblyPluginManagerInfo> PluginAssemblies
        {
            get
            {
                lock (_PluginAssembliesLock)
                {
                    if (_PluginAssemblies == null)
                        _PluginAssemblies = FindPluginAssemblies(AppDomain.CurrentDomain.BaseDirectory);
                    return _PluginAssemblies;
                }
            }
        }

        /// <summary>
        /// Every managed assembly of the folder that references this one and has public,
        /// non-abstract classes implementing IMERLPlugin with a parameterless constructor.
        /// </summary>
        internal static List<PluginAssemblyPluginManagerInfo> FindPluginAssemblies(string folder)
        {
            var result = new List<PluginAssemblyPluginManagerInfo>();
            var coreName = typeof(IMERLPlugin).Assembly.GetName().Name;
            foreach (var file in Directory.GetFiles(folder, "*.dll").Concat(Directory.GetFiles(folder, "*.exe")))
            {
                Assembly assembly;
                try
                {
                    // Throws for a file that is not a managed assembly.
                    var assemblyName = AssemblyName.GetAssemblyName(file);
                    assembly = Assembly.Load(assemblyName);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Skipped " + Path.GetFileName(file) + " (" + ex.GetType().Name + ")", typeof(PluginManager).Name);
                    continue;
                }
                if (assembly != typeof(IMERLPlugin).Assembly && !assembly.GetReferencedAssemblies().Any(a => a.Name == coreName))
                    continue;

                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                var pluginTypes = types.Where(t => t.IsClass && t.IsPublic && !t.IsAbstract
                    && typeof(IMERLPlugin).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null).ToList();
                if (pluginTypes.Count > 0)
                {
                    result.Add(new PluginAssemblyPluginManagerInfo(assembly.GetName(), pluginTypes));
                }
            }
            return result;
        }

        /// <summary>
        /// The version information of the plugin assemblies and what they reference.
        /// </summary>
        public static IEnumerable<VersionInfo> GetPluginAssemblyInfo()
        {
            var infos = new List<VersionInfo>();
            foreach (var info in PluginAssemblies)
            {
                infos.AddRange(SimpleVersionProvider.GetAllAssemblyInfo(Assembly.Load(info.AssemblyName)));
            }
            return infos;
        }

        #endregion

        /// <summary>
        /// Creates each plugin found, initializes it with the overseer and passes its events on,
        /// and the overseer's requests to close contracts to each plugin.
        /// </summary>
        public void InitializePlugins(ZENMEDOROverseer zenmedorOverseer)
        {
            foreach (var info in PluginAssemblies)
            {
                foreach (var pluginType in info.PluginManagerTypesList)
                {
                    IMERLPlugin plugin;
                    try
                    {
                        plugin = (IMERLPlugin)Activator.CreateInstance(pluginType);
                        plugin.Initialize(zenmedorOverseer);
                    }
                    catch (Exception ex)
                    {
                        throw new CoreException("Unable to initialize plugin " + pluginType.FullName + " (" + info.AssemblyFileName + ").", ex);
                    }
                    plugin.FormOpened += Plugin_FormOpened;
                    plugin.MainFormRestartRequested += Plugin_MainFormRestartRequested;
                    _Plugins.Add(plugin);
                    Trace.WriteLine("Plugin loaded: " + plugin.Name, typeof(PluginManager).Name);
                }
            }
            _ZENMEDOROverseer = zenmedorOverseer;
            _ZENMEDOROverseer.CloseContractRequested += ZENMEDOROverseer_CloseContractRequested;
            _ZENMEDOROverseer.CloseAllContractsRequested += ZENMEDOROverseer_CloseAllContractsRequested;
        }

        /// <summary>
        /// Adds each plugin's menu items to the main window's menus of the same type; the
        /// plugins of a type the user has no permission on add none.
        /// </summary>
        public void BootstrapPluginMenus(Dictionary<MenuType, ToolStripItemCollection> menus)
        {
            foreach (var plugin in PermittedPlugins())
            {
                foreach (var menu in plugin.GenerateMenus())
                {
                    ToolStripItemCollection target;
                    if (!menus.TryGetValue(menu.Key, out target))
                    {
                        Trace.WriteLine(string.Format("Plugin {0}: no {1} menu to add to.", plugin.Name, menu.Key), typeof(PluginManager).Name);
                        continue;
                    }
                    target.AddRange(menu.Value.ToArray());
                }
            }
        }

        /// <summary>
        /// The common tasks of the permitted plugins, merged by task type.
        /// </summary>
        public Dictionary<CommonTaskType, List<CommonTask>> GenerateCommonTasks()
        {
            var result = new Dictionary<CommonTaskType, List<CommonTask>>();
            foreach (var plugin in PermittedPlugins())
            {
                foreach (var tasks in plugin.GenerateCommonTasks())
                {
                    List<CommonTask> list;
                    if (!result.TryGetValue(tasks.Key, out list))
                        result[tasks.Key] = list = new List<CommonTask>();
                    list.AddRange(tasks.Value);
                }
            }
            return result;
        }

        private IEnumerable<IMERLPlugin> PermittedPlugins()
        {
            return _Plugins.Where(p =>
            {
                var pluginType = p.ImplementsPlugin();
                if (pluginType == PluginType.None || pluginType == PluginType.Unspecified || p.ZENMEDOROverseer == null || p.ZENMEDOROverseer.UserInfo == null)
                    return true;
                return p.ZENMEDOROverseer.UserInfo[pluginType] != PluginPermissions.None;
            });
        }

        private void Plugin_FormOpened(IMERLPlugin pluginManager, PluginFormOpenedEventArgs e)
        {
            if (PluginFormOpened != null) PluginFormOpened(pluginManager, e);
        }

        private void Plugin_MainFormRestartRequested(bool requiresFullRestart)
        {
            if (MainFormRestartRequested != null) MainFormRestartRequested(requiresFullRestart);
        }

        /// <summary>
        /// The overseer's sender is the contract ID. The first plugin that refuses (sets Cancel)
        /// stops the rest.
        /// </summary>
        private void ZENMEDOROverseer_CloseContractRequested(object contractID, CancelEventArgs e)
        {
            foreach (var plugin in _Plugins.TakeWhile(p => !e.Cancel)) plugin.CloseContract((int)contractID, e);
        }

        private void ZENMEDOROverseer_CloseAllContractsRequested(object sender, CancelEventArgs e)
        {
            foreach (var plugin in _Plugins.TakeWhile(p => !e.Cancel)) plugin.CloseAllContracts(e);
        }

        /// <summary>
        /// Saves each plugin's settings and disposes the plugins.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_ZENMEDOROverseer != null)
                {
                    _ZENMEDOROverseer.CloseContractRequested -= ZENMEDOROverseer_CloseContractRequested;
                    _ZENMEDOROverseer.CloseAllContractsRequested -= ZENMEDOROverseer_CloseAllContractsRequested;
                }
                foreach (var plugin in _Plugins)
                {
                    try
                    {
                        plugin.FormOpened -= Plugin_FormOpened;
                        plugin.MainFormRestartRequested -= Plugin_MainFormRestartRequested;
                        if (plugin.Settings != null && plugin.Settings.PluginManager != null)
                            plugin.Settings.Save();
                        plugin.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") disposing plugin " + plugin.Name + ": " + ex.ToString(), typeof(PluginManager).Name);
                    }
                }
                _Plugins.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
