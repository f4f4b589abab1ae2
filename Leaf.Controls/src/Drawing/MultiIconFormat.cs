using Leaf.Controls.Drawing.ColorProcessing;

namespace Leaf.Controls.Drawing
{
    /// <summary>
    /// An enumeration of the various IO formats available for saving
    /// and loading singleIcon libraries.
    /// </summary>
    public enum MultiIconFormat
    {
        /// <summary>
        /// ICO starts at 1, so 0 is no named format and the later members count on from 2.
        /// </summary>
        ICO = 1,
        ICL,
        DLL,
        EXE,
        OCX,
        CPL,
        SRC,
    }
}
