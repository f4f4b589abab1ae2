using System;
using System.Collections;
using System.IO;
using System.Threading;
using BelvaTro.utils;
using LeafPluginManager.p2p.Plugin;
using LeafShareManager.p2p.Share;
using p2pclient;
using Xunit;

public class TestXBoxPlugin : Plugin
{
    public ArrayList Calls = ArrayList.Synchronized(new ArrayList());
    public Thread BeginThread;
    private ManualResetEvent ended = new ManualResetEvent(false);

    public override void Init(string basePath) { Calls.Add("Init"); }
    public override void Begin() { BeginThread = Thread.CurrentThread; Calls.Add("Begin"); ended.WaitOne(); }
    public override void End() { Calls.Add("End"); ended.Set(); }
    public override void Destroy() { Calls.Add("Destroy"); }
    public override void OpenShare(Share share, string peername) { Calls.Add("OpenShare " + peername); }
    public override void CloseShare(Share share, string peername) { Calls.Add("CloseShare " + peername); }
    public override void OpenToShare(Share share, string peername) { Calls.Add("OpenToShare " + peername); }
    public override void CloseToShare(Share share, string peername) { Calls.Add("CloseToShare " + peername); }
}

public class PluginManagerTests
{
    internal static PluginManager Load(params string[] descriptors)
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "plugins/list"));
        for (int i = 0; i < descriptors.Length; i++)
            File.WriteAllText(Path.Combine(dir, "plugins/list/" + i + ".xml"), descriptors[i]);
        return new PluginManager(dir, P2PClientManager.GetInstance());
    }

    internal static string XBox =
        "<Plugin><Name>XBox</Name><Description>test</Description><Class>testxboxplugin</Class><Assembly>"
        + typeof(TestXBoxPlugin).Assembly.Location + "</Assembly></Plugin>";

    [Fact]
    public void LoadsDescribedPluginAndReportsBadDescriptor()
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        PluginManager manager;
        try { manager = Load("<Plugin><Name>Broken</Name><Class>X</Class></Plugin>", XBox); }
        finally { Console.SetOut(console); }

        Assert.Equal("test", manager.getPluginByName("XBox").Description);
        Assert.Null(manager.getPluginByName("Broken"));
        Assert.Contains("Incorrect plugin description specification", output.ToString());
    }

    [Fact]
    public void LifecycleRunsBeginOnItsOwnThread()
    {
        PluginManager manager = Load(XBox);
        TestXBoxPlugin plugin = (TestXBoxPlugin)manager.getPluginByName("XBox");
        manager.Init();
        manager.Stop(); // logged out before the first login
        manager.Start();
        SpinWait.SpinUntil(() => plugin.Calls.Contains("Begin"), 5000);
        manager.Stop();
        manager.Destroy();

        Assert.Equal(new object[] { "Init", "Begin", "End", "Destroy" }, plugin.Calls.ToArray());
        Assert.NotEqual(Thread.CurrentThread, plugin.BeginThread);
        Assert.False(plugin.BeginThread.IsAlive);
    }
}

public class XBOXRuleTests
{
    [Fact]
    public void ClosesEachShareInTheDirectionItWasOpened()
    {
        PluginManager manager = PluginManagerTests.Load(PluginManagerTests.XBox);
        TestXBoxPlugin xbox = (TestXBoxPlugin)manager.getPluginByName("XBox");
        XBOXRule rules = new XBOXRule(new XboxRuleManager(P2PClientManager.GetInstance(), manager));
        XboxShare share = new XboxShare();
        share.NetId = "N1";

        rules.SetRule("bob", "N1", true, false, share);
        rules.SetRule("ann", "N1", true, true, share);
        rules.SetRule("ann", "N1", true, false, share); // one rule per user and network
        Assert.Equal(new object[] { "bob", "ann" }, rules.GetUserList("N1").ToArray());

        rules.SetRule("bob", "N1", false, true, null);
        rules.SetRule("ann", "N1", false, false, null);
        Assert.Equal(new object[] { "OpenToShare bob", "OpenShare ann", "CloseToShare bob", "CloseShare ann" }, xbox.Calls.ToArray());
        Assert.Empty(rules.GetUserList("N1"));
    }
}
