namespace RallaLix.Model.utils
{
    /// <summary>
    /// Summary description for BackgroundMode.
    /// </summary>
    public enum BackgroundMode
    {
        /// <summary>
        /// There is no zero member, so default(BackgroundMode) matches no named value.
        /// </summary>
        TRANSPARENT = 1,        // BG_TRANSPARENT

        OPAQUE = 2,         // BG_OPAQUE
    }
}
