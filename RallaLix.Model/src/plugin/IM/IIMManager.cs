namespace RallaLix.Model.plugin.IM
{
    public interface IIMManager : IPlugin
    {
        /// <summary>
        /// Chat bundles the sender and receiver the plug-in uses.
        /// </summary>
        IIMChat Chat { get; }

        /// <summary>
        /// IM本次使用者。
        /// </summary>
        IContactBase Owner { get; set; }

        /// <summary>
        /// IM窗口。
        /// </summary>
        IIMWindow IMWindow { get; }
    }

}
