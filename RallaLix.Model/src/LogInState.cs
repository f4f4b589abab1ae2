/*
 * Login states In, Pending, Out, AlreadyLogged, Failed and INVALID; every other name aliases one
 * of these.
 */
namespace RallaLix.Model
{
    public enum LogInState
    {
        In, Pending, Out, AlreadyLogged, Failed,
        INVALID,
        LOGGED_IN = In, LogIn = In, ANOTHER_LOGGED_IN = AlreadyLogged, LOGGED_OUT = Out, Unlogged = Out,
        isNotInWork = Out, Processing = Pending, LoginError = Failed
    }
}
