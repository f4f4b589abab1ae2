/*
 * Configures one Windows network adapter, picked by the service name passed to the constructor,
 * through WMI and the IP Helper API. Each public method queries the
 * Win32_NetworkAdapterConfiguration instances again and acts on those whose ServiceName equals
 * adapterInfo.ServiceName, so no adapter state is kept between calls. The WMI setters return at
 * the first matching adapter and count only a ReturnValue of zero as success. SetIPByIPHelper and
 * AddRoute instead turn the adapter's SettingID into an IPv4 interface index with
 * GetInterfaceIndex and then call native functions. Restart(bool) tries a WMI Disable/Enable and
 * falls back to the COM connection manager if that throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using Microsoft.Win32;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// Owns two WMI class handles that Dispose releases; the finalizer also calls Dispose, so the
    /// handles are released even when the caller never disposes.
    /// </summary>
    public class NetworkAdapterConfiguration : IDisposable
    {
        /// <summary>
        /// Handle to Win32_NetworkAdapterConfiguration; every method except Restart(int) enumerates
        /// its instances to find the target adapter.
        /// </summary>
        protected ManagementClass netAdapterCongigurator;
        /// <summary>
        /// Handle to Win32_NetworkAdapter, used only by Restart(int), whose Disable and Enable
        /// methods live on this class rather than on the configuration class.
        /// </summary>
        protected ManagementClass netAdapter;
        /// <summary>
        /// Holds the ServiceName used to match the target adapter and the MacAddress that
        /// GetIPStaticAddressesExceptLeaf excludes.
        /// </summary>
        protected AdapterInfo adapterInfo;

        public NetworkAdapterConfiguration(string serviceName)
        {
            // Creating a ManagementClass does not query WMI; instances are fetched later by each
            // GetInstances call.
            netAdapterCongigurator = new ManagementClass("Win32_NetworkAdapterConfiguration");
            netAdapter = new ManagementClass("Win32_NetworkAdapter");
            adapterInfo = new AdapterInfo(serviceName);
        }

        ~NetworkAdapterConfiguration()
        {
            this.Dispose();
        }

        public List<AdapterInfo> GetIPStaticAddress()
        {
            List<AdapterInfo> ips = new List<AdapterInfo>();
            // An adapter matches only if IPEnabled is true and its ServiceName equals the
            // configured one, so several adapters sharing a driver service can all be returned.
            ManagementObjectCollection instances = netAdapterCongigurator.GetInstances();
            foreach (ManagementObject objMO in instances)
            {
                if ((bool)objMO["IPEnabled"] == true && (string)objMO["ServiceName"] == adapterInfo.ServiceName)
                {
                    ips.Add(new AdapterInfo((string)objMO["Description"], (string[])objMO["IPAddress"]));
                }
            }
            return ips;
        }

        /// <summary>
        /// מוציא את כתובות אייפי של כרטיסי הרשת, פרט לכרטיס העלה
        /// </summary>
        public List<AdapterInfo> GetIPStaticAddressesExceptLeaf()
        {
            List<AdapterInfo> ips = new List<AdapterInfo>();
            ManagementObjectCollection instances = netAdapterCongigurator.GetInstances();
            foreach (ManagementObject objMO in instances)
            {
                // This filters on MAC address, not service name, so it returns every IP-enabled
                // adapter except the one whose MACAddress equals adapterInfo.MacAddress.
                if ((bool)objMO["IPEnabled"] == true && (string)objMO["MACAddress"] != adapterInfo.MacAddress)
                {
                    ips.Add(new AdapterInfo((string)objMO["Description"], (string[])objMO["IPAddress"]));
                }
            }
            return ips;
        }

        /// <summary>
        /// Replaces the adapter's addresses through WMI EnableStatic with a single IP and mask; it
        /// returns false when no adapter matches or when EnableStatic returns any nonzero code.
        /// </summary>
        public bool SetIP(string ip_address, string subnet_mask)
        {
            ManagementObjectCollection instances = netAdapterCongigurator.GetInstances();

            foreach (ManagementObject objMO in instances)
            {
                if ((string)objMO["ServiceName"] == adapterInfo.ServiceName)
                {
                    // GetMethodParameters supplies an input object shaped for EnableStatic; both
                    // IPAddress and SubnetMask must be string arrays of equal length, here one
                    // element each.
                    ManagementBaseObject newIP = objMO.GetMethodParameters("EnableStatic");

                    newIP["IPAddress"] = new string[] { ip_address };
                    newIP["SubnetMask"] = new string[] { subnet_mask };

                    //setup new ip address and subnet mask
                    ManagementBaseObject setIP = objMO.InvokeMethod("EnableStatic", newIP, null);

                    // Check if the IP and subnet were set successfully
                    object IPresult = setIP.GetPropertyValue("ReturnValue");

                    // Report the results
                    if (Convert.ToInt32(IPresult) == 0)
                        return true;
                    else // Set failed
                        return false;
                }
            }

            // No match found
            return false;
        }

        /// <summary>
        /// הגדרת הכרטיס לפי כתובות אייפי -
        /// הכתובת מוגדרת ע"י טכנולוגיית ה- IP Helper
        /// </summary>
        /// <param name="ip_address">- כתובת אייפי</param>
        /// <param name="subnet_mask">- mask</param>
        /// <returns>לוגי, אמת או שקר, האם התבצעה ההגדרה בהצלחה</returns>
        public bool SetIPByIPHelper(string ip_address, string subnet_mask)
        {
            // Starts as a nonzero value so that the method returns false if no adapter matches the
            // service name.
            uint result = 1;

            ManagementObjectCollection instances = netAdapterCongigurator.GetInstances();

            //לעבור על כל כרטיסי הרשת, ולמצוא את כרטיס העלה, לפי האייפי סרויס נאם
            foreach (ManagementObject objMO in instances)
            {
                //למצוא את כרטיס העלה, לפי האייפי סרויס נאם   
                if ((string)objMO["ServiceName"] == adapterInfo.ServiceName)
                {
                    // SettingID is the adapter GUID string, which NetworkInterface.Id also uses;
                    // the result is -1 when no interface has that Id.
                    int interface_id = GetInterfaceIndex(objMO["SettingID"].ToString());

                    //המרה של ה- IP ו mask לכתובות מסוג IPAddress
                    IPAddress ip = IPAddress.Parse(ip_address);
                    // IPAddress.Parse throws FormatException on malformed input, and that
                    // exception reaches the caller.
                    IPAddress mask = IPAddress.Parse(subnet_mask);

                    UIntPtr context = UIntPtr.Zero;
                    UIntPtr NTEContext = UIntPtr.Zero;

                    //הוספת כתובת ה- IP לכרטיס, לפי ה- ID
                    result = Win32API.AddIPAddress((uint)ip.Address, (uint)mask.Address, interface_id, out context, out NTEContext);

                    // Logs one line for each matching adapter; when several match, only the last
                    // AddIPAddress result decides the return value.
                    System.Console.WriteLine("Network Adapter configuration, ip - {0}, mask - {1}; result - {2}", ip_address, subnet_mask, result);
                }
            }

            //האם התוצאה התקבלה בהצלחה
            if (result != 0)
                return false; // Set failed

            return true;
        }

        /// <summary>
        /// הוספת ראוט לכרטיס הרשת
        /// </summary>
        public bool AddRoute(string ip_address, string subnet_mask)
        {
            // Stays nonzero, which yields false, unless a matching adapter is found and
            // CreateIpForwardEntry returns 0.
            int result = 1;
            ManagementObjectCollection instances = netAdapterCongigurator.GetInstances();
            foreach (ManagementObject objMO in instances)
            {
                //למצוא את כרטיס העלה, לפי האייפי סרויס נאם   
                if ((string)objMO["ServiceName"] == adapterInfo.ServiceName)
                {
                    int interface_id = GetInterfaceIndex(objMO["SettingID"].ToString());

                    IPAddress targetIP = IPAddress.Parse(ip_address);
                    IPAddress targetMask = IPAddress.Parse(subnet_mask);
                    IPAddress nextHop = IPAddress.Parse("0.0.0.0");

                    MIB_IPFORWARDROW ipForwardTable = new MIB_IPFORWARDROW();

                    ipForwardTable.dwForwardDest = (uint)targetIP.Address;
                    ipForwardTable.dwForwardMask = (uint)targetMask.Address;
                    ipForwardTable.dwForwardPolicy = 0;
                    ipForwardTable.dwForwardNextHop = (uint)nextHop.Address;
                    ipForwardTable.dwForwardIfIndex = interface_id;
                    ipForwardTable.dwForwardType = 3;
                    ipForwardTable.dwForwardProto = 3;
                    ipForwardTable.dwForwardAge = 0;
                    ipForwardTable.dwForwardNextHopAS = 1;
                    ipForwardTable.dwForwardMetric1 = 9001;
                    ipForwardTable.dwForwardMetric2 = -1;
                    ipForwardTable.dwForwardMetric3 = -1;
                    ipForwardTable.dwForwardMetric4 = -1;
                    ipForwardTable.dwForwardMetric5 = -1;

                    // The struct is copied into unmanaged memory because CreateIpForwardEntry
                    // takes a pointer; the block is sized with Marshal.SizeOf so that it matches
                    // the marshalled layout.
                    IntPtr lngPointer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(MIB_IPFORWARDROW)));
                    // fDeleteOld is false because the block was just allocated and holds no
                    // earlier structure to free.
                    System.Runtime.InteropServices.Marshal.StructureToPtr(ipForwardTable, lngPointer, false);
                    result = Win32API.CreateIpForwardEntry(lngPointer);
                    // The unmanaged block is freed right after the native call, once for each
                    // matching adapter.
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(lngPointer);
                }
            }

            //האם התוצאה התקבלה בהצלחה
            if (result != 0)
                return false; // Set failed

            return true;
        }

        /// <summary>
        /// Optionally resets the adapter to DHCP, then restarts it; it returns true in every case,
        /// even when no adapter matched or both restart paths threw.
        /// </summary>
        public bool Restart(bool resetIp)
        {
            // Find current configuration
            int index = -1;
            string caption= "";

            // Select all network adapters in the system
            using (ManagementObjectCollection instances = netAdapterCongigurator.GetInstances())
            {
                foreach (ManagementObject objMO in instances)
                {
                    if ((string)objMO["ServiceName"] == adapterInfo.ServiceName)
                    {
                        // EnableDHCP runs before ReleaseDHCPLease, and neither call's return value
                        // is checked.
                        if (resetIp)
                        {
                            objMO.InvokeMethod("EnableDHCP", null, null);
                            objMO.InvokeMethod("ReleaseDHCPLease", null, null);
                        }

                        // The configuration Index equals the DeviceID of the matching
                        // Win32_NetworkAdapter, which is how Restart(int) finds the device. If
                        // nothing matches, index stays -1 and caption stays empty.
                        index = Convert.ToInt32(objMO["Index"]);
                        caption = objMO["Caption"].ToString();
                    }
                }
            }

            //Restart found adapter
            try
            {
                // If the WMI path throws, the fallback matches connections by caption instead of
                // by index; any exception from the fallback is swallowed.
                Restart(index);
            }
            catch
            {
                try
                {
                    RestartXP(caption);
                }
                catch
                {
                }
            }

            return true;
        }

        public bool SetGateway(string gateway, int metric)
        {
            ManagementObjectCollection instances = netAdapterCongigurator.GetInstances();

            foreach (ManagementObject objMO in instances)
            {
                if ((string)objMO["ServiceName"] == adapterInfo.ServiceName)
                {
                    // The gateway and its metric are passed as single-element arrays, because
                    // SetGateways pairs the entries of DefaultIPGateway and GatewayCostMetric by
                    // position.
                    ManagementBaseObject newGateway = objMO.GetMethodParameters("SetGateways");
                    newGateway["DefaultIPGateway"] = new string[] { gateway };
                    newGateway["GatewayCostMetric"] = new int[] { metric };

                    ManagementBaseObject setGateway = objMO.InvokeMethod("SetGateways", newGateway, null);
                    object GateResult = setGateway.GetPropertyValue("ReturnValue");
                    if (Convert.ToInt32(GateResult) == 0)
                        return true;
                    else // Set failed
                        return false;
                }
            }

            // No match found
            return false;
        }

        /// <summary>
        /// Returns false on a nonzero ReturnValue, when no adapter matches, or when any WMI
        /// exception is caught.
        /// </summary>
        public bool SetIPUseZeroBroadcast(bool enable)
        {
            ManagementObjectCollection instances;
            try
            {
                instances = netAdapterCongigurator.GetInstances();
                foreach (ManagementObject objMO in instances)
                {
                    if ((string)objMO["ServiceName"] == adapterInfo.ServiceName)
                    {
                        ManagementBaseObject Parms = objMO.GetMethodParameters("SetIPUseZeroBroadcast");
                        // bool.ToString() gives "True" or "False", so the value sent is "TRUE" or
                        // "FALSE".
                        Parms["IPUseZeroBroadcast"] = enable.ToString().ToUpper();
                        ManagementBaseObject setIP = objMO.InvokeMethod("SetIPUseZeroBroadcast", Parms, null);
                        object newIP = setIP.GetPropertyValue("ReturnValue");
                        if (Convert.ToInt32(newIP) == 0)
                            return true;
                        else // Set failed
                            return false;
                    }
                }
            }
            catch { }

            // No match found
            return false;
        }

        public bool SetMetric(int metric)
        {
            ManagementObjectCollection instances = netAdapterCongigurator.GetInstances();

            foreach (ManagementObject objMO in instances)
            {
                if ((string)objMO["ServiceName"] == adapterInfo.ServiceName)
                {
                    ManagementBaseObject newMetric = objMO.GetMethodParameters("SetIPConnectionMetric");
                    // Unlike the gateway metric, IPConnectionMetric is a scalar value, not an
                    // array.
                    newMetric["IPConnectionMetric"] = metric;

                    ManagementBaseObject setGateway = objMO.InvokeMethod("SetIPConnectionMetric", newMetric, null);
                    object GateResult = setGateway.GetPropertyValue("ReturnValue");
                    if (Convert.ToInt32(GateResult) == 0)
                        return true;
                    else // Set failed
                        return false;
                }
            }

            // No match found
            return false;
        }

        /// <summary>
        /// Besides IPEnabled and ServiceName, the adapter's Caption must equal NIC exactly (Equals
        /// is case-sensitive) for the update to run.
        /// </summary>
        public bool SetDNS(string NIC, string DNS)
        {
            // Select all network adapters in the system
            ManagementObjectCollection instances = netAdapterCongigurator.GetInstances();
            foreach (ManagementObject objMO in instances)
            {
                if ((bool)objMO["IPEnabled"] == true && (string)objMO["ServiceName"] == adapterInfo.ServiceName && objMO["Caption"].Equals(NIC))
                {
                    ManagementBaseObject newDNS = objMO.GetMethodParameters("SetDNSServerSearchOrder");
                    newDNS["DNSServerSearchOrder"] = DNS.Split(',');

                    ManagementBaseObject setDNS = objMO.InvokeMethod("SetDNSServerSearchOrder", newDNS, null);
                    object newDNSServer = setDNS.GetPropertyValue("ReturnValue");
                    if (Convert.ToInt32(newDNSServer) == 0)
                        return true;
                    else // Set failed
                        return false;
                }
            }

            // No match found
            return false;
        }

        /// <summary>
        /// Matches the adapter the same way as SetDNS, then sets the primary and secondary WINS
        /// servers in one SetWINSServer call.
        /// </summary>
        public bool SetWINS(string NIC, string priWINS, string secWINS)
        {
            ManagementObjectCollection instances = netAdapterCongigurator.GetInstances();

            foreach (ManagementObject objMO in instances)
            {
                if ((bool)objMO["IPEnabled"] == true && (string)objMO["ServiceName"] == adapterInfo.ServiceName && objMO["Caption"].Equals(NIC))
                {
                    ManagementBaseObject newWINS = objMO.GetMethodParameters("SetWINSServer");
                    newWINS.SetPropertyValue("WINSPrimaryServer", priWINS);
                    newWINS.SetPropertyValue("WINSSecondaryServer", secWINS);

                    ManagementBaseObject setWINS = objMO.InvokeMethod("SetWINSServer", newWINS, null);
                    object newWINSServer = setWINS.GetPropertyValue("ReturnValue");
                    if (Convert.ToInt32(newWINSServer) == 0)
                        return true;
                    else // Set failed
                        return false;
                }
            }

            // No match found
            return false;
        }

        /// <summary>
        /// Linear scan by exact, case-sensitive property name; it returns false for an empty
        /// collection.
        /// </summary>
        protected bool Contains(PropertyDataCollection collection, string paramName)
        {
            foreach (PropertyData ppt in collection)
            {
                if (ppt.Name == paramName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null both when the name is absent and when the property's value is null, so
        /// callers cannot tell these cases apart.
        /// </summary>
        protected object GetPropertyValue(PropertyDataCollection collection, string paramName)
        {
            foreach (PropertyData ppt in collection)
            {
                if (ppt.Name == paramName)
                    return ppt.Value;
            }
            return null;
        }

        /// <summary>
        /// Compares through Convert.ToString, so a null property value becomes an empty string and
        /// matches value "".
        /// </summary>
        protected bool Contains(PropertyDataCollection collection,
            string paramName, string value)
        {
            foreach (PropertyData ppt in collection)
            {
                if (ppt.Name == paramName &&
                    Convert.ToString(ppt.Value) == value)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Toggles every Win32_NetworkAdapter whose DeviceID equals index; with index -1 nothing
        /// matches and nothing happens.
        /// </summary>
        protected void Restart(int index)
        {
            using (ManagementObjectCollection n = netAdapter.GetInstances())
            {
                // select all network adapters in the system
                foreach (ManagementObject objMO in n)
                {
                    if (Convert.ToInt32(objMO["DeviceID"]) == index)
                    {
                        // Disable runs before Enable, so the device goes through a full off/on
                        // cycle; neither result is checked.
                        objMO.InvokeMethod("Disable", null);
                        objMO.InvokeMethod("Enable", null);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the shell network connections through the COM connection manager and reconnects
        /// each one whose DeviceName appears inside ID.
        /// </summary>
        protected void RestartXP(String ID)
        {
            uint fetched;

            // Find the connection by matching the display name and reconnect it
            //
            INetConnection conn = null;
            INetConnectionManager connMgr =
                (INetConnectionManager)new ConnectionManager();
            IEnumNetConnection ienum = connMgr.EnumConnections(
                NETCONMGR_ENUM_FLAGS.NCME_DEFAULT);
            // Next fetches one connection at a time; the loop ends when no connection is returned,
            // which leaves conn null.
            ienum.Next(1, out conn, out fetched);
            while (conn != null)
            {
                try
                {
                    NETCON_PROPERTIES props = conn.GetProperties();
                    // This is a substring test, so one caption can match several connections, and
                    // an empty DeviceName matches any ID.
                    if (ID.IndexOf(props.DeviceName) != -1)
                    {
                        conn.Disconnect();
                        conn.Connect();
                    }
                }
                catch { }
                // Exceptions from one connection are ignored so that the rest are still processed.
                conn = null;
                ienum.Next(1, out conn, out fetched);
            }
        }

        /// <summary>
        /// Maps an adapter GUID string to its IPv4 interface index for the IP Helper calls,
        /// returning -1 when no interface has that Id.
        /// </summary>
        protected int GetInterfaceIndex(string id)
        {
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in adapters)
            {
                if (id == adapter.Id)
                {
                    IPv4InterfaceProperties properties = adapter.GetIPProperties().GetIPv4Properties();
                    return properties.Index;
                }
            }

            return -1;
        }

        #region IDisposable Members

        /// <summary>
        /// Releases both WMI class handles and then forces a full garbage collection; explicit
        /// disposal does not stop the finalizer from calling this again later.
        /// </summary>
        public void Dispose()
        {
            netAdapterCongigurator.Dispose();
            netAdapter.Dispose();
            GC.Collect();
        }

        #endregion
    }
}
