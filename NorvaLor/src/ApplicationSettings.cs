/*
 * Fixed application settings exposed as static read-only properties on an abstract class, so
 * callers read them by class name without an instance; each getter returns a constant.
 */
namespace NorvaLor
{
    public abstract class ApplicationSettings
    {
        static public string AppName { get { return "DalvaViaRemote.exe"; } }
        static public string AppAlias { get { return ""; } }
        /// <summary>
        /// Must stay in step with AppName, minus ".exe".
        /// </summary>
        static public string AppNameWOExt { get { return "DalvaViaRemote"; } }
        static public string AppDescription { get { return "DalvaVia Remote"; } }
        static public string AutoRun { get { return "DalvaVia Remote"; } }

        /// <summary>
        /// Verbatim registry subkey paths with no hive prefix; the hive is picked by the caller.
        /// </summary>
        static public string SubKey1 { get { return @"SOFTWARE\ZENTAVEL\DalvaVia Remote"; } }
        static public string SubKey2 { get { return @"Software\Microsoft\Windows\CurrentVersion"; } }

        static public string PathAppendix { get { return @"Remote\bin"; } }

        static public string ShortCutExtension { get { return "lfnt"; } }

        static public bool IsReadyDropSupported { get { return true; } }
    }
}
