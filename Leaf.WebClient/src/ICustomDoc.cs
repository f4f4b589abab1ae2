using System;
using System.Runtime.InteropServices;

namespace Leaf.WebClient
{
    /// <summary>
    /// MSHTML's ICustomDoc, through which a host can set its own UI handler on the document.
    /// </summary>
    [ComImport]
    [Guid("3050F3F0-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICustomDoc
    {
    }
}
