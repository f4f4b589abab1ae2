/*
 * An About dialog showing a sidebar picture, a localized description with the current version, and
 * a two-column list of file names and versions. The constructor builds the controls and then fills
 * their texts from resources. Callers add rows afterwards through LoadFilesList or LoadFiles,
 * which read each file's version resource and pass it to FillOutList. The list handlers share the
 * comparerSwitcher flag to sort on column clicks, and also select all rows or copy the selected
 * rows to the clipboard.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using RallaLix.Model.utils;
using RallaLix.Model.utils.UI;
using ShapeLibrary;
using System.Drawing.Drawing2D;
using Leaf.Controls.Windows.Forms;
using Leaf.Controls.Drawing;

namespace Leaf.Controls.Utils
{
    public class AboutForm : Form
    {
        private PictureBox pboxSidebar;
        private TextBox lblMessage;
        private ShapeAboutDlg shapeAboutDlg;       
        private DalvaViaListView fileslist;
        private System.Windows.Forms.ColumnHeader fname;
        private System.Windows.Forms.ColumnHeader fversion;
        private ContextMenuStrip notifyCtxMenu;
        private IContainer components;
        private ToolStripMenuItem copyToClipboardToolStripMenuItem;
        private Button btnCancel;
        /// <summary>
        /// Flipped on every click of a column other than 1. Because it starts false, the first such
        /// click uses ListViewItemComparerForFileName descending and the next uses
        /// ListViewItemComparer.
        /// </summary>
        private bool comparerSwitcher = false;
        
        public AboutForm()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because LoadResources writes into controls that
            // only exist once it has run.
            LoadResources();
        }
        #region Win32 Interop

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }
        #endregion
        #region Events

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Character 27 is Escape. KeyPreview is set to true, so the form sees the key even
            // when the list or a button has focus.
            if (e.KeyChar == 27)//--- esc
                Close();
        }
       
        #endregion Events
        protected override void Dispose(bool disposing)
        {
            // Detaches the handlers that InitializeComponent attached to the button and to the
            // form's Load and Closing events.
            btnCancel.Click -= new EventHandler(this.btnCancel_Click);
            Load -= new EventHandler(this.AboutForm_Load);
            Closing -= new CancelEventHandler(this.AboutForm_Closing);
            base.Dispose(disposing);
        }
#region Initialization
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ShapeLibrary.WindowsFormsAdapter windowsFormsAdapter1 = new ShapeLibrary.WindowsFormsAdapter();
            this.shapeAboutDlg = new ShapeAboutDlg();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pboxSidebar = new System.Windows.Forms.PictureBox();
            this.lblMessage = new System.Windows.Forms.TextBox();
            this.fileslist = new Leaf.Controls.Windows.Forms.DalvaViaListView();
            this.fname = new System.Windows.Forms.ColumnHeader();
            this.fversion = new System.Windows.Forms.ColumnHeader();
            this.notifyCtxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.pboxSidebar)).BeginInit();
            this.notifyCtxMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // windowsFormsAdapter1
            // 
            windowsFormsAdapter1.Connect(this,this.shapeAboutDlg);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(284, 210);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(62, 20);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "OK";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pboxSidebar
            // 
            this.pboxSidebar.BackColor = System.Drawing.Color.Transparent;
            this.pboxSidebar.Location = new System.Drawing.Point(14, 18);
            this.pboxSidebar.Name = "pboxSidebar";
            this.pboxSidebar.Size = new System.Drawing.Size(45, 180);
            this.pboxSidebar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pboxSidebar.TabIndex = 2;
            this.pboxSidebar.TabStop = false;
            // 
            // lblMessage
            // 
            this.lblMessage.BackColor = System.Drawing.SystemColors.Control;
            this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblMessage.Location = new System.Drawing.Point(75, 25);
            this.lblMessage.Multiline = true;
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.ReadOnly = true;
            this.lblMessage.Size = new System.Drawing.Size(269, 57);
            this.lblMessage.TabIndex = 7;
            // 
            // fileslist
            // 
            this.fileslist.BackColor = System.Drawing.SystemColors.ControlLight;
            this.fileslist.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fname,
            this.fversion});
            this.fileslist.ContextMenuStrip = this.notifyCtxMenu;
            this.fileslist.FullRowSelect = true;
            this.fileslist.Location = new System.Drawing.Point(75, 88);
            this.fileslist.Name = "fileslist";
            this.fileslist.Size = new System.Drawing.Size(269, 106);
            this.fileslist.TabIndex = 8;
            this.fileslist.UseCompatibleStateImageBehavior = false;
            this.fileslist.View = System.Windows.Forms.View.Details;
            this.fileslist.SelectedIndexChanged += new System.EventHandler(this.FilesListItemSelected);
            this.fileslist.CtrlCKeyUp += new System.EventHandler<System.Windows.Forms.KeyEventArgs>(this.fileslist_CtrlCKeyUp);
            this.fileslist.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.FilesListColumnClicked);
            this.fileslist.CtrlAKeyUp += new System.EventHandler<System.Windows.Forms.KeyEventArgs>(this.fileslist_CtrlAKeyUp);
            // 
            // fname
            // 
            this.fname.Text = "File Name";
            this.fname.Width = 128;
            // 
            // fversion
            // 
            this.fversion.Text = "Version";
            this.fversion.Width = 120;
            // 
            // notifyCtxMenu
            // 
            this.notifyCtxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToClipboardToolStripMenuItem});
            this.notifyCtxMenu.Name = "notifyCtxMenu";
            this.notifyCtxMenu.Size = new System.Drawing.Size(153, 48);
            // 
            // copyToClipboardToolStripMenuItem
            // 
            this.copyToClipboardToolStripMenuItem.Name = "copyToClipboardToolStripMenuItem";
            this.copyToClipboardToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.copyToClipboardToolStripMenuItem.Text = "Copy";
            this.copyToClipboardToolStripMenuItem.Click += new System.EventHandler(this.copyToClipboardToolStripMenuItem_Click);
            // 
            // AboutForm
            // 
            this.AcceptButton = this.btnCancel;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(354, 240);
            this.Controls.Add(this.fileslist);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.pboxSidebar);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About";
            this.Load += new System.EventHandler(this.AboutForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.AboutForm_Closing);
            ((System.ComponentModel.ISupportInitialize)(this.pboxSidebar)).EndInit();
            this.notifyCtxMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
#endregion Initialization
        #region Handlers
        private void AboutForm_Closing(object sender, CancelEventArgs e)
        {
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void AboutForm_Load(object sender, EventArgs e)
        {
        }
        private void FilesListItemSelected(object sender, EventArgs e)
        {
        }
        private void FilesListColumnClicked(object sender, ColumnClickEventArgs e)
        {
            // Column 1 holds the version, which is always sorted with ListViewItemComparer and
            // does not touch comparerSwitcher.
            if (e.Column == 1)
            {
                this.fileslist.ListViewItemSorter =
                    new ListViewItemComparer(e.Column);
                this.fileslist.Sort();
            }
            else
            {
                // Any other column alternates between the two comparers on each click, so repeated
                // clicks change the order.
                if (comparerSwitcher)
                {
                    this.fileslist.ListViewItemSorter =
                        new ListViewItemComparer(e.Column);
                    this.fileslist.Sort();
                }
                else
                {
                    this.fileslist.ListViewItemSorter =
                        new ListViewItemComparerForFileName(e.Column, SortOrder.Descending);
                    this.fileslist.Sort();
                }
                comparerSwitcher = !comparerSwitcher;
            }

            // Invalidate followed by Update forces the list to repaint at once instead of waiting
            // for the next paint message.
            this.fileslist.Invalidate();
            this.fileslist.Update();
        }
        private void fileslist_CtrlAKeyUp(object sender, KeyEventArgs e)
        {
            // Raised by the list on Ctrl+A. Every row is marked selected so that a following
            // Ctrl+C copies them all.
            foreach (ListViewItem item in fileslist.Items)
            {
                item.Selected = true;
            }
            this.fileslist.Invalidate();
            this.fileslist.Update();
        }

        private void copyToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyToClipboard();
        }
        private void fileslist_CtrlCKeyUp(object sender, KeyEventArgs e)
        {
            CopyToClipboard();
        }
        #endregion
        #region Primary Methods
        private void LoadResources()
        {
            this.pboxSidebar.Image = NorvaLor.Resources.Dialog_Box_Picture_Dialog;
            lblMessage.Text = string.Format(NorvaLor.Resources.ABOUT_WINDOW_DESCRIPTION
                , ((NorvaLor.BriroTec)Configuration.Instance.BriroTec).CurrentVersion);
            // Must run after Text is set, because it measures that text to decide whether the box
            // needs a scrollbar.
            ResizeTextControl(lblMessage.Text);
            this.Text = string.Format("{0} {1}", NorvaLor.Resources.ABOUT_WINDOW_TITLE, Configuration.AppDescription);
            Icon = Tools.GetIconNewSize(NorvaLor.Resources.logged, RallaLix.Model.Properties.Settings.Default.LOGGEDIN_ICON_16);
            
            
            btnCancel.Text = NorvaLor.Resources.BTNOK;
            fname.Text = NorvaLor.Resources.ABOUT_WINDOW_FILE_NAME;
            fversion.Text = NorvaLor.Resources.ABOUT_WINDOW_VERSION;
            copyToClipboardToolStripMenuItem.Text = NorvaLor.Resources.ABOUT_WINDOW_COPY;
            this.Text = NorvaLor.Resources.ABOUT_WINDOW_TITLE;
        }

        private void FillOutList(string fileName, string version)
        {

            ListViewItem item1 = new ListViewItem(new string[] { 
                fileName == Configuration.AppNameExt ? Configuration.AppAlias(fileName): fileName, 
                StringUtils.IsEmpty(version) ? "unknown" : version.Replace(",", ".").Replace(" ", "")});
            fileslist.Items.AddRange(new ListViewItem[] { item1 });
        }
        private void CopyToClipboard()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (ListViewItem item in fileslist.SelectedItems)
            {
                sb.Append( string.Format("{0}  {1}{2}", item.SubItems[0].Text, item.SubItems[1].Text, Environment.NewLine));
            }
            // Clipboard.SetText throws on an empty string, so nothing is copied when no row is
            // selected.
            if (sb.Length > 0)
                Clipboard.SetText(sb.ToString(), TextDataFormat.UnicodeText);
        }
        private bool CloseForm()
        {
            // Fades the form from full opacity in steps of 0.02, about 50 steps with a 5 ms sleep
            // each. DoEvents keeps the window responsive during the fade.
            for (double i = 1; i > 0; i -= 0.02)
            {
                Thread.Sleep(5);
                Application.DoEvents();
                this.Opacity = i;
                this.Refresh();
            }
            return false;
        }      
        /// <summary>
        /// Estimates how many display lines the text takes in the box and adds a scrollbar when
        /// they would not fit.
        /// </summary>
        private void ResizeTextControl(string text)
        {
            string[] SubText = GetSubString(text);
            Graphics graph = lblMessage.CreateGraphics();
            System.Drawing.Size textSize = new Size(0, 0);
            int LinesCount = SubText.Length, Length, ModSum = 0;
            double ModDouble;
            ArrayList int_LinesMore = new ArrayList();
            foreach (string s in SubText)
            {
                SizeF sizeF = graph.MeasureString(s, this.lblMessage.Font);
                Length = Convert.ToInt32(sizeF.Width);
                // Only lines wider than the box are kept. Their width in pixels decides how many
                // display lines each one wraps onto.
                if (this.lblMessage.Width < Length)
                    int_LinesMore.Add(Length);
            }
            foreach (int i in int_LinesMore)
            {
                ModDouble = Convert.ToDouble(i) / Convert.ToDouble(this.lblMessage.Width);
                // This works out as a ceiling. With a box 269 wide, a 600 pixel line gives 2.23,
                // which rounds to 2 and is greater than 2, so it counts as 3. A ratio of 2.7
                // rounds to 3, is not greater, and also counts as 3.
                if (ModDouble > Convert.ToDouble(Convert.ToInt32(ModDouble)))
                    ModSum += Convert.ToInt32(ModDouble) + 1;
                else
                    ModSum += Convert.ToInt32(ModDouble);
            }
            // Total lines are the lines that fit on one row plus the wrapped count of the long
            // lines.
            LinesCount = LinesCount - int_LinesMore.Count + ModSum;
            // The estimated height is the line count times the measured height of a single
            // character.
            textSize.Height = LinesCount * Convert.ToInt32(graph.MeasureString("a", this.lblMessage.Font).Height);
            textSize.Width = this.lblMessage.Width;             
            graph.Dispose();
            ArrayClear(SubText);
            NewSize(textSize);
        }         
        private void NewSize(System.Drawing.Size newSize)
        {
            this.SuspendLayout();
            // Only adds a vertical scrollbar when the estimate exceeds the current height. The box
            // itself is never resized, and an existing scrollbar is never removed.
            if (lblMessage.Height < newSize.Height)
                this.lblMessage.ScrollBars = ScrollBars.Vertical;
            this.ResumeLayout(false);
            
        }
        private string[] GetSubString(string text)
        {
            char[] put = new char[] { '\n' };
            // Splits on '\n' only, so any '\r' stays at the end of a piece and is measured with
            // it.
            string[] Text = text.Split(put);
            return Text;
        }
        private void ArrayClear(string[] Text)
        {
            for (int i = 0; Text.Length > i; i++)
                Text[i] = null;
            Text = null;
        }
        #endregion
        #region Dlg Method
        public DialogResult ShowDialog(Form Owner)
        {            
            if (Owner != null)
            {
                // The dialog centers on the owner only when the owner is visible and fully opaque.
                // Otherwise it keeps the CenterScreen position set in InitializeComponent.
                if (Owner.Visible == true && Owner.Opacity == 1)
                    StartPosition = FormStartPosition.CenterParent;
            }
            return base.ShowDialog(Owner);
        }
        #endregion
        #region Public Methods

        public void LoadFilesList(FileInfo[] fInfos)
        {
            foreach (FileInfo fi in fInfos)
            {
                // The extension test is an exact, case-sensitive match, so names ending in ".EXE"
                // are skipped. Rows are added in array order.
                if (fi.Extension == ".exe" || fi.Extension == ".dll")
                {
                    System.Diagnostics.FileVersionInfo version = System.Diagnostics.FileVersionInfo.GetVersionInfo(fi.FullName);
                    FillOutList(fi.Name, version.FileVersion);
                }
            }
        }

        public void LoadFiles(string filename)
        {
            // A path that does not exist adds no row and raises no error.
            if (File.Exists(filename))
            {
                FileInfo fi = new FileInfo(filename);
                System.Diagnostics.FileVersionInfo version = System.Diagnostics.FileVersionInfo.GetVersionInfo(fi.FullName);
                FillOutList(fi.Name, version.FileVersion);

            }
        }
        #endregion
    }
}
