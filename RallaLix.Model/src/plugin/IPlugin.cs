/*
 * Declares a named plugin that can be torn down through Destroy.
 */
namespace RallaLix.Model.plugin
{
    public interface IPlugin
    {
        /// <summary>
        /// 插件名称。
        /// </summary>
        string Name { get; }

        void Destroy();
    }
}
