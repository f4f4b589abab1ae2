// Stand-in for WPF's PresentationCore media types: colors, brushes and bitmaps, kept as data and
// never drawn.
using System;
using System.IO;

namespace System.Windows.Media
{
    public struct Color
    {
        internal uint argb;
    }

    public static class Colors
    {
        public static Color Red
        {
            get { return new Color { argb = 0xFFFF0000 }; }
        }

        public static Color White
        {
            get { return new Color { argb = 0xFFFFFFFF }; }
        }
    }

    public enum Stretch
    {
        None = 0
    }

    public enum AlignmentX
    {
        Left = 0
    }

    public enum AlignmentY
    {
        Top = 0
    }

    public abstract class Brush : Freezable
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public abstract class TileBrush : Brush
    {
        public Stretch Stretch { get; set; }

        public AlignmentX AlignmentX { get; set; }

        public AlignmentY AlignmentY { get; set; }
    }

    public sealed class ImageBrush : TileBrush
    {
        public ImageBrush(ImageSource image)
        {
            ImageSource = image;
        }

        public ImageSource ImageSource { get; set; }
    }

    public abstract class ImageSource : Freezable
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption
    {
        OnLoad = 1
    }

    public abstract class BitmapSource : ImageSource
    {
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapCacheOption CacheOption { get; set; }

        public Stream StreamSource { get; set; }

        public void BeginInit()
        {
        }

        /// <summary>OnLoad reads the whole stream now, so the caller may close it.</summary>
        public void EndInit()
        {
            if (CacheOption == BitmapCacheOption.OnLoad)
            {
                MemoryStream copy = new MemoryStream();
                StreamSource.CopyTo(copy);
                StreamSource = copy;
            }
        }
    }
}
