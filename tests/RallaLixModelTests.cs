using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using RallaLix.Model.Collection;
using RallaLix.Model.utils;
using RallaLix.Model.utils.Options;
using RallaLix.Model.utils.UI;
using Xunit;

public class RallaLixModelTests
{
    static RallaLixModelTests()
    {
        if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "norvalor-registry"));
        Configuration.Initialize(true, true, "tests", Path.Combine(Path.GetTempPath(), "rallalix-model-tests"), "tests");
    }

    static StmTask[] Steps(MainThreadStates states, int count)
    {
        StmTask[] tasks = new StmTask[count];
        for (int i = 0; i < count; i++)
            tasks[i] = states.GetNextState();
        return tasks;
    }

    static MainThreadStates At(StmTask task, StmError error)
    {
        MainThreadStates states = new MainThreadStates();
        states.SetState(task);
        states.SetState(error);
        return states;
    }

    [Fact]
    public void StatesStartThroughBothLicenceChecksIntoTheMessageLoop()
    {
        MainThreadStates states = new MainThreadStates();
        Assert.Equal(new[] { StmTask.INIT_WEB, StmTask.INIT_CONN, StmTask.VRF_LICENSING_S, StmTask.LOGIN, StmTask.VRF_VERSION, StmTask.INIT_P2P,
            StmTask.INIT_NET_LIST, StmTask.VRF_P2P_CONN, StmTask.VRF_DBSIZE, StmTask.MSG_RECEIVING, StmTask.VRF_LICENSING_R, StmTask.MSG_LOOP,
            StmTask.MSG_RECEIVING, StmTask.VRF_LICENSING_R }, Steps(states, 14));
        Assert.True(states.IsLoggedIn);
    }

    [Fact]
    public void StatesStopOnARefusedLicence()
    {
        Assert.Equal(new[] { StmTask.STOPING, StmTask.STOPED }, Steps(At(StmTask.VRF_LICENSING_S, StmError.LICENSING), 2));
        Assert.Equal(new[] { StmTask.STOPING, StmTask.STOPED }, Steps(At(StmTask.VRF_LICENSING_R, StmError.LICENSING), 2));
    }

    [Fact]
    public void StatesRecoverFromConnectionErrorsAndStopOnFatalOnes()
    {
        Assert.Equal(StmTask.ERROR_NET_CONN, At(StmTask.MSG_LOOP, StmError.CONNECTION | StmError.NET_CONN).GetNextState());
        Assert.Equal(StmTask.ERROR_WEB_CONN, At(StmTask.MSG_LOOP, StmError.WEB_CONN | StmError.WEB_METHOD).GetNextState());
        Assert.Equal(StmTask.STOPING, At(StmTask.INIT_WEB, StmError.WEB_CONN).GetNextState());

        MainThreadStates states = At(StmTask.MSG_LOOP, StmError.INIT_P2P);
        states.SetState(StmError.NONE);
        Assert.Equal(StmError.INIT_P2P, states.GetError());
        Assert.Equal(new[] { StmTask.STOPING, StmTask.STOPED, StmTask.STOPED }, Steps(states, 3));
        Assert.True(states.IsExited);
    }

    [Fact]
    public void StatesStopOnExitLogOutAndPowerOff()
    {
        foreach (UserAction action in new[] { UserAction.Exit, UserAction.LogOut, UserAction.LogOut | UserAction.PowerOff })
        {
            MainThreadStates states = At(StmTask.MSG_LOOP, StmError.NONE);
            states.SetState(action);
            Assert.Equal(StmTask.STOPING, states.GetNextState());
            states.SetState(StmTask.MSG_LOOP);
            Assert.Equal(new[] { StmTask.STOPED, StmTask.STOPED }, Steps(states, 2));
        }
    }

    [DataContract(Name = "Options")]
    public class TestOptions : BaseOptions
    {
        public TestOptions() { }

        public TestOptions(XmlNode root) : base(root) { }

        public static TestOptions Load()
        {
            return GetInstance<TestOptions, EncodedStringSurrogate>(root => new TestOptions(root), "model-tests.xml", new[] { typeof(AppData), typeof(NetProxyData) });
        }
    }

    [Fact]
    public void OptionsSavedToTheirFileLoadBack()
    {
        File.Delete(Path.Combine(Configuration.Instance.ApplicationData, "model-tests.xml"));
        TestOptions options = TestOptions.Load();
        Assert.False(options.AppOptions.EnableLogFile);

        options.AppOptions.EnableLogFile = true;
        options.AppOptions.ReadyDropFolder = "/tmp/drop";
        options.ProxyOptions.ProxyUser = "ann";
        options.ProxyOptions.ManuallyDetectProxy = true;
        options.ProxyOptions.ToString = "http=proxy:8080;socks5=sock:1080";
        options.SaveOptions();

        TestOptions loaded = TestOptions.Load();
        Assert.True(loaded.AppOptions.EnableLogFile);
        Assert.Equal("/tmp/drop", loaded.AppOptions.ReadyDropFolder);
        Assert.Equal("ann", loaded.ProxyOptions.ProxyUser);
        Assert.True(loaded.ProxyOptions.ManuallyDetectProxy);
        Assert.Equal("http=proxy:8080;https=:;socks4=:;socks5=sock:1080", loaded.ProxyOptions.ToString);
    }

    [Fact]
    public void ProxiesStringFormParsesBack()
    {
        Proxies proxies = new Proxies { HttpProxyAddress = "h", HttpProxyPort = "1", HttpsProxyAddress = "s", HttpsProxyPort = "2", Socks5ProxyAddress = "f", Socks5ProxyPort = "5" };
        Assert.Equal("http=h:1;https=s:2;socks4=:;socks5=f:5", proxies.ToString());
        Assert.Equal(new Uri("http://h:1/"), ((WebProxy)proxies.GetWebProxy(null)).Address);

        NetProxyData data = new NetProxyData();
        data.ToString = proxies.ToString();
        Assert.Equal(proxies.ToString(), data.ManualProxy.ToString());

        data.ToString = "proxy:3128";
        Assert.Equal("http=proxy:3128;https=:;socks4=:;socks5=:", data.ToString);
        data.ToString = "https=s:2;socks=k:1080";
        Assert.Equal("http=:;https=s:2;socks4=k:1080;socks5=:", data.ToString);

        data.ManualProxy.ResetProxySettings();
        Assert.True(data.ManualProxy.IsEmpty());
        Assert.Null(data.WebProxy);
    }

    [Fact]
    public void StringChecks()
    {
        Assert.True(StringUtils.IsEmpty(null) && StringUtils.IsEmpty(""));
        Assert.True(StringUtils.VerifyIP("10.0.0.1"));
        Assert.False(StringUtils.VerifyIP("10.0.1"));
        Assert.Equal("10.1.2.3", StringUtils.GetIP(@"\\10.1.2.3\share"));
        Assert.True(StringUtils.VerifyEmail("ann.lee@mail.org"));
        Assert.False(StringUtils.VerifyEmail("ann@mail"));
        Assert.True(StringUtils.VerifyUserName("ann"));
        Assert.False(StringUtils.VerifyUserName("ann lee"));
        Assert.True(StringUtils.VerifyPassword("secret1"));
        Assert.False(StringUtils.VerifyPassword("short"));
        Assert.False(StringUtils.VerifyPassword("pass;word"));
        Assert.Equal("ann", "ann_0123456789ab".TruncateUserID());
        Assert.Equal("ann_12", "ann_12".TruncateUserID());
    }

    [Fact]
    public void CommandUrlsParse()
    {
        Dictionary<string, string> args = StringUtils.ParseURL("leaf:?start&username=ann&password=p1");
        Assert.True(args.ContainsKey("start"));
        Assert.Equal("ann", args["username"]);
        Assert.Equal("p1", args["password"]);
        Assert.Equal(@"\\10.0.0.1\share", "leaf://10.0.0.1/share/".PrepareURL());
    }

    [Fact]
    public void LeafQueueKeepsKeysInItsDirection()
    {
        LeafQueue<string, int> queue = new LeafQueue<string, int>(false, AddDirection.ToBegin);
        Assert.True(queue.IsEmpty);
        Assert.True(queue.Enqueue(1, "a") && queue.Enqueue(2, "b"));
        Assert.False(queue.Enqueue(1, "c"));
        Assert.Equal(0, queue.GetIndexByElem("b"));
        Assert.Equal("a", queue[1]);
        Assert.True(queue.Remove(2));
        Assert.Null(queue.GetBy(2));
        Assert.Equal(1, queue.Count);

        LeafQueue<string, int> duplicates = new LeafQueue<string, int>(true);
        Assert.True(duplicates.Enqueue(1, "a") && duplicates.Enqueue(1, "b"));
        Assert.Equal(1, duplicates.GetIndexByElem("b"));
    }

    [Fact]
    public void LockerBlocksChecksAndTicksOnTheThreadThatMadeItWhileLocked()
    {
        // Made on a UI thread beside a form, as the program makes it; locked and unlocked from
        // another thread, as the session worker does. Each event names the thread it ran on.
        Locker locker = null;
        Form form = null;
        List<string> events = new List<string>();
        List<bool> ticks = new List<bool>();
        var made = new ManualResetEvent(false);
        Thread ui = null;
        ui = new Thread(() =>
        {
            form = new Form();
            locker = new Locker();
            locker.OnStart += state => events.Add(Thread.CurrentThread == ui ? "start" : "start elsewhere");
            locker.OnStop += state => events.Add(Thread.CurrentThread == ui ? "stop" : "stop elsewhere");
            locker.OnTick += state => { if (Thread.CurrentThread == ui) ticks.Add((bool)state); };
            made.Set();
            Application.Run(form);
        });
        ui.Start();
        made.WaitOne();

        locker.IsLocked = true;
        Thread check = new Thread(locker.Check);
        check.Start();
        Assert.False(check.Join(1300));
        locker.IsLocked = false;
        Assert.True(check.Join(1000));

        RallaLixTests.WaitFor(() => events.Count == 2);
        form.Invoke((Action)form.Close);
        ui.Join();
        Assert.Equal(new[] { "start", "stop" }, events);
        Assert.True(ticks.Count >= 2 && ticks[0] != ticks[1]);
    }

    public class AnswerWindow : Form, IBaseWindow
    {
        public event EventHandler SafetyWindowEvent;

        public IDialogResultExt Show(IWin32Window owner, TypeIcon icon, params object[] data)
        {
            Shown += delegate { DialogResult = (DialogResult)data[0]; };
            DialogResult result = ShowDialog(owner);
            // Mono leaves the dialog's WinForms context on the thread, here a pool thread for the
            // asynchronous show; async I/O continuing there later would wait on a loop that is gone.
            SynchronizationContext.SetSynchronizationContext(null);
            return new DialogResultExt<object>(result, null);
        }
    }

    [Fact]
    public void SafetyWindowShowerShowsTheWindowAndReturnsItsResult()
    {
        SafetyWindowShower<AnswerWindow> shower = new SafetyWindowShower<AnswerWindow>();
        Assert.Equal(DialogResult.Yes, shower.Show(null, TypeIcon.QUESTION, DialogResult.Yes).DialogResult);

        IDialogResultExt closed = null;
        ManualResetEvent done = new ManualResetEvent(false);
        shower.SafetyWindowClosed += e => { closed = e.State; done.Set(); };
        Assert.Equal(DialogResult.None, shower.Show(true, null, TypeIcon.QUESTION, DialogResult.No).DialogResult);
        Assert.True(done.WaitOne(10000));
        Assert.Equal(DialogResult.No, closed.DialogResult);
    }
}
