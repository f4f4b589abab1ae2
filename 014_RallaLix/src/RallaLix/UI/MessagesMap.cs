using System;
using RallaLix.Model.utils;

namespace RallaLix.UI
{
    public class MessagesMap
    {
        public MessagesMap() { }
        public void StartWorkThread() { }
        public void StopWorkThread(UserAction action) { }
        public bool IsAlive { get { return false; } }
        public UserAction UserAction { get { return UserAction.None; } }
        public void AddMessage(object message) { }
        public void ConnectionLost() { }
        public void OpenNamedConn(string userId, string netId, string nconn, int encrypt, string name) { }
        public void CloseNamedConn(string userId, string netId, string nconn, bool retry, string name) { }
        public void RejectNamedConn(string userId, string netId, string nconn, int encrypt, string name) { }
    }
}
