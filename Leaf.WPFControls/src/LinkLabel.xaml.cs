using System.Windows.Controls;

namespace Leaf.WPFControls
{
    /// <summary>
    /// A button drawn as underlined link text. Content holds the text (a string) and Click reports
    /// a click.
    /// </summary>
    public partial class LinkLabel : Button
    {
        public LinkLabel()
        {
            InitializeComponent();
        }
    }
}
