/*
 * A frame control that lists notifications keyed by a marker string. This base class has no
 * behavior of its own: every member throws NotSupportedException, so a derived frame must override
 * each member it uses.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RallaLix.Model.Collection;
using RallaLix.Model.utils;

namespace Leaf.Controls.NotifyFrame
{
 public class NotifyBaseFrameControl : UserControl, INotifyFrameControl
 {
  private System.ComponentModel.IContainer components = null;

  /// <summary>
  /// Virtual, and nothing in this class raises it.
  /// </summary>
  public virtual event EventHandler<LeafQueueChangedEventArgs> NotifyListChanged;

  public NotifyBaseFrameControl()
  {
   InitializeComponent();
  }

  public virtual bool AddNotification(string marker, NotifyCtxItemArgs notification)
  {
   throw new NotSupportedException();
  }

  public virtual void RemodeNotification(string marker)
  {
   throw new NotSupportedException();
  }

  public virtual void ClearNotifications()
  {
   throw new NotSupportedException();
  }

  /// <summary>
  /// Both the getter and the setter throw, so even reading the logo fails on a base instance.
  /// </summary>
  public virtual Image LogoImage
  {
   set
   {
    throw new NotSupportedException();
   }
   get
   {
    throw new NotSupportedException();
   }
  }

  /// <summary>
  /// Throws on a base instance; a derived frame reports its own count.
  /// </summary>
  public virtual int ItemsCount
  {
   get
   {
    throw new NotSupportedException();
   }
  }

  /// <summary> 
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose( bool disposing )
  {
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
   // NotifyBaseFrameControl
   // 
   this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
   this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
   this.Name = "NotifyBaseFrameControl";
   this.Size = new System.Drawing.Size(281, 128);
   this.ResumeLayout(false);
  }
  #endregion
 }
}
