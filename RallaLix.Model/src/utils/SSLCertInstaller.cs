using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ComponentModel;
using NorvaLor;

namespace RallaLix.Model.utils
{

    /// <summary>
    /// The SSLCertInstaller class encapsulates the logic required to install,
    /// remove, and grant permission to certificates in the Local Machine
    /// certificate store. Once the certificates have been imported then the
    /// BindCertificate function can be used to bind a certificate to a port
    /// on an ip address.
    /// </summary>
    public class SSLCertInstaller : IDisposable
    {

        public const UInt32 HTTP_INITIALIZE_CONFIG = 0x00000002;
        public const UInt32 HTTP_SERVICE_CONFIG_SSL_FLAG_USE_DS_MAPPER = 0x1;
        public const UInt32 HTTP_SERVICE_CONFIG_SSL_FLAG_NEGOTIATE_CLIENT_CERT = 0x2;
        public const UInt32 HTTP_SERVICE_CONFIG_SSL_FLAG_NO_RAW_FILTER = 0x4;


        private enum HTTP_SERVICE_CONFIG_ID
        {
            /// <summary>
            /// These members take the values 0 through 3 in order. They must keep that order,
            /// because the native call receives the numeric value.
            /// </summary>
            HttpServiceConfigIPListenList = 0, HttpServiceConfigSSLCertInfo, HttpServiceConfigUrlAclInfo, HttpServiceConfigMax
        } ;


        /// <summary>
        /// HTTP Version of the HTTPAPI.DLL.
        /// Compliant with the requirements in the HTTPAPI documentation.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct HTTPAPI_VERSION
        {
            /// <summary>
            /// HTTP majore version. Ordinarily version 1.
            /// </summary>
            public ushort HttpApiMajorVersion;

            /// <summary>
            /// HTTP minor version
            /// </summary>
            public ushort HttpApiMinorVersion;

            /// <summary>
            /// Initialize the Version of the HTTPAPI
            /// </summary>
            /// <param name="majorVersion">Version Major.</param>
            /// <param name="minorVersion">VErsion Minor</param>
            public HTTPAPI_VERSION(ushort majorVersion, ushort minorVersion)
            {
                HttpApiMajorVersion = majorVersion;
                HttpApiMinorVersion = minorVersion;
            }
        }


        // Identifies the ip address and port of an SSL binding
        public struct HTTP_SERVICE_CONFIG_SSL_KEY
        {
            /// <summary>
            /// Points to a serialized sockaddr holding the address family, port and IP address.
            /// </summary>
            public IntPtr pIpPort;
        }

        // Used to create the parameters for the HttpSslService
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct HTTP_SERVICE_CONFIG_SSL_PARAM
        {
            /// <summary>
            /// The field order and sizes must match the native SSL parameter struct exactly,
            /// because StructureToPtr copies them in declaration order.
            /// </summary>
            public Int32 SslHashLength;
            public IntPtr pSslHash;
            public Guid AppId;
            [MarshalAs(UnmanagedType.LPWStr)] public string pSslCertStoreName;
            [MarshalAs(UnmanagedType.U4)] public UInt32 DefaultCertCheckMode;
            [MarshalAs(UnmanagedType.U4)] public Int32 DefaultRevocationFreshnessTime;
            [MarshalAs(UnmanagedType.U4)] public Int32 DefaultRevocationUrlRetrievalTimeout;
            [MarshalAs(UnmanagedType.LPWStr)] public string pDefaultSslCtlIdentifier;
            [MarshalAs(UnmanagedType.LPWStr)] public string pDefaultSslCtlStoreName;
            [MarshalAs(UnmanagedType.U4)] public UInt32 DefaultFlags;
        }


        // Used to initialize the input configuration parameter sturcture to call the HttpSetServiceConfiguration method
        private struct HTTP_SERVICE_CONFIG_SSL_SET
        {
            /// <summary>
            /// The key must stay first. Native code reads the ip:port pointer at offset zero and
            /// the parameters after it.
            /// </summary>
            public HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;
            public HTTP_SERVICE_CONFIG_SSL_PARAM ParamDesc;
        };



        public struct HTTP_SERVICE_CONFIG_IP_LISTEN_PARAM
        {
            public ushort AddrLength;
            public IntPtr pAddress;
        }


        #region Importing native methods from httpapi.dll

        /// <summary>
        /// Initializes the Http Server API. This is called before
        /// the service configuration is changed.
        /// </summary>
        /// <param name="Version"></param>
        /// <param name="Flags"></param>
        /// <param name="pReserved"></param>
        /// <returns></returns>
        [DllImport("httpapi.dll", SetLastError = true)]
        public static extern UInt32 HttpInitialize(HTTPAPI_VERSION Version, uint Flags, IntPtr pReserved);


        // Method to bind a Sll Certificate to a perticular ip address and port no
        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern UInt32 HttpSetServiceConfiguration(
            IntPtr ServiceIntPtr,
            HTTP_SERVICE_CONFIG_ID ConfigId,
            IntPtr pConfigInformation,
            Int32 ConfigInformationLength,
            IntPtr pOverlapped
            );

        // Method to remove the binding of a Ssl Certificate from a perticular ip address and port no
        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern UInt32 HttpDeleteServiceConfiguration(
            IntPtr ServiceIntPtr,
            HTTP_SERVICE_CONFIG_ID ConfigId,
            IntPtr pConfigInformation,
            Int32 ConfigInformationLength,
            IntPtr pOverlapped
            );

        /// <summary>
        /// Method to terminate the HTTP Server API.
        /// </summary>
        /// <param name="Flags"></param>
        /// <param name="pReserved"></param>
        /// <returns></returns>
        [DllImport("httpapi.dll", SetLastError = true)]
        public static extern UInt32 HttpTerminate(
            uint Flags,
            IntPtr pReserved
            );

        #endregion


        /// <summary>
        /// Constructor. Accesses the certificate store of the given location.
        /// </summary>
        public SSLCertInstaller(StoreLocation stLocation)
        {
            // Without a store name, X509Store opens the personal ("My") store. Opening
            // LocalMachine for ReadWrite needs administrator rights, or Open throws.
            store = new X509Store(stLocation);
            store.Open(OpenFlags.ReadWrite);
        }



        public SSLCertInstaller(StoreName stName, StoreLocation stLocation)
        {
            store = new X509Store(stName, stLocation);
            store.Open(OpenFlags.ReadWrite);
        }

        /// <summary>
        /// The finalizer reuses Dispose, which closes the store and clears isAccessed.
        /// </summary>
        ~SSLCertInstaller()
        {
            Dispose();
        }


        /// <summary>
        /// Installs a Certificate into the certificate store
        /// </summary>
        /// <param name="certificate"></param>
        public void InstallCertificate(X509Certificate2 certificate)
        {
            // Contains compares issuer and serial number, so adding a certificate that is already
            // in the store is skipped.
            if (!store.Certificates.Contains(certificate))
                store.Add(certificate);
        }

        /// <summary>
        /// Uninstalls the certificate with the specified common name from the Cert Store
        /// </summary>
        /// <param name="CN">Common Name of the cert to uninstall</param>
        public void UninstallCertificate(string CN)
        {
            // FindBySubjectName can match more than one certificate, and validOnly false includes
            // expired ones. Only the first match is removed, and nothing happens when none match.
            X509Certificate2Collection certs = store.Certificates.Find(
                X509FindType.FindBySubjectName
                , CN
                , false);
            if (certs.Count > 0)
                store.Remove(certs[0]);
        }

        /// <summary>
        /// Grants the current Windows user read access to the private keys of the
        /// certificate of the specified common name.
        /// </summary>
        /// <param name="CN">Common Name of the cert to grant access to</param>
        public void GrantAccess(string CN)
        {
            // get the cert by its common name
            X509Certificate2Collection certs = store.Certificates.Find(
                X509FindType.FindBySubjectName
                , CN
                , false);
            // throw an execption if no matching certs were found.
            if (certs.Count == 0)
                throw new Exception(Resources.SSL_GRANT_ACCESS_ERROR);

            // Cast the private key to an RSACryptoServiceProvider
            RSACryptoServiceProvider key = certs[0].PrivateKey as RSACryptoServiceProvider;

            // The key is null when the certificate has no private key or its key is not held by an
            // RSA CSP. In that case no file ACL changes, yet isAccessed is still set below.
            if (key != null)
            {
                // FindKeyLocation method locates the directory for us. This is a method specific
                // to RSACryptoServiceProvider keys.
                string dir = FindKeyLocation(key.CspKeyContainerInfo.UniqueKeyContainerName);

                // this object encapsulates the directory and filename of the key for the
                // Certificate.
                FileInfo keyfile = new FileInfo(dir + "\\" + key.CspKeyContainerInfo.UniqueKeyContainerName);

                // get the AccessControl object for the file
                FileSecurity ac = keyfile.GetAccessControl();
                // We add a object detailing the access rules for 
                // the current Windows user.
                ac.AddAccessRule(
                        new FileSystemAccessRule(
                                WindowsIdentity.GetCurrent().User,
                                FileSystemRights.Read, AccessControlType.Allow));

                // The current user gets Read on the key file. AddAccessRule merges this
                // rule into the existing ACL rather than replacing it.
                keyfile.SetAccessControl(ac);
            }

            // Flag that the access has been granted.
            // This is used by the BindCertificate method to ensure that
            // access has been granted before attempting the Bind
            isAccessed = true;
        }

        /// <summary>
        /// Binds a certificate in the cert store to a specified port and
        /// ip address, or removes that binding.
        /// Note the mechanism to install the certificate has problems with Vista user account control.
        /// Start the app by right clicking the Icon and setting the app to Run as administrator.
        /// </summary>
        /// <param name="CN">Common Name of the Certificate to bind to a port</param>
        /// <param name="ipAddress">IP Address to bind to</param>
        /// <param name="port">Port to bind certificate to</param>
        /// <param name="add">true to add the binding, false to remove it</param>
        public void BindCertificate(string CN, string ipAddress, int port, bool add)
        {
            // Find the certificate by its commone name.
            X509Certificate2Collection certs = store.Certificates.Find(
                X509FindType.FindBySubjectName
                , CN
                , false);
            // Throw an exception if no matches were found.
            if (certs.Count == 0)
                throw new Exception(Resources.SSL_CERT_BIND_TOLOCALHOST_ERROR);
            // Access to the private key of the cert must have been granted
            // before we can bind it.
            if (add && !isAccessed)
                throw new Exception(Resources.SSL_GRANT_ACCESS_ERROR2);

            // Creating the Hash
            byte[] hash = certs[0].GetCertHash();

            // If HttpInitialize fails, this code stays nonzero and is thrown below. No
            // configuration call or HttpTerminate is made in that case.
            UInt32 result = (uint)NOERROR;

            // Version 1.0 is passed together with HTTP_INITIALIZE_CONFIG to open a
            // configuration-only session.
            HTTPAPI_VERSION pVersion = new HTTPAPI_VERSION(1, 0);
            // The flag passed here must match the one given to HttpTerminate, or the configuration
            // session is not closed.
            result = HttpInitialize(pVersion, HTTP_INITIALIZE_CONFIG, IntPtr.Zero);

            if (NOERROR == result)
            {

                HTTP_SERVICE_CONFIG_SSL_SET httpConfigParams = new HTTP_SERVICE_CONFIG_SSL_SET();
                HTTP_SERVICE_CONFIG_SSL_KEY httpConfigKey = new HTTP_SERVICE_CONFIG_SSL_KEY();


                // Creating the Parameters required
                HTTP_SERVICE_CONFIG_SSL_PARAM httpConfigParam = new HTTP_SERVICE_CONFIG_SSL_PARAM();

                // Creating the key option
                IPAddress servIpAddress = IPAddress.Parse(ipAddress);
                IPEndPoint ipEP = new IPEndPoint(servIpAddress, port);
                SocketAddress sockAddr = ipEP.Serialize();
                byte[] inputBuffer = new byte[sockAddr.Size];
                // The buffer is pinned so the garbage collector cannot move it while native code
                // reads it through pIpPort. For an IPv4 endpoint the serialized sockaddr is 16
                // bytes; for IPv6 it is 28.
                GCHandle httpKeyAddress = GCHandle.Alloc(inputBuffer, GCHandleType.Pinned);
                for (int i = 0; i < sockAddr.Size; i++)
                    inputBuffer[i] = sockAddr[i];
                httpConfigKey.pIpPort = httpKeyAddress.AddrOfPinnedObject();

                // Creating the Parameters option
                GCHandle handle = GCHandle.Alloc(hash, GCHandleType.Pinned);
                // A new GUID is generated on every call, so each binding this method creates
                // carries a different AppId.
                httpConfigParam.AppId = Guid.NewGuid();
                httpConfigParam.DefaultCertCheckMode = 0;
                httpConfigParam.DefaultRevocationFreshnessTime = 0;
                httpConfigParam.DefaultRevocationUrlRetrievalTimeout = 0;
                httpConfigParam.pSslHash = handle.AddrOfPinnedObject();
                httpConfigParam.SslHashLength = hash.Length;

                httpConfigParams.ParamDesc = httpConfigParam;
                httpConfigParams.KeyDesc = httpConfigKey;

                // The string fields of the parameter struct are left null, so StructureToPtr
                // allocates no native strings. Freeing the block alone releases everything
                // marshalled here.
                IntPtr pInputConfigInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_SSL_SET)));
                Marshal.StructureToPtr(httpConfigParams, pInputConfigInfo, false);
                if (add == true)
                {
                    result = HttpSetServiceConfiguration(
                            IntPtr.Zero,
                            HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
                            pInputConfigInfo,
                            Marshal.SizeOf(httpConfigParams),
                            IntPtr.Zero);
                    // A binding already exists for this IP and port. It is deleted and set again
                    // with the same input, so the certificate passed in replaces whatever
                    // certificate held the port. If the delete fails, its error code is what gets
                    // thrown.
                    if (ERROR_ALREADY_EXISTS == result)
                    {
                        result = HttpDeleteServiceConfiguration(
                            IntPtr.Zero,
                            HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
                            pInputConfigInfo,
                            Marshal.SizeOf(httpConfigParams),
                            IntPtr.Zero);

                        if (NOERROR == result)
                        {
                            result = HttpSetServiceConfiguration(
                            IntPtr.Zero,
                            HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
                            pInputConfigInfo,
                            Marshal.SizeOf(httpConfigParams),
                            IntPtr.Zero);
                        }
                    }

                }
                else
                {
                    // Removing a binding does not require GrantAccess to have run first. Only
                    // adding checks isAccessed.
                    result = HttpDeleteServiceConfiguration(
                        IntPtr.Zero,
                        HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
                        pInputConfigInfo,
                        Marshal.SizeOf(httpConfigParams),
                        IntPtr.Zero);
                }



                // These frees must come only after the last native call, since the native side
                // reads both pinned buffers through the pointers in this block.
                Marshal.FreeCoTaskMem(pInputConfigInfo);
                httpKeyAddress.Free();
                handle.Free();


                // The return value of HttpTerminate is ignored. The code thrown below is always
                // the result of the configuration call.
                HttpTerminate(
                    HTTP_INITIALIZE_CONFIG,
                    IntPtr.Zero);

            }
            if (NOERROR != result)
            {
                // Win32Exception turns the native error code into its system message.
                throw new Win32Exception(Convert.ToInt32(result));
            }

        }


        #region private methods

        // 0 = No Error
        static int NOERROR = 0;
        /// <summary>
        /// This is the Win32 code the HTTP Server API returns when a binding for the ip:port is
        /// already present.
        /// </summary>
        static int ERROR_ALREADY_EXISTS = 183;
        /// <summary>
        /// This method locates the directory containing the key for a
        /// Certificate in the specified certificate store.
        /// </summary>
        /// <param name="keyFileName">the name of the key container (This can be retrieved by getting the certificate from here
        /// http://msdn2.microsoft.com/en-us/library/dnbvls3d(VS.80).aspx </param>
        /// <returns></returns>
        private static String FindKeyLocation(String keyFileName)
        {
            // We will look in the following two directories for
            // the private key of the certificate.

            // First, we look under here: C:\Documents and Settings\All Users\Application Data
            String allUsersProfileDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // construct the path given the known sub-location of RSA keys within this folder
            String dirPath = allUsersProfileDir + "\\Microsoft\\Crypto\\RSA\\MachineKeys";
            // get a list of all files in this directory
            String[] files = Directory.GetFiles(dirPath, keyFileName);
            // if there are files, return the full path
            if (files.Length > 0)
                return dirPath;

            // If we don't get anything, try here: C:\Documents and Settings\username\Application Data
            String appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // construct the path given the known sub-location of RSA keys within this folder
            String dirPath2 = appDataDir + "\\Microsoft\\Crypto\\RSA\\";
            // get the list of directories from the directory at the base of the crypto folder
            String[] dirPathArray = Directory.GetDirectories(dirPath2);
            // get the list of files in the each directory until we find one
            foreach (string testDirpath in dirPathArray)
            {
                // Each subfolder of the user's RSA key folder is searched in turn. The first
                // folder holding the container file wins.
                files = Directory.GetFiles(testDirpath, keyFileName);
                // If we find the file, we're done
                if (files.Length != 0)
                    return testDirpath;
            }
            // we didn't find anything
            throw new Exception(Resources.SSL_PRIVATE_KEY_ERROR);
        }

        /// <summary>
        /// After this, isAccessed is false, so adding a binding requires GrantAccess to run again
        /// on an open instance.
        /// </summary>
        public void Dispose()
        {
            isAccessed = false;
            store.Close();
        }
        #endregion
        private X509Store store;
        /// <summary>
        /// The grant flag is per instance. GrantAccess and BindCertificate must run on the same
        /// object for an add to succeed.
        /// </summary>
        private bool isAccessed = false;



    }
}
