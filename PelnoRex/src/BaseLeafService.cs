using System;
using RallaLix.Model;

namespace PelnoRex
{
    /// <summary>
    /// Base of the service object the client registers for IPC; lives as long as the channel.
    /// </summary>
    public abstract class BaseLeafService : MarshalByRefObject, ILeafBaseService
    {
        public event DalvaViaServiceDelegate DalvaViaServiceEvents;

        protected void ServiceEvent(object command, params object[] state)
        {
            DalvaViaServiceDelegate handler = DalvaViaServiceEvents;
            if (handler != null)
                handler(command, state);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        #region ILeafBaseService Members

        public abstract object RunCommand(string command);
        public abstract bool OpenURLAsync(string url);
        public abstract bool OpenAsync(string userId, string devIP, string path);
        public abstract OpenState IsOpened(string userId, string devIP, string path);
        public abstract OpenState IsMapped(string userId, string path, bool mapping);

        public abstract bool ConnectAsync(string userId);
        public abstract bool DisconnectAsync(string userId);
        public abstract string GetIp(string userId);
        public abstract ConnState IsConnected(string userId);
        public abstract bool IsP2PConnected(string sharename);
        public abstract bool Connect(string sharename);
        public abstract bool Disconnect(string userId);

        public abstract LogInState IsLoggedIn(string userId);
        public abstract LogInState IsLoggedIn();
        public abstract string GetLoggedInUser();
        public abstract bool LogIn(string url);
        public abstract bool LogIn(string username, string password);
        public abstract bool LogInAsync(string username, string password, bool remember);
        public abstract void LogOutAsync();
        public abstract void LogOut();
        public abstract void ShowOptions();

        public abstract string GetActiveApp { get; }
        public abstract bool IsReady { get; }
        public abstract string GetNetworkDrives();
        public abstract string GetDevices();
        public abstract string[] GetCredentials();

        public abstract bool MapNetworkDriveAsync(string userId, string path, string username, string password);
        public abstract bool UnmapNetworkDriveAsync(string userId, string path);
        public abstract bool StartRSync(string devId, string devIP, string share, string local, string cmd);
        public abstract bool StopRSync(string devId, string devIP, string share);
        public abstract bool SuspendRSync(string devId, string devIP, string share);
        public abstract bool ResumeRSync(string devId, string devIP, string share);
        public abstract string GetRSyncStatus(string devId, string devIP, string share);

        #endregion
    }
}
