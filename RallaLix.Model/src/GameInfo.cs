/*
 * Defines serializable holders for game and user details. GameInfo takes its name, description and
 * network ID either from a positional string array or from separate arguments, and it keeps a
 * contact list that callers fill in place. UserInfo is a plain record of three fields.
 */
using System;
using System.Collections;

namespace RallaLix.Model
{
    [Serializable()]
    public class GameInfo
    {
        private string gamename = string.Empty;
        private string description = string.Empty;
        /// <summary>
        /// Exposed only through a getter, so callers add to this same list rather than replace it.
        /// </summary>
        private ArrayList contacts = new ArrayList();
        private string ip = string.Empty;
        private string fbNetId = string.Empty;
        private string friendName = string.Empty;

        public GameInfo()
        { }
        /// <summary>
        /// Reads up to three positions in the order name, description, network ID; missing
        /// positions stay empty and extra ones are ignored. For example, {"Chess", "Board"} gives
        /// Name Chess, Description Board and an empty FBNetId, and a null array leaves every field
        /// empty.
        /// </summary>
        public GameInfo(string[] gameinfo)
        {
            if (gameinfo != null)
            {
                gamename = gameinfo.Length > 0 ? gameinfo[0] : string.Empty;
                description = gameinfo.Length > 1 ? gameinfo[1] : string.Empty;
                fbNetId = gameinfo.Length > 2 ? gameinfo[2] : string.Empty;
            }
        }
        /// <summary>
        /// Leaves IP and FBNetId empty. FBNetId has no setter, so only the array constructor can
        /// fill it. Null arguments are stored as given.
        /// </summary>
        public GameInfo(string gamename, string description, string friendName)
        {
            this.gamename = gamename;
            this.description = description;
            this.friendName = friendName;
        }

        public string Name
        {
            get
            {
                return gamename;
            }
            set
            {
                gamename = value;
            }
        }
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
        public ArrayList Contacts
        {
            get
            {
                return contacts;
            }
        }
        public string IP
        {
            get
            {
                return ip;
            }
            set
            {
                ip = value;
            }
        }
        public string FBNetId
        {
            get
            {
                return fbNetId;
            }
        }
        public string FriendName
        {
            get
            {
                return friendName;
            }
            set
            {
                friendName = value;
            }
        }

    }

    /// <summary>
    /// Any field a constructor does not set stays an empty string, not null.
    /// </summary>
    public class UserInfo
    {
        public string UserId = string.Empty;
        public string FName = string.Empty;
        public string LName = string.Empty;
        public UserInfo()
        {
        }
        public UserInfo(string userId)
        {
            this.UserId = userId;
        }
        public UserInfo(string userId, string fName, string lName)
        {
            this.UserId = userId;
            this.FName = fName;
            this.LName = lName;
        }
    }
}
