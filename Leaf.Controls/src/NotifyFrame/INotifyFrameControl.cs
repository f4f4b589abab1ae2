/*
 * Contracts for a notification frame and its items. The frame stores notifications under string
 * markers, shows a logo image, reports how many items it holds and raises NotifyListChanged when
 * the list changes. Each item carries its notification args and raises events for click,
 * activation, deactivation and update.
 */
using System;
using System.Windows.Forms;
using RallaLix.Model.utils;

namespace Leaf.Controls.NotifyFrame
{
    public interface INotifyFrameControl
    {
        /// <summary>
        /// The bool result lets an implementer report whether the notification was taken, for
        /// example when a marker is already present.
        /// </summary>
        bool AddNotification(string marker, NotifyCtxItemArgs notification);
        void RemodeNotification(string marker);
        void ClearNotifications();

        System.Drawing.Image LogoImage { get; set;}
        int ItemsCount { get; }

        event EventHandler<RallaLix.Model.Collection.LeafQueueChangedEventArgs> NotifyListChanged;
    }

    /// <summary>
    /// Visual kinds an item can take.
    /// </summary>
    public enum NotifyItemType
    {
        Label,
        Button,
        FlashButton
    }

    public interface INotifyItem
    {
        NotifyCtxItemArgs Notification { get; set;}
        event System.Windows.Forms.MouseEventHandler NotifyItemClicked;
        event EventHandler<NotifyItemActivatingEventArgs> NotifyItemActivating;
        event MouseEventHandler NotifyItemActivated;
        event EventHandler<NotifyItemDeactivatingEventArgs> NotifyItemDeactivating;
        event EventHandler NotifyItemDeactivated;
        event EventHandler NotifyItemUpdated;
    }
}
