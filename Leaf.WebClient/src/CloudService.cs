/*
 * Exposes a COM-visible object whose methods turn caller requests into desktop actions and report
 * results back through callback objects. Some calls only raise internal events that the hosting
 * window code handles: visibility, status, notification, icon, size, folder picking and shutdown.
 * Other calls open local or mapped network folders on thread-pool threads, or launch, pause,
 * resume, query and stop external rsync processes. Those processes are kept in Configuration's
 * table under the hash of peer id plus share, so every call for one sync must pass the same pair.
 * A single Downloader saves an update into the temp folder, its completion records the version in
 * the shared options, and Install then runs that file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using RallaLix.Model.utils;
using ObdaRa.Utils.Options;

namespace Leaf.WebClient
{

    /// <summary>
    /// ComVisible(true) exposes the public members to COM clients; methods below marked
    /// ComVisible(false) are left out of that interface.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Serializable]
    public class CloudService : PelnoRex.Marshaler, ICloudService, IDisposable
    {
        /// <summary>
        /// Each callback field is created in the parameterless constructor, so TriggerEvent always
        /// has an object to call until a caller replaces it through the matching On* property.
        /// </summary>
        private PelnoRex.ExtendedDalvaViaServiceDelegate onShow;
        private PelnoRex.ExtendedDalvaViaServiceDelegate onHide;
        private PelnoRex.ExtendedDalvaViaServiceDelegate onBalloonClicked;
        private PelnoRex.ExtendedDalvaViaServiceDelegate onRSyncStarted;
        private PelnoRex.ExtendedDalvaViaServiceDelegate onRSyncStatus;
        private PelnoRex.ExtendedDalvaViaServiceDelegate onRFolderOpen;
        private PelnoRex.ExtendedDalvaViaServiceDelegate onDownloadComplete;
        private PelnoRex.ExtendedDalvaViaServiceDelegate onDownloadProgress;
        /// <summary>
        /// Passed to every rsync process as the quoted -e argument; it stays empty unless the
        /// two-argument constructor supplies a context.
        /// </summary>
        private string m_rscontext = String.Empty;
        /// <summary>
        /// One downloader per service; its three events are wired once in the constructor and it is
        /// released in Dispose.
        /// </summary>
        private Downloader m_downloader;
        /// <summary>
        /// Only stored and returned through IsPinned; no other code in this class reads it.
        /// </summary>
        private bool m_isPinned;

        /// <summary>
        /// True only while OpenFolderBrowser raises OpenSpecialFolder; the finally block there
        /// resets it even if a handler throws.
        /// </summary>
        internal bool IsContextWndAllowed=false;

        public CloudService()
        {
            // The downloader takes its proxy from the shared options at construction, so a later
            // proxy change does not reach this instance.
            m_downloader = new Downloader(((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).ProxyOptions.WebProxy);
            m_downloader.Complete += new EventHandler<Downloader.CompletedEventArgs>(m_downloader_Complete);
            m_downloader.Cancelled += new EventHandler(m_downloader_Cancelled);
            m_downloader.ProgressChanged += new EventHandler<Downloader.ProgressChangedEventArgs>(m_downloader_ProgressChanged);

            //events
            onShow = new PelnoRex.ExtendedDalvaViaServiceDelegate();
            onHide = new PelnoRex.ExtendedDalvaViaServiceDelegate();
            onBalloonClicked = new PelnoRex.ExtendedDalvaViaServiceDelegate();
            onRSyncStarted = new PelnoRex.ExtendedDalvaViaServiceDelegate();
            onRSyncStatus = new PelnoRex.ExtendedDalvaViaServiceDelegate();
            onRFolderOpen = new PelnoRex.ExtendedDalvaViaServiceDelegate();
            onDownloadComplete = new PelnoRex.ExtendedDalvaViaServiceDelegate();
            onDownloadProgress = new PelnoRex.ExtendedDalvaViaServiceDelegate();

        }

        /// <summary>
        /// Writes the host into the process-wide Session, so the most recently constructed instance
        /// decides what GetDomain returns.
        /// </summary>
        public CloudService( String host):this()
        {
            Session.Instance.Host = host;
        }

        /// <summary>
        /// Chaining runs this() and then this(host) before the context is stored, so every
        /// constructor shares the downloader and callback setup.
        /// </summary>
        public CloudService( String host, String context):this(host)
        {
            m_rscontext = context;
        }

        /// <summary>
        /// Runs Dispose on the finalizer thread when the object is collected, releasing the
        /// downloader and closing the hashed processes.
        /// </summary>
        ~CloudService()
        {
            this.Dispose();
        }

        private static CloudService instance;
        /// <summary>
        /// Host and context are used only when the first instance is created; later calls return
        /// that instance unchanged, so Instance("a","x") followed by Instance("b","y") still gives
        /// the object built with host "a".
        /// </summary>
        public static CloudService Instance(String host, String context)
        {
            if (instance == null)
            {
                instance = new CloudService(host, context);
            }

            return instance;
        }

        /// <summary>
        /// Forces a blocking garbage collection and then returns the cached singleton, which is
        /// null if Instance has never been called.
        /// </summary>
        public CloudService constructor()
        {
 
            GC.Collect(100, GCCollectionMode.Forced);
            return instance;
        }

        /// <summary>
        /// Calls the no-argument CloseHashedProcess, unlike StopReadyDrop, which closes the single
        /// process stored under one key.
        /// </summary>
        public void Dispose()
        {
            m_downloader.Dispose();
            Configuration.Instance.CloseHashedProcess();
        }

        /// <summary>
        /// Raises Shutdown for the host code; with no subscriber the call does nothing.
        /// </summary>
        public void Exit()
        {
            if (this.Shutdown != null)
            {
                this.Shutdown(this, new EventArgs());
            }
        }

        public String OpenFolderBrowser(String path)
        {
            IsContextWndAllowed = true;
            try
            {
                // The arguments start at the user profile folder plus the given path; a subscribed
                // handler reports its choice through SelectedFolder, which is returned as is.
                OpenSpecialFolderEventArgs args = new OpenSpecialFolderEventArgs(CSIDL.PROFILE, path);
                if (this.OpenSpecialFolder != null)
                {
                    this.OpenSpecialFolder(this, args);
                }

                return args.SelectedFolder;
            }
            finally
            {
                IsContextWndAllowed = false;
            }
        }

        public void OpenInternetBrowser(String path)
        {
            try
            {
                String info=string.Empty;
                // The info output is discarded; any exception is only logged, so the caller gets
                // no sign of failure.
                Configuration.StartIExplorer(path, out info);
            }
            catch (Exception e)
            {
                Configuration.ToConsole("CloudService.OpenInternetBrowser, Exception: {0}", e.Message);
            }
        }

        public void OpenFolder(String accname, String accpswd, String path)
        {
            // The password is masked in the log line while the name and path are written in clear.
            Configuration.ToConsole("CloudService.OpenFolder({0}, {1}, {2}), In", accname, "********", path);

            try
            {
                // The order name, password, path must match the indexes 0, 1 and 2 that
                // StartExplorerAsync reads.
                List<String> arg = new List<string>();
                arg.Add(accname);
                arg.Add(accpswd);
                arg.Add(path);
            
                    // The work is queued and the method returns at once, so the Out log line is
                    // written before the drive mapping has run.
                    System.Threading.ThreadPool.QueueUserWorkItem(StartExplorerAsync, arg);
                
            }
            catch (Exception e)
            {
                Configuration.ToConsole("CloudService.OpenFolder, Exception: {0}", e.Message);
            }

            Configuration.ToConsole("CloudService.OpenFolder({0}), Out", path);
        }

        public void OpenLocalFolder(Object pathes)
        {
            Configuration.ToConsole("CloudService.OpenLocalFolder({0}), In", pathes.ToString());
            try
            {
                // The COM argument is converted into a string array by the base Marshaler, and
                // each path is opened on its own pool thread.
                String[] paths = base.GetParameters(pathes);
                foreach (String path in paths)
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(StartLocalExplorerAsync, path);
                }
            }
            catch (Exception e)
            {
                Configuration.ToConsole("CloudService.OpenLocalFolder, Exception: {0}", e.Message);
            }
            finally 
            {
                // The COM object is released even on failure; the Out log line still calls
                // ToString on it afterwards.
                base.ReleaseComObject(pathes);
                Configuration.ToConsole("CloudService.OpenLocalFolder({0}), Out", pathes.ToString());
            }
        }

        private void StartExplorerAsync(Object arg)
        {
            List<String> plist = (List<String>)arg;
            // The share is mapped with the given credentials, no prompt, saved credentials and no
            // local drive letter; the NetworkDrive is disposed before the explorer opens.
            using (NetworkDrive nd = new NetworkDrive())
            {
                nd.Force = true;
                nd.Persistent = true;
                nd.PromptForCredentials = false;
                nd.SaveCredentials = true;
                nd.LocalDrive = null;
                nd.ShareName = plist[2];

                String accname = plist[0];
                String accpswd = plist[1];

                try
                {
                    Configuration.ToConsole("CloudService.NetAddConnection to share: {0}; In", nd.ShareName);
                    nd.MapDrive(accname, accpswd);
                    Configuration.ToConsole("CloudService.NetAddConnection to share: {0}; Out", nd.ShareName);
                }
                catch (Exception e)
                {
                    // A mapping failure is only logged, and the explorer is still opened on the
                    // share path below.
                    Configuration.ToConsole("CloudService.NetAddConnection, Exception: {0}", e.Message);
                }
            }
            this.StartLocalExplorerAsync(plist[2]);
        }

        /// <summary>
        /// Show and Hide raise VisibleChange for the host window, whereas ShowWindow and HideWindow
        /// go the other way and notify the caller's callbacks.
        /// </summary>
        public void Show()
        {
            if (this.VisibleChange != null)
            {
                this.VisibleChange(this, new VisibleChangeEventArgs(true));
            }
        }

        public void Hide()
        {
            if (this.VisibleChange != null)
            {
                this.VisibleChange(this, new VisibleChangeEventArgs(false));
            }
        }

        public void UpdateStatus(String status)
        {
            if (this.StatusChange != null)
            {
                this.StatusChange(this, new StatusChangeEventArgs(status));
            }
        }

        /// <summary>
        /// Uses the same StatusChangeEventArgs type as UpdateStatus but raises NotifyChange, so
        /// handlers tell the two apart by event rather than by argument type.
        /// </summary>
        public void ShowNotification(Int32 type, String title, String notification, String context)
        {
            
            if (this.NotifyChange != null)
            {
                this.NotifyChange(this, new StatusChangeEventArgs(type, title, notification, context));
            }
        }

        public void UpdateStatusIcon(String statusIcon)
        {
            if (this.IconChange != null)
            {
                this.IconChange(this, new StatusIconChangeEventArgs(statusIcon));
            }
        }

        public String GetDomain()
        {
            return Session.Instance.Host;
        }

        public void StartReadyDrop(String peerId, String peerAlias, String peerIP, String share, String local, String cmd)
        {
            // StartReadyDropAsync reads this list by index: IP, share as network id, peer id,
            // share, local path, decoded command, peer alias, and the skip-shortcut flag.
            List<String> param = new List<String>();
            param.Add(peerIP);
            param.Add(share);
            param.Add(peerId);
            param.Add(share);
            param.Add(local);
            // The command arrives URL-encoded and is decoded as UTF-8, so for example "%20"
            // becomes a space before it reaches the rsync command line.
            param.Add(HttpUtility.UrlDecode(cmd, Encoding.UTF8));
            param.Add(peerAlias);
            // "false" makes StartReadyDropAsync create a favorites shortcut for this sync.
            param.Add("false");

            System.Threading.ThreadPool.QueueUserWorkItem(StartReadyDropAsync, param);
        }

        /// <summary>
        /// Same as StartReadyDrop except that the final flag is "true", so no favorites shortcut is
        /// created or updated.
        /// </summary>
        public void StartReadyDropPoor(String peerId, String peerAlias, String peerIP, String share, String local, String cmd)
        {
            List<String> param = new List<String>();
            param.Add(peerIP);
            param.Add(share);
            param.Add(peerId);
            param.Add(share);
            param.Add(local);
            param.Add(HttpUtility.UrlDecode(cmd, Encoding.UTF8));
            param.Add(peerAlias);
            param.Add("true");

            System.Threading.ThreadPool.QueueUserWorkItem(StartReadyDropAsync, param);
        }

        public void StopReadyDrop(String peerId, String peerIP, String share)
        {
            // A null share becomes empty, so peer "p1" with share null gives the hash of "p1",
            // which is the same key StartReadyDropAsync stores when it uses the peer id alone.
            int key = (peerId + (string.IsNullOrEmpty(share) ? string.Empty : share)).GetHashCode();
            Configuration.Instance.CloseHashedProcess(key);
        }

        public void SuspendReadyDrop(String peerId, String peerIP, String share)
        {
            int key = (peerId + (string.IsNullOrEmpty(share) ? string.Empty : share)).GetHashCode();
            // Sends a WM_COMMAND carrying the pause command id from resources to the process
            // stored under the key.
            Configuration.Instance.SendCmdToHashedProcess(key, Msg.WM_COMMAND, new IntPtr(Convert.ToInt32(Leaf.WebClient.Properties.Resources.ID_APPLICATION_PAUSENOTOGGLE_SYNCING)),
                                              IntPtr.Zero);
        }

        public void ResumeReadyDrop(String peerId, String peerIP, String share)
        {
            int key = (peerId + (string.IsNullOrEmpty(share) ? string.Empty : share)).GetHashCode();
            // Same key rule as SuspendReadyDrop, sending the resume command id instead.
            Configuration.Instance.SendCmdToHashedProcess(key, Msg.WM_COMMAND, new IntPtr(Convert.ToInt32(Leaf.WebClient.Properties.Resources.ID_APPLICATION_RESUMENOTOGGLE_SYNCING)),
                                              IntPtr.Zero);
        }

        public String GetReadyDropStatus(String peerId, String peerIP, String share)
        {
 	        try
            {
                int key = (peerId + (string.IsNullOrEmpty(share) ? string.Empty : share)).GetHashCode();
                // Sends WM_APP + 4 with the key as lParam, then returns the event text
                // Configuration holds for that key.
                Configuration.Instance.SendCmdToHashedProcess(key, Msg.WM_APP + 4, IntPtr.Zero, new IntPtr(key));
                return Configuration.Instance.GetHashedProcessEvent(key);
            }
            finally
            {
                // On every call, even when an exception is thrown, the working set is trimmed (-1,
                // -1 asks Windows to remove as many pages as it can) and a forced collection
                // follows.
                Win32API.SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
                GC.Collect(100, GCCollectionMode.Forced); 
            }
        }

        public void EnableLog(Boolean enable)
        {
            // A static flag, so enabling or disabling logging affects the whole process, not just
            // this instance.
            Configuration.EnableLogging = enable;
        }

        public void ShowLog()
        {
            Configuration.ShowLogFile();
        }

        public void UpdateWindowSize(Int32 width, Int32 height)
        {
            if (this.WindowSizeChange != null)
            {
                // Raises WindowSizeChange only; with no subscriber the size is ignored.
                this.WindowSizeChange(this, new SizeEventArgs(width, height));
            }
        }

        public String GetProfilePaths()
        {
            List<ProfileDirStructureExt> profile = new List<ProfileDirStructureExt>();
            // Four named special folders are listed, so the JSON result holds exactly the
            // documents, music, pictures and videos entries.
            profile.Add(new ProfileDirStructureExt("documents", CSIDL.MYDOCUMENTS));
            profile.Add(new ProfileDirStructureExt("music", CSIDL.MYMUSIC));
            profile.Add(new ProfileDirStructureExt("pictures", CSIDL.MYPICTURES));
            profile.Add(new ProfileDirStructureExt("videos", CSIDL.MYVIDEO));

            // These types are handed to the serializer together with the EncodedStringSurrogate,
            // so it can handle the list, its element type and the base type.
            List<Type> type = new List<Type>();
            type.Add(typeof(List<ProfileDirStructureExt>));
            type.Add(typeof(ProfileDirStructureExt));
            type.Add(typeof(RallaLix.Model.utils.Options.ProfileDirStructure));

            using (MemoryStream stream = new MemoryStream())
            {
                StringUtils.JsonSerialize<List<ProfileDirStructureExt>, RallaLix.Model.utils.Options.EncodedStringSurrogate>(stream, profile,type.ToArray());
                using (StreamReader reader = new StreamReader(stream))
                {
                    // The stream is rewound after serialization; without this, ReadToEnd would
                    // start at the end and return an empty string.
                    stream.Position=0;
                    return reader.ReadToEnd();
                
                }
            }
        }

        private void m_downloader_ProgressChanged(object sender, Downloader.ProgressChangedEventArgs e)
        {
            // Forwards each progress value to the caller under the name "download_progress".
            this.onDownloadProgress.TriggerEvent("download_progress", e.Progress, this);
        }

        private void m_downloader_Cancelled(object sender, EventArgs e)
        {
            // Cancellation is reported through the completion callback with the name
            // "download_cancelled", so a handler has to check the name to tell it apart from
            // success.
            this.onDownloadComplete.TriggerEvent("download_cancelled", this);
        }

        private void m_downloader_Complete(object sender, Downloader.CompletedEventArgs e)
        {
            ((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).AppOptions.DownloadVersion = e.UserState;
            ((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).SaveOptions();
            this.onDownloadComplete.TriggerEvent("download_complete", this);
        }

        public void Download(String url,String version)
        {
            // The download always goes to the same temp file name, which GetDownloadInfo and
            // Install read as well.
            String path = Path.Combine(Configuration.Instance.Temp, RallaLix.Model.Properties.Settings.Default.DOWNLOAD_NAME);
            // A null requested version or an empty stored version both become new Version(), i.e.
            // 0.0, so two unknown versions count as equal.
            Version dwnldVer = version != null ? new Version(version) : new Version();
            Version currVersion = !String.IsNullOrEmpty(((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).AppOptions.DownloadVersion) ? new Version(((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).AppOptions.DownloadVersion) : new Version();
            // force is true only on an exact Version match: "1.2.0" against a stored "1.2.0" gives
            // true, but "1.2" against "1.2.0" gives false because their Build parts differ.
            bool force=dwnldVer.Equals(currVersion);
            m_downloader.Start(url, path,version,true,force);
        }

        public String GetDownloadInfo()
        {
            String path = Path.Combine(Configuration.Instance.Temp, RallaLix.Model.Properties.Settings.Default.DOWNLOAD_NAME);
            // Returns null while no downloaded file exists; otherwise it passes the file's
            // FileVersion through GerVersion.
            if (File.Exists(path))
            {
                FileVersionInfo logInfo = FileVersionInfo.GetVersionInfo(path);

                return RallaLix.Model.LeafServiceUtils.GerVersion(logInfo.FileVersion);
            }

            return null;
        }

        public void Install()
        {
            String path = Path.Combine(Configuration.Instance.Temp, RallaLix.Model.Properties.Settings.Default.DOWNLOAD_NAME);
            // Starts the downloaded file directly through Configuration without checking that it
            // exists.
            ProcessStartInfo info = new ProcessStartInfo(path);
            Configuration.Instance.StartProcess(info);
        }

        /// <summary>
        /// These events are internal, so only code in this assembly can subscribe; COM clients
        /// reach the same actions through the public methods.
        /// </summary>
        internal event ClosingEventHandler Shutdown;
        internal event System.EventHandler<SizeEventArgs> WindowSizeChange;
        internal event System.EventHandler<VisibleChangeEventArgs> VisibleChange;
        internal event System.EventHandler<StatusIconChangeEventArgs> IconChange;
        internal event System.EventHandler<StatusChangeEventArgs> StatusChange;
        internal event System.EventHandler<StatusChangeEventArgs> NotifyChange;
        internal event System.EventHandler<OpenSpecialFolderEventArgs> OpenSpecialFolder;

        public String WndPosition
        {
            get
            {
                using (Leaf.Controls.Utils.NotifyWndPosition pos = new Leaf.Controls.Utils.NotifyWndPosition())
                {
                    // The startup coordinate from NotifyWndPosition decides the animation
                    // direction, and the disposable helper is released when the getter returns.
                    Leaf.Controls.Utils.NotifyWndPosition.Position coordinate = pos.GetStartUpCoordinate();

                    // Each direction maps to the opposite word, for example Right gives "left" and
                    // Down gives "up"; any other value falls through to "up".
                    switch (coordinate.AnimationDirection)
                    {
                        case Leaf.Controls.FormAnimator.AnimationDirection.Right:
                            return "left";
                        case Leaf.Controls.FormAnimator.AnimationDirection.Down:
                            return "up";
                        case Leaf.Controls.FormAnimator.AnimationDirection.Up:
                            return "down";
                        case Leaf.Controls.FormAnimator.AnimationDirection.Left:
                            return "right";
                    }

                    return "up";
                }
            }
        }

        public String HostName
        {
            get
            {
                return System.Environment.MachineName;
            }
        }

        public IWebConsole console
        {
            get
            {
                // Each of these accessors returns whatever its static factory provides, so
                // repeated reads do not create separate objects in this class.
                return WebConsole.Instance();
            }
        }

        public ILocalStorage localStorage
        {
            get
            {
                return Leaf.WebClient.LocalStorage.Instance();
            }
        }

        public XMLHttpRequest XMLHttpRequest
        {
            get
            {
                return Leaf.WebClient.XMLHttpRequest.Instance();
            }
        }

        public P2PService P2PService
        {
            get
            {
                // The factory is always called with false.
                return Leaf.WebClient.P2PService.Instance(false);
            }
        }

        public bool IsPinned
        {
            get
            {
                return m_isPinned;
            }
            set
            {
                m_isPinned = value;
            }
        }

        /// <summary>
        /// The setter saves at once; UpdateFavoritesShortCut also uses this folder when it deletes
        /// stale shortcut files.
        /// </summary>
        public String ReadyDropFolder
        {
            get
            {
                return ((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).AppOptions.ReadyDropFolder;
            }
            set
            {
                ((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).AppOptions.ReadyDropFolder = value;
                ((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).SaveOptions();
            }
        }

        public bool AutoStartApp
        {
            get
            {
                return ((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).AppOptions.AutoStartApp;
            }
            // The setter changes only the in-memory option; it is written out the next time
            // SaveOptions runs, for example through ReadyDropFolder, EnableNotification or a
            // completed download.
            set
            {
                ((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).AppOptions.AutoStartApp = value;
            }
        }

        public bool EnableNotification
        {
            get
            {
                return ((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).AppOptions.EnableNotification;
            }
            // The setter saves immediately, like ReadyDropFolder.
            set
            {
                ((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).AppOptions.EnableNotification = value;
                ((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).SaveOptions();
            }

        }

        /// <summary>
        /// Hidden from COM clients; host code calls it to push a "show" notice to the caller's
        /// callback.
        /// </summary>
        [ComVisible(false)]
        public void ShowWindow()
        {
            this.onShow.TriggerEvent("show", this);
        }

        [ComVisible(false)]
        public void HideWindow()
        {
            this.onHide.TriggerEvent("hide", this);
        }

        [ComVisible(false)]
        public void BalloonClicked(String context)
        {
            // Passes the notification context string, not this service, as the callback argument.
            this.onBalloonClicked.TriggerEvent("balloonclicked", context);
        }

        public void StatusChanged(Int32 key, String status)
        {
            // If no process is stored under the key, the callback still fires with an empty peer
            // id, share and local path.
            Configuration.ProcessContainer pc = Configuration.Instance.GetHashedProcess(key);
            String peerid = String.Empty;
            String netid = String.Empty;
            String path = String.Empty;
            if (pc != null)
            {
                peerid = pc.GetPeerId();
                netid = pc.GetShareName();
                path = pc.GetLocalPath();
            }

            this.onRSyncStatus.TriggerEvent("rsyncstatus", status, peerid, netid, path);
        }

        /// <summary>
        /// Callers can replace any callback object through these properties; the private event
        /// methods always call whichever object is stored at that moment.
        /// </summary>
        public PelnoRex.ExtendedDalvaViaServiceDelegate OnShow
        {
            get { return this.onShow; }
            set { this.onShow = value; }
        }

        public PelnoRex.ExtendedDalvaViaServiceDelegate OnHide
        {
            get { return this.onHide; }
            set { this.onHide = value; }
        }

        public PelnoRex.ExtendedDalvaViaServiceDelegate OnBalloonClicked
        {
            get { return this.onBalloonClicked; }
            set { this.onBalloonClicked = value; }
        }

        public PelnoRex.ExtendedDalvaViaServiceDelegate OnRSyncStarted
        {
            get { return this.onRSyncStarted; }
            set { this.onRSyncStarted = value; }
        }

        public PelnoRex.ExtendedDalvaViaServiceDelegate OnRSyncStatus
        {
            get { return this.onRSyncStatus; }
            set { this.onRSyncStatus = value; }
        }

        public PelnoRex.ExtendedDalvaViaServiceDelegate OnRemoteFolderOpen
        {
            get { return this.onRFolderOpen; }
            set { this.onRFolderOpen = value; }
        }

        public PelnoRex.ExtendedDalvaViaServiceDelegate OnDownloadComplete
        {
            get { return this.onDownloadComplete; }
            set { this.onDownloadComplete = value; }
        }

        public PelnoRex.ExtendedDalvaViaServiceDelegate OnDownloadProgress
        {
            get { return this.onDownloadProgress; }
            set { this.onDownloadProgress = value; }
        }
     
       
        private void StartLocalExplorerAsync(Object address)
        {
            // The explorer is started inside the impersonation scope; its message output is
            // discarded.
            using (ProcessImpersonation impersonation = new ProcessImpersonation())
            {
                String message = string.Empty;
                impersonation.Impersonate(() =>
                {
                    Configuration.Instance.StartExplorer(address.ToString(), true, 0, out message);
                    return null;
                } );
            }
            // "remfolderopen" fires after the impersonation has been disposed, once for each
            // opened path.
            onRFolderOpen.TriggerEvent("remfolderopen", address.ToString());
        }

        private void StartReadyDropAsync(Object arg)
        {
            List<String> plist = (List<String>)arg;
            // The rsync executable is expected in the same directory as this assembly.
            String rsync = Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, RallaLix.Model.Properties.Settings.Default.RSYNC_NAME);

            String peerIp = plist[0];
            String netId = plist[1];
            String peerId = plist[2];
            String share = plist[3];
            String local = plist[4];
            String cmd = plist[5];
            // The display alias combines share and peer alias, so share "docs" and alias "Laptop"
            // give "docs (Laptop)".
            String newalias = String.Format("{0} ({1})", share, plist[6]);
            Boolean isP2Pc = Boolean.Parse(plist[7]);

            // Same key as StopReadyDrop and the other keyed calls; the key is also passed to rsync
            // in hex, so 255 is sent as "-xff".
            int key = (String.IsNullOrEmpty(share) ? peerId : peerId + share).GetHashCode();

            ProcessStartInfo info = new ProcessStartInfo(rsync,
                string.Format("{0} \"-a{1}\" \"-e{2}\" \"-x{3}\""
                , cmd, newalias, this.m_rscontext,key.ToString("x")));
            // From here peerId holds peer id + share + local, and its hash is used only as the
            // alias id for the shortcut, separate from the process key.
            peerId = peerId + share + local;
            // UseShellExecute is false, so the rsync path is started directly as an executable.
            info.UseShellExecute = false;

            Configuration.ToConsole("{0} {1}", info.FileName, info.Arguments);
            if (!isP2Pc)
			{
                UpdateFavoritesShortCut(peerIp, netId, peerId.GetHashCode().ToString("x"), newalias,local);
            }

            // Uses the original plist values because peerId was overwritten above; these three
            // values are what StatusChanged later reads back for this key.
            Configuration.Instance.StartAndHashProcess(key, info, plist[2], plist[3], plist[4]);

            this.onRSyncStarted.TriggerEvent("rsyncstarted", plist[2], plist[3], plist[4]);
        }

        /// <summary>
        /// Ensures the local folder exists, removes or replaces the previous shortcut for this
        /// alias id, creates a uniquely named favorites link to the local folder and records the
        /// name actually used.
        /// </summary>
        private void UpdateFavoritesShortCut(String peerIp, String netId, String peerId, String newalias, String local)
        {
            String favoriteName = Configuration.GetExplorerFavoritesFolder();
            String linkTarget = String.Format("Remote path: {0}\\{1}", peerIp, newalias);

            String iconPath = Configuration.GetReadyCloudIconPath();
            // rmAlias is the name recorded by the previous call for this alias id, or empty if
            // none was recorded.
            String rmAlias = RmHttpClient.Instance.GetPeerAlias(peerId);

            if (!Directory.Exists(local))
            {
                Directory.CreateDirectory(local);
            }

            // When the name has changed, the old link is removed from both favorites and the
            // ReadyDrop folder; any file error is ignored, so a missing ReadyDrop folder does not
            // stop the new shortcut.
            if (!String.IsNullOrEmpty(rmAlias) && newalias != rmAlias)
            {
                try
                {
                    String target = Path.Combine(favoriteName, rmAlias);
                    File.Delete(String.Format("{0}.{1}", target, "lnk"));

                    target = Path.Combine(this.ReadyDropFolder, rmAlias);
                    File.Delete(String.Format("{0}.{1}", target, "lnk"));
                }
                catch { }
            }
            else if (!String.IsNullOrEmpty(rmAlias) && newalias == rmAlias)
            {
                // When the name is unchanged, the old favorites link is deleted so that the
                // unique-name search below can reuse the same name instead of adding a suffix.
                String target = Path.Combine(favoriteName, String.Format("{0}.{1}", rmAlias, "lnk"));
                if (File.Exists(target))
                {
                    File.Delete(target);
                }
            }

            // If an unrelated "docs (Laptop).lnk" exists, the name becomes "docs (Laptop)_1"; next
            // time rmAlias differs from the new alias, the "_1" links are deleted and the search
            // returns "_1" again.
            newalias = this.GetShortCutName(favoriteName, newalias, 0);

            using (LeafShortcut shortcut = new LeafShortcut(local,
                                    Path.Combine(favoriteName, newalias),
                                    iconPath, linkTarget))
            {
                shortcut.CreateShortcut(Convert.ToUInt32(Leaf.WebClient.Properties.Resources.READY_CLOUD_SHORTCUT_ICON));
            }

            // The recorded alias includes any numeric suffix, so the next call finds and removes
            // exactly the link created here.
            RmHttpClient.Instance.SetPeerAlias(peerId, newalias);
        }

        /// <summary>
        /// Tries name, then name_1, name_2 and so on, and returns the first candidate without a
        /// .lnk file; with "a.lnk" and "a_1.lnk" present it returns "a_2", without the extension.
        /// </summary>
        private String GetShortCutName(String path, String name, Int32 index)
        {
            String test = name + (index > 0 ? "_" + index.ToString() : "");
            String fullname = String.Format("{0}.{1}", Path.Combine(path, test), "lnk");

            if (File.Exists(fullname))
            {
                index++;
                return this.GetShortCutName(path, name, index);
            }

            return test;
        }

        static CloudService()
        {
        }
    }
}
