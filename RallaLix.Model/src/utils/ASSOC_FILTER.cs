using System;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// Specify the type of registered file. More information can be found here.
    /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/shellcc/platform/shell/reference/enums/assocf.asp
    /// </summary>
    [Flags]
    public enum ASSOC_FILTER : int
    {
        ASSOC_FILTER_NONE = 0,
        /// <summary>
        /// There is no explicit value, so this is one more than NONE, which is 1.
        /// </summary>
        ASSOC_FILTER_RECOMMENDED
    }
}
