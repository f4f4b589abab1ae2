using System;
using SettingsBase = System.Configuration.SettingsBase;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Leaf.Controls;
using LeafPluginManager.p2p.Plugin;
using ObdaRa.Utils;
using RallaLix;
using RallaLix.Model;
using RallaLix.Model.utils;
using RallaLix.UI;
using RallaLix.UI.Controls;
using RallaLix.VellaVel;
using Xunit;
using IAgentOptions = RallaLix.UI.Utils.IAgentOptions;
using Options = RallaLix.UI.Utils.Options;

[CollectionDefinition("RallaLix", DisableParallelization = true)]
public class RallaLixCollection { }

/// <summary>
/// The tray program in this process, joined as LeafClientApp.Main joins it up to
/// InitializeApplication, its window on a UI thread of its own; the backend stand-in runs beside
/// it on the addresses RallaLix's settings name (014 Local.config).
/// </summary>
public class RallaLixApp : IDisposable
{
    public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    public static MainForm Form;
    Process backend;

    public RallaLixApp()
    {
        if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "norvalor-registry"));
        string work = Path.Combine(Path.GetTempPath(), "rallalix-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(work);
        backend = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" serve --data \"{1}\"", Path.Combine(Bin, "backend.exe"), Path.Combine(work, "data.xml"))) { UseShellExecute = false });
        RallaLixTests.Admin("adduser alice secretA1 Alice Smith alice@example.org");
        RallaLixTests.Admin("adduser bob secretB1 Bob Jones bob@example.org");
        RallaLixTests.Admin("addnetwork alice Home");
        RallaLixTests.Admin("invite 1 bob");
        RallaLixTests.Admin("accept 1 bob");

        // Mono's settings provider reads the test host's config, not RallaLix.exe.config: the
        // program's settings from there are set here.
        var settings = (SettingsBase)typeof(LeafClientApp).Assembly.GetType("RallaLix.Properties.Settings").GetProperty("Default").GetValue(null, null);
        foreach (XElement setting in XDocument.Load(Path.Combine(Bin, "RallaLix.exe.config")).Descendants("setting"))
        {
            string name = setting.Attribute("name").Value;
            settings[name] = Convert.ChangeType(setting.Element("value").Value, settings.Properties[name].PropertyType);
        }

        // The program's configuration and database, as the ObdaRa tests make them.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ObdaRaTests).TypeHandle);

        // The silent start Main takes from -silent: no dialog waits for a user.
        LeafClientApp.StartAppType = StartAppType.SILENT_MODE;
        var ready = new ManualResetEvent(false);
        Exception error = null;
        var ui = new Thread(() =>
        {
            try
            {
                Form = new MainForm();
                Set("mainWindow", Form);
                Set("locker", new LockManager());
                var p2p = new P2PManager();
                if (!p2p.Initialize(null))
                    throw new Exception("P2P did not start");
                Set("p2pmanager", p2p);
                var plugins = new PluginManager(Configuration.Instance.InstallDir, p2p.P2PClient);
                plugins.Init();
                Set("plgManager", plugins);
                ((IAgentOptions)Options.Instance).SetApplicationOptions();
                Form.InitializeApplication();
                Form.Load += (s, e) => ready.Set();
                Application.Run(Form);
            }
            catch (Exception e)
            {
                error = e;
                ready.Set();
            }
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.IsBackground = true;
        ui.Start();
        Assert.True(ready.WaitOne(30000));
        if (error != null)
            throw new Exception("start failed", error);

    }

    public void Dispose()
    {
        // The share server the sessions started stops as it does at exit.
        BelvaTro.ShareContainer.Stop(true);
        backend.Kill();
    }

    static void Set(string field, object value)
    {
        typeof(LeafClientApp).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }
}

[Collection("RallaLix")]
public class RallaLixTests : IClassFixture<RallaLixApp>
{
    static MainForm form { get { return RallaLixApp.Form; } }

    public static string Admin(string command)
    {
        for (int attempt = 0; ; attempt++)
        {
            var p = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1}", Path.Combine(RallaLixApp.Bin, "backend.exe"), command)) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode == 0)
                return output;
            if (attempt == 20)
                throw new Exception(command + ": " + output);
            Thread.Sleep(500);
        }
    }

    static void WaitFor(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.ElapsedMilliseconds < 30000, "timed out");
            Thread.Sleep(100);
        }
    }

    // The networks as the panel holds them, read on the UI thread.
    static T OnUi<T>(Func<T> read)
    {
        return (T)form.Invoke(read);
    }

    static INetworkBase Network(string netId)
    {
        return OnUi(() => form.Data.Networks.GetObjectById(netId));
    }

    // Alice's own view of the networks, through the program's web service proxy.
    static Network AliceNetwork(long netId)
    {
        using (var service = RallaLix.LeafService.CalmeTroervice.InitializeService("alice", "secretA1"))
        {
            service.Url = "http://127.0.0.1:8471/peernetwork/services/CalmeTroWebServiceV2";
            return service.getNetwork(netId);
        }
    }

    // A login as the tray's reconnect and other programs ask for one; it returns once the login
    // locker is free.
    static bool LogIn(string user, string password)
    {
        var args = new UIEventArgs((uint)UIEvent.LOGINOROUT);
        args.hash["userid"] = user;
        args.hash["password"] = password;
        form.Update(args);
        LeafClientApp.Locker.LoginLocker.Check();
        // The login handler sets the state just after it frees the locker.
        form.Invoke((Action)(() => { }));
        return form.LogInState == LogInState.LOGGED_IN;
    }

    static void LogOut()
    {
        form.Update(new UIEventArgs((uint)UIEvent.LOGOUT));
        LeafClientApp.Locker.LogOutLocker.Check();
        form.Invoke((Action)(() => { }));
    }

    [Fact]
    public void StartReachesTheTrayAndASecondStartIsToldItRuns()
    {
        Assert.True(form.IsReady);
        Assert.Equal(LogInState.LOGGED_OUT, form.LogInState);
        // Logged out: Properties on, the shared folders off.
        Assert.True(OnUi(() => FindMenu("miCon_Properties").Enabled && !FindMenu("miCon_ViewFolders").Enabled));

        string shown = null;
        var server = new RallaLix.LeafService.Server();
        server.Start();
        try
        {
            var second = new Thread(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    var box = Application.OpenForms.OfType<MessageForm>().FirstOrDefault(f => f.Visible);
                    if (box == null) return;
                    timer.Stop();
                    shown = box.Controls.Find("lblMessage", true)[0].Text;
                    ((Button)box.Controls.Find("btnCancel", true)[0]).PerformClick();
                };
                timer.Start();
                RallaLix.LeafService.Client.ActivateCurrentApp();
            });
            second.SetApartmentState(ApartmentState.STA);
            second.Start();
            Assert.True(second.Join(30000));
        }
        finally
        {
            server.Dispose();
        }
        Assert.Equal(string.Format(NorvaLor.Resources.CLIENT_ALREADY_RUNNING, NorvaLor.Resources.APP_NAME), shown);
    }

    static ToolStripMenuItem FindMenu(string name)
    {
        return (ToolStripMenuItem)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    [Fact]
    public void LogsInToTheNetworkListTakesAnInvitationAndLogsOut()
    {
        Assert.True(LogIn("bob", "secretB1"));
        Assert.Equal(LogInState.LOGGED_IN, form.LogInState);
        INetworkBase home = Network("1");
        Assert.Equal("Home", home.NetworkName);
        Assert.Equal("alice", home.NetworkOwner);
        Assert.NotNull(OnUi(() => home.Contacts.GetObjectById("alice")));
        Assert.True(OnUi(() => FindMenu("miCon_ViewFolders").Enabled));

        // Alice invites bob while he is logged in: the message loop takes it and accepts it.
        long office = long.Parse(Admin("addnetwork alice Office").Trim());
        Admin("invite " + office + " bob");
        WaitFor(() => Network(office.ToString()) != null);
        WaitFor(() => AliceNetwork(office).members.Any(m => m.contact.username == "bob" && m.status == 1));

        LogOut();
        Assert.Equal(LogInState.LOGGED_OUT, form.LogInState);
        Assert.Equal(0, OnUi(() => form.Data.Networks.Count));
    }

    [Fact]
    public void LeavingANetworkFromTheTrayReachesTheBackend()
    {
        long net = long.Parse(Admin("addnetwork alice Lab").Trim());
        Admin("invite " + net + " bob");
        Admin("accept " + net + " bob");
        Assert.True(LogIn("bob", "secretB1"));
        try
        {
            WaitFor(() => Network(net.ToString()) != null);
            form.Invoke((Action)(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    var question = Application.OpenForms.OfType<QuestionForm>().FirstOrDefault(f => f.Visible);
                    if (question == null) return;
                    timer.Stop();
                    ((Button)question.Controls.Find("btnYes", true)[0]).PerformClick();
                };
                timer.Start();
                FindMenu("miCon_LeaveDevice").DropDownItems[net.ToString()].PerformClick();
            }));
            WaitFor(() => !AliceNetwork(net).members.Any(m => m.contact.username == "bob"));
            WaitFor(() => Network(net.ToString()) == null);
        }
        finally
        {
            LogOut();
        }
    }

    [Fact]
    public void AWrongPasswordIsALoginErrorAndNothingElse()
    {
        Assert.False(LogIn("bob", "wrongpass1"));
        Assert.Equal(LogInState.LoginError, form.LogInState);
        Assert.False(form.MainThreadManager.IsAlive);
        Assert.Equal(0, OnUi(() => form.Data.Networks.Count));

        // The right password afterwards logs in as usual.
        Assert.True(LogIn("bob", "secretB1"));
        LogOut();
    }
}
