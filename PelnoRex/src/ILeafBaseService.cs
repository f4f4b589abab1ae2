using RallaLix.Model;

namespace PelnoRex
{
    public delegate void DalvaViaServiceDelegate(object command, params object[] state);

    /// <summary>
    /// IPC contract of the running client, served at ipc://ServiceNamespace/ServiceName.
    /// </summary>
    public interface ILeafBaseService
    {
        object RunCommand(string command);
        bool OpenURLAsync(string url);
        bool OpenAsync(string userId, string devIP, string path);
        OpenState IsOpened(string userId, string devIP, string path);
        OpenState IsMapped(string userId, string path, bool mapping);

        bool ConnectAsync(string userId);
        bool DisconnectAsync(string userId);
        string GetIp(string userId);
        ConnState IsConnected(string userId);
        bool IsP2PConnected(string sharename);
        bool Connect(string sharename);
        bool Disconnect(string userId);

        LogInState IsLoggedIn(string userId);
        LogInState IsLoggedIn();
        string GetLoggedInUser();
        bool LogIn(string url);
        bool LogIn(string username, string password);
        bool LogInAsync(string username, string password, bool remember);
        void LogOutAsync();
        void LogOut();
        void ShowOptions();

        string GetActiveApp { get; }
        bool IsReady { get; }
        string GetNetworkDrives();
        string GetDevices();
        string[] GetCredentials();

        bool MapNetworkDriveAsync(string userId, string path, string username, string password);
        bool UnmapNetworkDriveAsync(string userId, string path);
        bool StartRSync(string devId, string devIP, string share, string local, string cmd);
        bool StopRSync(string devId, string devIP, string share);
        bool SuspendRSync(string devId, string devIP, string share);
        bool ResumeRSync(string devId, string devIP, string share);
        string GetRSyncStatus(string devId, string devIP, string share);
    }
}
