/*
 * Shows a modal message box whose caption, text and icon come from the arguments of Show, and
 * returns the dialog result wrapped in the dResult object created by the constructor. The
 * constructor builds the controls and then overwrites the designer texts with localized resources,
 * so the resource values win. The button, the Escape key and the Enter key (through AcceptButton)
 * all close the form. The Closed handler then disposes it, so after closing the same instance
 * cannot be shown again.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using RallaLix.Model.utils;
using RallaLix.Model.utils.UI;

namespace Leaf.Controls
{
 /// <summary>
 /// Message form
 /// </summary>
 public class MessageForm : BaseMsgForm
 {
  private System.Windows.Forms.TextBox lblMessage;
  private System.Windows.Forms.PictureBox pctrBox;
  private System.Windows.Forms.Button btnCancel;

  public MessageForm()
  {
   InitializeComponent();

   // Runs after InitializeComponent so the localized caption, icon and button text replace the
   // values the designer set.
   LoadResources();

   dResult = new DialogResultExt<object>();
  }

  protected override void WndProc(ref System.Windows.Forms.Message m)
  {
   base.WndProc(ref m);  
  }

  protected override void OnKeyPress(KeyPressEventArgs e)
  {
   // 27 is the Escape character; KeyPreview is set in InitializeComponent, so the form sees the
   // key even while a child control has focus.
   if (e.KeyChar == 27)
   {
    this.Close();
   }
  }

  protected override void Dispose(bool disposing)
  {
   // Removes the handlers attached in InitializeComponent; this also runs when the Closed handler
   // calls Dispose(true).
   btnCancel.Click -= new EventHandler(btnCancel_Click);
   this.Closed -= new EventHandler(MessageForm_Closed);

   base.Dispose(disposing);
  }

  #region Windows Form Designer generated code
  /// <summary>
  /// Required method for Designer support - do not modify
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
   ResourceManager resources = new System.Resources.ResourceManager(typeof(MessageForm));
   this.lblMessage = new System.Windows.Forms.TextBox();
   this.pctrBox = new System.Windows.Forms.PictureBox();
   this.btnCancel = new System.Windows.Forms.Button();
   this.SuspendLayout();
   // 
   // lblMessage
   // 
   this.lblMessage.AutoSize = false;
   this.lblMessage.BackColor = System.Drawing.SystemColors.Control;
   this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
   this.lblMessage.Location = new System.Drawing.Point(44, 7);
   this.lblMessage.Multiline = true;
   this.lblMessage.Name = "lblMessage";
   this.lblMessage.ReadOnly = true;
   this.lblMessage.Size = new System.Drawing.Size(200, 56);
   this.lblMessage.TabIndex = 6;
   this.lblMessage.Text = "";
   // 
   // pctrBox
   // 
   this.pctrBox.Location = new System.Drawing.Point(4, 7);
   this.pctrBox.Name = "pctrBox";
   this.pctrBox.Size = new System.Drawing.Size(32, 32);
   this.pctrBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
   this.pctrBox.TabIndex = 5;
   this.pctrBox.TabStop = false;
   // 
   // btnCancel
   // 
   this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
   this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.btnCancel.Location = new System.Drawing.Point(181, 68);
   this.btnCancel.Name = "btnCancel";
   this.btnCancel.Size = new System.Drawing.Size(62, 20);
   this.btnCancel.TabIndex = 4;
   this.btnCancel.Text = "OK";
   this.btnCancel.Click += new EventHandler(btnCancel_Click);
   // 
   // MessageForm
   // 
   this.AcceptButton = this.btnCancel;
   this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
   this.ClientSize = new System.Drawing.Size(249, 96);
   this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                              this.lblMessage,
                                                              this.pctrBox,
                                                              this.btnCancel});
   this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
   this.KeyPreview = true;
   this.MaximizeBox = false;
   this.MinimizeBox = false;
   this.Name = "MessageForm";
   this.ShowInTaskbar = true;
   this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
   this.Closed += new EventHandler(MessageForm_Closed);
   this.ResumeLayout(false);
  }
  #endregion

  private void LoadResources()
  {
   this.Text = NorvaLor.Resources.DEFAULT_CAPTION;
   // The window icon is the logged resource rescaled to the size given by the LOGGEDIN_ICON_16
   // setting.
   this.Icon = Drawing.Tools.GetIconNewSize(NorvaLor.Resources.logged, RallaLix.Model.Properties.Settings.Default.LOGGEDIN_ICON_16);
   btnCancel.Text = NorvaLor.Resources.BTNCANCEL;
  }

  #region Base class function override
  protected override void NewSize(System.Drawing.Size newSize)
  {
   // Positive when the requested width is larger. For example, a 200-pixel label and a 260-pixel
   // request give diff 60, so the form grows by 60 and the button moves to x 241, y 70.
   int diff = newSize.Width - lblMessage.Width;

   this.SuspendLayout();
   lblMessage.Width = newSize.Width;

   // The label keeps its own height, so when the requested height exceeds it the text scrolls
   // vertically instead of the form growing taller.
   if (lblMessage.Height < newSize.Height) lblMessage.ScrollBars = ScrollBars.Vertical;

   Width += diff;
   btnCancel.Location = new System.Drawing.Point(181 + diff, 70);
   this.ResumeLayout(false);
  }
  #endregion

  #region Private methods
  /// <summary>
  /// Centering OK button use current localized OK text
  /// </summary>
  private void CenterButton()
  {
   // Centering button
   btnCancel.Location = new System.Drawing.Point(Convert.ToInt32(ClientSize.Width / 2) - Convert.ToInt32(btnCancel.Size.Width / 2), btnCancel.Location.Y);
  }

  /// <summary>
  /// Centering OK button use inpurted text
  /// </summary>
  /// <param name="text">Button text</param>
  private void CenterButton(string text)
  {
   // Measures the new text with the button's font so the button can be resized to fit it before
   // centering.
   System.Drawing.Graphics g = btnCancel.CreateGraphics();
   System.Drawing.SizeF sz = g.MeasureString(text, btnCancel.Font);
   // Width is the measured text width rounded to an int plus 6 pixels, so a 53.4-pixel measurement
   // gives 59. On the 249-wide client area the centering below then yields x = 124 - 29 = 95,
   // using integer halves.
   btnCancel.Width = Convert.ToInt32(sz.Width) + 6;
   btnCancel.Text = text;
 
   btnCancel.Location = new System.Drawing.Point(Convert.ToInt32(ClientSize.Width / 2) - Convert.ToInt32(btnCancel.Size.Width / 2), btnCancel.Location.Y);
  }

  private void btnCancel_Click(object sender, EventArgs e)
  {
   this.Close();
  }

  private void MessageForm_Closed(object sender, EventArgs e)
  {
   this.Dispose(true);
  }
  #endregion

  /// <summary>
  /// Data[0] is the caption and Data[1] the message; each is applied only when it is present and
  /// not empty. Both are cast to string, so a non-string argument throws InvalidCastException.
  /// ResizeTextControl runs before the message text is assigned.
  /// </summary>
  public override IDialogResultExt Show(IWin32Window oWner, TypeIcon iCon, params object[] Data)
  {
   //"Error".
   if((Data.Length > 0) && (!StringUtils.IsEmpty((string)Data[0]))) this.Text = (string)Data[0];
   //"The server is busy. Wait for other users to finish working.".
   if((Data.Length > 1) && (!StringUtils.IsEmpty((string)Data[1])))
   {
    // Resize screen
    ResizeTextControl((string)Data[1], lblMessage);

    // Text message
    lblMessage.Text = (string)Data[1];
   }

   // Icon indication
   System.Drawing.Bitmap imgIcon = null;

   // Warning
   if (iCon.Equals(TypeIcon.Warning)) imgIcon = NorvaLor.Resources.Message_Window_Warning;
   // Messages
   if (iCon.Equals(TypeIcon.Message)) imgIcon = NorvaLor.Resources.Message_Window_Message;
   // Errors
   if (iCon.Equals(TypeIcon.Error)) imgIcon = NorvaLor.Resources.Message_Window_Error;
   // Leaf Picture && Exit
   if (iCon.Equals(TypeIcon.Exit))
   {
    // Centering button
    CenterButton();

    // Exit centers the button without changing its text and shows the leaf picture.
    imgIcon = NorvaLor.Resources.PopUp_Window_Picture_leaf;
   }
   // Reboot
   if (iCon.Equals(TypeIcon.Reboot))
   {
    // Centering button
    CenterButton(NorvaLor.Resources.RESTART_MSG_BTN_NAME);

    // Reboot reuses the error picture after CenterButton(string) has renamed, resized and centered
    // the button.
    imgIcon = NorvaLor.Resources.Message_Window_Error;
   }

   // An icon value that matches no case leaves the picture box unchanged. The owner check after
   // this centers on the owner only for a visible Form owner or any non-Form owner; otherwise the
   // form stays centered on screen.
   if (imgIcon != null) pctrBox.Image = imgIcon;

   // Window position
   if ((oWner != null) && (((oWner is Form) && ((Form)oWner).Visible) || (!(oWner is Form)))) this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

   // Window
   ((DialogResultExt<object>)dResult).DialogResult = this.ShowDialog(oWner);

   // ShowDialog has returned by now, and its result was stored in dResult, which the constructor
   // created as a DialogResultExt<object>.
   return (DialogResultExt<object>)dResult;
  }
 }
}
