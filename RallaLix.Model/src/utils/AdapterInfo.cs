/*
 * Holds descriptive strings for one network adapter and a list of its static IP addresses. Its
 * constructors cover common subsets of these values, and every field starts as an empty string or
 * an empty list rather than null.
 */
using System;
using System.Collections.Generic;

namespace RallaLix.Model.utils
{
    //  Store an adapter information 
    public class AdapterInfo : IDisposable
    {

        public string Name = String.Empty;
        public string ServiceName = String.Empty;
        public string PnPId = String.Empty;
        public string BindName = String.Empty;
        public string MacAddress = String.Empty;

        public List<string> StaticIpAddress = new List<string>();

        public AdapterInfo()
        { }

        public AdapterInfo( string ServiceName)
        {
            this.ServiceName = ServiceName;
        }

        public AdapterInfo(string Name, List<string> StaticIpAddress)
        {
            this.Name = Name;
            // AddRange copies the given addresses into this instance's own list, so later changes
            // to the caller's list do not reach it.
            this.StaticIpAddress.AddRange(StaticIpAddress);
        }

        public AdapterInfo(string Name, string[] StaticIpAddress)
        {
            this.Name = Name;
            this.StaticIpAddress.AddRange(StaticIpAddress);
        }

        public AdapterInfo(string Name, string ServiceName, string PnPId)
            : this(ServiceName)
        {
            this.Name = Name;
            this.PnPId = PnPId;
        }

        /// <summary>
        /// Chains to the name-and-array constructor, which sets Name and copies the addresses;
        /// ServiceName and PnPId are then filled here.
        /// </summary>
        public AdapterInfo(string Name, string ServiceName, string PnPId, string[] StaticIpAddress)
            : this(Name, StaticIpAddress)
        {
            this.ServiceName = ServiceName;
            this.PnPId = PnPId;
            
        }

        public Boolean IsInvalid
        {
            get
            {
                // An adapter counts as invalid whenever it has no service name, whatever its other
                // fields hold.
                return StringUtils.IsEmpty(ServiceName);
            }
        }

        public void Dispose()
        {
            // Dispose only empties the address list and leaves the string fields as they are.
            StaticIpAddress.Clear();
        }
    }

}
