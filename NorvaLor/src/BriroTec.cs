/*
 * Wraps the Windows registry for a client application by mapping four logical locations onto fixed
 * keys and exposing typed settings on top of them. LeafBaseRegistry resolves a RegistryLocation to
 * a hive and key path, opens or creates the key according to IsWritable, does one read, write or
 * delete, and closes the key in a finally block. Most failures become null, an empty string, an
 * empty array or a silent no-op. LeafUserRegistry adds per-user string settings, BriroTec adds
 * machine-wide and default-profile settings, and BriroTecManager holds a process-wide instance
 * that Initialize must create before Instance is non-null.
 */
using System;
using System.Net;
using System.IO;
using NorvaLor;
using Microsoft.Win32;

namespace NorvaLor
{
    public class LeafBaseRegistry
    {
        #region keys supported
        /// <summary>
        /// Static rather than const, so it can be reassigned at run time; LocationToKey reads it on
        /// each call, so a new value redirects both the Machine and User locations, and the
        /// constructor error messages format it too.
        /// </summary>
        public static string KEY_LEAFCLIENT = @"SOFTWARE\ZENTAVEL\DalvaVia Remote";
        /// <summary>
        /// Relative to HKEY_USERS, so it sits under the .DEFAULT profile; only the DefUser location
        /// uses it.
        /// </summary>
        public const string KEY_DEFAULT_USER = @".DEFAULT\SOFTWARE\ZalnoRix";
        /// <summary>
        /// Relative to HKEY_CURRENT_USER and used for the AutoRun location; combined with a subkey
        /// such as "Run" it reaches the per-user startup list.
        /// </summary>
        public static string KEY_WINCURVERSION = @"Software\Microsoft\Windows\CurrentVersion";
        #endregion

        #region members

        /// <summary>
        /// Passed as the writable/create flag when opening keys. True opens keys for writing and
        /// creates missing ones. False opens them read-only and leaves missing keys absent, so
        /// reads return null or defaults and writes silently do nothing. The User location ignores
        /// this flag in LocationToKey and SetSpecificValue.
        /// </summary>
        protected Boolean IsWritable = true;

        #endregion

        #region constructor
        /// <summary>
        /// Only records the flag; no key is touched until a member is called.
        /// </summary>
        public LeafBaseRegistry(Boolean IsWritable)
        {
            this.IsWritable = IsWritable;
        }
        #endregion

        #region public member functions
        /// <summary>
        /// Get the value of a property within the registry
        /// </summary>
        public virtual Object GetSpecificValue(RegistryLocation loc, String keyname, String property)
        {
            // Unlike GetValue, keyname here is a full path below the hive root, not below the
            // client key: Machine with "SOFTWARE\Foo" opens HKEY_LOCAL_MACHINE\SOFTWARE\Foo. With
            // IsWritable true, a missing key is created even though this method only reads.
            RegistryKey subkey = null;
            try
            {
                switch (loc)
                {
                    case RegistryLocation.Machine:
                        subkey = GetSubKey(Registry.LocalMachine, keyname, IsWritable);
                        break;
                    case RegistryLocation.User:
                        subkey = GetSubKey(Registry.CurrentUser, keyname, IsWritable);
                        break;
                    // DefUser maps to the HKEY_USERS root, so keyname must begin with a profile
                    // name such as ".DEFAULT".
                    case RegistryLocation.DefUser:
                        subkey = GetSubKey(Registry.Users, keyname, IsWritable);
                        break;
                    // AutoRun is handled exactly like User here; only LocationToKey gives it a
                    // different base key.
                    case RegistryLocation.AutoRun:
                        subkey = GetSubKey(Registry.CurrentUser, keyname, IsWritable);
                        break;
                }

                if (subkey != null)
                    return subkey.GetValue(property);

                // Reached when the key is missing and was not created, or when loc matches no
                // case.
                return null;
            }
            catch (Exception)
            {
                // Any failure, including access denied or a malformed keyname, is reported the
                // same way as a missing value.
                return null;
            }
            finally
            {
                // Closing in finally releases the handle on every path, including the early
                // returns above.
                if (subkey != null) subkey.Close();
            }
        }

        /// <summary>
        /// Get the name of all keys 
        /// </summary>
        public virtual string[] GetSubKeysName(RegistryLocation loc, String keyname)
        {
            // Lists the child key names of keyname below the hive root, which is resolved the same
            // way as in GetSpecificValue.
            RegistryKey subkey = null;
            try
            {
                switch (loc)
                {
                    case RegistryLocation.Machine:
                        subkey = GetSubKey(Registry.LocalMachine, keyname, IsWritable);
                        break;
                    case RegistryLocation.User:
                        subkey = GetSubKey(Registry.CurrentUser, keyname, IsWritable);
                        break;
                    case RegistryLocation.DefUser:
                        subkey = GetSubKey(Registry.Users, keyname, IsWritable);
                        break;
                    case RegistryLocation.AutoRun:
                        subkey = GetSubKey(Registry.CurrentUser, keyname, IsWritable);
                        break;
                }

                if (subkey != null)
                    return subkey.GetSubKeyNames();

                // A missing key and an error both yield an empty array, so callers can iterate
                // without a null check.
                return new string[0];
            }
            catch (Exception)
            {
                return new string[0];
            }
            finally
            {
                if (subkey != null) subkey.Close();
            }
        }

        /// <summary>
        /// Defaults to RegistryValueKind.String, so value must suit a string-kind registry value or
        /// the write is silently dropped.
        /// </summary>
        public virtual void SetSpecificValue(RegistryLocation loc, String keyname, String property, Object value)
        {
            SetSpecificValue(loc, keyname, property, value,
                                                         RegistryValueKind.String);
        }

        public virtual void SetSpecificValue(RegistryLocation loc, String keyname, String property,
                    Object value, Microsoft.Win32.RegistryValueKind vType)
        {

            RegistryKey subkey = null;
            try
            {
                switch (loc)
                {
                    case RegistryLocation.Machine:
                        subkey = GetSubKey(Registry.LocalMachine, keyname, IsWritable);
                        break;
                    case RegistryLocation.User:
                        // The User case opens with true regardless of IsWritable, so per-user
                        // writes create the key even for a read-only instance.
                        subkey = GetSubKey(Registry.CurrentUser, keyname, true);
                        break;
                    case RegistryLocation.DefUser:
                        subkey = GetSubKey(Registry.Users, keyname, IsWritable);
                        break;
                    case RegistryLocation.AutoRun:
                        subkey = GetSubKey(Registry.CurrentUser, keyname, IsWritable);
                        break;
                }

                // SetValue with an explicit kind throws if value does not match it, for example a
                // string with DWord; the catch below swallows that exception.
                if (subkey != null)
                    subkey.SetValue(property, value, vType);
            }
            catch (Exception)
            {
                // Write failures are discarded; callers cannot tell whether the value was stored.
                return;
            }
            finally
            {
                if (subkey != null) subkey.Close();
            }
        }


        /// <summary>
        /// Get a value from one of the registry locations
        /// </summary>
        public virtual Object GetValue(RegistryLocation loc, String name)
        {
            RegistryKey key = null;
            try
            {
                // The value is read directly from the location's own key; Machine, for example,
                // reads from HKEY_LOCAL_MACHINE plus KEY_LEAFCLIENT.
                key = LocationToKey(loc);
                if (key == null)
                    return null;
                return key.GetValue(name);
            }
            catch (Exception)
            {
                // An exception yields String.Empty rather than null, so the null checks in the
                // property getters treat a failed read as an existing empty value.
                return String.Empty;
            }
            finally
            {
                if (key != null) key.Close();
            }
        }
        
     
        public virtual String GetValue(RegistryLocation loc, String subKey, String name)
        {
            RegistryKey key = null;
            try
            {
                // subKey is relative to the location key and is always opened read-only with
                // create false, so this overload never creates a missing key. The cast to String
                // throws for non-string values such as a DWORD, and the catch turns that into
                // String.Empty.
                key = GetSubKey(LocationToKey(loc), subKey, false);
                return (String)(key == null ? null : key.GetValue(name));
            }
            catch (Exception)
            {
                return String.Empty;
            }
            finally
            {
                if (key != null) key.Close();
            }
        }


        /// <summary>
        /// Get a value from one of the registry locations
        /// </summary>
        public virtual String GetValue(RegistryLocation loc, String name, Object defaultValue)
        {
            RegistryKey key = null;
            try
            {
                key = LocationToKey(loc);
                // The default is returned when the value name is absent. Because the result is
                // cast to String, a non-string stored value or default ends up as String.Empty
                // through the catch.
                return (String)(key == null ? null :
                          key.GetValue(name, defaultValue));
            }
            catch (Exception)
            {
                return String.Empty;
            }
            finally
            {
                if (key != null) key.Close();
            }
        }

        /// <summary>
        /// Set a value in one of the registry locations
        /// </summary>
        public virtual void SetValue(RegistryLocation loc, String name, Object value)
        {
            RegistryKey key = null;
            try
            {
                key = LocationToKey(loc);
                // Without a kind, RegistryKey.SetValue infers it from the object type: a string
                // becomes REG_SZ and an int becomes REG_DWORD. A null or read-only key makes this
                // throw, and the catch swallows it.
                key.SetValue(name, value);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                if (key != null) key.Close();
            }

        }
        public virtual void SetValue(RegistryLocation loc, String subKey, String name, Object value)
        {
            RegistryKey key = null;
            try
            {
                // When IsWritable is true, the subkey below the location key is created here. When
                // it is false, a missing subkey leaves key null and the write fails silently.
                key = GetSubKey(LocationToKey(loc), subKey, IsWritable);
                key.SetValue(name, value);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                if (key != null) key.Close();
            }
        }

        /// <summary>
        /// Delete a value from one of the registry locations
        /// </summary>
        public virtual void DeleteValue(RegistryLocation loc, String name)
        {

            RegistryKey key = null;
            try
            {
                key = LocationToKey(loc);
                // false means a missing value is not an error, so deleting twice is harmless.
                key.DeleteValue(name, false);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                if (key != null) key.Close();
            }
        }

        public virtual void DeleteValue(RegistryLocation loc, String subKey, String name)
        {
            RegistryKey key = null;
            try
            {
                key = GetSubKey(LocationToKey(loc), subKey, IsWritable);
                // Same as the overload above, but the value lives in a subkey of the location key.
                key.DeleteValue(name, false);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                if (key != null) key.Close();
            }
        }
        #endregion

        #region helper functions
        /// <summary>
        /// Maps each location to a fixed base key: Machine to HKEY_LOCAL_MACHINE plus
        /// KEY_LEAFCLIENT, User to HKEY_CURRENT_USER plus the same path, DefUser to HKEY_USERS plus
        /// KEY_DEFAULT_USER, and AutoRun to HKEY_CURRENT_USER plus KEY_WINCURVERSION. An unmatched
        /// value returns null. The caller owns the returned key and must close it.
        /// </summary>
        protected virtual RegistryKey LocationToKey(RegistryLocation loc)
        {
            RegistryKey key = null;
            switch (loc)
            {
                case RegistryLocation.Machine:
                    key = GetSubKey(Registry.LocalMachine, KEY_LEAFCLIENT, IsWritable);
                    break;
                case RegistryLocation.User:
                    // Always writable and created if missing, so every instance can store per-user
                    // settings whatever IsWritable says.
                    key = GetSubKey(Registry.CurrentUser, KEY_LEAFCLIENT, true);
                    break;
                case RegistryLocation.DefUser:
                    key = GetSubKey(Registry.Users, KEY_DEFAULT_USER, IsWritable);
                    break;
                case RegistryLocation.AutoRun:
                    key = GetSubKey(Registry.CurrentUser, KEY_WINCURVERSION, IsWritable);
                    break;
            }

            return key;
        }

        /// <summary>
        /// The create parameter is also passed as OpenSubKey's writable flag, so one flag controls
        /// both key creation and write access.
        /// </summary>
        protected virtual RegistryKey GetSubKey(RegistryKey key, String subkey,
                                                                Boolean create)
        {
            // This first open only tests whether the key exists.
            RegistryKey subK = key.OpenSubKey(subkey, create);
            if (subK == null)
            {
                // CreateSubKey builds every missing level of the path, so "A\B\C" is fully created
                // when only "A" exists.
                if (create) key.CreateSubKey(subkey);
            }

            // Reopening returns a key with the requested access, or null when the key is missing
            // and create is false. key itself must not be null, or this call throws.
            return key.OpenSubKey(subkey, create);
        }
        #endregion
    }

    /// <summary>
    /// Per-user settings, each stored as a value directly under the User location key,
    /// HKEY_CURRENT_USER plus KEY_LEAFCLIENT.
    /// </summary>
    public class LeafUserRegistry : LeafBaseRegistry
    {
        internal LeafUserRegistry(Boolean IsWritable)
            : base(IsWritable)
        {
            // Probes the User key at construction so a registry problem surfaces here as an
            // exception rather than later as silent defaults. Because LocationToKey opens User
            // with create true, this also creates the key on first run.
            try
            {
                RegistryKey key = LocationToKey(RegistryLocation.User);
                if (key == null)
                {
                    // Only a writable instance treats a missing key as fatal.
                    if (IsWritable)
                        throw new UnauthorizedAccessException(
                             String.Format("Unable to read register [{0}]",
                                              String.Format("HKEY_CURRENT_USER\\{0}", KEY_LEAFCLIENT)));

                    // since it's readonly, it means it was already initialized.
                }
            }
            catch (Exception e)
            {
                // Every exception is rewrapped, including the one thrown just above, so the
                // message reads like "Register configuration error: Unable to read register
                // [HKEY_CURRENT_USER\...]."
                throw new UnauthorizedAccessException(
                          String.Format("Register configuration error: {0}.", e.Message));
            }
        }
        #region useful constants
        /// <summary>
        /// Value names below the User key. AutoLogin, EnableLogFile and the three proxy flags are
        /// stored as "True"/"False" strings.
        /// </summary>
        public const String VAL_ENABLE_LOG = "Enable Log File";
        public const String VAL_LASTUSER = "Last User";
        public const String VAL_ADMINREQUIREDCRED = "Admin Required Cred";
        public const String VAL_AUTOLOGIN = "Auto Login";
        public const String VAL_ENABLEPROXY = "ENABLE_PROXY";
        public const String VAL_MANUALLYPROXY = "MANUALLY_PROXY";
        public const String VAL_ENABLEPROXYACT = "ENABLE_PROXY_ACCOUNT"; 
        public const String VAL_PROXY = "PROXY_SETTINGS";
        public const String VAL_PROXYACCOUNT = "PROXY_ACCOUNT";
        public const String VAL_SESSIONDATA = "SESSION_DATA";
        public const String VAL_PROFILEID = "Profile_ID";
#endregion
        #region accessors

        public virtual String ProfileID
        {
            get
            {
                // Reads the value twice, once to test for null and once to return it. A stored
                // non-string value makes the cast throw InvalidCastException out of the getter,
                // while a failed read comes back as String.Empty.
                if (GetValue(RegistryLocation.User, VAL_PROFILEID) == null)
                    return String.Empty;

                return (String)GetValue(RegistryLocation.User, VAL_PROFILEID);

            }
            set { SetValue(RegistryLocation.User, VAL_PROFILEID, value); }
        }
        
        public virtual String LastUser
        {
            get
            {
                if (GetValue(RegistryLocation.User, VAL_LASTUSER) == null)
                    return String.Empty;

                return (String)GetValue(RegistryLocation.User, VAL_LASTUSER);

            }
            set { SetValue(RegistryLocation.User, VAL_LASTUSER, value); }
        }

        /// <summary>
        /// return the saved username of something that required admin privileges.
        /// </summary>
        public virtual String AdminRequiredCred
        {
            get
            {
                if (GetValue(RegistryLocation.User, VAL_ADMINREQUIREDCRED) == null)
                    return String.Empty;

                return (String)GetValue(RegistryLocation.User, VAL_ADMINREQUIREDCRED);

            }
            set { SetValue(RegistryLocation.User, VAL_ADMINREQUIREDCRED, value); }
        }

        public virtual Boolean AutoLogin
        {
            get
            {
                String autoLogin = (String)GetValue(RegistryLocation.User, VAL_AUTOLOGIN);
                // A missing or empty value counts as true, so auto-login stays on until explicitly
                // disabled. The comparison is case-sensitive, so only "True" as written by the
                // setter enables it; "true" or "False" give false.
                if (String.IsNullOrEmpty(autoLogin) || autoLogin.Equals(Boolean.TrueString))
                    return true;
                else
                    return false;

            }
            // bool.ToString writes "True" or "False", matching the getter's comparison.
            set { SetValue(RegistryLocation.User, VAL_AUTOLOGIN, value.ToString()); }
        }

        public virtual Boolean EnableLogFile
        {
            get
            {
                String logFile = (String)GetValue(RegistryLocation.User, VAL_ENABLE_LOG);
                // The opposite default to AutoLogin: missing, empty or exactly "False" gives
                // false, and any other text, such as "0" or "no", gives true.
                if (String.IsNullOrEmpty(logFile) ||
                    logFile.Equals(Boolean.FalseString))
                    return false;
                else
                    return true;

            }
            set { SetValue(RegistryLocation.User, VAL_ENABLE_LOG, value.ToString()); }
        }

        public virtual Boolean AutoDetectProxy
        {
            get
            {
                String autoDetectProxy = (String)GetValue(RegistryLocation.User, VAL_ENABLEPROXY);
                if (String.IsNullOrEmpty(autoDetectProxy))
                    return false;

                try
                {
                    // Boolean.Parse ignores case and surrounding white space, so "TRUE" is true.
                    // Text such as "1" or "yes" throws and is reported as false.
                    return Boolean.Parse(autoDetectProxy);
                }
                catch { return false; }
            }
            set { SetValue(RegistryLocation.User, VAL_ENABLEPROXY, value.ToString()); }
        }

        public virtual Boolean ManuallyProxy
        {
            get
            {
                String manuallyProxy = (String)GetValue(RegistryLocation.User, VAL_MANUALLYPROXY);
                if (String.IsNullOrEmpty(manuallyProxy))
                    return false;

                try
                {
                    // Same parsing rules as AutoDetectProxy: missing, empty or unparsable text
                    // gives false.
                    return Boolean.Parse(manuallyProxy);
                }
                catch { return false; }
            }
            set { SetValue(RegistryLocation.User, VAL_MANUALLYPROXY, value.ToString()); }
        }


        public virtual Boolean EnableProxyAccount
        {
            get
            {
                String manuallyProxy = (String)GetValue(RegistryLocation.User, VAL_ENABLEPROXYACT);
                if (String.IsNullOrEmpty(manuallyProxy))
                    return false;

                try
                {
                    // Same parsing rule as the two flags above.
                    return Boolean.Parse(manuallyProxy);
                }
                catch { return false; }
            }
            set { SetValue(RegistryLocation.User, VAL_ENABLEPROXYACT, value.ToString()); }
        }


        public virtual String UserProxySettings
        {
            get
            {
                // Returns an empty string rather than null when the value is missing, so callers
                // can use the result without a null check.
                if (GetValue(RegistryLocation.User, VAL_PROXY) != null)
                    return (String)GetValue(RegistryLocation.User, VAL_PROXY);

                return String.Empty;
            }
            set { SetValue(RegistryLocation.User, VAL_PROXY, value); }
        }

        public virtual String ProxyAccount
        {
            get
            {
                if (GetValue(RegistryLocation.User, VAL_PROXYACCOUNT) != null)
                    return (String)GetValue(RegistryLocation.User, VAL_PROXYACCOUNT);

                return String.Empty;
            }
            set { SetValue(RegistryLocation.User, VAL_PROXYACCOUNT, value); }
        }
        public virtual String SessionData
        {
            get
            {
                // Same null-to-empty rule as UserProxySettings.
                if (GetValue(RegistryLocation.User, VAL_SESSIONDATA) != null)
                    return (String)GetValue(RegistryLocation.User, VAL_SESSIONDATA);

                return String.Empty;
            }
            set { SetValue(RegistryLocation.User, VAL_SESSIONDATA, value); }
        }

        #endregion
    }

    /// <summary>
    /// Adds machine-wide settings under HKEY_LOCAL_MACHINE plus KEY_LEAFCLIENT and settings under
    /// the .DEFAULT profile. The protected constructor means instances come through a subclass such
    /// as BriroTecManager.
    /// </summary>
    public class BriroTec : LeafUserRegistry
    {
        #region useful constants
        /// <summary>
        /// The first three names are values below the Machine key and the next two are below the
        /// DefUser key; SUBKEY_AUTORUN is a subkey name, not a value.
        /// </summary>
        public const String VAL_INSTALLDIR = "Install_Dir";
        public const String VAL_APPDATADIR = "AppData_Dir";
        public const String VAL_CURRENT_VERSION = "CURRENT_VERSION";
        public const String VAL_SERVURL = "RemObj_URL";
        public const String HTTPS_PORT = "https_port";
        public const String SUBKEY_AUTORUN = "Run";
        #endregion
        /// <summary>
        /// Runs after LeafUserRegistry's constructor, so the User key check happens first and the
        /// Machine check second.
        /// </summary>
        protected BriroTec(Boolean IsWritable)
            : base(IsWritable)
        {
            try
            {
                // With IsWritable true this opens the machine key for writing and creates it on
                // first run, which needs write access to HKEY_LOCAL_MACHINE; without that access
                // the resulting exception is rewrapped below.
                RegistryKey key = LocationToKey(RegistryLocation.Machine);
                // create the user entry here since we don't know
                // if this is the first time the user is running
                // after installing.

                LocationToKey(RegistryLocation.DefUser);
                // A read-only instance tolerates a missing machine key; the machine getters then
                // return String.Empty.
                if (key == null)
                {
                    if (IsWritable)
                        throw new UnauthorizedAccessException(
                             String.Format("Unable to read register [{0}]",
                                     String.Format("HKEY_LOCAL_MACHINE\\{0}", KEY_LEAFCLIENT)));
                    // else Client is running as a non-admin and as read-only
                    //it means that it was already initialize.
                }
            }
            catch (Exception e)
            {
                // Same rewrapping as the base constructor, so a missing machine key on a writable
                // instance reports "...Unable to read register [HKEY_LOCAL_MACHINE\...]."
                throw new UnauthorizedAccessException(
                          String.Format("Register configuration error: {0}.", e.Message));
            }
        }

        #region accessors
        /// <summary>
        /// read Install_Dir value.
        /// </summary>
        public virtual String InstallDir
        {
            get
            {
                if (GetValue(RegistryLocation.Machine, VAL_INSTALLDIR) == null)
                    return String.Empty;

                // Appends Remote\bin to the stored directory, so "D:\Apps\Client" gives
                // "D:\Apps\Client\Remote\bin". There is no setter, so this class never writes the
                // value.
                return Path.Combine((String)GetValue(RegistryLocation.Machine, VAL_INSTALLDIR), @"Remote\bin");
            }
        }
        public virtual String AppDataDir
        {
            get
            {
                if (GetValue(RegistryLocation.Machine, VAL_APPDATADIR) == null)
                    return String.Empty;

                return (String)GetValue(RegistryLocation.Machine, VAL_APPDATADIR);
            }
            // Writing under HKEY_LOCAL_MACHINE succeeds only when the instance is writable and the
            // process may write there; otherwise it fails silently.
            set { SetValue(RegistryLocation.Machine, VAL_APPDATADIR, value); }
        }

        /// <summary>
        /// read current version client is running
        /// </summary>
        public virtual String CurrentVersion
        {
            get
            {
                if (GetValue(RegistryLocation.Machine, VAL_CURRENT_VERSION) == null)
                    return String.Empty;

                // No setter, so this class only reads the version.
                return (String)GetValue(RegistryLocation.Machine, VAL_CURRENT_VERSION);

            }
        }

        public virtual String RemObjectURL
        {
            get
            {
                // Read through DefUser, that is from HKEY_USERS plus KEY_DEFAULT_USER, not from
                // the current user's key.
                String url = (String)GetValue(RegistryLocation.DefUser, VAL_SERVURL);
                if (String.IsNullOrEmpty(url))
                {
                    return String.Format("ipc://{0}:6888/RallaLix.LeafService", IPAddress.Loopback.ToString());                                        
                }
                return url;
            }
            set { SetValue(RegistryLocation.DefUser, VAL_SERVURL, value); }
        }

        public virtual String HTTPSPort
        {
            get
            {
                // The port is kept as a string and returned unparsed; a missing or empty value
                // gives "8190".
                String HTTPSPort = (String)GetValue(RegistryLocation.DefUser, HTTPS_PORT);
                if (String.IsNullOrEmpty(HTTPSPort))
                {
                    return "8190";
                }
                return HTTPSPort;


            }
            // Stored as text, and the getter returns exactly what was written.
            set { SetValue(RegistryLocation.DefUser, HTTPS_PORT, value); }
        }
        public virtual int RDCServerPort
        {
            set
            {

            }
            get
            {
                return 0;
            }
        }
        public virtual byte[] RDCServerPswd
        {
            set
            {

            }
            get
            {
                return new byte[0];
            }
        }

        #endregion
    }

    /// <summary>
    /// Process-wide holder for one BriroTecManager created by Initialize and a separate, lazily
    /// built writable LeafUserRegistry.
    /// </summary>
    public class BriroTecManager : BriroTec
    {
        protected BriroTecManager(Boolean IsWritable)
            : base(IsWritable)
        {
        }
        #region class specific property/members/constructors
        private static BriroTecManager instance;
        private static LeafUserRegistry userInstance = null;

        /// <summary>
        /// Only the first call takes effect; later calls keep the existing instance, even with a
        /// different IsWritable. A constructor exception propagates and leaves instance null, so a
        /// later call retries.
        /// </summary>
        public static void Initialize(Boolean IsWritable)
        {
            if (instance == null)
                instance = new BriroTecManager(IsWritable);
        }
        public static void Initialize(Boolean IsWritable, string appname)
        {
            if (instance == null)
                instance = new BriroTecManager(IsWritable);
        }
        /// <summary>
        /// Null until Initialize has been called.
        /// </summary>
        public static BriroTecManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Independent of Instance: created on first access with IsWritable true, so it needs only
        /// the current user's key and not the machine key. A constructor failure propagates and is
        /// retried on the next access.
        /// </summary>
        public static LeafUserRegistry UserRegInstance
        {
            get
            {
                if (userInstance == null)
                    userInstance = new LeafUserRegistry(true);

                return userInstance;
            }
        }
        #endregion
    }
}
