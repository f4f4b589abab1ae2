using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Leaf.Controls;
using Leaf.Controls.Utils;
using RallaLix.Model.utils;
using RallaLix.Model.utils.UI;
using Xunit;

public class LeafControlsTests
{
    static void OnUi(Action body)
    {
        Exception error = null;
        var t = new Thread(() => { try { body(); } catch (Exception e) { error = e; } });
        t.SetApartmentState(ApartmentState.STA);
        t.Start();
        t.Join();
        if (error != null) throw new Exception("UI thread failed", error);
    }

    // Once a T is on screen, look at it and press its button, as the user would.
    internal static void PressWhenShown<T>(string button, Action<T> look = null) where T : Form
    {
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
            if (form == null) return;
            timer.Stop();
            look?.Invoke(form);
            ((Button)form.Controls.Find(button, true)[0]).PerformClick();
        };
        timer.Start();
    }

    static void Pump(int ms)
    {
        var watch = Stopwatch.StartNew();
        while (watch.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(10); }
    }

    [Fact]
    public void MessageQuestionAndConnectionErrorReturnTheButtonPressed()
    {
        OnUi(() =>
        {
            PressWhenShown<MessageForm>("btnCancel");
            Assert.Equal(DialogResult.Cancel, new SafetyWindowShower<MessageForm>().Show(null, TypeIcon.Error, "Caption", "Message").DialogResult);

            string[] captions = null;
            PressWhenShown<QuestionForm>("btnNo", f => captions = new[] { f.Controls.Find("btnYes", true)[0].Text, f.Controls.Find("btnNo", true)[0].Text });
            Assert.Equal(DialogResult.No, new SafetyWindowShower<QuestionForm>().Show(null, TypeIcon.Question, "Caption", "Upgrade?", "Cancel", "Upgrade Now").DialogResult);
            Assert.Equal(new[] { "Cancel", "Upgrade Now" }, captions);

            bool linkShown = false;
            PressWhenShown<ConnectionErrorForm>("btnOK", f => linkShown = f.Controls.Find("lblErrorCode", true)[0].Visible);
            Assert.Equal(DialogResult.OK, new SafetyWindowShower<ConnectionErrorForm>().Show(null, TypeIcon.Warning, "Caption", "P2P failed", "error 10060").DialogResult);
            Assert.True(linkShown);
        });
    }

    [Fact]
    public void ProgressFormRunsItsTaskAndReturnsItsResult()
    {
        OnUi(() =>
        {
            var result = (DialogResultExt<object>)new SafetyWindowShower<ProgressForm>().Show(null, TypeIcon.Running,
                "Title", "Working", new TaskDelegate(p => { Thread.Sleep(200); return "done " + p; }), "job");
            Assert.Equal("done job", result.ExtendedResult);

            // A task that throws still closes the dialog, with no result; the timer only ends a hang.
            var watchdog = new System.Windows.Forms.Timer { Interval = 10000 };
            watchdog.Tick += (s, e) => { watchdog.Stop(); Application.OpenForms.OfType<ProgressForm>().First().Close(); };
            watchdog.Start();
            result = (DialogResultExt<object>)new SafetyWindowShower<ProgressForm>().Show(null, TypeIcon.Running,
                "Title", "Working", new TaskDelegate(p => { throw new IOException("lost"); }), "job");
            Assert.True(watchdog.Enabled);
            Assert.Null(result.ExtendedResult);
        });
    }

    [Fact]
    public void AboutFormListsItsFilesAndCopiesThem()
    {
        OnUi(() =>
        {
            Configuration.Initialize(true, true, "tests", Path.Combine(Path.GetTempPath(), "rallalix-model-tests"), "tests");
            using (var about = new AboutForm())
            {
                DirectoryInfo dir = new FileInfo(typeof(AboutForm).Assembly.Location).Directory;
                about.LoadFilesList(dir.GetFiles());
                about.LoadFiles(Path.Combine(dir.FullName, "drivers.missing.sys"));
                var list = (ListView)about.Controls.Find("fileslist", true)[0];
                string[] names = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                Assert.Contains("Leaf.Controls.dll", names);
                Assert.DoesNotContain(names, n => !n.EndsWith(".dll") && !n.EndsWith(".exe"));

                about.Show();
                list.Items.Cast<ListViewItem>().First(i => i.Text == "Leaf.Controls.dll").Selected = true;
                list.ContextMenuStrip.Items[0].PerformClick();
                Assert.StartsWith("Leaf.Controls.dll  ", Clipboard.GetText());
            }
        });
    }

    class Owner : Form, IComponents
    {
        public IContainer Components { get; } = new Container();
    }

    [Fact]
    public void TraySingleClickShowsDevicesButDoubleClickDoesNot()
    {
        OnUi(() =>
        {
            var tray = new SystemTrayNotificationManager(new Owner());
            Func<bool> shown = () => Application.OpenForms.OfType<DevicesForm>().Any(f => f.Visible);

            tray.Show();
            tray.DoubleClick = true;
            Pump(SystemInformation.DoubleClickTime * 2);
            Assert.False(shown());

            tray.Show();
            Pump(SystemInformation.DoubleClickTime * 2);
            Assert.True(shown());
            tray.Dispose();
        });
    }

    [Fact]
    public void LoginManagerForwardsItsMonitorsSignals()
    {
        var manager = new LoginManagerBase();
        int lost = 0, restored = 0, reconnect = 0;
        manager.LostConnection += (s, e) => lost++;
        manager.RestoreConnection += (s, e) => restored++;
        manager.Reconnect += (s, e) => reconnect++;
        IMonitorEvents monitor = SensMonitor.GetInstance(1);
        // What the system's network notices would raise.
        Action<string> signal = name => ((MonitorEvent)typeof(SensMonitor).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(monitor))?.Invoke(monitor, EventArgs.Empty);

        signal("ConnectionLost");
        signal("Tick");
        Assert.Equal(new[] { 1, 0, 0 }, new[] { lost, restored, reconnect });

        manager.StartReconnectTimer();
        signal("ConnectionMade");
        signal("Tick");
        Assert.Equal(new[] { 1, 1, 1 }, new[] { lost, restored, reconnect });

        manager.StopReconnectTimer();
        signal("ConnectionMade");
        signal("Tick");
        Assert.Equal(new[] { 1, 1, 1 }, new[] { lost, restored, reconnect });
        Assert.False(manager.IsReconnecting);
        manager.Dispose();
    }
}
