using System;
using System.IO;
using System.Linq;
using NorvaLor;
using Xunit;

public class NorvaLorTests
{
    static NorvaLorTests()
    {
        // HKLM of Mono's registry lives under MONO_REGISTRY_PATH (default /etc/mono/registry).
        if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "norvalor-registry"));
        BriroTecManager.Initialize(true);
    }

    [Fact]
    public void MachineAndDefaultUserValuesReadBack()
    {
        BriroTec reg = BriroTecManager.Instance;
        string dir = Path.Combine(Path.GetTempPath(), "dv");
        reg.SetValue(RegistryLocation.Machine, BriroTec.VAL_INSTALLDIR, dir);
        reg.SetValue(RegistryLocation.Machine, BriroTec.VAL_CURRENT_VERSION, "2.1.7");
        reg.AppDataDir = "appdata";
        reg.HTTPSPort = "9443";
        reg.RemObjectURL = "ipc://127.0.0.1:7000/x";

        Assert.Equal(Path.Combine(dir, @"Remote\bin"), reg.InstallDir);
        Assert.Equal("2.1.7", reg.CurrentVersion);
        Assert.Equal("appdata", reg.AppDataDir);
        Assert.Equal("9443", reg.HTTPSPort);
        Assert.Equal("ipc://127.0.0.1:7000/x", reg.RemObjectURL);
    }

    [Fact]
    public void MissingValuesGiveEmptyOrDefaults()
    {
        BriroTec reg = BriroTecManager.Instance;
        reg.DeleteValue(RegistryLocation.Machine, BriroTec.VAL_INSTALLDIR);
        reg.DeleteValue(RegistryLocation.Machine, BriroTec.VAL_APPDATADIR);
        reg.DeleteValue(RegistryLocation.Machine, BriroTec.VAL_CURRENT_VERSION);
        reg.DeleteValue(RegistryLocation.DefUser, BriroTec.HTTPS_PORT);
        reg.DeleteValue(RegistryLocation.DefUser, BriroTec.VAL_SERVURL);

        Assert.Equal("", reg.InstallDir);
        Assert.Equal("", reg.AppDataDir);
        Assert.Equal("", reg.CurrentVersion);
        Assert.Equal("8190", reg.HTTPSPort);
        Assert.Equal("ipc://127.0.0.1:6888/RallaLix.LeafService", reg.RemObjectURL);
    }

    // MainForm's tray menu tells its items apart by these texts.
    [Fact]
    public void TrayMenuTextsAreDistinct()
    {
        string[] texts = { Resources.MMENU_NAME_CONNECT, Resources.MMENU_SHOW_DEVICES, Resources.NOTIFY_WINDOW_CTX_MENU_OPEN_FLDR,
            Resources.NOTIFY_WINDOW_CTX_MENU_OPEN_RD, Resources.NOTIFY_WINDOW_CTX_MENU_CALL_ADMIN_PAGE, Resources.NOTIFY_WINDOW_CTX_MENU_LEAVE_NT };
        Assert.DoesNotContain(texts, string.IsNullOrEmpty);
        Assert.Equal(texts.Length, texts.Distinct().Count());
    }
}
