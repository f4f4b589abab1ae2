using System;
using System.Windows.Forms;
using RallaLix.Model.utils;

namespace Leaf.Controls.NotifyFrame
{
 /// <summary>
 /// Base item that holds a notification and declares the item events. None of them is raised here,
 /// so derived items must raise them.
 /// </summary>
 public class NotifyBaseItem : UserControl, INotifyItem
 {
  /// <summary> 
  /// Required designer variable.
  /// </summary>
  private System.ComponentModel.IContainer components = null;

  protected NotifyCtxItemArgs notification;

  public virtual NotifyCtxItemArgs Notification
  {
   get
   {
    return notification;
   }
   set
   {
    // The setter only stores the value and raises no event, not even NotifyItemUpdated.
    notification = value;
   }
  }

  public virtual event MouseEventHandler NotifyItemClicked;
  public virtual event EventHandler<NotifyItemActivatingEventArgs> NotifyItemActivating;
  public virtual event MouseEventHandler NotifyItemActivated;
  public virtual event EventHandler<NotifyItemDeactivatingEventArgs> NotifyItemDeactivating;
  public virtual event EventHandler NotifyItemDeactivated;
  public virtual event EventHandler NotifyItemUpdated;

  public NotifyBaseItem()
  {
   InitializeComponent();
  }

  /// <summary> 
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose( bool disposing )
  {
   // InitializeComponent never creates components, so only the base disposal runs.
   if( disposing && (components != null) )
   {
    components.Dispose();
   }
   base.Dispose( disposing );
  }

  #region Component Designer generated code
  /// <summary> 
  /// Required method for Designer support - do not modify 
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
   this.SuspendLayout();
   // 
   // NotfyBaseItem
   // 
   this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
   this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
   this.Name = "NotfyBaseItem";
   this.Size = new System.Drawing.Size(216, 47);
   this.ResumeLayout(false);
  }
  #endregion
 }
}
