// Stand-in for ShapeLibrary, the third-party shape library AboutForm draws its divider lines with
// (no registry serves it). Compiled into Leaf.Controls; only the members AboutForm and ShapeAboutDlg
// call: shapes kept in a container and painted on the form the adapter connects them to.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ShapeLibrary
{
    public abstract class Shape
    {
        public Color Color { get; set; }

        public abstract void Draw(Graphics g);
    }

    public class Line : Shape
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }

        public override void Draw(Graphics g)
        {
            using (Pen pen = new Pen(Color))
                g.DrawLine(pen, StartPoint, EndPoint);
        }
    }

    public class ShapeContainer : Component
    {
        public List<Shape> Shapes { get; } = new List<Shape>();
    }

    public class WindowsFormsAdapter
    {
        public void Connect(Form form, ShapeContainer container)
        {
            form.Paint += (sender, e) =>
            {
                foreach (Shape shape in container.Shapes)
                    shape.Draw(e.Graphics);
            };
        }
    }
}
