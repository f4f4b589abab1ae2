#pragma warning disable 1591

namespace Leaf.WebClient.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Leaf.WebClient.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string ID_APPLICATION_PAUSENOTOGGLE_SYNCING {
            get {
                return ResourceManager.GetString("ID_APPLICATION_PAUSENOTOGGLE_SYNCING", resourceCulture);
            }
        }
        
        internal static string ID_APPLICATION_RESUMENOTOGGLE_SYNCING {
            get {
                return ResourceManager.GetString("ID_APPLICATION_RESUMENOTOGGLE_SYNCING", resourceCulture);
            }
        }
        
        internal static string READY_CLOUD_SHORTCUT_ICON {
            get {
                return ResourceManager.GetString("READY_CLOUD_SHORTCUT_ICON", resourceCulture);
            }
        }
        
        internal static string SYSTEM_TRAY_BALLOON_TIMEOUT {
            get {
                return ResourceManager.GetString("SYSTEM_TRAY_BALLOON_TIMEOUT", resourceCulture);
            }
        }
    }
}
