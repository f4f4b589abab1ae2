/*
 * A LinkLabel that makes only the first occurrence of a fixed code inside its text clickable.
 * Every text change recomputes the link area.
 */
using System;
using System.Windows.Forms;

namespace Leaf.Controls.Utils
{
    public class LinkLabelHotErrors: LinkLabel
    {
        /// <summary>
        /// Matched with an ordinal-free IndexOf, so only this exact digit sequence counts.
        /// </summary>
        const string ERROR = "10060";
        ToolTip toolTip;
        System.ComponentModel.IContainer components = new System.ComponentModel.Container();

        public LinkLabelHotErrors()
        {
            this.LinkArea = new LinkArea(0,0);
            // The tooltip belongs to the components container and starts with empty text.
            this.toolTip = new ToolTip(components);
            this.toolTip.InitialDelay = 300;
            this.toolTip.ReshowDelay = 0;
            this.toolTip.SetToolTip(this, "");
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            // For the text "Error 10060: timeout", IndexOf returns 6, so the link covers
            // characters 6 to 10 (length 5).
            int index = this.Text.IndexOf(ERROR);
            if(index != -1)
            {
                this.LinkArea = new LinkArea(index, ERROR.Length);
            }
            else
            {
                // An empty link area leaves the label as plain text when the code is absent.
                this.LinkArea = new LinkArea(0,0);
            }
        }
    }
}
