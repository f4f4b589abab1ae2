/*
 * Fetches an XML version document from the server URL and classifies the installed version against
 * three server-supplied versions: Available, Required and Upgrade. CheckVersion first calls
 * LoadVersion to fill the three fields, classifies only when all three are set, and records the
 * checked version in the shared Configuration singleton. Dispose, which the finalizer also calls,
 * clears the fields; a later LoadVersion fills them again.
 */
using NorvaLor;
using System;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

namespace RallaLix.Model.utils
{
    public class AppUpdateManager : IDisposable
    {
        /// <summary>
        /// These stay null until LoadVersion parses them, and a failed load does not reset values
        /// left by an earlier call.
        /// </summary>
        private Version availableVer;
        private Version upgradeVer;
        private Version requiredVer;
        private string url = string.Empty;

        public AppUpdateManager(string serverUrl)
        {
            url = serverUrl;
        }

        ~AppUpdateManager()
        {
            Dispose();
        }

        public void LoadVersion(IWebProxy proxy)
        {
            try
            {
                using (Downloader down = new Downloader(proxy))
                {
                    string answer = down.StartSync(url, null, Configuration.Instance.BriroTec.CurrentVersion, false, false);
                    XmlDocument doc = new XmlDocument();
                    // A null resolver stops the parser from fetching external DTDs or entities
                    // referenced by the downloaded text.
                    doc.XmlResolver = null;
                    doc.LoadXml(answer);
                    // Each lookup takes the first matching element anywhere in the document and is
                    // nested, so Required is read only if Available exists, and Upgrade only if
                    // Required exists. Malformed version text throws, and the empty catch swallows
                    // it, keeping any fields already set.
                    XmlNodeList list = doc.GetElementsByTagName("Version");
                    if (list.Count > 0)
                    {
                        list = doc.GetElementsByTagName("Available");
                        if (list.Count > 0)
                        {
                            availableVer = new Version(list[0].InnerText);
                            list = doc.GetElementsByTagName("Required");
                            if (list.Count > 0)
                            {
                                requiredVer = new Version(list[0].InnerText);
                                list = doc.GetElementsByTagName("Upgrade");
                                if (list.Count > 0)
                                {
                                    upgradeVer = new Version(list[0].InnerText);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// When comparetoLV is true and a last checked version is stored, that version replaces the
        /// installed one as the baseline.
        /// </summary>
        public UpdateState CheckVersion(bool comparetoLV, IWebProxy proxy)
        {
            try
            {
                LoadVersion(proxy);
                if (availableVer != null && upgradeVer != null && requiredVer != null)
                {
                    if (Configuration.Instance.BriroTec.CurrentVersion == string.Empty)
                    {
                        return UpdateState.NOTHING;
                    }

                    Version currentVer = new Version(Configuration.Instance.BriroTec.CurrentVersion);
                    if (comparetoLV && Configuration.Instance.LastCheckedVersion != string.Empty)
                    {
                        currentVer = new Version(Configuration.Instance.LastCheckedVersion);
                    }
                    // Stored before any comparison, so every outcome below records the current
                    // Available version.
                    Configuration.Instance.LastCheckedVersion = AvailableVer;

                    if (currentVer.CompareTo(availableVer) == 0)
                    {
                        return UpdateState.NOTHING;
                    }

                    // Below Required: FORCE_AVAILABLE if also below Upgrade, else FORCE_INSTALL.
                    // With Required 2.0 and Upgrade 1.5, current 1.2 gives FORCE_AVAILABLE and 1.8
                    // gives FORCE_INSTALL.
                    if (currentVer.CompareTo(requiredVer) < 0)
                    {
                        if (currentVer.CompareTo(upgradeVer) < 0)
                        {
                            return UpdateState.FORCE_AVAILABLE;
                        }
                        else if (currentVer.CompareTo(upgradeVer) >= 0)
                        {
                            return UpdateState.FORCE_INSTALL;
                        }
                    }

                    // Reached only when current is at or above Required. With Required 1.0,
                    // Upgrade 1.5 and Available 2.0, current 1.2 gives UPDATE and 1.7 gives
                    // UPGRADE.
                    if (requiredVer.CompareTo(currentVer) <= 0 && currentVer.CompareTo(availableVer) < 0)
                    {
                        if (currentVer.CompareTo(upgradeVer) < 0)
                        {
                            return UpdateState.UPDATE;
                        }
                        else if (currentVer.CompareTo(upgradeVer) >= 0)
                        {
                            return UpdateState.UPGRADE;
                        }
                    }

                    // Only current versions above Available reach here. ToString(4) needs a
                    // four-part version, otherwise it throws and the catch returns NOTHING.
                    Configuration.Instance.LastCheckedVersion = availableVer.ToString(4);
                }
                return UpdateState.NOTHING;
            }
            catch (Exception e)
            {
                // Parse errors, such as a malformed CurrentVersion or LastCheckedVersion, end up
                // here and are reported as NOTHING.
                Configuration.ToConsole("When checking of the version have occured error {0}", e.Message);
                return UpdateState.NOTHING;
            }
        }

        /// <summary>
        /// These properties dereference the fields, so they need a successful LoadVersion and must
        /// not be read after Dispose.
        /// </summary>
        public string AvailableVer
        {
            get
            {
                return availableVer.ToString();
            }
        }

        public string UpgradeVer
        {
            get
            {
                return upgradeVer.ToString();
            }
        }

        public string RequiredVer
        {
            get
            {
                return requiredVer.ToString();
            }
        }

        public void Dispose()
        {
            availableVer = null;
            upgradeVer = null;
            requiredVer = null;
        }
    }
}
