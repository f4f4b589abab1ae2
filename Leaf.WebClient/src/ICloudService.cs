using System;
using System.Runtime.InteropServices;

namespace Leaf.WebClient
{
    /// <summary>
    /// COM contract of the page's window.external; CloudService's dual class interface carries the
    /// members the page calls.
    /// </summary>
    [ComVisible(true)]
    [Guid("5B1E8C3A-6F0D-4C2B-9A47-2E7D3F91C0A4")]
    public interface ICloudService
    {
        void Exit();
        String GetDomain();
    }
}
