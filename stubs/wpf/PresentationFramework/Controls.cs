// Stand-in for WPF's PresentationFramework elements and controls: their state is kept and the
// events that a change of state raises in WPF are raised, but nothing is drawn. A window's
// ShowDialog loads and unloads the window and returns at once.
using System;
using System.Collections;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;

        public object DataContext { get; set; }

        public object ToolTip { get; set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        internal void Raise(RoutedEventHandler handler)
        {
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }
        }

        /// <summary>What showing and closing does to an element that is never drawn.</summary>
        internal void LoadAndUnload()
        {
            Raise(Loaded);
            Raise(Unloaded);
        }
    }

    public class Window : System.Windows.Controls.ContentControl
    {
        public string Title { get; set; } = string.Empty;

        public Window Owner { get; set; }

        /// <summary>Nothing is shown, so the dialog closes as soon as it has loaded, with no result.</summary>
        public bool? ShowDialog()
        {
            LoadAndUnload();
            return false;
        }

        /// <summary>The window is never open, so there is nothing to close.</summary>
        public void Close()
        {
        }

        /// <summary>A window that is not shown cannot become the active one.</summary>
        public bool Activate()
        {
            return false;
        }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }

        public Brush Foreground { get; set; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : ContentControl
    {
    }

    public abstract class Panel : FrameworkElement
    {
        public Brush Background { get; set; }
    }

    public class Grid : Panel
    {
    }

    public class DockPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = string.Empty;

        public Brush Foreground { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }

    public class ItemsControl : Control
    {
        public IEnumerable ItemsSource { get; set; }
    }

    public class TabControl : ItemsControl
    {
    }

    public class TabItem : ContentControl
    {
        public bool IsSelected { get; set; }
    }

    public class Button : ButtonBase
    {
    }

    public class RadioButton : ToggleButton
    {
    }

    public class CheckBox : ToggleButton
    {
    }

    public class TextChangedEventArgs : RoutedEventArgs
    {
        internal TextChangedEventArgs()
        {
        }
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : TextBoxBase
    {
        private string text = string.Empty;

        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    RaiseTextChanged(this);
                }
            }
        }
    }

    /// <summary>The editable box's TextChanged reaches the handlers added on the combo box.</summary>
    public class ComboBox : ItemsControl
    {
        private string text = string.Empty;

        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    TextBoxBase.RaiseTextChanged(this);
                }
            }
        }
    }

    public sealed class PasswordBox : Control
    {
        private string password = string.Empty;

        public event RoutedEventHandler PasswordChanged;

        public string Password
        {
            get { return password; }
            set
            {
                if (password != value)
                {
                    password = value;
                    Raise(PasswordChanged);
                }
            }
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
    }

    public class ToggleButton : ButtonBase
    {
        private bool? isChecked = false;

        public event RoutedEventHandler Checked;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    if (value == true)
                    {
                        Raise(Checked);
                    }
                }
            }
        }
    }

    public abstract class TextBoxBase : Control
    {
        public static readonly RoutedEvent TextChangedEvent = new RoutedEvent();

        public event TextChangedEventHandler TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        internal static void RaiseTextChanged(UIElement element)
        {
            TextChangedEventHandler handler = (TextChangedEventHandler)element.GetHandlers(TextChangedEvent);
            if (handler != null)
            {
                handler(element, new TextChangedEventArgs());
            }
        }
    }
}

namespace System.Windows.Documents
{
    public class Run : DependencyObject
    {
        public string Text { get; set; } = string.Empty;
    }
}
