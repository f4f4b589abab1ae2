/*
 * Keeps an in-memory list of per-user, per-network share rules and turns rule changes into open
 * and close calls on a share manager. SetRule does this under a lock on the list. If the manager
 * reports the user disabled, it drops all of that user's rules. Otherwise it closes and removes an
 * existing rule when the flag is off, or records and opens a new rule when the flag is on. Each
 * stored rule keeps the direction and share it was opened with, and later closes use those values.
 * XboxRuleManager carries out the open and close calls through a plugin that it looks up by name
 * and caches.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using RallaLix.Model;
using RallaLix.Model.utils;

namespace BelvaTro.utils
{
    /// <summary>
    /// Only the SetRule overloads take the SyncRoot lock; GetUserList and ClearRules read and
    /// change ListRules without it.
    /// </summary>
    public class XBOXRule : IDisposable
    {
        protected IXboxRuleManager xboxRuleManager;
        /// <summary>
        /// Holds UserRule objects; the code reads the network id back from Param, the direction
        /// flag from Param2 and the share from Param3.
        /// </summary>
        protected ArrayList ListRules = new ArrayList();
        public XBOXRule(IXboxRuleManager xboxRuleManager)
        {
            this.xboxRuleManager = xboxRuleManager;
        }
        /// <summary>
        /// The finalizer runs the same Dispose, so after an explicit Dispose the manager's Dispose
        /// can be called a second time.
        /// </summary>
        ~XBOXRule()
        {
            Dispose();
        }
        /// <summary>
        /// Empties the rule list without sending any CloseShare, then disposes the manager given to
        /// the constructor.
        /// </summary>
        public void Dispose()
        {
            ListRules.Clear();
            xboxRuleManager.Dispose();
        }
        /// <summary>
        /// Nothing changes when the flag is on and a rule already exists for this user and network,
        /// or when the flag is off and no rule exists. Example: SetRule("u", true, true, s) adds
        /// one rule and opens s inbound, and repeating it does nothing. SetRule("u", false, false,
        /// s) then closes s inbound, using the stored direction rather than the false passed in.
        /// </summary>
        public virtual void SetRule(string userId, bool xboxRule, bool InDirection, IShareBase share)
        {
            Configuration.ToConsole("XBOXRule.SetRule In");
            lock (ListRules.SyncRoot)
            {
                // A disabled user loses every rule on every network, but only from the list: no
                // CloseShare is sent, and the method returns before share is read.
                if (xboxRuleManager.Disabled(userId))
                {
                    RemoveRule(userId);
                    Configuration.ToConsole("Clearing the XBOXSHARE rules  for {0}................", userId);
                    return;
                }
                // share.NetId is read here, so for an enabled user share must not be null.
                UserRule rule = GetRule(userId, share.NetId);
                if (rule != null && !xboxRule)
                {
                    Configuration.ToConsole("Removing of the XBOXSHARE rules  for {0}, network {1}......................", userId, share.NetId);
                    // The stored direction decides the close direction, whatever InDirection the
                    // caller passes now.
                    if ((bool)rule.Param2)
                        xboxRuleManager.CloseShare(userId, (IShareBase)rule.Param3, true);
                    else
                        xboxRuleManager.CloseShare(userId, (IShareBase)rule.Param3, false);
                    RemoveRule(userId, share.NetId);
                    Configuration.ToConsole("Removed of the XBOXSHARE rules  for {0}, network {1}......................", userId, share.NetId);
                }
                else
                    if (rule == null)
                    {
                        if (xboxRule)
                        {
                            Configuration.ToConsole("Adding of the XBOXSHARE rules  for {0}, network {1}......................", userId, share.NetId);
                            // The rule is added before OpenShare runs; XboxRuleManager.OpenShare
                            // swallows errors, so the rule stays in the list even if opening
                            // failed.
                            ListRules.Add(new UserRule(userId, share.NetId, InDirection, share));
                            xboxRuleManager.OpenShare(userId, share, InDirection);
                            Configuration.ToConsole("Added of the XBOXSHARE rules  for {0}, network {1}.......................", userId, share.NetId);
                        }
                    }
            }
        }
        /// <summary>
        /// Same steps as the other overload, but keyed by the given netId instead of share.NetId;
        /// share is used only when a rule is added.
        /// </summary>
        public virtual void SetRule(string userId, string netId, bool xboxRule, bool InDirection, IShareBase share)
        {
            lock (ListRules.SyncRoot)
            {
                if (xboxRuleManager.Disabled(userId))
                {
                    RemoveRule(userId);
                    Configuration.ToConsole("Clearing the XBOXSHARE rules  for {0}................", userId);
                    return;
                }
                UserRule rule = GetRule(userId, netId);
                if (rule != null && !xboxRule)
                {
                    Configuration.ToConsole("Removing of the XBOXSHARE rules  for {0}, network {1}......................", userId, netId);
                    if ((bool)rule.Param2)
                        xboxRuleManager.CloseShare(userId, (IShareBase)rule.Param3, true);
                    else
                        xboxRuleManager.CloseShare(userId, (IShareBase)rule.Param3, false);
                    RemoveRule(userId, netId);
                    Configuration.ToConsole("Removed of the XBOXSHARE rules  for {0}, network {1}......................", userId, netId);
                }
                else
                    if (rule == null)
                    {
                        if (xboxRule)
                        {
                            Configuration.ToConsole("Adding of the XBOXSHARE rules  for {0}, network {1}......................", userId, netId);
                            ListRules.Add(new UserRule(userId, netId, InDirection, share));
                            xboxRuleManager.OpenShare(userId, share, InDirection);
                            Configuration.ToConsole("Added of the XBOXSHARE rules  for {0}, network {1}.......................", userId, netId);
                        }
                    }
            }
        }
        /// <summary>
        /// Returns the ids of users holding a rule for netId, or an empty list. SetRule never adds
        /// a second rule for the same user and network, so each id appears at most once.
        /// </summary>
        public virtual ArrayList GetUserList(string netId)
        {
            ArrayList alist = new ArrayList();
            foreach (UserRule rule in ListRules)
            {
                if ((string)rule.Param == netId)
                    alist.Add(rule.UserId);
            }
            return alist;
        }
        /// <summary>
        /// First drops every rule for Id from the list. Then, for each share with ShareType 2 whose
        /// Contacts include Id, it closes that share in both directions, whether or not a rule
        /// existed.
        /// </summary>
        public virtual void ClearRules(string Id, RallaLix.Model.Collection.ShareCollection sharecoll)
        {
            RemoveRule(Id);
            foreach (IShareBase item in sharecoll)
            {
                if (item.ShareType == 2)
                {
                    foreach (string machid in item.Contacts)
                    {
                        if (machid == Id)
                        {
                            // The stored rule and its direction are already gone at this point, so
                            // both directions are closed.
                            xboxRuleManager.CloseShare(machid, item, true);
                            xboxRuleManager.CloseShare(machid, item, false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Linear search; returns the first rule matching both user id and network id, or null.
        /// </summary>
        protected virtual UserRule GetRule(string userId, string netId)
        {
            foreach (UserRule rule in ListRules)
            {
                if (rule.UserId == userId && (string)rule.Param == netId)
                    return rule;
            }
            return null;
        }
        /// <summary>
        /// Keeps the last match and removes only that one; with no match, the list is unchanged.
        /// </summary>
        protected virtual void RemoveRule(string userId, string netId)
        {
            UserRule crule = null;
            foreach (UserRule rule in ListRules)
            {
                if (rule.UserId == userId && (string)rule.Param == netId)
                    crule = rule;
            }
            if (crule != null)
                ListRules.Remove(crule);
        }
        protected virtual void RemoveRule(string userId)
        {
            // Matches are gathered into a separate list first, because removing from ListRules
            // inside its own foreach would make the enumerator throw InvalidOperationException.
            ArrayList rules = new ArrayList();
            foreach (UserRule rule in ListRules)
            {
                if (rule.UserId == userId)
                    rules.Add(rule);
            }
            foreach (UserRule item in rules)
            {
                ListRules.Remove(item);
            }
        }
    }
    /// <summary>
    /// XBOXRule calls Disabled before every SetRule change.
    /// </summary>
    public interface IBaseRouteRuleManager : IDisposable
    {
        bool Disabled(string userId);
    }
    public interface IXboxRuleManager : IBaseRouteRuleManager, IDisposable
    {
        void OpenShare(string userId, IShareBase share, bool InDirection);
        void CloseShare(string userId, IShareBase share, bool InDirection);
    }

    /// <summary>
    /// Dispose only nulls the two managers, and from then on Disabled returns true for every user.
    /// </summary>
    public class XboxRuleManager : IXboxRuleManager
    {
        private p2pclient.P2PClientManager p2pManager;
        private LeafPluginManager.p2p.Plugin.PluginManager plgnManager;
        private LeafPluginManager.p2p.Plugin.Plugin plugin;

        public XboxRuleManager(p2pclient.P2PClientManager p2pManager, LeafPluginManager.p2p.Plugin.PluginManager plgnManager)
        {
            this.p2pManager = p2pManager;
            this.plgnManager = plgnManager;
        }
        ~XboxRuleManager()
        {
            Dispose();
        }
        public void Dispose()
        {
            p2pManager = null;
            plgnManager = null;
        }
        public bool Disabled(string userId)
        {
            try
            {
                // userId is ignored; the result depends only on whether p2pManager is still set.
                return p2pManager == null;
            }
            catch
            {
                return true;
            }
        }
        /// <summary>
        /// Inbound maps to the plugin's OpenShare and outbound to OpenToShare. share must be the
        /// concrete Share type. A failed cast, a missing plugin or any plugin error is swallowed,
        /// so callers get no failure signal.
        /// </summary>
        public void OpenShare(string userId, IShareBase share, bool InDirection)
        {
            try
            {
                if (GetXBoxPlugin() != null)
                {
                    if (InDirection)
                        GetXBoxPlugin().OpenShare((LeafShareManager.p2p.Share.Share)share, userId);
                    else
                        GetXBoxPlugin().OpenToShare((LeafShareManager.p2p.Share.Share)share, userId);
                }
            }
            catch { }
        }
        public void CloseShare(string userId, IShareBase share, bool InDirection)
        {
            try
            {
                if (GetXBoxPlugin() != null)
                {
                    if (InDirection)
                        GetXBoxPlugin().CloseShare((LeafShareManager.p2p.Share.Share)share, userId);
                    else
                        GetXBoxPlugin().CloseToShare((LeafShareManager.p2p.Share.Share)share, userId);
                }
            }
            catch { }
        }
        /// <summary>
        /// Looks up the plugin named "XBox" and caches it. A null result is not cached, so the
        /// lookup repeats on later calls. After Dispose nulls plgnManager, an uncached lookup
        /// throws, and the callers' catch blocks absorb the error.
        /// </summary>
        private LeafPluginManager.p2p.Plugin.Plugin GetXBoxPlugin()
        {
            if (plugin == null)
                plugin = plgnManager.getPluginByName("XBox");
            return plugin;
        }
    }

    /// <summary>
    /// Adds and deletes rules per user, port and direction, and shares the Disabled check through
    /// IBaseRouteRuleManager.
    /// </summary>
    public interface IRouteRuleManager : IBaseRouteRuleManager, IDisposable
    {
        void AddRouteRule(string userId, int port, bool InDirection, bool isVPNRules);
        void DelRouteRule(string userId, int port, bool InDirection, bool isVPNRules);
    }
}
