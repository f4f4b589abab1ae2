/*
 * Mirrors the Windows CONNECTION_INFO_1 record; sequential layout keeps the native field order,
 * and both names marshal as wide-string pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace RallaLix.Model.utils
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]

    public struct CONNECTION_INFO_1
    {
        public int coni1_id;

        public UInt32 coni1_type;	// includes Connection_Type_IS_IPC define

        public int coni1_num_opens;

        public int coni1_num_users;

        public int coni1_time;

        [MarshalAs(UnmanagedType.LPWStr)] public string coni1_username;

        [MarshalAs(UnmanagedType.LPWStr)] public string coni1_netname;
    };
}
