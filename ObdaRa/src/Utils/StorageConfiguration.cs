/*
 * Holds the per-user settings and a Configuration subclass that prepares the local database when
 * it is built. Init first makes sure the database file exists in the application data folder,
 * copying it from the install folder if needed, and only then starts DBConnection on that path.
 * The static Initialize methods create the shared instance once, and Instance casts it back to
 * this type. Helper methods convert between raw and "fb_"-prefixed user ids, split a ';'-separated
 * name, and open Explorer. Dispose releases the base configuration first and then the database
 * connection.
 */
#region

using System;
using System.Diagnostics;
using System.IO;
using RallaLix.Model.utils;

#endregion

namespace ObdaRa.Utils
{
    /// <summary>
    ///                        This is the User Setting class
    /// </summary>
    public class UserSettings
    {
        public string FullName
        {
            // Joins the two names with a space even when one is empty, so FirstName "Ann" with an
            // empty LastName gives "Ann ".
            get { return string.Format("{0} {1}", FirstName, LastName); }
        }

        public string Name = string.Empty;
        public string Password = string.Empty;
        public string FirstName = string.Empty;
        public string LastName = string.Empty;
        public string Email = string.Empty;
        public string LocalUserSettings = string.Empty;
        public string Ip = string.Empty;
        public string Alias = string.Empty;
    }

    public class DalvaViaConfiguration : Configuration
    {
        private const string dbName = "hstorage.lfn";
        private UserSettings userSettings;
        string fbPrefix = "fb_";
        protected DalvaViaConfiguration(bool addappdata)
            : base(addappdata)
        {
            Init(addappdata);
        }

        protected DalvaViaConfiguration(bool isWritable, bool addappdata, string appName, string appDataDir, string logName)
            : base(isWritable, addappdata, appName, appDataDir, logName)
        {
            Init(addappdata);
        }

        protected void Init(bool addappdata)
        {
            userSettings = new UserSettings();
            // Must run before DBConnection.Initialize, which opens the file at the same
            // application data path.
            MoveDb(ApplicationData);
            Configuration.ToConsole( "Initialize DB, Path: {0}", Path.Combine(ApplicationData, dbName));
            DBConnection.Initialize(Path.Combine(ApplicationData, dbName));
        }

        ~DalvaViaConfiguration()
        {
            Dispose();
        }

        public static void Initialize(bool addappdata)
        {
            // Only the first call builds the instance; any later call, with any argument, leaves
            // it unchanged.
            if (instance == null)
                instance = new DalvaViaConfiguration(addappdata);
        }

        public static new void Initialize(bool isWritable, bool addappdata, string appName, string appDataDir, string logName)
        {
            if (instance == null)
                instance = new DalvaViaConfiguration(isWritable, addappdata, appName, appDataDir, logName);
        }

        public static new DalvaViaConfiguration Instance
        {
            // The "as" cast gives null if the shared instance was created as a different
            // Configuration type.
            get { return instance as DalvaViaConfiguration; }
        }

        #region Get User Setting

        public UserSettings UserSettings
        {
            get { return userSettings; }
        }

        #endregion

        public string DefaultFBNetworkName
        {
            get { return "Facebook friends"; }
        }

        public string GetLeafUserId(string fbuserId)
        {
            // Adds the prefix to the id, for example "123" becomes "fb_123".
            return string.Format("{0}{1}", fbPrefix, fbuserId);
        }

        public bool CompareUserId(string fbuserId, string leafuserId)
        {
            // Replace removes every occurrence of the prefix, so "fb_123" matches "123".
            return leafuserId.Replace(fbPrefix, "") == fbuserId;
        }

        public string GetFBUserId(string leafuserId)
        {
            return leafuserId.Replace(fbPrefix, "");
        }

        public string[] SpliteName(string name, string userId)
        {
            string[] splitedName;
            try
            {
                // Pieces beyond the second are added to the second one with no separator, so
                // "Ann;Lee;Smith" gives "Ann", "LeeSmith", "Smith" and the array keeps three
                // items. A single piece "Ann" with userId "7" gives "Ann", "LName_7".
                splitedName = name.Split(';');
                if (splitedName.Length == 0)
                {
                    splitedName = new[] {string.Format("FName_{0}", userId), string.Format("LName_{0}", userId)};
                }
                else if (splitedName.Length == 1)
                {
                    splitedName = new[] {splitedName[0], string.Format("LName_{0}", userId)};
                }
                else if (splitedName.Length > 2)
                {
                    for (int i = 2; i < splitedName.Length; i++)
                        splitedName[1] = splitedName[1] + splitedName[i];
                }
            }
            catch (Exception)
            {
                // A null name makes Split throw, and this fallback returns "FName_" plus userId
                // and "LName_" plus userId.
                splitedName = new[] {string.Format("FName_{0}", userId), string.Format("LName_{0}", userId)};
            }

            return splitedName;
        }

        public override bool StartExplorer(string uri, bool useOpenProc, int WaitForInputIdleMSec, out string message)
        {
            Configuration.ToConsole("StartExplorer In...");
            try
            {
                message = string.Empty;
                if (useOpenProc)
                {
                    Configuration.ToConsole("StartExplorer using win32API In...");
                    // With useOpenProc, the code first tries to open the folder with the item
                    // selected. If that fails, it tries CreateProcessAsUser from the Windows
                    // folder. If both fail, it falls through to starting Explorer with a plain
                    // process below.
                    if (!Win32API.SHOpenFolderAndSelectItems(uri, 0))
                    {
                        if (
                            Win32API.CreateProcessAsUser("explorer", Configuration.GetSpecialFolderPath(CSIDL.WINDOWS), uri, out message, WaitForInputIdleMSec))
                        {
                            Configuration.ToConsole("StartExplorer using win32API Out...");
                            return true;
                        }
                    }
                    else
                        return true;
                }

                var psi = new ProcessStartInfo("explorer");
                psi.Arguments = uri;
                Console.WriteLine(psi.Arguments);

                

                // On Windows version 6 and later, Explorer is started with the "runas" verb, which
                // requires UseShellExecute to be true.
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    psi.Verb = "runas";
                }

                psi.WindowStyle = ProcessWindowStyle.Normal;
                psi.UseShellExecute = true;
                var pro = new Process();
                pro.StartInfo = psi;
                pro.Start();
                Configuration.ToConsole("StartExplorer Out...");
                return true;
            }
            catch (Exception e)
            {
                // Any exception is turned into a false result, and its text is passed back in
                // message.
                message = e.Message;
                Configuration.ToConsole(e.Message);
                return false;
            }
        }

        public bool StartExplorer(string uri, out string message)
        {
            // Always uses the Win32 path first and waits 0 milliseconds.
            return StartExplorer(uri, true,0, out message);
        }

        public bool StartExplorer(string uri, int WaitForInputIdleMSec, out string message)
        {
            return StartExplorer(uri, true,WaitForInputIdleMSec, out message);
        }

        #region IDisposable Members

        public override void Dispose()
        {
            // The base configuration is disposed before the database connection.
            base.Dispose();
            if (DBConnection.Instance != null)
                DBConnection.Instance.Dispose();
        }

        #endregion

        void MoveDb(string newDblocation)
        {
            // Copies the database from the install folder only when it is missing, so an existing
            // copy is never overwritten.
            if (!File.Exists(Path.Combine(newDblocation, dbName)))
            {
                File.Copy(Path.Combine(InstallDir, dbName), Path.Combine(newDblocation, dbName));
            }
        }
    }
}
