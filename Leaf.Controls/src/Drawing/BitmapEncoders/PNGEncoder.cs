using System;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Leaf.Controls.Drawing.BitmapEncoders
{
    /// <summary>
    /// Class responsible for encoding a PNG image embedded in a Windows Vista
    /// resource file or stream.
    /// </summary>
    internal class PNGEncoder: ImageEncoder
    {
        public PNGEncoder()
        {
        }

        public override IconImageFormat IconImageFormat
        {
            get { return IconImageFormat.PNG; }
        }

        public override Int32 ImageSize
        {
            get 
            {
                // The PNG is encoded on every access, using the same call as Write, so the value
                // matches the length Write emits.
                MemoryStream memory = new MemoryStream();
                Icon.ToBitmap().Save(memory, ImageFormat.Png);
                return (Int32)memory.Length;
            }
        }

        public override void Read(Stream stream, Int32 resourceSize)
        {
            // This stinks to read the resource bits into memory, then copy
            // to a second buffer in the Icon stream decoder, just to make it
            // seekable. Also stinks to incur a second decode into a new bitmap.
            Byte[] bits = new byte[resourceSize];
            // The resource bytes are copied into memory so that Bitmap gets a seekable stream.
            stream.Read(bits, 0, bits.Length);

            MemoryStream buffer = new MemoryStream(bits);
            Bitmap png = new Bitmap(buffer);

            IconImage image = new IconImage();
            image.Set(png, null, Color.Transparent);
            // png is disposed after Set has consumed it. CopyFrom then takes over the encoder
            // state from the IconImage.
            png.Dispose();

            CopyFrom(image.Encoder);
        }

        public override void Write(Stream stream)
        {
            // This stinks as well. Wish the .NET Icon class ToBitmap() 
            // method had a parameter to preserve the bit depth.
            MemoryStream memory = new MemoryStream();
            Icon.ToBitmap().Save(memory, ImageFormat.Png);

            // GetBuffer can return a buffer longer than the data, so only memory.Length bytes are
            // written.
            Byte[] bits = memory.GetBuffer();
            stream.Write(bits, 0, (Int32)memory.Length);
        }
    }
}
