using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Leaf.Controls
{
    /// <summary>
    /// Activates the comctl32 v6 context (the framework's XPThemes.manifest) while in scope, so
    /// controls created inside are themed even when the host process never enabled visual styles.
    /// </summary>
    public class EnableThemingInScope : IDisposable
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct ACTCTX
        {
            public int cbSize;
            public uint dwFlags;
            public string lpSource;
            public ushort wProcessorArchitecture;
            public ushort wLangId;
            public string lpAssemblyDirectory;
            public string lpResourceName;
            public string lpApplicationName;
        }

        private const uint ACTCTX_FLAG_ASSEMBLY_DIRECTORY_VALID = 0x004;

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr CreateActCtx(ref ACTCTX actctx);
        [DllImport("Kernel32.dll")]
        private static extern bool ActivateActCtx(IntPtr hActCtx, out IntPtr lpCookie);
        [DllImport("Kernel32.dll")]
        private static extern bool DeactivateActCtx(uint dwFlags, IntPtr lpCookie);

        private static IntPtr hActCtx;
        private static bool contextCreated;
        private IntPtr cookie;

        public EnableThemingInScope(bool enable)
        {
            if (enable && OSFeature.Feature.IsPresent(OSFeature.Themes) && EnsureContextCreated())
            {
                if (!ActivateActCtx(hActCtx, out cookie))
                    cookie = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            if (cookie != IntPtr.Zero && DeactivateActCtx(0, cookie))
                cookie = IntPtr.Zero;
        }

        /// <summary>
        /// No manifest beside the framework means no context to activate.
        /// </summary>
        private static bool EnsureContextCreated()
        {
            lock (typeof(EnableThemingInScope))
            {
                if (!contextCreated)
                {
                    string installDir = Path.GetDirectoryName(typeof(object).Assembly.Location);
                    string manifest = Path.Combine(installDir, "XPThemes.manifest");
                    if (File.Exists(manifest))
                    {
                        ACTCTX ctx = new ACTCTX();
                        ctx.cbSize = Marshal.SizeOf(typeof(ACTCTX));
                        ctx.lpSource = manifest;
                        ctx.lpAssemblyDirectory = installDir;
                        ctx.dwFlags = ACTCTX_FLAG_ASSEMBLY_DIRECTORY_VALID;
                        hActCtx = CreateActCtx(ref ctx);
                        contextCreated = hActCtx != new IntPtr(-1);
                    }
                }
                return contextCreated;
            }
        }
    }
}
