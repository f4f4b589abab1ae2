/*
 * Hosts the native Windows progress bar control (the "msctls_progress32" class) inside a Windows
 * Forms Control. Each setting is kept in a field and sent to the window with SendMessage. Changing
 * Marquee, Vertical or Smooth recreates the handle, so CreateParams can apply the style bits.
 * CreateHandle then sends the range, position, step, colours and marquee state again, because a
 * new window starts with native defaults. An optional Forms timer calls StepIt about every 10 ms,
 * and Delay thins those calls out.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Leaf;

namespace Leaf.Controls
{
    public class LeafProgressBar : Control
    {
        #region Attributes
        // Key Windows form message 
        private const string _progressBarClass = "msctls_progress32";
        /// <summary>
        /// Groups the properties under "Behavior" in the designer's property grid.
        /// </summary>
        private const string _behaviorCategory = "Behavior";
        private int _wmUser = 0x400;
        // Key Windows custom message 
        private int _pbmSetRange32 = (0x400 + 6);
        /// <summary>
        /// Progress-bar messages are offsets from WM_USER (0x400). The background colour message
        /// uses a different base.
        /// </summary>
        private int _pbmSetPos = (0x400 + 2);
        private int _pbmSetStep = (0x400 + 4);
        private int _pbmStepIt = (0x400 + 3);
        private int _pbmSetBarColor = (0x400 + 9);
        private int _pbmSetBkColor = (0x2000 + 1);
        private int _pbmSetMarquee = (0x400 + 10);
        // Progress bar Style property flags 
        private int _pbsSmooth = 0x01;
        private int _pbsVertical = 0x04;
        private int _pbsMarquee = 0x08;
        // Default settings 
        private const int _defaultMin = 0;
        private const int _defaultMax = 100;
        private const int _defaultPos = 0;
        private const int _defaultStep = 10;
        private const bool _defaultMarquee = false;
        private const bool _defaultVertical = false;
        private const bool _defaultSmooth = false;
        // Properties 
        private int _min;
        /// <summary>
        /// Maximum starts at 100 and Step at 10, which match the DefaultValue attributes below, so
        /// the designer does not serialize unchanged values.
        /// </summary>
        private int _max = _defaultMax;
        private int _pos;
        private int _step = _defaultStep;
        /// <summary>
        /// Number of skipped StepIt calls between real steps. _count tracks how many have been
        /// skipped so far.
        /// </summary>
        private int _delay;
        private int _count;
        private bool _marquee;
        private bool _vertical;
        private bool _smooth;
        private System.Windows.Forms.Timer _tmr;
        private bool _enableTimer;
        // dll import allows this to work for other controls 
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        #endregion

        #region Constructor&Destructor
        public LeafProgressBar()
        {
            SetStyle(ControlStyles.UserPaint, false);
            base.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            // The parameterless constructor always creates the timer, and the bool overload
            // creates it only when asked.
            InitTimer();
        }
        public LeafProgressBar(bool IsUseTimer)
        {
            SetStyle(ControlStyles.UserPaint, false);
            base.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            if (IsUseTimer)
            {
                InitTimer();
            }
        }
        /// <summary>
        /// Stops the timer and detaches its handler, so no Tick reaches a disposed control.
        /// Removing through a new delegate works because delegates compare equal when target and
        /// method match.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_tmr != null)
            {
                _tmr.Enabled = false;
                _tmr.Tick -= new EventHandler(_tmr_Tick);
            }
            base.Dispose(true);
        }
        #endregion

        #region Properties
        [Category(_behaviorCategory)]
        [DefaultValue(false)]
        public bool EnableTimer 
        {
            get { return _enableTimer; }
            set
            {
                if (_enableTimer != value)
                {
                    // Needs the timer from the constructor, since _tmr is used without a null
                    // check. Enabling the timer also moves the bar back to position 0.
                    _tmr.Enabled = _enableTimer = value;
                    if (value) { SetPos(0); }
                }
            }
        }

        [Category(_behaviorCategory)]
        [DefaultValue(_defaultMin)]
        public int Minimum
        { get { return _min; } set { _min = value; SetRange(_min, _max); } }

        [Category(_behaviorCategory)]
        [DefaultValue(_defaultMax)]
        public int Maximum
        { get { return _max; } set { _max = value; SetRange(_min, _max); } }

        [Category(_behaviorCategory)]
        [DefaultValue(_defaultPos)]
        public int Position
        { get { return _pos; } set { _pos = value; SetPos(_pos); } }

        [Category(_behaviorCategory)]
        [DefaultValue(_defaultStep)]
        public int Step
        { get { return _step; } set { _step = value; SetStep(_step); } }

        [Category(_behaviorCategory)]
        [DefaultValue(_defaultMarquee)]
        public bool Marquee
        { get { return _marquee; } set { _marquee = value; RecreateHandle(); } }


        [Category("Behavior")]
        [DefaultValue(false)]
        public bool Vertical
        { get { return _vertical; } set { _vertical = value; RecreateHandle(); } }

        [Category("Behavior")]
        [DefaultValue(false)]
        public bool Smooth
        { get { return _smooth; } set { _smooth = value; RecreateHandle(); } }

        /// <summary>
        /// Only stored. IsReady reads it on the next StepIt call.
        /// </summary>
        public int Delay
        { get { return _delay; } set { _delay = value; } }
        #endregion

        // Methods

        public void StepIt()
        {
            // really horrible hack to perform a very quick animation 
            // on progress bar. The animation comes from using delay property. 
            if (IsReady())
            {
                // Advances the native bar by its Step. Past the maximum, the native control wraps
                // back to the minimum.
                SendMessage(Handle, _pbmStepIt, 0, 0);
            }
        }

        // override style to apply new settings 
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassName = _progressBarClass;
                if (_marquee)
                {
                    // These are the native PBS_MARQUEE, PBS_VERTICAL and PBS_SMOOTH window styles,
                    // read when the window is created.
                    cp.Style |= _pbsMarquee;
                }
                if (_vertical)
                {
                    cp.Style |= _pbsVertical;
                }
                if (_smooth)
                {
                    cp.Style |= _pbsSmooth;
                }
                return cp;
            }



        }

        protected override void CreateHandle()
        {
            // Runs on first creation and on every RecreateHandle, so this is the one place that
            // must send all the cached state to the window again.
            base.CreateHandle();

            // progress bars do not have a paint event... 
            // reset control properties 
            SetRange(_min, _max);
            SetPos(_pos);
            SetStep(_step);
            SetColors(ForeColor, BackColor);
            if (_marquee)
            {
                // wParam 1 turns on the marquee animation, and lParam 0 keeps the control's
                // default update interval.
                SendMessage(Handle, _pbmSetMarquee, 1, 0);
            }

        }

        // trigger to reset progress bar colors 
        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            SetColors(ForeColor, BackColor);
        }

        // trigger to reset progress bar colors 
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            SetColors(ForeColor, BackColor);
        }
        #region Private Method
        private void SetRange(int min, int max)
        {
            SendMessage(Handle, _pbmSetRange32, min, max);
        }

        private void SetPos(int pos)
        {
            SendMessage(Handle, _pbmSetPos, pos, 0);
        }

        private void SetStep(int step)
        {
            SendMessage(Handle, _pbmSetStep, step, 0);
        }

        private int Color2ColorRef(Color c)
        {
            // Packs the colour into a Win32 COLORREF laid out as 0x00BBGGRR and drops alpha. Red
            // (255,0,0) becomes 0x000000FF.
            return c.B << 16 | c.G << 8 | c.R;
        }

        private void SetColors(Color foreColor, Color backColor)
        {
            // The bar colour goes in lParam, and wParam must be 0 for both colour messages.
            SendMessage(Handle, _pbmSetBarColor, 0, Color2ColorRef(foreColor));
            SendMessage(Handle, _pbmSetBkColor, 0, Color2ColorRef(backColor));
        }
        private bool IsReady()
        {
            // Lets one call in every Delay+1 through. With Delay 2, the first two calls raise
            // _count to 1 and 2, and the third finds it equal, steps and resets it to 0. With
            // Delay 0, every call steps.
            if (_count == _delay)
            {
                _count = 0;
                return true;
            }
            else 
            {
            
                _count++;    
                return false;
            }
        }
        private void InitTimer()
        {   /* the idea is to implement one manageable callback 
                timer for use by the user so that the progress bar is updated. */
            _tmr = new Timer();
            // The step default of 10 doubles as the timer interval in milliseconds. Interval does
            // not follow the Step property.
            _tmr.Interval = _defaultStep;
            _tmr.Tick += new EventHandler(_tmr_Tick);
        }


        private void _tmr_Tick(object sender, EventArgs e)
        {
            // Each tick goes through StepIt, so Delay also throttles timer-driven steps.
            StepIt();
        }	
	#endregion
    }
        
}
