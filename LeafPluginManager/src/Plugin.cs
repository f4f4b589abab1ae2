/*
 * Base type for a plugin: holds the identity and client manager that PluginManager fills in after
 * construction, declares the lifecycle and share hooks a subclass implements, and runs Begin on a
 * thread of its own. Start creates that thread, and Stop calls End and then waits for the thread
 * to finish.
 */
using System.Threading;

namespace LeafPluginManager.p2p.Plugin
{
	public abstract class Plugin 
	{
		private int id;
		private string name;
		private string description;

		private p2pclient.P2PClientManager p2pClientManager;
		/// <summary>
		/// PluginManager sets this only after Init returns without a PluginInitializationException,
		/// and its Start, Stop and Destroy skip plugins where it is false.
		/// </summary>
		private bool initialized;

		private Thread runThread;

		public int ID
		{			
			set
			{
				id = value;
			}
			get
			{
				return id;
			}
		}

		public string Name
		{			
			set
			{
				name = value;
			}
			get
			{
				return name;
			}
		}

		public string Description
		{
			set
			{
				description = value;
			}
			get
			{
				return description;
			}
		}

		public p2pclient.P2PClientManager P2PCliMgr
		{
			set
			{
				p2pClientManager = value;
			}
			get
			{
				return p2pClientManager;
			}
		}

		public bool Initialized
		{
			set
			{
				initialized = value;
			}
			get
			{
				return initialized;
			}
		}

		public Plugin()
		{
		}
		
		/// <summary>
		/// PluginManager passes its own base path here, and Init may throw
		/// PluginInitializationException to mark the plugin as not initialized.
		/// </summary>
		public abstract void Init(string basePath);
		public abstract void Begin();
		public abstract void End();
		public abstract void Destroy();
		public abstract void OpenShare(LeafShareManager.p2p.Share.Share share, string peername);
		public abstract void CloseShare(LeafShareManager.p2p.Share.Share share, string peername);
		public abstract void OpenToShare(LeafShareManager.p2p.Share.Share share, string peername);
		public abstract void CloseToShare(LeafShareManager.p2p.Share.Share share, string peername);

		public void Start()
		{
			// Each call creates a fresh thread and stores it in runThread, so Stop joins only the
			// most recent one.
			runThread = new Thread(new ThreadStart(Begin));
			runThread.Start();
		}

		public void Stop()
		{
			// End must make Begin return, or Join blocks forever. Calling Stop before Start does
			// nothing, because runThread is still null.
			if (runThread == null) return;
			End();
			runThread.Join();
		}
	}
}
