using System;
using System.Collections.Generic;

using RallaLix.Model.Collection;

namespace RallaLix.UI.Controls
{
    /// <summary>
    /// this class stores the connection state of a user
    /// </summary>
    public class ReallyP2PConn
    {
        /// <summary>
        /// the host IP and this userId will be added only when
        /// really p2p connection based on sockets is initiated
        /// </summary>
        private bool isReallyP2PConn = false;

        /// <summary>
        /// this counter is used for controlling connection states
        /// visible or not visible MemberNode node
        /// </summary>
        private int _CountTryingP2PConn = 0;

        /// <summary>
        /// counts of the connecion states via proxy for this node
        /// </summary>
        public int CountVirtualP2PConn = 0;

        /// <summary>
        /// the enumerator stores states of the current ReallyP2PConn
        /// </summary>
        public Model.utils.P2PCONN_STATE CurrentConnection = Model.utils.P2PCONN_STATE.NoP2PConn;

        /// <summary>
        /// true if the proxy server will be used for the connection
        /// false if the p2p socket based connection will be used
        /// </summary>
        public bool IsProxy = false;

        /// <summary>
        /// UserId is the lookup key for every search in ReallyP2PConnMap; IP is cleared whenever
        /// IsReallyP2PConn goes from true to false.
        /// </summary>
        public string UserId = string.Empty;
        public string FullName = string.Empty;
        public string IP = string.Empty;

        /// <summary>
        /// constructor of the object
        /// </summary>
        /// <param name="userId">the user id of the user that should 
        /// be connected to</param>
        public ReallyP2PConn(string userId, string FName, string LName)
        {
            this.UserId = userId;
            // With FName "Ann" and LName "Lee" this gives "Ann Lee"; a null part formats as empty,
            // so a missing last name leaves a trailing space.
            this.FullName = string.Format("{0} {1}", FName, LName);
        }

        /// <summary>
        /// The setter logs every assignment, even when the value does not change, so each increment
        /// or decrement by VirtualP2PConn.ConnTask shows up on the console.
        /// </summary>
        public int CountTryingP2PConn
        {
            get
            {
                return _CountTryingP2PConn;
            }
            set
            {
                this._CountTryingP2PConn = value;
                Model.utils.Configuration.ToConsole("Current count of the connection trying is {0} for user - {1}", new System.Object[2]{_CountTryingP2PConn.ToString(), UserId});
            }
        }

        /// <summary>
        /// accessor method for change states of this node
        /// </summary>
        public bool IsReallyP2PConn
        {

            // IP is reset only on a real change from true to false, so setting false twice in a
            // row does nothing the second time.
            set
            {
                if (isReallyP2PConn != value)
                {
                    isReallyP2PConn = value;
                    if (isReallyP2PConn == false)
                    {
                        IP = string.Empty;
                    }
                }
            }
            get
            {
                return isReallyP2PConn;
            }
        }
    }
    /// <summary>
    /// this class is a pseudo collection 
    /// it stores a map for units based on ReallyP2PConn class
    /// </summary>
    public abstract class ReallyP2PConnMap
    {
        /// <summary>
        /// the list for storing ReallyP2PConn objects
        /// </summary>
        private static List<ReallyP2PConn> map = new List<ReallyP2PConn>();
        /// <summary>
        /// this method adds inti the list by user id
        /// </summary>
        /// <param name="userId">the user id</param>
        public static void AddUser(string userId, string FName, string LName)
        {
            // The whole list is scanned without stopping at the first match, so adding an existing
            // user id is a no-op and the first name given for that id is kept.
            bool isThere = false;
            foreach (ReallyP2PConn conn in map)
            {
                if (conn.UserId == userId)
                {
                    isThere = true;
                }
            }
            if (isThere == false)
            {
                map.Add(new ReallyP2PConn(userId, FName, LName));
            }
        }
        /// <summary>
        /// this method removes a user from the map
        /// </summary>
        /// <param name="userId">the user id</param>
        public static void RemoveUser(string userId)
        {
            // If several entries share the id, the last one found is removed; if none match,
            // removeConn stays null and List.Remove(null) removes nothing and returns false.
            ReallyP2PConn removeConn = null;
            foreach (ReallyP2PConn conn in map)
            {
                if (conn.UserId == userId)
                {
                    removeConn = conn;
                }
            }
            // Remove is called after the loop ends, because removing from the list while
            // enumerating it would throw.
            map.Remove(removeConn);
        }
        /// <summary>
        /// this method removes all users from map
        /// </summary>
        public static void Clear()
        {
            map.Clear();
        }
        /// <summary>
        /// gets an instance of ReallyP2PConn by userid
        /// </summary>
        /// <param name="userId">the user id</param>
        /// <returns>instance of ReallyP2PConn</returns>
        public static ReallyP2PConn GetConn(string userId)
        {
            // Returns null for an unknown id; VirtualP2PConn and MemberNode.EnableNode dereference
            // this result directly, so the user must be added here before those members are used.
            foreach (ReallyP2PConn conn in map)
            {
                if (conn.UserId == userId)
                {
                    return conn;
                }
            }
            return null;
        }

        /// <summary>
        /// this method gets a connected user id by the hoseet.
        /// </summary>
        /// <param name="hostname">value of the host</param>
        /// <returns>user id or an empty string 
        /// if no matches found</returns>
        public static string GetUserIdByIp(string hostname)
        {
            // Only the first match is returned, and an empty hostname matches any entry whose IP
            // was never set or was cleared.
            foreach (ReallyP2PConn conn in map)
            {
                if (conn.IP == hostname)
                {
                    return conn.UserId;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// this method gets an IP of the userId
        /// </summary>
        /// <param name="userId">the given user id</param>
        /// <returns>value of the ip for the user id 
        /// or an empty string if the user not found</returns>
        public static string GetIpByUserId(string userId)
        {
            foreach (ReallyP2PConn conn in map)
            {
                if (conn.UserId == userId)
                {
                    return conn.IP;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// thie method gets a collection of ReallyP2PConn objects
        /// </summary>
        /// <returns>collection of ReallyP2PConn objects</returns>
        public static List<ReallyP2PConn> GetConns()
        {
            // The live static list is returned, not a copy, so callers that add or remove through
            // it change the map itself.
            return map;
        }

        /// <summary>
        /// this method gets value of current count of connections
        /// states labeled by IsReallyP2PConn attributes
        /// </summary>
        /// <returns>value of count</returns>
        public static int GetReallyConnCount()
        {
            // Counts only entries flagged through IsReallyP2PConn, which SetNewP2PConnState sets
            // for RealP2PConn and clears for NoP2PConn or UnknownP2PConn.
            int rValue = 0;
            foreach (ReallyP2PConn conn in map)
            {
                if (conn.IsReallyP2PConn == true)
                {
                    rValue += 1;
                }
            }
            return rValue;
        }

        /// <summary>
        /// this method changes a status of the connection state
        /// </summary>
        /// <param name="userId">the user id</param>
        /// <param name="p2pConnSate">the enumerator for connection state</param>
        public static void SetNewP2PConnState(
            string userId,
            Model.utils.P2PCONN_STATE p2pConnSate)
        {
            foreach (ReallyP2PConn conn in map)
            {
                if (conn.UserId == userId)
                {
                    conn.CurrentConnection = p2pConnSate;
                    // States other than RealP2PConn, NoP2PConn and UnknownP2PConn update
                    // CurrentConnection but leave IsReallyP2PConn and IP as they were.
                    if (p2pConnSate == Model.utils.P2PCONN_STATE.RealP2PConn)
                    {
                        conn.IsReallyP2PConn = true;
                    }
                    else if (p2pConnSate == Model.utils.P2PCONN_STATE.NoP2PConn 
                                || p2pConnSate == Model.utils.P2PCONN_STATE.UnknownP2PConn)
                    {
                        conn.IsReallyP2PConn = false;
                    }
                }
            }
        }

        /// <summary>
        /// this method gets a status of the connecton
        /// </summary>
        /// <param name="userId">the user id</param>
        /// <returns>enumerator representace the connection state</returns>
        public static Model.utils.P2PCONN_STATE GetP2PConnState(string userId)
        {
            foreach (ReallyP2PConn conn in map)
            {
                if (conn.UserId == userId)
                {
                    return conn.CurrentConnection;
                }
            }
            // An unknown user id reports UnknownP2PConn, the same value a stored entry can hold,
            // so callers cannot tell the two cases apart.
            return Model.utils.P2PCONN_STATE.UnknownP2PConn;
        }

        /// <summary>
        /// this method gets a list of id users that has the connection
        /// at present
        /// </summary>
        /// <returns>a list of user id</returns>
        public static List<string> GetUsers(Model.utils.P2PCONN_STATE p2pConnSate)
        {
            List<string> users = new List<string>();
            foreach (ReallyP2PConn conn in map)
            {
                if (conn.CurrentConnection == p2pConnSate)
                {
                    users.Add(conn.UserId);
                }
            }
            return users;
        }

        /// <summary>
        /// this method gets all users that have connected via proxy
        /// </summary>
        /// <returns>the list of users</returns>
        public static List<ReallyP2PConn> LimitedConnectedUsers()
        {
            // Builds a new list on each call, so the result can be changed freely without touching
            // the map.
            List<ReallyP2PConn> LConnConns = new List<ReallyP2PConn>();
            foreach(ReallyP2PConn conn in GetConns())
            {
                if(conn.IsProxy == true)
                {
                    LConnConns.Add(conn);
                }
            }
            return LConnConns;
        }
    }
}
