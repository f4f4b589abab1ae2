using System.ComponentModel;
using System.Windows.Forms;

namespace Leaf.Controls.Utils
{
 /// <summary>
 /// Summary description for OptimizedLabel.
 /// </summary>
 public class OptimizedLabel : System.Windows.Forms.Label
 {
  /// <summary> 
  /// Required designer variable.
  /// </summary>
  private System.ComponentModel.IContainer components = null;

  public OptimizedLabel()
  {
   // This call is required by the Windows.Forms Designer.
   InitializeComponent();

   // Initialize runs after InitializeComponent, so the styles apply to the finished control.
   Initialize();
  }

  protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
  {
   base.OnPaint(pe);
  }

  protected void Initialize()
  {
   this.SuspendLayout();

   // Double buffering, with all painting done in WM_PAINT, skips the separate background erase.
   // ResizeRedraw repaints the whole label on every resize.
   this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw |
                 ControlStyles.StandardClick | 
                 ControlStyles.UserMouse | 
                 ControlStyles.StandardDoubleClick | 
                 System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | 
                 System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);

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
  }
  #endregion
 }
}
