using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Leaf.WebClient
{
    public class MouseHookEventArgs : EventArgs
    {
        public MouseEventArgs MouseArgs { get; private set; }

        public MouseHookEventArgs(MouseEventArgs mouseArgs)
        {
            MouseArgs = mouseArgs;
        }
    }

    /// <summary>
    /// Low-level mouse hook of the whole desktop. Events come on the thread that created the
    /// hook, with screen coordinates; Button is None for moves and wheel turns.
    /// </summary>
    public class MouseHook : IDisposable
    {
        private const int WH_MOUSE_LL = 14;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;

        private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct MSLLHOOKSTRUCT
        {
            public int x;
            public int y;
            public uint mouseData;
            public uint flags;
            public uint time;
            public IntPtr extraInfo;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc proc, IntPtr module, uint threadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hook);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);

        // Held in a field so the delegate lives as long as the hook.
        private HookProc proc;
        private IntPtr hook;

        public event EventHandler<MouseHookEventArgs> OnMouseHook;

        public MouseHook()
        {
            proc = new HookProc(HookCallback);
            hook = SetWindowsHookEx(WH_MOUSE_LL, proc, Marshal.GetHINSTANCE(typeof(MouseHook).Module), 0);
        }

        private IntPtr HookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code >= 0 && OnMouseHook != null)
            {
                MouseButtons button = MouseButtons.None;
                switch (wParam.ToInt32())
                {
                    case WM_LBUTTONDOWN: button = MouseButtons.Left; break;
                    case WM_RBUTTONDOWN: button = MouseButtons.Right; break;
                    case WM_MBUTTONDOWN: button = MouseButtons.Middle; break;
                }
                MSLLHOOKSTRUCT data = (MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(MSLLHOOKSTRUCT));
                OnMouseHook(this, new MouseHookEventArgs(new MouseEventArgs(button, 1, data.x, data.y, 0)));
            }
            return CallNextHookEx(hook, code, wParam, lParam);
        }

        public void Dispose()
        {
            if (hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hook);
                hook = IntPtr.Zero;
            }
        }
    }
}
