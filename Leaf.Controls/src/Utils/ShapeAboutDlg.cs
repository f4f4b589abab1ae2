using System.ComponentModel;
using System.Drawing;
using ShapeLibrary;

namespace Leaf.Controls.Utils
{
    /// <summary>
    /// A shape container that draws two horizontal ControlDark separator lines, spanning x 75 to
    /// 344, at y 18 and y 198.
    /// </summary>
    public class ShapeAboutDlg : ShapeContainer 
    {
        private Line lineDown;
        private Line lineUp;

        public ShapeAboutDlg()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.lineDown = new ShapeLibrary.Line();
            this.lineUp = new ShapeLibrary.Line();

            this.lineDown.Color = System.Drawing.SystemColors.ControlDark;
            this.lineDown.EndPoint = new System.Drawing.Point(344, 198);
            this.lineDown.StartPoint = new System.Drawing.Point(75, 198);
            this.lineUp.Color = System.Drawing.SystemColors.ControlDark;
            this.lineUp.EndPoint = new System.Drawing.Point(75, 18);
            this.lineUp.StartPoint = new System.Drawing.Point(344, 18);
            this.Shapes.AddRange(new Shape[] { this.lineDown, this.lineUp });
        }
        #endregion
    }
}
