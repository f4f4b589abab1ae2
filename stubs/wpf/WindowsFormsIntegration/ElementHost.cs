// Stand-in for WPF's WindowsFormsIntegration ElementHost: a WinForms control that holds a WPF
// element. The element is kept but not drawn; the host shows its back color.
using System.Windows;

namespace System.Windows.Forms.Integration
{
    public class ElementHost : Control
    {
        public UIElement Child { get; set; }
    }
}
