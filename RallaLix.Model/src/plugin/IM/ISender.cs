/*
 * Declares a message sender that takes one MsgContent per Send call.
 */
namespace RallaLix.Model.plugin.IM
{
    public interface ISender
    {
        void Send(MsgContent content);
    }
}
