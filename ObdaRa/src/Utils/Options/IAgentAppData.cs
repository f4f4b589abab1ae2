/*
 * Contract for the agent-specific application settings that AgentAppData implements on top of
 * IAppData. AgentAppData's Clone and CloneFromJson cast their argument to this interface.
 */
using System.Runtime.Serialization;

using RallaLix.Model.utils.Options;

namespace ObdaRa.Utils.Options
{
    public interface IAgentAppData : IAppData
    {
        [DataMember]
        bool AutoAuthorization { get; set; }

        [DataMember]
        string LastAuthorizedUser { get; set; }

        [DataMember]
        SessionData SessionInfo { get; set; }

        [DataMember]
        bool EnableReadyDropFolder { get; set; }

        [DataMember]
        bool AutoStartReadyDrop { get; set; }

        [DataMember]
        string Priority { get; set; }
    }

    
}
