/*
 * Bundles one chat message with its contact and net id into an object whose values are fixed at
 * construction and exposed read-only.
 */
namespace RallaLix.Model.plugin.IM
{
    /// <summary>
    /// chat消息内容 
    /// </summary>
    public class MsgContent
    {
        IContactBase contact;
        string netId = string.Empty;
        string message = string.Empty;
        /// <summary>
        /// Stores the arguments as given with no null checks, so a null contact, net id or message
        /// is kept and returned as null.
        /// </summary>
        public MsgContent(IContactBase contact,string netId, string message)
        {
            this.contact = contact;
            this.message = message;
            this.netId = netId;
        }
        public string Message
        {
            get { return message; }
        }
        public IContactBase Contact
        {
            get { return contact; }
        }
        public string NetId
        {
            get { return netId; }
        }
    }
}
