using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using RallaLix.Model.utils;
using RallaLix.Model.Properties;

namespace LeafShareManager.p2p.Share
{
	internal class ServerThread
	{
		private ManualResetEvent stopEvent;
		private ManualResetEvent stoppedEvent;
		private Thread thread;
        private Delegate callback = null; //System.Delegate

        public ServerThread(ManualResetEvent stopEvent,
            ManualResetEvent stoppedEvent, Delegate callback)
		{
			this.stopEvent    = stopEvent;
			this.stoppedEvent = stoppedEvent;
            this.callback = callback;

			// A background thread, so it does not keep the process alive on exit.
			this.thread = new Thread(new ThreadStart(this.StartListener));
			this.thread.IsBackground = true;
		}

		/// <summary>
		/// Starts the thread.
		/// </summary>
		public void Start()
		{
            // A Thread can run only once. Calling Start while it runs reports status 1 again.
            // Calling it after the thread has ended throws ThreadStateException.
            if (!this.IsAlive)
            {
                this.thread.Start();
            }
            else
            {
                if (callback != null)
                    callback.DynamicInvoke(new object[] { 1, "" });
            }
		}

        public bool IsAlive
        {
            get
            {
                return thread.IsAlive;
            }
        }

		/// <summary>
		/// Starts the listening.
		/// </summary>
		private void StartListener()
		{
			TcpListener server = null;
			try
			{
					IPEndPoint ep = new IPEndPoint(IPAddress.Any, 6887);

					// Start listening on applications port
					server = new TcpListener(ep);
                    // Set before Start, because the option only affects binding.
                    server.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                    server.Start(); //listens for incoming connection requests (default=5)

                    Configuration.ToConsole(string.Format(
                        "Started the server on port {0}.", 6887), new object[] { });
                    // The callback receives (status, message): 1 started, 0 stopped, -1 failed
                    // with the exception message.
                    if (callback != null)
                        callback.DynamicInvoke(new object[] { 1, "" });

					// Polls Pending() instead of blocking in Accept, so the stop event is checked
					// on every pass. At most one connection is taken per pass.
					while (true)
					{
						if (server.Pending()) //checks if there is an incoming connection request
						{
							// The UserConnection holds everything related this server connection,
							// is responsible for closing the socket when done, etc.
							UserConnection.InitilizeConnection(server);
						}

                        // A zero timeout makes this a non-blocking check of the stop request.
                        if (stopEvent.WaitOne(0, true))
						{
							Configuration.ToConsole(string.Format(
								"Stopping the server on port {0}.", 6887), new object[]{ });

							server.Stop();
							Configuration.ToConsole(string.Format(
								"Stopped the server on port {0}."
                                , 6887), new object[] { });

                            if (callback != null)
                                callback.DynamicInvoke(new object[] { 0, "" });

							// Set after the stop callback, so a caller waiting on stoppedEvent
							// resumes only after the stopped report.
							stoppedEvent.Set();
							return;
						}

                        //wait for waiting thread (thread blocked) in this case
                        Thread.Sleep(Settings.Default.THREAD_SLEEP_10);

                        Application.DoEvents();
					}
			}
			catch(Exception e)
			{
				Configuration.ToConsole(string.Format(
                        "The server threw a exception {0}.", e.Message), new object[] { });

				server.Stop();

                if (callback != null)
                    callback.DynamicInvoke(new object[] { -1, e.Message });
			}finally
			{
				// Runs after both a stop and an exception. Each step below is guarded separately,
				// so a failing Shutdown or Disconnect does not skip Close.
				CloseListener(server);
			}
		}

		/// <summary>
		/// Closes the TCP Listener if there is any.
		/// </summary>
		private void CloseListener(TcpListener server)
		{
			if (server != null)
			{
				try
				{
					server.Server.Shutdown(SocketShutdown.Both);
				}
				catch (Exception)
				{
					//we are not supposed to be even trying
				}

				try
				{
					server.Server.Disconnect(true);
				}
				catch (Exception)
				{
					//we are not supposed to be even trying
				}

				try
				{
					server.Server.Close();
				}
				catch (Exception)
				{
					//we are not supposed to be even trying
				}
			}
		}

	}//end of class ServerThread

}
