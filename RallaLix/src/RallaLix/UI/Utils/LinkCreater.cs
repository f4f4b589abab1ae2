using System;
using System.IO;
using System.Text;

namespace RallaLix.UI.Utils
{
    /// <summary>
    /// A link to a member's computer in the shares folder: an Internet shortcut file
    /// ("name.url") whose URL is the member's address, with the description, the encrypted owner
    /// and the member's user id beside it.
    /// </summary>
    public class LinkCreater : IDisposable
    {
        private const string SECTION = "[InternetShortcut]";
        private const string EXTENSION = ".url";

        private string path;
        private string description = string.Empty;
        private string fileOwner = string.Empty;
        private string userId = string.Empty;
        private string target = string.Empty;

        public LinkCreater(string folderName, string fileName, string description, string fileOwner, string userId, string target)
            : this(folderName, fileName)
        {
            this.description = description;
            this.fileOwner = fileOwner;
            this.userId = userId;
            this.target = target;
        }

        public LinkCreater(string folderName, string fileName)
            : this(Path.Combine(folderName, fileName + EXTENSION))
        {
        }

        /// <summary>
        /// An existing link file, read now.
        /// </summary>
        public LinkCreater(string file)
        {
            this.path = file;
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    if (line.StartsWith("UserID="))
                        this.userId = line.Substring("UserID=".Length);
                }
            }
        }

        public bool Exists()
        {
            return File.Exists(path);
        }

        /// <summary>
        /// True when the link file exists and is the link to this member.
        /// </summary>
        public bool Exists(string userId)
        {
            return Exists() && IsUser(userId);
        }

        public bool IsUser(string userId)
        {
            return this.userId == userId;
        }

        public void Save()
        {
            StringBuilder link = new StringBuilder();
            link.AppendLine(SECTION);
            link.AppendLine("URL=file:" + target.Replace('\\', '/'));
            link.AppendLine("Comment=" + description);
            link.AppendLine("Owner=" + fileOwner);
            link.AppendLine("UserID=" + userId);
            File.WriteAllText(path, link.ToString());
        }

        public void Dispose()
        {
        }
    }
}
