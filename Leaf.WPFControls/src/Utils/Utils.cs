using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Leaf.WPFControls.Utils
{
    public delegate void DalvaViaEventHandler<T>(object sender, T arg);

    public static class Utils
    {
        /// <summary>
        /// Copies the bitmap through a PNG stream. The result is frozen, so a worker thread may make
        /// it and hand it to a window's dispatcher.
        /// </summary>
        public static BitmapSource ToWpfBitmap(Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;

                BitmapImage result = new BitmapImage();
                result.BeginInit();
                // OnLoad reads the whole stream now, before it is disposed.
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.StreamSource = stream;
                result.EndInit();
                result.Freeze();
                return result;
            }
        }
    }
}
