/*
 * Defines typed, read-only application settings. Each property looks up its value by name in the
 * ApplicationSettingsBase store and falls back to the value in its DefaultSettingValue attribute
 * when configuration does not override it. All access goes through the one synchronized Default
 * instance.
 */
namespace Leaf.Controls.Properties {
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
  internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
    
    /// <summary>
    /// ApplicationSettingsBase.Synchronized wraps the instance so its indexer can be used from
    /// several threads.
    /// </summary>
    private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
    
    public static Settings Default {
      get {
        return defaultInstance;
      }
    }
    
    /// <summary>
    /// Default 10000. The stored value is unboxed straight to ulong, so the setting must be typed
    /// as ulong or the getter throws InvalidCastException.
    /// </summary>
    [global::System.Configuration.ApplicationScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("10000")]
    public ulong TOAST_TIMEOUT {
      get {
        return ((ulong)(this["TOAST_TIMEOUT"]));
      }
    }
    
    [global::System.Configuration.ApplicationScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("500")]
    public int TOAST_DURATION {
      get {
        return ((int)(this["TOAST_DURATION"]));
      }
    }
    
    /// <summary>
    /// Default 2; unboxed to int like TOAST_DURATION above.
    /// </summary>
    [global::System.Configuration.ApplicationScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("2")]
    public int VISIBLE_ROW_COUNT {
      get {
        return ((int)(this["VISIBLE_ROW_COUNT"]));
      }
    }
    
    /// <summary>
    /// Both handlers are empty; no setting change or save is intercepted here.
    /// </summary>
    private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
    }
    
    private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
    }
  }
}
