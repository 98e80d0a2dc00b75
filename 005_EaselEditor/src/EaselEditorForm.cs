/*
 * Runs the main window of an editor for mediascape scripts, and starts it from the command line
 * with an optional file to open and an optional settings file. The constructor loads the shared
 * config, builds the controls, then wires the script tree, property grid, events window, toolbar,
 * menus and keyboard shortcuts to helper objects and to the static events of EaselEvents,
 * MediascapeManager and Transaction. Form_Load then loads extension modules and their types before
 * it opens either the requested project or the default template. Selection moves from the tree to
 * the property grid and out through EaselEvents. Edits go through transactions into the shared
 * undo system. On close the view settings and config are written back, and closing is cancelled if
 * unloading the script fails.
 */
#region Using directives

using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using GartaFen.EditorLib;
using GartaFen.EditorLib.ColorToolbar;
using GartaFen.EditorLib.Controls;
using GartaFen.EditorLib.UserControls;
using GartaFen.Core;
using EaselEditor.Code;
using EaselEditor.Editor;
using EaselEditor.Forms;
using EaselEditor.ScriptManagement;
using EaselEditor.UserControls;
using GartaFen.Transactions;

using GartaFen.Core.Interfaces;
using Dotnetrix.Controls;
using ControlVault.MenuSuite;
using System.ComponentModel;
using System.Collections.Generic;
using GartaFen.Core.Utils;

using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
#endregion

namespace EaselEditor
{
	/// <summary>
	/// Template mediascape editor
	/// </summary>
	public class EaselEditorForm : System.Windows.Forms.Form
	{
		#region Members
        /// <summary>
        /// Designer container for the image lists, menu painter, tooltip and context menu; Dispose
        /// releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
		/// <summary>
		/// The 2 panels, and the 3 splitters surrounding them
		/// </summary>
		private System.Windows.Forms.Panel _uiLeftPanel;
        /// <summary>
        /// Docked Fill, so it takes whatever width the left panel and the main splitter leave.
        /// </summary>
        private System.Windows.Forms.Panel _uiRightPanel;

        private GartaFen.EditorLib.Controls.ShadedSplitter _uiSplitterProperties;
        private GartaFen.EditorLib.Controls.ShadedSplitter _uiSplitterEvents;
        /// <summary>
        /// Sits between the left and right panels, so dragging it changes _uiLeftPanel.Width, which
        /// is saved on close.
        /// </summary>
        private GartaFen.EditorLib.Controls.ShadedSplitter _uiSplitterMain;
        /// <summary>
        /// Title bar over the events window; the DescriptionUpdated handler rewrites its text.
        /// </summary>
        private GartaFen.EditorLib.Controls.ShadedSplitter _uiSplitterEventsAndMap;

		/// <summary>
		/// The tree view
		/// </summary>
		private EaselEditor.UserControls.EditorScriptView _uiScriptView;
		
		/// <summary>
		/// Maps key combinations to menu handlers; ProcessCmdKey sends every command key through
		/// it.
		/// </summary>
		private readonly KeyboardAccelerator _accelerator = new KeyboardAccelerator();
		/// <summary>
		/// Shared with TransactionListener, so every sent transaction becomes an undo step here; it
		/// is cleared when a script closes.
		/// </summary>
		private readonly UndoSystem _undoSystem = new UndoSystem();
		private readonly EaselEditor.Editor.CopyTo _copyTo = new EaselEditor.Editor.CopyTo();
		private readonly EaselEditor.Editor.RunOn _runOn = new EaselEditor.Editor.RunOn();
		/// <summary>
		/// Recent-files list; its entries come from the editor state in Form_Load, and it fills the
		/// recent mediascapes submenu.
		/// </summary>
		private readonly MRU _mru = new MRU();
		/// <summary>
		/// Static, so every form instance shares one config object and the public ConfigFiles
		/// property reaches it without a form reference.
		/// </summary>
		private static EditorConfigFiles _configFiles = new EditorConfigFiles();
		/// <summary>
		/// Owns the scratch folder for unsaved work; its files are deleted after a save and when a
		/// template closes.
		/// </summary>
		private readonly EaselEditor.Code.TemporaryFilesManager _temporaryFilesManager = new EaselEditor.Code.TemporaryFilesManager();
        private SaveFileDialog _saveFileDialog;
        private System.Windows.Forms.ToolTip _toolTip;
        private TabControlEX _uiTabControl;
        private System.Windows.Forms.Panel _uiEventsPanel;
        private System.Windows.Forms.Panel _uiPanelMapAndEvents;
        private GartaFen.EditorLib.UserControls.OutputWindow _uiOutput;
        private System.Windows.Forms.ImageList _imageList;
        private EaselEditor.Editor.MslFileManagement _mslFileManagement;
        private EaselEditor.Editor.ScriptProblems _scriptProblems;
        private EaselEditor.Editor.ScriptSyntax _scriptSyntax;
        private ScriptObjectManagement _scriptObjectManagement;
        private EaselEditor.Editor.ViewableManager _viewableManager;

        private GartaFen.EditorLib.ColorToolbar.Style _toolbarButtonStyle;
        private ControlVault.MenuSuite.MenuEx _menuExtender;
        private ControlVault.MenuSuite.SkinMenuPainter _skinMenuPainter;
        private System.Windows.Forms.MainMenu _mainMenu;
        private EaselEditor.UserControls.EditorToolbar _uiEditorToolbar;
        private System.Windows.Forms.ImageList _largeImageList;
        private System.Windows.Forms.MenuStrip _menuStrip;
        private System.Windows.Forms.ToolStripMenuItem _menuItemFile;
        private System.Windows.Forms.ToolStripMenuItem _menuItemNew;
        private System.Windows.Forms.ToolStripMenuItem _menuItemOpen;
        private System.Windows.Forms.ToolStripMenuItem _menuItemOpenFromLibrary;
        private System.Windows.Forms.ToolStripMenuItem _menuItemSave;
        private System.Windows.Forms.ToolStripMenuItem _menuItemSaveAs;
        private System.Windows.Forms.ToolStripMenuItem _menuItemSaveToLibrary;
        private System.Windows.Forms.ToolStripSeparator _menuItemSeparator;
        private System.Windows.Forms.ToolStripMenuItem _menuItemSaveForWeb;
        private System.Windows.Forms.ToolStripMenuItem _menuItemSaveToPDA;
        private System.Windows.Forms.ToolStripSeparator _menuItemSeparator2;
        private System.Windows.Forms.ToolStripMenuItem _menuItemConvertMB;
        private System.Windows.Forms.ToolStripSeparator _menuItemSeparator4;
        private System.Windows.Forms.ToolStripMenuItem _menuItemRecentScapes;
        private System.Windows.Forms.ToolStripMenuItem _menuItemExit;
        private System.Windows.Forms.ToolStripMenuItem _menuItemEdit;
        private System.Windows.Forms.ToolStripMenuItem _menuItemUndo;
        private System.Windows.Forms.ToolStripMenuItem _menuItemRedo;
        private System.Windows.Forms.ToolStripSeparator _menuItemSeparator5;
        private System.Windows.Forms.ToolStripMenuItem _menuItemFind;
        private System.Windows.Forms.ToolStripMenuItem _menuItemTools;
        private System.Windows.Forms.ToolStripMenuItem _menuItemEditScapeDescription;
        private System.Windows.Forms.ToolStripMenuItem _menuItemCheckForMissingFiles;
        private System.Windows.Forms.ToolStripMenuItem _menuItemCreateMapLibFromImage;
        private System.Windows.Forms.ToolStripMenuItem _menuItemOpenContentFolder;
        private System.Windows.Forms.ToolStripSeparator _menuItemSeparator6;
        private System.Windows.Forms.ToolStripMenuItem _menuItemShowOutput;
        private System.Windows.Forms.ToolStripMenuItem _menuItemRun;
        private System.Windows.Forms.ToolStripMenuItem _menuItemRunOnThisComputer;
        private System.Windows.Forms.ToolStripMenuItem _menuItemRunOnPDA;
        private System.Windows.Forms.ToolStripMenuItem _menuItemHelp;
        private System.Windows.Forms.ToolStripMenuItem _menuItemOnlineDocs;
        private System.Windows.Forms.ToolStripMenuItem _menuItemLocalHelp;
        private System.Windows.Forms.ToolStripMenuItem _menuItemAbout;
        private System.Windows.Forms.ToolStripMenuItem _menuItemDummy;
        private System.Windows.Forms.ToolStripMenuItem _menuItemForums;
        private EventsWindow _uiEventsWindow;
        private System.Windows.Forms.Panel _uiPropertiesPanel;
        private EditorPropertyGrid _uiProperties;
        private ContextMenuStrip contextMenuStrip1;
        private ContextMenuManager _contextMenuManager;
        private Forms.FindUsagesForm _findUsagesForm;
        private EaselEditor.Forms.EventWizardForm _eventWizardForm;
        private Panel _uiSearchPanelSurround;
        private Panel _uiSearchPanel;
        private SearchScriptComboBox _uiSearch;
        /// <summary>
        /// Last object picked through EaselEvents selection; Delete and Settings act on it rather
        /// than on the tree's current node.
        /// </summary>
        private IScriptObject _selectedObject;
        private ToolStripMenuItem _menuWhatsNew;
        /// <summary>
        /// One engine instance is shared by the mediascape manager, the events window, the syntax
        /// checks and the event wizard's example code.
        /// </summary>
        private PaxScriptingEngine _scriptingEngine;
        private SystemLoader _systemLoader;
        private MediascapeManager _scriptManager;

        /// <summary>
        /// Set to true here and read only in Script_Loaded, where it makes each load run the
        /// required-files check.
        /// </summary>
        private bool _checkRequiredFilesOnScriptLoad = true;
		private StartupOptions _startupOptions;
		/// <summary>
		/// Application name plus assembly version, built once in the constructor and reused by
		/// UpdateTitleBar.
		/// </summary>
		private string _title;
        private Label _uiSearchForObjectLabel;
        private PictureBox _uiSearchImage;
        #endregion

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread for dialogs, drag and
		/// drop and the clipboard.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// The first argument is the file to open and the second is the settings file; any
			// missing one keeps its StartupOptions default.
			StartupOptions options = new StartupOptions();
			if (args.Length > 0)
				options.FileToLoad = args[0];
			if (args.Length > 1)
				options.SettingsFile = args[1];
			Application.Run(new EaselEditorForm(options));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EaselEditorForm"/> class.
		/// </summary>
		/// <param name="options">The options.</param>
		public EaselEditorForm(StartupOptions options)
		{
			// Registered first so that helpers built later in the constructor can find the main
			// form.
			GuiUtils.MainForm = this;

			_startupOptions = options;
			Tracer.Information("Started editor");

			// Visuals
			System.Threading.Thread.CurrentThread.Name = "GUI Thread";
			ColorTheme.Theme = ColorTheme.Themes.Blue;

			Assembly assembly = Assembly.GetExecutingAssembly();
			_title = string.Format("{0} {1}", Properties.Resources.AppName, TypeUtils.GetAssemblyVersionAndType(assembly, true));

			// The config is loaded before InitializeComponent and before the script view reads
			// EditorMode from it further down.
			_configFiles.SettingsFilename = options.SettingsFile;
			_configFiles.Load();

			InitializeComponent();
			
			// A missing embedded icon is logged, and the form keeps its default icon instead of
			// failing to start.
			try
			{
				this.Icon = GuiUtils.LoadEmbeddedIcon("Embedded.Editor_Minimal.ico", assembly);
			}
			catch (Exception)
			{
				Tracer.Error("Can't load Minimal Icon");
			}

			// The icon registry needs both image lists that InitializeComponent has just created,
			// so these lines cannot move above it.
			ProjectIcons.Instance.ImageList = _imageList;
			ProjectIcons.Instance.LargeImageList = _largeImageList;
			ProjectIcons.Instance.LoadEditorLibImages();

			_uiScriptView.ImageList = _imageList;
			_uiScriptView.AddContextMenuItems += new GartaFen.EditorLib.ScriptTreeView.AddContextMenuItemsEventHandler(ContextMenu_Fill);
            _uiScriptView.EditorVersion = _configFiles.EditorSettings.EditorMode;

            _scriptingEngine = new PaxScriptingEngine();
            _scriptManager = new MediascapeManager(this, ToolkitMode.Editor, _scriptingEngine);

            // The handler fires for every item added through a transaction; items that declare
            // extra types register them with the mediascape manager, which must already exist, so
            // this subscription has to come after it is built.
            GartaFen.Transactions.AddRemoveEdit.AddedItem += new GartaFen.Transactions.AddRemoveEdit.AddRemoveEventHandler(
                delegate(IScriptObject item, IScriptCollection parent, int index)
                {
                    if (item is INeedsAdditionalTypes)
                    {
                        _scriptManager.AddAdditionalTypes((INeedsAdditionalTypes)item);
                    }
                });

            _uiEventsWindow.ScriptingEngine = _scriptingEngine;
            _uiEventsWindow.MediascapeManager = _scriptManager;
            _uiEventsWindow.CheckSyntaxPressed += new EventHandler(Menu_CheckSyntax);

            // An empty or null description leaves the title as "Events"; "Intro" gives "Events -
            // Intro".
            _uiEventsWindow.DescriptionUpdated += delegate(string description)
            {
                _uiSplitterEventsAndMap.TitleText = "Events" + (string.IsNullOrEmpty(description) ? "" : " - " + description);
            };

			_menuExtender.ImageList = (ImageList)_uiScriptView.ImageList;
			_uiTabControl.ImageList = ProjectIcons.Instance.ImageList;
            _uiEventsWindow.ImageList = ProjectIcons.Instance.ImageList;

            // The handlers are static events, so the form stays subscribed for the life of the
            // process.
            EaselEvents.OnSelectionChanged += new EaselEvents.ScriptObjectsEventHandler(EaselEvents_ObjectsSelected);
            EaselEvents.OnRefreshObject += new EaselEvents.ScriptObjectEventHandler(EaselEvents_RefreshObject);
            EaselEvents.FatalError += new EaselEvents.FatalErrorEventHandler(EaselEvents_FatalError);
            EaselEvents.OnScriptObjectChildrenChanged += new EaselEvents.ScriptObjectEventHandler(EaselEvents_OnScriptObjectChildrenChanged);
            EaselEvents.OnStartWizard += new EaselEvents.StartWizardEventHandler(EaselEvents_OnStartWizard);

            _scriptManager.BeforeLoadingCompletes += new EventHandler(ScriptManager_BeforeScriptLoadingCompletes);
            MediascapeManager.Loaded += new MediascapeManager.MediascapeEventHandler(Script_Loaded);
            MediascapeManager.Closed += new MediascapeManager.MediascapeEventHandler(Script_Closed);

            _uiTabControl.BackColor = System.Drawing.SystemColors.Control;

            Menu_SetTooltips();
            Accelerator_Setup();

            // Clears scratch folders left behind by earlier runs before this run makes its own.
            _temporaryFilesManager.DeleteOldTemporaryFolders();

            _scriptSyntax = new ScriptSyntax(this, _uiSplitterEventsAndMap);
            _scriptSyntax.ShowError += new ScriptSyntax.ShowErrorEventHandler(_uiEventsWindow.DisplayError);
            _scriptSyntax.CheckAgain += new EventHandler(Menu_CheckSyntax);

            _scriptProblems = new ScriptProblems(this);
            // It gets the template paths, the scratch folder and the mediascape manager; it
            // performs load, save and unload, and reports the modified state through
            // ScriptNeedsSaving.
            _mslFileManagement = new MslFileManagement(_configFiles.EditorSettings.TemplateDirectory, 
					_configFiles.EditorSettings.DefaultTemplatePath,
                    _temporaryFilesManager.TemporaryFolder, 
					_scriptManager,
                    this);
            _mslFileManagement.ScriptNeedsSaving += new Mediascape.ModifiedEventHandler(Script_ScriptNeedsSaving);
            _mslFileManagement.ScriptSaved += new System.EventHandler(Script_Saved);

            _scriptObjectManagement = new ScriptObjectManagement(this);
            _scriptObjectManagement.Proxy = _configFiles.EditorState.Proxy;
            _viewableManager = new ViewableManager(this, _uiTabControl);
            // Double-clicking an object that can be viewed opens a tab for it; other objects are
            // ignored.
            _uiScriptView.ItemDoubleClicked += delegate(IScriptObject ob)
            {
                if (ob is IViewable)
                {
                    _viewableManager.CreateForObject((IViewable)ob);
                }
            };

            // Connects the transaction system to the undo stack, this form and the physical-file
            // handling, so that a transaction sent anywhere is recorded and can be undone.
            TransactionListener.Instance.UndoSystem = _undoSystem;
            TransactionListener.Instance.MainForm = this;
            TransactionListener.Instance.PhysicalFilesManager = new EaselEditor.Editor.PhysicalFilesManager(this);

            Transaction.TransactionFailed += new Transaction.TransactionFailedEventHandler(Transaction_Failed);

            // Context menu actions are routed partly to ScriptObjectManagement and partly to
            // handlers on this form.
            _contextMenuManager = new ContextMenuManager();
            _contextMenuManager.AddItem += new ContextMenuManager.AddItemEventHandler(_scriptObjectManagement.AddNewItem);
            _contextMenuManager.Delete += new ContextMenuManager.ScriptObjectEventHandler(_scriptObjectManagement.DeleteObject);
            _contextMenuManager.FindUses += new ContextMenuManager.StringEventHandler(ContextMenu_FindUses);
            _contextMenuManager.HelpForObject += new ContextMenuManager.TypeEventHandler(_scriptObjectManagement.ShowHelpForObject);
            _contextMenuManager.SortChildren += new ContextMenuManager.ScriptObjectEventHandler(ContextMenu_Sort);
            _contextMenuManager.Rename += new ContextMenuManager.ScriptObjectEventHandler(ContextMenu_Rename);
            _contextMenuManager.ImportFiles += new ContextMenuManager.AddItemEventHandler(_scriptObjectManagement.ImportFiles);
            _contextMenuManager.ReplaceFile += new ContextMenuManager.FileBasedEventHandler(_scriptObjectManagement.ReplaceFile);

            _uiEditorToolbar.ImportFiles += new ContextMenuManager.AddItemEventHandler(_scriptObjectManagement.ImportFiles);
            _uiEditorToolbar.New += new EventHandler(Menu_New);
            _uiEditorToolbar.Open += new EventHandler(Menu_Open);
            _uiEditorToolbar.Save += new EventHandler(Menu_Save);
            _uiEditorToolbar.Undo += new EventHandler(Menu_Undo);
            _uiEditorToolbar.Redo += new EventHandler(Menu_Redo);
            _uiEditorToolbar.Delete += new EventHandler(Menu_Delete);
            _uiEditorToolbar.Settings += new EventHandler(Menu_Settings);
            _uiEditorToolbar.TryOnPC += new EventHandler(Menu_TryOnPC);
            _uiEditorToolbar.TryOnMobileDevice += new EventHandler(Menu_TryOnPDA);
            // Runs after all toolbar events have handlers attached.
            _uiEditorToolbar.Setup();
           
            // Keeps the toolbar's Undo and Redo buttons in step with the stack; the Edit menu
            // reads the same flags when it opens.
            _undoSystem.CanRedoChanged += new EventHandler(UndoSystem_CanRedoChanged);
            _undoSystem.CanUndoChanged += new EventHandler(UndoSystem_CanUndoChanged);
		}

        void UndoSystem_CanUndoChanged(object sender, EventArgs e)
        {
            _uiEditorToolbar.UndoEnabled = _undoSystem.CanUndo;
        }

        void UndoSystem_CanRedoChanged(object sender, EventArgs e)
        {
            _uiEditorToolbar.RedoEnabled = _undoSystem.CanRedo;
        }

        /// <summary>
        /// Shows a transaction that reported failure, e.g. "Sort 'Media' Failed", with the error
        /// message below.
        /// </summary>
        private void Transaction_Failed(string transactionDescription, string errorMessage)
        {
            MessageBoxEx.Show(string.Format("{0} Failed", transactionDescription), errorMessage, MessageBoxEx.Images.Cross, this);
        }

        private void EaselEvents_FatalError(string title, string message)
        {
            MessageBoxEx.Show(title, message, MessageBoxEx.Images.Warning, this);
        }

        /// <summary>
        /// Rebuilds the whole tree from the mediascape root, whichever object changed.
        /// </summary>
        private void EaselEvents_OnScriptObjectChildrenChanged(IScriptObject ob)
        {
            _uiScriptView.RebuildTree(MediascapeManager.Mediascape as IScriptObject);
        }

        /// <summary>
        /// Only the object shown in the grid is refreshed; clearing SelectedObject first makes the
        /// next assignment a change, so the grid reloads the object's values.
        /// </summary>
        private void EaselEvents_RefreshObject(IScriptObject ob)
        {
            if (GetSelectedScriptObject() == ob)
            {
                _uiProperties.SelectedObject = null;
                _uiProperties.SelectedObject = ob;
            }
        }

        /// <summary>
        /// Only the first object of the list drives the tree selection and the Settings button; an
        /// empty list changes nothing.
        /// </summary>
        private void EaselEvents_ObjectsSelected(IScriptObject[] list)
        {
            // Update the trees
            if (list.Length > 0)
            {
                IScriptObject item = list[0];
                TreeNode node = _uiScriptView.FindNode(item);
                if (node != null)
                {
                    _uiScriptView.SelectedNode = node;
                    // The selected object is taken from the node's Tag, so it is the object the
                    // tree holds for that node.
                    _selectedObject = node.Tag as IScriptObject;
                }
                else
                {
                    Tracer.Debug("Can't select the object '{0}'", item);
                }
                
                if (item is ISettingsEditor)
                {
                    _uiEditorToolbar.SettingsEnabled = true;
                }
                else
                {
                    _uiEditorToolbar.SettingsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Opens a tab for each viewable object while loading is still running, before Loaded fires
        /// and the tree is rebuilt.
        /// </summary>
        private void ScriptManager_BeforeScriptLoadingCompletes(object send, System.EventArgs e)
        {
            // Make the viewable panels...
            foreach (IViewable viewable in _scriptManager.ViewableObjects)
            {
                _viewableManager.CreateForObject(viewable);
            }
        }

        /// <summary>
        /// A null or empty name falls back to the default mediascape name; a modified script gets a
        /// trailing star, e.g. "Walk - &lt;title&gt;*".
        /// </summary>
        private void UpdateTitleBar(bool modified, string projectName)
        {
            if (projectName == null || projectName == string.Empty)
            {
                projectName = Properties.Resources.DefaultMediascapeName;
            }

			if (!modified)
			{
				this.Text = string.Format("{0} - {1}", projectName, _title);
			}
			else
			{
				this.Text = string.Format("{0} - {1}*", projectName, _title);
			}
        }

        private void Script_ScriptNeedsSaving(bool modifiedState)
        {
            UpdateTitleBar(modifiedState, MediascapeManager.ScriptName);
        }

        /// <summary>
        /// A saved file goes to the top of the recent list, scratch files are no longer needed, and
        /// the star is dropped from the title.
        /// </summary>
        private void Script_Saved(object sender, System.EventArgs e)
        {
            _mru.AddFilename(MediascapeManager.ScriptFilename);
            _temporaryFilesManager.DeleteFilesInCurrentTemporaryFolder();

            UpdateTitleBar(false, MediascapeManager.ScriptName);
        }
        
		/// <summary>
		/// Clears the events window before the tree is rebuilt and selection moves to the given
		/// object.
		/// </summary>
		private void RebuildProjectTree(IScriptObject selectedObject)
		{
			_uiEventsWindow.Clear();
			_uiScriptView.RebuildTree(selectedObject);
		}

		/// <summary>
		/// Returns null when nothing is selected or the node carries no object in its Tag.
		/// </summary>
		private IScriptObject GetSelectedScriptObject()
		{
			TreeNode selectedNode = _uiScriptView.SelectedNode;
			if (selectedNode == null)
			{
				return null;
			}

			IScriptObject ob = (IScriptObject)selectedNode.Tag;
			if (ob == null)
			{
				return null;
			}
			
			return ob;
		}

        /// <summary>
        /// Called by the script view while it builds a context menu; the manager supplies the items
        /// for that object.
        /// </summary>
        private void ContextMenu_Fill(IScriptObject ob, List<ToolStripItem> items) 
		{
            items.AddRange(_contextMenuManager.GetContextMenuItemsForObject(ob));
		}

		/// <summary>
		/// Starts in-place label editing; LabelEdit is enabled on the tree in the designer code.
		/// </summary>
		private void ContextMenu_Rename(IScriptObject ob)
		{
            TreeNode treeNode = _uiScriptView.FindNode(ob);
            if (treeNode != null)
            {
                treeNode.BeginEdit();
            }
		}

        /// <summary>
        /// A single find form is created on first use and reused afterwards; the search is started
        /// at once with whole-word matching.
        /// </summary>
        private void ContextMenu_FindUses(string text)
        {
            if (_findUsagesForm == null)
            {
                _findUsagesForm = new Forms.FindUsagesForm();
                _findUsagesForm.Owner = this;
            }

            _findUsagesForm.SearchTerm = text;
            _findUsagesForm.MatchWholeWord = true;
            _findUsagesForm.Show();
            _findUsagesForm.StartSearch();
        }

        /// <summary>
        /// Sorts the collection selected in the tree, not the parent argument; the sort is sent as
        /// a transaction, so it can be undone.
        /// </summary>
        private void ContextMenu_Sort(IScriptObject parent)
        {
            IScriptCollection collection = GetSelectedScriptObject() as IScriptCollection;
            if (collection != null)
            {
                Transaction transaction = new Transaction(string.Format("Sort '{0}'", collection.Name));
                transaction.AddEdit(new SortEdit(this, collection));
                transaction.Send();
            }

            RebuildProjectTree(collection);
        }

        /// <summary>
        /// Sorts a collection's children by name; undo puts back the order they had.
        /// </summary>
        private class SortEdit : BaseEdit
        {
            /// <summary>
            /// Used to rebuild the tree after sorting and after undo.
            /// </summary>
            private readonly EaselEditorForm _form;
            /// <summary>
            /// Snapshot of the children order taken when the edit is built, before Execute sorts
            /// them.
            /// </summary>
            private readonly object[] _oldOrder;

            public SortEdit(EaselEditorForm form, IScriptCollection collection)
            {
                _form = form;
                Item = collection;
                // A copy, so sorting the live list later leaves this order untouched.
                _oldOrder = collection.Items.ToArray();
            }

            public override void Execute()
            {
                ((IScriptCollection)Item).Items.Sort(new GartaFen.Editor.EditorUtils.ScriptObjectComparer());
                // The tree must be rebuilt, because the nodes were made from the old order.
                _form.RebuildProjectTree(Item);
            }

            /// <summary>
            /// Writes the snapshot back position by position, so it relies on the collection still
            /// holding the same number of items: [C, A, B] sorted to [A, B, C] returns to [C, A,
            /// B].
            /// </summary>
            public override void Reverse()
            {
                ArrayList items = ((IScriptCollection)Item).Items;
                for (int i = 0; i < _oldOrder.Length; i++)
                    items[i] = _oldOrder[i];
                _form.RebuildProjectTree(Item);
            }

            // The collection stays in the mediascape: nothing to dispose.
            public override void Dispose()
            {
            }

            public override string ToString()
            {
                return string.Format("Sorting {0}", Item.Name);
            }
        }

        #region event handlers

        /// <summary>
        /// Runs after the constructor, so the config and helpers already exist; the wait cursor
        /// covers loading extensions and types as well as the first script.
        /// </summary>
        private void Form_Load(object sender, System.EventArgs e)
        {
            // Show the user that they should wait for the program to load
            Cursor.Current = Cursors.WaitCursor;

            // The MRU object shares the list held in the editor state, so entries it adds are
            // saved with the config.
            _mru.List = _configFiles.EditorState.MruList;
            _mru.MenuItem = _menuItemRecentScapes;
            _mru.MRUItemSelected += new MRU.MRUSelectedEventHandler(MRU_FileSelected);

            ReadViewSettings();

            // Extension modules are loaded before types are gathered from all assemblies, so
            // extension types are known before any script is opened.
            _systemLoader = new SystemLoader();
            _systemLoader.LoadExtensionModules(_configFiles.EditorSettings.ExtensionsDirectory);
            _systemLoader.AddTypesFromAllAssemblies();

            // Script object icons are loaded after the types are known.
            ProjectIcons.Instance.LoadScriptObjectIcons();
            Tracer.Debug("Loaded {0} icons", ProjectIcons.Instance.IconsLoaded);

            // No file argument, or a path that does not exist, opens the default template.
            if (_startupOptions.FileToLoad == "" || !File.Exists(_startupOptions.FileToLoad))
            {
                _mslFileManagement.LoadTemplate(_configFiles.EditorSettings.DefaultTemplatePath);
            }
            else if (!_mslFileManagement.LoadProject(_startupOptions.FileToLoad, false))
            {
                // A file that can't be loaded leaves the editor with the template, as Open does.
                _mslFileManagement.LoadTemplate(_configFiles.EditorSettings.DefaultTemplatePath);
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// View settings and proxy are written and the config saved before unloading; if Unload
        /// returns false, closing is cancelled even though the config was already saved.
        /// </summary>
        private void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WriteViewSettings();
            _configFiles.EditorState.Proxy = _scriptObjectManagement.Proxy;
            _configFiles.Save();

            if (!_mslFileManagement.Unload())
            {
                e.Cancel = true;
            };
        }

        private void Form_Closed(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Shows the chosen node's object in the property grid and announces it through
        /// EaselEvents; a null node selects nothing.
        /// </summary>
        private void Project_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            TreeNode selectedNode = _uiScriptView.SelectedNode;
            IScriptObject item = null;
            if (selectedNode != null)
            {
                item = (IScriptObject)selectedNode.Tag;
            }

			_uiProperties.SelectedObject = item;
            EaselEvents.SelectScriptObjects(item);
        }
        
        /// <summary>
        /// Runs for every loaded script, template or not, but templates are kept out of the recent
        /// list.
        /// </summary>
        private void Script_Loaded(Mediascape scape)
        {
            UpdateTitleBar(false, MediascapeManager.ScriptName);

            if (!MediascapeManager.ScriptIsTemplate)
            {
                _mru.AddFilename(MediascapeManager.ScriptFilename);
            }

            if (_checkRequiredFilesOnScriptLoad)
            {
                _scriptProblems.CheckRequiredFiles(true, MediascapeManager.Mediascape);
            }
            
            RebuildProjectTree(MediascapeManager.Mediascape);
        }

        /// <summary>
        /// The order matters: scratch files of a template go, the selection is cleared, viewer tabs
        /// close, each object is shut down and disposed, and then the undo history is cleared,
        /// because its edits refer to objects of the closed script.
        /// </summary>
        private void Script_Closed(Mediascape scape)
        {
            if (MediascapeManager.ScriptIsTemplate)
            {
                _temporaryFilesManager.DeleteFilesInCurrentTemporaryFolder();
            }

            EaselEvents.SelectScriptObjects();
            _viewableManager.Clear();
            
			// Shutdown* and dereference all the objects in the script
			ScriptWalker walker = new ScriptWalker();
			walker.ItemFound += new ScriptWalker.ItemEventHandler(_scriptObjectManagement.ShutdownAndDispose);
			walker.WalkScript(MediascapeManager.Mediascape);
            _undoSystem.Clear();
        }

        /// <summary>
        /// Each key set is a combination of flags, so Ctrl+S and Ctrl+Shift+S are separate entries;
        /// the function keys run, run on a mobile device, check syntax, and check files.
        /// </summary>
        private void Accelerator_Setup()
        {
			_accelerator.AddAccelerator(Keys.O | Keys.Control, new EventHandler(Menu_Open));
			_accelerator.AddAccelerator(Keys.S | Keys.Control, new EventHandler(Menu_Save));
			_accelerator.AddAccelerator(Keys.S | Keys.Shift | Keys.Control, new EventHandler(Menu_SaveAs));
			_accelerator.AddAccelerator(Keys.Z | Keys.Control, new EventHandler(Menu_Undo));
			_accelerator.AddAccelerator(Keys.Z | Keys.Shift | Keys.Control, new EventHandler(Menu_Redo));
			_accelerator.AddAccelerator(Keys.N | Keys.Control, new EventHandler(Menu_New));
			_accelerator.AddAccelerator(Keys.F | Keys.Control, new EventHandler(Menu_FindUsages));
            _accelerator.AddAccelerator(Keys.F5, new EventHandler(Menu_TryOnPC));
            _accelerator.AddAccelerator(Keys.F6, new EventHandler(Menu_TryOnPDA));
            _accelerator.AddAccelerator(Keys.F7, new EventHandler(Menu_CheckSyntax));
            _accelerator.AddAccelerator(Keys.F8, new EventHandler(Menu_CheckForMissingFiles));
		}

        /// <summary>
        /// The accelerator's result decides whether the key counts as handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			return _accelerator.ProcessCmdKey(ref msg, keyData);
		}
		#endregion

        #region Menu Events
        /// <summary>
        /// Tooltips come from resources, so their text can change without touching the designer
        /// code.
        /// </summary>
        private void Menu_SetTooltips()
        {
            _menuItemCheckForMissingFiles.ToolTipText = Properties.Resources.Tooltip_CheckMissingFiles;
            _menuItemExit.ToolTipText = Properties.Resources.Tooltip_Exit;
            _menuItemFind.ToolTipText = Properties.Resources.Tooltip_Find;   
            _menuItemNew.ToolTipText = Properties.Resources.Tooltip_New;
            _menuItemOpen.ToolTipText = Properties.Resources.Tooltip_Open;
            _menuItemOpenFromLibrary.ToolTipText = Properties.Resources.Tooltip_OpenFromLibrary;
            _menuItemConvertMB.ToolTipText = Properties.Resources.Tooltip_ConvertMB;
            _menuItemSaveForWeb.ToolTipText = Properties.Resources.Tooltip_CopyToMsz;
            _menuItemSaveToLibrary.ToolTipText = Properties.Resources.Tooltip_SaveToLib;
            _menuItemSaveToPDA.ToolTipText = Properties.Resources.Tooltip_CopyToMobileDevice;
            _menuItemRedo.ToolTipText = Properties.Resources.Tooltip_Redo;
            _menuItemUndo.ToolTipText = Properties.Resources.Tooltip_Undo;
            _menuItemRunOnThisComputer.ToolTipText = Properties.Resources.Tooltip_RunOnPC;   
            _menuItemRunOnPDA.ToolTipText = Properties.Resources.Tooltip_RunOnMobileDevice;    
            _menuItemSave.ToolTipText = Properties.Resources.Tooltip_Save;
            _menuItemSaveAs.ToolTipText = Properties.Resources.Tooltip_SaveAs;
			_menuItemEditScapeDescription.ToolTipText = Properties.Resources.Tooltip_ScriptDescription;            
            _menuItemShowOutput.ToolTipText = Properties.Resources.Tooltip_ShowOutput;
            _menuItemLocalHelp.ToolTipText = Properties.Resources.Tooltip_HelpContents;
            _menuItemOpenContentFolder.ToolTipText = Properties.Resources.Tooltip_ExploreContentFolder;
            _menuItemAbout.ToolTipText = Properties.Resources.Tooltip_About;
            _menuItemCreateMapLibFromImage.ToolTipText = Properties.Resources.Tooltip_CreateMapFromImage;
            _menuItemOnlineDocs.ToolTipText = Properties.Resources.Tooltip_WebHelp;
            _menuItemForums.ToolTipText = Properties.Resources.Tooltip_Forums;
		}

		private void Menu_New(object sender, System.EventArgs e)
		{
			_mslFileManagement.LoadTemplate(_configFiles.EditorSettings.DefaultTemplatePath);
		}
		
		private void Menu_Open(object sender, System.EventArgs e)
		{
			_mslFileManagement.Open();
		}
		
		private void Menu_OpenFromLibrary(object sender, System.EventArgs e)
		{
			_mslFileManagement.OpenFromLibrary();
		}
		
		private void Menu_ConvertMB(object sender, System.EventArgs e)
		{
			_mslFileManagement.ConvertMB();
		}

		/// <summary>
		/// Saves only when the syntax check finds no errors or the user chooses "Save Anyway".
		/// </summary>
		private void Menu_Save(object sender, System.EventArgs e)
		{
			if (PerformPreCopyTasks("Cancel", "Save Anyway", "Save"))
			{
				_uiEventsWindow.SaveChanges();
				_mslFileManagement.SaveProject();
			}
		}

		private void Menu_SaveAs(object sender, System.EventArgs e)
		{
            if (PerformPreCopyTasks("Cancel", "Save Anyway", "Save"))
			{
                _uiEventsWindow.SaveChanges();
				_mslFileManagement.SaveProjectAs();
			}
		}

		private void Menu_CopyToLib(object sender, System.EventArgs e)
		{
            if (PerformPreCopyTasks("Cancel", "Save Anyway", "Save to the library folder"))
			{
                _uiEventsWindow.SaveChanges();
				_mslFileManagement.SaveToLibrary();
			}
		}

		private void Menu_ExploreContentFolder(object sender, System.EventArgs e)
		{
			_mslFileManagement.ExploreContentFolder();
		}
		
		/// <summary>
		/// Web packages are saved with debugging off; the mobile copy below turns it on.
		/// </summary>
		private void Menu_CopyToMsz(object sender, System.EventArgs e)
		{
            // Disable debugging on web packages (they won't work on the PDA)
            try
            {
                MediascapeManager.Mediascape.Header.AllowDebugging = false;
            }
            catch (Exception)
            {
                // -- Older mediascapes won't have a MSL_Header and won't require it to play
            }

			// The description editor opens before the syntax check, so it appears even when the
			// copy is later cancelled.
			_mslFileManagement.EditMediascapeDescription();
			if (PerformPreCopyTasks("Cancel Copy", "Copy Anyway", "copy"))
			{
				_copyTo.Zip(MediascapeManager.Mediascape, this);
			}
		}

		private void Menu_CopyToMobileDevice(object sender, System.EventArgs e)
		{
            // Enable debugging on mobile devices
            try
            {
                MediascapeManager.Mediascape.Header.AllowDebugging = true;
            }
            catch (Exception)
            {
                // -- Older mediascapes won't have a MSL_Header and won't require it to play
            }

			if (PerformPreCopyTasks("Cancel Copy", "Copy Anyway", "copy"))
			{
				// A property cannot be passed by ref, so the stored path goes through a local and
				// whatever value the copy leaves in it is written back.
				string autoDeploySetting = _configFiles.EditorState.ActiveSyncPublishPath;
				_copyTo.MobileDevice(MediascapeManager.Mediascape, this, false, ref autoDeploySetting);
				_configFiles.EditorState.ActiveSyncPublishPath = autoDeploySetting;
			}
		}

		/// <summary>
		/// Returns true when the check gives no result, or a result other than Error, or when the
		/// user clicks the accept button (Button1); only the cancel button stops the action.
		/// </summary>
		private bool PerformPreCopyTasks(string cancelButtonText, string acceptButtonText, string actionName)
		{
            // Pending edits in the events window are stored first, so the check covers the code as
            // typed.
            _uiEventsWindow.SaveChanges();
			bool canContinue = true;
            // Lets the window repaint before the check runs and after the dialog closes.
            Application.DoEvents();
			SyntaxChecker.SyntaxResult syntaxResult = _scriptSyntax.CheckSyntax(false, true, _scriptManager, _scriptingEngine);
            if (syntaxResult != null && syntaxResult.Result == ScriptMessage.MessageTypes.Error)
            {
				string result = string.Format("There are errors in the script.\r\nThe mediascape will not work as expected.\r\nDo you still want to {0}?",
					actionName);
				canContinue = MessageBoxQuestion.Show(result, 
					acceptButtonText, 
					cancelButtonText,
					this) == MessageBoxQuestion.ButtonPressed.Button1;
                Application.DoEvents();
            }

			return canContinue;
		}

		private void Menu_ManageExtensions(object sender, System.EventArgs e)
		{
			// The dialog shows the extensions folder and the assemblies already loaded; it is
			// modal and disposed as soon as it closes.
			Forms.ExtensionsForm form = new ExtensionsForm();
			form.ExtensionsFolder = _configFiles.EditorSettings.ExtensionsDirectory;
            form.LoadedExtensions = SystemLoader.ScriptObjectAssemblies;
			form.Owner = this;
			form.ShowDialog();
			form.Dispose();
		}

		/// <summary>
		/// The map tool is expected next to the editor executable; a failed launch shows an error
		/// box instead of throwing.
		/// </summary>
		private void Menu_CreateMapFromImage(object sender, System.EventArgs e)
		{
            try
            {
                // open maplib maker
                System.Diagnostics.Process.Start(Path.Combine(Application.StartupPath, "Maplib Maker.exe"));
            }
            catch (Exception)
            {
                MessageBoxEx.Show("Error", "Can't find the map creation tool - reinstalling should fix this problem", MessageBoxEx.Images.Cross, this);
            }
        }
		
		private void Menu_Exit(object sender, System.EventArgs e)
		{
			this.Close();
		}
		
		/// <summary>
		/// The splitter and the output window are always shown or hidden together.
		/// </summary>
		private void Menu_ShowOutput(object sender, System.EventArgs e)
		{
            // The item checks itself on click (CheckOnClick).
            if (_menuItemShowOutput.Checked)
			{
                _uiSplitterEvents.Visible = true;
				_uiOutput.Visible = true;
			}
			else
			{
				_uiSplitterEvents.Visible = false;
                _uiOutput.Visible = false;
			}
		}

        /// <summary>
        /// Menu, toolbar and Ctrl+Z all land here; the CanUndo check makes the call do nothing when
        /// the stack is empty.
        /// </summary>
        private void Menu_Undo(object sender, System.EventArgs e)
        {
            if (_undoSystem.CanUndo)
            {
				_undoSystem.Undo();
            }
        }

		private void Menu_Redo(object sender, System.EventArgs e)
		{
			if (_undoSystem.CanRedo)
			{
				_undoSystem.Redo();
			}
		}

        /// <summary>
        /// Acts on the object last selected through EaselEvents, not on the tree's node directly.
        /// </summary>
        private void Menu_Delete(object sender, EventArgs e)
        {
            _scriptObjectManagement.DeleteObject(_selectedObject);
        }

        /// <summary>
        /// Only objects that provide a settings editor respond; the toolbar button is enabled on
        /// the same test.
        /// </summary>
        private void Menu_Settings(object sender, EventArgs e)
        {
            if (_selectedObject is ISettingsEditor)
            {
                ((ISettingsEditor)_selectedObject).ShowSettings();
            }
        }

        /// <summary>
        /// Runs each time the Edit menu opens, so the Enabled flags and tooltips follow the stack:
        /// a stack description "Sort 'Media'" gives "Undoes Sort 'Media'", and an empty one shows
        /// the default text.
        /// </summary>
        private void MenuPopup_Edit(object sender, System.EventArgs e)
        {
            _menuItemUndo.Enabled = _undoSystem.CanUndo;
            string undoDescription = _undoSystem.UndoDescription;
            if (undoDescription == string.Empty)
            {
                undoDescription = Properties.Resources.Tooltip_Undo;
            }
            else
            {
                undoDescription = "Undoes " + undoDescription;
            }
            _menuItemUndo.ToolTipText = undoDescription;

            _menuItemRedo.Enabled = _undoSystem.CanRedo;
            string redoDescription = _undoSystem.RedoDescription;
            if (redoDescription == "")
            {
                redoDescription = Properties.Resources.Tooltip_Redo;
            }
            else
            {
                redoDescription = "Redoes " + redoDescription;
            }
            _menuItemRedo.ToolTipText = redoDescription;
        }

        /// <summary>
        /// The content folder item is disabled while a template is loaded.
        /// </summary>
        private void MenuPopup_Tools(object sender, System.EventArgs e)
        {
			_menuItemOpenContentFolder.Enabled = !MediascapeManager.ScriptIsTemplate;
        }

		/// <summary>
		/// False here and true in Script_Loaded are the first argument of the same check.
		/// </summary>
		private void Menu_CheckForMissingFiles(object sender, System.EventArgs e)
		{
			_scriptProblems.CheckRequiredFiles(false, MediascapeManager.Mediascape);
		}

        /// <summary>
        /// Reuses the form from ContextMenu_FindUses when it exists, but starts no search.
        /// </summary>
        private void Menu_FindUsages(object sender, System.EventArgs e)
        {
            if (_findUsagesForm == null)
            {
                _findUsagesForm = new Forms.FindUsagesForm();
                _findUsagesForm.Owner = this;
            }
            _findUsagesForm.Show();
        }

		/// <summary>
		/// Saves pending edits, runs a check that reports its results, then marks the handlers with
		/// errors in the events window.
		/// </summary>
		private void Menu_CheckSyntax(object sender, System.EventArgs e)
		{
            _uiEventsWindow.SaveChanges();
            _scriptSyntax.CheckSyntax(true, true, _scriptManager, _scriptingEngine);
            _uiEventsWindow.ScriptErrorsUpdated(_scriptSyntax.ErrorsInHandlers);
		}

		private void Menu_ScriptDescription( object sender, System.EventArgs e )
		{
			_mslFileManagement.EditMediascapeDescription();
		}

        private void Menu_LocalHelp(object sender, System.EventArgs e)
        {
            EaselEditor.Editor.EaselHelp.ShowHelp(this);
        }

        /// <summary>
        /// A link that cannot be opened is only logged.
        /// </summary>
        private void Menu_WhatsNew(object sender, EventArgs e)
        {
            try
            {
                // open the help
                System.Diagnostics.Process.Start(Properties.Resources.URL_MscapersWhatsNew25);
            }
            catch (System.Exception ex)
            {
                Tracer.Error("Can't open online docs. " + ex.Message);
            }
        }

        private void Menu_WebHelp(object sender, System.EventArgs e)
        {
            try
            {
                // open the help
                System.Diagnostics.Process.Start(Properties.Resources.URL_MscapersHelp);
            }
            catch (System.Exception ex)
            {
                Tracer.Error("Can't open online docs. " + ex.Message);
            }
        }

        private void Menu_Forums(object sender, System.EventArgs e)
        {
            try
            {
                // open the help
                System.Diagnostics.Process.Start(Properties.Resources.URL_MscapersForums);
            }
            catch (System.Exception ex)
            {
                Tracer.Error("Can't open forums. " + ex.Message);
            }
        }

		/// <summary>
		/// Shows the same name and version text as the title bar.
		/// </summary>
		private void Menu_About( object sender, System.EventArgs e )
		{
			GartaFen.EditorLib.UserControls.AboutBox about = new GartaFen.EditorLib.UserControls.AboutBox();
            Assembly assembly = Assembly.GetExecutingAssembly();
			about.CopyrightText = string.Format("{0} {1}", Properties.Resources.AppName, TypeUtils.GetAssemblyVersionAndType(assembly, true));
			about.ShowDialog();
			about.Dispose();
		}

		/// <summary>
		/// When an emulator process with the configured file name is already running, Cancel
		/// (Button2) stops the run and Continue starts another instance.
		/// </summary>
		private void Menu_TryOnPC(object sender, System.EventArgs e)
		{
			if (PerformPreCopyTasks("Cancel Run", "Run Anyway", "run"))
			{
                string pathToEmulator = _configFiles.EditorSettings.EmulatorPath;

				// Check whether the emulator is already running, and if so ask the user what to do
				string exeName = Path.GetFileName(_configFiles.EditorSettings.EmulatorPath);
				if (SystemUtils.IsProcessRunning(exeName))
				{
					if (MessageBoxQuestion.Show("mscape tester is already running.\r\nClick Continue to open a new instance,\r\nor click Cancel, close mscape tester and try again",
						"Continue", "Cancel", this) == MessageBoxQuestion.ButtonPressed.Button2)
					{
						return;
					}
				}

				_runOn.PC(MediascapeManager.Mediascape, pathToEmulator, this, _configFiles.EditorSettings.EmulatorConfigFile);
			}
		}

        private void Menu_TryOnPDA(object sender, System.EventArgs e)
        {
            if (PerformPreCopyTasks("Cancel Run", "Run Anyway", "run"))
            {
				string autoDeploySetting = _configFiles.EditorState.ActiveSyncPublishPath;
				_runOn.MobileDevice(MediascapeManager.Mediascape, ref autoDeploySetting, this, _copyTo);
				_configFiles.EditorState.ActiveSyncPublishPath = autoDeploySetting;
            }
        }

		/// <summary>
		/// On failure the default template is loaded, so the editor is not left without a script,
		/// and false is returned to MRU.
		/// </summary>
		private bool MRU_FileSelected(string filename)
		{
			if (!_mslFileManagement.LoadProject(filename, false))
			{
				// If it fails, load the default template instead
				_mslFileManagement.LoadTemplate(_configFiles.EditorSettings.DefaultTemplatePath);

				return false;
			}

			return true;
		}

		/// <summary>
		/// Stores the left panel width, the events window height and the window state in the editor
		/// state; they reach disk when Form_Closing saves the config.
		/// </summary>
		private void WriteViewSettings()
		{
			// Save the view settings to the XML
		    _configFiles.EditorState.ViewSettings.ScriptViewWidth = _uiLeftPanel.Width;
            _configFiles.EditorState.ViewSettings.EventsViewHeight = _uiEventsWindow.Height;
			_configFiles.EditorState.WindowState.StoreWindowState(this);
		}

		/// <summary>
		/// Stored sizes at or below 100 and 50 pixels are ignored, so an unset value of 0 keeps the
		/// designer sizes of 200 and 180.
		/// </summary>
		private void ReadViewSettings()
		{
			// Change the sizes to those saved in the XML
			int currentValue = _configFiles.EditorState.ViewSettings.ScriptViewWidth;
			if (currentValue > 100)
			{
				_uiLeftPanel.Width = currentValue;
			}

			currentValue = _configFiles.EditorState.ViewSettings.EventsViewHeight;
			if (currentValue > 50)
			{
				_uiEventsWindow.Height = currentValue;
			}

            _configFiles.EditorState.WindowState.RestoreWindowState(this);
		}

        /// <summary>
        /// Handles start wizard messages
        /// </summary>
        /// <param name="mediaItem"></param>
        /// <param name="item"></param>
        private void EaselEvents_OnStartWizard(IScriptObject mediaItem, IScriptObject item)
        {
            // The field is null when no wizard is open; it is set here and reset when the wizard
            // closes or when Start refuses the pair of objects.
            if (_eventWizardForm == null)
            {
                _eventWizardForm = new Forms.EventWizardForm();
                _eventWizardForm.Owner = this;
                _eventWizardForm.CodeProvider = _scriptingEngine.ScriptExampleCodeProvider;
                _eventWizardForm.InsertCode += new EventWizardForm.InsertCodeEventHandler(EventWizard_InsertCode);
                _eventWizardForm.Closing += new CancelEventHandler(EventWizard_Closing);

                if (!_eventWizardForm.Start(item, mediaItem))
                {
                    MessageBoxEx.Show("Event Wizard", 
                        string.Format("You cannot drop {0} objects onto a {1}. Please choose another object and try again", mediaItem.GetType().Name, item.GetType().Name), 
                        MessageBoxEx.Images.Info, 
                        this);
                    _eventWizardForm = null;
                }
            }
            else
            {
                MessageBoxEx.Show("Event Wizard", "The event wizard is already running. Please close it and try again", MessageBoxEx.Images.Info, this);
            }
        }

        private void EventWizard_Closing(object sender, CancelEventArgs e)
        {
            _eventWizardForm = null;
        }

        /// <summary>
        /// All the handlers' code goes into one transaction, so a single undo reverts the whole
        /// wizard run.
        /// </summary>
        private void EventWizard_InsertCode(IScriptObject item, EventWizardForm.NewCodeInfo[] results)
        {
            GartaFen.Transactions.Transaction transaction = new Transaction("Wizard on " + item.Name);
            
            foreach (EventWizardForm.NewCodeInfo result in results)
            {
                string newCode;
                // New code is added after existing code on a new line: "a();" plus "b();" gives
                // "a();\r\nb();"; an empty handler just receives the new code.
                if (result.Handler.Code.Length == 0)
                {
                    newCode = result.NewCode;
                }
                else
                {
                    newCode = result.Handler.Code + "\r\n" + result.NewCode;
                }

                transaction.AddEdit(new CodeEdit(item, result.Handler, newCode));
            }
			
            // Done. Save the code in an undoable transaction
            transaction.Send();
        }
        #endregion

        /// <summary>
        /// Looks the typed text up as an object name in the current mediascape; a hit clears the
        /// box and selects the object, while a miss only sets the Error flag.
        /// </summary>
        private void Button_GoSearch(object sender, EventArgs e)
        {
            IScriptObject item = MediascapeManager.Mediascape.GetScriptObject(_uiSearch.Text);
            if (item != null)
            {
				_uiSearch.Focus();
				_uiSearch.BackColor = System.Drawing.SystemColors.Window;
				_uiSearch.Error = false;
				_uiSearch.SelectionStart = 0;
				_uiSearch.SelectionLength = 0;
				_uiSearch.Text = "";
                EaselEvents.SelectScriptObjects(item);
                _uiSearchForObjectLabel.Show();
                _uiSearch.SelectedText = "";
				return;
			}

			_uiSearch.Error = true;
		}

        /// <summary>
        /// Enter in the box runs the same lookup as picking an entry from the list.
        /// </summary>
        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                Button_GoSearch(_uiSearch, e);
            }
        }

        /// <summary>
        /// The label lies over the box as placeholder text; clicking it hides it and gives the box
        /// focus.
        /// </summary>
        private void Search_ClickLabel(object sender, EventArgs e)
        {
            _uiSearchForObjectLabel.Hide();
            _uiSearch.Focus();
        }

        private void Search_EnterFocus(object sender, EventArgs e)
        {
            _uiSearchForObjectLabel.Hide();
        }

        /// <summary>
        /// The placeholder comes back only when no text is selected in the box.
        /// </summary>
        private void Search_LeaveFocus(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(_uiSearch.SelectedText))
            {
                _uiSearchForObjectLabel.Show();
            }
        }

        #region Designer Code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container first, then the base form, then removes the scratch
            // folder; a delete failure is logged, not thrown.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);


            // Waits for finalizers and collects before the folder is deleted.
            GC.WaitForPendingFinalizers();
            GC.Collect();

            try
            {
                Directory.Delete(FileUtils.TemporaryFolder, true);
            }
            catch (Exception ex)
            {
                Tracer.Error("Deleting temp folder failed. Message: " + ex.Message);
            }
        }

		/// <summary>
		/// InitializeComponent
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this._uiLeftPanel = new System.Windows.Forms.Panel();
            this._uiScriptView = new EaselEditor.UserControls.EditorScriptView();
            this._uiSearchPanelSurround = new System.Windows.Forms.Panel();
            this._uiSearchPanel = new System.Windows.Forms.Panel();
            this._uiSearchForObjectLabel = new System.Windows.Forms.Label();
            this._uiSearch = new EaselEditor.UserControls.SearchScriptComboBox();
            this._uiSearchImage = new System.Windows.Forms.PictureBox();
            this._uiSplitterProperties = new GartaFen.EditorLib.Controls.ShadedSplitter();
            this._uiPropertiesPanel = new System.Windows.Forms.Panel();
            this._uiProperties = new EaselEditor.UserControls.EditorPropertyGrid();
            this._mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this._uiRightPanel = new System.Windows.Forms.Panel();
            this._uiSplitterEvents = new GartaFen.EditorLib.Controls.ShadedSplitter();
            this._uiOutput = new GartaFen.EditorLib.UserControls.OutputWindow();
            this._uiEventsPanel = new System.Windows.Forms.Panel();
            this._uiPanelMapAndEvents = new System.Windows.Forms.Panel();
            this._uiTabControl = new Dotnetrix.Controls.TabControlEX();
            this._uiSplitterEventsAndMap = new GartaFen.EditorLib.Controls.ShadedSplitter();
            this._uiEventsWindow = new EaselEditor.UserControls.EventsWindow();
            this._saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._menuExtender = new ControlVault.MenuSuite.MenuEx(this.components);
            this._skinMenuPainter = new ControlVault.MenuSuite.SkinMenuPainter(this.components);
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._largeImageList = new System.Windows.Forms.ImageList(this.components);
            this._menuStrip = new System.Windows.Forms.MenuStrip();
            this._menuItemFile = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemNew = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemOpenFromLibrary = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSave = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSaveToLibrary = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._menuItemSaveForWeb = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSaveToPDA = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._menuItemConvertMB = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._menuItemRecentScapes = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemDummy = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemUndo = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemRedo = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this._menuItemFind = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemTools = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemEditScapeDescription = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemCheckForMissingFiles = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemCreateMapLibFromImage = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemOpenContentFolder = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this._menuItemShowOutput = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemRun = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemRunOnThisComputer = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemRunOnPDA = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemOnlineDocs = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemForums = new System.Windows.Forms.ToolStripMenuItem();
            this._menuWhatsNew = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemLocalHelp = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
            this._uiSplitterMain = new GartaFen.EditorLib.Controls.ShadedSplitter();
            this._toolbarButtonStyle = new GartaFen.EditorLib.ColorToolbar.Style();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._uiEditorToolbar = new EaselEditor.UserControls.EditorToolbar();
            this._uiLeftPanel.SuspendLayout();
            this._uiSearchPanelSurround.SuspendLayout();
            this._uiSearchPanel.SuspendLayout();

            ((System.ComponentModel.ISupportInitialize)(this._uiSearchImage)).BeginInit();

            this._uiPropertiesPanel.SuspendLayout();
            this._uiRightPanel.SuspendLayout();
            this._uiEventsPanel.SuspendLayout();
            this._uiPanelMapAndEvents.SuspendLayout();
            this._menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _imageList
            // 
            this._imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this._imageList.ImageSize = new System.Drawing.Size(16, 16);
            this._imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // _uiLeftPanel
            // 
            this._uiLeftPanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this._uiLeftPanel.Controls.Add(this._uiScriptView);
            this._uiLeftPanel.Controls.Add(this._uiSearchPanelSurround);
            this._uiLeftPanel.Controls.Add(this._uiSplitterProperties);
            this._uiLeftPanel.Controls.Add(this._uiPropertiesPanel);
            this._uiLeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this._uiLeftPanel.Location = new System.Drawing.Point(0, 64);
            this._uiLeftPanel.Name = "_uiLeftPanel";
            this._uiLeftPanel.Size = new System.Drawing.Size(200, 393);
            this._uiLeftPanel.TabIndex = 1;
            // 
            // _uiScriptView
            // 
            this._uiScriptView.AllowDrop = true;
            this._uiScriptView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._uiScriptView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiScriptView.FullRowSelect = true;
            this._uiScriptView.HideSelection = false;
            this._uiScriptView.ImageIndex = 0;
            this._uiScriptView.ImageList = this._imageList;
            this._uiScriptView.LabelEdit = true;
            this._uiScriptView.Location = new System.Drawing.Point(0, 24);
            this._uiScriptView.Name = "_uiScriptView";
            this._uiScriptView.SelectedImageIndex = 0;
            this._uiScriptView.ShowRootLines = false;
            this._uiScriptView.Size = new System.Drawing.Size(200, 167);
            this._uiScriptView.TabIndex = 1;
            this._uiScriptView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.Project_AfterSelect);
            // 
            // _uiSearchPanelSurround
            // 
            this._uiSearchPanelSurround.BackColor = System.Drawing.SystemColors.Control;

            this._uiSearchPanelSurround.Controls.Add(this._uiSearchPanel);

            this._uiSearchPanelSurround.Dock = System.Windows.Forms.DockStyle.Top;
            this._uiSearchPanelSurround.Location = new System.Drawing.Point(0, 0);
            this._uiSearchPanelSurround.Name = "_uiSearchPanelSurround";
            this._uiSearchPanelSurround.Size = new System.Drawing.Size(200, 24);
            this._uiSearchPanelSurround.TabIndex = 12;
            // 
            // _uiSearchPanel
            // 

            this._uiSearchPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            this._uiSearchPanel.Controls.Add(this._uiSearchForObjectLabel);
            this._uiSearchPanel.Controls.Add(this._uiSearch);
            this._uiSearchPanel.Controls.Add(this._uiSearchImage);
            this._uiSearchPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this._uiSearchPanel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this._uiSearchPanel.Location = new System.Drawing.Point(0, 0);
            this._uiSearchPanel.Name = "_uiSearchPanel";
            this._uiSearchPanel.Size = new System.Drawing.Size(200, 22);
            this._uiSearchPanel.TabIndex = 8;
            // 
            // _uiSearchForObjectLabel
            // 
            this._uiSearchForObjectLabel.AutoSize = true;
            this._uiSearchForObjectLabel.BackColor = System.Drawing.SystemColors.Window;
            this._uiSearchForObjectLabel.Cursor = System.Windows.Forms.Cursors.IBeam;
            this._uiSearchForObjectLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiSearchForObjectLabel.ForeColor = System.Drawing.SystemColors.ControlDark;
            this._uiSearchForObjectLabel.Location = new System.Drawing.Point(26, 4);
            this._uiSearchForObjectLabel.Name = "_uiSearchForObjectLabel";
            this._uiSearchForObjectLabel.Size = new System.Drawing.Size(41, 13);
            this._uiSearchForObjectLabel.TabIndex = 8;
            this._uiSearchForObjectLabel.Text = "Search";
            this._uiSearchForObjectLabel.Click += new System.EventHandler(this.Search_ClickLabel);
            // 
            // _uiSearch
            // 

            this._uiSearch.DisplayMember = "Name";
            this._uiSearch.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiSearch.Error = false;
            this._uiSearch.Location = new System.Drawing.Point(25, 0);
            this._uiSearch.Name = "_uiSearch";
            this._uiSearch.Size = new System.Drawing.Size(173, 21);
            this._uiSearch.Sorted = true;
            this._uiSearch.TabIndex = 6;
            this._toolTip.SetToolTip(this._uiSearch, "Type a script object name then press enter to select it");
            this._uiSearch.Leave += new System.EventHandler(this.Search_LeaveFocus);
            this._uiSearch.SelectionChangeCommitted += new System.EventHandler(this.Button_GoSearch);
            this._uiSearch.Enter += new System.EventHandler(this.Search_EnterFocus);
            this._uiSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Search_KeyDown);
            // 
            // _uiSearchImage
            // 
            this._uiSearchImage.BackColor = System.Drawing.SystemColors.Window;
            this._uiSearchImage.BackgroundImage = global::EaselEditor.Properties.Resources.zoom;
            this._uiSearchImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this._uiSearchImage.Dock = System.Windows.Forms.DockStyle.Left;
            this._uiSearchImage.Location = new System.Drawing.Point(0, 0);
            this._uiSearchImage.Name = "_uiSearchImage";
            this._uiSearchImage.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this._uiSearchImage.Size = new System.Drawing.Size(25, 20);
            this._uiSearchImage.TabIndex = 7;
            this._uiSearchImage.TabStop = false;
            // 
            // _uiSplitterProperties
            // 
            this._uiSplitterProperties.BackColor = System.Drawing.SystemColors.ControlDark;
            this._uiSplitterProperties.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._uiSplitterProperties.Icon = global::EaselEditor.Properties.Resources.bricks;
            this._uiSplitterProperties.IconPadding = 3;
            this._uiSplitterProperties.Location = new System.Drawing.Point(0, 191);
            this._uiSplitterProperties.Name = "_uiSplitterProperties";
            this._uiSplitterProperties.Size = new System.Drawing.Size(200, 22);
            this._uiSplitterProperties.TabIndex = 2;
            this._uiSplitterProperties.TabStop = false;
            this._uiSplitterProperties.TitleText = "Properties";
            // 
            // _uiPropertiesPanel
            // 
            this._uiPropertiesPanel.Controls.Add(this._uiProperties);
            this._uiPropertiesPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._uiPropertiesPanel.Location = new System.Drawing.Point(0, 213);
            this._uiPropertiesPanel.Name = "_uiPropertiesPanel";
            this._uiPropertiesPanel.Size = new System.Drawing.Size(200, 180);
            this._uiPropertiesPanel.TabIndex = 8;
            // 
            // _uiProperties
            // 
            this._uiProperties.BackColor = System.Drawing.SystemColors.ControlDark;
            this._uiProperties.CommandsBackColor = System.Drawing.SystemColors.ControlDark;
            this._uiProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiProperties.LineColor = System.Drawing.SystemColors.ScrollBar;
            this._uiProperties.Location = new System.Drawing.Point(0, 0);
            this._uiProperties.Name = "_uiProperties";
            this._uiProperties.Size = new System.Drawing.Size(200, 180);
            this._uiProperties.TabIndex = 9;
            this._uiProperties.ToolbarVisible = false;
            // 
            // _uiRightPanel
            // 
            this._uiRightPanel.BackColor = System.Drawing.SystemColors.ControlDark;

            this._uiRightPanel.Controls.Add(this._uiSplitterEvents);
            this._uiRightPanel.Controls.Add(this._uiOutput);

            this._uiRightPanel.Controls.Add(this._uiEventsPanel);
            this._uiRightPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiRightPanel.Location = new System.Drawing.Point(204, 64);
            this._uiRightPanel.Name = "_uiRightPanel";
            this._uiRightPanel.Size = new System.Drawing.Size(636, 393);
            this._uiRightPanel.TabIndex = 4;
            // 
            // _uiSplitterEvents
            // 
            this._uiSplitterEvents.BackColor = System.Drawing.SystemColors.ControlDark;

            this._uiSplitterEvents.Dock = System.Windows.Forms.DockStyle.Top;
            this._uiSplitterEvents.Icon = null;
            this._uiSplitterEvents.IconPadding = 3;
            this._uiSplitterEvents.Location = new System.Drawing.Point(0, 42);
            this._uiSplitterEvents.Name = "_uiSplitterEvents";
            this._uiSplitterEvents.Size = new System.Drawing.Size(636, 5);
            this._uiSplitterEvents.TabIndex = 5;
            this._uiSplitterEvents.TabStop = false;
            this._uiSplitterEvents.TitleText = "";
            this._uiSplitterEvents.Visible = false;
			// 
			// _uiOutput
			// 
			this._uiOutput.Dock = System.Windows.Forms.DockStyle.Top;
			this._uiOutput.Location = new System.Drawing.Point(0, 0);
			this._uiOutput.Name = "_uiOutput";
			this._uiOutput.Size = new System.Drawing.Size(636, 42);
			this._uiOutput.TabIndex = 13;
			this._uiOutput.TraceLevel = GartaFen.EditorLib.UserControls.OutputWindow.OutputDetail.Normal;
			this._uiOutput.Visible = false;
			// 
			// _uiEventsPanel
			// 
			this._uiEventsPanel.Controls.Add(this._uiPanelMapAndEvents);
			this._uiEventsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._uiEventsPanel.Location = new System.Drawing.Point(0, 0);
			this._uiEventsPanel.Name = "_uiEventsPanel";
			this._uiEventsPanel.Size = new System.Drawing.Size(636, 393);
			this._uiEventsPanel.TabIndex = 7;
			// 
			// _uiPanelMapAndEvents
			// 
			this._uiPanelMapAndEvents.BackColor = System.Drawing.SystemColors.Control;
			this._uiPanelMapAndEvents.Controls.Add(this._uiTabControl);
			this._uiPanelMapAndEvents.Controls.Add(this._uiSplitterEventsAndMap);
			this._uiPanelMapAndEvents.Controls.Add(this._uiEventsWindow);
			this._uiPanelMapAndEvents.Dock = System.Windows.Forms.DockStyle.Fill;
			this._uiPanelMapAndEvents.Location = new System.Drawing.Point(0, 0);
			this._uiPanelMapAndEvents.Name = "_uiPanelMapAndEvents";
			this._uiPanelMapAndEvents.Size = new System.Drawing.Size(636, 393);
			this._uiPanelMapAndEvents.TabIndex = 13;
			// 
			// _uiTabControl
			// 
			this._uiTabControl.Alignment = System.Windows.Forms.TabAlignment.Right;
			this._uiTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._uiTabControl.Location = new System.Drawing.Point(0, 0);
			this._uiTabControl.Multiline = true;
			this._uiTabControl.Name = "_uiTabControl";
			this._uiTabControl.SelectedTabColor = System.Drawing.SystemColors.Window;
			this._uiTabControl.SelectedTabFontStyle = System.Drawing.FontStyle.Bold;
			this._uiTabControl.Size = new System.Drawing.Size(636, 191);
			this._uiTabControl.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
			this._uiTabControl.TabIndex = 11;
			// 
			// _uiSplitterEventsAndMap
			// 
			this._uiSplitterEventsAndMap.BackColor = System.Drawing.SystemColors.ControlDark;
			this._uiSplitterEventsAndMap.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._uiSplitterEventsAndMap.Icon = global::EaselEditor.Properties.Resources.lightning;
			this._uiSplitterEventsAndMap.IconPadding = 3;
			this._uiSplitterEventsAndMap.Location = new System.Drawing.Point(0, 191);
			this._uiSplitterEventsAndMap.MinSize = 150;
			this._uiSplitterEventsAndMap.Name = "_uiSplitterEventsAndMap";
			this._uiSplitterEventsAndMap.Size = new System.Drawing.Size(636, 22);
			this._uiSplitterEventsAndMap.TabIndex = 10;
			this._uiSplitterEventsAndMap.TabStop = false;
			this._uiSplitterEventsAndMap.TitleText = "Events";
			// 
			// _uiEventsWindow
			// 
			this._uiEventsWindow.BackColor = System.Drawing.SystemColors.Control;
			this._uiEventsWindow.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._uiEventsWindow.ImageList = null;
			this._uiEventsWindow.Location = new System.Drawing.Point(0, 213);
			this._uiEventsWindow.Name = "_uiEventsWindow";
			this._uiEventsWindow.Pinned = false;
			this._uiEventsWindow.Size = new System.Drawing.Size(636, 180);
			this._uiEventsWindow.TabIndex = 18;
			// 
			// _saveFileDialog
			// 
			this._saveFileDialog.Filter = "Mediascapes (*.msl)|*.msl";
			// 
			// _menuExtender
			// 
			this._menuExtender.MenuPainter = this._skinMenuPainter;
			// 
			// _skinMenuPainter
			// 
			this._skinMenuPainter.Skin = ControlVault.MenuSuite.Skin.MicrosoftOfficeXP;
			// 
			// _largeImageList
			// 
			this._largeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._largeImageList.ImageSize = new System.Drawing.Size(32, 32);
			this._largeImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _menuStrip
			// 
            this._menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemFile,
            this._menuItemEdit,
            this._menuItemTools,
            this._menuItemRun,
            this._menuItemHelp});
			this._menuStrip.Location = new System.Drawing.Point(0, 0);
			this._menuStrip.Name = "_menuStrip";
			this._menuStrip.Size = new System.Drawing.Size(840, 24);
			this._menuStrip.TabIndex = 16;
			this._menuStrip.Text = "_menuStrip";
			// 
			// _menuItemFile
			// 
            this._menuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemNew,
            this._menuItemOpen,
            this._menuItemOpenFromLibrary,
            this._menuItemSave,
            this._menuItemSaveAs,
            this._menuItemSaveToLibrary,
            this._menuItemSeparator,
            this._menuItemSaveForWeb,
            this._menuItemSaveToPDA,
            this._menuItemSeparator2,
            this._menuItemConvertMB,
            this._menuItemSeparator4,
            this._menuItemRecentScapes,
            this._menuItemExit});
			this._menuItemFile.Name = "_menuItemFile";
			this._menuItemFile.Size = new System.Drawing.Size(37, 20);
			this._menuItemFile.Text = "&File";
			// 
			// _menuItemNew
			// 
			this._menuItemNew.Image = global::EaselEditor.Properties.Resources._new;
			this._menuItemNew.Name = "_menuItemNew";
			this._menuItemNew.Size = new System.Drawing.Size(190, 22);
			this._menuItemNew.Text = "&New";
			this._menuItemNew.Click += new System.EventHandler(this.Menu_New);
			// 
			// _menuItemOpen
			// 
			this._menuItemOpen.Image = global::EaselEditor.Properties.Resources.folder;
			this._menuItemOpen.Name = "_menuItemOpen";
			this._menuItemOpen.Size = new System.Drawing.Size(190, 22);
			this._menuItemOpen.Text = "&Open";
			this._menuItemOpen.Click += new System.EventHandler(this.Menu_Open);
			// 
			// _menuItemOpenFromLibrary
			// 
			this._menuItemOpenFromLibrary.Image = global::EaselEditor.Properties.Resources.library16;
			this._menuItemOpenFromLibrary.Name = "_menuItemOpenFromLibrary";
			this._menuItemOpenFromLibrary.Size = new System.Drawing.Size(190, 22);
			this._menuItemOpenFromLibrary.Text = "Open &From Library";
			this._menuItemOpenFromLibrary.Click += new System.EventHandler(this.Menu_OpenFromLibrary);
			// 
			// _menuItemSave
			// 
			this._menuItemSave.Image = global::EaselEditor.Properties.Resources.disk;
			this._menuItemSave.Name = "_menuItemSave";
			this._menuItemSave.Size = new System.Drawing.Size(190, 22);
			this._menuItemSave.Text = "&Save";
			this._menuItemSave.Click += new System.EventHandler(this.Menu_Save);
			// 
			// _menuItemSaveAs
			// 
			this._menuItemSaveAs.Image = global::EaselEditor.Properties.Resources.disk;
			this._menuItemSaveAs.Name = "_menuItemSaveAs";
			this._menuItemSaveAs.Size = new System.Drawing.Size(190, 22);
			this._menuItemSaveAs.Text = "Save &As..";
			this._menuItemSaveAs.Click += new System.EventHandler(this.Menu_SaveAs);
			// 
			// _menuItemSaveToLibrary
			// 
			this._menuItemSaveToLibrary.Image = global::EaselEditor.Properties.Resources.library16;
			this._menuItemSaveToLibrary.Name = "_menuItemSaveToLibrary";
			this._menuItemSaveToLibrary.Size = new System.Drawing.Size(190, 22);
			this._menuItemSaveToLibrary.Text = "Save to &Library";
			this._menuItemSaveToLibrary.Click += new System.EventHandler(this.Menu_CopyToLib);
			// 
			// _menuItemSeparator
			// 
			this._menuItemSeparator.Name = "_menuItemSeparator";
			this._menuItemSeparator.Size = new System.Drawing.Size(187, 6);
			// 
			// _menuItemSaveForWeb
			// 
			this._menuItemSaveForWeb.Image = global::EaselEditor.Properties.Resources.MszIcon16v2;
			this._menuItemSaveForWeb.Name = "_menuItemSaveForWeb";
			this._menuItemSaveForWeb.Size = new System.Drawing.Size(190, 22);
			this._menuItemSaveForWeb.Text = "Save for &Web";
			this._menuItemSaveForWeb.Click += new System.EventHandler(this.Menu_CopyToMsz);
			// 
			// _menuItemSaveToPDA
			// 
			this._menuItemSaveToPDA.Image = global::EaselEditor.Properties.Resources.device;
			this._menuItemSaveToPDA.Name = "_menuItemSaveToPDA";
			this._menuItemSaveToPDA.Size = new System.Drawing.Size(190, 22);
			this._menuItemSaveToPDA.Text = "Save to &PDA";
			this._menuItemSaveToPDA.Click += new System.EventHandler(this.Menu_CopyToMobileDevice);
			// 
			// _menuItemSeparator2
			// 
			this._menuItemSeparator2.Name = "_menuItemSeparator2";
			this._menuItemSeparator2.Size = new System.Drawing.Size(187, 6);
			// 
			// _menuItemConvertMB
			// 
			this._menuItemConvertMB.Name = "_menuItemConvertMB";
			this._menuItemConvertMB.Size = new System.Drawing.Size(190, 22);
			this._menuItemConvertMB.Text = "&Convert MB";
			this._menuItemConvertMB.Click += new System.EventHandler(this.Menu_ConvertMB);
			// 
			// _menuItemSeparator4
			// 
			this._menuItemSeparator4.Name = "_menuItemSeparator4";
			this._menuItemSeparator4.Size = new System.Drawing.Size(187, 6);
			// 
			// _menuItemRecentScapes
			// 
            this._menuItemRecentScapes.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemDummy});
			this._menuItemRecentScapes.Name = "_menuItemRecentScapes";
			this._menuItemRecentScapes.Size = new System.Drawing.Size(190, 22);
			this._menuItemRecentScapes.Text = "Recent Mediascapes...";
			// 
			// _menuItemDummy
			// 
			this._menuItemDummy.Name = "_menuItemDummy";
			this._menuItemDummy.Size = new System.Drawing.Size(119, 22);
			this._menuItemDummy.Text = "DUMMY";
			// 
			// _menuItemExit
			// 
			this._menuItemExit.Name = "_menuItemExit";
			this._menuItemExit.Size = new System.Drawing.Size(190, 22);
			this._menuItemExit.Text = "E&xit";
			this._menuItemExit.Click += new System.EventHandler(this.Menu_Exit);
			// 
			// _menuItemEdit
			// 
            this._menuItemEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemUndo,
            this._menuItemRedo,
            this._menuItemSeparator5,
            this._menuItemFind});
			this._menuItemEdit.Name = "_menuItemEdit";
			this._menuItemEdit.Size = new System.Drawing.Size(39, 20);
			this._menuItemEdit.Text = "&Edit";
            this._menuItemEdit.DropDownOpened += new System.EventHandler(this.MenuPopup_Edit);
			// 
			// _menuItemUndo
			// 
			this._menuItemUndo.Image = global::EaselEditor.Properties.Resources.arrow_undo;
			this._menuItemUndo.Name = "_menuItemUndo";
			this._menuItemUndo.Size = new System.Drawing.Size(103, 22);
			this._menuItemUndo.Text = "&Undo";
			this._menuItemUndo.Click += new System.EventHandler(this.Menu_Undo);
			// 
			// _menuItemRedo
			// 
			this._menuItemRedo.Image = global::EaselEditor.Properties.Resources.arrow_redo;
			this._menuItemRedo.Name = "_menuItemRedo";
			this._menuItemRedo.Size = new System.Drawing.Size(103, 22);
			this._menuItemRedo.Text = "&Redo";
			this._menuItemRedo.Click += new System.EventHandler(this.Menu_Redo);
			// 
			// _menuItemSeparator5
			// 
			this._menuItemSeparator5.Name = "_menuItemSeparator5";
			this._menuItemSeparator5.Size = new System.Drawing.Size(100, 6);
			// 
			// _menuItemFind
			// 
			this._menuItemFind.Image = global::EaselEditor.Properties.Resources.zoom;
			this._menuItemFind.Name = "_menuItemFind";
			this._menuItemFind.Size = new System.Drawing.Size(103, 22);
			this._menuItemFind.Text = "&Find";
			this._menuItemFind.Click += new System.EventHandler(this.Menu_FindUsages);
			// 
			// _menuItemTools
			// 
            this._menuItemTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemEditScapeDescription,
            this._menuItemCheckForMissingFiles,
            this._menuItemCreateMapLibFromImage,
            this._menuItemOpenContentFolder,
            this._menuItemSeparator6,
            this._menuItemShowOutput});
			this._menuItemTools.Name = "_menuItemTools";
			this._menuItemTools.Size = new System.Drawing.Size(48, 20);
			this._menuItemTools.Text = "T&ools";
            this._menuItemTools.DropDownOpened += new System.EventHandler(this.MenuPopup_Tools);
			// 
			// _menuItemEditScapeDescription
			// 
			this._menuItemEditScapeDescription.Image = global::EaselEditor.Properties.Resources.application_edit;
			this._menuItemEditScapeDescription.Name = "_menuItemEditScapeDescription";
			this._menuItemEditScapeDescription.Size = new System.Drawing.Size(223, 22);
			this._menuItemEditScapeDescription.Text = "Edit Mediascape &Description";
			this._menuItemEditScapeDescription.Click += new System.EventHandler(this.Menu_ScriptDescription);
			// 
			// _menuItemCheckForMissingFiles
			// 
			this._menuItemCheckForMissingFiles.Image = global::EaselEditor.Properties.Resources.tick;
			this._menuItemCheckForMissingFiles.Name = "_menuItemCheckForMissingFiles";
			this._menuItemCheckForMissingFiles.Size = new System.Drawing.Size(223, 22);
			this._menuItemCheckForMissingFiles.Text = "Check for &Missing Files";
			this._menuItemCheckForMissingFiles.Click += new System.EventHandler(this.Menu_CheckForMissingFiles);
			// 
			// _menuItemCreateMapLibFromImage
			// 
			this._menuItemCreateMapLibFromImage.Image = global::EaselEditor.Properties.Resources.map_edit;
			this._menuItemCreateMapLibFromImage.Name = "_menuItemCreateMapLibFromImage";
			this._menuItemCreateMapLibFromImage.Size = new System.Drawing.Size(223, 22);
			this._menuItemCreateMapLibFromImage.Text = "Create Map from &Image";
			this._menuItemCreateMapLibFromImage.Click += new System.EventHandler(this.Menu_CreateMapFromImage);
			// 
			// _menuItemOpenContentFolder
			// 
			this._menuItemOpenContentFolder.Image = global::EaselEditor.Properties.Resources.folder_explore;
			this._menuItemOpenContentFolder.Name = "_menuItemOpenContentFolder";
			this._menuItemOpenContentFolder.Size = new System.Drawing.Size(223, 22);
			this._menuItemOpenContentFolder.Text = "&Open Content Folder";
			this._menuItemOpenContentFolder.Click += new System.EventHandler(this.Menu_ExploreContentFolder);
			// 
			// _menuItemSeparator6
			// 
			this._menuItemSeparator6.Name = "_menuItemSeparator6";
			this._menuItemSeparator6.Size = new System.Drawing.Size(220, 6);
			// 
			// _menuItemShowOutput
			// 
			this._menuItemShowOutput.CheckOnClick = true;
			this._menuItemShowOutput.Name = "_menuItemShowOutput";
			this._menuItemShowOutput.Size = new System.Drawing.Size(223, 22);
			this._menuItemShowOutput.Text = "Show Output &Window";
			this._menuItemShowOutput.ToolTipText = "TEST";
			this._menuItemShowOutput.Click += new System.EventHandler(this.Menu_ShowOutput);
			// 
			// _menuItemRun
			// 
            this._menuItemRun.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemRunOnThisComputer,
            this._menuItemRunOnPDA});
			this._menuItemRun.Name = "_menuItemRun";
			this._menuItemRun.Size = new System.Drawing.Size(40, 20);
			this._menuItemRun.Text = "&Run";
			// 
			// _menuItemRunOnThisComputer
			// 
			this._menuItemRunOnThisComputer.Image = global::EaselEditor.Properties.Resources.tester16;
			this._menuItemRunOnThisComputer.Name = "_menuItemRunOnThisComputer";
			this._menuItemRunOnThisComputer.Size = new System.Drawing.Size(190, 22);
			this._menuItemRunOnThisComputer.Text = "Run on &Computer";
			this._menuItemRunOnThisComputer.Click += new System.EventHandler(this.Menu_TryOnPC);
			// 
			// _menuItemRunOnPDA
			// 
			this._menuItemRunOnPDA.Image = global::EaselEditor.Properties.Resources.player16;
			this._menuItemRunOnPDA.Name = "_menuItemRunOnPDA";
			this._menuItemRunOnPDA.Size = new System.Drawing.Size(190, 22);
			this._menuItemRunOnPDA.Text = "Run on &Mobile Device";
			this._menuItemRunOnPDA.Click += new System.EventHandler(this.Menu_TryOnPDA);
			// 
			// _menuItemHelp
			// 
            this._menuItemHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemOnlineDocs,
            this._menuItemForums,
            this._menuWhatsNew,
            this._menuItemLocalHelp,
            this._menuItemAbout});
			this._menuItemHelp.Name = "_menuItemHelp";
			this._menuItemHelp.Size = new System.Drawing.Size(44, 20);
			this._menuItemHelp.Text = "&Help";
			// 
			// _menuItemOnlineDocs
			// 
			this._menuItemOnlineDocs.Image = global::EaselEditor.Properties.Resources.mscapecom;
			this._menuItemOnlineDocs.Name = "_menuItemOnlineDocs";
			this._menuItemOnlineDocs.Size = new System.Drawing.Size(217, 22);
			this._menuItemOnlineDocs.Text = "community.example Online Help";
			this._menuItemOnlineDocs.Click += new System.EventHandler(this.Menu_WebHelp);
			// 
			// _menuItemForums
			// 
			this._menuItemForums.Image = global::EaselEditor.Properties.Resources.mscapecom;
			this._menuItemForums.Name = "_menuItemForums";
			this._menuItemForums.Size = new System.Drawing.Size(217, 22);
			this._menuItemForums.Text = "community.example Forums";
			this._menuItemForums.Click += new System.EventHandler(this.Menu_Forums);
            // 
            // _menuWhatsNew
            // 
            this._menuWhatsNew.Image = global::EaselEditor.Properties.Resources.mscapecom;
            this._menuWhatsNew.Name = "_menuWhatsNew";
            this._menuWhatsNew.Size = new System.Drawing.Size(217, 22);
            this._menuWhatsNew.Text = "What's New?";
            this._menuWhatsNew.ToolTipText = "Lists the new features available in mscape 2.5 (internet connection required)";
            this._menuWhatsNew.Click += new System.EventHandler(this.Menu_WhatsNew);
            // 
            // _menuItemLocalHelp
            // 
			this._menuItemLocalHelp.Image = global::EaselEditor.Properties.Resources.help;
			this._menuItemLocalHelp.Name = "_menuItemLocalHelp";
			this._menuItemLocalHelp.Size = new System.Drawing.Size(217, 22);
			this._menuItemLocalHelp.Text = "&Local Help";
			this._menuItemLocalHelp.Click += new System.EventHandler(this.Menu_LocalHelp);
			// 
			// _menuItemAbout
			// 
			this._menuItemAbout.Name = "_menuItemAbout";
			this._menuItemAbout.Size = new System.Drawing.Size(217, 22);
			this._menuItemAbout.Text = "&About";
			this._menuItemAbout.Click += new System.EventHandler(this.Menu_About);
			// 
			// _uiSplitterMain
			// 
			this._uiSplitterMain.BackColor = System.Drawing.SystemColors.ControlDark;
			this._uiSplitterMain.Icon = null;
			this._uiSplitterMain.IconPadding = 3;
			this._uiSplitterMain.Location = new System.Drawing.Point(200, 64);
			this._uiSplitterMain.Name = "_uiSplitterMain";
			this._uiSplitterMain.Size = new System.Drawing.Size(4, 393);
			this._uiSplitterMain.TabIndex = 5;
			this._uiSplitterMain.TabStop = false;
			this._uiSplitterMain.TitleText = "";
            // 
            // _toolbarButtonStyle
            // 
            this._toolbarButtonStyle.BackColor1 = System.Drawing.Color.White;
            this._toolbarButtonStyle.BackColor2 = System.Drawing.Color.FromArgb(221, 236, 254);
            this._toolbarButtonStyle.BorderHover = true;
            this._toolbarButtonStyle.BorderHoverColor = System.Drawing.Color.FromArgb(179, 176, 208);
            this._toolbarButtonStyle.BorderNormal = true;
            this._toolbarButtonStyle.BorderNormalColor = System.Drawing.Color.FromArgb(179, 176, 208);
            this._toolbarButtonStyle.BorderSelected = true;
            this._toolbarButtonStyle.BorderSelectedColor = System.Drawing.Color.Blue;
            this._toolbarButtonStyle.ClickColor1 = System.Drawing.Color.FromArgb(254, 145, 78);
            this._toolbarButtonStyle.ClickColor2 = System.Drawing.Color.FromArgb(255, 211, 142);
            this._toolbarButtonStyle.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this._toolbarButtonStyle.HoverColor1 = System.Drawing.Color.FromArgb(255, 244, 204);
            this._toolbarButtonStyle.HoverColor2 = System.Drawing.Color.FromArgb(255, 208, 145);
            this._toolbarButtonStyle.HoverForeColor = System.Drawing.Color.Blue;
            this._toolbarButtonStyle.SelectedColor1 = System.Drawing.Color.FromArgb(255, 213, 140);
            this._toolbarButtonStyle.SelectedColor2 = System.Drawing.Color.FromArgb(255, 173, 85);
            this._toolbarButtonStyle.SelectedHoverColor1 = System.Drawing.Color.FromArgb(254, 145, 78);
            this._toolbarButtonStyle.SelectedHoverColor2 = System.Drawing.Color.FromArgb(255, 211, 142);
            this._toolbarButtonStyle.TextQuality = GartaFen.EditorLib.ColorToolbar.Enums.TextRendering.SystemDefault;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // _uiEditorToolbar
            // 
            this._uiEditorToolbar.Dock = System.Windows.Forms.DockStyle.Top;
            this._uiEditorToolbar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiEditorToolbar.Location = new System.Drawing.Point(0, 24);
            this._uiEditorToolbar.Name = "_uiEditorToolbar";
            this._uiEditorToolbar.Size = new System.Drawing.Size(840, 40);
            this._uiEditorToolbar.TabIndex = 15;
            // 
            // EaselEditorForm
            // 
            this.AllowDrop = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(840, 457);
            this.Controls.Add(this._uiRightPanel);
            this.Controls.Add(this._uiSplitterMain);
            this.Controls.Add(this._uiLeftPanel);
            this.Controls.Add(this._uiEditorToolbar);
            this.Controls.Add(this._menuStrip);
            this.MainMenuStrip = this._menuStrip;
            this.Menu = this._mainMenu;
            this.Name = "EaselEditorForm";
            this.Text = "mscape maker";
            this.Closed += new System.EventHandler(this.Form_Closed);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form_Closing);
            this.Load += new System.EventHandler(this.Form_Load);
            this._uiLeftPanel.ResumeLayout(false);
            this._uiSearchPanelSurround.ResumeLayout(false);
            this._uiSearchPanel.ResumeLayout(false);
            this._uiSearchPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._uiSearchImage)).EndInit();
            this._uiPropertiesPanel.ResumeLayout(false);
            this._uiRightPanel.ResumeLayout(false);
            this._uiEventsPanel.ResumeLayout(false);
            this._uiPanelMapAndEvents.ResumeLayout(false);
            this._menuStrip.ResumeLayout(false);
            this._menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        #endregion

        /// <summary>
        /// Holds the parsed command-line arguments: an empty FileToLoad makes Form_Load open the
        /// default template, and SettingsFile names the config the constructor loads.
        /// </summary>
        public class StartupOptions
        {
            public string FileToLoad
            {
                get
                {
                    return _fileToLoad;
                }
                set
                {
                    _fileToLoad = value;
                }
            }

            public string SettingsFile
            {
                get
                {
                    return _settingsFile;
                }
                set
                {
                    _settingsFile = value;
                }
            }

            private string _fileToLoad = string.Empty;
            /// <summary>
            /// Used when no second command-line argument is given.
            /// </summary>
            private string _settingsFile = "EditorSettings.xml";
        }

        /// <summary>
        /// The config is held in a static field, so this returns the settings loaded by whichever
        /// form was built last.
        /// </summary>
        /// <summary>
        /// The one ScriptObjectManagement: each instance hooks the content deletion handlers.
        /// </summary>
        internal ScriptObjectManagement ScriptObjectManagement
        {
            // Returns the instance built in the constructor; before that it is null.
            get { return _scriptObjectManagement; }
        }

        /// <summary>
        /// Every constructor sets the settings file name on this shared object and loads it, and
        /// Form_Closing writes the proxy and view settings into it before saving.
        /// </summary>
        public static EditorConfigFiles ConfigFiles
        {
            get
            {
                return _configFiles;
            }
        }
    }
}
