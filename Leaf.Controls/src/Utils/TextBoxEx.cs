using System.Windows.Forms;

namespace Leaf.Controls.Utils
{
	/// <summary>
	/// A TextBox that selects all text on Ctrl+A. The key is still passed to the base handling
	/// afterwards.
	/// </summary>
	public class TextBoxEx : TextBox
	{
		protected override bool ProcessDialogKey(Keys keyData)
		{
			
			if(keyData == (Keys.A|Keys.Control))
			{
				this.SelectAll();
			}
			return base.ProcessDialogKey (keyData);
		}
	}
}
