using System;
using System.Drawing;
using System.Drawing.Imaging;


namespace Leaf.Controls.Drawing.ColorProcessing
{
    /// <summary>
    /// Represents a class able to take a Bitmap of an arbitrary Pixel 
    /// Format and convert it into a Bitmap of another format.
    /// </summary>
    public interface IColorQuantizer
    {
        /// <summary>
        /// Converts the source Bitmap to a Bitmap of the specified pixel format
        /// </summary>
        /// <param name="source">The source Bitmap</param>
        /// <param name="outputFormat">The desired pixel format</param>
        /// <returns>the re-Quantized bitmap</returns>
        Bitmap Convert(Bitmap source, PixelFormat outputFormat);
    }
}
