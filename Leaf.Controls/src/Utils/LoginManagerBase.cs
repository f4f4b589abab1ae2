/*
 * Turns events from the shared SensMonitor instance into LostConnection, RestoreConnection and
 * Reconnect events, and holds the user id, password and login state for derived managers. The
 * constructor subscribes to connection loss and to ticks. StartReconnectTimer sets the
 * reconnecting flag, starts the monitor's timer and also listens for a restored connection;
 * StopReconnectTimer undoes all three. Each tick raises Reconnect only while the monitor's timer
 * is running and VerifyNetwork agrees.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using RallaLix.Model;
using RallaLix.Model.utils;

namespace Leaf.Controls.Utils
{
 public class LoginManagerBase : IDisposable
 {
  protected IMonitorEvents notifier = null;
  protected string userId = string.Empty;
  protected string password = string.Empty;
  protected bool isReconnecting = false;
  protected LogInState logState = LogInState.isNotInWork;

  public virtual bool IsReconnecting { get { return isReconnecting; } }
  public virtual string UserId { get { return userId; } }
  public virtual string Password { get { return password; } }

  public event EventHandler LostConnection;
  public event EventHandler RestoreConnection;
  public event EventHandler Reconnect;

  public LoginManagerBase()
  {
   // Sens event
   InitializeSensEventsManager();
  }

  ~LoginManagerBase()
  {
   // Runs the same unsubscribing as Dispose; Dispose does not suppress finalization, so this can
   // run again after an explicit Dispose.
   Dispose();
  }

  public virtual void Initialize(String lastUser, Hashtable users)
  {
  }

  public virtual void SaveSettings()
  {
  }

  public virtual DialogResult ShowOptions(Form owner, TabFocus tbFocus, LogInError error)
  {
   return DialogResult.None;
  }

  public virtual void CloseOptions()
  {
  }

  public virtual void StartReconnectTimer()
  {
   StartTimer();

   // Add handle one event 
   notifier.ConnectionMade += new MonitorEvent(notifier_ConnectionMade);
  }

  public virtual void StopReconnectTimer()
  {
   // Remove handle one event
   notifier.ConnectionMade -= new MonitorEvent(notifier_ConnectionMade);
   notifier.StopTimer();

   isReconnecting = false;
  }

  public virtual void SetStatus(LogInState logState)
  {
   this.logState = logState;
  }

  public virtual LogInState GetStatus()
  {
   return this.logState;
  }

  protected void InitializeSensEventsManager()
  {
   try
   {
    // If getting the monitor throws, the exception is only logged and notifier stays null.
    notifier = SensMonitor.GetInstance(RallaLix.Model.Properties.Settings.Default.THREAD_SLEEP_10000);

    notifier.ConnectionLost += new MonitorEvent(notifier_ConnectionLost);
    notifier.Tick += new MonitorEvent(notifier_Tick);

   }
   catch (Exception ex)
   {
    Configuration.ToConsole("LoginManagerBase.InitializeSensEventsManager, Exception: {0}", ex.Message);
   }
  }

  protected void StartTimer()
  {
   isReconnecting = true;

   // Start timer
   notifier.StartTimer();
  }

  protected virtual bool VerifyNetwork()
  {
   return true;
  }

  protected virtual void notifier_ConnectionLost(object sender, EventArgs args)
  {
   if (LostConnection != null)
   {
    LostConnection(sender, args);
   }
  }

  protected virtual void notifier_ConnectionMade(object sender, EventArgs args)
  {
   // A restored connection restarts the timer and sets isReconnecting again before
   // RestoreConnection is raised.
   StartTimer();

   if (RestoreConnection != null)
   {
    RestoreConnection(sender, args);
   }
  }

  protected virtual void notifier_Tick(object sender, EventArgs args)
  {
   Configuration.ToConsole("ISensMonitor.notifier_Tick. Time - {0}", DateTime.Now.ToString());

   // VerifyNetwork always returns true in this base class, so here the check needs only a running
   // timer and at least one Reconnect subscriber.
   if (notifier.TimerEnabled && VerifyNetwork() && (Reconnect != null))
   {
    Reconnect(sender, args);
   }
  }

  public virtual void Dispose()
  {
   if (notifier != null)
   {
    notifier.ConnectionLost -= new MonitorEvent(notifier_ConnectionLost);
    notifier.ConnectionMade -= new MonitorEvent(notifier_ConnectionMade);
    notifier.Tick -= new MonitorEvent(notifier_Tick);
   }
  }
 }
}
