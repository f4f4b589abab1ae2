/*
 * Shows a borderless splash window with a logo and a TextProgressBar. The constructor builds the
 * designer layout, turns on double-buffered painting and loads the logo. When the form loads, the
 * bar is filled with growing "Initializing" lines and started. When it closes, the bar is stopped
 * and hidden.
 */
namespace Leaf.Controls.Utils
{
  using System;
  using System.Drawing;
  using System.Resources;
  using System.Windows.Forms;
  using Leaf.Controls.Utils;
  using NorvaLor;

  public class SplashForm : Form
  {

    #region Init componentes visuales
    private Panel logoContainer;
    private PictureBox pctLogo;
    private TextProgressBar txtPrgBar;
    #endregion

    private System.ComponentModel.IContainer components = null;

    public SplashForm() {

      this.InitializeComponent();

      this.Initialize();

      this.LoadResources();

    }

    /// <summary>
    /// The finalizer passes false, so components is not disposed on that path.
    /// </summary>
    ~SplashForm() {

      // Call Dispose to clean up resources.
      this.Dispose(false);

    }

    protected override void Dispose( bool disposing ) {

      if( disposing ) {
        if( components != null ) {
          components.Dispose();
        }
      }

      base.Dispose( disposing );

    }

    #region Codigo generado por el diseñador de Windows Forms

    /// <summary>
    /// Método necesario para admitir el Diseñador. No se puede modificar
    /// el contenido del método con el editor de código.
    /// </summary>
    private void InitializeComponent() {

      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SplashForm));
      this.logoContainer = new System.Windows.Forms.Panel();
      this.pctLogo = new System.Windows.Forms.PictureBox();
      this.txtPrgBar = new TextProgressBar();
      this.logoContainer.SuspendLayout();
      this.SuspendLayout();
      //
      // logoContainer
      //
      this.logoContainer.BackColor = System.Drawing.Color.White;
      this.logoContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.logoContainer.Controls.Add(this.pctLogo);
      this.logoContainer.Controls.Add(this.txtPrgBar);
      this.logoContainer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
        System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.logoContainer.Location = new System.Drawing.Point(0, 0);
      this.logoContainer.Name = "logoContainer";
      this.logoContainer.Size = new System.Drawing.Size(440, 239);
      this.logoContainer.TabIndex = 0;
      //
      // pctLogo
      //
      this.pctLogo.Location = new System.Drawing.Point(112, 83);
      this.pctLogo.Name = "pctLogo";
      this.pctLogo.Size = new System.Drawing.Size(214, 41);
      this.pctLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      this.pctLogo.TabIndex = 0;
      this.pctLogo.TabStop = false;
      //
      // txtPrgBar
      //
      this.txtPrgBar.BackColor = Color.Transparent;
      this.txtPrgBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
        System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.txtPrgBar.Location = new System.Drawing.Point(123, 139);
      this.txtPrgBar.Name = "txtPrgBar";
      this.txtPrgBar.Size = new System.Drawing.Size(192, 16);
      this.txtPrgBar.TabIndex = 1;

      //
      // Splash
      //
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.BackColor = System.Drawing.SystemColors.Window;
      this.ClientSize = new System.Drawing.Size(440, 239);
      this.ControlBox = false;
      this.Controls.Add(this.logoContainer);
      this.ForeColor = System.Drawing.SystemColors.WindowText;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SplashForm";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "SplashForm";
      this.Load += new System.EventHandler(this.SplashForm_Load);
      this.Closed += new EventHandler(this.SplashForm_Closed);
      this.logoContainer.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Inicialización de componentes
    /// </summary>
    private void Initialize() {

      this.SuspendLayout();

      // These styles give flicker-free, double-buffered painting that is redrawn on resize.
      this.SetStyle(ControlStyles.ResizeRedraw |
        ControlStyles.StandardClick |
        ControlStyles.UserMouse |
        ControlStyles.StandardDoubleClick |
        ControlStyles.AllPaintingInWmPaint |
        ControlStyles.OptimizedDoubleBuffer, true);

      this.ResumeLayout(false);
    }

    /// <summary>
    /// Cargar imagen del logo.
    /// </summary>
    private void LoadResources() {
      this.pctLogo.Image = NorvaLor.Resources.Logo_Tip;
    }

    /// <summary>
    /// Llenado de datos a TextPrgBar
    /// </summary>
    private void FillingTextPrgBar() {

      // Each line has one more dot than the one before. The bar shows the next line every 300 ms
      // and starts again from the first after the last. The first line also becomes the text that
      // Stop restores.
      txtPrgBar.AppendText(new string[] {"Initializing. . .",
                                                  "Initializing. . . .",
                                                  "Initializing. . . . .",
                                                  "Initializing. . . . . .",
                                                  "Initializing. . . . . . .",
                                                  "Initializing. . . . . . . .",
                                                  "Initializing. . . . . . . . .",
                                                  "Initializing. . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . . . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . . . . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . . . . . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . . . . . . . . . . . . . .",
                                                  "Initializing. . . . . . . . . . . . . . . . . . . . . . . .",}
      );
    }

    /// <summary>
    /// Iniciar progreso de status bar
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SplashForm_Load(object sender, EventArgs e)
    {
      // Filling must come before Start, because a tick with an empty list would fail.
      this.FillingTextPrgBar();
      this.txtPrgBar.Start();
      this.txtPrgBar.Visible = true;
    }

    /// <summary>
    /// Finalizar progreso de status bar 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SplashForm_Closed(object sender, EventArgs e)
    {
      // Stops the timer so it no longer changes the label after the form has closed.
      this.txtPrgBar.Stop();
      this.txtPrgBar.Visible = false;
    }
  }
}
