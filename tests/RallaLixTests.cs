using System;
using System.Collections.Generic;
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
public class RallaLixCollection : ICollectionFixture<RallaLixApp> { }

/// <summary>
/// The tray program in this process, joined as LeafClientApp.Main joins it up to
/// InitializeApplication, its window on a UI thread of its own; the backend stand-in runs beside
/// it on the addresses RallaLix's settings name (014 Local.config).
/// </summary>
public class RallaLixApp : IDisposable
{
    public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    public static MainForm Form;
    static Process backend;
    static string data;

    public RallaLixApp()
    {
        if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "norvalor-registry"));
        string work = Path.Combine(Path.GetTempPath(), "rallalix-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(work);
        data = Path.Combine(work, "data.xml");
        StartBackend();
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
        new RallaLix.LeafService.Server().Start();

    }

    public static void StartBackend()
    {
        backend = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" serve --data \"{1}\"", Path.Combine(Bin, "backend.exe"), data)) { UseShellExecute = false });
    }

    public static void StopBackend()
    {
        backend.Kill();
        backend.WaitForExit();
    }

    public void Dispose()
    {
        backend.Kill();
        // The share server the sessions started stops as it does at exit.
        BelvaTro.ShareContainer.Stop(true);
    }

    static void Set(string field, object value)
    {
        typeof(LeafClientApp).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }
}

[Collection("RallaLix")]
public class RallaLixTests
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

    internal static void WaitFor(Func<bool> condition)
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
        return form.LogInState == LogInState.LOGGED_IN;
    }

    static void LogOut()
    {
        form.Update(new UIEventArgs((uint)UIEvent.LOGOUT));
        LeafClientApp.Locker.LogOutLocker.Check();
    }

    static ToolStripMenuItem FindMenu(string name)
    {
        return (ToolStripMenuItem)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    // The tray's View Profile hands the profile page to the shell: here xdg-open, a recording one
    // first on PATH.
    [Fact]
    public void ViewProfileOpensTheProfilePageThroughTheShell()
    {
        string dir = Path.Combine(Path.GetTempPath(), "xdg-open-" + Guid.NewGuid().ToString("N"));
        string opened = Path.Combine(dir, "opened");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
        Process.Start("chmod", "+x " + Path.Combine(dir, "xdg-open")).WaitForExit();
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
        try
        {
            form.Invoke((Action)(() => FindMenu("miCon_EditProfile").PerformClick()));
            WaitFor(() => File.Exists(opened));
            var settings = (SettingsBase)typeof(LeafClientApp).Assembly.GetType("RallaLix.Properties.Settings").GetProperty("Default").GetValue(null, null);
            Assert.Equal(settings["LINK_VIEW_PROFILE"] + "\n", File.ReadAllText(opened));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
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
        Assert.True(LogIn("bob", "secretB1"));
        try
        {
            // The program takes the invitation first, so it can't bring the network back later.
            WaitFor(() => AliceNetwork(net).members.Any(m => m.contact.username == "bob" && m.status == 1));
            form.Invoke((Action)(() =>
            {
                LeafControlsTests.PressWhenShown<QuestionForm>("btnYes");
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

    // Another user's engine, as the broker sees it: it accepts every connection opened to it.
    // It is at 127.0.0.2, so bob's share connection to it and the one his own server accepts from
    // 127.0.0.1 are two addresses, as between two machines.
    class BrokerPeer : IDisposable
    {
        System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Parse("127.0.0.2"), 0));
        StreamWriter writer;
        List<string[]> lines = new List<string[]>();

        public BrokerPeer(string user, string password)
        {
            client.Connect("127.0.0.1", 8472);
            var reader = new StreamReader(client.GetStream());
            writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
            Send("LOGIN", user, password);
            Assert.StartsWith("LOGIN\tOK", reader.ReadLine());
            new Thread(() =>
            {
                try
                {
                    for (string line; (line = reader.ReadLine()) != null; )
                    {
                        string[] fields = line.Split('\t');
                        if (fields[0] == "NEW")
                            Send("ACCEPT", fields[1], fields[2]);
                        lock (lines) lines.Add(fields);
                    }
                }
                catch (IOException) { }
            }) { IsBackground = true }.Start();
        }

        public void Send(params string[] fields) { lock (writer) writer.WriteLine(string.Join("\t", fields)); }

        public string[] Find(string command, int field, string value)
        {
            string[] found = null;
            WaitFor(() => { lock (lines) found = lines.Find(l => l[0] == command && l[field] == value); return found != null; });
            return found;
        }

        public void Dispose() { client.Close(); }
    }

    [Fact]
    public void AConnectionToAMemberReachesConnectedWithItsAddressAndAddsItsRoutes()
    {
        Assert.True(LogIn("bob", "secretB1"));
        try
        {
            using (var alice = new BrokerPeer("alice", "secretA1"))
            {
                // Bob's program opens the connection MainPanel marks for the member.
                OnUi(() => { form.Data.Networks.GetObjectById("1").Contacts.GetObjectById("alice").VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_OPEN; return 0; });
                LeafClientApp.Locker.P2PLocker.IsLocked = true;
                alice.Find("NEW", 2, "bob");
                WaitFor(() => OnUi(() => form.Data.Networks.GetObjectById("1").Contacts.GetObjectById("alice").IsConnected));

                Assert.Equal("127.0.0.2", LeafClientApp.P2PManager.P2PClient.GetIp("alice"));
                Assert.Equal(0, LeafClientApp.P2PManager.P2PClient.DelRouteRule(p2pclient.P2PClientManager.ROUTER_PEER_IP, 0, null, 6887,
                    p2pclient.P2PClientManager.PROTOCOL_TCP, p2pclient.P2PClientManager.ROUTER_INDIRECTION, "alice"));
            }
        }
        finally
        {
            LogOut();
        }
    }

    [Fact]
    public void AnIncomingConnectionIsAcceptedFromAMemberAndRejectedFromAStranger()
    {
        Admin("adduser carol secretC1");
        Assert.True(LogIn("bob", "secretB1"));
        try
        {
            using (var alice = new BrokerPeer("alice", "secretA1"))
            using (var carol = new BrokerPeer("carol", "secretC1"))
            {
                // Bob's networks are connected at login, so his program answers.
                WaitFor(() => OnUi(() => form.Data.Networks.GetObjectById("1").P2PConnected));
                alice.Send("OPEN", "7", "bob", "", "0", "");
                Assert.Equal(new[] { "OPENED", "7", "OK", "127.0.0.1" }, alice.Find("OPENED", 1, "7"));

                carol.Send("OPEN", "8", "bob", "", "0", "");
                string[] answer = carol.Find("OPENED", 1, "8");
                Assert.Equal(new[] { "OPENED", "8", "ERR" }, answer.Take(3).ToArray());
            }
        }
        finally
        {
            LogOut();
        }
    }

    [Fact]
    public void ALostBrokerAndItsReturnReachTheTray()
    {
        Assert.True(LogIn("bob", "secretB1"));
        try
        {
            RallaLixApp.StopBackend();
            WaitFor(() => OnUi(() => TrayText()).Contains("(Offline)"));
            RallaLixApp.StartBackend();
            WaitFor(() => OnUi(() => TrayText()).Contains("(Online)"));
        }
        finally
        {
            LogOut();
        }
    }

    static string TrayText()
    {
        return ((NotifyIcon)typeof(MainForm).GetField("notifyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text;
    }

    // What other programs do through PelnoRex's RallaLixService: find the running client, log in,
    // list the peers and connect to one.
    [Fact]
    public void LeafServiceAnswersLogInPeersAndConnectOverIpc()
    {
        using (var service = new PelnoRex.RallaLixService())
        using (var alice = new BrokerPeer("alice", "secretA1"))
        {
            PelnoRex.ILeafBaseService leaf = service.InitializeLeafInstance();
            Assert.True(leaf.LogIn("bob", "secretB1"));
            try
            {
                Assert.Equal(LogInState.LOGGED_IN, leaf.IsLoggedIn());
                Assert.Equal("bob", leaf.GetLoggedInUser());
                Assert.True(leaf.Connect("\\\\127.0.0.2\\Docs"));
                Assert.Equal(ConnState.CONNECTED, leaf.IsConnected("alice"));
                Assert.Contains("Alice Smith&127.0.0.2", (string)leaf.RunCommand("leaf://command?getpeers"));
            }
            finally
            {
                leaf.LogOut();
            }
            Assert.Equal(LogInState.LOGGED_OUT, leaf.IsLoggedIn());
        }
    }

    // The program's message filter hands on each typed character as typed, as the message loop
    // gives it: lower case, and punctuation as itself.
    [Fact]
    public void TheMessageFilterPassesOnTypedCharacters()
    {
        var typed = new List<char>();
        KeyPressEventHandler handler = (s, e) => typed.Add(e.KeyChar);
        GlobalEventHandler.KeyPressed += handler;
        try
        {
            var filter = new GlobalEventHandler();
            foreach (var m in new[] { Message.Create(IntPtr.Zero, 0x0102, (IntPtr)'a', IntPtr.Zero), Message.Create(IntPtr.Zero, 0x0101, (IntPtr)0x41, IntPtr.Zero),
                Message.Create(IntPtr.Zero, 0x0102, (IntPtr)'.', IntPtr.Zero), Message.Create(IntPtr.Zero, 0x0101, (IntPtr)0xBE, IntPtr.Zero) })
            {
                var message = m;
                Assert.False(filter.PreFilterMessage(ref message));
            }
            Assert.Equal(new[] { 'a', '.' }, typed);
        }
        finally
        {
            GlobalEventHandler.KeyPressed -= handler;
        }
    }

    // Properties while logged out: the firewall and advanced tabs saved, then given to the engine
    // when the next login starts it (the engine stand-in logs every parameter at level 0).
    [Fact]
    public void OptionsSavedInPropertiesReachTheEngineAtLogin()
    {
        NorvaLor.Properties.Settings.Default["LOG_LEVEL"] = 0u;
        string log = Path.Combine(Configuration.Instance.ApplicationData, "ObdaRaTests.log");
        form.Invoke((Action)(() =>
        {
            LeafControlsTests.PressWhenShown<OptionsForm>("btnNext", options =>
            {
                ((ComboBox)options.Controls.Find("cbMake", true)[0]).SelectedValue = "Actiontec";
                options.Controls.Find("txtModel", true)[0].Text = "X1";
                ((ComboBox)options.Controls.Find("cbNumFW", true)[0]).SelectedValue = "3";
                ((CheckBox)options.Controls.Find("chbEnableEncr", true)[0]).Checked = true;
                ((CheckBox)options.Controls.Find("chbEnableLog", true)[0]).Checked = true;
            });
            FindMenu("miCon_Properties").PerformClick();
        }));
        try
        {
            Assert.True(LogIn("bob", "secretB1"));
            string logged = File.ReadAllText(log);
            Assert.Contains("p2pparam firewall_name = ACTIONTEC", logged);
            Assert.Contains("p2pparam firewall_model = X1", logged);
            Assert.Contains("p2pparam num_firewalls = 3", logged);
            Assert.Contains("p2pparam encryption = 1", logged);
        }
        finally
        {
            LogOut();
            var p2p = (ObdaRa.Utils.Options.IAgentP2PData)Options.Instance.P2POptions;
            p2p.Make = "Netgear";
            p2p.Encryption = false;
            Options.Instance.AppOptions.EnableLogFile = false;
            Options.Instance.SaveOptions();
        }
    }
}

/// <summary>
/// The program started as the README starts it, with a home, temp folder and registry of its own
/// (its options, database, single-instance lock, IPC socket and Install_Dir live there), on the
/// tests' display.
/// </summary>
public class RallaLixStartTests
{
    static readonly string root = Path.Combine(Path.GetTempPath(), "rallalix-start-" + Guid.NewGuid().ToString("N"));

    static Process Run(string file, string arguments)
    {
        var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = RallaLixApp.Bin };
        info.EnvironmentVariables["HOME"] = Path.Combine(root, "home");
        info.EnvironmentVariables["TMPDIR"] = Path.Combine(root, "tmp");
        info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
        return Process.Start(info);
    }

    // Whether PelnoRex's RallaLixService, as another program of the user's, finds the client ready.
    static bool FoundOverIpc()
    {
        Process find = Run("csharp", "-r:PelnoRex.dll -r:RallaLix.Model.dll -e \"using (var s = new PelnoRex.RallaLixService()) print(s.InitializeLeafInstance() != null);\"");
        string found = find.StandardOutput.ReadToEnd();
        find.WaitForExit();
        return found.Trim() == "True";
    }

    [Fact]
    public void StartReachesTheTrayAndASecondStartStopsWhileItRuns()
    {
        Directory.CreateDirectory(Path.Combine(root, "home"));
        Directory.CreateDirectory(Path.Combine(root, "tmp"));
        // Its database comes from the install folder, as after LeafRegasm's inituserenv.
        Directory.CreateDirectory(Path.Combine(root, "Remote"));
        Run("ln", string.Format("-s \"{0}\" \"{1}\"", RallaLixApp.Bin, Path.Combine(root, "Remote", "bin"))).WaitForExit();
        // Set as the README sets it: Mono writes a process's registry by the time it ends.
        Run("csharp", "-e \"Microsoft.Win32.Registry.SetValue(@\\\"HKEY_LOCAL_MACHINE\\SOFTWARE\\ZENTAVEL\\DalvaVia Remote\\\", \\\"Install_Dir\\\", \\\"" + root + "\\\");\"").WaitForExit();

        Process first = Run("mono", "RallaLix.exe");
        try
        {
            // Its main form has loaded and its IPC server answers.
            RallaLixTests.WaitFor(FoundOverIpc);

            // The second is told over IPC that the first runs; answered, it stops before a P2P
            // session of its own.
            Process second = Run("mono", "RallaLix.exe");
            Process answer = Run("timeout", "30 xdotool search --sync --name ^" + NorvaLor.Resources.BTNCANCEL + "$ windowfocus --sync key Return");
            answer.WaitForExit();
            Assert.Equal(0, answer.ExitCode);
            Assert.True(second.WaitForExit(30000));
            Assert.DoesNotContain("P2P initializing", second.StandardOutput.ReadToEnd());
            Assert.False(first.HasExited);
            Assert.True(FoundOverIpc());
        }
        finally
        {
            first.Kill();
        }
    }
}
