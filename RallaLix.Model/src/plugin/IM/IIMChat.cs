namespace RallaLix.Model.plugin.IM
{
    /// <summary>
    /// Both parts have setters, so either can be replaced at run time.
    /// </summary>
    public interface IIMChat
    {
        /// <summary>
        /// 消息发送器。
        /// </summary>
        ISender Sender { get; set; }
        /// <summary>
        /// 消息接收器。
        /// </summary>
        IReceiver Receiver { get; set; }
    }

}
