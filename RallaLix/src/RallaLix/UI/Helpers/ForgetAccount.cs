namespace RallaLix.UI.Helpers
{
    /// <summary>
    /// None is the default value, before any reply exists.
    /// </summary>
    public enum ForgetState { None, Complete, ServerError, ConnectError };
    /// <summary>
    /// Backed by uint, so any cast value must be non-negative.
    /// </summary>
    public enum ForgettingPage : uint { Entry, Register };
}
