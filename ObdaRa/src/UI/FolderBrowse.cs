#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RallaLix.Model;
using RallaLix.Model.utils;
using NorvaLor;
using ObdaRa.UI.Controls;
using Configuration = RallaLix.Model.utils.Configuration;

#endregion

namespace ObdaRa.UI
{
    /// <summary>
    ///                    This is the Folder Browse class
    /// </summary>
    public class FolderBrowse : Form
    {	
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Enums

        /// <summary>
        /// Matches the value GetDriveType returns for a fixed local disk; removable, network and
        /// optical drives never become roots.
        /// </summary>
        private const int DRIVE_FIXED = 3;

        #endregion

        #region Initial Stuff

        private Label lblTitle;

        private TreeView trvDirectory;

        private Button btnOK;

        private Button btnCancel;

        private Button btnNewFolder;

        private IContainer components;
        private ImageList imglTreeView;
        private TreeNode mySelectedNode;

        public FolderBrowse()
        {
            InitializeComponent();
            InitCustomComponent();
            LoadResources();
            // LoadResources runs before the tree is filled so the image list already holds the
            // icons that node image indexes refer to.
            FillDirectoryTree();
        }

        [System.Runtime.InteropServices.DllImport("KERNEL32", EntryPoint = "GetDriveType",
            CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int GetDriveType(string lpRootPathName);
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support. Do not change 	### the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblTitle = new System.Windows.Forms.Label();
            this.trvDirectory = new System.Windows.Forms.TreeView();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnNewFolder = new System.Windows.Forms.Button();
            this.imglTreeView = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTitle.Location = new System.Drawing.Point(24, 11);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(272, 29);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Select the directory that you want to use as the share.";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // trvDirectory
            // 
            this.trvDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trvDirectory.ImageList = this.imglTreeView;
            this.trvDirectory.Location = new System.Drawing.Point(16, 59);
            this.trvDirectory.Name = "trvDirectory";
            this.trvDirectory.Size = new System.Drawing.Size(280, 147);
            this.trvDirectory.TabIndex = 1;
            this.trvDirectory.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.directoryTree_BeforeExpand);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(160, 222);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(62, 20);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(232, 222);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(62, 20);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnNewFolder
            // 
            this.btnNewFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnNewFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnNewFolder.Location = new System.Drawing.Point(16, 222);
            this.btnNewFolder.Name = "btnNewFolder";
            this.btnNewFolder.Size = new System.Drawing.Size(104, 20);
            this.btnNewFolder.TabIndex = 4;
            this.btnNewFolder.Text = "Make New Folder";
            this.btnNewFolder.Visible = false;
            this.btnNewFolder.Click += new System.EventHandler(this.btnNewFolder_Click);
            // 
            // imglTreeView
            // 
            this.imglTreeView.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imglTreeView.ImageSize = new System.Drawing.Size(16, 16);
            this.imglTreeView.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // FolderBrowse
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(314, 256);
            this.Controls.Add(this.btnNewFolder);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.trvDirectory);
            this.Controls.Add(this.lblTitle);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(320, 288);
            this.Name = "FolderBrowse";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Browse For Folder";
            this.ResumeLayout(false);

        }

        #endregion

        #region Load Resources

        private void InitCustomComponent()
        {
            // An empty MaximumSize removes any upper limit, so the dialog can grow freely while
            // MinimumSize still applies.
            MaximumSize = Size.Empty;
        }

        /// <summary>
        ///                Gets or sets whether the Make New Folder button is shown.
        /// </summary>
        public bool ShowNewFolderButton
        {
            set { btnNewFolder.Visible = value;}
            get { return btnNewFolder.Visible; }
        }

        /// <summary>
        /// This method is used to return the selected path of the 
        /// Click event for the Folder Browse Form
        /// </summary>
        /// <value>The selected path.</value>
        public string SelectedPath
        {
            get 
            {
                // mySelectedNode is null after Cancel, before OK, or when OK is pressed with
                // nothing selected; reading this then throws.
                return mySelectedNode.FullPath;
            }
        }

        #endregion

        #region Property & Methode

        /// <summary>
        ///                This method is used to return the selected path of the 
        ///                Click event for the Folder Browse Form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // The button's DialogResult closes the form after this handler runs, so the selection
            // is captured just before closing.
            mySelectedNode = trvDirectory.SelectedNode;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            mySelectedNode = null;
        }

        private void btnNewFolder_Click(object sender, EventArgs e)
        {
        }

        private void LoadResources()
        {
            Icon icon = Resources.logged;
            if (icon == null)
            {
                // Returning here leaves the image list empty, so tree nodes show no icons.
                return;
            }
            Icon = icon;

           
            // The order of these adds fixes the indexes: the first icon is 0 (drive roots), the
            // second 1 (unselected folder), the third 2 (selected folder).
            icon = Configuration.Instance.GetSystemIcon(8, false);
            imglTreeView.Images.Add(icon);

            icon = Configuration.Instance.GetSystemIcon(3, false);
            imglTreeView.Images.Add(icon);
            icon = Configuration.Instance.GetSystemIcon(4, false);
            imglTreeView.Images.Add(icon);
        }

        private void AddDirectories(TreeNode node)
        {
            try
            {
                var di = new System.IO.DirectoryInfo(GetPathFromNode(node));
                // Equals compares the whole attribute set, so only folders that are exactly
                // Hidden, System and Directory are skipped; one extra flag such as ReadOnly lets
                // the folder through.
                if (di.Attributes.Equals(
                        System.IO.FileAttributes.Hidden | System.IO.FileAttributes.System |
                        System.IO.FileAttributes.Directory))
                    return;
                foreach (System.IO.DirectoryInfo diChild in di.GetDirectories())
                {
                    // must be directories
                    string name = diChild.Name;
                    if (name.Equals(".") || name.Equals(".."))
                        continue;
                    // Only the name is stored; the full path is rebuilt from the node's ancestors
                    // when needed.
                    node.Nodes.Add(new DirectoryNode(name, 1, 2));
                }

            }
            catch (Exception)
            {
                // Any failure, such as access denied, is dropped and keeps whatever children were
                // added before it.
                ;
            }
        }

        private void AddSubDirectories(DirectoryNode node)
        {
            // The tree is filled one level ahead, so a folder shows an expand glyph only if it has
            // subfolders.
            for (var i = 0; i < node.Nodes.Count; ++i)
                AddDirectories(node.Nodes[i]);
            // Set after loading, so a second expand does not add the same grandchildren again.
            node.SubDirectoriesAdded = true;
        }

        // This callback function is used analyze each subnode of the clicked parent node.
        private void directoryTree_BeforeExpand(Object source, TreeViewCancelEventArgs e)
        {
            // Every node in this tree must be a DirectoryNode, or this cast throws.
            var dirNode = (DirectoryNode) e.Node;
            if (!dirNode.SubDirectoriesAdded)
                AddSubDirectories(dirNode);
        }

        // This method initializes the TreeView with all the fixed drives.

        private void FillDirectoryTree()
        {
            string[] sDrives = System.IO.Directory.GetLogicalDrives();
            // each fixed drive is a root node of the TreeView
            for (int i = 0; i < sDrives.Length; i++)
            {
                if (GetDriveType(sDrives[i]) == DRIVE_FIXED)
                {
                    var node = new DirectoryNode(sDrives[i], 0, 0);
                    trvDirectory.Nodes.Add(node);
                    AddDirectories(node);
                }
            }
        }

        // This method required a starting node and works its way back up the tree to its
        // root node. Each subNode is left of the full path and the method returns the
        // full path to the startingNode.
        private string GetPathFromNode(TreeNode node)
        {
            // Root text is a drive root, so "C:\" and "Windows" combine to "C:\Windows", then to
            // "C:\Windows\System32".
            if (node.Parent == null)
                return node.Text;
            return System.IO.Path.Combine(GetPathFromNode(node.Parent), node.Text);
        }

        // Used to get a list of all the expanded node paths.
        private int Refresh_GetExpanded(TreeNode Node, string[] ExpandedNodes, int StartIndex)
        {
            // Returns the next free slot, or -1 once the array is full.
            if (StartIndex < ExpandedNodes.Length)
            {
                if (Node.IsExpanded)
                {
                    ExpandedNodes[StartIndex] = Node.Text;
                    StartIndex++;
                    for (var i = 0; i < Node.Nodes.Count; i++)
                        StartIndex = Refresh_GetExpanded(Node.Nodes[i], ExpandedNodes, StartIndex);
                }
                return StartIndex;
            }
            return -1;
        }

        //  Used to expand a node if it is in the expanded nodes list, and then
        //  recursivly expand all of its child nodes as well if they are in the
        // expanded nodes list.
        private void Refresh_Expand(TreeNode Node, string[] ExpandedNodes)
        {
            //  See if the Node that was passed in, is in the list of expanded nodes
            for (var i = ExpandedNodes.Length - 1; i >= 0; i--)
            {
                // Matches on folder name only, so same-named folders at any depth are all
                // expanded.
                if (ExpandedNodes[i] == Node.Text)
                {
                    // Loading first sets SubDirectoriesAdded, so the BeforeExpand handler skips
                    // the load that Expand would trigger.
                    AddSubDirectories((DirectoryNode) Node);
                    Node.Expand();
                    // add children if present
                    for (var n = 0; n < Node.Nodes.Count; n++)
                        Refresh_Expand(Node.Nodes[n], ExpandedNodes);
                    return;
                }
            }
        }

        private void Refresh(TreeNode node)
        {
            if (node.Nodes.Count > 0)
            {
                if (node.IsExpanded)
                {
                    //  This object will hold all the currently expanded nodes.
                    //  We need to save this list so we can rebuild the tree, and
                    //  expand all the nodes that were previously expanded.
                    //  It wouldn't be much of a refresh if we collapsed all the nodes.
                    var ExpandedNodes = new string[node.GetNodeCount(true)];
                    //  This variable is used to track the current index in the ExpandedNodes[] array.
                    //  Since this is the first call to the Refresh_GetExpanded() function, we set it to 0;
                    var LastIndex = Refresh_GetExpanded(node, ExpandedNodes, 0);
                    //  Pare down the list of expanded nodes to the minumum size needed
                    var TempNodes = new string[LastIndex];
                    Array.Copy(ExpandedNodes, 0, TempNodes, 0, LastIndex);
                    // Start the refresh.
                    node.Nodes.Clear();
                    AddDirectories(node);
                    AddSubDirectories((DirectoryNode) node);
                    // Order matters: clear, reload children, load grandchildren, then expand, so
                    // the expand glyphs are right.
                    node.Expand();
                    // add children if present
                    for (var i = 0; i < node.Nodes.Count; i++)
                    {
                        // Only children that have subfolders can have been expanded before.
                        if (node.Nodes[i].Nodes.Count > 0)
                            Refresh_Expand(node.Nodes[i], TempNodes);
                    }
                }
                else
                {
                    node.Nodes.Clear();
                    AddDirectories(node);
                }
            }
            else
            {
                node.Nodes.Clear();
                AddDirectories(node);
            }
        }

        #endregion
    }
}
