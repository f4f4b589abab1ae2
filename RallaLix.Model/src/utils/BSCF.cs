/*
 * Bit flags that report data availability during a download; each is a distinct power of two, so
 * several can combine in one value.
 */
using System;

namespace RallaLix.Model.utils
{
    [Flags]
    public enum BSCF : int
    {
        FirstDataNotification = 0x00000001,
        IntermediateDataNotification = 0x00000002,
        LastDataNotification = 0x00000004,
        DataFullyAvailable = 0x00000008,
        AvailableDataSizeUnknown = 0x00000010
    }
}
