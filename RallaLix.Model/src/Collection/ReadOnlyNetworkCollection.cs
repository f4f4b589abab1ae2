/*
 * Fixes ReadOnlyBaseCollection to INetworkBase and adds lookups by network ID. Both lookups scan
 * in list order and stop at the first match.
 */
using System;
using RallaLix.Model.Collection;

namespace RallaLix.Model.Collection
{
    [Serializable()]
    public class ReadOnlyNetworkCollection : ReadOnlyBaseCollection<INetworkBase>
    {
        #region Constructors

        public ReadOnlyNetworkCollection():base()
        {
        }
        /// <summary>
        /// isAllowDuplicates is not kept here; NetworkCollection stores it in its own field.
        /// </summary>
        public ReadOnlyNetworkCollection(bool isAllowDuplicates):base()
        {
        }
        public ReadOnlyNetworkCollection(ICollectionContainer<INetworkBase> owner, string propertyName):base(owner, propertyName)
        {
        }
        public ReadOnlyNetworkCollection(bool isAllowDuplicates, ICollectionContainer<INetworkBase> owner, string propertyName):base(owner, propertyName)
        {
        }
        #endregion Constructors
        /// <summary>
        /// Returns the position of the first network whose NetID equals netId, or -1, counted in
        /// the same order the indexer uses.
        /// </summary>
        public int IndexOf(string netId)
        {
            int i=0;
            foreach (INetworkBase network in this)
            {
                if (network.NetID == netId)
                {
                    return i;
                }
                i++;
            }
            return -1;
        }
        /// <summary>
        /// Returns null when no network matches; a null entry in the list throws when its NetID is
        /// read.
        /// </summary>
        public INetworkBase GetObjectById(string netId)
        {
            foreach (INetworkBase network in this)
            {
                if (network.NetID == netId)
                {
                    return network;
                }
            }
            return null;
        }
    }
}
