using System;
using Microsoft.Win32;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// Settings of a network adapter in its device class key, found by its ComponentId.
    /// </summary>
    public class NetCfg : IDisposable
    {
        private const string KEY_NET_CLASS = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e972-e325-11ce-bfc1-08002be10318}";

        /// <summary>
        /// Sets the adapter's device type (*NdisDeviceType, 1 = endpoint, kept out of the network
        /// list) and MediaStatus (1 = always connected). False when no adapter has componentId.
        /// </summary>
        public bool SetAdapterTypeAndMediaStatus(string componentId, string deviceType, string mediaStatus)
        {
            using (RegistryKey adapters = Registry.LocalMachine.OpenSubKey(KEY_NET_CLASS))
            {
                if (adapters == null)
                    return false;
                foreach (string name in adapters.GetSubKeyNames())
                {
                    using (RegistryKey adapter = adapters.OpenSubKey(name))
                    {
                        if (adapter == null || !string.Equals(Convert.ToString(adapter.GetValue("ComponentId")), componentId, StringComparison.OrdinalIgnoreCase))
                            continue;
                    }
                    using (RegistryKey adapter = adapters.OpenSubKey(name, true))
                    {
                        adapter.SetValue("*NdisDeviceType", int.Parse(deviceType), RegistryValueKind.DWord);
                        adapter.SetValue("MediaStatus", mediaStatus);
                        return true;
                    }
                }
            }
            return false;
        }

        public void Dispose()
        {
        }
    }
}
