/*
 * Makes an ellipsizing label behave like a hyperlink when LikeLink is set. Mouse movement raises
 * cancelable activation events and switches to an underlined hot-track look, and leaving the area
 * switches back through OnDeactivate. A timer, started only by the likelink constructor, checks
 * the cursor every 800 ms so deactivation happens even without a leave event. Child bar controls
 * can be hosted inside the label, and leaving one counts as leaving the label only when the cursor
 * is outside the label as well.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Leaf.Controls.Utils;

namespace Leaf.Controls.NotifyFrame
{
 public class AutoEllipsisLabel : OptimizedLabel
 {
  /// <summary> 
  /// Required designer variable.
  /// </summary>
  private System.ComponentModel.IContainer components = null;

  public bool LikeLink;

  /// <summary>
  /// Created with an 800 ms interval in InitializeComponent and owned by components; only the
  /// likelink constructor starts it, and Dispose() stops it.
  /// </summary>
  protected Timer mouseValidator;
  
  public AutoEllipsisLabel() : base()
  {
   // This call is required by the Windows.Forms Designer.
   InitializeComponent();
  }

  public AutoEllipsisLabel(bool likelink) : this()
  {
   LikeLink = likelink;

   // Setting LikeLink later through the field does not start the timer.
   if (likelink)
    mouseValidator.Start();
  }

  ~AutoEllipsisLabel()
  {
   this.Dispose(false);
  }
  
  public void AddBar(Control bar)
  {
   // A control that already has any parent, including this label, is ignored, so a repeated AddBar
   // call does nothing.
   if (null != bar.Parent)
    return;

   bar.Parent = this;
   bar.Location = new Point(5, 5);
   // The handlers are instance methods of this label, so the new delegates in RemoveBar compare
   // equal and detach them.
   bar.MouseMove += new MouseEventHandler(bar_MouseMove);
   bar.MouseLeave += new EventHandler(bar_MouseLeave);
  }

  public void RemoveBar(Control bar)
  {
   bar.MouseMove -= new MouseEventHandler(bar_MouseMove);
   bar.MouseLeave -= new EventHandler(bar_MouseLeave);
   bar.Parent = null;
  }

  public void UpdateState(bool isactive)
  {
   this.SuspendLayout();

   if (isactive)
   {
    // A new Font is built on each call, keeping the family and size and changing only the style.
    this.Font = new System.Drawing.Font(this.Font.FontFamily, this.Font.Size, System.Drawing.FontStyle.Underline);
    this.ForeColor = System.Drawing.SystemColors.HotTrack;
    this.Cursor = System.Windows.Forms.Cursors.Hand;
   }
   else 
   {
    this.Font = new System.Drawing.Font(this.Font.FontFamily, this.Font.Size, System.Drawing.FontStyle.Regular);
    this.ForeColor = System.Drawing.SystemColors.WindowText;
    this.Cursor = System.Windows.Forms.Cursors.Default;
   }

   this.ResumeLayout(true);
  }

  protected override void OnPaint(PaintEventArgs pe)
  {
   base.OnPaint(pe);
  }

  protected override void OnMouseMove(MouseEventArgs e)
  {
   base.OnMouseMove(e);

   if (!LikeLink)
    return;

   NotifyItemActivatingEventArgs activ = new NotifyItemActivatingEventArgs(e);

   // Handlers can set Cancel to skip the activated look; NotifyItemActivated is still raised
   // either way.
   if (NotifyItemActivating != null)
    NotifyItemActivating(this, activ);

   if (!activ.Cancel)
    UpdateState(true);

   if (NotifyItemActivated != null)
    NotifyItemActivated(this, e);

   // Invalidate followed by Update repaints at once, so the style change shows immediately.
   this.Invalidate();
   this.Update();
  }

  protected void bar_MouseLeave(object sender, EventArgs e)
  {
   // Leaving a child bar deactivates the label only when the cursor is outside the client area as well.
   Point ctl = this.PointToClient(Cursor.Position);
   if (!this.ClientRectangle.Contains(ctl))
    OnDeactivate(this, e);
  }

  protected void bar_MouseMove(object sender, MouseEventArgs e)
  {
  }

  protected void mouseValidator_Tick(object sender, EventArgs e)
  {
   // Every 800 ms this deactivates the label when the cursor is outside the client area, even if no leave
   // event came.
   Point ctl = this.PointToClient(Cursor.Position);

   if (!this.ClientRectangle.Contains(ctl))
    OnDeactivate(this, e);
  }

  protected void OnDeactivate(object sender, EventArgs e)
  {
   // Without LikeLink nothing happens, so bar leave events and timer ticks have no effect on a
   // plain label.
   if (!LikeLink)
    return;

   NotifyItemDeactivatingEventArgs deactiv = new NotifyItemDeactivatingEventArgs();

   if (NotifyItemDeactivating != null)
    NotifyItemDeactivating(this, deactiv);

   // As with activation, Cancel only skips the style reset; NotifyItemDeactivated is still raised.
   if (!deactiv.Cancel)
    UpdateState(false);
   if (NotifyItemDeactivated != null)
    NotifyItemDeactivated(this, e);

   this.Invalidate();
   this.Update();
  }

  protected Color Mix(Color from, Color to, float percent)
  {
   // Blends linearly per channel: percent 0 gives from and 1 gives to. For R going from 200 to 0
   // at 0.25, the result is 200*0.75 + 0*0.25 = 150; each value is truncated by the int cast.
   float leftPercent = 1.0F - percent;

   return Color.FromArgb((int)(from.A * leftPercent + to.A * percent),
                         (int)(from.R * leftPercent + to.R * percent),
                         (int)(from.G * leftPercent + to.G * percent),
                         (int)(from.B * leftPercent + to.B * percent));
  }

  public event EventHandler<NotifyItemActivatingEventArgs> NotifyItemActivating;
  public event MouseEventHandler NotifyItemActivated;
  public event EventHandler<NotifyItemDeactivatingEventArgs> NotifyItemDeactivating;
  public event EventHandler NotifyItemDeactivated;

  /// <summary>
  /// Hides the base Dispose, so this body runs only when Dispose is called through an
  /// AutoEllipsisLabel reference.
  /// </summary>
  new public void Dispose()
  {
   if (mouseValidator != null)
   {
    mouseValidator.Stop();
    mouseValidator.Dispose();
   }

   base.Dispose();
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
   this.components = new Container();
   this.mouseValidator = new Timer(this.components);
   this.SuspendLayout();
   // 
   // mouseValidator
   // 
   this.mouseValidator.Interval = 800;
   this.mouseValidator.Tick += new EventHandler(mouseValidator_Tick);
   // 
   // AutoEllipsisLabel
   // 
   AutoEllipsis = true;
   this.ResumeLayout(false);
  }
  #endregion
 }
}
