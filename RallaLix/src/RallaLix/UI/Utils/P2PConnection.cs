/*
 * Runs one peer connection attempt on a thread-pool thread and, when the Connected callback fires,
 * installs routing and sharing rules for that user. Start checks UserID, stores the caller's
 * Hashtable and connect delegate on a fresh instance, and queues p2pConnect. p2pConnect passes the
 * delegate those parameters, a progress handler built from this object's callbacks, and an error
 * slot by reference. Of the callbacks only Connected does work; it reads UserID and NetID from the
 * stored table, which stays filled until the delegate returns.
 */
using System;
using System.Collections;
using RallaLix.Model;
using RallaLix.Model.utils;
using p2pclient;
using ObmeRen = RallaLix.LeafClientApp;
using RallaLix.UI.Controls;

namespace RallaLix.UI.Utils
{
    public class P2PConnection : IDisposable
    {
        //============================================ constructor ===============
        private P2PConnection()
        {
        }

        //============================================ destructor ===============
        ~P2PConnection()
        {
            // Finalization runs Dispose, which clears the stored Hashtable, the same table the
            // caller passed to Start.
            Dispose();
        }

        //============================================ methods ===================

        public static void Start(Hashtable Parametrs, P2PConnectDelegate P2PconnDelg)
        {
            // Each call uses its own instance, kept alive only by the queued work item.
            P2PConnection p2pConn = new P2PConnection();
            // A missing or empty UserID ends the call silently and nothing is queued. The value is
            // cast to string, so a non-string value throws here on the caller's thread.
            if (StringUtils.IsEmpty((string)Parametrs["UserID"]))
                return;
            // Stores the reference, not a copy, so the caller's own table is the one cleared when
            // the attempt ends.
            p2pConn.parametrs = Parametrs;
            p2pConn.p2pconnDelg = P2PconnDelg;
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(p2pConn.p2pConnect), null);
        }

        private void p2pConnect(object state)
        {
            OnStartThread();
            // The delegate gets the stored parameters, a handler wrapping this object's callbacks,
            // and connError by reference.
            p2pconnDelg(parametrs, GetProgressHandler() , ref connError);
            OnStopedThread();
        }

        private void ProgressError(string peer, int errclass, int errcode, string description)
        {
        }    
        private void ProgressDone(string peer)
        {
        }
        private void ProgressMax(string peer, int max)
        {
        }
        private void ProgressNext(string peer)
        {
        }
        private void EncryptionError(string peer, int errid)
        {
        }    
        private void EncryptionNone(string peer)
        {
        }  
        private void Connected(string peer, string peerIp)
        {
            try
            {
                // Adds two TCP rules on port 6887 for this user: one with ROUTER_PEER_IP first and
                // the in-direction flag, one with it third and the out-direction flag.
                ObmeRen.P2PManager.P2PClient.AddRouteRule(P2PClientManager.ROUTER_PEER_IP, 0, null, 6887,
                                                   P2PClientManager.PROTOCOL_TCP, P2PClientManager.ROUTER_INDIRECTION, (string)parametrs["UserID"]);

                Configuration.ToConsole("AddRouteRule( P2PClientManager.ROUTER_PEER_IP, 0, null, 6887, P2PClientManager.PROTOCOL_TCP, P2PClientManager.ROUTER_INDIRECTION, {0} )",
                                                            (string)parametrs["UserID"]);

                ObmeRen.P2PManager.P2PClient.AddRouteRule(null, 0, P2PClientManager.ROUTER_PEER_IP, 6887,
                                                   P2PClientManager.PROTOCOL_TCP, P2PClientManager.ROUTER_OUTDIRECTION, (string)parametrs["UserID"]);
                Configuration.ToConsole("AddRouteRule( null, 0, P2PClientManager.ROUTER_PEER_IP, 6887, P2PClientManager.PROTOCOL_TCP, P2PClientManager.ROUTER_OUTDIRECTION, {0} )",
                                                            (string)parametrs["UserID"]);
                // VPN and file rules are each set twice for the user and NetID, with the last flag
                // true and then false.
                BelvaTro.ShareContainer.SetVpnRule((string)parametrs["UserID"], (string)parametrs["NetID"], true, true);
                BelvaTro.ShareContainer.SetVpnRule((string)parametrs["UserID"], (string)parametrs["NetID"], true, false);
                BelvaTro.ShareContainer.SetFileRule((string)parametrs["UserID"], (string)parametrs["NetID"], true, true);
                BelvaTro.ShareContainer.SetFileRule((string)parametrs["UserID"], (string)parametrs["NetID"], true, false);
            }            
            catch (Exception ex)
           {
                Configuration.ToConsole("Exception of Connected callback, message: {0}", ex.Message);
                // Rethrown as a plain Exception carrying only the original message, after logging
                // it.
                throw new Exception(ex.Message);
           }
        }
        private void NewTry(string peer)
        {
        }

        /// <summary>
        /// Binds all eight callbacks to this instance; only Connected has a body.
        /// </summary>
        private P2PConnPgrsHandler GetProgressHandler()
        {
            P2PConnPgrsHandler pgsh = new P2PConnPgrsHandler(
                   new P2PConnPgrsHandler.NewTry(NewTry),
                    new P2PConnPgrsHandler.ProgressMax(ProgressMax),
                    new P2PConnPgrsHandler.ProgressNext(ProgressNext),
                    new P2PConnPgrsHandler.ProgressDone(ProgressDone),
                    new P2PConnPgrsHandler.ProgressError(ProgressError),
                    new P2PConnPgrsHandler.EncryptionNone(EncryptionNone),
                    new P2PConnPgrsHandler.EncryptionError(EncryptionError),
                    new P2PConnPgrsHandler.Connected(Connected));
            return pgsh;
        }
    
        private void OnStartThread()
        {
            return;        
        }

        private void OnStopedThread()
        {
            // Empties the caller's Hashtable once the delegate returns.
            parametrs.Clear();
        }

        #region Dispose Implementation
        public void Dispose()
        {
            parametrs.Clear();
            p2pconnDelg = null;
            connError = null;
        }
        #endregion

        #region Data Members
        private P2PConnectDelegate p2pconnDelg;
        private RallaLix.Model.utils.ChangeConnectionEventArgs connError;
        //server call parametrs
        Hashtable parametrs = new Hashtable();
        #endregion

    }
}
