using System.Runtime.Serialization;

namespace RallaLix.Model.utils.Options
{
    /// <summary>
    /// A string that the options surrogates write in their own form (URL-encoded in JSON).
    /// </summary>
    [DataContract]
    public class EncodedString
    {
        public EncodedString()
        {
        }

        public EncodedString(string data)
        {
            Data = data;
        }

        [DataMember]
        public string Data { get; set; }
    }
}
