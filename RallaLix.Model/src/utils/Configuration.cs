using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NorvaLor;
using RallaLix.Model.Properties;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// The process-wide configuration: names from ApplicationSettings, folders and versions from
    /// BriroTecManager (initialized here), the console and log output, and the processes the client
    /// starts. Child processes started by key stay in a table until they are closed.
    /// </summary>
    public class Configuration : IConfiguration
    {
        #region Nested types

        public class ProcessContainer
        {
            private string peerId;
            private string shareName;
            private string localPath;

            internal Process Process;
            internal string Event = string.Empty;

            internal ProcessContainer(Process process, string peerId, string shareName, string localPath)
            {
                this.Process = process;
                this.peerId = peerId;
                this.shareName = shareName;
                this.localPath = localPath;
            }

            public string GetPeerId() { return peerId; }

            public string GetShareName() { return shareName; }

            public string GetLocalPath() { return localPath; }
        }

        #endregion

        #region Fields

        protected static Configuration instance;

        private static readonly object sync = new object();
        private static bool enableLogging;
        private static bool enableConsole;
        private static string logFile;
        private static readonly Regex guidPattern = new Regex(@"\{[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}\}");

        private readonly Dictionary<int, ProcessContainer> hashedProcesses = new Dictionary<int, ProcessContainer>();
        private string applicationData;

        private const string VAL_LAST_CHECKED_VERSION = "LAST_CHECKED_VERSION";
        private const int SW_SHOWNORMAL = 1;

        #endregion

        #region Constructors

        protected Configuration(bool addappdata)
            : this(false, addappdata, string.Empty, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// isWritable opens the machine keys for writing. ApplicationData is appDataDir, else the
        /// registered AppData_Dir; addappdata creates it. The log goes there as logName.log.
        /// </summary>
        protected Configuration(bool isWritable, bool addappdata, string appName, string appDataDir, string logName)
        {
            BriroTecManager.Initialize(isWritable, appName);
            applicationData = !StringUtils.IsEmpty(appDataDir) ? appDataDir : BriroTec.AppDataDir;
            if (addappdata && !StringUtils.IsEmpty(applicationData))
            {
                Directory.CreateDirectory(applicationData);
            }
            logFile = Path.Combine(applicationData, string.Format("{0}.log", StringUtils.IsEmpty(logName) ? AppName : logName));
        }

        public static void Initialize(bool isWritable, bool addappdata, string appName, string appDataDir, string logName)
        {
            if (instance == null)
                instance = new Configuration(isWritable, addappdata, appName, appDataDir, logName);
        }

        public static Configuration Instance
        {
            get { return instance; }
        }

        #endregion

        #region Names and folders

        public static string AppName
        {
            get { return ApplicationSettings.AppNameWOExt; }
        }

        public static string AppNameExt
        {
            get { return ApplicationSettings.AppName; }
        }

        public static string AppDescription
        {
            get { return ApplicationSettings.AppDescription; }
        }

        public static string AppAlias(string fileName)
        {
            return StringUtils.IsEmpty(ApplicationSettings.AppAlias) ? fileName : ApplicationSettings.AppAlias;
        }

        public static string CryptPswd
        {
            get { return ApplicationSettings.AppDescription; }
        }

        public static Regex GuidPattern
        {
            get { return guidPattern; }
        }

        /// <summary>
        /// Start with the user's logon: the Run value named ApplicationSettings.AutoRun.
        /// </summary>
        public static bool AutoRun
        {
            get { return !StringUtils.IsEmpty(BriroTecManager.Instance.GetValue(RegistryLocation.AutoRun, BriroTecManager.SUBKEY_AUTORUN, ApplicationSettings.AutoRun)); }
            set
            {
                if (value)
                    BriroTecManager.Instance.SetValue(RegistryLocation.AutoRun, BriroTecManager.SUBKEY_AUTORUN, ApplicationSettings.AutoRun,
                        string.Format("\"{0}\" {1}", instance.FullAppName, Settings.Default.AutoLoginCmd));
                else
                    BriroTecManager.Instance.DeleteValue(RegistryLocation.AutoRun, BriroTecManager.SUBKEY_AUTORUN, ApplicationSettings.AutoRun);
            }
        }

        /// <summary>
        /// The CSIDL numbers are those of Environment.SpecialFolder.
        /// </summary>
        public static string GetSpecialFolderPath(CSIDL folder)
        {
            return Environment.GetFolderPath((Environment.SpecialFolder)folder);
        }

        public static string GetKnownFolderPath(KnownFolder folder)
        {
            IntPtr path;
            Marshal.ThrowExceptionForHR(SHGetKnownFolderPath(folder.Id, 0, IntPtr.Zero, out path));
            try
            {
                return Marshal.PtrToStringUni(path);
            }
            finally
            {
                Marshal.FreeCoTaskMem(path);
            }
        }

        public static string GetExplorerFavoritesFolder()
        {
            return Path.Combine(GetSpecialFolderPath(CSIDL.PROFILE), "Links");
        }

        /// <summary>
        /// ReadySync shortcuts take their icon from the ReadySync program.
        /// </summary>
        public static string GetReadyCloudIconPath()
        {
            return Path.Combine(instance.InstallDir, Settings.Default.RSYNC_NAME);
        }

        public BriroTecManager BriroTec
        {
            get { return BriroTecManager.Instance; }
        }

        public string InstallDir
        {
            get { return BriroTec.InstallDir; }
        }

        public string ApplicationData
        {
            get { return applicationData; }
        }

        public string FullAppName
        {
            get { return Path.Combine(InstallDir, AppNameExt); }
        }

        public string Temp
        {
            get { return Path.GetTempPath(); }
        }

        public string LastCheckedVersion
        {
            get { return BriroTec.GetValue(RegistryLocation.User, VAL_LAST_CHECKED_VERSION, (object)string.Empty); }
            set { BriroTec.SetValue(RegistryLocation.User, VAL_LAST_CHECKED_VERSION, value); }
        }

        public bool EXPECT100CONTINUE
        {
            get { return ServicePointManager.Expect100Continue; }
        }

        public virtual Icon GetSystemIcon(int index, bool largeIcon)
        {
            IntPtr[] large = new IntPtr[1];
            IntPtr[] small = new IntPtr[1];
            ExtractIconEx(Path.Combine(Environment.SystemDirectory, "shell32.dll"), index, large, small, 1);
            return Icon.FromHandle(largeIcon ? large[0] : small[0]);
        }

        public virtual List<string> GetAdminNamesList(string adminGroupName)
        {
            List<string> names = new List<string>();
            using (PrincipalContext context = new PrincipalContext(ContextType.Machine))
            using (GroupPrincipal group = GroupPrincipal.FindByIdentity(context, adminGroupName))
            {
                foreach (Principal member in group.GetMembers())
                {
                    names.Add(member.SamAccountName);
                }
            }
            return names;
        }

        #endregion

        #region Console and log

        public static bool EnableConsole
        {
            get { return enableConsole; }
        }

        public static bool EnableLogging
        {
            get { return enableLogging; }
            set { enableLogging = value; }
        }

        public static void ShowConsole()
        {
            AllocConsole();
            enableConsole = true;
        }

        public static void ShowLogFile()
        {
            string message;
            StartIExplorer(logFile, out message);
        }

        /// <summary>
        /// Writes a time-stamped line to the console and, with EnableLogging, to the log file.
        /// </summary>
        public static void ToConsole(string format, params object[] args)
        {
            string line = string.Format("{0:HH:mm:ss.fff} {1}", DateTime.Now, args != null && args.Length > 0 ? string.Format(format, args) : format);
            lock (sync)
            {
                Console.WriteLine(line);
                if (enableLogging && logFile != null)
                {
                    try
                    {
                        File.AppendAllText(logFile, line + Environment.NewLine);
                    }
                    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                    {
                    }
                }
            }
        }

        #endregion

        #region Processes

        public static bool StartProcess(ProcessStartInfo info, out string message)
        {
            message = string.Empty;
            try
            {
                Process.Start(info);
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                ToConsole("Configuration.StartProcess {0}, Exception: {1}", info.FileName, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Starts the program with administrator rights. If that fails, prompt tells the user why
        /// they are needed; false means the user asked to try again.
        /// </summary>
        public static bool StartProcessAs(ProcessStartInfo info, string prompt, out string message)
        {
            info.UseShellExecute = true;
            info.Verb = "runas";
            if (StartProcess(info, out message))
            {
                return true;
            }
            return MessageBox.Show(prompt, AppDescription, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) != DialogResult.Retry;
        }

        /// <summary>
        /// Opens an address in the user's browser, or a document in its program, through the shell.
        /// </summary>
        public static bool StartIExplorer(string url, out string message)
        {
            // ShellExecute returns a value above 32 on success, else the error.
            int result = ShellExecute(IntPtr.Zero, null, url, null, null, SW_SHOWNORMAL).ToInt32();
            message = result > 32 ? string.Empty : new Win32Exception(result).Message;
            if (result <= 32)
            {
                ToConsole("Configuration.StartIExplorer {0}, Error: {1}", url, message);
            }
            return result > 32;
        }

        public static bool IsPinged(string ip)
        {
            using (Ping ping = new Ping())
            {
                try
                {
                    return ping.Send(ip, 1000).Status == IPStatus.Success;
                }
                catch (PingException)
                {
                    return false;
                }
            }
        }

        public bool StartProcess(ProcessStartInfo info)
        {
            string message;
            return StartProcess(info, out message);
        }

        /// <summary>
        /// Opens a folder or address in the shell's file browser.
        /// </summary>
        public virtual bool StartExplorer(string uri, bool useOpenProc, int WaitForInputIdleMSec, out string message)
        {
            return StartProcess(new ProcessStartInfo(uri) { UseShellExecute = true }, out message);
        }

        public bool StartAndHashProcess(int key, ProcessStartInfo info)
        {
            return StartAndHashProcess(key, info, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Starts a child process and keeps it under key, replacing (and closing) one kept before.
        /// </summary>
        public bool StartAndHashProcess(int key, ProcessStartInfo info, string peerId, string shareName, string localPath)
        {
            CloseHashedProcess(key);
            Process process = Process.Start(info);
            lock (hashedProcesses)
            {
                hashedProcesses[key] = new ProcessContainer(process, peerId, shareName, localPath);
            }
            return process != null;
        }

        public ProcessContainer GetHashedProcess(int key)
        {
            lock (hashedProcesses)
            {
                ProcessContainer container;
                return hashedProcesses.TryGetValue(key, out container) ? container : null;
            }
        }

        /// <summary>
        /// The last status text the process under key reported.
        /// </summary>
        public string GetHashedProcessEvent(int key)
        {
            ProcessContainer container = GetHashedProcess(key);
            return container != null ? container.Event : string.Empty;
        }

        public void SetHashedProcessEvent(int key, string evt)
        {
            ProcessContainer container = GetHashedProcess(key);
            if (container != null)
            {
                container.Event = evt;
            }
        }

        /// <summary>
        /// Sends a window message to the main window of the process under key.
        /// </summary>
        public void SendCmdToHashedProcess(int key, int msg, IntPtr wParam, IntPtr lParam)
        {
            ProcessContainer container = GetHashedProcess(key);
            if (container != null && container.Process != null && !container.Process.HasExited)
            {
                container.Process.Refresh();
                SendMessage(container.Process.MainWindowHandle, msg, wParam, lParam);
            }
        }

        public void CloseHashedProcess(int key)
        {
            ProcessContainer container;
            lock (hashedProcesses)
            {
                if (!hashedProcesses.TryGetValue(key, out container))
                    return;
                hashedProcesses.Remove(key);
            }
            if (container.Process != null && !container.Process.HasExited)
            {
                container.Process.Kill();
            }
        }

        public void CloseHashedProcess()
        {
            List<int> keys;
            lock (hashedProcesses)
            {
                keys = new List<int>(hashedProcesses.Keys);
            }
            foreach (int key in keys)
            {
                CloseHashedProcess(key);
            }
        }

        #endregion

        public virtual void Dispose()
        {
            CloseHashedProcess();
        }

        #region Native

        [DllImport("kernel32.dll")]
        private static extern bool AllocConsole();

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("shell32.dll")]
        private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid id, uint flags, IntPtr token, out IntPtr path);

        [DllImport("shell32.dll", EntryPoint = "ShellExecuteW", CharSet = CharSet.Unicode)]
        private static extern IntPtr ShellExecute(IntPtr hwnd, string verb, string file, string parameters, string directory, int showCmd);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint ExtractIconEx(string file, int index, IntPtr[] large, IntPtr[] small, uint count);

        #endregion
    }
}
