/*
 * Declares a node with display text, font color, an enabled flag and a parent node.
 */
using System.Drawing;

namespace RallaLix.Model
{
    public interface IBaseNode
    {
        bool EnabledNode { get; set; }


        string Text { get; set; }


        IBaseNode Parent { get; set; }


        Color FontColor { get; set; }
    }
}
