namespace RallaLix.Model.plugin.IM
{
    public interface IIMWindow
    {
        /// <summary>
        /// 显示到最佳位置。
        /// </summary>
        /// <param name="msgContent">消息内容。</param>
        /// <param name="isBottom">是否定位到最底部而否。</param>
        void Show(MsgContent msgContent, bool isBottom);

        /// <summary>
        /// Enable is applied per user ID.
        /// </summary>
        void Enable(string userId, bool enablerich);
    }

}
