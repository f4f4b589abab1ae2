#pragma warning disable 1591

namespace NorvaLor.Properties {
    
    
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
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENABLE_CONSOLE {
            get {
                return ((bool)(this["ENABLE_CONSOLE"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public uint LOG_LEVEL {
            get {
                return ((uint)(this["LOG_LEVEL"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CONFIG_SERVER {
            get {
                return ((string)(this["CONFIG_SERVER"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("p2p.xml")]
        public string P2P {
            get {
                return ((string)(this["P2P"]));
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
        
        public string BTNBACK { get { return Resources.BTNBACK; } }
        public string BTNFINISH { get { return Resources.BTNFINISH; } }
        public string BTNNEXT { get { return Resources.BTNNEXT; } }
        public string COLON { get { return Resources.COLON; } }
        public string CONNECTION_ERROR_CAPTION { get { return Resources.CONNECTION_ERROR_CAPTION; } }
        public string DEFAULT_CAPTION { get { return Resources.DEFAULT_CAPTION; } }
        public string ERR_PASSWORDS { get { return Resources.ERR_PASSWORDS; } }
        public string ERR_TB_EMAIL { get { return Resources.ERR_TB_EMAIL; } }
        public string ERR_TB_FIRSTNAME { get { return Resources.ERR_TB_FIRSTNAME; } }
        public string ERR_TB_LASTNAME { get { return Resources.ERR_TB_LASTNAME; } }
        public string ERR_TB_PASSWORD { get { return Resources.ERR_TB_PASSWORD; } }
        public string ERR_TB_REENTERPASSWORD { get { return Resources.ERR_TB_REENTERPASSWORD; } }
        public string ERR_TB_USERNAME { get { return Resources.ERR_TB_USERNAME; } }
        public string IM_PLUGIN { get { return Resources.IM_PLUGIN; } }
        public string MSGBOX_CAPTION_VALIDATE { get { return Resources.MSGBOX_CAPTION_VALIDATE; } }
        public string NET_CONNECTION_ERROR { get { return Resources.NET_CONNECTION_ERROR; } }
        public string REGISTRATION_COMPLETE_TEXT { get { return Resources.REGISTRATION_COMPLETE_TEXT; } }
        public string REGISTRATION_CONNECTERROR_TEXT { get { return Resources.REGISTRATION_CONNECTERROR_TEXT; } }
        public string REGISTRATION_ERROR_MESSAGE { get { return Resources.REGISTRATION_ERROR_MESSAGE; } }
        public string REGISTRATION_ERROR_TEXT { get { return Resources.REGISTRATION_ERROR_TEXT; } }
        public string REGISTRATION_WINDOW_EMAIL { get { return Resources.REGISTRATION_WINDOW_EMAIL; } }
        public string REGISTRATION_WINDOW_EMAIL_EXPLANATION { get { return Resources.REGISTRATION_WINDOW_EMAIL_EXPLANATION; } }
        public string REGISTRATION_WINDOW_ERR_EMAIL_FORMAT { get { return Resources.REGISTRATION_WINDOW_ERR_EMAIL_FORMAT; } }
        public string REGISTRATION_WINDOW_ERR_PASSWORD_FORMAT { get { return Resources.REGISTRATION_WINDOW_ERR_PASSWORD_FORMAT; } }
        public string REGISTRATION_WINDOW_ERR_USER_FORMAT { get { return Resources.REGISTRATION_WINDOW_ERR_USER_FORMAT; } }
        public string REGISTRATION_WINDOW_EXPLAIN_FORMAT_USERID { get { return Resources.REGISTRATION_WINDOW_EXPLAIN_FORMAT_USERID; } }
        public string REGISTRATION_WINDOW_FIRST_NAME { get { return Resources.REGISTRATION_WINDOW_FIRST_NAME; } }
        public string REGISTRATION_WINDOW_LAST_NAME { get { return Resources.REGISTRATION_WINDOW_LAST_NAME; } }
        public string REGISTRATION_WINDOW_PASSWORD { get { return Resources.REGISTRATION_WINDOW_PASSWORD; } }
        public string REGISTRATION_WINDOW_PASSWORD_EXPLANATION { get { return Resources.REGISTRATION_WINDOW_PASSWORD_EXPLANATION; } }
        public string REGISTRATION_WINDOW_REGISTERING { get { return Resources.REGISTRATION_WINDOW_REGISTERING; } }
        public string REGISTRATION_WINDOW_REGISTERING_USER_PRGRS { get { return Resources.REGISTRATION_WINDOW_REGISTERING_USER_PRGRS; } }
        public string REGISTRATION_WINDOW_REGISTRATION { get { return Resources.REGISTRATION_WINDOW_REGISTRATION; } }
        public string REGISTRATION_WINDOW_REPSWD { get { return Resources.REGISTRATION_WINDOW_REPSWD; } }
        public string REGISTRATION_WINDOW_USERID { get { return Resources.REGISTRATION_WINDOW_USERID; } }
        public string REGISTRATION_WINDOW_USERNAME { get { return Resources.REGISTRATION_WINDOW_USERNAME; } }
    }
}

#pragma warning restore 1591
