using System.Runtime.Serialization;

namespace RallaLix.Model.utils.Options
{
    /// <summary>
    /// A named folder of the user's profile, as handed to the page.
    /// </summary>
    [DataContract]
    public class ProfileDirStructure
    {
        public ProfileDirStructure(string name, string path)
        {
            Name = name;
            Path = path;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Path { get; set; }
    }
}
