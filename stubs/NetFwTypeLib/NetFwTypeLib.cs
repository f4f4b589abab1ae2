// Stands in for the Windows Firewall COM type library NetFwTypeLib (FirewallAPI.dll), which no
// package registry serves: the interfaces and the enum RallaLix.Model.FW.FwMgr6 calls. Compiled
// into RallaLix.Model.FW when the build is not on Windows.
namespace NetFwTypeLib
{
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_ALLOW = 1
    }

    public interface INetFwRule
    {
        string Name { get; set; }
        string ApplicationName { get; set; }
        int Protocol { get; set; }
        string Grouping { get; set; }
        int Profiles { get; set; }
        NET_FW_ACTION_ Action { get; set; }
        bool Enabled { get; set; }
    }

    public interface INetFwRules
    {
        void Add(INetFwRule rule);
    }

    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }
    }
}
