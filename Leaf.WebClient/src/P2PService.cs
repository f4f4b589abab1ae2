using System;
using System.Runtime.InteropServices;
using PelnoRex;

namespace Leaf.WebClient
{
    /// <summary>
    /// The running RallaLix for the page: its commands go to the agent over IPC through
    /// RallaLixService, which starts the agent when needed.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class P2PService
    {
        private static P2PService instance;
        private RallaLixService service;

        /// <summary>
        /// renew drops the current connection to the agent and makes a new one.
        /// </summary>
        public static P2PService Instance(bool renew)
        {
            if (instance == null || renew)
            {
                instance = new P2PService();
            }
            return instance;
        }

        private RallaLixService Service
        {
            get
            {
                if (service == null)
                {
                    service = new RallaLixService();
                }
                return service;
            }
        }

        public Object RunCommand(String uri)
        {
            return Service.RunCommand(uri);
        }

        public String GetLastError()
        {
            return Service.GetLastError();
        }
    }
}
