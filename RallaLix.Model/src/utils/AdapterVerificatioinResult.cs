/*
 * Implicit values are NOADAPTERS 0, MORETHANONE 1 and OK 2.
 */
namespace RallaLix.Model.utils
{
    /// <summary>
    /// 确认网络连接器数量的结果。
    /// </summary>
    public enum AdapterVerificatioinResult
    {
        NOADAPTERS, MORETHANONE, OK
    }
}
