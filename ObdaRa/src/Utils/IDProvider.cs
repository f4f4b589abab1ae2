/*
 * Holds fixed identifier and share-name strings as static read-only properties on abstract
 * classes, which are used only through their static members. The plugin identifier is the
 * exception, since its value comes from application settings.
 */
namespace ObdaRa.Utils
{
    /// <summary>
    /// Часто используемые идентификаторы
    /// </summary>
	public abstract class DEFAULTID
	{
        public static string DefMember => "NoMembers";
        public static string File =>"File";
        public static string XBox =>"XBox";
		public static string WMedia => "WMedia";
    }
    //------------------------------------------------//
    //------------------------------------------------//
    //------------------------------------------------//
    public abstract class DEFAULTSHARENAME
    {
        public static string XBox =>"Xbox_ZalnoRix";
        public static string VPN =>"VPN_ZalnoRix";
    }
    //------------------------------------------------//
    //------------------------------------------------//
    //------------------------------------------------//

    public abstract class PLUGINID
    {
        /// <summary>
        /// The expression-bodied getter reads the setting on each access, so this value follows the
        /// setting rather than staying fixed like the literals above.
        /// </summary>
        public static string IM => NorvaLor.Properties.Settings.Default.IM_PLUGIN;
    }

}
