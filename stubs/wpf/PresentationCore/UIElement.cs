// Stand-in for WPF's PresentationCore: UIElement, routed events and keyboard focus. Nothing is drawn
// or shown, so no element is ever visible; handlers added for a routed event are kept per element
// and run when the element raises that event.
using System;
using System.Collections.Generic;

namespace System.Windows
{
    public interface IInputElement
    {
    }

    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }

    public sealed class RoutedEvent
    {
        internal RoutedEvent()
        {
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement : DependencyObject, IInputElement
    {
        private Dictionary<RoutedEvent, Delegate> handlers = new Dictionary<RoutedEvent, Delegate>();

        public bool IsEnabled { get; set; } = true;

        public Visibility Visibility { get; set; }

        public bool IsVisible
        {
            get { return false; }
        }

        public void AddHandler(RoutedEvent routedEvent, Delegate handler)
        {
            Delegate current;
            handlers.TryGetValue(routedEvent, out current);
            handlers[routedEvent] = Delegate.Combine(current, handler);
        }

        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler)
        {
            Delegate current;
            if (handlers.TryGetValue(routedEvent, out current))
            {
                handlers[routedEvent] = Delegate.Remove(current, handler);
            }
        }

        /// <summary>The handlers added for routedEvent, or null.</summary>
        internal Delegate GetHandlers(RoutedEvent routedEvent)
        {
            Delegate current;
            handlers.TryGetValue(routedEvent, out current);
            return current;
        }

        /// <summary>Nothing is shown, so nothing holds the mouse.</summary>
        public void ReleaseMouseCapture()
        {
        }

        public void ReleaseStylusCapture()
        {
        }
    }
}

namespace System.Windows.Input
{
    public static class Keyboard
    {
        private static IInputElement focused;

        public static IInputElement Focus(IInputElement element)
        {
            focused = element;
            return focused;
        }
    }
}
