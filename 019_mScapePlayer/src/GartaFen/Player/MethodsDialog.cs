/*
 * Lets the user pick one method of a script object from a full-screen tree and hands it back
 * through SelectedMethod with DialogResult.OK. The constructor adds one top-level node per method
 * that TypeUtils.GetMethods returns and stores each MethodInfo in its node's Tag, which the Run
 * menu later reads back. Menu and title texts come from LanguageEngine and are refreshed on every
 * EaselEvents.LanguageChange. The handler is attached in the constructor and detached in Dispose,
 * so the static event no longer references a disposed dialog.
 */
using System;
using System.Text;
using GartaFen.Core.Interfaces;
using System.Reflection;
using System.Windows.Forms;
using GartaFen.Core.Utils;
using GartaFen.Core;

namespace GartaFen.Player
{
    public class MethodsDialog : System.Windows.Forms.Form
    {
        private TreeView _uiTree;
        private MethodInfo _selectedMethod;

        public MethodInfo SelectedMethod
        {
            get { return this._selectedMethod; }
            set { this._selectedMethod = value; }
        }

        private MainMenu mainMenu1;
        private MenuItem _uiMenuRun;
        private MenuItem _uiMenuCancel;
        
        public MethodsDialog(IScriptObject ob)
        {
            InitializeComponent();

            Type type = ob.GetType();
            MethodInfo[] methodInfos = TypeUtils.GetMethods(type, false);
            foreach (MethodInfo methodInfo in methodInfos)
            {
                string label = methodInfo.Name;
                TreeNode node = new TreeNode(label);
                // The Tag carries the MethodInfo itself, so _uiRun_Click recovers the chosen
                // method straight from the selected node with no name lookup.
                node.Tag = methodInfo;
                this._uiTree.Nodes.Add(node);
            }

            this.WindowState = FormWindowState.Maximized;
            
            EaselEvents.LanguageChange += EaselEvents_LanguageChanged;
            // Called once directly so the texts are localized at once, replacing the English
            // defaults set in InitializeComponent, rather than only after the next language
            // change.
            EaselEvents_LanguageChanged();

        }
        
        protected override void Dispose(bool disposing)
        {
            EaselEvents.LanguageChange -= EaselEvents_LanguageChanged;

            base.Dispose(disposing);
        }

        void EaselEvents_LanguageChanged()
        {
            _uiMenuRun.Text = LanguageEngine.GetString("Run");
            _uiMenuCancel.Text = LanguageEngine.GetString("Cancel");
            this.Text = LanguageEngine.GetString("Actions");
            this.Invalidate(this.ClientRectangle);
        }

        private void InitializeComponent()
        {
            this._uiTree = new System.Windows.Forms.TreeView();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this._uiMenuRun = new System.Windows.Forms.MenuItem();
            this._uiMenuCancel = new System.Windows.Forms.MenuItem();

            this.SuspendLayout();
            // 
            // _uiTree
            // 
            this._uiTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiTree.Location = new System.Drawing.Point(0, 0);
            this._uiTree.Name = "_uiTree";
            this._uiTree.Size = new System.Drawing.Size(638, 455);
            this._uiTree.TabIndex = 0;
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this._uiMenuRun);
            this.mainMenu1.MenuItems.Add(this._uiMenuCancel);
            //
            // _uiMenuRun
            //
            this._uiMenuRun.Text = "Run";
            this._uiMenuRun.Click += new EventHandler(_uiRun_Click);
            //
            // _uiMenuCancel
            //
            this._uiMenuCancel.Text = "Cancel";
            this._uiMenuCancel.Click += new EventHandler(_uiExit_Click);
            // 
            // MethodsDialog
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.ControlBox = false;
            this.Controls.Add(this._uiTree);
            this.Menu = this.mainMenu1;
            this.Name = "MethodsDialog";
            this.Text = "Actions";

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Leaves the dialog open with no effect when no node is selected or its Tag is not a
        /// MethodInfo.
        /// </summary>
        private void _uiRun_Click(object sender, EventArgs e)
        {
            TreeNode node = this._uiTree.SelectedNode;
            if (node != null)
            {
                MethodInfo methodInfo = node.Tag as MethodInfo;
                if (methodInfo != null)
                {
                    this.SelectedMethod = methodInfo;
                    // DialogResult is set before Close so a ShowDialog caller reads OK and can
                    // then take SelectedMethod.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
        }

        private void _uiExit_Click(object sender, EventArgs e)
        {
            // Cancel leaves SelectedMethod at its previous value, which is null unless a caller
            // set it.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
