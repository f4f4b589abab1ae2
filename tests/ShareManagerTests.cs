using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using BelvaTro;
using FileShare = LeafShareManager.p2p.Share.FileShare;
using LeafShareManager.p2p.Share;
using RallaLix.Model;
using RallaLix.Model.Collection;
using Xunit;

public class ShareManagerTests : IDisposable
{
    private const string NET = "N1";
    private const string HOST = "127.0.0.1";

    /// <summary>
    /// One client's BelvaTro.ShareContainer, in an AppDomain of its own: the share manager keeps
    /// its links in statics. Under Mono, ReuseAddress also sets SO_REUSEPORT, so a second listener
    /// on 6887 would share the port; a peer without member stops its server after login.
    /// </summary>
    public class Peer : MarshalByRefObject
    {
        private ArrayList events = new ArrayList();

        public void Start(string dir, string user, string member)
        {
            ShareContainer.OnShareEvent += delegate(Hashtable data)
            {
                lock (events) events.Add(string.Format("{0} {1} {2}{3}", data["typeCallback"], data["userId"] ?? data["hostName"], data["message"], data["IsOpen"]));
            };
            Hashtable userData = new Hashtable();
            userData["LocalSettings"] = userData["ApplicationData"] = dir;
            userData["Username"] = userData["Subusername"] = user;
            ShareContainer.Start(userData, null);
            if (member == null)
                ShareContainer.Stop(true);
            else
                ShareContainer.AddOpeningConnToNetwork(Fake<INetworkBase>("NetID", NET, "Contacts",
                    new ContactCollection { Fake<IContactBase>("UserID", member, "Status", 1, "InviteStatus", 0) }));
        }

        public void Stop() { ShareContainer.Stop(true); }
        public void Connect() { ShareContainer.InitilizeRemoteShare(HOST, NET); }
        public bool Check() { return ShareContainer.CheckConnection(HOST); }
        public void Chat(string text) { ShareContainer.SendMessageToChat(HOST, NET, text); }
        public void Link() { UserConnection.InitilizeConnection(HOST, 1); }
        public string[] Events() { lock (events) return (string[])events.ToArray(typeof(string)); }

        public string[] Shares(string user)
        {
            return ShareContainer.GetRemoteShares(user, NET).Cast<IShareBase>().Select(s => s.Alias).ToArray();
        }
    }

    private class FakeProxy : RealProxy
    {
        private Hashtable values = new Hashtable();

        public FakeProxy(Type type, object[] pairs) : base(type)
        {
            for (int i = 0; i < pairs.Length; i += 2)
                values["get_" + pairs[i]] = pairs[i + 1];
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            return new ReturnMessage(values[call.MethodName], null, 0, call.LogicalCallContext, call);
        }
    }

    private static T Fake<T>(params object[] pairs)
    {
        return (T)new FakeProxy(typeof(T), pairs).GetTransparentProxy();
    }

    private List<Tuple<Peer, AppDomain>> peers = new List<Tuple<Peer, AppDomain>>();

    private Peer Open(string user, string member)
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        FileShare share = new FileShare("/srv/docs");
        share.Name = "Docs";
        share.NetId = NET;
        share.Alist.Add("bob");
        Directory.CreateDirectory(Path.Combine(dir, "shares/list/1/Docs"));
        File.WriteAllText(Path.Combine(dir, "shares/list/1/Docs/" + NET + "share.xml"), share.toXml());
        File.WriteAllText(Path.Combine(dir, "shares/list/1/Docs/" + NET + "access.xml"), share.Alist.toXml());

        AppDomain domain = AppDomain.CreateDomain(user, null, AppDomain.CurrentDomain.SetupInformation);
        Peer peer = (Peer)domain.CreateInstanceAndUnwrap(typeof(Peer).Assembly.FullName, typeof(Peer).FullName);
        peers.Add(Tuple.Create(peer, domain));
        peer.Start(dir, user, member);
        return peer;
    }

    private void Close(Peer peer)
    {
        peer.Stop();
        AppDomain.Unload(peers.Find(p => ReferenceEquals(p.Item1, peer)).Item2);
        peers.RemoveAll(p => ReferenceEquals(p.Item1, peer));
    }

    public void Dispose()
    {
        foreach (Tuple<Peer, AppDomain> p in peers.ToArray())
            Close(p.Item1);
    }

    private static void Until(Func<bool> condition)
    {
        Assert.True(SpinWait.SpinUntil(condition, 20000));
    }

    [Fact]
    public void ListsTheSharesOfANetworkAndChats()
    {
        Peer alice = Open("alice", "bob");
        Peer bob = Open("bob", null);
        bob.Connect();

        Until(() => bob.Shares("alice").Length == 1);
        Assert.Equal(new[] { "Docs" }, bob.Shares("alice"));
        Assert.Contains("ConnectDisconnect alice True", bob.Events());
        Assert.Contains("ConnectDisconnect bob True", alice.Events());

        bob.Chat("Привет, ünïcødé");
        Until(() => alice.Events().Contains("ChatMessage bob Привет, ünïcødé"));
        // The protocol's own separators within a message reach the peer as typed.
        bob.Chat("a|b costs $5");
        Until(() => alice.Events().Contains("ChatMessage bob a|b costs $5"));
    }

    [Fact]
    public void ReportsAPeerThatGoesAwayAndReconnects()
    {
        Peer alice = Open("alice", "bob");
        Peer bob = Open("bob", null);
        bob.Connect();
        Until(() => bob.Events().Contains("ConnectDisconnect alice True"));

        Close(alice);
        Until(() => !bob.Check());
        Assert.Contains("ConnectionError " + HOST + " ", bob.Events());

        alice = Open("alice", "bob");
        bob.Connect();
        Until(() => bob.Events().Count(e => e == "ConnectDisconnect alice True") == 2);
    }

    [Fact]
    public void ASecondLinkToAnAddressThatHasOneIsClosed()
    {
        Peer alice = Open("alice", "bob");
        Peer bob = Open("bob", null);
        bob.Connect();
        Until(() => bob.Events().Contains("ConnectDisconnect alice True"));

        // Alice's server takes the second link in place of the first; bob, whose map still holds
        // the first, closes the second, so alice is left with none.
        Assert.Throws<ArgumentException>(() => bob.Link());
        Until(() => !alice.Check());
    }

    [Fact]
    public void AFailedAcceptEndsTheWaitForAPeer()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        Assert.True(System.Threading.Tasks.Task.Run(() => UserConnection.InitilizeConnection(listener)).Wait(10000));
    }

    [Fact]
    public void EqualSharesAreOneKey()
    {
        FileShare a = new FileShare("/srv/a"), b = new FileShare("/srv/b");
        a.Name = b.Name = "Docs";
        Assert.Single(new HashSet<FileShare> { a, b });
    }
}
