using System;
using System.Collections;
using System.IO;
using System.Xml;
using ObdaRa.Utils;
using ObdaRa.Utils.Options;
using RallaLix.Model.utils;
using RallaLix.Model.utils.Options;
using Xunit;

// Runs alone, after the parallel collections: it makes the shared Configuration a DalvaViaConfiguration.
[CollectionDefinition("ObdaRa", DisableParallelization = true)]
public class ObdaRaCollection { }

[Collection("ObdaRa")]
public class ObdaRaTests
{
    // Access to the protected statics the program's own classes keep.
    class ConfigurationAccess : DalvaViaConfiguration
    {
        ConfigurationAccess() : base(false) { }
        public static void Clear() { instance = null; }
    }

    class OptionsAccess : RemoteOptions
    {
        public static RemoteOptions Load(string name)
        {
            return GetInstance<RemoteOptions, SessionDataSurrogate>(n => new RemoteOptions(n), name,
                new Type[] { typeof(RemoteOptions), typeof(BaseOptions), typeof(AgentAppData), typeof(AppData), typeof(AgentP2PData), typeof(NetProxyData), typeof(AgentNetProxyData) });
        }
    }

    static readonly string appData = Path.Combine(Path.GetTempPath(), "obdara-tests-" + Guid.NewGuid().ToString("N"));

    static ObdaRaTests()
    {
        if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "norvalor-registry"));
        if (DalvaViaConfiguration.Instance == null)
            ConfigurationAccess.Clear();
        Directory.CreateDirectory(appData);
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hstorage.lfn"), Path.Combine(appData, "hstorage.lfn"));
        DalvaViaConfiguration.Initialize(true, true, "ObdaRaTests", appData, "ObdaRaTests");
    }

    [Fact]
    public void UsersAreStoredUpdatedListedAndRemoved()
    {
        DBConnection db = DBConnection.Instance;
        db.SetUser("ann", "pw1");
        db.SetUser("bob", "pw2");
        db.SetUser("ann", "pw3");
        Hashtable users = db.GetUsers();
        Assert.Equal("pw3", users["ann"]);
        Assert.Equal("pw2", db.GetPassword("bob"));

        db.RemoveUser("ann");
        Assert.False(db.GetUsers().ContainsKey("ann"));
        Assert.True(db.GetUsers().ContainsKey("bob"));
    }

    [Fact]
    public void AliasIsStoredAndReplaced()
    {
        DBConnection db = DBConnection.Instance;
        Assert.Equal(string.Empty, db.GetAlias("peer1"));
        db.SetAlias("peer1", "net1", "Docs");
        db.SetAlias("peer1", "net2", "Music");
        db.SetAlias("peer2", "net1", "Photos");
        Assert.Equal("Music", db.GetAlias("peer1"));
        Assert.Equal("Photos", db.GetAlias("peer2"));
    }

    [Fact]
    public void OptionsAreSavedAndLoaded()
    {
        RemoteOptions options = OptionsAccess.Load("options-test.xml");
        options.P2POptions.Port = "7001";
        options.AppOptions.Priority = "High";
        options.AppOptions.SessionInfo.RestartCounter = 2;
        options.SaveOptions();

        RemoteOptions loaded = OptionsAccess.Load("options-test.xml");
        Assert.Equal("7001", loaded.P2POptions.Port);
        Assert.Equal("High", loaded.AppOptions.Priority);
        Assert.Equal(2, loaded.AppOptions.SessionInfo.RestartCounter);
    }

    [Fact]
    public void LegacySettingsFileIsImported()
    {
        File.WriteAllText(Path.Combine(appData, "options-legacy.xml"),
            "<Settings><Make>Linksys</Make><Port>7002</Port><Encryption>0</Encryption><Priority>Low</Priority><AutoStartReadyDrop>true</AutoStartReadyDrop></Settings>");

        RemoteOptions options = OptionsAccess.Load("options-legacy.xml");
        Assert.Equal("Linksys", options.P2POptions.Make);
        Assert.Equal("7002", options.P2POptions.Port);
        Assert.False(options.P2POptions.Encryption);
        Assert.Equal("Low", options.AppOptions.Priority);
        Assert.True(options.AppOptions.AutoStartReadyDrop);
    }
}
