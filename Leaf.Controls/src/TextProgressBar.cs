/*
 * Imitates a progress bar with a label that cycles through a list of strings on a 300 ms WinForms
 * timer. AppendText fills the list, and the first string also becomes the start text shown at
 * once. Start enables the timer; each tick shows the next string and wraps at the end. Stop resets
 * the position and shows the start text again. Font changes on the panel are copied to the label.
 */
namespace Leaf.Controls
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Windows.Forms;
  using Leaf.Controls.Utils;

  /// <summary>
  /// Clase para simular una barra de progreso con texto dinámico
  /// </summary>
  public class TextProgressBar : System.Windows.Forms.Panel
  {
    private System.Windows.Forms.Timer flashTimer;
    private int tickIndex;
    private List<string> textList = new List<string>();
    /// <summary>
    /// The first appended string, restored by Stop.
    /// </summary>
    private string startext = string.Empty;
    private bool running;
    private OptimizedLabel lbl;

    public TextProgressBar() {
      this.Initialize();
    }

    /// <summary>
    /// The finalizer passes false, so the timer is left alone on that path.
    /// </summary>
    ~TextProgressBar() {
      this.Dispose(false);
    }

    protected override void Dispose( bool disposing ) {
      if (disposing && this.flashTimer != null) {
        this.flashTimer.Stop();
        this.flashTimer.Dispose();
      }
      base.Dispose( disposing );
    }

    private void Initialize() {

      this.SuspendLayout();
      lbl = new OptimizedLabel();
      this.Name = "TextProgressBar";
      this.Size = new System.Drawing.Size(100, 30);
      this.TabStop = false;
      this.BackColor = Color.Transparent;
      this.BorderStyle = BorderStyle.None;


      this.FontChanged += new EventHandler(fontchanged);

      //Label
      lbl.FlatStyle = FlatStyle.System;
      lbl.Name = "bar";
      lbl.TabStop = false;
      lbl.BorderStyle = BorderStyle.None;
      lbl.Dock = DockStyle.Fill;
      lbl.BackColor = Color.White;
      this.Controls.Add(lbl);

      this.flashTimer = new Timer();
      this.flashTimer.Interval = 300;
      this.flashTimer.Tick += new EventHandler(this.flashTimer_Tick);

      this.tickIndex = 0;
      this.SetStyle(ControlStyles.ResizeRedraw |
        ControlStyles.StandardClick |
        ControlStyles.UserMouse |
        ControlStyles.StandardDoubleClick |
        ControlStyles.AllPaintingInWmPaint |
        ControlStyles.OptimizedDoubleBuffer, true);
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Agrega text para simular barra de progreso de windows
    /// </summary>
    /// <param name="bar"></param>
    public void AppendText(string bar) {
      if (bar == null)
        throw new ArgumentNullException("bar", "You must specify a valid StatusBarText object");

      this.textList.Add(bar);

      // Only the first string becomes the start text, since later calls find the label already
      // filled.
      if (lbl.Text == String.Empty) {
        lbl.Text = (this.startext = bar);
      }
    }

    public void AppendText(string[] bars) {

      // Each element goes through the single-string overload, so a null element throws there and
      // the elements before it stay in the list.
      foreach (string bar in bars) {
        this.AppendText(bar);
      }
    }

    public bool Running {
      get {
        return this.running;
      }
    }

    public void Start() {
      this.flashTimer.Enabled = true;
      this.running = true;
    }

    public void Stop() {
      this.flashTimer.Enabled = false;
      // Resetting the index makes the next Start begin again from the first string.
      this.tickIndex = 0;
      this.EnableText(startext);
      this.running = false;
    }

    /// <summary>
    /// At least one string must be appended before Start, or textList[0] throws. With three
    /// strings, ticks show indexes 0, 1 and 2. The fourth tick finds tickIndex equal to Count and
    /// wraps back to 0.
    /// </summary>
    private void flashTimer_Tick(object sender, EventArgs e)
    {
      if (tickIndex == this.textList.Count)
        tickIndex = 0;

      this.EnableText(textList[tickIndex]);

      this.tickIndex++;
    }

    private void EnableText(string text) {
      lbl.Text = text;
    }

    private void fontchanged(object sender, EventArgs args) {

      // The handler is attached only to this panel's FontChanged, so the sender is always this
      // instance.
      TextProgressBar txt = (TextProgressBar)sender;

      lbl.Font = txt.Font;

    }

  }
}
