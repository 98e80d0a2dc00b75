/*
 * Hosts a set of full-screen views and switches among them from a Tools menu. AddView docks each
 * control into the form and adds a TagMenuItem that carries the control in its Tag. ShowView shows
 * the chosen control, hides the others and lends it the items of the control's own ContextMenu,
 * which ClearViewOptionsMenuItems hands back before the next switch. Hide and Show park and
 * restore the main menu, Back raises OnBack, and language changes relabel the menus from the
 * untranslated names kept in _tagMenuItems.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Player;
using GartaFen.ClientLib;

namespace mScapePlayer
{
	/// <summary>
	/// Summary description for Designer.
	/// </summary>
    public class DebugForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private MenuItem BackMenuButton;
        private MenuItem ToolsMenu;
        private MenuItem _menuViewOptionsSeparator;
        /// <summary>
        /// Untranslated view names in the order AddView added them; index i is matched to the i-th
        /// Tools entry when relabelling.
        /// </summary>
        private ArrayList _tagMenuItems = new ArrayList();
        /// <summary>
        /// Menu items moved out of the current view's ContextMenu into Tools; they have to go back
        /// to that view before another view is shown.
        /// </summary>
        private ArrayList _activeViewOptionsMenuItems = new ArrayList();
        private TagMenuItem mi;
        /// <summary>
        /// The view last shown; null until the first switch or after ClearViews, which lets
        /// OnActivated pick a default.
        /// </summary>
        private Control _currentView;
        /// <summary>
        /// Main menu taken off the form by Hide and put back by Show.
        /// </summary>
        private MainMenu _backUpMenu;


        public DebugForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Created once and reused for every view; a MenuItem whose text is a single hyphen
            // renders as a separator line.
            _menuViewOptionsSeparator = new MenuItem();
            _menuViewOptionsSeparator.Text = "-";

            EaselEvents.LanguageChange += new GartaFen.Core.EaselEvents.LanguageChangeEventHandler(EaselEvents_LanguageChanged);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate on the same instance and method compares equal to the one added,
                // so this detaches the handler and the static event stops holding a reference to
                // the form.
                EaselEvents.LanguageChange -= new GartaFen.Core.EaselEvents.LanguageChangeEventHandler(EaselEvents_LanguageChanged);
                if (components != null)
                { 
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Menu = new System.Windows.Forms.MainMenu();
            this.BackMenuButton = new System.Windows.Forms.MenuItem();
            this.ToolsMenu = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // Menu
            // 
            this.Menu.MenuItems.Add(this.BackMenuButton);
            this.Menu.MenuItems.Add(this.ToolsMenu);
            // 
            // BackMenuButton
            // 
            this.BackMenuButton.Text = LanguageEngine.GetString("Back");
            this.BackMenuButton.Click += new System.EventHandler(this.BackClicked);
            // 
            // ToolsMenu
            // 
            this.ToolsMenu.Text =  LanguageEngine.GetString("Tools");
            // 
            // Designer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "DebugForm";
            this.Text = LanguageEngine.GetString("Designer Tools");
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
        }
        #endregion
        private void EaselEvents_LanguageChanged()
        {
            BackMenuButton.Text = LanguageEngine.GetString("Back");
            ToolsMenu.Text =  LanguageEngine.GetString("Tools");
            // Rewrites only the first _tagMenuItems.Count entries of Tools, taking the name at the
            // same index, so the view entries are expected at the front in the order they were
            // added.
            for (int i = 0; i < _tagMenuItems.Count; i ++)
            {
                ToolsMenu.MenuItems[i].Text = LanguageEngine.GetString(_tagMenuItems[i].ToString());
            }
            this.Invalidate(this.ClientRectangle);
        }
        protected override void OnActivated(EventArgs e)
        {
            // With nothing shown yet, the first TagMenuItem in Tools becomes the view; it is
            // passed as the sender because ShowView reads the control from the sender's Tag.
            if (_currentView == null)
            {
                foreach (object o in ToolsMenu.MenuItems)
                {
                    TagMenuItem mi = o as TagMenuItem;
                    if (mi != null)
                    {
                        this.ShowView(mi, EventArgs.Empty);
                        break;
                    }
                }
            }
            base.OnActivated (e);
        }
        /// <summary>
        /// Hides Form.Show; putting the parked menu back first brings the Back and Tools entries
        /// back with the form.
        /// </summary>
        public void Show()
        {
            if (_backUpMenu != null)
            {
                Menu = _backUpMenu;
            }
            base.Show();
            // The desktop activates no child form: the first view and its options are shown here.
            OnActivated(EventArgs.Empty);
        }

        public void Hide()
        {
            // Only a non-null menu is parked, so two Hide calls in a row do not overwrite the
            // saved menu with null.
            if (Menu != null)
            {
                _backUpMenu = Menu;
            }
            Menu = null;
            base.Hide();
        }

        protected override void OnResize(System.EventArgs e)
        {
            // Each child gets the screen width and the screen height less one menu bar, the same
            // size AddView gives it, whatever the form's own size is.
            foreach (Control c in Controls)
            {
                c.Size = new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height - SystemInformation.MenuHeight);
            }
            base.OnResize(e);
        }

        //The event shown below will fire when the back button has been clicked.
        public event System.EventHandler OnBack;
        private void BackClicked(object sender, System.EventArgs e)
        {
            if (OnBack != null)
            {
                OnBack(this, new System.EventArgs());
            }
        }

        public void AddView(Control view, string name)
        {
            // A null view is ignored; a view already among the controls is moved and resized again
            // but gets no second menu entry.
            if (view != null)
            {
                view.Location = new Point(0, 0);
                view.Size = new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height - SystemInformation.MenuHeight);
                if (!this.Controls.Contains(view))
                {
                    this.Controls.Add(view);
                    // The raw name is kept so EaselEvents_LanguageChanged can translate it again;
                    // the menu shows its current translation.
                    _tagMenuItems.Add(name);
                    mi = new TagMenuItem(LanguageEngine.GetString(name), view);
                    mi.Click += new EventHandler(this.ShowView);
                    ToolsMenu.MenuItems.Add(mi);
                }
            }
        }

        private void ShowView(Object sender, EventArgs e)
        {
            TagMenuItem menuItem = sender as TagMenuItem;
            if (menuItem != null)
            {
                Control control = menuItem.Tag as Control;
                if (control != null)
                {
                    // Returns the previous view's options while _currentView still points at that
                    // view, before it is replaced below.
                    ClearViewOptionsMenuItems();
                    UncheckViewMenuItems();
                    menuItem.Checked = true;
                    control.Show();
                    _currentView = control;

                    if (control.ContextMenu != null)
                    {
                        if (control.ContextMenu.MenuItems.Count > 0)
                        {
                            ToolsMenu.MenuItems.Add(_menuViewOptionsSeparator);
                        }
                        // Always takes index 0 because each Remove shifts the rest down; each item
                        // leaves the ContextMenu before it is added to Tools.
                        while (control.ContextMenu.MenuItems.Count > 0)
                        {
                            MenuItem viewOptionMenuItem = control.ContextMenu.MenuItems[0];
                            control.ContextMenu.MenuItems.Remove(viewOptionMenuItem);
                            ToolsMenu.MenuItems.Add(viewOptionMenuItem);
                            _activeViewOptionsMenuItems.Add(viewOptionMenuItem);
                        }
                    }
                    foreach (Control local in this.Controls)
                    {
                        if (local != control)
                        {
                            local.Hide();
                        }
                    }
                }
            }
            // Runs even when the sender is not a TagMenuItem carrying a control.
            WindowState = FormWindowState.Maximized;
        }

        public void ClearViews()
        {
            // Options go back to the current view's ContextMenu before Tools is emptied, so the
            // view still owns them afterward.
            ClearViewOptionsMenuItems();
            this.ToolsMenu.MenuItems.Clear();
            this._tagMenuItems.Clear();
            this.Controls.Clear();
            _currentView = null;
        }

        private void UncheckViewMenuItems()
        {
            foreach (MenuItem o in ToolsMenu.MenuItems)
            {
                o.Checked = false;
            }
        }

        private void ClearViewOptionsMenuItems()
        {
            if (ToolsMenu.MenuItems.Contains(_menuViewOptionsSeparator))
            {
                ToolsMenu.MenuItems.Remove(_menuViewOptionsSeparator);
            }
            foreach (MenuItem viewOptionMenuItem in _activeViewOptionsMenuItems)
            {
                ToolsMenu.MenuItems.Remove(viewOptionMenuItem);
            }
            if (_currentView != null)
            {
                ContextMenu context = _currentView.ContextMenu;
                if (context != null)
                {
                    foreach (MenuItem viewOptionMenuItem in _activeViewOptionsMenuItems)
                    {
                        context.MenuItems.Add(viewOptionMenuItem);
                    }
                }
            }
            _activeViewOptionsMenuItems.Clear();
        }
    }
}
