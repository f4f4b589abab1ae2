/*
 * Starts the client process and holds its application-wide objects in static fields exposed by
 * properties. Main reads command-line flags, installs crash handlers and uses a named mutex to
 * find whether it is the first instance. It stops after too many automatic restarts, then brings
 * up configuration, the P2P layer, plugins, the main window and a version check before running the
 * message loop. On every path its finally block resets the network adapter for the first instance,
 * releases resources, restarts the process if ExitAppType asks, and closes the process.
 */
#region USING DIRECTIVES

using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using Leaf.Controls;
using RallaLix.Model;
using RallaLix.Model.utils;
using RallaLix.Model.utils.UI;
using RallaLix.UI;
using ObdaRa.Utils.Options;
using Options = RallaLix.UI.Utils.Options;
using IAgentOptions = RallaLix.UI.Utils.IAgentOptions;

#endregion

namespace RallaLix
{

    /// <summary>
    /// The .NET client front-end GUI.
    /// </summary>
    public class LeafClientApp
    {
        #region FIELDS
        /// <summary>
        ///  Флаги запуска.
        /// </summary>
        private static StartAppType startAppType = StartAppType.NONE;

        /// <summary>
        ///  Флаг ошибки приложения.
        /// </summary>
        private static ExitAppType restapptype = ExitAppType.NONE;
        /// <summary>
        /// Only stored and returned through IsInitNetList; nothing in this class reads it.
        /// </summary>
        private static Boolean isInitNetList;

        /// <summary>
        /// объект сервера уведомлений плагинов
        /// </summary>
        private static LeafService.CalmeTroervice vellaVel;

        /// <summary>
        /// менеджер p2p слоя
        /// </summary>
        private static P2PManager p2pmanager;

        /// <summary>
        /// объект общения с плагинами
        /// </summary>
        private static LeafPluginManager.p2p.Plugin.PluginManager plgManager;
        /// <summary>
        /// объект окна приложения
        /// </summary>
        private static MainForm mainWindow;
        /// <summary>
        /// Null until Main creates it, right after the main window.
        /// </summary>
        private static LockManager locker;
        #endregion

        #region METHODS

        #region MAIN()
        /// <summary>
        /// мфйн
        /// </summary>
        /// <param name="args">параметы</param>
        [STAThread]
        [SecurityPermission(SecurityAction.Demand, ControlAppDomain = true)]
        private static void Main(string[] args)
        {
            // Written before any handler is installed, so this entry is made even if later startup
            // fails.
            EventLog.WriteEntry("DalvaViaRemoteAggent", "Starting client...", EventLogEntryType.Information);

            // Setup Unhandled Exception Handlers
            MiniDump.SetUnhandledExceptionFilter();
            MiniDump.UnhandledException += new UnhandledExceptionEventHandler(MiniDump_UnhandledException);
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(UI_ThreadException);
            // Routes UI-thread exceptions to Application.ThreadException and so to
            // UI_ThreadException. It must run before the first window is created, which is why it
            // comes before MainForm.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);          
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Resource lookups on this thread then follow the user's regional culture.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;

            // определим флаг запуска автоматического входа.
            foreach (String arg in args)
            {
                // Arguments are compared in lower case against the configured switches and
                // combined as flags, so several may be given; unknown arguments are ignored.
                if (arg.ToLower() == RallaLix.Model.Properties.Settings.Default.AutoLoginCmd)
                {
                    startAppType |= StartAppType.AUTO_LOGIN;
                }
                else if (arg.ToLower() == RallaLix.Model.Properties.Settings.Default.NoAutoLoginCmd)
                {
                    startAppType |= StartAppType.NO_AUTO_LOGIN;
                }
                else if (arg.ToLower() == RallaLix.Model.Properties.Settings.Default.SilentModeCmd)
                {
                    startAppType |= StartAppType.SILENT_MODE;
                }
                else if (arg.ToLower() == RallaLix.Model.Properties.Settings.Default.RestartCmdFlag) // Fix for timing issue
                {
                    // The restart switch only delays startup by three seconds and sets no flag.
                    Thread.Sleep(3000);
                }
            }

            // Created outside the try so the finally block can dispose it on every path.
            LeafService.Server netServ = new LeafService.Server();
            Boolean isFirstInstance = false;
            Mutex globalMutex = null;

            try
            {
                try
                {
                    // The creator gets ownership and isFirstInstance true; a later process using
                    // the same name gets false. Any failure to open the mutex is rethrown as
                    // MutexUnauthorizedAccessException so its own catch below reports it.
                    globalMutex = new Mutex(true, RallaLix.Model.Properties.Settings.Default.GLOBAL_MUTEX_ID, out isFirstInstance);
                }
                catch (Exception ex)
                {
                    throw new MutexUnauthorizedAccessException(ex.Message);
                }

                Application.EnableVisualStyles();
                // Both calls must come before the first window is created.
                Application.SetCompatibleTextRenderingDefault(false);

                if (isFirstInstance)
                {
                    // Only the first instance installs the filter that raises GlobalEventHandler's
                    // drag and key events.
                    Application.AddMessageFilter(new GlobalEventHandler());
                }

                if (NorvaLor.Properties.Settings.Default.ENABLE_CONSOLE)
                {
                    Configuration.ShowConsole();
                }

                // Sets up shared configuration, with a data folder named after the agent under
                // local application data, before any Options access below.
                ObdaRa.Utils.DalvaViaConfiguration.Initialize(true, true,
                    RallaLix.Model.Properties.Settings.Default.AGENT_NAME_WOEXT,
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), RallaLix.Model.Properties.Settings.Default.AGENT_NAME_WOEXT),
                    RallaLix.Model.Properties.Settings.Default.AGENT_NAME_WOEXT);

                // Example: with RESTART_COUNT 3, each automatic restart raises the counter in
                // RestartApp. Once it reaches 3, the next first instance shows the error, resets
                // the counter to 0 and saves it. The return still runs the finally block below.
                if (isFirstInstance && ((IAgentAppData)Options.Instance.AppOptions).SessionInfo.RestartCounter >= RallaLix.Properties.Settings.Default.RESTART_COUNT)
                {
                    new SafetyWindowShower<MessageForm>().Show(null,
                                                                   TypeIcon.Error,
                                                                   NorvaLor.Resources.DEFAULT_CAPTION,
                                                                   NorvaLor.Resources.P2P_START_ERROR);
                    ((IAgentAppData)Options.Instance.AppOptions).SessionInfo.RestartCounter = 0;
                    Options.Instance.SaveOptions();
                    return;
                }

                // second attempt Exit
                if (!isFirstInstance && ((IAgentAppData)Options.Instance.AppOptions).SessionInfo.RestartCounter > 0)
                {
                    // A second instance started while the counter is above zero quits silently,
                    // without activating the running one.
                    return;
                }

                // Created before the instance check, so the finally block disposes the window even
                // when this process is not the first.
                mainWindow = new MainForm();
                locker = new LockManager();

                if (!isFirstInstance)
                {
                    // Activated older app
                    LeafService.Client.ActivateCurrentApp();
                    // Returning here skips the adapter reset in finally, which runs only for the
                    // first instance.
                    return;
                }

                // Write logs to Console/File
                Configuration.EnableLogging = Options.Instance.AppOptions.EnableLogFile || NorvaLor.Properties.Settings.Default.ENABLE_CONSOLE;

                // Logging must be enabled before this, because Initialize reads it to decide on
                // P2P debug output. On failure Initialize has already shown its error window.
                p2pmanager = new P2PManager();
                if (!(p2pmanager.Initialize(null)))
                {
                    return;
                }

                // Needs the client manager from the P2P layer, so it must follow a successful
                // Initialize.
                plgManager = new LeafPluginManager.p2p.Plugin.PluginManager(Configuration.Instance.InstallDir, p2pmanager.P2PClient);
                plgManager.Init();
                ((IAgentOptions)Options.Instance).SetApplicationOptions();

                mainWindow.InitializeApplication();

                // A false result ends startup before the notification server starts and the window
                // is shown; IsAppVersionValid decides when that happens.
                if (!IsAppVersionValid(false))
                {
                    return;
                }

                netServ.Start();
                // Blocks until the main window closes; the finally block then runs shutdown.
                Application.Run(mainWindow);
            }
            catch (MutexUnauthorizedAccessException ex)
            {
                Configuration.ToConsole("LeafClientApp.Main, MutexUnauthorizedAccessException: {0}", ex.StackTrace);

                new SafetyWindowShower<MessageForm>().Show(null,
                                                               TypeIcon.Error,
                                                                   NorvaLor.Resources.DEFAULT_CAPTION,
                                                                   NorvaLor.Resources.ERROR_USER_LOGGIN_ANOTHER_PROFILE);

            }
            catch (UnauthorizedAccessException ex)
            {
                Configuration.ToConsole("LeafClientApp.Main, UnauthorizedAccessException: {0}", ex.StackTrace);
                // Recorded so the finally block relaunches through RestartAppAs instead of showing
                // a message.
                restapptype = ExitAppType.NO_ACCESS;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafClientApp.Main, Exception: {0}", ex.StackTrace);
                new SafetyWindowShower<MessageForm>().Show(null,
                                                               TypeIcon.Error,
                                                                   NorvaLor.Resources.DEFAULT_CAPTION,
                                                                   ex.Message);
            }
            finally
            {
                // Shutdown order is adapter reset (first instance only), mutex, window, server,
                // then Destroy, any requested restart, and last CloseProcess, which runs on every
                // path.
                if (isFirstInstance)
                {
                    using (NetworkAdapterConfiguration macConfig = new NetworkAdapterConfiguration(Properties.Settings.Default.ADAPTER_ID))
                    {
                        // Each crash handler also calls Restart(true); here it runs only when this
                        // process holds the mutex.
                        macConfig.Restart(true);
                    }
                }

                if (globalMutex != null)
                {
                    globalMutex.Close();
                }

                if (mainWindow != null)
                {
                    mainWindow.Dispose();
                }

                if(netServ != null)
                {
                    netServ.Dispose();
                }

                Destroy();
                // RESTART_AUTO counts toward the restart limit, RESTART_MANUAL does not, and
                // NO_ACCESS relaunches through RestartAppAs; NONE leads straight to CloseProcess.
                if (restapptype == ExitAppType.RESTART_AUTO) RestartApp(true);
                else if (restapptype == ExitAppType.RESTART_MANUAL) RestartApp(false);
                else if (restapptype == ExitAppType.NO_ACCESS) RestartAppAs();

                CloseProcess();
            }
        }
        #endregion


        /// <summary>
        /// Other code sets this to ask for a restart when Main's finally block runs; it is read
        /// only there.
        /// </summary>
        public static ExitAppType ExitAppType
        {
            get
            {
                return LeafClientApp.restapptype;
            }
            set
            {
                LeafClientApp.restapptype = value;
            }
        }

        /// <summary>
        /// Holds the flags combined from command-line arguments; NONE if none matched.
        /// </summary>
        public static StartAppType StartAppType
        {
            get
            {
                return LeafClientApp.startAppType;
            }
            set
            {
                LeafClientApp.startAppType = value;
            }
        }


        /// <summary>
        /// Свойство сервера уведомлений.
        /// </summary>
        public static LeafService.CalmeTroervice CalmeTroervice
        {
            get
            {
                // The vellaVel field is only set through this property; Main never assigns it.
                return LeafClientApp.vellaVel;
            }
            set
            {
                LeafClientApp.vellaVel = value;
            }
        }


        /// <summary>
        /// Свойство менеджера p2p слоя
        /// </summary>
        public static P2PManager P2PManager
        {
            get
            {
                return LeafClientApp.p2pmanager;
            }
        }


        /// <summary>
        /// Свойство плагин менеджер.
        /// </summary>
        public static LeafPluginManager.p2p.Plugin.PluginManager PluginManager
        {
            get
            {
                return LeafClientApp.plgManager;
            }
        }


        /// <summary>
        /// Свойство главного окна приложения.
        /// </summary>
        public static System.Windows.Forms.Form MainWindow
        {
            get
            {
                return LeafClientApp.mainWindow;
            }
        }
        public static Boolean IsInitNetList
        {
            get
            {
                return isInitNetList;
            }
            set
            {
                isInitNetList = value;
            }
        }


        public static LockManager Locker
        {
            get { return locker; }
        }

        #endregion

        #region HANDLERS
        /// <summary>
        /// Logs the exception to the Application event log under the ThreadException source, resets
        /// the network adapter and restarts with the restart counter raised. Each step has its own
        /// catch, and the outer one keeps the handler from throwing.
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // If the exception object is not an Exception, this cast throws and the outer
                // catch ends the handler with nothing logged or restarted.
                System.Exception ex = (System.Exception)e.ExceptionObject;

                string errorMsg = "An application error occurred. Please contact the adminstrator " +
                    "with the following information:\n\n";

                // Creating an event source needs administrative rights; without them the log entry
                // is skipped and the adapter reset and restart below still run.
                try
                {
                    if (!EventLog.SourceExists("ThreadException"))
                    {
                        EventLog.CreateEventSource("ThreadException", "Application");
                    }

                    EventLog log = new EventLog();
                    log.Source = "ThreadException";
                    log.WriteEntry(errorMsg + ex.Message + "\n\nStack Trace:\n" + ex.StackTrace);
                }
                catch { }
                try
                {
                    using (NetworkAdapterConfiguration macConfig = new NetworkAdapterConfiguration(Properties.Settings.Default.ADAPTER_ID))
                    {
                        macConfig.Restart(true);
                    }
                }
                catch { }
                RestartApp(true);
               
            }
            catch { }
           
        }

        /// <summary>
        /// Receives UI-thread exceptions because Main sets CatchException mode. It then does the
        /// same logging, adapter reset and counted restart as CurrentDomain_UnhandledException.
        /// </summary>
        static void UI_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            try
            {
                Exception threadException = e.Exception;

                string errorMsg = "An application error occurred. Please contact the adminstrator " +
                    "with the following information:\n\n";

                try
                {
                    if (!EventLog.SourceExists("ThreadException"))
                    {
                        EventLog.CreateEventSource("ThreadException", "Application");
                    }

                    EventLog log = new EventLog();
                    log.Source = "ThreadException";
                    log.WriteEntry(errorMsg + threadException.Message + "\n\nStack Trace:\n" + threadException.StackTrace);
                }
                catch { }
                try
                {
                    using (NetworkAdapterConfiguration macConfig = new NetworkAdapterConfiguration(Properties.Settings.Default.ADAPTER_ID))
                    {
                        macConfig.Restart(true);
                    }
                }
                catch { }
                RestartApp(true);
            }
            catch { }

        }

        /// <summary>
        /// Does no logging; the adapter reset and the restart are tried independently, so a failed
        /// reset still leads to a restart.
        /// </summary>
        static void MiniDump_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                using (NetworkAdapterConfiguration macConfig = new NetworkAdapterConfiguration(Properties.Settings.Default.ADAPTER_ID))
                {
                    macConfig.Restart(true);
                }
            }
            catch { }
            try
            {
                RestartApp(true);
            } 
            catch { }
        }

        /// <summary>
        /// An automatic restart is counted, so the guard in Main stops a restart loop.
        /// </summary>
        private static void RestartApp(Boolean autologin)
        {
            // The counter is saved before ThreadHelper relaunches, so the new process reads the
            // raised value in Main; a manual restart leaves it unchanged.
            if (autologin)
            {
                ((IAgentAppData)Options.Instance.AppOptions).SessionInfo.RestartCounter++;
                Options.Instance.SaveOptions();
            }
            ThreadHelper.RestartApp(autologin);
        }

        /// <summary>
        /// Used when Main ended with ExitAppType.NO_ACCESS.
        /// </summary>
        private static void RestartAppAs()
        {
            ThreadHelper.RestartAppAs();
        }

        private static void CloseProcess()
        {
            ThreadHelper.CloseProcess();
        }

        /// <summary>
        /// Called from Main's finally block. plgManager is still null if Main returned before
        /// creating it; the catch absorbs that case too.
        /// </summary>
        private static void Destroy()
        {
            if (p2pmanager != null)
                p2pmanager.Dispose();

            try
            {
                LeafClientApp.plgManager.Destroy();
            }
            catch { }
            // Clean up our configuration on unload, if it exists.
            if (ObdaRa.Utils.DalvaViaConfiguration.Instance != null)
                ((Configuration)ObdaRa.Utils.DalvaViaConfiguration.Instance).Dispose();
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Returns false when startup should stop. Forced states always return false and open the
        /// download link only when the dialog returns No. Optional states return false only after
        /// the user answers Yes and the link opens, and any other state returns true.
        /// </summary>
        public static Boolean IsAppVersionValid(Boolean compareCurrent)
        {
            UpdateState retstate;

            using (AppUpdateManager upd = new AppUpdateManager(Properties.Settings.Default.LINK_VERSION_APP))
            {
                SafetyWindowShower<QuestionForm> answer = new SafetyWindowShower<QuestionForm>();
                String dummy = string.Empty;
                // compareCurrent is passed on unchanged, and Main calls with false. The check uses
                // the proxy from the saved options.
                retstate = upd.CheckVersion(compareCurrent, Options.Instance.ProxyOptions.WebProxy);
                switch (retstate)
                {
                    case UpdateState.FORCE_AVAILABLE:
                        if (answer.Show(null, TypeIcon.Question, NorvaLor.Resources.DEFAULT_CAPTION, NorvaLor.Resources.WARNING_CHECK_VERSION3, "Cancel", "Upgrade Now").DialogResult == DialogResult.No)
                        {
                            // Update states use LINK_UPDATE_APP and install states use
                            // LINK_UPGRADE_APP, each formatted with the available version in
                            // invariant culture.
                            Configuration.StartIExplorer(string.Format(RallaLix.Properties.Settings.Default.LINK_UPDATE_APP, Convert.ToString(upd.AvailableVer, CultureInfo.InvariantCulture)), out dummy);
                        }
                        return false;
                    case UpdateState.FORCE_INSTALL:
                        if (answer.Show(null, TypeIcon.Question, NorvaLor.Resources.DEFAULT_CAPTION, NorvaLor.Resources.WARNING_CHECK_VERSION3, "Cancel", "Upgrade Now").DialogResult == DialogResult.No)
                        {
                            Configuration.StartIExplorer(string.Format(RallaLix.Properties.Settings.Default.LINK_UPGRADE_APP, Convert.ToString(upd.AvailableVer, CultureInfo.InvariantCulture)), out dummy);
                        }
                        return false;
                    case UpdateState.AVAILABLE:
                        if (answer.Show(null, TypeIcon.Question, NorvaLor.Resources.DEFAULT_CAPTION, NorvaLor.Resources.WARNING_CHECK_VERSION2).DialogResult == DialogResult.Yes)
                        {
                            Configuration.StartIExplorer(string.Format(RallaLix.Properties.Settings.Default.LINK_UPDATE_APP, Convert.ToString(upd.AvailableVer, CultureInfo.InvariantCulture)), out dummy);
                            return false;
                        }
                        break;
                    case UpdateState.INSTALL:
                        if (answer.Show(null, TypeIcon.Question, NorvaLor.Resources.DEFAULT_CAPTION, NorvaLor.Resources.WARNING_CHECK_VERSION1).DialogResult == DialogResult.Yes)
                        {
                            Configuration.StartIExplorer(string.Format(RallaLix.Properties.Settings.Default.LINK_UPGRADE_APP, Convert.ToString(upd.AvailableVer, CultureInfo.InvariantCulture)), out dummy);
                            return false;
                        }
                        break;
                    default:
                        break;
                }
            }
            return true;
        }
        #endregion
    }
}
