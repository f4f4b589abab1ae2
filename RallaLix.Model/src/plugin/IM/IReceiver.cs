/*
 * Declares a message receiver that takes one MsgContent per call.
 */
namespace RallaLix.Model.plugin.IM
{
    /// <summary>
    /// 消息接收器。
    /// </summary>
    public interface IReceiver
    {
        void Receive(MsgContent content);
    }
}
