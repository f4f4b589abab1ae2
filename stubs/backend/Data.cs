// Stand-in for the product's servers (which can't be had here): the kept data and its file. Plain
// classes written with XmlSerializer after every change and read back at start.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Backend
{
    public class UserRecord
    {
        public long Id;
        public string Username;
        public string PasswordSha1;
        public string Fname;
        public string Lname;
        public string Email;
        public string Alias;
    }

    public class MemberRecord
    {
        public string Username;
        // 1 joined, 0 invited.
        public int Status;
    }

    public class NetworkRecord
    {
        public long Id;
        public string Name;
        public string Owner;
        public List<MemberRecord> Members = new List<MemberRecord>();
    }

    // One pending notification in the queue of its recipient.
    public class NotificationRecord
    {
        public long Id;
        public string Recipient;
        public int Type;
        public long Network;
        public string Member;
    }

    // A forgot-account request answered with success: the reminder the real servers would mail.
    public class ReminderRecord
    {
        public string Kind;
        public string Username;
        public string Email;
        public System.DateTime Time;
    }

    [XmlRoot("backend")]
    public class Data
    {
        public List<UserRecord> Users = new List<UserRecord>();
        public List<NetworkRecord> Networks = new List<NetworkRecord>();
        public List<NotificationRecord> Notifications = new List<NotificationRecord>();
        public List<ReminderRecord> Reminders = new List<ReminderRecord>();
        // The update version file; NoVersionFile makes it answer 404.
        public bool NoVersionFile = true;
        public string VersionAvailable;
        public string VersionRequired;
        public string VersionUpgrade;
        public long LastUserId;
        public long LastNetworkId;
        public long LastNotificationId;

        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(Data));

        public static Data Load(string path)
        {
            if (!File.Exists(path))
            {
                return new Data();
            }
            using (var s = File.OpenRead(path))
            {
                return (Data)serializer.Deserialize(s);
            }
        }

        public void Save(string path)
        {
            string temp = path + ".tmp";
            using (var s = File.Create(temp))
            {
                serializer.Serialize(s, this);
            }
            if (File.Exists(path))
            {
                File.Replace(temp, path, null);
            }
            else
            {
                File.Move(temp, path);
            }
        }
    }
}
