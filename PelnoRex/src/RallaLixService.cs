using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows.Forms;

using RallaLix.Model;
using RallaLix.Model.utils;
using RallaLix.Model.utils.UI;

using Leaf.Controls;

namespace PelnoRex
{
	/// <summary>
	/// Dual COM interface that RallaLixService implements; its methods report failure through
	/// return values, message boxes or GetLastError rather than by throwing.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IRallaLixService
	{
		void OpenURL(long hwnd, string url);
		/// <summary>
		/// Runs the command with no dialogs on the calling thread and raises the extended event
		/// with the result in every case.
		/// </summary>
		object RunCommand(object uri);
		/// <summary>
		/// Runs RunCommand(object) on a delegate thread and returns at once, so the result reaches
		/// the caller only through the extended event.
		/// </summary>
		void AsincRunCommand(object uri);
		/// <summary>
		/// Shows progress dialogs owned by hwnd and returns the remote command's result, or false
		/// on abort or failure.
		/// </summary>
		object RunCommand(long hwnd, string uri);
		bool OpenURL(long hwnd, string uri, string username, string password);
		/// <summary>
		/// Returns the error text written by the most recent attempt to start the client process.
		/// </summary>
		string GetLastError();
		/// <summary>
		/// Delegate object on which RunCommand(object) triggers its completion event.
		/// </summary>
		ExtendedDalvaViaServiceDelegate ActiveXDalvaViaServiceEvents { get; }
	}

	// Event source interface; RallaLixService names it in ComSourceInterfaces so COM sinks can
	// attach to it.
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)] 
#pragma warning disable 3009
	public interface IRallaLixServiceEvents
	{
		void Done(object state);
	}
#pragma warning restore 3009

	/// <summary>
	/// Managed event counterpart, implemented by RallaLixService through synchronized add and
	/// remove accessors.
	/// </summary>
	public interface IRallaLixServiceEvents_Event
	{
		event DalvaViaServiceDelegate DalvaViaServiceEvents;
	}

	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IExtendedDalvaViaServiceDelegate
	{
		object ScriptCallbackObject { get; set; }
	}

	public enum EventCondition
	{ 
		FireToNoSubscriber, 
		FireToCurrentSubscriber,
		FireToAllSubscribers,
	};

	/// <summary>
	/// ClassInterfaceType.None means COM clients reach members only through IRallaLixService and
	/// the event source interface, with no generated class interface.
	/// </summary>
	[ComSourceInterfaces(typeof(IRallaLixServiceEvents))]
	[ClassInterface(ClassInterfaceType.None)]
	public class RallaLixService : DispatchObject, IRallaLixService, IRallaLixServiceEvents_Event
	{
		#region Init
		/// <summary>
		/// Serves both as the attempt count in WaitForProcessReading and as the channel's
		/// retryCount. With 10 attempts and a 100 ms sleep after each failure, one wait lasts about
		/// a second plus the time of the remote calls.
		/// </summary>
		private const int ReiterationNumber = 10;
		private string serverURI = string.Format("ipc://{0}/{1}",
			Properties.Settings.Default.ServiceNamespace, 
			Properties.Settings.Default.ServiceName);

		/// <summary>
		/// Overwritten by every constructor call, so CreateInstance returns the most recently
		/// constructed service.
		/// </summary>
		private static RallaLixService instance;
		/// <summary>
		/// Replaced by each public entry point and read by the *Internal task methods, so those
		/// tasks act on whatever proxy was stored last.
		/// </summary>
		private ILeafBaseService rt;
		/// <summary>
		/// Registered in Initialize and unregistered and cleared in Dispose.
		/// </summary>
		private IpcChannel client;
		private ExtendedDalvaViaServiceDelegate extendedDalvaViaServiceEvents;
		private DalvaViaServiceDelegate _events;

		/// <summary>
		/// Filled through the out parameter of the process-start calls; GetLastError returns it.
		/// </summary>
		protected string errormessage = string.Empty;
		#endregion
		#region Constructors

		/// <summary>
		/// Initialize failures are caught and shown in an ownerless message box instead of
		/// propagating. The object then exists without a registered channel.
		/// </summary>
		public RallaLixService()
		{
			instance = this;
			try
			{
				Initialize();
			}
			catch (System.Exception ex)
			{
				new SafetyWindowShower<MessageForm>().Show( new Win32Window( IntPtr.Zero ), TypeIcon.Error, 
					new object[] { NorvaLor.Resources.DEFAULT_CAPTION, ex.Message + ", " + ex.StackTrace } );
			}
		}

		/// <summary>
		/// Finalization goes through the same Dispose, which skips the parts already released.
		/// </summary>
		~RallaLixService()
		{
			this.Dispose();
		}

		/// <summary>
		/// Builds the event delegate, then Configuration, then the IPC channel.
		/// Configuration.Initialize therefore runs before the Configuration.Instance lookups made
		/// later when the client is started.
		/// </summary>
		private void Initialize()
		{
			extendedDalvaViaServiceEvents = new ExtendedDalvaViaServiceDelegate();

			Configuration.Initialize(false, false, string.Empty, string.Empty, string.Empty);

			SecurityIdentifier userSid = WindowsIdentity.GetCurrent().User;
			NTAccount userAccount = userSid.Translate(typeof(NTAccount)) as NTAccount;

			// Create communication channels
			Hashtable hashtable = new Hashtable();
			// Fresh GUIDs with hyphens removed (32 hex digits each) give every instance its own
			// channel and pipe names, so several hosts do not collide.
			hashtable["name"] = Guid.NewGuid().ToString().Replace("-", "");
			hashtable["portName"] = Guid.NewGuid().ToString().Replace("-", "");
			hashtable["typeFilterLevel"] = "Full";
			hashtable["authorizedGroup"] = userAccount.Value;
			hashtable["exclusiveAddressUse"] = false;
			hashtable["exclusiveAddressUse"] = false;
			hashtable["clientConnectionLimit"] = 100;
			hashtable["connectionTimeout"] = -1;
			hashtable["retryCount"] = ReiterationNumber;

			Hashtable providerProps = new Hashtable();
			// The same Full filter level goes both to the channel and, through providerProps, to
			// both binary formatter providers.
			providerProps["typeFilterLevel"] = hashtable["typeFilterLevel"];

			client = new IpcChannel(hashtable, 
				new BinaryClientFormatterSinkProvider(providerProps, null),
				new BinaryServerFormatterSinkProvider(providerProps, null));

			ChannelServices.RegisterChannel(client, false);
			// The check keeps a second instance in the same AppDomain from registering the client
			// type again, which remoting rejects.
			if (RemotingConfiguration.IsWellKnownClientType(typeof(ILeafBaseService)) == null)
				RemotingConfiguration.RegisterWellKnownClientType(new WellKnownClientTypeEntry(typeof(ILeafBaseService), serverURI));
		}
		#endregion
		#region IRallaLixService Members

		/// <summary>
		/// The initialize step passes true as state, allowing the client to be started. An abort at
		/// any dialog returns silently, and no result reaches the caller.
		/// </summary>
		public void OpenURL(Int64 hwnd, string uri)
		{
			try
			{
				SafetyWindowShower<ProgressForm> pn = new SafetyWindowShower<ProgressForm>();

				// One shower is reused for every step. Show takes caption, text, task delegate and
				// task state, and ExtendedResult carries the task's return value.
				DialogResultExt<object> unr = (DialogResultExt<object>) pn.Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Running,
					new object[] {  NorvaLor.Resources.INITIALIZING_CAPTION,
									NorvaLor.Resources.INITIALIZING,
									new TaskDelegate( InitializeLeafClientUnderUserSession ), true } );

				if ( DialogResult.Abort == unr.DialogResult )
				{
					return;
				}

				this.rt = (ILeafBaseService) unr.ExtendedResult;

				if ( null != this.rt )
				{
					// A non-zero IsLoggedIn triggers the login step, and only zero lets the
					// connect step run, so zero is treated as the logged-in state. The uri string
					// itself is passed as the login argument.
					if ( this.rt.IsLoggedIn() != 0 )
					{
						if ( DialogResult.Abort == pn.Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Running,
							new object[] { NorvaLor.Resources.REGISTERING_CAPTION,
												NorvaLor.Resources.REGISTERING, 
												new TaskDelegate( LogInInternal ), uri } ).DialogResult )
						{
							return;
						}
					}

					// IsLoggedIn is read again because the login step may have changed it;
					// connecting is skipped when a P2P link for this uri already exists.
					if ( this.rt.IsLoggedIn() == 0 && !rt.IsP2PConnected( uri ) )
					{
						if ( DialogResult.Abort == pn.Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Running,
							new object[] { NorvaLor.Resources.CONNECTING_CAPTION,
											NorvaLor.Resources.CONNECTING, 
											new TaskDelegate( P2PConnectInternal ), uri } ).DialogResult )
						{
							return;
						}
					}

					if ( this.rt.IsP2PConnected( uri ) )
					{
						DialogResultExt<object> brez = (DialogResultExt<object>) pn.Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Running,
							new object[] { NorvaLor.Resources.OPENING_CAPTION,
											NorvaLor.Resources.OPENING, 
											new TaskDelegate( OpenURLInternal ), uri } );

						// OpenURLInternal returns the OpenURLAsync result, or false when the call
						// fails.
						if ( ((bool) brez.ExtendedResult) == false )
						{
							new SafetyWindowShower<MessageForm>().Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Error,
							new object[] { NorvaLor.Resources.DEFAULT_CAPTION,
											NorvaLor.Resources.BAD_CONNECTED_URL } );
						}
					}
					else
					{
						new SafetyWindowShower<MessageForm>().Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Error,
						new object[] { NorvaLor.Resources.DEFAULT_CAPTION,
										NorvaLor.Resources.COULD_NOT_CONNECT } );
					}
				}
				else
				{
					// Major version 6 and above selects the VISTA variant of the initialization
					// error text.
					if ( System.Environment.OSVersion.Version.Major >= 6 )
					{
						new SafetyWindowShower<MessageForm>().Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Error, 
							new object[] { NorvaLor.Resources.DEFAULT_CAPTION, NorvaLor.Resources.COULD_NOT_INITIALIZE_VISTA } );
					}
					else
					{
						new SafetyWindowShower<MessageForm>().Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Error, 
							new object[] { NorvaLor.Resources.DEFAULT_CAPTION, NorvaLor.Resources.COULD_NOT_INITIALIZE } );
					}
				}
			}
			catch (System.Exception)
			{
				new SafetyWindowShower<MessageForm>().Show( new Win32Window( new IntPtr( hwnd ) ), 
					TypeIcon.Error,
					new object[] { NorvaLor.Resources.DEFAULT_CAPTION, NorvaLor.Resources.COULD_NOT_CONNECT});
			}
		}

		/// <summary>
		/// Returns true only when every step completes and the open reports success. Credentials
		/// travel in a Hashtable under the username and password keys that LogInInternal reads.
		/// </summary>
		public bool OpenURL( Int64 hwnd, string uri, string username, string password )
		{
			try
			{
				SafetyWindowShower<ProgressForm> pn = new SafetyWindowShower<ProgressForm>();

				DialogResultExt<object> unr = (DialogResultExt<object>) pn.Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Running,
					new object[] {  NorvaLor.Resources.INITIALIZING_CAPTION,
									NorvaLor.Resources.INITIALIZING,
									new TaskDelegate( InitializeLeafClientUnderUserSession ), true } );

				if ( DialogResult.Abort == unr.DialogResult )
				{
					return false;
				}

				this.rt = (ILeafBaseService) unr.ExtendedResult;

				if ( null != this.rt )
				{
					Hashtable ht = null;

					if ( this.rt.IsLoggedIn() != 0 )
					{
						ht = new Hashtable();
						ht[ "username" ] = username;
						ht[ "password" ] = password;

						if ( DialogResult.Abort == pn.Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Running,
							new object[] { NorvaLor.Resources.REGISTERING_CAPTION,
												NorvaLor.Resources.REGISTERING, 
												new TaskDelegate( LogInInternal ), ht } ).DialogResult )
						{
							return false;
						}
					}

					// In this overload the connect step runs whenever no link exists, whatever the
					// login state.
					if ( !rt.IsP2PConnected( uri ) )
					{
						if ( DialogResult.Abort == pn.Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Running,
							new object[] { NorvaLor.Resources.CONNECTING_CAPTION,
											NorvaLor.Resources.CONNECTING, 
											new TaskDelegate( P2PConnectInternal ), uri } ).DialogResult )
						{
							return false;
						}
					}

					// The connection is checked again after the connect task, because that task
					// swallows its own errors and returns nothing.
					if ( !rt.IsP2PConnected( uri ) )
					{
						new SafetyWindowShower<MessageForm>().Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Error,
						new object[] { NorvaLor.Resources.DEFAULT_CAPTION,
										NorvaLor.Resources.COULD_NOT_CONNECT } );

						return false;
					}

					DialogResultExt<object> brez = (DialogResultExt<object>) pn.Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Running,
						new object[] { NorvaLor.Resources.OPENING_CAPTION,
										NorvaLor.Resources.OPENING, 
										new TaskDelegate( OpenURLInternal ), uri } );

					// An abort during opening returns before ExtendedResult is read.
					if ( DialogResult.Abort == brez.DialogResult )
					{
						return false;
					}

					if ( ((bool) brez.ExtendedResult) == false )
					{
						new SafetyWindowShower<MessageForm>().Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Error,
						new object[] { NorvaLor.Resources.DEFAULT_CAPTION,
										NorvaLor.Resources.BAD_CONNECTED_URL } );

						return false;
					}

					return true;
				}
				else
				{
					new SafetyWindowShower<MessageForm>().Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Error, 
						new object[] { NorvaLor.Resources.DEFAULT_CAPTION, NorvaLor.Resources.COULD_NOT_INITIALIZE } );
				}
			}
			catch (System.Exception)
			{
				new SafetyWindowShower<MessageForm>().Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Error,
					new object[] { NorvaLor.Resources.DEFAULT_CAPTION, NorvaLor.Resources.COULD_NOT_CONNECT});
			}

			return false;
		}

		/// <summary>
		/// Runs initialization on the calling thread with the uri as state, so the command keys
		/// decide whether the client may be started. The finally block reports the outcome even
		/// when an exception occurred.
		/// </summary>
		public object RunCommand(object uri)
		{
				object result = false;

				try
				{
					rt = (ILeafBaseService) InitializeLeafClientUnderUserSession(uri);

					if (null != rt)
					{
						result = RunCommandInternal(uri);
					}
					else
					{
						result = false;
					}
				}
				catch (System.Exception)
				{
					result = false;
				}
				finally
				{
					// The event name is the first keyword GetCommand finds; for example, a uri
					// holding both ExitLeaf and OpenURL keys is reported as ExitLeaf.
					extendedDalvaViaServiceEvents.TriggerEvent(this.GetCommand((string)uri), new object[] { result });
				}

				return result;
		}

		public void AsincRunCommand(object uri)
		{
			RallaLix.Model.utils.UI.TaskDelegate taskDelegate = new RallaLix.Model.utils.UI.TaskDelegate(RunCommand);
			// The TaskDelegate type (object in, object out) binds to the RunCommand(object)
			// overload. Ready receives the delegate as AsyncState so it can end the call.
			taskDelegate.BeginInvoke(uri, new System.AsyncCallback(this.Ready), taskDelegate);
		}

		/// <summary>
		/// Passing the uri to initialization means an ExitLeaf command never starts the client just
		/// to stop it.
		/// </summary>
		public object RunCommand(Int64 hwnd, string uri)
		{
			try
			{
				SafetyWindowShower<ProgressForm> pn = new SafetyWindowShower<ProgressForm>();

				DialogResultExt<object> unr = (DialogResultExt<object>) pn.Show( new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Running,
					new object[] {  NorvaLor.Resources.INITIALIZING_CAPTION,
									NorvaLor.Resources.INITIALIZING,
									new TaskDelegate( InitializeLeafClientUnderUserSession ), uri } );

				if ( DialogResult.Abort == unr.DialogResult )
				{
					return false;
				}
				
				this.rt = (ILeafBaseService) unr.ExtendedResult;

				if ( null != this.rt )
				{
					DialogResultExt<object> unr1 = (DialogResultExt<object>) pn.Show(	new Win32Window( new IntPtr( hwnd ) ), TypeIcon.Running,
															new object[] {  NorvaLor.Resources.REGISTERING_CAPTION,
																			NorvaLor.Resources.REGISTERING, 
																			new TaskDelegate( RunCommandInternal ),
																			uri} );

					if ( DialogResult.Abort == unr1.DialogResult )
					{
						return false;
					}

					return unr1.ExtendedResult;
				}
				else
				{
					// For an ExitLeaf command a missing client is the expected outcome, so the
					// error message appears only for other commands.
					if ( !IsCommand( uri, RallaLix.Model.Properties.Settings.Default.ExitLeaf ) )
					{
					    new SafetyWindowShower<MessageForm>().Show(new Win32Window(new IntPtr(hwnd)), TypeIcon.Error, 
							new object[] { NorvaLor.Resources.DEFAULT_CAPTION, NorvaLor.Resources.COULD_NOT_INITIALIZE });
					}
					
					return false;
				}
			}
			catch (System.Exception)
			{
				new SafetyWindowShower<MessageForm>().Show(new Win32Window(new IntPtr(hwnd)), TypeIcon.Error,
					new object[] { NorvaLor.Resources.DEFAULT_CAPTION,
									NorvaLor.Resources.COULD_NOT_RUN_COMMAND});
				return false;
			}
		}
		#endregion

		/// <summary>
		/// A bool state sets autoLogIn directly. A string state is parsed for the ExitLeaf,
		/// SilentMode and NoAutoLoginCmd keys, with ExitLeaf turning autoLogIn off. Any other
		/// state, including null, keeps the defaults. Returns null when no client answers and it
		/// may not, or cannot, be started.
		/// </summary>
		public object InitializeLeafClientUnderUserSession(object state)
		{
			try
			{
				bool autoLogIn = true;
				bool silentMode = false;
				bool exitLeaf = false;
				bool noAutoLogin = false;

				if (state is bool)
				{
					autoLogIn = (bool)state;
				}
				else if (state is string)
				{
					exitLeaf = IsCommand((string)state, RallaLix.Model.Properties.Settings.Default.ExitLeaf);
					autoLogIn = !exitLeaf;
					silentMode = IsCommand((string)state, RallaLix.Model.Properties.Settings.Default.SilentMode);
					noAutoLogin = IsCommand((string)state, RallaLix.Model.Properties.Settings.Default.NoAutoLoginCmd);
				}

				ILeafBaseService rt = WaitForProcessReading(ReiterationNumber);

				if (null == rt && autoLogIn != false)
				{
					if (File.Exists(Configuration.Instance.FullAppName))
					{
						// The first argument is always quoted, even when empty. For example, with
						// noAutoLogin false and silentMode true, args becomes ""
						// "<SilentModeCmd>"; with both false it trims to "".
						string args = string.Format( "\"{0}\"", noAutoLogin ? RallaLix.Model.Properties.Settings.Default.NoAutoLoginCmd : string.Empty ) + ' '
									+ ( silentMode ? string.Format( "\"{0}\"", RallaLix.Model.Properties.Settings.Default.SilentModeCmd ) : string.Empty );

						// When Win32API.CreateProcessAsUser returns false, the client is started
						// by shell execute inside a ProcessImpersonation scope instead.
						// errormessage keeps the text from whichever attempt ran last.
						if ( !Win32API.CreateProcessAsUser( Configuration.AppName, Configuration.Instance.InstallDir, args.Trim(), 
															out errormessage, 0 ) )
						{
							using ( ProcessImpersonation pi = new ProcessImpersonation() )
							{
								pi.Impersonate( delegate()
								{
									Configuration.StartProcess( new ProcessStartInfo( Path.Combine(Configuration.Instance.InstallDir, Configuration.AppNameExt),
											args.Trim() ) { UseShellExecute = true }, out errormessage );
									return null;
								} );
							}
						}
						// Polls again whether or not a start call succeeded; null here means the
						// client never answered in time.
						return WaitForProcessReading(ReiterationNumber);
					}
				}
				else
				{
					return rt;
				}
			}
			catch (System.Exception ex)
			{
				// Exceptions are logged and mapped to null, which callers handle as a failed
				// initialization.
				Configuration.ToConsole("RallaLixService.InitializeLeafClient, Exception: {0}", ex.Message);
				return null;
			}

			return null;
		}

		/// <summary>
		/// Same parsing and polling as the user-session variant, but it always starts the client
		/// directly with shell execute, with no CreateProcessAsUser step or impersonation.
		/// </summary>
		public object InitializeLeafClientUnderCurrentSession(object state)
		{
			try
			{
				bool autoLogIn = true;
				bool silentMode = false;
				bool exitLeaf = false;
				bool noAutoLogin = false;

				if (state is bool)
				{
					autoLogIn = (bool) state;
				}
				else if (state is string)
				{
					exitLeaf = IsCommand((string)state, RallaLix.Model.Properties.Settings.Default.ExitLeaf);
					autoLogIn = !exitLeaf;
					silentMode = IsCommand((string)state, RallaLix.Model.Properties.Settings.Default.SilentMode);
					noAutoLogin = IsCommand((string)state, RallaLix.Model.Properties.Settings.Default.NoAutoLoginCmd);
				}				

				ILeafBaseService rt = WaitForProcessReading(ReiterationNumber);

				if (null == rt && autoLogIn != false)
				{
					if(File.Exists(Configuration.Instance.FullAppName))
					{
						string args = string.Format("\"{0}\"", noAutoLogin ? RallaLix.Model.Properties.Settings.Default.NoAutoLoginCmd : string.Empty) + ' '
									+ (silentMode ? string.Format("\"{0}\"", RallaLix.Model.Properties.Settings.Default.SilentModeCmd) : string.Empty);

						Configuration.StartProcess(new ProcessStartInfo(Path.Combine(Configuration.Instance.InstallDir, Configuration.AppNameExt), 
						args.Trim()) { UseShellExecute = true }, out errormessage);

						return WaitForProcessReading(ReiterationNumber);
					}
				}
				else
				{
					return rt;
				}
			}
			catch (System.Exception ex)
			{
				Configuration.ToConsole("RallaLixService.InitializeLeafClient, Exception: {0}", ex.Message);
				return null;
			}

			return null;
		}

		public ILeafBaseService InitializeLeafInstance()
		{
			try
			{
				// GetObject only builds a proxy. The IsReady read is the first remote call, and it
				// throws into the catch when no server listens at serverURI.
				ILeafBaseService leaf = (ILeafBaseService)Activator.GetObject(typeof(ILeafBaseService), serverURI);

				if(null!=leaf && leaf.IsReady)
				{
					return leaf;
				}
				else
				{
					return null;
				}
			}
			catch (System.Exception ex)
			{
				Configuration.ToConsole("RallaLixService.InitializeLeafInstance, Exception: {0}", ex.Message);
				return null;
			}
		}

		public string GetLastError()
		{
			return errormessage;
		}

		/// <summary>
		/// Returns false when rt is null or the remote call throws.
		/// </summary>
		object OpenURLInternal(object state)
		{
			try
			{
				if (null != rt)
					return rt.OpenURLAsync((string)state);
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Null or unexpected state logs in with an empty string, a Hashtable supplies credentials,
		/// and a string is passed through. The return is always null, so callers read the login
		/// state afterwards.
		/// </summary>
		object LogInInternal(object state)
		{
			try
			{
				if(null!=rt)
				{
					if (state == null || (!(state is string) && !(state is Hashtable)))
					{
						rt.LogIn(string.Empty);
					}
					else if(state is Hashtable)
					{
						Hashtable ht = (Hashtable)state;
						rt.LogIn( (string) ht[ "username" ], (string) ht[ "password" ] );
					}
					else if (state is string)
					{
						rt.LogIn((string)state);
					}
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Errors are swallowed; success is judged afterwards by IsP2PConnected.
		/// </summary>
		object P2PConnectInternal(object state)
		{
			try
			{
				if(null!=rt)
					rt.Connect((string)state);
			}
			catch
			{
			}
			return null;
		}
		
		/// <summary>
		/// Returns false for a non-string state, a null rt or a failed remote call.
		/// </summary>
		object RunCommandInternal(object state)
		{
			try
			{
				if(null!=rt && state is string)
				{
					return rt.RunCommand((string)state);
				}
			}
			catch
			{
			}
			return false;
		}
		#region Events

		public event DalvaViaServiceDelegate DalvaViaServiceEvents
		{
			// Synchronized accessors on an instance member lock this object, serializing
			// subscriptions.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _events += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _events -= value;}
		}

		public ExtendedDalvaViaServiceDelegate ActiveXDalvaViaServiceEvents
		{
			get { return extendedDalvaViaServiceEvents; }
			// RunCommand(object) triggers on whatever delegate this holds at that moment.
			set { extendedDalvaViaServiceEvents = value; }
		}
		#endregion

        /// <summary>
        /// Each attempt builds a fresh proxy. A reply, true or false, ends the loop at once, and
        /// false returns null without retrying. Only an exception retries, including the
        /// NullReferenceException raised when InitializeLeafInstance returned null.
        /// </summary>
        private ILeafBaseService WaitForProcessReading(int reiterationNumber)
		{
			int reiteration = 0;
			ILeafBaseService rt = null;
			
            while(reiteration < reiterationNumber)
            {
                rt = InitializeLeafInstance();

                try
                {
					return rt.IsReady ? rt : null;
				}
				catch
				{
					// Pumping messages keeps any dialog on the waiting thread responsive during
					// the 100 ms pause.
					Application.DoEvents();
                    System.Threading.Thread.Sleep(100);
                    reiteration ++;
                }
            }
			return null;
		}
		/// <summary>
		/// Only the presence of cmd as a parsed key counts; its value is ignored.
		/// </summary>
		private bool IsCommand(string uri, string cmd)
		{
			Dictionary<string, string> dict = StringUtils.ParseURL(uri);

			if (dict.ContainsKey(cmd))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Checks keys in the fixed order ExitLeaf, OpenURL, StartLeaf, GetPeers and returns the
		/// first match, or an empty string if none match.
		/// </summary>
		private string GetCommand(string uri)
		{
			Dictionary<string, string> dict = StringUtils.ParseURL(uri);

			if (dict.ContainsKey(RallaLix.Model.Properties.Settings.Default.ExitLeaf))
			{
				return RallaLix.Model.Properties.Settings.Default.ExitLeaf;
			}
			if (dict.ContainsKey(RallaLix.Model.Properties.Settings.Default.OpenURL))
			{
				return RallaLix.Model.Properties.Settings.Default.OpenURL;
			}
			if (dict.ContainsKey(RallaLix.Model.Properties.Settings.Default.StartLeaf))
			{
				return RallaLix.Model.Properties.Settings.Default.StartLeaf;
			}
			if (dict.ContainsKey(RallaLix.Model.Properties.Settings.Default.GetPeers))
			{
				return RallaLix.Model.Properties.Settings.Default.GetPeers;
			}
			return string.Empty;
		}
		#region

		/// <summary>
		/// EndInvoke completes the asynchronous call; any exception it rethrows is discarded,
		/// because RunCommand has already raised its event.
		/// </summary>
		private void Ready(IAsyncResult ar)
		{
			try
			{
				RallaLix.Model.utils.UI.TaskDelegate dlg = (RallaLix.Model.utils.UI.TaskDelegate)ar.AsyncState;
				dlg.EndInvoke(ar);
			}
			catch
			{
			}
		}

		/// <summary>
		/// The null checks let Dispose run more than once, from explicit calls and from the
		/// finalizer, while base.Dispose runs every time.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if (rt != null)
				{
					rt = null;
				}
				if (client != null)
				{
					ChannelServices.UnregisterChannel(client);
					client = null;
				}
			}
			catch
			{
			}
			base.Dispose();
		}

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.Infrastructure)]
		public override object InitializeLifetimeService()
		{
			return null;
		}
		#endregion
		#region Registration

		/// <summary>
		/// Runs during COM registration. It creates the scripting and initialization component
		/// categories named by the two Win32API constants, and adds this class's CLSID to each
		/// category only if creating it reported success.
		/// </summary>
		[ComRegisterFunction]
		public static void RegisterServer(string str1)
		{
			Guid clsid = typeof(RallaLixService).GUID;
			bool result;

			result = Win32API.CreateComponentCategory(Win32API.CATID_SafeForScripting, "Controls that are safely scriptable");

			if (result)
				Win32API.RegisterCLSIDInCategory(clsid, Win32API.CATID_SafeForScripting);

			result = Win32API.CreateComponentCategory(Win32API.CATID_SafeForInitializing, "Controls safely initializable from persistent data");

			if (result)
				Win32API.RegisterCLSIDInCategory(clsid, Win32API.CATID_SafeForInitializing);
		}

		/// <summary>
		/// Removes the CLSID from both categories; the categories themselves remain.
		/// </summary>
		[ComUnregisterFunction]
		public static void UnregisterServer(String str1)
		{
			Guid clsid = typeof(RallaLixService).GUID;
			Win32API.UnRegisterCLSIDInCategory(clsid, Win32API.CATID_SafeForScripting);
			Win32API.UnRegisterCLSIDInCategory(clsid, Win32API.CATID_SafeForInitializing);
		}
		#endregion

		#region DispatchBase
		/// <summary>
		/// Hands out the object held in instance rather than building a new one; that is null if no
		/// service has been constructed.
		/// </summary>
		protected override DispatchObject CreateInstance()
		{
			return instance;
		}
		#endregion
	}
}
