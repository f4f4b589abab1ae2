using RallaLix.Model.utils.Options;

namespace ObdaRa.Utils.Options
{
    /// <summary>
    /// Agent proxy settings contract; adds nothing to the shared one.
    /// </summary>
    public interface IAgentNetProxyData : INetProxyData
    {
    }
}
