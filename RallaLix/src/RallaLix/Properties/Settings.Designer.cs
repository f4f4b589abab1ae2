#pragma warning disable 1591

namespace RallaLix.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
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
        [global::System.Configuration.DefaultSettingValueAttribute("calmetro")]
        public string ADAPTER_ID {
            get {
                return ((string)(this["ADAPTER_ID"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5000")]
        public double WORKING_THREAD_LIFETIME {
            get {
                return ((double)(this["WORKING_THREAD_LIFETIME"]));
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
        [global::System.Configuration.DefaultSettingValueAttribute("Add PC to DalvaVia Network")]
        public string ADD_USER_TONETWORK_MENU {
            get {
                return ((string)(this["ADD_USER_TONETWORK_MENU"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("S&tart a&utomatically when s&tarting Windows")]
        public string AUTORUN_MENU {
            get {
                return ((string)(this["AUTORUN_MENU"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("L&og In")]
        public string LOGIN_MENU {
            get {
                return ((string)(this["LOGIN_MENU"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("L&og Out")]
        public string LOGOUT_MENU {
            get {
                return ((string)(this["LOGOUT_MENU"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("P&roperties")]
        public string PROPERTIES_MENU {
            get {
                return ((string)(this["PROPERTIES_MENU"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("V&iew P&rofile")]
        public string VIEW_PROFILE_MENU {
            get {
                return ((string)(this["VIEW_PROFILE_MENU"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("E&xit")]
        public string EXIT_MENU {
            get {
                return ((string)(this["EXIT_MENU"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("A&bout")]
        public string ABOUT_MENU {
            get {
                return ((string)(this["ABOUT_MENU"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Create N&etwork")]
        public string CREATE_NETWORK_MENU {
            get {
                return ((string)(this["CREATE_NETWORK_MENU"]));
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
        [global::System.Configuration.DefaultSettingValueAttribute("20000")]
        public int EXPLORER_WAITSTART_TIMEOUT {
            get {
                return ((int)(this["EXPLORER_WAITSTART_TIMEOUT"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int RESTART_COUNT {
            get {
                return ((int)(this["RESTART_COUNT"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public uint READY_DROP_SHORTCUT_ICON {
            get {
                return ((uint)(this["READY_DROP_SHORTCUT_ICON"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3000")]
        public int SYSTEM_TRAY_BALLOON_TIMEOUT {
            get {
                return ((int)(this["SYSTEM_TRAY_BALLOON_TIMEOUT"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://accounts.vendor.example/public/entry")]
        public string LINK_FORGOT_PASSWORD {
            get {
                return ((string)(this["LINK_FORGOT_PASSWORD"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://portal.vendor.example/")]
        public string LINK_VIEW_PROFILE {
            get {
                return ((string)(this["LINK_VIEW_PROFILE"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
		[global::System.Configuration.DefaultSettingValueAttribute("http://site.vendor.example/download/remote/{0}/DalvaViaRemoteUpgrade.exe")]
        public string LINK_UPGRADE_APP {
            get {
                return ((string)(this["LINK_UPGRADE_APP"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://site.vendor.example/download/remote/{0}/DalvaViaRemoteSetup.exe")]
        public string LINK_UPDATE_APP {
            get {
                return ((string)(this["LINK_UPDATE_APP"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://site.vendor.example/download/remote/win_version.xml")]
        public string LINK_VERSION_APP {
            get {
                return ((string)(this["LINK_VERSION_APP"]));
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
		[global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://accounts.vendor.example/client/terms.html")]
        public string LINK_REGISTRATION_TERMS {
            get {
                return ((string)(this["LINK_REGISTRATION_TERMS"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("events.vendor.example")]
        public string PARAM_EVENT_HOST {
            get {
                return ((string)(this["PARAM_EVENT_HOST"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("443")]
        public uint PARAM_EVENT_PORT {
            get {
                return ((uint)(this["PARAM_EVENT_PORT"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("broker.vendor.example")]
        public string PARAM_PEER_HOST {
            get {
                return ((string)(this["PARAM_PEER_HOST"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("443")]
        public uint PARAM_PEER_PORT {
            get {
                return ((uint)(this["PARAM_PEER_PORT"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://config.vendor.example/peernetwork/services/CalmeTroConfigWebService")]
        public string CONFIG_SERVER {
            get {
                return ((string)(this["CONFIG_SERVER"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("notify.vendor.example")]
        public string PARAM_NOTIFICATION_HOST {
            get {
                return ((string)(this["PARAM_NOTIFICATION_HOST"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("443")]
        public uint PARAM_NOTIFICATION_PORT {
            get {
                return ((uint)(this["PARAM_NOTIFICATION_PORT"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("options.config")]
        public string P2P_OPTIONS_CONFIG {
            get {
                return ((string)(this["P2P_OPTIONS_CONFIG"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("application/x-www-form-urlencoded; charset=UTF-8")]
        public string FORGOT_ACC_POST_CONTENT_TYPE {
            get {
                return ((string)(this["FORGOT_ACC_POST_CONTENT_TYPE"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("<request moniker=\"/root\" method=\"recoveruserpassword\"><body type=\"recoverUserP" +
			"asswordRequest\"><Name>{0}</Name></body></request>")]
        public string FORGOT_PSWD_PAYLOAD {
            get {
                return ((string)(this["FORGOT_PSWD_PAYLOAD"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("<request moniker=\"/root\" method=\"recoveuserid\"><body type=\"recoverUserIdReq" +
			"uest\"><Email_Address>{0}</Email_Address></body></request>")]
        public string FORGOT_USERNAME_PAYLOAD {
            get {
                return ((string)(this["FORGOT_USERNAME_PAYLOAD"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("32771")]
        public uint ID_APPLICATION_PAUSESYNCING {
            get {
                return ((uint)(this["ID_APPLICATION_PAUSESYNCING"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("32780")]
        public uint ID_APPLICATION_PAUSENOTOGGLE_SYNCING {
            get {
                return ((uint)(this["ID_APPLICATION_PAUSENOTOGGLE_SYNCING"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("32781")]
        public uint ID_APPLICATION_RESUMENOTOGGLE_SYNCING {
            get {
                return ((uint)(this["ID_APPLICATION_RESUMENOTOGGLE_SYNCING"]));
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
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}

#pragma warning restore 1591
