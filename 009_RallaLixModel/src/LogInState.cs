namespace RallaLix.Model
{
    public enum LogInState
    {
        /// <summary>
        /// In is zero, so an unset LogInState reads as logged in.
        /// </summary>
        In, Pending, Out, AlreadyLogged, Failed
    }
}
