/*
 * Animates a Windows Forms form through the Win32 AnimateWindow call whenever the form loads,
 * changes visibility or closes. The constructor subscribes to the form's Load, VisibleChanged and
 * Closing events. Each handler builds the AnimateWindow flag word by OR-ing the chosen method, a
 * direction and either AW_ACTIVATE to show or AW_HIDE to hide. GetClosingDirection picks the
 * direction used when hiding.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Leaf.Controls
{
    public sealed class FormAnimator
    {
        [DllImport("user32")]
        private static extern bool AnimateWindow(IntPtr hWnd, int dwTime, int dwFlags);

        [Flags]
        public enum AnimationDirection 
        { 
            /// <summary>
            /// Direction values are AnimateWindow direction flags and can be OR-ed, for example
            /// Down | Right for a diagonal roll.
            /// </summary>
            Right = 0x00000001, 
            Left = 0x00000002, 
            Down = 0x00000004, 
            Up = 0x00000008 
        }

        public enum AnimationMethod 
        { 
            /// <summary>
            /// Roll is zero, so it adds no flag and leaves AnimateWindow's default roll effect,
            /// which uses the direction flags.
            /// </summary>
            Roll = 0x00000000, 
            Centre = 0x00000010, 
            Slide = 0x00040000, 
            Blend = 0x00080000 
        }

        private const int AW_HIDE = 0x00010000;
        private const int AW_ACTIVATE = 0x00020000;
        /// <summary>
        /// Duration is in milliseconds, as AnimateWindow takes it.
        /// </summary>
        private const int DEFAULT_DURATION = 250;

        private Form _form;
        private AnimationMethod _method;
        private AnimationDirection _direction;
        /// <summary>
        /// Set to DEFAULT_DURATION by the base constructor and replaced by the overloads that take
        /// a duration.
        /// </summary>
        private int _duration;
        /// <summary>
        /// When true, closing reverses the opening direction, for example Left becomes Right.
        /// </summary>
        private bool _oppositedirection;

        public AnimationMethod Method
        {
            get { return _method; }
            set { _method = value; }
        }

        public AnimationDirection Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        public int Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public Form Form
        {
            get { return _form; }
        }

        /// <summary>
        /// Every other constructor chains here, so each subscribes to the form's events. Without a
        /// direction argument, _direction stays 0 and no direction flag is sent.
        /// </summary>
        public FormAnimator(Form form)
        {
            _form = form;
            _form.Load += new EventHandler(Form_Load);
            _form.VisibleChanged += new EventHandler(Form_VisibleChanged);
            _form.Closing += new CancelEventHandler(Form_Closing);
            _duration = DEFAULT_DURATION;
        }

        public FormAnimator(Form form, AnimationMethod method, int duration) : this(form)
        {
            _method = method;
            _duration = duration;
        }

        public FormAnimator(Form form, AnimationMethod method, AnimationDirection direction, int duration) : this(form, method, duration)
        {
            _direction = direction;
        }

        public FormAnimator(Form form, AnimationMethod method, AnimationDirection direction, int duration, bool oppositedirection) : this(form, method, direction, duration)
        {
            _oppositedirection = oppositedirection;
        }

        public FormAnimator(Form form, AnimationMethod method, int duration, bool oppositedirection) : this(form, method, duration)
        {
            _oppositedirection = oppositedirection;
        }

        private void Form_Load(object sender, EventArgs e) 
        { 
            // The animation is skipped only for a blended MDI child. Roll, slide and centre
            // effects still run for MDI children.
            if (_form.MdiParent == null || _method != AnimationMethod.Blend)
            {
                AnimateWindow(_form.Handle, _duration, AW_ACTIVATE | (int)_method | (int)_direction);
            }
        }

        private void Form_VisibleChanged(object sender, EventArgs e) 
        {
            // Visibility changes are not animated at all for MDI children, whatever the method.
            if (_form.MdiParent == null)
            {
                int flags = (int)_method;
                if (_form.Visible)
                {
                    flags = flags | AW_ACTIVATE | (int)_direction;
                }
                else
                {
                    // Hiding uses the closing direction, so a form that opened downward hides
                    // upward.
                    flags = flags | AW_HIDE | (int)GetClosingDirection();
                }
                AnimateWindow(_form.Handle, _duration, flags);
            }
        }

        private void Form_Closing(object sender, CancelEventArgs e)
        {
            // Skips the animation when another Closing handler has already cancelled the close, so
            // the form does not vanish while staying open.
            if (!e.Cancel)
            {
                if (_form.MdiParent == null || _method != AnimationMethod.Blend)
                {
                    AnimateWindow(_form.Handle, _duration, AW_HIDE | (int)_method | (int)GetClosingDirection());
                }
            }
        }

        private AnimationDirection GetClosingDirection()
        {
            if (_oppositedirection)
            {
                // Only the four single directions are reversed here. A combined value such as Down
                // | Right falls through to the rule below.
                switch (_direction)
                {
                    case AnimationDirection.Down:
                        return AnimationDirection.Up;
                    case AnimationDirection.Up:
                        return AnimationDirection.Down;
                    case AnimationDirection.Right:
                        return AnimationDirection.Left;
                    case AnimationDirection.Left:
                        return AnimationDirection.Right;
                }
            }

            // Without reversal, and for combined directions, Down hides Up and every other value
            // hides Down. For example, Left with oppositedirection false closes Down.
            if (_direction == AnimationDirection.Down)
            {
                return AnimationDirection.Up;
            }

            return AnimationDirection.Down;
        }
    }
}
