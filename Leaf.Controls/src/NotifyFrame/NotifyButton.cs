using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Leaf.Controls.NotifyFrame
{
 /// <summary>
 /// Summary description for NotifyButton.
 /// </summary>
 public class NotifyButton : System.Windows.Forms.Button
 {
  /// <summary> 
  /// Required designer variable.
  /// </summary>
  private System.ComponentModel.IContainer components = null;

  private System.Windows.Forms.ToolTip toolTip;

  public NotifyButton()
  {
   // This call is required by the Windows.Forms Designer.
   InitializeComponent();

   Initialize();
  }

  /// <summary>
  /// Proxy is only stored here. Nothing in this class reads it.
  /// </summary>
  public ProxyNotifyButton Proxy = null;

  protected void Initialize()
  {
  }

  protected override void OnPaint(PaintEventArgs pe)
  {
   base.OnPaint (pe);
  }

  public void SetImage(Image img)
  {
   this.SuspendLayout();
   this.Image = img;
   this.ResumeLayout(false);
  }

  public void SetToolTipText(string text)
  {
   this.SuspendLayout();
   // The tooltip belongs to components and is disposed with the button. It appears after 1000 ms,
   // stays 5000 ms, and shows even when the form is inactive.
   toolTip.SetToolTip(this, text);
   this.ResumeLayout(false);
  }

  public void SetDisable(bool disable)
  {
   this.SuspendLayout();
   // A disabled button switches back to the default cursor so it no longer shows the hand.
   this.Enabled = !disable;

   if (this.Enabled)
    this.Cursor = Cursors.Hand;
   else 
    this.Cursor = Cursors.Default;

   this.ResumeLayout(false);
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
   this.components = new System.ComponentModel.Container();
   this.toolTip = new System.Windows.Forms.ToolTip(this.components);
   this.SuspendLayout();
   // 
   // toolTip
   // 
   this.toolTip.AutoPopDelay = 5000;
   this.toolTip.InitialDelay = 1000;
   this.toolTip.ReshowDelay = 500;
   this.toolTip.ShowAlways = true;
   // 
   // notifyButton
   // 
   this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
   this.Location = new System.Drawing.Point(0, 0);
   this.Margin = new System.Windows.Forms.Padding(0);
   this.Cursor = Cursors.Hand;
   this.Name = "notifyButton";
   this.Size = new System.Drawing.Size(24, 24);
   this.TabIndex = 0;
   this.TabStop = false;
   this.ResumeLayout(false);
  }
  #endregion
 }
}
