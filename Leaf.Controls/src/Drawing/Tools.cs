using System.Drawing;

namespace Leaf.Controls.Drawing
{
    public static class Tools
    {
        /// <summary>
        /// A copy of the icon at the given size, taken from its nearest image.
        /// </summary>
        public static Icon GetIconNewSize(Icon icon, Size newSize)
        {
            return new Icon(icon, newSize);
        }
    }
}
