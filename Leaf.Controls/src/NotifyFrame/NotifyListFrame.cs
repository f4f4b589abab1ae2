/*
 * Hosts notification items in a one-column grid inside a panel and keeps each item in a keyed
 * queue, so callers can add, look up and remove items by a string marker. AddItem and RemoveItem
 * change the queue and the grid together under one lock. AddControl and RemoveControl wire and
 * unwire the item events, which the frame re-raises as its own. Two indices track the pair of
 * adjacent rows currently in view: ScrollUp and ScrollDown move that pair, and removals shift it
 * so it stays on the same controls. Images and toolbar buttons must be registered before a
 * flash-button item is created, because each item receives them when it is built.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using RallaLix.Model.Collection;
using RallaLix.Model.utils;
using RallaLix.Model;

namespace Leaf.Controls.NotifyFrame
{
    public class NotifyListFrame : UserControl 
    {
        protected const int scrollstep = 1;
        /// <summary>
        /// Keyed store of items. AddControl reads an item's index from it for the control's name
        /// and TabIndex, so an item must be enqueued before its control is added.
        /// </summary>
        protected LeafQueue<NotifyBaseItem, string> items = new LeafQueue<NotifyBaseItem, string>(true, AddDirection.Forward);
       
        /// <summary>
        /// Index of the row last scrolled into view. Together with visibleIndex it marks the two
        /// adjacent rows shown, in either order, and OnScrolled sorts them before reporting.
        /// </summary>
        protected int scrollIndex;
        /// <summary>
        /// The other shown row: one above scrollIndex after ScrollUp, one below it after
        /// ScrollDown. Starting at 0 and 1 means rows 0 and 1 are in view.
        /// </summary>
        protected int visibleIndex = 1;

        protected Image activeImg;
        protected Image inActiveImg;
        protected ProxyNotifyButton[] toolBarButtons;
        /// <summary>
        /// Serialises AddItem and RemoveItem so the queue and the grid's child controls change
        /// together.
        /// </summary>
        private object locjObject = new object();

        #region Constructor

        public NotifyListFrame()
        {
            InitializeComponent();

            Initialize();
        }
        #endregion
        #region Public
        /// <summary>
        /// Only stored here. Each NotifyItem later created by AddItem is built with the values
        /// current at that moment, so items created before this call keep the earlier images.
        /// </summary>
        public void SetStatesImages(Image activeImg, Image inActiveImg)
        {
            this.activeImg = activeImg;
            this.inActiveImg = inActiveImg;
        }
        
        /// <summary>
        /// Adds a caller-built item. A control is appended only when the queue accepts the marker.
        /// A rejected enqueue returns false with no control added, and any exception is logged and
        /// reported as false.
        /// </summary>
        public bool AddItem(string marker, NotifyBaseItem item)
        {
           
            try
            {
                lock (locjObject)
                {
                    if (items.Enqueue(marker, item))
                    {
                        AddControl(item);
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("NotifyListFrame.AddItem(string marker, NotifyBaseItem item), Exception:{0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Creates or updates the item for a marker. An unknown marker gets a new NotifyItem only
        /// for the FlashButton type, built with the currently registered buttons and images; any
        /// other type returns false. A known marker ignores the type and just receives the new
        /// notification, so repeated calls with one marker update a single row.
        /// </summary>
        public bool AddItem(string marker, RallaLix.Model.utils.NotifyCtxItemArgs item,NotifyItemType type )
        {
            NotifyBaseItem notifyitem = null;
            try
            {
                lock (locjObject)
                {
                    notifyitem = null;
                    if ((notifyitem = items.GetBy(marker)) == null)
                    {
                        if (type == NotifyItemType.FlashButton)
                        {
                            notifyitem = new NotifyItem(toolBarButtons, activeImg, inActiveImg);
                        }
                        else
                        {
                            return false;
                        }

                        if (items.Enqueue(marker, notifyitem))
                        {
                            AddControl(notifyitem);
                        }
                    }

                    // Runs for both new and existing items and replaces whatever notification the
                    // item held.
                    notifyitem.Notification = item;

                    return true;
                }
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("NotifyListFrame.AddItem(string marker, string item, NotifyItemType type), Exception:{0}", ex.Message);
                return false;
            }
        }
       
        /// <summary>
        /// Does nothing when no item has the marker. Otherwise it drops the item from the queue,
        /// then detaches and removes its control.
        /// </summary>
        public void RemoveItem(string marker)
        {
            try
            {
                NotifyBaseItem item;
                lock (locjObject)
                {
                    item = items[marker];
                    if (item != null)
                    {
                        items.Remove(marker);
                        RemoveControl(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("NotifyListFrame.RemoveItem(string marker), Exception:{0}", ex.Message);
            }
        }
        
        /// <summary>
        /// Looks the item up by element in the queue. An index of -1 means it was never added or is
        /// already removed, so the call does nothing, as it does for null.
        /// </summary>
        public void RemoveItem(NotifyBaseItem item)
        {
            try
            {
                int ind;
                lock (locjObject)
                {
                    ind = items.GetIndexByElem(item);
                    if ((item != null) && (ind != -1))
                    {
                        items.RemoveAt(ind);
                        RemoveControl(item);
                    }
                }

            }
            catch (Exception ex)
            {
                Configuration.ToConsole("NotifyListFrame.RemoveItem(NotifyBaseItem item), Exception:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Moves the view one row up. If the row just above scrollIndex is the other visible row,
        /// the target skips past it. For example, with scrollIndex 3 and visibleIndex 2, ind is 1,
        /// so scrollIndex becomes 1 and visibleIndex 2. An out-of-range target leaves both indices
        /// unchanged and raises no Scrolled, but the frame still repaints.
        /// </summary>
        public void ScrollUp()
        {
            int ind = (scrollIndex - 1 == visibleIndex) ? scrollIndex - 1 - 1 : scrollIndex - 1;
                
            if ((ind >= 0) && (ind < notifyControlsList.Controls.Count))
            {
                
                notifyControlsList.ScrollControlIntoView(notifyControlsList.Controls[ind]);
                scrollIndex = ind;
                visibleIndex = scrollIndex+1;

                OnScrolled();
            } 
            Invalidate();
            Update();
        }
        
        /// <summary>
        /// Mirror of ScrollUp. From the start state 0 and 1, scrollIndex+1 equals visibleIndex, so
        /// ind is 2. With at least three rows, row 2 is scrolled into view and the pair becomes
        /// scrollIndex 2, visibleIndex 1. A further call gives ind 3 and the pair 3, 2.
        /// </summary>
        public void ScrollDown()
        {
            int ind = (scrollIndex + 1 == visibleIndex) ? scrollIndex + 1 + 1 : scrollIndex + 1;
            
            if ((ind >= 0) && (ind < notifyControlsList.Controls.Count))
            {
                
                notifyControlsList.ScrollControlIntoView(notifyControlsList.Controls[ind]);
                scrollIndex = ind;
                visibleIndex = scrollIndex-1;
               
                OnScrolled();
            } 
            Invalidate();
            Update();
        }

        /// <summary>
        /// Removes every control through RemoveControl, which unwires handlers and adjusts the
        /// scroll indices, and then empties the queue.
        /// </summary>
        public void Clear()
        {
            ClearControls();
            
            items.Clear();
        }
        
        /// <summary>
        /// Adds the entries to the one menu shared by every row, which opens on a right-click of
        /// any item. Repeated calls keep appending.
        /// </summary>
        public void RegisterContextMenus(ToolStripItem[] items)
        {
            notifyContextMenu.Items.AddRange(items);
        }

        public void UnRegisterContextMenus()
        {
            notifyContextMenu.Items.Clear();
        }
        
        /// <summary>
        /// Keeps the array reference. NotifyItems created after this call receive it, while earlier
        /// ones keep what they were built with.
        /// </summary>
        public void RegisterNotifyButtons(ProxyNotifyButton[] btns)
        {
            toolBarButtons = btns;
        }

        /// <summary>
        /// Disposes every registered button and forgets the array, so flash-button items created
        /// afterwards get null buttons until new ones are registered.
        /// </summary>
        public void UnRegisterNotifyButtons()
        {
            if (toolBarButtons != null)
            {
                for(int i=0; i<toolBarButtons.Length;i++)
                {
                    toolBarButtons[i].Dispose();
                }
                toolBarButtons = null;
            }
        }
        #endregion
  
        #region Events
     

        public event EventHandler<LeafQueueChangedEventArgs> NotifyListChanged;
        public event MouseEventHandler NotifyItemClicked;
        public event EventHandler<NotifyItemActivatingEventArgs> NotifyItemActivating;
        public event MouseEventHandler NotifyItemActivated;
        public event EventHandler<NotifyItemDeactivatingEventArgs> NotifyItemDeactivating;
        public event EventHandler NotifyItemDeactivated;
        public event EventHandler<LeafQueueChangedEventArgs> Scrolled;
        /// <summary>
        /// Forwards subscriptions to the context menu's Opening event. A handler that sets Cancel
        /// keeps the menu from appearing.
        /// </summary>
        public event System.ComponentModel.CancelEventHandler ContextMenuShowing
        {
            add
            {
                if (notifyContextMenu != null)
                {
                    notifyContextMenu.Opening += value;
                }
            }
            remove
            {
                if (notifyContextMenu != null)
                {
                    notifyContextMenu.Opening -= value;
                }
            }
        }

        public event EventHandler NotifyItemUpdated;
        #endregion
        #region Properties
        /// <summary>
        /// Counts queued items, not grid controls.
        /// </summary>
        public int ItemsCount
        {
            get { return items.Count; }
        }
        #endregion
        #region Protected
        /// <summary>
        /// Sets the double-buffered, user-painted styles and empties the list. The grid's
        /// add/remove events are hooked only afterwards, so the initial clear raises no
        /// NotifyListChanged.
        /// </summary>
        protected void Initialize()
        {
           
            SuspendLayout();

            SetStyle(ControlStyles.ResizeRedraw |
                     ControlStyles.StandardClick |
                     ControlStyles.UserMouse |
                     ControlStyles.StandardDoubleClick |
                     ControlStyles.AllPaintingInWmPaint | 
                     ControlStyles.OptimizedDoubleBuffer, true);

            Clear();

            SizeChanged += NotifyListFrame_SizeChanged;

            notifyControlsList.ControlAdded += notifyControlsList_ControlAdded;
            notifyControlsList.ControlRemoved += notifyControlsList_ControlRemoved;

            ResumeLayout(false);
        }
        
        /// <summary>
        /// Appends the item's control and sizes it so that two rows fill the grid. The first
        /// control gets the full grid size; once one exists, each new one gets half the height, and
        /// the lone existing control at cell (0,0) is shrunk to half as well. For a 246x111 grid,
        /// the first item is 246x111, and adding a second makes both 246x55.
        /// </summary>
        protected void AddControl(NotifyBaseItem item)
        {
            
            
            // Must run after the item is enqueued, because this index becomes the control's name
            // suffix and its TabIndex.
            int ind = items.GetIndexByElem(item);

            Size newItemSize = new Size(notifyControlsList.Size.Width, notifyControlsList.Size.Height);
            if (notifyControlsList.Controls.Count > 0)
            {
                newItemSize = new Size(notifyControlsList.Size.Width, notifyControlsList.Size.Height / 2);

                if (notifyControlsList.Controls.Count == 1)
                {
                    notifyControlsList.GetControlFromPosition(0, 0).Size = newItemSize;
                }
            }
           


            notifyControlsList.SuspendLayout();

            notifyControlsList.Controls.Add(item);
           
            item.Dock = DockStyle.None;
            item.Location = new Point(4, 4);
            item.Size = newItemSize;

            item.Name = string.Format("notifyItem{0}", ind);
            item.TabIndex = ind;

            // Each item event goes to a handler that re-raises it from the frame. RemoveControl
            // detaches these with new delegates to the same methods on this instance, which
            // compare equal to the attached ones.
            item.NotifyItemClicked += new MouseEventHandler(item_MouseClick);
            item.NotifyItemActivated += new MouseEventHandler(notifyItem_NotifyItemActivated);
            item.NotifyItemDeactivated += new EventHandler(item_NotifyItemDeactivated);
            item.NotifyItemActivating += new EventHandler<NotifyItemActivatingEventArgs>(item_NotifyItemActivating);
            item.NotifyItemDeactivating += new EventHandler<NotifyItemDeactivatingEventArgs>(item_NotifyItemDeactivating);
            item.NotifyItemUpdated += new EventHandler(item_NotifyItemUpdated);

            notifyControlsList.ResumeLayout(true);
            notifyControlsList.Refresh();
            this.Invalidate();
            this.Update();
        }

        /// <summary>
        /// Removes the control at a grid index. Handlers are detached first. If the removed row is
        /// at an end the view is tracking, the view is scrolled away from it before removal.
        /// RecalculateScroll then shifts the indices to keep them on the same controls, and when
        /// one control remains it is restored to the full grid size.
        /// </summary>
        protected void RemoveControl(int index)
        {
            notifyControlsList.SuspendLayout();

            ((INotifyItem)notifyControlsList.Controls[index]).NotifyItemClicked -= new MouseEventHandler(item_MouseClick);
            ((INotifyItem)notifyControlsList.Controls[index]).NotifyItemActivated -= new MouseEventHandler(notifyItem_NotifyItemActivated);
            ((INotifyItem)notifyControlsList.Controls[index]).NotifyItemDeactivated -= new EventHandler(item_NotifyItemDeactivated);
            ((INotifyItem)notifyControlsList.Controls[index]).NotifyItemActivating -= new EventHandler<NotifyItemActivatingEventArgs>(item_NotifyItemActivating);
            ((INotifyItem)notifyControlsList.Controls[index]).NotifyItemDeactivating -= new EventHandler<NotifyItemDeactivatingEventArgs>(item_NotifyItemDeactivating);
           
            
            // Removing row 0 while the view sits at the top: scroll down first so the view moves
            // off the row that is about to disappear.
            if ((visibleIndex == 0) || (scrollIndex == 0))
            {
                if (index == 0)
                {
                    ScrollDown();
                }
            }
            
            
            // The same for the last row at the bottom: scroll up before that row is removed.
            if ((visibleIndex == notifyControlsList.Controls.Count - 1) || (scrollIndex == notifyControlsList.Controls.Count - 1))
            {
               if (index == notifyControlsList.Controls.Count - 1)
                {
                    ScrollUp();
                }
            }

            
            // Runs before RemoveAt, so the ControlRemoved handler reports the already shifted
            // indices.
            RecalculateScroll(index);
            
            notifyControlsList.Controls.RemoveAt(index);

            if (notifyControlsList.Controls.Count == 1)
            {
                notifyControlsList.GetControlFromPosition(0, 0).Size = new Size(notifyControlsList.Size.Width,notifyControlsList.Size.Height);
            }

            notifyControlsList.ResumeLayout(true);
            notifyControlsList.Refresh();
            this.Invalidate();
            this.Update();
        }

        /// <summary>
        /// Maps the item to its grid index and lets RemoveControl(int) do the work.
        /// </summary>
        protected void RemoveControl(NotifyBaseItem item)
        {
            
            int ind = notifyControlsList.Controls.IndexOf(item);

            RemoveControl(ind);
            Invalidate();
            Update();
        }

        /// <summary>
        /// Removes from the last row backwards, so each removal goes through RemoveControl(int) and
        /// the indices of the rows still present stay valid.
        /// </summary>
        protected void ClearControls()
        {
            while (true)
            {
                if (notifyControlsList.Controls.Count == 0) 
                    break;
                
            
                RemoveControl(notifyControlsList.Controls.Count - 1);
            }
            
            notifyControlsList.Refresh();
        }
        
        /// <summary>
        /// A row removed before scrollIndex moves every later row up by one, so both indices drop
        /// by one. For example, with scrollIndex 3, visibleIndex 2 and row 0 removed, they become 2
        /// and 1. A row at or after scrollIndex leaves them unchanged.
        /// </summary>
        protected void RecalculateScroll(int index)
        {
            if (index < this.scrollIndex)
            {
                this.scrollIndex--;
                this.visibleIndex--;
            }
        }
        
        /// <summary>
        /// Reports the visible pair in ascending order along with the queue's item count, so
        /// subscribers get the same lower and upper bounds whichever direction was scrolled.
        /// </summary>
        protected virtual void OnScrolled()
        {
            if (Scrolled != null)
            {

                int first = this.scrollIndex;
                int second = this.visibleIndex;

                if (this.scrollIndex > this.visibleIndex)
                {
                    first = this.visibleIndex;
                    second = this.scrollIndex;
                }

                Scrolled(this, new LeafQueueChangedEventArgs(first, second, items.Count, false));
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Raised by the grid during RemoveAt. The sender passed on is the grid, not the frame, and
        /// the count is the grid's control count after removal. The final flag is false here and
        /// true for additions.
        /// </summary>
        protected void notifyControlsList_ControlRemoved(object sender, ControlEventArgs e)
        {
            if (NotifyListChanged != null)
            {
                int first = this.scrollIndex;
                int second = this.visibleIndex;

                if (this.scrollIndex > this.visibleIndex)
                {
                    first = this.visibleIndex;
                    second = this.scrollIndex;
                }

                NotifyListChanged(sender, new LeafQueueChangedEventArgs(first, second, notifyControlsList.Controls.Count, false));
            }
        }

        protected void notifyControlsList_ControlAdded(object sender, ControlEventArgs e)
        {
            if (NotifyListChanged != null)
            {
                int first = this.scrollIndex;
                int second = this.visibleIndex;

                if (this.scrollIndex > this.visibleIndex)
                {
                    first = this.visibleIndex;
                    second = this.scrollIndex;
                }
                NotifyListChanged(sender, new LeafQueueChangedEventArgs(first, second, notifyControlsList.Controls.Count,true));
            }
        }
        
        /// <summary>
        /// Sets the grid's AutoScrollOffset to the size of the control that raised SizeChanged,
        /// which is the frame itself.
        /// </summary>
        protected void NotifyListFrame_SizeChanged(object sender, EventArgs e)
        {
            notifyControlsList.AutoScrollOffset = new Point(((Control)sender).Size);
            notifyControlsList.Refresh();
        }
        
        /// <summary>
        /// Subscribers see every click first. A right click then opens the shared context menu
        /// anchored to the clicked item.
        /// </summary>
        protected void item_MouseClick(object sender, MouseEventArgs e)
        {
            if (NotifyItemClicked != null)
            {
                NotifyItemClicked(sender, e);
            }
            if (e.Button == MouseButtons.Right)
            {
                notifyContextMenu.Show((Control)sender, ((Control)sender).Location);           
            }
        }

        protected void notifyItem_NotifyItemActivated(object sender, MouseEventArgs e)
        {
            if (NotifyItemActivated != null)
            {
                NotifyItemActivated(sender, e);
            }
        }

        protected void item_NotifyItemDeactivated(object sender, EventArgs e)
        {
            if (NotifyItemDeactivated != null)
            {

                NotifyItemDeactivated(sender, e);
            }
        }

        protected void item_NotifyItemDeactivating(object sender, NotifyItemDeactivatingEventArgs e)
        {
            if (NotifyItemDeactivating != null)
            {
                NotifyItemDeactivating(sender, e);
            }
        }

        /// <summary>
        /// The same argument object is passed on, so anything a subscriber sets on it is visible to
        /// the item that raised the event.
        /// </summary>
        protected void item_NotifyItemActivating(object sender, NotifyItemActivatingEventArgs e)
        {
            
            if (NotifyItemActivating != null)
            {

                NotifyItemActivating(sender, e);
            }
        }

        protected void item_NotifyItemUpdated(object sender, EventArgs e)
        {
            if (NotifyItemUpdated != null)
            {
                NotifyItemUpdated(sender, e);
            }
        }
        #endregion


        private System.ComponentModel.IContainer components;     
        /// <summary>
        /// One-column grid holding the item controls. InitializeComponent makes it grow by rows and
        /// size itself automatically.
        /// </summary>
        private NotifyList notifyControlsList;
        private System.Windows.Forms.Panel panelframe;
        /// <summary>
        /// Shared right-click menu. It is created with the components container, so Dispose
        /// releases it.
        /// </summary>
        private ContextMenuStrip notifyContextMenu;

        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds a filling panel that holds the grid, plus the context menu. It runs in the
        /// constructor before Initialize, which uses both the grid and the menu.
        /// </summary>
        private void InitializeComponent()
        {
        
            components = new System.ComponentModel.Container();
            panelframe = new System.Windows.Forms.Panel();
            notifyControlsList = new NotifyList();
            notifyContextMenu = new ContextMenuStrip(components); 

            panelframe.SuspendLayout();
            this.SuspendLayout();

            panelframe.Controls.Add(notifyControlsList);
            panelframe.Dock = System.Windows.Forms.DockStyle.Fill;
            panelframe.Location = new System.Drawing.Point(0, 0);
            panelframe.Margin = new System.Windows.Forms.Padding(0);
            panelframe.Name = "panelframe";
            panelframe.Size = new System.Drawing.Size(246, 111);
            panelframe.TabIndex = 3;

            notifyControlsList.ColumnCount = 1;
            notifyControlsList.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            notifyControlsList.Dock = System.Windows.Forms.DockStyle.Fill;
            notifyControlsList.Location = new System.Drawing.Point(0, 0);
            notifyControlsList.Margin = new System.Windows.Forms.Padding(0);
            notifyControlsList.Name = "notifyControlsList";
            notifyControlsList.RowStyles.Add((new RowStyle(SizeType.AutoSize)));
            notifyControlsList.Size = new System.Drawing.Size(246, 111);

            this.notifyControlsList.GrowStyle = TableLayoutPanelGrowStyle.AddRows;
            this.notifyControlsList.AutoSize = true;
            this.notifyControlsList.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.notifyControlsList.TabIndex = 2;
            // 
            // notifyContextMenu
            // 
            this.notifyContextMenu.Name = "notifyContextMenu";
            this.notifyContextMenu.Size = new System.Drawing.Size(61, 4);
            // 
            // NotifyListFrame
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            
            this.Controls.Add(this.panelframe);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "NotifyListFrame";
            this.Size = new System.Drawing.Size(246, 111);

            panelframe.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
