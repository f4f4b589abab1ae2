/*
 * Discovers plugins from XML descriptors in the plugins list folder under the base path, loads
 * each named class from its assembly and keeps the instances in an OrderedMap keyed by name.
 * Loading happens in the constructor; the caller then drives Init, Start, Stop and Destroy, each
 * of which walks the plugins in load order. Only plugins whose Init succeeded are started, stopped
 * and destroyed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace LeafPluginManager.p2p.Plugin
{
	public class PluginManager
	{
		/// <summary>
		/// Concatenated onto BasePath as is, for example a base of C:\app gives
		/// C:\app\plugins\list.
		/// </summary>
		private static string PLUGINS_LIST_DIR = @"\plugins\list";

		/// <summary>
		/// Element names searched anywhere in each descriptor, at any depth.
		/// </summary>
		private static string PLUGIN_NAME = "Name";
		private static string PLUGIN_DESCRIPTION = "Description";
		private static string PLUGIN_CLASS = "Class";
		private static string PLUGIN_ASSEMBLY = "Assembly";
		
		private string basePath;
		
		private p2pclient.P2PClientManager p2pClientManager;
		
		private OrderedMap plugins;

		public string BasePath 
		{
			get 
			{
				return basePath;
			}
			set 
			{
				basePath = value;
			}
		}

		public PluginManager(string path, p2pclient.P2PClientManager p2pClientManager)
		{
			BasePath = path;
			this.p2pClientManager = p2pClientManager;
			plugins = new OrderedMap();
			LoadPlugins();
		}
		
		private void LoadPlugins()
		{
			System.Console.WriteLine("Loading plugins");

			if (Directory.Exists(BasePath + PLUGINS_LIST_DIR))
			{
				String[] config_files = Directory.GetFiles(BasePath + PLUGINS_LIST_DIR, "*.xml");

				foreach(string file in config_files)
				{
					XmlDocument doc = new XmlDocument();
					// With no resolver, external DTDs and entities referenced by a descriptor are
					// not fetched.
					doc.XmlResolver = null;
					doc.Load(file);
			
					XmlNodeList nameList = doc.GetElementsByTagName(PLUGIN_NAME);
					
					// Each of name, description, class and assembly must appear exactly once,
					// checked in that order; the first missing or repeated one logs the descriptor
					// path and skips that descriptor.
					if (nameList.Count == 1)
					{
						string pluginname = nameList[0].InnerText;
						Console.WriteLine("Loading plugin " + pluginname);

						XmlNodeList descriptionList = doc.GetElementsByTagName(PLUGIN_DESCRIPTION);
						
						if (descriptionList.Count == 1)
						{
							string description = descriptionList[0].InnerText;
					
							XmlNodeList classList = doc.GetElementsByTagName(PLUGIN_CLASS);
					
							if (classList.Count == 1)
							{
								string classname = classList[0].InnerText;
								
								XmlNodeList assemblyList = doc.GetElementsByTagName(PLUGIN_ASSEMBLY);
								
								if (assemblyList.Count == 1)
								{
									string assemblyfile = assemblyList[0].InnerText;
									
									// A relative assembly path resolves against the process's
									// current directory, not against BasePath.
									Assembly assemb = Assembly.LoadFrom(assemblyfile);

									// With throwOnError and ignoreCase both true, a missing class
									// throws instead of returning null, and the name matches
									// regardless of case; nothing here catches it, so the
									// exception escapes the constructor.
									Type type = assemb.GetType(classname,true,true);
                  
									// The class needs a public parameterless constructor, and the
									// cast throws if it does not derive from Plugin.
									Plugin plugin = (Plugin)Activator.CreateInstance(type);
									plugin.Name = pluginname;
									plugin.Description = description;
									plugin.P2PCliMgr = p2pClientManager;

									// Keyed by name, so a second descriptor with the same Name
									// makes the hashtable's Add throw.
									plugins.Put(plugin.Name, plugin);								
								} 
								else
								{
									System.Console.WriteLine("Incorrect plugin assembly specification " + file);
								}
							}
							else
							{
								System.Console.WriteLine("Incorrect plugin class name specification " + file);
							}
						}
						else
						{
							System.Console.WriteLine("Incorrect plugin description specification " + file);
						}
					}
					else
					{
						System.Console.WriteLine("Incorrect plugin name specification " + file);
					}					
				}
			}
		}
		
		public Plugin getPluginByName(string name)
		{
			// Returns null for an unknown name, because the hashtable indexer yields null for a
			// missing key.
			return (Plugin)plugins.Get((object)name);
		}

		public void Init()
		{
			int len = plugins.Count();
			
			for (int i = 0; i < len; i++)
			{
				Plugin plugin = (Plugin) plugins.Get(i);
				try
				{
					System.Console.WriteLine("Initializing plugin " + plugin.Name);
					plugin.Init(basePath);
					// Reached only if Init returns normally; other exception types are not caught
					// and end the loop.
					plugin.Initialized = true;
				}
				catch (PluginInitializationException e)
				{
					// Only the stack trace is printed, not the message.
					System.Console.WriteLine(e.StackTrace);
				}				
			} 
		}
		public void Start()
		{
			int len = plugins.Count();
			
			for (int i = 0; i < len; i++)
			{
				Plugin plugin = (Plugin) plugins.Get(i);
				
				if (plugin.Initialized)
				{
					System.Console.WriteLine("Starting plugin " + plugin.Name);
					// Returns at once, because Begin runs on the plugin's own thread.
					plugin.Start();
				}
			}
		}

		public void Stop()
		{
			int len = plugins.Count();
			
			for (int i = 0; i < len; i++)
			{
				Plugin plugin = (Plugin) plugins.Get(i);
			
				if (plugin.Initialized)
				{
					System.Console.WriteLine("Stopping plugin " + plugin.Name);
					// Plugins stop one at a time, since each Stop waits for that plugin's thread
					// before the loop moves on.
					plugin.Stop();
				}
			}
		}
		
		public void Destroy()
		{
			int len = plugins.Count();
			
			for (int i = 0; i < len; i++)
			{
				Plugin plugin = (Plugin) plugins.Get(i);
				
				if (plugin.Initialized)
				{
					System.Console.WriteLine("Destroying plugin " + plugin.Name);
					// Called for every initialized plugin, whether or not it was ever started or
					// stopped.
					plugin.Destroy();
				}
			}
		}
	}
}
