// Stand-in for System.Management (WMI), whose ManagementClass Mono does not implement. Compiled into
// RallaLix.Model off Windows only. It knows one machine: the product's virtual network adapter
// (service name = RallaLix.Model Settings ADAPTER_ID), as a Win32_NetworkAdapterConfiguration and a
// Win32_NetworkAdapter instance. Their methods record what they are given (addresses, gateways,
// metric, DHCP, enabled state) and report ReturnValue 0. Only the members NetworkAdapterConfiguration
// calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class InvokeMethodOptions
    {
    }

    public class PropertyData
    {
        public string Name { get; internal set; }
        public object Value { get; internal set; }
    }

    public class PropertyDataCollection : IEnumerable
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string, object> pair in values)
            {
                yield return new PropertyData { Name = pair.Key, Value = pair.Value };
            }
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        public object this[string name]
        {
            get { object value; Properties.values.TryGetValue(name, out value); return value; }
            set { Properties.values[name] = value; }
        }

        public object GetPropertyValue(string name)
        {
            return this[name];
        }

        public void SetPropertyValue(string name, object value)
        {
            this[name] = value;
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        // Which parameter of each method lands in which property of the instance.
        private static readonly Dictionary<string, string[]> methods = new Dictionary<string, string[]>
        {
            { "EnableStatic", new[] { "IPAddress", "IPAddress", "SubnetMask", "IPSubnet" } },
            { "SetGateways", new[] { "DefaultIPGateway", "DefaultIPGateway", "GatewayCostMetric", "GatewayCostMetric" } },
            { "SetIPConnectionMetric", new[] { "IPConnectionMetric", "IPConnectionMetric" } },
            { "SetIPUseZeroBroadcast", new[] { "IPUseZeroBroadcast", "IPUseZeroBroadcast" } },
            { "SetDNSServerSearchOrder", new[] { "DNSServerSearchOrder", "DNSServerSearchOrder" } },
            { "SetWINSServer", new[] { "WINSPrimaryServer", "WINSPrimaryServer", "WINSSecondaryServer", "WINSSecondaryServer" } },
        };

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject();
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            string[] map;
            if (methods.TryGetValue(methodName, out map))
            {
                for (int i = 0; i < map.Length; i += 2)
                {
                    this[map[i + 1]] = inParameters[map[i]];
                }
            }
            else if (methodName == "EnableDHCP")
            {
                this["DHCPEnabled"] = true;
            }
            else if (methodName == "ReleaseDHCPLease")
            {
                this["IPAddress"] = new string[0];
            }
            ManagementBaseObject result = new ManagementBaseObject();
            result["ReturnValue"] = 0u;
            return result;
        }

        public object InvokeMethod(string methodName, object[] args)
        {
            this["NetEnabled"] = methodName == "Enable";
            return 0u;
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementClass : IDisposable
    {
        private static readonly Dictionary<string, List<ManagementObject>> instances = new Dictionary<string, List<ManagementObject>>();
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            lock (instances)
            {
                if (instances.Count == 0)
                {
                    string serviceName = RallaLix.Model.Properties.Settings.Default.ADAPTER_ID;
                    ManagementObject config = new ManagementObject();
                    config["ServiceName"] = serviceName;
                    config["Caption"] = config["Description"] = serviceName + " virtual adapter";
                    config["SettingID"] = serviceName;
                    config["Index"] = 1u;
                    config["IPEnabled"] = true;
                    config["IPAddress"] = new string[0];
                    config["MACAddress"] = string.Empty;
                    ManagementObject adapter = new ManagementObject();
                    adapter["DeviceID"] = "1";
                    adapter["ServiceName"] = serviceName;
                    adapter["NetEnabled"] = true;
                    instances["Win32_NetworkAdapterConfiguration"] = new List<ManagementObject> { config };
                    instances["Win32_NetworkAdapter"] = new List<ManagementObject> { adapter };
                }
                List<ManagementObject> list;
                return new ManagementObjectCollection(instances.TryGetValue(path, out list) ? list : new List<ManagementObject>());
            }
        }

        public void Dispose()
        {
        }
    }
}
