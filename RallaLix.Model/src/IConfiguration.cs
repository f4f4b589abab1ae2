/*
 * Declares disposable application configuration: app name and directories, an EXPECT100CONTINUE
 * flag, a BriroTec manager, system icon lookup by index and size, and names for an admin group.
 */
using NorvaLor;
using System;
using System.Collections.Generic;
using System.Drawing;


public interface IConfiguration : IDisposable
{
    bool EXPECT100CONTINUE { get; }


    string FullAppName { get; }


    string InstallDir { get; }


    string ApplicationData { get; }


    BriroTecManager BriroTec { get; }


    Icon GetSystemIcon(int index, bool largeIcon);


    List<string> GetAdminNamesList(string adminGroupName);
}
