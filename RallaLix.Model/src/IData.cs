using RallaLix.Model.Collection;

namespace RallaLix.Model
{
    /// <summary>
    /// The networks the client shows, as other programs reach them through the main window.
    /// </summary>
    public interface IData
    {
        ReadOnlyNetworkCollection Networks { get; }


        /// <summary>
        /// True when a member has this IP and answers.
        /// </summary>
        bool VerifyConnection(string IP);
    }
}
