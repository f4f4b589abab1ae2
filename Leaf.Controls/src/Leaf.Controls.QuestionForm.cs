/*
 * Shows a modal Yes/No message box on top of BaseMsgForm. Show sets the title, sizes and fills the
 * message box, picks an icon and can replace both button captions, then shows the form modally.
 * Each button carries a DialogResult of Yes or No, which ends ShowDialog, and that value goes into
 * the dResult object made in the constructor. Escape closes the form as well. Because Closed
 * disposes the form, each instance can be shown only once.
 */
namespace Leaf.Controls
{
  using System;
  using System.Drawing;
  using System.Resources;
  using System.Windows.Forms;
  using RallaLix.Model.Properties;
  using RallaLix.Model.utils;
  using RallaLix.Model.utils.UI;

  public sealed class QuestionForm : BaseMsgForm
  {

    private const int maxHeightWindow = 128;
    private const int maxWidthWindow = 650;
    private System.Windows.Forms.Button btnYes;
    private System.Windows.Forms.PictureBox pctrBox;
    private System.Windows.Forms.Button btnNo;
    private System.Windows.Forms.TextBox lblMessage;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components;

    public QuestionForm() {

      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      //Reasorces
      LoadResources();

      //result
      this.dResult = new DialogResultExt<object>();

    }

    protected override void WndProc(ref Message m) {
      base.WndProc(ref m);
    }

    /// <summary>
    /// KeyPreview is set, so char 27 (Escape) is caught here whichever child control has focus.
    /// </summary>
    protected override void OnKeyPress( KeyPressEventArgs e ) {

      if(e.KeyChar == 27) {
        this.Close();
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {

      // Handlers are detached before the base dispose. This runs on both the disposing path and
      // the finalizer path.
      this.Closed -= new EventHandler(QuestionForm_Closed);
      this.btnYes.Click -= new EventHandler(this.btn_Click);
      this.btnNo.Click -= new EventHandler(this.btn_Click);

      if( disposing ) {
        if( components != null ) {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(QuestionForm));
      this.btnYes = new System.Windows.Forms.Button();
      this.pctrBox = new System.Windows.Forms.PictureBox();
      this.btnNo = new System.Windows.Forms.Button();
      this.lblMessage = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      //
      // btnYes
      //
      this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
      this.btnYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnYes.Location = new System.Drawing.Point(118, 70);
      this.btnYes.Name = "btnYes";
      this.btnYes.Size = new System.Drawing.Size(62, 20);
      this.btnYes.TabIndex = 10;
      this.btnYes.Text = "Yes";
      this.btnYes.Click += new System.EventHandler(this.btn_Click);
      //
      // pctrBox
      //
      this.pctrBox.Location = new System.Drawing.Point(8, 7);
      this.pctrBox.Name = "pctrBox";
      this.pctrBox.Size = new System.Drawing.Size(32, 32);
      this.pctrBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pctrBox.TabIndex = 9;
      this.pctrBox.TabStop = false;
      //
      // btnNo
      //
      this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
      this.btnNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnNo.Location = new System.Drawing.Point(182, 70);
      this.btnNo.Name = "btnNo";
      this.btnNo.Size = new System.Drawing.Size(62, 20);
      this.btnNo.TabIndex = 8;
      this.btnNo.Text = "No";
      this.btnNo.Click += new System.EventHandler(this.btn_Click);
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
      this.lblMessage.TabIndex = 11;
      this.lblMessage.Text = "";
      //
      // QuestionForm
      //
      this.AcceptButton = this.btnYes;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(249, 96);
      this.ControlBox = false;
      this.Controls.Add(this.lblMessage);
      this.Controls.Add(this.btnYes);
      this.Controls.Add(this.pctrBox);
      this.Controls.Add(this.btnNo);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.KeyPreview = true;
      this.Name = "QuestionForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Leaf";
      this.ShowInTaskbar = true;
      this.Closed += new System.EventHandler(this.QuestionForm_Closed);
      this.ResumeLayout(false);

    }
    #endregion

    private void LoadResources() {

      this.Text = NorvaLor.Resources.DEFAULT_CAPTION;
      this.Icon = Leaf.Controls.Drawing.Tools.GetIconNewSize(NorvaLor.Resources.logged, Settings.Default.LOGGEDIN_ICON_16);
      //Base butons
      this.btnNo.Text = NorvaLor.Resources.BTNNO;
      this.btnYes.Text = NorvaLor.Resources.BTNYES;

    }

    /// <summary>
    /// _realWidth is the requested message width minus the box's current width, so it must be read
    /// before lblMessage.Width changes. For example, a 200-wide box asked to be 350 gives
    /// _realWidth 150. The form then grows by 150, No moves from 182 to 332 and Yes from 118 to
    /// 268. ClientSize is first reset to the designer value, so the growth is measured from the
    /// base layout.
    /// </summary>
    protected override void NewSize(System.Drawing.Size newSize) {

      int _realWidth = (newSize.Width - this.lblMessage.Width);

      this.SuspendLayout();

      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(249, 96);

      this.lblMessage.Width = newSize.Width;

      // A vertical scrollbar appears when the requested height exceeds the box's fixed height,
      // instead of the box growing.
      if (lblMessage.Height < newSize.Height) {
        this.lblMessage.ScrollBars = ScrollBars.Vertical;
      }
      this.Width = this.Width + _realWidth;

      //No button
      this.btnNo.Location = new Point((182 + _realWidth), 70);
      //Yes button
      this.btnYes.Location = new Point((118 + (_realWidth)), 70);

      this.ResumeLayout(false);
    }

    /// <summary>
    /// Gives both buttons the width of the wider caption plus 6 while keeping No's right edge
    /// fixed. In the trace, sNoHeight is No's old size and ss is Yes's old size. With both at 62
    /// and a widest caption of 80, each becomes 86. No then moves by 62-86, from 182 to 158. Yes
    /// moves by the same -24 and by its own -24, from 118 to 70. No still ends at 244, and the
    /// 2-pixel gap between the buttons is kept.
    /// </summary>
    private void DisplaceButton(string yestxt, string notxt) {

      Graphics grp = btnYes.CreateGraphics();
      Graphics grp2 = btnNo.CreateGraphics();

      Size ss = btnYes.Size;
      SizeF sNoHeight = btnNo.Size;

      SizeF sgrp = grp.MeasureString(yestxt, btnYes.Font);
      SizeF sgrp2 = grp2.MeasureString(notxt, btnNo.Font);

      int tia = Convert.ToInt32(sgrp.Width);
      int tib = btnYes.Width;

      btnYes.Text = yestxt;
      btnNo.Text = notxt;

      if (sgrp.Width >= sgrp2.Width) {

        this.btnYes.Width = Convert.ToInt32(sgrp.Width) + 6;
        this.btnNo.Width = Convert.ToInt32(sgrp.Width) + 6;

        this.btnNo.Location = new System.Drawing.Point(btnNo.Location.X + (int)(sNoHeight.Width - btnNo.Size.Width), btnNo.Location.Y);
        this.btnYes.Location = new System.Drawing.Point(btnYes.Location.X + (int)(sNoHeight.Width - btnNo.Size.Width), btnYes.Location.Y);
        this.btnYes.Location = new System.Drawing.Point(btnYes.Location.X + (ss.Width - btnYes.Size.Width), btnYes.Location.Y);

      }

      if (sgrp.Width < sgrp2.Width) {

        this.btnYes.Width = Convert.ToInt32(sgrp2.Width) + 6;
        this.btnNo.Width = Convert.ToInt32(sgrp2.Width) + 6;

        this.btnNo.Location = new System.Drawing.Point(btnNo.Location.X + (int)(sNoHeight.Width - btnNo.Size.Width), btnNo.Location.Y);
        this.btnYes.Location = new System.Drawing.Point(btnYes.Location.X + (int)(sNoHeight.Width - btnNo.Size.Width), btnYes.Location.Y);
        this.btnYes.Location = new System.Drawing.Point(btnYes.Location.X + (ss.Width - btnYes.Size.Width), btnYes.Location.Y);

      }

    }

    private void btn_Click(object sender, EventArgs e) {
      this.Close();
    }

    /// <summary>
    /// Self-dispose on close means a second Show on the same instance fails.
    /// </summary>
    private void QuestionForm_Closed(object sender, EventArgs e) {
      this.Dispose(true);
    }

    /// <summary>
    /// Data is read by position: [0] title, [1] message, [2] Yes caption, [3] No caption. The
    /// message goes to base.ResizeTextControl before it is assigned.
    /// </summary>
    public override IDialogResultExt Show(IWin32Window oWner, TypeIcon iCon, params object[] Data) {
      //Asignacion de titulo
      if (Data.Length > 0 && !StringUtils.IsEmpty((string)Data[0])) {
        this.Text = (string)Data[0];
      }

      //Asignacion de propiedades de ventana
      if (Data.Length > 1 && !StringUtils.IsEmpty((string)Data[1])) {
        base.ResizeTextControl((string)Data[1], this.lblMessage);
        this.lblMessage.Text = (string)Data[1];
      }

      Bitmap bmp = null;
      // Only Question, Error and Warning set an image; any other icon type leaves the picture box
      // empty.
      if (iCon == TypeIcon.Question) {
        bmp = NorvaLor.Resources.Message_Window_Question;
      }
      if (iCon == TypeIcon.Error) {
        bmp = NorvaLor.Resources.Message_Window_Error;
      }

      if (iCon == TypeIcon.Warning) {
        bmp = NorvaLor.Resources.Message_Window_Warning;
      }

      if (bmp != null) {
        this.pctrBox.Image = bmp;
      }

      //Asignacion de propiedades de ventana
      if (Data.Length > 3 && !StringUtils.IsEmpty((string)Data[2]) && !StringUtils.IsEmpty((string)Data[3])) {
        this.DisplaceButton((string)Data[2], (string)Data[3]);
      }

      //OWNER
      if (oWner != null && oWner is Form && ((Form)oWner).Visible || oWner != null && oWner is Form == false) {
        this.StartPosition = FormStartPosition.CenterParent;
      }
      ((DialogResultExt<object>)this.dResult).DialogResult = ShowDialog(oWner);

      return (DialogResultExt<object>)dResult;

    }


  }
}
