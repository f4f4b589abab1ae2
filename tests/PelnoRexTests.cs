using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using PelnoRex;
using RallaLix.Model;
using Xunit;

public class PelnoRexTests
{
    class TestService : BaseLeafService
    {
        public override object RunCommand(string command) { ServiceEvent("OnRun", command); return command; }
        public override bool IsReady => true;
        public override LogInState IsLoggedIn() => LogInState.LOGGED_IN;
        public override bool OpenURLAsync(string url) => false;
        public override bool OpenAsync(string userId, string devIP, string path) => false;
        public override OpenState IsOpened(string userId, string devIP, string path) => default(OpenState);
        public override OpenState IsMapped(string userId, string path, bool mapping) => default(OpenState);
        public override bool ConnectAsync(string userId) => false;
        public override bool DisconnectAsync(string userId) => false;
        public override string GetIp(string userId) => null;
        public override ConnState IsConnected(string userId) => default(ConnState);
        public override bool IsP2PConnected(string sharename) => false;
        public override bool Connect(string sharename) => false;
        public override bool Disconnect(string userId) => false;
        public override LogInState IsLoggedIn(string userId) => default(LogInState);
        public override string GetLoggedInUser() => null;
        public override bool LogIn(string url) => false;
        public override bool LogIn(string username, string password) => false;
        public override bool LogInAsync(string username, string password, bool remember) => false;
        public override void LogOutAsync() { }
        public override void LogOut() { }
        public override void ShowOptions() { }
        public override string GetActiveApp => null;
        public override string GetNetworkDrives() => null;
        public override string GetDevices() => null;
        public override string[] GetCredentials() => null;
        public override bool MapNetworkDriveAsync(string userId, string path, string username, string password) => false;
        public override bool UnmapNetworkDriveAsync(string userId, string path) => false;
        public override bool StartRSync(string devId, string devIP, string share, string local, string cmd) => false;
        public override bool StopRSync(string devId, string devIP, string share) => false;
        public override bool SuspendRSync(string devId, string devIP, string share) => false;
        public override bool ResumeRSync(string devId, string devIP, string share) => false;
        public override string GetRSyncStatus(string devId, string devIP, string share) => null;
    }

    [Fact]
    public void ServiceAnswersOverIpcAndRaisesItsEvent()
    {
        Hashtable props = new Hashtable();
        props["portName"] = "pelnorex-test-" + Guid.NewGuid().ToString("N");
        props["name"] = props["portName"];
        Hashtable providerProps = new Hashtable();
        providerProps["typeFilterLevel"] = "Low";
        IpcChannel channel = new IpcChannel(props, new BinaryClientFormatterSinkProvider(providerProps, null), new BinaryServerFormatterSinkProvider(providerProps, null));
        ChannelServices.RegisterChannel(channel, false);
        TestService service = new TestService();
        object command = null;
        service.DalvaViaServiceEvents += (cmd, state) => command = cmd;
        try
        {
            RemotingServices.Marshal(service, PelnoRex.Properties.Settings.Default.ServiceName);
            ILeafBaseService rt = (ILeafBaseService)Activator.GetObject(typeof(ILeafBaseService),
                string.Format("ipc://{0}/{1}", props["portName"], PelnoRex.Properties.Settings.Default.ServiceName));

            Assert.True(rt.IsReady);
            Assert.Equal(LogInState.LOGGED_IN, rt.IsLoggedIn());
            Assert.Equal("GetPeers", rt.RunCommand("GetPeers"));
            Assert.Equal("OnRun", command);
        }
        finally
        {
            RemotingServices.Disconnect(service);
            ChannelServices.UnregisterChannel(channel);
        }
    }

    [Fact]
    public void ExtendedDelegateFansOutAndReplaysLastData()
    {
        ExtendedDalvaViaServiceDelegate del = new ExtendedDalvaViaServiceDelegate();
        int calls = 0;
        DalvaViaServiceDelegate first = (cmd, state) => calls++;
        del.AddEventHandler(first, EventCondition.FireToNoSubscriber);
        del.TriggerEvent("OnLogIn", true);
        Assert.Equal(1, calls);

        object[] replayed = null;
        del.AddEventHandler((cmd, state) => replayed = state, EventCondition.FireToCurrentSubscriber);
        Assert.Equal(new object[] { true }, replayed);
        Assert.Equal(1, calls);

        del.RemoveEventHandler(first, EventCondition.FireToNoSubscriber);
        del.TriggerEvent("OnLogOut", false);
        Assert.Equal(1, calls);
        Assert.Equal(new object[] { false }, replayed);
    }
}
