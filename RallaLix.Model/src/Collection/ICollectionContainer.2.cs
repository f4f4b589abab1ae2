namespace RallaLix.Model.Collection
{
    /// <summary>
    /// 集合容器。
    /// </summary>
    public interface ICollectionContainer<T>
    {
        /// <summary>
        /// 向集合中添加新的元素。
        /// </summary>
        /// <param name="propertyName">集合属性的名称。</param>
        /// <param name="args">元素添加事件参数。</param>
        void Added(string propertyName, ElementAdded<T> args);

        /// <summary>
        /// 向集合中插入新的元素。
        /// </summary>
        /// <param name="propertyName">集合属性的名称。</param>
        /// <param name="args">元素插入事件参数。</param>
        void Inserted(string propertyName, ElementInserted<T> args);

        /// <summary>
        /// 清除集合中所有的元素。
        /// </summary>
        /// <param name="propertyName">集合属性的名称。</param>
        void Cleared(string propertyName, ElementRemoved<T> args);

        /// <summary>
        /// 从集合中删除新的元素。
        /// </summary>
        /// <param name="propertyName">集合属性的名称。</param>
        /// <param name="args">元素删除事件参数。</param>
        void Removed(string propertyName, ElementRemoved<T> args);
    }
}
