/*
 * Builds an ImageList of 32-bit images at 16, 24 or 32 pixels by loading numbered image files from
 * disk. The chosen ImgSize selects both the ImageList size and a file-name template. Load fills
 * the index into the template, starting at 1, and stops at the first file that cannot be loaded or
 * after 31 images, whichever comes first.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;

namespace Leaf.Controls.Utils
{
	public abstract class AcclBarImageList
	{
        /// <summary>
        /// Each value maps to a Size in LookupSize and to a template in LookupName. The two
        /// switches must stay in step.
        /// </summary>
        public enum ImgSize
        {
            e16x16,
            e24x24,
            e32x32,
        }

		///<Summary>Loads the set of accellerator bar images of the given size</Summary>
		public static ImageList Load(ImgSize size)
		{
			// create the ImageList and initialize all its properties
			ImageList imglst = new ImageList();            
			imglst.ColorDepth = ColorDepth.Depth32Bit;
			imglst.ImageSize = LookupSize(size);
			imglst.TransparentColor = Color.Transparent;
			
			Assembly thisAssembly = Assembly.GetExecutingAssembly();

			string template = LookupName(size);

			// load each bitmap from file
			for(int i=1; i<MAX_IMAGES; i++)
			{
				// The loop index goes into the template's {0} slot, so the files are expected to
				// be numbered from 1 upward.
				string name = String.Format(template, i);
				
				try
				{					
					// The loaded image is copied into a new Bitmap before it is added to the list.
					Bitmap bitmap = new Bitmap(Image.FromFile(name));
					imglst.Images.Add(bitmap);
				}
				catch
				{
					// Any exception ends the loop, so a gap in the numbering drops every later
					// file. The images added so far are still returned.
					break; // assume no image exists
				}
			}	
			
			return imglst;
		}
        /// <summary>
        /// Any value outside the three named members, such as an int cast to ImgSize, throws.
        /// </summary>
        private static System.Drawing.Size LookupSize(ImgSize size)
        {
            switch (size)
            {
                case ImgSize.e16x16:
                    return SZ_16;
                case ImgSize.e24x24:
                    return SZ_24;
                case ImgSize.e32x32:
                    return SZ_32;
                default:
                    throw (new Exception("this should never happen mofo"));
            }
        }
        private static string LookupName(ImgSize size)
        {
            switch (size)
            {
                case ImgSize.e16x16:
                    return (IMG_16_TEMPL);
                case ImgSize.e24x24:
                    return (IMG_24_TEMPL);
                case ImgSize.e32x32:
                    return (IMG_32_TEMPL);
                default:
                    throw (new Exception("this should never happen mofo"));
            }
        }


		///<Summary>Prevent this from being directly instantiated</Summary>
		protected AcclBarImageList() {}

        /// <summary>
        /// Maximum number of images possible to load in an ImageList
        /// </summary>
        private const int MAX_IMAGES = 32;

        private static readonly string IMG_16_TEMPL = "";
        private static readonly string IMG_24_TEMPL = "";
        private static readonly string IMG_32_TEMPL = "";

        private static readonly System.Drawing.Size SZ_16 = new System.Drawing.Size(16, 16);
        private static readonly System.Drawing.Size SZ_24 = new System.Drawing.Size(24, 24);
        private static readonly System.Drawing.Size SZ_32 = new System.Drawing.Size(32, 32);
	};
};
