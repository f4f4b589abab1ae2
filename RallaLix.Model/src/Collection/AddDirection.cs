/*
 * Two ends an element can be added at; Forward equals ToEnd.
 */
namespace RallaLix.Model.Collection
{
    /// <summary>
    /// 集合中元素的添加方向。
    /// </summary>
    public enum AddDirection
    {
        ToEnd, ToBegin,
        Forward = ToEnd
    }
}
