/*
 * Lists every non-null property of the given script object whose type is Handler as one tree node,
 * and shows the selected handler's code in a multiline text box docked under the tree. The
 * constructor builds the controls, stores the object and applies localized captions, which are
 * applied again on each language change until Dispose unsubscribes. On load the tree is filled by
 * reflection. Selecting a node copies its code into the text box. Run stores that node's handler
 * in SelectedHandler and sets an OK result, while Cancel closes with a Cancel result.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using GartaFen.Core.Interfaces;
using GartaFen.Core;
using GartaFen.Core.Utils;
namespace GartaFen.Player
{
	/// <summary>
	/// Summary description for HandlersDialog.
	/// </summary>
	public class HandlersDialog : Form
	{
        private int _lineHeight = Screen.PrimaryScreen.Bounds.Height / 16;

        private System.Windows.Forms.TreeView _uiTree;
        private IScriptObject _scriptObject;
        private TextBox _uiHandler;
        private Handler _selectedHandler;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem _uiMenuRun;
        private System.Windows.Forms.MenuItem _uiMenuCancel;
        /// <summary>
        /// Selected handler.
        /// </summary>
        public Handler SelectedHandler
        {
            // Stays null unless Run succeeds or a caller sets it, so callers should read it only
            // after the dialog returns OK.
            get{return _selectedHandler;}
            set{_selectedHandler = value;}
        }
        public IScriptObject ScriptObject
        {
            get{return _scriptObject;}
        }
        #region Constructor and Destructor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="ob"></param>
		public HandlersDialog(IScriptObject ob)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			_scriptObject = ob;
            this.WindowState = FormWindowState.Maximized;
            // The handler is subscribed and then run once at once so captions are localized before
            // the first show; Dispose can remove it with a fresh delegate because delegates
            // compare equal by target and method.
            EaselEvents.LanguageChange +=new GartaFen.Core.EaselEvents.LanguageChangeEventHandler(EaselEvents_LanguageChanged);
            EaselEvents_LanguageChanged();
        }
        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
        {
            EaselEvents.LanguageChange -=new GartaFen.Core.EaselEvents.LanguageChangeEventHandler(EaselEvents_LanguageChanged);
            base.Dispose(disposing);
        }

        #endregion


        private void EaselEvents_LanguageChanged()
        {
            _uiMenuRun.Text     = LanguageEngine.GetString("Run");
            _uiMenuCancel.Text  = LanguageEngine.GetString("Cancel");
            this.Text = LanguageEngine.GetString("Events");
            this.Invalidate(this.ClientRectangle);
        }
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>

		private void InitializeComponent()
		{
			this._uiTree = new System.Windows.Forms.TreeView();
			this._uiHandler = new System.Windows.Forms.TextBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this._uiMenuRun = new System.Windows.Forms.MenuItem();
			this._uiMenuCancel = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// _uiTree
			// 
			this._uiTree.Dock = DockStyle.Fill;
			this._uiTree.Location = new Point( 0, 0 );
			this._uiTree.Name = "_uiTree";
			this._uiTree.Size = new System.Drawing.Size(638, 455);
			this._uiTree.TabIndex = 2;
			this._uiTree.AfterSelect += new TreeViewEventHandler(_uiTree_AfterSelect);
			// 
			// _uiHandler
			// 
			this._uiHandler.Dock = DockStyle.Bottom;
			this._uiHandler.Location = new System.Drawing.Point(0, 407);
			this._uiHandler.Multiline = true;
			this._uiHandler.Name = "_uiHandler";
			this._uiHandler.ScrollBars = ScrollBars.Vertical;
			this._uiHandler.Size = new System.Drawing.Size(638, 48);
			this._uiHandler.TabIndex = 0;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add( this._uiMenuRun );
			this.mainMenu1.MenuItems.Add( this._uiMenuCancel );
			// 
			// _uiMenuRun
			// 
			this._uiMenuRun.Text = "Run";
			this._uiMenuRun.Click +=new EventHandler(_uiInvoke_Click);
			// 
			// _uiMenuCancel
			// 
			this._uiMenuCancel.Text = "Cancel";
            this._uiMenuCancel.Click += new EventHandler(_uiExit_Click);
			// 
			// HandlersDialog
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(638, 455);
			this.ControlBox = false;
			this.Controls.Add(this._uiHandler);
            this.Controls.Add(this._uiTree);
			this.Menu = mainMenu1;
			this.Name = "HandlersDialog";
			this.Text = "Events";
            this.Load +=new EventHandler(HandlersDialog_Load);
			this.ResumeLayout(false);
		}
		#endregion
        private void HandlersDialog_Load(object sender, System.EventArgs e)
        {
            PropertyInfo[] properties = _scriptObject.GetType().GetProperties();
            foreach(PropertyInfo property in properties)
            {
                // The declared type must be exactly Handler, so a property typed as a subclass of
                // Handler is not listed; each node keeps its handler in Tag, which AfterSelect and
                // Run read back.
                if (property.PropertyType == typeof(Handler))
                {
                    // A null Handler value is skipped so the rest of the list is still shown.
                    Handler hand = (Handler)property.GetValue(_scriptObject, null);
                    if (hand == null)
                        continue;
                    TreeNode node = new TreeNode(hand.Name);
                    node.Tag = hand;
                    _uiTree.Nodes.Add(node);
                }
            }
        }
        private void _uiExit_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult before Close lets a caller that used ShowDialog tell Cancel
            // apart from Run.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        private void _uiInvoke_Click(object sender, System.EventArgs e)
        {
            try
            {
                // With no node selected, SelectedNode is null and the cast throws; the exception
                // is written to the console, DialogResult is left unchanged and the dialog stays
                // open.
                _selectedHandler = (Handler)_uiTree.SelectedNode.Tag;
                // On a form shown with ShowDialog, setting DialogResult alone ends the dialog, so
                // no Close call is needed here.
                this.DialogResult = DialogResult.OK;
            }
            catch(Exception ex)
            {
                Console.Write(ex);
            }
        }

        private void _uiTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                TreeNode node = e.Node;
                if (node!= null)
                {
                    Handler handler = node.Tag as Handler;
                    if (handler != null)
                    {
                        // Nodes whose Tag is not a Handler clear the text box instead of leaving
                        // the previous handler's code visible.
                        _uiHandler.Text = handler.Code;
                    }
                    else
                    {
                        _uiHandler.Text = "";
                    }
                }
            }
            catch(Exception ex)
            {
                string exmessage = ex.Message;
                exmessage = exmessage.Length.ToString();   
            }
        }


    }
}
