using System;
using System.Runtime.Serialization;
using RallaLix.Model.utils;
using RallaLix.Model.utils.Options;

namespace Leaf.WebClient
{
    /// <summary>
    /// A profile folder of the user, named for the page and resolved from its CSIDL.
    /// </summary>
    [DataContract]
    public class ProfileDirStructureExt : ProfileDirStructure
    {
        public ProfileDirStructureExt(String name, CSIDL folder)
            : base(name, Configuration.GetSpecialFolderPath(folder))
        {
        }
    }
}
