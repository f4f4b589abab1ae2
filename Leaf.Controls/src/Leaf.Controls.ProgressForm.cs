/*
 * Shows a modal dialog with a marquee bar while a TaskDelegate runs on a thread-pool thread, then
 * closes itself and hands back what the task returned. The task and its parameter come from the
 * four-argument constructor or from Show's Data array. ProgressForm_Load then starts the task with
 * BeginInvoke. Ready collects the result on the worker thread and marshals ShowResult onto the UI
 * thread, which stores dResult and closes the form. ShowDialog then returns inside Show. Around
 * this, WM_SHOWWINDOW records the current foreground window and Closed gives focus back to it.
 */
namespace Leaf.Controls
{
  using System;
  using System.Windows.Forms;
  using RallaLix.Model.Properties;
  using RallaLix.Model.utils;
  using RallaLix.Model.utils.UI;

  public sealed class ProgressForm : Form, IBaseWindow
  {
    private Label txt;
    private LeafProgressBar prgBar;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components;
    private TaskDelegate tDelegate;
    private object dParam, dResult;
    /// <summary>
    /// Holds the window that was in the foreground when WM_SHOWWINDOW arrived, so
    /// ProgressForm_Closed can reactivate it. It stays IntPtr.Zero if that message never came.
    /// </summary>
    private IntPtr currentForegroundWindow = IntPtr.Zero;

    public event EventHandler SafetyWindowEvent;

    public ProgressForm() {

      using(new EnableThemingInScope(true)) {

        // Required by the Windows Form Designer
        InitializeComponent();
        LoadResources();

        this.CreateControl();
      }

    }

    /// <summary>
    /// A null or empty title or text leaves the captions that LoadResources already set through
    /// this().
    /// </summary>
    public ProgressForm(TaskDelegate tDelegate, object dParam, string title, string text) : this() {

      this.tDelegate = tDelegate;
      this.dParam = dParam;

      if (title != null && title != string.Empty) {
        this.Text = title;
      }

      if (text != null && text != string.Empty) {
        txt.Text = text;
      }
    }

    protected override void WndProc(ref System.Windows.Forms.Message m) {

      const int WM_SYSCOMMAND = 0x112;
      const int SC_CLOSE = 0xF060;
      const int WM_SHOWWINDOW = 0x0018;

      // The mask 0xfff0 strips the low four bits of wParam, which Windows uses internally for SC_
      // commands. Setting DialogResult on a modal form ends the dialog, and the message still
      // reaches base.WndProc below.
      if (m.Msg == WM_SYSCOMMAND && (((int)m.WParam) & 0xfff0) == SC_CLOSE) {
        
        //abort the dialog
        this.DialogResult = DialogResult.Abort;

      }

      // Runs on every WM_SHOWWINDOW, so it reads the foreground window at the moment this message
      // arrives.
      if (m.Msg == WM_SHOWWINDOW) {

        this.LoadWindow();
      }


      // Pass message to default handler
      base.WndProc(ref m);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {

      if(disposing && components != null) {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent() {
      this.txt = new System.Windows.Forms.Label();
      this.prgBar = new Leaf.Controls.LeafProgressBar();
      this.SuspendLayout();
      // 
      // txt
      // 
      this.txt.AutoSize = true;
      this.txt.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.txt.Location = new System.Drawing.Point(111, 32);
      this.txt.Name = "txt";
      this.txt.Size = new System.Drawing.Size(71, 16);
      this.txt.TabIndex = 0;
      this.txt.Text = "Connecting...";
      this.txt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // prgBar
      // 
      this.prgBar.Delay = 3;
      this.prgBar.EnableTimer = true;
      this.prgBar.ForeColor = System.Drawing.SystemColors.ActiveCaption;
      this.prgBar.Location = new System.Drawing.Point(47, 56);
      this.prgBar.Marquee = true;
      this.prgBar.Name = "prgBar";
      this.prgBar.Size = new System.Drawing.Size(198, 16);
      this.prgBar.TabIndex = 1;
      // 
      // ProgressForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(292, 104);
      this.Controls.Add(this.prgBar);
      this.Controls.Add(this.txt);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ProgressForm";
      this.ShowInTaskbar = true;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Connecting";
      this.Load += new System.EventHandler(this.ProgressForm_Load);
      this.Closed += new System.EventHandler(this.ProgressForm_Closed);
      this.ResumeLayout(false);

    }
    #endregion

    private void ProgressForm_Load(object sender, EventArgs e) {

      try {

        //Set handle of this window to d params
        if (dParam != null && dParam is System.Collections.Hashtable) {
          // Only a Hashtable parameter receives the handle, stored as Int64 under "hwnd" so the
          // task can address this window. Reading Handle here forces the window handle to exist.
          Int64 hwd = this.Handle.ToInt64();
          (dParam as System.Collections.Hashtable)["hwnd"] = hwd;
        }

        if (tDelegate != null) {
          // The delegate is passed as AsyncState so Ready can call EndInvoke on the same instance.
          // With no delegate, nothing closes the form except the user.
          tDelegate.BeginInvoke(dParam, new AsyncCallback(this.Ready), tDelegate);
        }

      }
      catch (System.Threading.ThreadAbortException) {
      }
      catch {

      }

    }

    private void ProgressForm_Closed(object sender, EventArgs e) {

      // Passes IntPtr.Zero when no WM_SHOWWINDOW was seen.
      Win32API.SetForegroundWindow(this.currentForegroundWindow);

    }

    private void LoadWindow() {
      this.currentForegroundWindow = Win32API.GetForegroundWindow();
    }

    private void LoadResources() {
      
      this.Text = NorvaLor.Resources.DEFAULT_CAPTION;
      this.Icon = Leaf.Controls.Drawing.Tools.GetIconNewSize(NorvaLor.Resources.logged, Settings.Default.LOGGEDIN_ICON_16);

      //Message
      txt.Text = NorvaLor.Resources.PROGRESS_WINDOW_CONNECTING_PRG;
    }

    private void ShowResult(object result) {
      try {

        // dResult has to be assigned before Close, because Close lets ShowDialog in Show return
        // and Show reads dResult right after.
        this.dResult = result;
        this.Close();

      }
      catch(Exception ex) {
        ex.ToString();
      }
    }

    /// <summary>
    /// Runs on the worker thread; Invoke moves the close onto the UI thread. If the task throws,
    /// the dialog still closes with a null result. If the form is already gone, nothing is shown.
    /// </summary>
    private void Ready(IAsyncResult ar) {
      object result = null;
      try {

        TaskDelegate rDelegate = (TaskDelegate)ar.AsyncState;
        // EndInvoke rethrows any exception thrown by the task. Here it is swallowed and result
        // stays null.
        result = rDelegate.EndInvoke(ar);
      }
      catch (System.Threading.ThreadAbortException) {
      }
      catch {

      }
      try {

        // Invoke throws if the form's handle is already gone. That case is swallowed, so a late
        // task finishes silently.
        this.Invoke(new ResultDelegate(this.ShowResult), new Object[] { result });
      }
      catch (System.Threading.ThreadAbortException) {
      }
      catch {

      }
    }

    #region IBaseWindow Members

    /// <summary>
    /// Data is read by position: [0] title, [1] text, [2] TaskDelegate, [3] task parameter. A
    /// non-null Data[0] or Data[1] that is not a string throws InvalidCastException. A Data[2] that
    /// is not a TaskDelegate is ignored.
    /// </summary>
    public IDialogResultExt Show(IWin32Window oWner, TypeIcon iCon, params object[] Data) {

      //Title
      if (Data.Length > 0 && !StringUtils.IsEmpty((string)Data[0])) {
        this.Text = (string)Data[0];
      }

      //Display text
      if (Data.Length > 1 && !StringUtils.IsEmpty((string)Data[1])) {
        txt.Text = (string)Data[1];
      }

      //Delegate
      if (Data.Length > 2 && Data[2] is TaskDelegate) {
        this.tDelegate = (TaskDelegate)Data[2];
      }

      //Delegate param
      if (Data.Length > 3) {
        this.dParam = Data[3];
      }

      DialogResult dRes = DialogResult.None;

      // The dialog centers on the owner only when the owner has a real window handle; otherwise it
      // stays screen-centered.
      if (oWner != null && oWner.Handle != IntPtr.Zero) {
        this.StartPosition = FormStartPosition.CenterParent;
        dRes = this.ShowDialog(oWner);
      }
      else {
        dRes = this.ShowDialog();
      }
      
      // Pairs the form's DialogResult with the task's return value. The value is null if the task
      // failed, never ran, or the user aborted first.
      return new DialogResultExt<object>(dRes, this.dResult);

    }
    #endregion
  }
}
