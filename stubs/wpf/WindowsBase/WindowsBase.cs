// Stand-in for WPF's WindowsBase (DispatcherObject, Dispatcher, DependencyObject, Freezable,
// InternalTypeHelper). Mono's own WindowsBase has no Dispatcher.Invoke(Action), which every WPF
// setter of Leaf.WPFControls calls. Nothing is drawn and no thread owns an element, so Invoke runs
// the action at once on the caller's thread.
using System;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        internal static readonly Dispatcher Instance = new Dispatcher();

        private Dispatcher()
        {
        }

        public void Invoke(Action callback)
        {
            callback();
        }
    }

    public abstract class DispatcherObject
    {
        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Instance; }
        }
    }
}

namespace System.Windows
{
    public class DependencyObject : System.Windows.Threading.DispatcherObject
    {
    }

    public abstract class Freezable : DependencyObject
    {
        /// <summary>Without threads owning elements there is nothing to release.</summary>
        public void Freeze()
        {
        }
    }
}

namespace System.Windows.Markup
{
    /// <summary>Base of the XamlGeneratedNamespace.GeneratedInternalTypeHelper of every XAML assembly.</summary>
    public abstract class InternalTypeHelper
    {
    }
}
