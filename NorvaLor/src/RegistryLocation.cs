namespace NorvaLor
{
    // What key to place something into in the Windows registry
    public enum RegistryLocation
    {
        /// <summary>
        /// Values are explicit, so reordering members keeps each number unchanged.
        /// </summary>
        User = 0,
        DefUser = 1,
        Machine = 2,
        AutoRun = 3
    }
}
