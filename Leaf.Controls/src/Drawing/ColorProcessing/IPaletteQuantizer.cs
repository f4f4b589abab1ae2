/*
 * Declares how to build a color palette for an image, bounded by a maximum color count and bits
 * per pixel.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Leaf.Controls.Drawing.ColorProcessing
{
    /// <exclude/>
    public interface IPaletteQuantizer
    {
        ColorPalette CreatePalette(Bitmap image, int maxColors, int bitsPerPixel);
    }
}
