/*
 * Loads plugin assemblies from the install directory and keeps one plugin object per assembly file
 * name in a lazily created singleton. The first use of Instance builds the manager, which loads
 * PLUGINID.IM at once. LoadAssembly creates an instance of the first type that implements IPlugin
 * and stores it under the file name. GetPlugin and IsPlugin look plugins up by that file name.
 * Dispose calls Destroy on each stored plugin and then empties the table.
 */
#region

using System;
using System.Collections;
using System.IO;
using System.Reflection;
using RallaLix.Model;
using RallaLix.Model.plugin;
using RallaLix.Model.utils;
using ObdaRa.Utils;
using Configuration = RallaLix.Model.utils.Configuration;

#endregion

namespace ObdaRa.Plugin
{
    public class PluginManager : IDisposable
    {
        private static PluginManager pluginMngr;
        private readonly Hashtable plugArray = new Hashtable();

        private PluginManager()
        {
            // Runs while the singleton is being built, so this plugin is available as soon as
            // Instance first returns.
            LoadAssembly(PLUGINID.IM);
        }

        public void LoadAssembly(string pluginName)
        {
            try
            {
                var a = Assembly.LoadFrom(Path.Combine(Configuration.Instance.InstallDir, pluginName));
                Type[] modules = a.GetTypes();
                BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
                foreach (Type module in modules)
                    foreach (Type i in module.GetInterfaces())
                        if (i == typeof (IPlugin))
                        {
                            module.GetMethods(flags);
                            // Loading the same file name again keeps the existing instance and
                            // creates no new one.
                            if (plugArray[pluginName] == null)
                                plugArray[pluginName] = Activator.CreateInstance(module);
                            // Stops after the first IPlugin type, so any later plugin types in the
                            // same assembly are ignored.
                            return;
                        }
            }
            catch (Exception e)
            {
                // Any load failure is only logged and never reaches the caller; the key then stays
                // absent, and IsPlugin returns false for it.
                Configuration.ToConsole("PluginManager.LoadAssembly, Exception: {0}", e.Message);
            }
        }

        public IPlugin GetPlugin(string key)
        {
            // Returns null when the key was never loaded, because the Hashtable indexer yields
            // null for a missing key.
            return (IPlugin) plugArray[key];
        }

        public bool IsPlugin(string key)
        {
            return plugArray[key] != null;
        }

        #region IDisposable Members

        public void Dispose()
        {
            foreach (IPlugin lt in plugArray.Values)
                lt.Destroy();
            plugArray.Clear();
        }

        #endregion

        public static PluginManager Instance
        {
            get
            {
                if (pluginMngr == null)
                    pluginMngr = new PluginManager();
                return pluginMngr;
            }
        }

        public static void Destroy()
        {
            // Expects Instance to have been used before, since pluginMngr is only assigned there.
            pluginMngr.Dispose();
        }
    }
}
