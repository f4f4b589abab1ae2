/*
 * Gives the application a single-instance check and an IPC host built on .NET Remoting.
 * Client.ActivateCurrentApp tries to reach an already running instance through RallaLixService and
 * tells the user which app is active there. Server.Start opens a named IPC channel from the
 * settings and publishes LeafService on it. Stop and Dispose unregister that channel.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using NorvaLor;
using System.Security.Permissions;
using System.Security.Principal;
using RallaLix.Model;
using RallaLix.Model.utils;
using PelnoRex;
using System.Windows.Forms;
using Leaf.Controls;
using RallaLix.Model.utils.UI;

namespace RallaLix.LeafService
{
	public abstract class Client
	{
		#region Public Methods
		/// <summary>
		/// Returns true only when an existing instance answers and the message has been shown. Any
		/// exception, including failing to reach an instance, yields false, and the service is
		/// disposed either way.
		/// </summary>
		public static bool ActivateCurrentApp()
		{
			RallaLixService LiteService = new RallaLixService();
			try {
				ILeafBaseService objservice = LiteService.InitializeLeafInstance();
				SafetyWindowShower<MessageForm> sfw = new SafetyWindowShower<MessageForm>();
				sfw.Show(null, RallaLix.Model.utils.UI.TypeIcon.INFO, new object[] { Resources.DEFAULT_CAPTION, String.Format(Resources.CLIENT_ALREADY_RUNNING, objservice.GetActiveApp) });
				return true;
			} catch (Exception) {
				return false;
			} finally {
				LiteService.Dispose();
			}
		}
		#endregion
	}

	public class Server : IDisposable
	{
		private IpcChannel serverChannel;
		public void Start()
		{
			try {
				// Calling Start again first unregisters the earlier channel, so the same port name
				// is not registered twice.
				if (serverChannel != null)
					Stop();

				//Create the channel.
				SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
				// The world SID is turned into its local account name so that any user may connect
				// as the authorized group.
				NTAccount account = everyone.Translate(typeof(NTAccount)) as NTAccount;
				Hashtable serverProvider = new Hashtable();
				serverProvider["name"] = PelnoRex.Properties.Settings.Default.ServiceName;
				serverProvider["portName"] = PelnoRex.Properties.Settings.Default.ServiceNamespace;
				serverProvider["typeFilterLevel"] = "Low";
				serverProvider["authorizedGroup"] = account.Value;
				serverProvider["exclusiveAddressUse"] = false;
				serverProvider["exclusiveAddressUse"] = false;
				serverProvider["clientConnectionLimit"] = 100;
				serverProvider["connectionTimeout"] = -1;
				serverProvider["retryCount"] = 10;
				Hashtable providerProps = new Hashtable();
				// The same "Low" filter level is given to both the client and server binary
				// formatter sinks.
				providerProps["typeFilterLevel"] = serverProvider["typeFilterLevel"];
				serverChannel = new IpcChannel(serverProvider, new BinaryClientFormatterSinkProvider(providerProps, null), new BinaryServerFormatterSinkProvider(providerProps, null));
				// LeafService is a singleton, so all clients share one instance, published under
				// the channel's name.
				ChannelServices.RegisterChannel(serverChannel, false);

				//Register this service type.
				RemotingConfiguration.RegisterWellKnownServiceType(
				  typeof(LeafService), serverProvider["name"].ToString(),
				  WellKnownObjectMode.Singleton);
			} catch (Exception e) {
				Configuration.ToConsole("Server.Start, Exception: {0}", e.Message);
				// A setup failure is logged, then rethrown as a new exception with a message about
				// another user profile, dropping the original.
				throw new Exception(Resources.ERROR_USER_LOGGIN_ANOTHER_PROFILE);
			}
		}

		public void Stop()
		{
			try {
				// Unregister errors are only logged, so Stop never throws. serverChannel is
				// cleared only when unregistering succeeds.
				ChannelServices.UnregisterChannel(serverChannel);
				serverChannel = null;
			} catch(Exception e) {
				Configuration.ToConsole("Server.Stop, Exception: {0}", e.Message);
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Stop();
		}

		#endregion
	}
}
