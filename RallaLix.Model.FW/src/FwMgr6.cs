/*
 * Adds an allow rule to the Windows Firewall through COM objects looked up by ProgID. The inner
 * method builds a rule with a name, program path, group and profile bits, then adds it to the
 * policy's rule collection. The public wrapper turns any failure into false, and the inner method
 * prints the message and rethrows. Dispose does nothing, and the finalizer only calls it.
 */
namespace RallaLix.Model.FW
{
    using RallaLix.Model.utils;
    using System;

    public class FwMgr6 : IFwMgr6, IDisposable
    {
        public FwMgr6()
        {
        }

        ~FwMgr6()
        {
            this.Dispose();
        }

        public bool AddAppToExcepList(string name, string path)
        {
            try
            {
                // Any exception from the inner method, including a COM activation error, is
                // swallowed here and reported only as false.
                this.AddAppToExcepListExt(name, path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void AddAppToExcepListExt(string name, string path)
        {
            try
            {
                NetFwTypeLib.INetFwRule rule = null;
                NetFwTypeLib.INetFwPolicy2 policy = null;
                try
                {
                    Type nfwr = Type.GetTypeFromProgID("HNetCfg.FWRule");
                    Type nfwp = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
                    rule = (NetFwTypeLib.INetFwRule)Activator.CreateInstance(nfwr);
                    policy = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(nfwp);
                    rule.Name = name;
                    rule.ApplicationName = path;
                    rule.Protocol = 256;
                    rule.Grouping = name;
                    // 2147483647 is int.MaxValue, so every bit except the sign bit is set.
                    rule.Profiles = 2147483647;
                    rule.Action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    rule.Enabled = true;
                    policy.Rules.Add(rule);
                }
                finally
                {
                    // The release runs whether Add succeeds or throws. The null checks cover
                    // activation failing before either variable is assigned.
                    if (rule != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(rule);
                    }
                    if (policy != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(policy);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // A bare throw keeps the original exception and stack trace for the wrapper.
                throw;
            }
        }

        public void Dispose()
        {
        }
    }
}
