/*
 * Keeps ContactHelper entries in a BaseCollection and adds bulk add, removal by network ID, and
 * lookups by user name and network ID. It also counts entries by member state, by invite status,
 * or by network ID together with state. Searches walk the list in order and return the first
 * match, or -1 or null when nothing matches. The count overloads scan every entry.
 */
using System;
using RallaLix.Model.Collection;

namespace RallaLix.UI.Utils.Collections
{
    /// <summary>
    /// A collection of Contact Helpers
    /// </summary>
    [Serializable]
    public class ContactHelperCollection : BaseCollection<ContactHelper>
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ContactHelperCollection()
        {
        }

        /// <summary>
        /// The method adds the objects
        /// </summary>
        /// <param name="obj">Objects for adding</param>
        public void AddRange(ContactHelper[] obj)
        {
            // Adds the entries one by one in array order.
            for (int i = 0; i < obj.Length; i++)
            {
                this.Add(obj[i]);
            }
        }

        /// <summary>
        /// Remove a device from the list of the group
        /// </summary>
        /// <param name="networkId">NetworkID to remove</param>
        public void Remove(string networkId)
        {
            // base.Count reaches the inherited count, because the Count methods declared below
            // share its name.
            while (base.Count > 0)
            {
                // An empty user name makes IndexOf match on network ID alone. Each pass removes
                // the first match until none remain; for example, three entries with the same ID
                // take three removals, and the fourth search returns -1.
                int i = IndexOf(string.Empty, networkId);
                if (i != -1) this.RemoveAt(i);
                else break;
            }
        }

        /// <summary>
        /// Find owner contact in this group
        /// </summary>
        /// <param name="networkId">A network ID to find</param>
        /// <returns>An owner contact/returns>
        public ContactHelper GetOwner(string networkID)
        {
            foreach (ContactHelper c in this)
            {
                // The owner is the first entry with this network ID whose Visible is false; null
                // is returned if there is none.
                if (c.NetworkID == networkID && c.Visible == false)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares one collection object with existing collection object
        /// </summary>
        /// <param name="obj">Object for comparing</param>
        /// <returns>The index of object/returns>
        public int IndexOf(string username)
        {
            int index = 0;

            foreach (ContactHelper member in this)
            {
                // string.Equals is an ordinal, case-sensitive comparison.
                if (member.UserName.Equals(username))
                {
                    return index;
                }
                index++;
            }

            return -1;
        }

        /// <summary>
        /// Compares one collection object with existing collection object
        /// </summary>
        /// <param name="obj">Object for comparing</param>
        /// <returns>The index of object/returns>
        public int IndexOf(string username, string networkID)
        {
            int index = 0;

            // A null or empty user name switches the search to matching on network ID only.
            if (username != null && username != string.Empty)
            {
                foreach (ContactHelper member in this)
                {
                    if (member.UserName == username && member.NetworkID == networkID)
                    {
                        return index;
                    }
                    index++;
                }
            }
            else
            {
                foreach (ContactHelper member in this)
                {
                    if (member.NetworkID.Equals(networkID))
                    {
                        return index;
                    }
                    index++;
                }
            }

            return -1;
        }

        /// <summary>
        /// Count of members collection by deifne state
        /// </summary>
        /// <param name="stMem">State of contact to count</param>
        /// <returns>Count of members</returns>
        public int Count(StateMember stMem)
        {
            int count = 0;

            foreach (ContactHelper member in this)
            {
                // Counts every entry in the given state; an empty collection gives 0.
                if (member.CurrentState == stMem)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Count of members collection by deifne state
        /// </summary>
        /// <param name="stMem">State of contact to count</param>
        /// <returns>Count of members</returns>
        public int Count(int inviteState)
        {
            int count = 0;

            foreach (ContactHelper member in this)
            {
                // Compares the integer invite status directly.
                if (member.InviteStatus == inviteState)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Count of members collection by define state and network ID
        /// </summary>
        /// <param name="netID">Network ID of member to count</param>
        /// <param name="stMem">State of contact to count</param>
        /// <returns>Count of members</returns>
        public int Count(string netID, StateMember stMem)
        {
            int count = 0;

            foreach (ContactHelper member in this)
            {
                // An entry is counted only when both its network ID and its state match.
                if (member.NetworkID == netID && member.CurrentState == stMem)
                {
                    count++;
                }
            }

            return count;
        }
    }
}
