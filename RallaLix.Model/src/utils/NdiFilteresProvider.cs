using System;
using Microsoft.Win32;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// The NDIS filter limit of Windows (MaxNumFilters, 8 unless set) and the number of filter
    /// drivers installed (network services whose Ndi key names a FilterClass).
    /// </summary>
    public class NdiFilteresProvider
    {
        private const string KEY_NETWORK = @"SYSTEM\CurrentControlSet\Control\Network";
        private const string KEY_NETSERVICE = KEY_NETWORK + @"\{4d36e974-e325-11ce-bfc1-08002be10318}";
        private const string VAL_MAX_FILTERS = "MaxNumFilters";

        public int GetMaxNumFilters()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KEY_NETWORK))
            {
                return key != null ? Convert.ToInt32(key.GetValue(VAL_MAX_FILTERS, 8)) : 8;
            }
        }

        public void SetMaxNumFilters(int count)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KEY_NETWORK))
            {
                key.SetValue(VAL_MAX_FILTERS, count, RegistryValueKind.DWord);
            }
        }

        public int GetInstalledNumFilters()
        {
            int count = 0;
            using (RegistryKey services = Registry.LocalMachine.OpenSubKey(KEY_NETSERVICE))
            {
                if (services == null)
                    return 0;
                foreach (string name in services.GetSubKeyNames())
                {
                    using (RegistryKey ndi = services.OpenSubKey(name + @"\Ndi"))
                    {
                        if (ndi != null && ndi.GetValue("FilterClass") != null)
                            count++;
                    }
                }
            }
            return count;
        }
    }
}
