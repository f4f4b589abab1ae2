using System;
using RallaLix.Model.FW;

namespace LeafRegasm
{
    /// <summary>
    /// Firewall exception for one application, added through FwMgr6.
    /// </summary>
    class FwMgr : IDisposable
    {
        private String name;
        private String path;

        public FwMgr(String name, String path)
        {
            this.name = name;
            this.path = path;
        }

        public bool AddAppToExcepList()
        {
            using (FwMgr6 fw = new FwMgr6())
            {
                return fw.AddAppToExcepList(name, path);
            }
        }

        public void Dispose()
        {
        }
    }
}
