using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Leaf.Controls.Drawing.BitmapEncoders
{
    /// <summary>
    /// Class responsible for encoding a bitmap image embedded in a Win32
    /// resource file or stream.
    /// </summary>
    /// <remarks>
    /// When used for reading and writing resources, this class requires that
    /// both the image Icon and Mask bitmaps be the same size and have the same
    /// number of colors.
    /// </remarks>
    internal class BMPEncoder : ImageEncoder
    {
        public BMPEncoder()
        {
        }

        public override IconImageFormat IconImageFormat
        {
            get { return IconImageFormat.BMP; }
        }

        public override void Read(Stream stream, Int32 resourceSize)
        {
            // Read the bitmap header and establish the color depth
            mHeader.Read( stream );

            // Read the color palette
            mColors = new RGBQUAD[ColorsInPalette];
            unsafe
            {
                Byte[] buffer = new byte[mColors.Length * sizeof(RGBQUAD)];
                stream.Read(buffer, 0, buffer.Length);

                // The palette array is pinned so its address stays fixed while the raw bytes are
                // copied into the RGBQUAD structs.
                GCHandle h = GCHandle.Alloc(mColors, GCHandleType.Pinned);
                Marshal.Copy(buffer, 0, h.AddrOfPinnedObject(), buffer.Length);
                h.Free();
            }


            // Read the XOR (color) bitmap
            Int32 stride = (Int32) ((mHeader.biWidth * mHeader.biBitCount + 31) & ~31) >> 3;
            // Rows are padded to 32-bit boundaries. For example, 32 px at 4 bpp gives (128+31)&~31
            // = 128 bits, which is 16 bytes. The header height counts the XOR and AND bitmaps
            // together, so it is halved.
            mXOR = new Byte[stride * (mHeader.biHeight / 2)];
            stream.Read( mXOR, 0, mXOR.Length );

            // Read the AND (mask) bitmap
            stride = (Int32)((mHeader.biWidth + 31) & ~31) >> 3;
            // The mask uses 1 bit per pixel, so 32 px wide gives 4 bytes per row.
            mAND = new Byte[stride * (mHeader.biHeight / 2)];
            stream.Read(mAND, 0, mAND.Length);
        }

        /// <summary>
        /// The write order of header, palette, XOR and AND mirrors Read.
        /// </summary>
        public override void Write(Stream stream)
        {
            // Write the header
            mHeader.Write( stream );

            // Write the color palette
            Byte[] colors = new byte[ColorsInPalette * Marshal.SizeOf(typeof(RGBQUAD))];
            unsafe
            {
                GCHandle h = GCHandle.Alloc(mColors, GCHandleType.Pinned);
                Marshal.Copy(h.AddrOfPinnedObject(), colors, 0, colors.Length);
                h.Free();
            }
            stream.Write(colors, 0, colors.Length);

            // Write the XOR (color) bitmap
            stream.Write( mXOR, 0, mXOR.Length );

            // Write the AND (mask) bitmap
            stream.Write(mAND, 0, mAND.Length);
        }
    }
}
