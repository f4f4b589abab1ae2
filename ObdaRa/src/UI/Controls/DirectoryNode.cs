using System.Windows.Forms;

namespace ObdaRa.UI.Controls
{
    /// <summary>
    ///                         This is the directory node class 
    /// </summary>
    public class DirectoryNode : TreeNode 
    {		
	    /// <summary>
	    /// Set once the children's own subfolders are loaded; BeforeExpand then skips loading.
	    /// </summary>
	    public bool SubDirectoriesAdded;
        
        public DirectoryNode(string text, int unselected, int selected) : base(text, unselected, selected)
        {
           
        }
    }
}
