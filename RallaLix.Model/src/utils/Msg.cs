using System;
using System.Runtime.InteropServices;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// Ids of the UI messages (UIEventArgs.MsgId) and the window messages sent to child processes.
    /// Every UI message reaches MainPanel.MPUpdate and then MainForm.UIUpdate, so one numbering
    /// serves both: the ids below 50 are MainPanel's data ids (0 adds and 1 removes a network or a
    /// member, chosen by the args type; 2 clears; 3 changes a status; 6/9 a member online/offline;
    /// 24/25 web connection lost/restored; 35 an invite); the ids from 50 on are
    /// MainForm's own and MainPanel ignores them.
    /// </summary>
    public static class Msg
    {
        public const int WM_COMMAND = 0x0111;
        public const int WM_APP = 0x8000;
        public const int WM_GET_TEXT = WM_APP + 4;

        public const int WM_USER_MEMBERADD = 0;
        public const int WM_USER_MEMBERDEL = 1;
        public const int WM_USER_MEMBERCLEAR = 2;
        public const int WM_USER_MEMBERUDATE = 3;
        public const int WM_USER_P2PCONNECTED = 6;
        public const int WM_USER_P2PDISCONNECTED = 9;
        public const int WM_USER_CONNECTION_LOST = 24;
        public const int WM_USER_CONNECTION_RESTORED = 25;
        public const int WM_USER_REQADD = 35;

        public const int WM_USER_NETADD = 50;
        public const int WM_USER_NETDEL = 51;
        public const int WM_USER_REQDEL = 52;
        public const int WM_USER_REQCLEAR = 53;
        public const int WM_USER_REQANS = 54;
        public const int WM_USER_REQLOAD = 55;
        public const int WM_USER_MEMBERLOAD = 56;
        public const int WM_USER_SERVICENET = 57;
        public const int WM_USER_SERVICEMEMBER = 58;
        public const int WM_USER_LOGOUT = 59;
        public const int WM_USER_TIMER = 60;
        public const int WM_USER_REQCLEARSYSTRAYNOTIFY = 61;
        public const int WM_USER_LOGINERROR = 62;
        public const int WM_USER_LOGINNETERROR = 63;
        public const int WM_USER_INITAPP = 64;
        public const int WM_USER_LOGINSUCCESSFUL = 65;
        public const int WM_USER_REFRESHBALLOON = 66;
        public const int WM_USER_CLOSE = 67;
        public const int WM_USER_CONNECTION_SERVER_LOST = 68;
        public const int WM_USER_RESTARTAPP = 69;
        public const int WM_USER_LOGOUTSUCCESSFUL = 70;
        public const int WM_USER_ERROR_ON_PAGE = 71;
        public const int WM_USER_CONNECTION_WAIT = 72;
        public const int WM_USER_CONNECTING = 73;
        public const int WM_USER_OPTIONS = 74;
    }

    /// <summary>
    /// Requests other programs send to the main window over IPC; each is the Msg id MainForm
    /// handles for it (LOGINOROUT is the login case, with userid and password in the hash).
    /// </summary>
    public enum UIEvent : uint
    {
        EXIT = Msg.WM_USER_CLOSE,
        LOGINOROUT = Msg.WM_USER_TIMER,
        LOGOUT = Msg.WM_USER_LOGOUT,
        OPTIONS = Msg.WM_USER_OPTIONS
    }

    public static class Constant
    {
        public const int WM_COPYDATA = 0x004A;
    }

    /// <summary>
    /// Payload of WM_COPYDATA.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }
}
