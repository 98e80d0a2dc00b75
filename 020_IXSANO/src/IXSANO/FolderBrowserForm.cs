using System;
using System.IO;
using System.Windows.Forms;

namespace IXSANO
{
    /// <summary>
    /// The window behind FolderBrowserDialog: a tree of folders, opened at SelectedPath, with an
    /// optional New Folder button.
    /// </summary>
    public class FolderBrowserForm : Form
    {
        private TreeView tvFolders = new TreeView();
        private Button bNewFolder = new Button();
        private Button bOK = new Button();
        private Button bCancel = new Button();
        private string selectedPath = "";

        public FolderBrowserForm()
        {
            Text = "Browse For Folder";
            ClientSize = new System.Drawing.Size(300, 340);
            StartPosition = FormStartPosition.Manual;
            tvFolders.SetBounds(8, 8, 284, 288);
            tvFolders.HideSelection = false;
            tvFolders.BeforeExpand += (s, e) => FillNode(e.Node);
            tvFolders.AfterSelect += (s, e) => selectedPath = (string)e.Node.Tag;
            bNewFolder.SetBounds(8, 306, 90, 26);
            bNewFolder.Text = "New Folder";
            bNewFolder.Click += bNewFolder_Click;
            bOK.SetBounds(136, 306, 75, 26);
            bOK.Text = "OK";
            bOK.DialogResult = DialogResult.OK;
            bCancel.SetBounds(217, 306, 75, 26);
            bCancel.Text = "Cancel";
            bCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = bOK;
            CancelButton = bCancel;
            Controls.AddRange(new Control[] { tvFolders, bNewFolder, bOK, bCancel });
        }

        public string SelectedPath
        {
            get { return selectedPath; }
            set { selectedPath = value ?? ""; }
        }

        public bool ShowNewFolderButton
        {
            get { return bNewFolder.Visible; }
            set { bNewFolder.Visible = value; }
        }

        public void Reset()
        {
            SelectedPath = "";
            ShowNewFolderButton = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            tvFolders.Nodes.Clear();
            foreach (string root in Directory.GetLogicalDrives())
                tvFolders.Nodes.Add(NewNode(root, root));
            // Open the tree down to the current selection, one folder level at a time.
            string path = selectedPath.Length > 0 && Directory.Exists(selectedPath) ? Path.GetFullPath(selectedPath) : "";
            TreeNodeCollection nodes = tvFolders.Nodes;
            TreeNode found = null;
            for (bool more = true; more && path.Length > 0; )
            {
                more = false;
                foreach (TreeNode node in nodes)
                {
                    string nodePath = ((string)node.Tag).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    if ((path + Path.DirectorySeparatorChar).StartsWith(nodePath, StringComparison.OrdinalIgnoreCase))
                    {
                        found = node;
                        FillNode(node);
                        node.Expand();
                        nodes = node.Nodes;
                        more = true;
                        break;
                    }
                }
            }
            tvFolders.SelectedNode = found;
        }

        private static TreeNode NewNode(string text, string path)
        {
            TreeNode node = new TreeNode(text);
            node.Tag = path;
            node.Nodes.Add("");   // placeholder: the folders are read when the node opens
            return node;
        }

        private void FillNode(TreeNode node)
        {
            if (node.Nodes.Count != 1 || node.Nodes[0].Tag != null)
                return;   // already read
            node.Nodes.Clear();
            try
            {
                string[] dirs = Directory.GetDirectories((string)node.Tag);
                Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
                foreach (string dir in dirs)
                    node.Nodes.Add(NewNode(Path.GetFileName(dir), dir));
            }
            catch (Exception)
            {
                // an unreadable folder shows no subfolders
            }
        }

        private void bNewFolder_Click(object sender, EventArgs e)
        {
            TreeNode parent = tvFolders.SelectedNode;
            if (parent == null)
                return;
            string path = Path.Combine((string)parent.Tag, "New Folder");
            for (int i = 2; Directory.Exists(path); i++)
                path = Path.Combine((string)parent.Tag, "New Folder (" + i + ")");
            Directory.CreateDirectory(path);
            parent.Nodes.Clear();
            parent.Nodes.Add("");
            FillNode(parent);
            parent.Expand();
            foreach (TreeNode node in parent.Nodes)
                if ((string)node.Tag == path)
                    tvFolders.SelectedNode = node;
        }
    }
}
