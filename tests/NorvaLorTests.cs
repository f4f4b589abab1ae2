using System;
using System.Drawing;
using System.IO;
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

    [Fact]
    public void ResourcesLoad()
    {
        Assert.Equal("1 of 2 devices online", string.Format(Resources.DEVICES_ONLINE_OF, 1, 2));
        Assert.Equal(new Size(214, 41), Resources.Logo_Tip.Size);
        Assert.Equal(16, Resources.logged.Width);
    }
}
