#pragma warning disable 1591

namespace RallaLix.Model.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public Settings() {
        }
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-autologin")]
        public string AutoLoginCmd {
            get {
                return ((string)(this["AutoLoginCmd"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-noautologin")]
        public string NoAutoLoginCmd {
            get {
                return ((string)(this["NoAutoLoginCmd"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-silent")]
        public string SilentModeCmd {
            get {
                return ((string)(this["SilentModeCmd"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-restart")]
        public string RestartCmdFlag {
            get {
                return ((string)(this["RestartCmdFlag"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("exit")]
        public string ExitLeaf {
            get {
                return ((string)(this["ExitLeaf"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("start")]
        public string StartLeaf {
            get {
                return ((string)(this["StartLeaf"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("getpeers")]
        public string GetPeers {
            get {
                return ((string)(this["GetPeers"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("openurl")]
        public string OpenURL {
            get {
                return ((string)(this["OpenURL"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("silent")]
        public string SilentMode {
            get {
                return ((string)(this["SilentMode"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("username")]
        public string UserName {
            get {
                return ((string)(this["UserName"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("password")]
        public string Password {
            get {
                return ((string)(this["Password"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Global\\DalvaViaRemote")]
        public string GLOBAL_MUTEX_ID {
            get {
                return ((string)(this["GLOBAL_MUTEX_ID"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Local\\DalvaViaCloud")]
        public string LOCAL_MUTEX_ID {
            get {
                return ((string)(this["LOCAL_MUTEX_ID"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DalvaViaRemote")]
        public string AGENT_NAME_WOEXT {
            get {
                return ((string)(this["AGENT_NAME_WOEXT"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Leaf.WebClient")]
        public string CLOUD_CLIENT_NAME_WOEXT {
            get {
                return ((string)(this["CLOUD_CLIENT_NAME_WOEXT"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("RemoteOptions.xml")]
        public string APP_OPTIONS {
            get {
                return ((string)(this["APP_OPTIONS"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("CloudOptions.xml")]
        public string APP_CLOUD_OPTIONS {
            get {
                return ((string)(this["APP_CLOUD_OPTIONS"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("hstorage.lfn")]
        public string PERSISTENT_STORAGE_NAME {
            get {
                return ((string)(this["PERSISTENT_STORAGE_NAME"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DalvaViaRemoteSetup.exe")]
        public string DOWNLOAD_NAME {
            get {
                return ((string)(this["DOWNLOAD_NAME"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ReadySync.exe")]
        public string RSYNC_NAME {
            get {
                return ((string)(this["RSYNC_NAME"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ReadySync")]
        public string RSYNC_NAME_WOEXT {
            get {
                return ((string)(this["RSYNC_NAME_WOEXT"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("rsync")]
        public string RSYNC_NAME_WOEXT2 {
            get {
                return ((string)(this["RSYNC_NAME_WOEXT2"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DalvaViaService")]
        public string SERVICE_NAME {
            get {
                return ((string)(this["SERVICE_NAME"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("NPF")]
        public string NPF_SERVICE_NAME {
            get {
                return ((string)(this["NPF_SERVICE_NAME"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("NetGroup Packet Filter Driver")]
        public string NPF_DESCRIPTION {
            get {
                return ((string)(this["NPF_DESCRIPTION"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("\\drivers\\npf.sys")]
        public string NPF_SUBPATH {
            get {
                return ((string)(this["NPF_SUBPATH"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("certutil.exe")]
        public string FFCERTUTIL {
            get {
                return ((string)(this["FFCERTUTIL"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("calmetro")]
        public string ADAPTER_ID {
            get {
                return ((string)(this["ADAPTER_ID"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://site.vendor.example/remote")]
        public string LINK_MAIN_APP {
            get {
                return ((string)(this["LINK_MAIN_APP"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("6888")]
        public uint DEF_PORT {
            get {
                return ((uint)(this["DEF_PORT"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("65535")]
        public uint ATTEMPT_COUNT {
            get {
                return ((uint)(this["ATTEMPT_COUNT"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public uint READY_CLOUD_SHORTCUT_ICON {
            get {
                return ((uint)(this["READY_CLOUD_SHORTCUT_ICON"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int THREAD_SLEEP_10 {
            get {
                return ((int)(this["THREAD_SLEEP_10"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int THREAD_SLEEP_100 {
            get {
                return ((int)(this["THREAD_SLEEP_100"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5000")]
        public int THREAD_SLEEP_5000 {
            get {
                return ((int)(this["THREAD_SLEEP_5000"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10000")]
        public int THREAD_SLEEP_10000 {
            get {
                return ((int)(this["THREAD_SLEEP_10000"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int NOTIFYICON_INTERVAL {
            get {
                return ((int)(this["NOTIFYICON_INTERVAL"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10000")]
        public decimal DB_SIZE_RESTRICTION {
            get {
                return ((decimal)(this["DB_SIZE_RESTRICTION"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16, 16")]
        public global::System.Drawing.Size LOGGEDIN_ICON_16 {
            get {
                return ((global::System.Drawing.Size)(this["LOGGEDIN_ICON_16"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16, 16")]
        public global::System.Drawing.Size UNLOGGEDIN_ICON_16 {
            get {
                return ((global::System.Drawing.Size)(this["UNLOGGEDIN_ICON_16"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16, 16")]
        public global::System.Drawing.Size WARNING_ICON_16 {
            get {
                return ((global::System.Drawing.Size)(this["WARNING_ICON_16"]));
            }
        }
    }
}
