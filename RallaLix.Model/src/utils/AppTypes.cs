namespace RallaLix.Model.utils
{
    /// <summary>
    /// What the program does after it exits. RESTART (a restart the worker asked for) restarts
    /// with auto login, as RESTART_AUTO does.
    /// </summary>
    public enum ExitAppType
    {
        NONE,
        NO_ACCESS,
        RESTART_AUTO,
        RESTART_MANUAL,
        POWEROFF,
        RESTART = RESTART_AUTO
    }

    /// <summary>
    /// Tray icon indexes; Warning is the last, so Warning + 1 is the number of icons.
    /// </summary>
    public enum StatusIconType
    {
        NotLogged,
        Progress,
        LoggedIn,
        Warning
    }
}
