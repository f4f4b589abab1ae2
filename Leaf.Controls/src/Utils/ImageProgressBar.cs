/*
 * ProgressBarImage pairs an enabled and a disabled bitmap of equal size and disposes both when it
 * is disposed. ImageProgressBar is a panel that lays out one PictureBox per appended image in a
 * row, with a message label underneath. A 300 ms timer visits one image per tick and toggles it
 * between its two bitmaps, cycling through the row. imageList and pboxList are parallel: index n
 * in one matches index n in the other.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace Leaf.Controls.Utils
{
    public class ProgressBarImage : IDisposable
    {
        private Bitmap enabledImage;
        private Bitmap disabledImage;
        /// <summary>
        /// Both bitmaps must be non-null and of equal size. Otherwise the constructor throws, and
        /// no field is set.
        /// </summary>
        public ProgressBarImage(Bitmap enabled, Bitmap disabled)
        {
            if (enabled == null)
                throw (new ArgumentNullException("enabled", "You must supply a valid enabled image"));
            if (disabled == null)
                throw (new ArgumentNullException("disabled", "You must supply a valid disabled image"));
            if (!enabled.Size.Equals(disabled.Size))
                throw (new ArgumentException("Images must be have same dimensions"));

            enabledImage = enabled;
            disabledImage = disabled;
        }
        /// <summary>
        /// The bitmaps are loaded with Image.FromFile, which keeps each file open while its image
        /// is alive.
        /// </summary>
        public ProgressBarImage(string enabled, string disabled)
        {
            if (enabled == null)
                throw (new ArgumentNullException("enabled", "You must supply a valid enabled image name"));
            if (disabled == null)
                throw (new ArgumentNullException("disabled", "You must supply a valid disabled image name"));

            Bitmap enbl = Image.FromFile(enabled) as Bitmap;
            Bitmap dsbl = Image.FromFile(disabled) as Bitmap;
            if (!enbl.Size.Equals(dsbl.Size))
                throw (new ArgumentException("Images must be have same dimensions"));

            enabledImage = enbl;
            disabledImage = dsbl;
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes both bitmaps, so any Bitmap taken from EnabledImage or DisabledImage cannot be
        /// used afterwards.
        /// </summary>
        public void Dispose()
        {
             enabledImage.Dispose();
            disabledImage.Dispose();
        }

        #endregion
        public Bitmap EnabledImage { get { return enabledImage; } }
        public Bitmap DisabledImage { get { return disabledImage; } }
        /// <summary>
        /// Taken from the enabled image. The constructors make sure the disabled image has the same
        /// size.
        /// </summary>
        public Size Size { get { return enabledImage.Size; } }
    };

    //////////////////////////////////////////////////////////////////////////////////////
    public class ImageProgressBar : Panel
    {
        /// <summary>
        /// The horizontal pad goes before each image and once more after the last one. The vertical
        /// pad sits above the row of images.
        /// </summary>
        private const int kHorizontalPad = 30;
        private const int kVerticalPad = 15;

        private ArrayList imageList;
        private ArrayList pboxList;
        private Label lblMessage;
        private Timer flashTimer;
        private int tickIndex;
        private bool running = false;

        public ImageProgressBar()
        {
            Initialize();
        }

        /// <summary>
        /// Only the timer is disposed here. The ProgressBarImage objects passed to AppendImage are
        /// not disposed by the panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && flashTimer != null)
                flashTimer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The 275x100 size and the label placement are only a starting layout. UpdateLayout
        /// replaces both once the first image is appended.
        /// </summary>
        private void Initialize()
        {
            imageList = new ArrayList();
            pboxList = new ArrayList();

            Name = "ImageProgressBar";
            Size = new Size(275, 100);
            TabStop = false;
            BackColor = Color.Transparent;

            lblMessage = new System.Windows.Forms.Label();
            lblMessage.Name = "Message";
            lblMessage.Size = new Size(Width - 10, 23);
            lblMessage.Location = new Point(5, Height - lblMessage.Height - 1);
            lblMessage.Font = new Font("Microsoft Sans Serif", 9, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            lblMessage.TabStop = false;
            lblMessage.Text = "";
            Controls.Add(lblMessage);

            flashTimer = new Timer();
            flashTimer.Interval = 300; // 300 milliseconds
            flashTimer.Tick += new EventHandler(flashTimer_Tick);
            tickIndex = 0;
        }
        public string Message
        {
            get
            {
                return lblMessage.Text;
            }
            set
            {
                lblMessage.Text = value;
            }
        }

        /// <summary>
        /// Every image must match the size of the first one appended. A new PictureBox starts on
        /// the disabled bitmap and is then laid out with the rest.
        /// </summary>
        public void AppendImage(ProgressBarImage image)
        {
            if (image == null)
                throw (new ArgumentNullException("image", "You must specify a valid StatusBarImage object"));
            if (!VerifyImageSize(image.Size))
                throw (new ArgumentException("Image size not consistent with current images", "image"));

            imageList.Add(image);

            PictureBox pbox = new PictureBox();
            pbox.Image = image.DisabledImage;
            pbox.Size = image.Size;
            pbox.BackColor = Color.Transparent;
            pbox.TabStop = false;

            pboxList.Add(pbox);
            Controls.Add(pbox);

            UpdateLayout();
        }

        public bool Running { get { return running; } }

        /// <summary>
        /// tickIndex is not reset here, so Start after Start resumes where the cycle left off. At
        /// least one image must be appended first, because a tick indexes element 0.
        /// </summary>
        public void Start()
        {
            flashTimer.Enabled = true;
            running = true;
        }

        /// <summary>
        /// Resets the cycle and turns every image back to its disabled bitmap, so the next Start
        /// begins from a clean row.
        /// </summary>
        public void Stop()
        {
            flashTimer.Enabled = false;
            Message = "";
            tickIndex = 0;

            for (int n = 0; n < pboxList.Count; n++)
                EnableImage(n, false);
            running = false;
        }

        /// <summary>
        /// Wraps the index at the image count. With 3 images the ticks visit 0, 1, 2, 0, 1, 2 and
        /// so on. The first pass switches each image on and the second switches each one off, so
        /// the row lights up one by one and then goes dark one by one.
        /// </summary>
        private void flashTimer_Tick(Object sender, EventArgs e)
        {
            if (tickIndex == pboxList.Count)
                tickIndex = 0;

            ProgressBarImage pBarImg = imageList[tickIndex] as ProgressBarImage;
            PictureBox pbox = pboxList[tickIndex] as PictureBox;

            // toggle the bitmap everytime the timer ticks
            EnableImage(tickIndex, pbox.Image.Equals(pBarImg.DisabledImage));
            // Refresh repaints right away instead of waiting for the next paint message.
            Refresh();
            tickIndex++;
        }

        private void EnableImage(int index, bool enable)
        {
            ProgressBarImage pBarImg = imageList[index] as ProgressBarImage;
            PictureBox pbox = pboxList[index] as PictureBox;
            pbox.Image = (enable) ? pBarImg.EnabledImage : pBarImg.DisabledImage;
        }

        /// <summary>
        /// The first appended image sets the reference size. An empty list accepts any size.
        /// </summary>
        private bool VerifyImageSize(Size imgSize)
        {
            if (imageList.Count == 0)
                return true;

            return (((ProgressBarImage)imageList[0]).Size.Equals(imgSize));
        }

        /// <summary>
        /// The label spans the width minus both 30-pixel margins and sits on the bottom edge. The
        /// images start at (30, 15) and step right by their width plus 30.
        /// </summary>
        private void UpdateLayout()
        {
            int recWidth = RecommendedWidth();
            int recHeight = RecommendedHeight();
            this.Size = new Size(recWidth, recHeight);
            lblMessage.Size = new Size(recWidth - 60, lblMessage.Height);
            lblMessage.Location = new Point(kHorizontalPad, recHeight - lblMessage.Height);

            int nx = kHorizontalPad;
            int ny = kVerticalPad;

            foreach (PictureBox pbox in pboxList)
            {
                pbox.Location = new Point(nx, ny);
                nx = nx + kHorizontalPad + pbox.Width;
            }

        }

        /// <summary>
        /// For example, 3 images 32 pixels wide give 3*32 + 3*30 + 30 = 216. The height for the
        /// same images with a 23-pixel label is 32 + 15 + 23 = 70.
        /// </summary>
        private int RecommendedWidth()
        {
            if (pboxList.Count == 0)
                return 0;

            int count = pboxList.Count;
            int width = ((PictureBox)pboxList[0]).Size.Width;
            int w = (count * width) + (count * kHorizontalPad) + kHorizontalPad;
            return w;
        }

        private int RecommendedHeight()
        {
            if (pboxList.Count == 0)
                return lblMessage.Height;

            int h = ((PictureBox)pboxList[0]).Size.Height;
            return h + kVerticalPad + lblMessage.Height;
        }
    };
};
