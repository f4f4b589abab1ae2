// Stand-in for the MSHTML type library interop (mshtml), which no registry serves: the interfaces
// and members that Leaf.WebClient's ContextForm calls. Built only where the COM reference is absent.
using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport]
    [Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        object getAttribute(string strAttributeName, int lFlags);
        IHTMLElement parentElement { get; }
    }

    [ComImport]
    [Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        IHTMLElement elementFromPoint(int x, int y);
    }
}
