/*
 * Three open outcomes; the upper-case names alias Succeed, Pending and Failed.
 */
namespace RallaLix.Model
{
    public enum OpenState
    {
        Succeed, Pending, Failed,
        SUCCESSED = Succeed, OPENING = Pending, NOT_OPEN = Failed
    }
}
