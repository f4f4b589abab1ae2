/*
 * Brings up the peer-to-peer network layer and keeps the objects it hands out. Initialize gets the
 * network singleton and starts it with a configuration server address. It then fetches the client
 * manager, routes its log to the console and applies parameters from a settings file. Any failure
 * is collected into one message and shown in an error window. The listeners and state are stored
 * for other code through properties, and Dispose tears the layer down at exit.
 */
using System;
using System.Windows.Forms;
using RallaLix.Model.utils;
using RallaLix.Model.utils.UI;

namespace RallaLix
{
    public class P2PManager
    {
        private p2pnetwork.P2PNetwork p2pNetwork;

        private p2pclient.P2PClientManager p2pmanager;
        private p2pclient.P2PLogListener loglistener;
        private p2pclient.P2PListener listener;
        private p2pclient.P2PAdapterListener adptlistener;
        private RallaLix.Model.utils.P2PState p2pState;

        public P2PManager()
        {
        }

        /// <summary>
        /// Exceptions from either cleanup call are ignored, so the caller's shutdown sequence keeps
        /// going.
        /// </summary>
        public void Dispose()
        {
            try
            {
                p2pclient.P2PClientManager.CleanupParam();
                p2pNetwork.Destroy();
            }
            catch { }
        }

        /// <summary>
        /// Returns false on any failure after showing the error window itself, so a caller only
        /// needs to stop.
        /// </summary>
        public Boolean Initialize(Form owner)
        {
            Boolean b = true;
            // Failure reasons are appended to this prefix; an exception replaces the whole text
            // with its own message instead.
            String msg = "Error code: ";
            int rc = 0;

            ///////////////////////////
            // Try to initialize P2P //
            try
            {
                p2pNetwork = p2pnetwork.P2PNetwork.GetInstance();
                if (p2pNetwork == null)
                {
                    msg += NorvaLor.Resources.P2P_INITIALIZE_ERROR;
                    b = false;
                }
                else
                {
                    // The address is read from NorvaLor settings first and falls back to this
                    // assembly's own CONFIG_SERVER when that is null or empty.
                    String configServer = NorvaLor.Properties.Settings.Default.CONFIG_SERVER;
                    if (String.IsNullOrEmpty(configServer))
                      configServer = Properties.Settings.Default.CONFIG_SERVER;
                    rc = p2pNetwork.Init(configServer);

                    // A negative return code is a failure and is appended to the message, e.g. rc
                    // = -2 gives "Error code: -2".
                    if (rc >= 0)
                    {
                        // Main sets Configuration.EnableLogging before calling this method, so the
                        // file-log option also turns on debug output here.
                        if (Configuration.EnableConsole || Configuration.EnableLogging)
                        {
                            // enable debug
                            p2pclient.P2PClientManager.SetParam(p2pclient.P2PClientManager.PARAM_DEBUG, (int)NorvaLor.Properties.Settings.Default.LOG_LEVEL);
                        }

                        p2pmanager = p2pNetwork.getP2PClientManager();
                        if (p2pmanager == null)
                        {
                            msg += NorvaLor.Resources.P2P_INITIALIZE_ERROR;
                            b = false;
                        }
                        else
                        {
                            //Set p2plog listener
                            loglistener = new p2pclient.P2PLogListener(new p2pclient.P2PLogListener.LogMessage(P2PLog_Message));
                            // Stored in a field, so the listener stays referenced for this
                            // object's lifetime; each log line goes to P2PLog_Message.
                            p2pmanager.InitP2PLog(loglistener);
                            // Set NAT-TYPE
                            p2pmanager.SetP2PParam(p2pclient.P2PClientManager.P2PPARAM_CONNECTION_METHOD_TYPE, p2pclient.P2PClientManager.UDP_MTYPE_P2PCONN);

                            // Load p2p param file, parse it and apply it 
                            using (P2PConfigSettings p2pconfigsetting = new P2PConfigSettings(NorvaLor.Properties.Settings.Default.P2P))
                            {
                               // Type 0 entries are converted to int, and a non-numeric value
                               // throws so the outer catch fails initialization. Type 1 entries
                               // are passed as strings, and entries of any other type are skipped.
                               foreach (P2PSetting p2psetting in (p2pconfigsetting.P2PSettings))
                                {
                                    if (0==p2psetting.Type)
                                    {
                                        p2pmanager.SetP2PParam(p2psetting.Name, Convert.ToInt32(p2psetting.Value));
                                    }
                                    if (1 == p2psetting.Type)
                                    {
                                        p2pmanager.SetP2PParam(p2psetting.Name, p2psetting.Value.ToString());
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        msg += rc.ToString();
                        b = false;
                    }
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                b = false;
            }

            ///////////////////////////
            // Handle P2P errors     //
            if (!b)
            {
                // The error window's link event opens the clicked link text through
                // form_SafetyWindowEvent.
                SafetyWindowShower<Leaf.Controls.ConnectionErrorForm> shower = new SafetyWindowShower<Leaf.Controls.ConnectionErrorForm>();
                shower.SafetyWindowEvent += new EventHandler(form_SafetyWindowEvent);
                shower.Show(null,
                                             TypeIcon.Warning,
                                             NorvaLor.Resources.DEFAULT_CAPTION,
                                             NorvaLor.Resources.P2P_STARTING_ERROR,
                                             msg);
            }

            // Logged whether or not initialization succeeded.
            Configuration.ToConsole("P2P initializing is finished.");

            return b;
        }

        /// <summary>
        /// The sender is taken to be a LinkLabel; its Text is passed on as the address and the out
        /// result is discarded.
        /// </summary>
        protected void form_SafetyWindowEvent(object sender, EventArgs e)
        {
            String dummy = String.Empty;
            Configuration.StartIExplorer(((LinkLabel)sender).Text, out dummy);
        }

        //Method to print p2p log
        private void P2PLog_Message(String msg)
        {
            Configuration.ToConsole(msg);
        }

        public p2pnetwork.P2PNetwork P2PNetwork
        {
            get { return p2pNetwork; }
        }
        public p2pclient.P2PClientManager P2PClient
        {
            get { return p2pmanager; }
        }
        /// <summary>
        /// The listener, adapter listener and state are only assigned by outside code through these
        /// setters; this class never sets them itself.
        /// </summary>
        public p2pclient.P2PListener P2PListener
        {
            get { return listener; }
            set { listener = value; }
        }
        public p2pclient.P2PAdapterListener P2PAdapterListener
        {
            get { return adptlistener; }
            set { adptlistener = value; }
        }

        public RallaLix.Model.utils.P2PState P2PState
        {
            get { return this.p2pState; }
            set { this.p2pState = value; }
        }

    }
}
