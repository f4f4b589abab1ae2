/*
 * Carries a notification message, its short form and an optional context record to event handlers.
 * The constructors chain so that each one adds one more piece: the two-string constructor calls
 * the default one, and the three-argument constructor calls the two-string one before it sets
 * Context. The nested Args type holds an ip, a user id and a network id, all starting as the empty
 * string, and counts a record as online whenever ip is non-empty.
 */
using System;

namespace RallaLix.Model.utils
{
  public class NotifyCtxItemArgs : EventArgs
  {
    #region Public fields

    /// <summary>
    /// Stays null unless the three-argument constructor is used.
    /// </summary>
    public Args Context;

    public string Notification = string.Empty;

    public string ShortNotification = string.Empty;

    #endregion Public fields

    /// <summary>
    /// Default constructor
    /// </summary>
    public NotifyCtxItemArgs()
    {
    }

    public NotifyCtxItemArgs(string Notification, string ShortNotification) : this()
    {
      this.Notification = Notification;
      this.ShortNotification = ShortNotification;
    }

    public NotifyCtxItemArgs(string Notification, string ShortNotification,  Args Context) : this (Notification, ShortNotification)
    {
      this.Context = Context;
    }

    #region Auxiliary types

    public class Args
    {
      /// <summary>
      /// Default constructor
      /// </summary>
      public Args()
      {
      }

      /// <summary>
      /// Special constructor for network
      /// </summary>
      /// <param name="userId"></param>
      /// <param name="netId"></param>
      public Args(string userId, string netId)
      {
        this.userId = userId;
        this.netId = netId;
      }

      /// <summary>
      /// Full constructor
      /// </summary>
      /// <param name="ip"></param>
      /// <param name="userId"></param>
      /// <param name="netId"></param>
      public Args(string ip, string userId, string netId)
      {
        this.ip = ip;
        this.userId = userId;
        this.netId = netId;
      }

      public bool IsOnline
      {
        get
        {
          // Online only means that ip is neither null nor empty; the text is not checked as an
          // address.
          return !string.IsNullOrEmpty(this.ip);
        }
      }


      public String ip = string.Empty;

      public String userId = string.Empty;

      public String netId = string.Empty;
    }
    #endregion Auxiliary types
  }
}
