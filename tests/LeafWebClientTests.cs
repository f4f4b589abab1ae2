using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Leaf.WebClient;
using NorvaLor;
using RallaLix.Model.utils;
using Xunit;
using ModelSettings = RallaLix.Model.Properties.Settings;

public class LeafWebClientTests
{
    static LeafWebClientTests()
    {
        BriroTecManager.Initialize(true);
        // As Program.Main does.
        Configuration.Initialize(false, true, ModelSettings.Default.CLOUD_CLIENT_NAME_WOEXT,
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ModelSettings.Default.AGENT_NAME_WOEXT),
            ModelSettings.Default.CLOUD_CLIENT_NAME_WOEXT);
    }

    static T Field<T>(object obj, string name)
    {
        return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
    }

    [DataContract]
    public class Profile
    {
        [DataMember] public string Name;
        [DataMember] public string Path;
    }

    [Fact]
    public void ProfilePathsAreListedForThePage()
    {
        string json = new CloudService().GetProfilePaths();

        var list = (List<Profile>)new DataContractJsonSerializer(typeof(List<Profile>)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)));
        Assert.Equal(new[] { "documents", "music", "pictures", "videos" }, list.ConvertAll(p => p.Name));
        Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), list[0].Path);
        Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), list[2].Path);
    }

    [Fact]
    public void PageStatusIconAndNotificationReachTheTray()
    {
        using (mainform form = new mainform())
        {
            CloudService cs = (CloudService)Field<WebBrowser>(Field<ContextForm>(form, "context"), "webrender").ObjectForScripting;
            NotifyIcon tray = Field<NotifyIcon>(form, "notifyIcon");
            Assert.Equal("http://localhost:" + RmHttpClient.Instance.HttpPort + "/", cs.GetDomain());

            cs.UpdateStatus(new string('s', 61));
            Assert.Equal(new string('s', 60) + "...", tray.Text);

            cs.UpdateStatusIcon(((int)StatusIconType.Progress).ToString());
            Assert.True(Field<System.Windows.Forms.Timer>(form, "timer").Enabled);
            cs.UpdateStatusIcon(((int)StatusIconType.Warning).ToString());
            Assert.False(Field<System.Windows.Forms.Timer>(form, "timer").Enabled);
            Assert.Same(Field<SysTrayIconContainer>(form, "stiContainer")[(int)StatusIconType.Warning], tray.Icon);

            cs.ShowNotification((int)ToolTipIcon.Warning, "", "Sync stopped", "ctx");
            Assert.Equal(Resources.CLOUD_DEFAULT_CAPTION, tray.BalloonTipTitle);
            Assert.Equal("Sync stopped", tray.BalloonTipText);
            Assert.Equal(ToolTipIcon.Warning, tray.BalloonTipIcon);
            Assert.Equal("ctx", tray.Tag);
            RmHttpClient.Instance.Stop();
        }
    }

    [Fact]
    public void ReadyDropStartsTheSyncProgramWithItsCommandLine()
    {
        string dir = Path.GetDirectoryName(typeof(CloudService).Assembly.Location);
        string rsync = Path.Combine(dir, ModelSettings.Default.RSYNC_NAME);
        string args = Path.GetTempFileName();
        File.WriteAllText(rsync, "#!/bin/sh\nfor a in \"$@\"; do echo \"$a\"; done > " + args + "\n");
        System.Diagnostics.Process.Start("chmod", "+x " + rsync).WaitForExit();
        try
        {
            CloudService cs = new CloudService("http://localhost:1/", "1f2e");
            ManualResetEvent started = new ManualResetEvent(false);
            cs.OnRSyncStarted.AddEventHandler((cmd, state) => started.Set(), PelnoRex.EventCondition.FireToNoSubscriber);

            cs.StartReadyDropPoor("peer", "Alice", "5.0.0.9", "docs", "local", "--delete%20-v");

            Assert.True(started.WaitOne(10000));
            Thread.Sleep(500);
            Assert.Equal(new[] { "--delete", "-v", "-adocs (Alice)", "-e1f2e", "-x" + ("peer" + "docs").GetHashCode().ToString("x") },
                File.ReadAllLines(args));
        }
        finally
        {
            File.Delete(rsync);
            File.Delete(args);
        }
    }
}
