namespace RallaLix.Model
{
    /// <summary>
    /// A member of a network as the collections and the UI see it.
    /// </summary>
    public interface IContactBase
    {
        string UserID { get; }


        string FirstName { get; }


        string LastName { get; }


        string Email { get; }


        string Alias { get; }


        /// <summary>
        /// A MemberNodeStatus value.
        /// </summary>
        int Status { get; }


        /// <summary>
        /// A MemberInviteStatus value.
        /// </summary>
        int InviteStatus { get; }


        string IP { get; }


        bool IsConnected { get; }


        IVirtualP2PConn VirtualConn { get; }


        string GetFriendlyName();
    }

    /// <summary>
    /// Disabled (0) is a member that has not joined the network.
    /// </summary>
    public enum MemberNodeStatus
    {
        Disabled = 0,
        Enabled = 1
    }

    public enum MemberInviteStatus
    {
        Pending = 0
    }
}
