/*
 * Shows the map of the selected Place inside a WinForms user control and lets the user pan, zoom,
 * select, move, resize and reshape the objects on it, or feed emulated GPS positions by clicking.
 * The toolbar combo lists the Place objects found in the loaded mediascape. Choosing one sets
 * ActivePlace, which swaps in that place's map control and redraws its objects through the
 * PlaceObjectEditor. Mouse events from the map drive a state machine held in _mouseInfo (an edit
 * state plus a drag state) and _currentClickInfo: the press picks an action, moves apply it and
 * the release commits it, as a Transaction where one is used. Static edit and editor events are
 * attached in the constructor and detached in Dispose, and most of them first end point editing
 * and then redraw the affected objects. Redraws are either immediate (Map_Redraw) or collapsed
 * through a 100 ms one-shot timer (Map_ScheduleRedraw).
 */
using GartaFen.EditorLib;
using GpsViewNET;
using GpsToolsNET;
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GartaFen.Core.Interfaces;
using GartaFen.Core;
using GartaFen.Media;
using GartaFen.Core.Utils;
using GartaFen.ScriptUtils;
using GartaFen.Core.Collections;
using GartaFen.Transactions;
using GartaFen.Sections;
using Point = GpsViewNET.Point;

namespace GartaFen.Location.Controls
{
	/// <summary>
	/// All the code to do with viewing a map and editing the location based objects on it.
	/// </summary>
	public class PlaceViewControlDesktop : UserControl
	{
		/// <summary>
		/// Two presses whose Environment.TickCount values differ by less than this many
		/// milliseconds count as a double click in Map_OnMouseDown; the system double-click setting
		/// is not consulted.
		/// </summary>
		const int _doubleClickTimeMS = 500;

		/// <summary>
		/// Icon file name passed to the map's NewIcon when Place_PositionChanged first needs a
		/// marker for the current position on a place's map.
		/// </summary>
		const string _positionIconName = "user.gif";
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Shared by all the mouse handlers: edit state, drag state, press and current points and
		/// coordinates, and the tick of the last recorded press.
		/// </summary>
		MouseInfo _mouseInfo = new MouseInfo();
		/// <summary>
		/// One-shot redraw timer: Map_ScheduleRedraw restarts it and UpdateTimer_Tick disables it
		/// before redrawing, so a burst of changes ends in one map update.
		/// </summary>
		System.Windows.Forms.Timer _updateTimer = new Timer();
		Place _activePlace;
		bool _centreMapOnUser;
		/// <summary>
		/// Assigning the place already active does nothing. Any other value, null included, goes
		/// through Place_ActivePlaceChanged, which swaps the shown control and redraws objects, so
		/// code that needs that swap must assign the property rather than the field.
		/// </summary>
		internal Place ActivePlace
		{
			get { return _activePlace; }
			set
			{
				if (_activePlace != value)
				{
					if (value != null)
					{
						Tracer.Debug("set_ActivePlace " + value.Name);
					}
					_activePlace = value;
					Place_ActivePlaceChanged(value);
				}
			}
		}

		public bool CentreMapOnUser
		{
			get { return _centreMapOnUser; }
			set { _centreMapOnUser = value; }
		}
		ToolTip _toolTip;
		Control _activeMapControl;
		ContextMenu _contextMenu;
		/// <summary>
		/// Map position where the context menu was last opened; ContextMenu_Add creates the new
		/// object there when an item is picked later.
		/// </summary>
		Position _contextMenuGpsPosition;
		/// <summary>
		/// Hit-test result of the last press on a map object; it is replaced by an empty ClickInfo
		/// on every mouse up, so a later press on empty map pans instead of acting on an old
		/// target.
		/// </summary>
		ClickInfo _currentClickInfo;
		/// <summary>
		/// Point-editing state: the polygon being reshaped, the node under the cursor (-1 for
		/// none), the edge index returned by EditPoints_GetVectorClickedOn (-1 for none) and the
		/// position where Add Point inserts a node.
		/// </summary>
		PolygonRegion _editPoints_Region;
		int _editPoints_SelectedNode = -1;
		int _editPoints_StartNode = -1;
		Position _editPoints_NewNodePosition;
		ControlVault.MenuSuite.MenuEx _menuExtender;
		ControlVault.MenuSuite.SkinMenuPainter _skinMenuPainter;
		PlaceObjectEditor _placeObjectEditor = new PlaceObjectEditor();
		/// <summary>
		/// Undo transaction opened when a resize drag starts in Map_OnMouseMove and sent and
		/// cleared on mouse up.
		/// </summary>
		Transaction _undo_Transaction;
		System.Windows.Forms.Timer _emulateTimer = new Timer();
		/// <summary>
		/// Last position pointed at in GPS mode; EmulateTimer_Tick sends it every second while the
		/// left button is held.
		/// </summary>
		Position _currentEmulatePosition;
		/// <summary>
		/// The selected script object when exactly one is selected, else null; PlaceObject_Create
		/// uses it to choose the parent of new objects.
		/// </summary>
		IScriptObject _selectedItem;
		/// <summary>
		/// Fixed at construction: true shows the Edit tool and one create button per place object
		/// type, false shows the GPS tool instead.
		/// </summary>
		bool _isEditor;
		/// <summary>
		/// Maps each Place to the map ID of its position icon, so the icon is created once and then
		/// only moved.
		/// </summary>
		Hashtable _placeToPositionIconID = new Hashtable();
		/// <summary>
		/// Active tool, taken from the Tag of the clicked toolbar button; the mouse handlers branch
		/// on its runtime type (EditMode, GpsMode or MoveMode).
		/// </summary>
		PlaceMode _currentPlaceMode;
		private System.Windows.Forms.ToolStrip _uiToolbar2;
		private System.Windows.Forms.ToolStripComboBox _uiCombo;
		private System.Windows.Forms.ToolStripButton ZoomOut;
		private System.Windows.Forms.ToolStripButton _uiHome;
		private System.Windows.Forms.ToolStripButton _uiZoomIn;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton _uiEditButton;
		private System.Windows.Forms.ToolStripButton _uiMoveButton;
		private System.Windows.Forms.ToolStripButton _uiGPSButton;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;

		/// <summary>
		/// Order matters: InitializeComponent creates the toolbar and menu extender that
		/// Toolbar_Setup and the next line use. The static events attached below hold a reference
		/// to this control until Dispose detaches them with matching handlers.
		/// </summary>
		public PlaceViewControlDesktop(bool isEditor)
		{
			_isEditor = isEditor;

			InitializeComponent();

			Toolbar_Setup();
			_menuExtender.ImageList = ProjectIcons.Instance.ImageList;

			// Wheel events on the control itself zoom the active map one step each.
			this.MouseWheel += new MouseEventHandler(Control_MouseWheel);

			_updateTimer.Tick += new EventHandler(UpdateTimer_Tick);

			EaselEvents.OnSelectionChanged += new EaselEvents.ScriptObjectsEventHandler(Editor_SelectionChanged);
			EaselEvents.OnRefreshObject += new EaselEvents.ScriptObjectEventHandler(Editor_RefreshObject);
			AddRemoveEdit.AddedItem += new AddRemoveEdit.AddRemoveEventHandler(Edit_AddedItem);
			AddRemoveEdit.RemovingItem += new AddRemoveEdit.AddRemoveEventHandler(Edit_RemovingItem);
			RenameEdit.RenamedItem += new RenameEdit.RenamingItemEventHandler(Edit_RenamedItem);
			PropertyEdit.PropertyChanged += new PropertyEdit.PropertyChangingEventHandler(Edit_PropertyChanged);
			MoveEdit.MovedItem += new MoveEdit.MovingItemEventHandler(Edit_MovedItem);
			MoveEdit.MovingItem += new MoveEdit.MovingItemEventHandler(Edit_MovingItem);
			MediascapeManager.Loaded += new MediascapeManager.MediascapeEventHandler(Script_Loaded);
			MediascapeManager.Closing += new MediascapeManager.MediascapeEventHandler(Script_Closing);

			// The emulation timer ticks once a second but is only enabled while the left button is
			// held in GPS mode.
			_emulateTimer.Tick += new EventHandler(EmulateTimer_Tick);
			_emulateTimer.Interval = 1000;
			_emulateTimer.Enabled = false;
		}

		bool _disposed;
		/// <summary>
		/// _disposed makes the cleanup run once even if Dispose is called again. Detaching with new
		/// delegate instances works because delegates for the same method and target compare equal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!_disposed)
				{
					_disposed = true;
					Tracer.Debug("disposed placeviewcontrol desktop");

					// Each place's drawn objects are dropped from the editor before the combo that
					// lists the places is cleared.
					foreach (Place p in _uiCombo.Items)
					{
						_placeObjectEditor.Place_Remove(p);
					}
					_uiCombo.Items.Clear();
					_emulateTimer.Tick -= new EventHandler(EmulateTimer_Tick);
					_emulateTimer.Dispose();

					_updateTimer.Tick -= new EventHandler(UpdateTimer_Tick);
					_updateTimer.Dispose();

					this.MouseWheel -= new MouseEventHandler(Control_MouseWheel);

					_uiCombo.SelectedIndexChanged -= new EventHandler(Combo_SelectedIndexChanged);
					this.Resize -= new EventHandler(Control_Resize);
					this.Load -= new EventHandler(Control_Load);
					EaselEvents.OnSelectionChanged -= new EaselEvents.ScriptObjectsEventHandler(Editor_SelectionChanged);
					EaselEvents.OnRefreshObject -= new EaselEvents.ScriptObjectEventHandler(Editor_RefreshObject);
					AddRemoveEdit.AddedItem -= new AddRemoveEdit.AddRemoveEventHandler(Edit_AddedItem);
					AddRemoveEdit.RemovingItem -= new AddRemoveEdit.AddRemoveEventHandler(Edit_RemovingItem);
					RenameEdit.RenamedItem -= new RenameEdit.RenamingItemEventHandler(Edit_RenamedItem);
					PropertyEdit.PropertyChanged -= new PropertyEdit.PropertyChangingEventHandler(Edit_PropertyChanged);
					MoveEdit.MovedItem -= new MoveEdit.MovingItemEventHandler(Edit_MovedItem);
					MoveEdit.MovingItem -= new MoveEdit.MovingItemEventHandler(Edit_MovingItem);
					MediascapeManager.Loaded -= new MediascapeManager.MediascapeEventHandler(Script_Loaded);
					MediascapeManager.Closing -= new MediascapeManager.MediascapeEventHandler(Script_Closing);

					_placeToPositionIconID.Clear();
					_mouseInfo = null;
					_activeMapControl = null;
					_activePlace = null;
					_currentClickInfo = null;
					_placeObjectEditor = null;
					_selectedItem = null;
					_placeObjectEditor = null;
					Toolbar_Destroy();
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Finishes any point edit so the reshaped polygon is committed as a transaction before the
		/// mediascape closes.
		/// </summary>
		private void Script_Closing(Mediascape scape)
		{
			if (_mouseInfo.EditState == MouseInfo.EditStates.EditingPoints)
			{
				EditPoints_End();
			}
		}

		/// <summary>
		/// Rebuilds the place list from the newly loaded mediascape, which also activates its first
		/// place.
		/// </summary>
		private void Script_Loaded(Mediascape scape)
		{
			Place_FindAll();
		}

		#region Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			this._contextMenu = new System.Windows.Forms.ContextMenu();
			this._menuExtender = new ControlVault.MenuSuite.MenuEx(this.components);
			this._skinMenuPainter = new ControlVault.MenuSuite.SkinMenuPainter(this.components);
			this._uiToolbar2 = new System.Windows.Forms.ToolStrip();
			this._uiCombo = new System.Windows.Forms.ToolStripComboBox();
			this._uiHome = new System.Windows.Forms.ToolStripButton();
			this.ZoomOut = new System.Windows.Forms.ToolStripButton();
			this._uiZoomIn = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this._uiEditButton = new System.Windows.Forms.ToolStripButton();
			this._uiMoveButton = new System.Windows.Forms.ToolStripButton();
			this._uiGPSButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this._uiToolbar2.SuspendLayout();
			this.SuspendLayout();
			// 
			// _menuExtender
			// 
			this._menuExtender.MenuPainter = this._skinMenuPainter;
			// 
			// _skinMenuPainter
			// 
			this._skinMenuPainter.Skin = ControlVault.MenuSuite.Skin.FireOpal;
			// 
			// _uiToolbar2
			// 
			this._uiToolbar2.BackgroundImage = global::GartaFen.Basic.Properties.Resources.ToolbarBackground;
			this._uiToolbar2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._uiToolbar2.Font = new System.Drawing.Font("Tahoma", 7F);
			this._uiToolbar2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._uiToolbar2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._uiCombo,
            this._uiHome,
            this.ZoomOut,
            this._uiZoomIn,
            this.toolStripSeparator2,
            this._uiEditButton,
            this._uiMoveButton,
            this._uiGPSButton,
            this.toolStripSeparator3});
			this._uiToolbar2.Location = new System.Drawing.Point(0, 397);
			this._uiToolbar2.Name = "_uiToolbar2";
			this._uiToolbar2.Padding = new System.Windows.Forms.Padding(0);
			this._uiToolbar2.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this._uiToolbar2.Size = new System.Drawing.Size(672, 35);
			this._uiToolbar2.TabIndex = 2;
			// 
			// _uiCombo
			// 
			this._uiCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._uiCombo.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
			this._uiCombo.ForeColor = System.Drawing.SystemColors.WindowText;
			this._uiCombo.Name = "_uiCombo";
			this._uiCombo.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
			this._uiCombo.Size = new System.Drawing.Size(130, 35);
			this._uiCombo.SelectedIndexChanged += new System.EventHandler(this.Combo_SelectedIndexChanged);
			this._uiCombo.ComboBox.DoubleClick += new System.EventHandler(this.Button_SelectedPlace);
			// 
			// _uiHome
			// 
			this._uiHome.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._uiHome.Image = global::GartaFen.Basic.Properties.Resources.home;
			this._uiHome.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this._uiHome.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._uiHome.Name = "_uiHome";
			this._uiHome.Size = new System.Drawing.Size(23, 32);
			this._uiHome.Text = "Home";
			this._uiHome.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this._uiHome.Click += new System.EventHandler(this.Button_Home);
			// 
			// ZoomOut
			// 
			this.ZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.ZoomOut.Image = global::GartaFen.Basic.Properties.Resources.zoomOut;
			this.ZoomOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.ZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.ZoomOut.Name = "ZoomOut";
			this.ZoomOut.Size = new System.Drawing.Size(23, 32);
			this.ZoomOut.Text = "Zoom Out";
			this.ZoomOut.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.ZoomOut.Click += new System.EventHandler(this.Button_ZoomOut);
			// 
			// _uiZoomIn
			// 
			this._uiZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._uiZoomIn.Image = global::GartaFen.Basic.Properties.Resources.zoomIn;
			this._uiZoomIn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this._uiZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._uiZoomIn.Name = "_uiZoomIn";
			this._uiZoomIn.Size = new System.Drawing.Size(23, 32);
			this._uiZoomIn.Text = "Zoom In";
			this._uiZoomIn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this._uiZoomIn.Click += new System.EventHandler(this.Button_ZoomIn);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 35);
			// 
			// _uiEditButton
			// 
			this._uiEditButton.Checked = true;
			this._uiEditButton.CheckOnClick = true;
			this._uiEditButton.CheckState = System.Windows.Forms.CheckState.Checked;
			this._uiEditButton.Image = global::GartaFen.Basic.Properties.Resources.edit;
			this._uiEditButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this._uiEditButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._uiEditButton.Name = "_uiEditButton";
			this._uiEditButton.Size = new System.Drawing.Size(26, 32);
			this._uiEditButton.Text = "Edit";
			this._uiEditButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this._uiEditButton.Click += new System.EventHandler(this.Tool_Clicked);
			// 
			// _uiMoveButton
			// 
			this._uiMoveButton.CheckOnClick = true;
			this._uiMoveButton.Image = global::GartaFen.Basic.Properties.Resources.move;
			this._uiMoveButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this._uiMoveButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._uiMoveButton.Name = "_uiMoveButton";
			this._uiMoveButton.Size = new System.Drawing.Size(34, 32);
			this._uiMoveButton.Text = "Move";
			this._uiMoveButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this._uiMoveButton.Click += new System.EventHandler(this.Tool_Clicked);
			// 
			// _uiGPSButton
			// 
			this._uiGPSButton.CheckOnClick = true;
			this._uiGPSButton.Image = global::GartaFen.Basic.Properties.Resources.foot;
			this._uiGPSButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this._uiGPSButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._uiGPSButton.Name = "_uiGPSButton";
			this._uiGPSButton.Size = new System.Drawing.Size(28, 32);
			this._uiGPSButton.Text = "GPS";
			this._uiGPSButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this._uiGPSButton.Click += new System.EventHandler(this.Tool_Clicked);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 35);
			// 
			// PlaceViewControlDesktop
			// 
			this.AllowDrop = true;
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Controls.Add(this._uiToolbar2);
			this.Name = "PlaceViewControlDesktop";
			this.Size = new System.Drawing.Size(672, 432);
			this.Load += new System.EventHandler(this.Control_Load);
			this.Resize += new System.EventHandler(this.Control_Resize);
			this._uiToolbar2.ResumeLayout(false);
			this._uiToolbar2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Place

		/// <summary>
		/// Replaces the combo contents with the Place objects in the mediascape and hooks each
		/// through Place_New. Selecting index 0 raises SelectedIndexChanged, which sets
		/// ActivePlace; when that place is already active the setter does nothing.
		/// </summary>
		internal void Place_FindAll()
		{
			IScriptObject[] os = ScriptObjectUtils.FindScriptObjectsOfType(typeof(Place), MediascapeManager.Mediascape, false);
			_uiCombo.Items.Clear();
			_uiCombo.Items.AddRange(os);
			foreach (IScriptObject o in os)
			{
				Place_New(o as Place);
			}

			if (_uiCombo.Items.Count > 0)
			{
				_uiCombo.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Removes the control currently shown, if any, without disposing it, and docks the new one
		/// to fill this control. Map controls additionally get the mouse, object and drag-drop
		/// handlers and accept drops.
		/// </summary>
		private void Place_SetMapControlActive(Control c)
		{
			if (_activeMapControl != null)
			{
				this.Controls.Remove(_activeMapControl);
			}
			if (c != null)
			{
				_activeMapControl = c;
				if (_activeMapControl is Map)
				{
					Map map = (Map)_activeMapControl;
					// Each handler is removed before it is added so a map shown again is not
					// subscribed twice.
					map.OnMouseDown -= new OnMouseDown(Map_OnMouseDown);
					map.OnMouseDown += new OnMouseDown(Map_OnMouseDown);
					map.OnMouseUp -= new OnMouseUp(Map_OnMouseUp);
					map.OnMouseUp += new OnMouseUp(Map_OnMouseUp);
					map.OnMouseMove -= new OnMouseMove(Map_OnMouseMove);
					map.OnMouseMove += new OnMouseMove(Map_OnMouseMove);
					map.OnObjectDown -= new OnObjectDown(Map_OnObjectDown);
					map.OnObjectDown += new OnObjectDown(Map_OnObjectDown);
					map.DragOver -= new DragEventHandler(Map_DragOver);
					map.DragOver += new DragEventHandler(Map_DragOver);
					map.DragDrop -= new DragEventHandler(Map_DragDrop);
					map.DragDrop += new DragEventHandler(Map_DragDrop);
					map.AllowDrop = true;
				}
				// Dock Fill sizes the control to the available area; the Size line only sets its
				// starting size.
				_activeMapControl.Location = new System.Drawing.Point(0, 0);
				_activeMapControl.Dock = DockStyle.Fill;
				_activeMapControl.Size = this.Size;
				this.Controls.Add(_activeMapControl);
			}
			else
			{
				// A null control clears the field, leaving only the toolbar shown.
				_activeMapControl = null;
			}
		}

		/// <summary>
		/// Undoes what Place_FindAll and Place_New set up: drops the place's drawings from the
		/// editor, removes it from the combo and detaches its position handler. Clearing
		/// ActivePlace through the property also takes its map off screen.
		/// </summary>
		internal void Place_Removed(Place p)
		{
			_placeObjectEditor.Place_Remove(p);

			_uiCombo.Items.Remove(p);
			p.PositionChanged -= new Place.PositionEventHandler(Place_PositionChanged);
			if (ActivePlace == p)
			{
				ActivePlace = null;
			}
		}

		/// <summary>
		/// Places without a loaded map are skipped, so they get no position handler. Removing
		/// before adding keeps a place found again by Place_FindAll from being subscribed twice.
		/// </summary>
		private void Place_New(Place p)
		{
			if (p.MapLib != null)
			{
				p.PositionChanged -= new Place.PositionEventHandler(Place_PositionChanged);
				p.PositionChanged += new Place.PositionEventHandler(Place_PositionChanged);
				Place_UpdateAllObjects(p);
			}
		}

		/// <summary>
		/// Each object is drawn or removed through PlaceObject_Changed, which schedules a redraw
		/// only for objects of the active place; a place with no objects would schedule nothing, so
		/// the map is redrawn directly.
		/// </summary>
		private void Place_UpdateAllObjects(Place p)
		{
			ArrayList allObjects = p.GetAllPlaceObjects();
			foreach (PlaceObject o in allObjects)
			{
				PlaceObject_Changed(o, false);
			}
			if (allObjects.Count == 0)
			{
				Map_Redraw();
			}
		}

		private void Place_MapRenamed(Place place)
		{
		}

		/// <summary>
		/// Called when a place's Datafile property changes; the view only needs rebuilding when
		/// that place is the one on screen.
		/// </summary>
		private void Place_MapChanged(Place place)
		{
			if (ActivePlace == place)
			{
				Place_ActivePlaceChanged(place);
			}
		}

		/// <summary>
		/// A place with a map gets its map shown and its zoomer initialised; a place without one
		/// gets a centred message label in the map's spot. Layout is suspended across the swap so
		/// it is laid out once. Objects are redrawn afterwards in both cases, though
		/// PlaceObject_Changed does nothing while the active place has no map.
		/// </summary>
		private void Place_ActivePlaceChanged(Place place)
		{
			if (place == null)
			{
				Place_SetMapControlActive(null);
			}
			else
			{
				this.SuspendLayout();
				if (place.MapLib != null)
				{
					Place_SetMapControlActive(place.MapLib);
					place.MapZoomer.Init(true);
				}
				else
				{
					Tracer.VerboseDebug("placeView:SetPlaceActive Not adding a control as there's no maplib yet");
					System.Windows.Forms.Label l = new System.Windows.Forms.Label();
					l.BackColor = System.Drawing.Color.Transparent;
					l.Text = "The map is missing or not valid. Please replace the map file";
					l.TextAlign = ContentAlignment.MiddleCenter;
					Place_SetMapControlActive(l);
				}
				this.ResumeLayout();
				Tracer.VerboseDebug("placeView:SetPlaceActive '{0}'", place.Name);

				Place_UpdateAllObjects(place);
			}
		}

		/// <summary>
		/// Only places already in the combo can be activated. Setting SelectedItem raises
		/// SelectedIndexChanged, which sets ActivePlace, so the combo and the view stay in step.
		/// </summary>
		public void Place_SetActive(Place place)
		{
			if (_uiCombo.Items.Contains(place))
			{
				_uiCombo.SelectedItem = place;
			}
		}

		#endregion

		#region Button Events

		/// <summary>
		/// The combo selection drives ActivePlace; a non-Place item gives null and clears the view.
		/// </summary>
		private void Combo_SelectedIndexChanged(object sender, EventArgs e)
		{
			ActivePlace = _uiCombo.SelectedItem as Place;
		}

		/// <summary>
		/// Each step multiplies the zoom by 1.3, so two steps from 1.0 give 1.69. Objects that keep
		/// a fixed pixel size are redrawn for the new scale before the map update.
		/// </summary>
		private void Button_ZoomIn(object sender, EventArgs e)
		{
			if (_activePlace != null && _activePlace.MapLib != null)
			{
				_activePlace.MapZoomer.Zoom *= 1.3f;
				RedrawObjectWithPixelScales(_activePlace);
				Map_Redraw();
			}
		}

		/// <summary>
		/// Dividing by 1.3 undoes one zoom-in step up to float rounding, e.g. 1.69 / 1.3 = 1.3.
		/// </summary>
		private void Button_ZoomOut(object sender, EventArgs e)
		{
			if (_activePlace != null && _activePlace.MapLib != null)
			{
				_activePlace.MapZoomer.Zoom /= 1.3f;
				RedrawObjectWithPixelScales(_activePlace);
				Map_Redraw();
			}
		}

		/// <summary>
		/// Resets the zoomer to its home view, then redraws the fixed-pixel objects;
		/// RedrawObjectWithPixelScales ends with a map update when the place has a map.
		/// </summary>
		private void Button_Home(object sender, EventArgs e)
		{
			if (_activePlace != null)
			{
				_activePlace.MapZoomer.Home(true);
				RedrawObjectWithPixelScales(_activePlace);
			}
		}

		/// <summary>
		/// Select the next place as if we changed the combo box.
		/// </summary>
		private void Button_SelectedPlace(object sender, EventArgs e)
		{
			try
			{
				// Cycles forward and wraps: with 3 places and index 2 selected the next index is
				// 3, which wraps to 0; with nothing selected (-1) it becomes 0. With an empty
				// combo, setting index 0 throws and the exception is swallowed.
				int index = _uiCombo.SelectedIndex + 1;
				if (index >= _uiCombo.Items.Count)
				{
					index = 0;
				}
				_uiCombo.SelectedIndex = index;
			}
			catch (Exception)
			{ }
		}
		#endregion

		/// <summary>
		/// Paints the tab background consistent with the rest of Easel
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			GuiUtils.DrawTabPaneBackground(pevent.Graphics, Width, Height);
		}

		/// <summary>
		/// Disabling first makes the timer one-shot: it fires once per Map_ScheduleRedraw burst.
		/// </summary>
		private void UpdateTimer_Tick(object sender, EventArgs e)
		{
			_updateTimer.Enabled = false;
			if (_activePlace != null && _activePlace.MapLib != null)
			{
				Map_Redraw();
			}
		}

		/// <summary>
		/// Loading fills the combo, which also activates the first place.
		/// </summary>
		private void Control_Load(object sender, EventArgs e)
		{
			Place_FindAll();
		}

		/// <summary>
		/// A delta of zero or more zooms in. Each wheel event is one 1.3 step, whatever its size.
		/// </summary>
		private void Control_MouseWheel(object sender, MouseEventArgs e)
		{
			if (e.Delta < 0)
			{
				Button_ZoomOut(sender, e);
			}
			else
			{
				Button_ZoomIn(sender, e);
			}
		}

		/// <summary>
		/// The map is docked to fill, so a resize only needs the active map redrawn.
		/// </summary>
		private void Control_Resize(object sender, EventArgs e)
		{
			if (_activePlace != null && _activePlace.MapLib != null)
			{
				Map_Redraw();
			}
		}

		/// <summary>
		/// Requires an active place with a map. New objects go into the active place unless one of
		/// two cases applies. If the selection is a MapGroup of that place, the object goes into
		/// the group. If the selection is a PlaceObject whose parent is a MapGroup, in that place,
		/// the object goes into that group beside it. The pixel scale is the reciprocal of the map
		/// zoom, e.g. zoom 4 gives 0.25. The new object is then selected.
		/// </summary>
		private void PlaceObject_Create(Type obType, Coordinate coordinate)
		{
			float pixelScale = 1f / (float)_activePlace.MapLib.Zoom;
			IScriptCollection parent = _activePlace;
			if (_selectedItem != null)
			{
				if (_selectedItem is MapGroup)
				{
					MapGroup g = (MapGroup)_selectedItem;
					if (g.Place == _activePlace)
					{
						parent = g;
					}
				}
				// use existing group if the new object is going to be in one
				if (_selectedItem is PlaceObject && _selectedItem.Parent is MapGroup && ((PlaceObject)_selectedItem).Place == _activePlace)
				{
					parent = _selectedItem.Parent;
				}
			}
			PlaceObject newObject = _placeObjectEditor.CreatePlaceObject(obType, coordinate, parent, pixelScale, _activePlace.MapLib);
			EaselEvents.SelectScriptObjects(newObject);
		}

		/// <summary>
		/// Walks up the parent chain, so an object nested in groups still finds its Place; returns
		/// null once no ancestor is a Place.
		/// </summary>
		private Place PlaceObject_FindPlace(PlaceObject po)
		{
			IScriptObject parent = po.Parent;
			while (parent != null)
			{
				if (parent is Place)
				{
					return (Place)parent;
				}
				parent = parent.Parent;
			}
			return null;
		}

		/// <summary>
		/// Takes the place explicitly because callers obtain it in different ways: the object's
		/// Place, a group's Place, or a parent walk. Does nothing when that place's map is not
		/// loaded. The redraw is scheduled, so removing many objects causes one update.
		/// </summary>
		public void PlaceObject_Remove(PlaceObject o, Place place)
		{
			if (place != null && place.MapLib != null)
			{
				Map map = place.MapLib;
				_placeObjectEditor.RemovePlaceObject(map, o);
				Map_ScheduleRedraw();
			}
		}

		/// <summary>
		/// Brings one object's drawing in line with its state, and only for the active place's map:
		/// a visible object is drawn again, a hidden one removed. redrawNow updates the map at
		/// once, as a resize drag needs; otherwise the update is scheduled. Objects of other places
		/// are ignored, except that an object with no Place is removed from the active map.
		/// </summary>
		private void PlaceObject_Changed(PlaceObject o, bool redrawNow)
		{
			if (o != null && _activePlace != null && _activePlace.MapLib != null)
			{
				// remove if the object is not in the current one
				if (o.Place == _activePlace)
				{
					if (!o.Visible)
					{
						PlaceObject_Remove(o, _activePlace);
					}
					else
					{
						_placeObjectEditor.DrawPlaceObject(o, _activePlace.MapLib);
					}
					if (redrawNow)
					{
						_activePlace.MapLib.Update();
					}
					else
					{
						Map_ScheduleRedraw();
					}
				}
				// remove if the object has no place (ie. been removed from the ScriptMap)
				if (o.Place == null)
				{
					PlaceObject_Remove(o, _activePlace);
				}
			}
		}

		/// <summary>
		/// Updates every object in the group and in its nested groups; items of other types are
		/// skipped.
		/// </summary>
		private void Group_UpdateItemsRecursive(MapGroup g)
		{
			foreach (IScriptObject os in g.Items)
			{
				if (os is PlaceObject)
				{
					PlaceObject_Changed((PlaceObject)os, false);
				}
				else if (os is MapGroup)
				{
					Group_UpdateItemsRecursive((MapGroup)os);
				}
			}
		}

		/// <summary>
		/// Removes the drawings of every object in the group and its nested groups; nested objects
		/// are removed from the outer group's place.
		/// </summary>
		private void Group_RemoveItemsRecursive(MapGroup g)
		{
			foreach (IScriptObject os in g.Items)
			{
				if (os is PlaceObject)
				{
					PlaceObject_Remove((PlaceObject)os, g.Place);
				}
				else if (os is MapGroup)
				{
					Group_RemoveItemsRecursive((MapGroup)os);
				}
			}
		}

		/// <summary>
		/// Shifts an object by a coordinate offset through the drawer registered for its runtime
		/// type. Types without a drawer are left alone, and any failure is logged rather than
		/// thrown.
		/// </summary>
		public void PlaceObject_Shift(PlaceObject ob, Coordinate shift)
		{
			try
			{
				var drawer = _placeObjectEditor.GetPlaceObjectDrawer(ob.GetType());
				if (drawer != null)
				{
					drawer.ShiftPlaceObject(_placeObjectEditor, ob.Place.MapLib, ob, shift);
				}
			}
			catch (Exception e)
			{
				Tracer.Error("Couldn't shift place object {0} Error: {1}", ob.Name, e.Message);
			}
		}

		/// <summary>
		/// Which object(s) are clicked on?
		/// </summary>
		private ClickInfo GetClickInfoForPoint(IDrawObject previousDrawObject, Position pos)
		{
			// Starting from the draw object the map reported, each object under the point is
			// checked in turn. A hit on a place object wins; otherwise a hit on a
			// selection-rectangle handle sets EdgeClicked and the handle part. If neither matches,
			// the map supplies the next object under the position after the current one. When none
			// remain, the returned ClickInfo has a null PlaceObject.
			IDrawObject drawObject = previousDrawObject;
			Map map = _activePlace.MapLib;

			ClickInfo clickInfo = new ClickInfo();
			while (drawObject != null)
			{
				int id = _placeObjectEditor.GetIDFromIDrawObject(drawObject);
				clickInfo.PlaceObject = _placeObjectEditor.FindPlaceObjectFromID(id);
				if (clickInfo.PlaceObject == null)
				{
					clickInfo.PlaceObject = _placeObjectEditor.FindSelectionRectanglePart(id, out clickInfo.SelectedEdge);
					if (clickInfo.PlaceObject != null)
					{
						Tracer.Debug("Clicked on SelectionRectangle '{0}' on object '{1}'", clickInfo.SelectedEdge, clickInfo.PlaceObject.Name);
						clickInfo.EdgeClicked = true;
						break;
					}
				}
				// found a placeObject, so nav
				if (clickInfo.PlaceObject != null)
				{
					break;
				}

				// try the next object under the cursor
				drawObject = map.GetByPosition(pos, drawObject);
			}
			return clickInfo;
		}

		/// <summary>
		/// Goes through all the objects and redraws the ones 
		/// that need to keep pixel scales as you zoom.
		/// </summary>
		private void RedrawObjectWithPixelScales(Place place)
		{
			if (place.MapLib != null)
			{
				foreach (PlaceObject o in place.GetAllPlaceObjects())
				{
					// An immediate map Update follows the loop, so the new zoom shows at once
					// rather than only after the redraw that PlaceObject_Changed schedules.
					if (o is IRedrawOnZoom || _placeObjectEditor.IsSelected(o))
					{
						PlaceObject_Changed(o, false);
					}
				}
				place.MapLib.Update();
			}
		}

		/// <summary>
		/// Disabling then enabling restarts the countdown, so calls closer together than 100 ms end
		/// in a single redraw 100 ms after the last of them.
		/// </summary>
		private void Map_ScheduleRedraw()
		{
			_updateTimer.Enabled = false;
			_updateTimer.Interval = 100; // how often we'll update while moving, resizing, etc
			_updateTimer.Enabled = true;
		}

		/// <summary>
		/// Also cancels any pending scheduled redraw, since this update covers it.
		/// </summary>
		private void Map_Redraw()
		{
			_updateTimer.Enabled = false;
			if (_activePlace != null && _activePlace.MapLib != null)
			{
				_activePlace.MapLib.Update();
			}
		}
		/// <summary>
		/// Raised when a press lands on a map object. In edit mode the left button either arms a
		/// possible drag of the hit object, selecting it if needed, or, while editing points, picks
		/// the node under the cursor. The right button only selects the hit object. In every mode
		/// the press then falls through to Map_OnMouseDown for the shared click handling.
		/// </summary>
		private void Map_OnObjectDown(System.Windows.Forms.MouseButtons Button, short Shift, Position objPosition, Point objPoint, IDrawObject objDrawObject)
		{
			if (_currentPlaceMode is EditMode)
			{
				if (_mouseInfo.EditState == MouseInfo.EditStates.Normal)
				{
					// No hit test is made while editing points; the click info then keeps what the
					// last mouse up left, normally an empty one.
					_currentClickInfo = GetClickInfoForPoint(objDrawObject, objPosition);
				}

				switch (Button)
				{
					case MouseButtons.Left:
						switch (_mouseInfo.EditState)
						{
							case MouseInfo.EditStates.Normal:
								if (_currentClickInfo.PlaceObject != null)
								{
									Tracer.Information("You chose object '{0}'", _currentClickInfo.PlaceObject.Name);
									if (_currentClickInfo.EdgeClicked)
									{
										Tracer.Information("- using selection rectangle part '{0}'", _currentClickInfo.SelectedEdge);
									}
									// 'wait for drag' means we won't make a copy of the points until we know they
									// intend to drag instead of just select (mouse up)
									_mouseInfo.DragState = MouseInfo.DragStates.WaitForDrag;
									_placeObjectEditor.PrepareForDragging();

									if (!_placeObjectEditor.IsSelected(_currentClickInfo.PlaceObject))
									{
										EaselEvents.SelectScriptObjects(_currentClickInfo.PlaceObject);
									}
								}
								break;
							case MouseInfo.EditStates.EditingPoints:
								// A miss gives -1, which also clears any node chosen earlier.
								int index = _placeObjectEditor.EditPoints_GetNodeIndexFromID(_placeObjectEditor.GetIDFromIDrawObject(objDrawObject));
								if (index != -1)
								{
									Tracer.Information("Clicked on node " + index);
									_mouseInfo.DragState = MouseInfo.DragStates.MovingPolygonPoint;
								}
								_editPoints_SelectedNode = index;
								break;
						}
						break;
					case MouseButtons.Right:
						switch (_mouseInfo.EditState)
						{
							case MouseInfo.EditStates.Normal:
								// Selecting on the press means the menu built on release refers to
								// the object that is now selected.
								if (_currentClickInfo != null && !_placeObjectEditor.IsSelected(_currentClickInfo.PlaceObject))
								{
									EaselEvents.SelectScriptObjects(_currentClickInfo.PlaceObject);
								}
								break;
							case MouseInfo.EditStates.EditingPoints:
								break;
						}
						break;
				}
			}
			Map_OnMouseDown(Button, Shift, objPosition, objPoint);
		}

		/// <summary>
		/// Double clicks are detected by time alone. A press less than 500 ms after the recorded
		/// one is a double click and resets the record to 0, so a third quick press starts a new
		/// pair. E.g. presses at ticks 10000 and 10300 form a double click, and one at 10450 is
		/// then single. The press point and coordinate are recorded as the origin for every drag.
		/// </summary>
		private void Map_OnMouseDown(System.Windows.Forms.MouseButtons Button, short Shift, Position objPosition, Point objPoint)
		{
			bool doubleClick = false;
			int timeOfClick = System.Environment.TickCount;
			if (timeOfClick - _mouseInfo.TimeOfLastClick < _doubleClickTimeMS)
			{
				doubleClick = true;
				_mouseInfo.TimeOfLastClick = 0;
			}
			else
			{
				_mouseInfo.TimeOfLastClick = timeOfClick;
			}
			_mouseInfo.StartPoint = objPoint;
			_mouseInfo.StartCoordinate = LocationUtils.PositionToCoordinate(objPosition);

			if (Button == System.Windows.Forms.MouseButtons.Left)
			{
				if (_currentPlaceMode is EditMode)
				{
					switch (_mouseInfo.EditState)
					{
						case MouseInfo.EditStates.Normal:
							// A press with no object hit pans. A single press on a polygon does
							// nothing more here, and a double press starts editing its points.
							if (_currentClickInfo == null || _currentClickInfo.PlaceObject == null)
							{
								_mouseInfo.DragState = MouseInfo.DragStates.Scroll;
							}
							else if (_currentClickInfo != null && _currentClickInfo.PlaceObject is PolygonRegion)
							{
								if (doubleClick)
								{
									EditPoints_Start(_currentClickInfo.PlaceObject as PolygonRegion);
								}
							}
							break;

						case MouseInfo.EditStates.EditingPoints:
							// Dormant means the press missed every node, because Map_OnObjectDown
							// sets MovingPolygonPoint on a node hit.
							if (_mouseInfo.DragState == MouseInfo.DragStates.Dormant)
							{
								// clicked somewhere else
								if (_currentClickInfo != null && _currentClickInfo.PlaceObject != _editPoints_Region)
								{
									_mouseInfo.DragState = MouseInfo.DragStates.Scroll;
								}
								// A double press away from the nodes finishes editing and commits
								// the new shape.
								if (doubleClick)
								{
									EditPoints_End();
								}
							}
							break;
					}
				}
				else if (_currentPlaceMode is GpsMode)
				{
					// GPS mode sends the pressed position at once; the timer then repeats it every
					// second until mouse up.
					_currentEmulatePosition = objPosition.Copy();
					EmulateTimer_Tick(_emulateTimer, EventArgs.Empty);
					_emulateTimer.Enabled = true;
				}
				else if (_currentPlaceMode is MoveMode)
				{
					// In Move mode every left press pans, even one on an object.
					_mouseInfo.DragState = MouseInfo.DragStates.Scroll;
				}
			}
		}

		/// <summary>
		/// The current point and coordinate are recorded on every move, before the drag cases read
		/// DistancePixels and CoordinateDifference from _mouseInfo. The actions only run while the
		/// left button is held.
		/// </summary>
		private void Map_OnMouseMove(System.Windows.Forms.MouseButtons Button, short Shift, Position objPosition, Point objPoint)
		{
			_mouseInfo.CurrentPoint = objPoint;
			_mouseInfo.CurrentCoordinate = LocationUtils.PositionToCoordinate(objPosition);

			if (Button == MouseButtons.Left)
			{
				switch (_mouseInfo.EditState)
				{
					case MouseInfo.EditStates.Normal:
						switch (_mouseInfo.DragState)
						{
							case MouseInfo.DragStates.Dormant:
								break;
							// Handle scrolling the map view when the mouse grabs empty space
							case MouseInfo.DragStates.Scroll:
								// Move-mode panning also lands here, because that tool never
								// leaves the Normal edit state.
								Position pos = _activePlace.MapZoomer.CurrentPosition;
								pos.Easting -= _mouseInfo.CoordinateDifference.X;
								pos.Northing -= _mouseInfo.CoordinateDifference.Y;
								_activePlace.MapZoomer.CurrentPosition = pos;
								break;

							// Move or resize a PlaceObject
							case MouseInfo.DragStates.Transforming:
								// Resizing records into the transaction opened when the drag began
								// and redraws immediately.
								_placeObjectEditor.TransformPlaceObject(_activePlace.MapLib, _currentClickInfo.PlaceObject, _currentClickInfo.SelectedEdge, _undo_Transaction, _mouseInfo.StartPoint, _mouseInfo.CurrentPoint);
								PlaceObject_Changed(_currentClickInfo.PlaceObject, true);
								break;
							case MouseInfo.DragStates.Moving:
								// align the objects centre with the cursor
								Point translatedPoint = new Point(objPoint.X - _mouseInfo.StartPoint.X, objPoint.Y - _mouseInfo.StartPoint.Y);
								Coordinate translatedPosition = LocationUtils.PositionToCoordinate(objPosition);
								translatedPosition.X -= _mouseInfo.StartCoordinate.X;
								translatedPosition.Y -= _mouseInfo.StartCoordinate.Y;
								PlaceObject targetObject = _currentClickInfo.PlaceObject;
								_placeObjectEditor.TempShiftPlaceObject(_activePlace.MapLib, targetObject, translatedPoint, translatedPosition);
								Map_Redraw();
								break;

							case MouseInfo.DragStates.WaitForDrag:
								// Moving or resizing only starts once the cursor is more than 5
								// pixels from the press, so a small jiggle stays a plain selection
								// click. A press on a handle becomes a resize with a new undo
								// transaction; any other press becomes a move.
								if (_mouseInfo.DistancePixels > 5)
								{
									if (_currentClickInfo.EdgeClicked)
									{
										_mouseInfo.DragState = MouseInfo.DragStates.Transforming;
										_undo_Transaction = new Transaction("Resize " + _currentClickInfo.PlaceObject.Name);
									}
									else
									{
										_mouseInfo.DragState = MouseInfo.DragStates.Moving;
									}
								}
								break;
						}
						break;

					case MouseInfo.EditStates.EditingPoints:
						switch (_mouseInfo.DragState)
						{
							// Handle scrolling the map view when the mouse grabs empty space
							case MouseInfo.DragStates.Scroll:
								Position pos = _activePlace.MapZoomer.CurrentPosition;
								pos.Easting -= _mouseInfo.CoordinateDifference.X;
								pos.Northing -= _mouseInfo.CoordinateDifference.Y;
								_activePlace.MapZoomer.CurrentPosition = pos;
								break;

							case MouseInfo.DragStates.MovingPolygonPoint:
								// The selected node follows the cursor, and the map is redrawn on
								// each move so the polygon reshapes live.
								_placeObjectEditor.EditPoints_MovePolygonPoint(_editPoints_SelectedNode, _editPoints_Region, objPosition);
								Map_Redraw();
								break;
						}
						break;
				}
			}
			// In GPS mode the emulated position follows the mouse whether or not a button is held;
			// it is only sent while the emulation timer runs.
			if (_currentPlaceMode is GpsMode && _activePlace != null)
			{
				_currentEmulatePosition = objPosition.Copy();
			}
		}

		/// <summary>
		/// Ends whatever the press started. A resize sends its transaction, a move is committed,
		/// and a press that never passed the drag threshold is dropped. In edit mode a right
		/// release opens the object menu or the point-editing menu. In every case GPS emulation
		/// stops and the click info is reset.
		/// </summary>
		private void Map_OnMouseUp(System.Windows.Forms.MouseButtons Button, short Shift, Position objPosition, Point objPoint)
		{
			if (Button == MouseButtons.Left)
			{
				switch (_mouseInfo.EditState)
				{
					case MouseInfo.EditStates.Normal:
						switch (_mouseInfo.DragState)
						{
							case MouseInfo.DragStates.Dormant:
								break;

							case MouseInfo.DragStates.Scroll:
								_mouseInfo.DragState = MouseInfo.DragStates.Dormant;
								break;

							case MouseInfo.DragStates.Transforming:
								Tracer.Debug("Editing complete");
								_undo_Transaction.Send();
								_undo_Transaction = null;
								_mouseInfo.DragState = MouseInfo.DragStates.Dormant;
								break;


							case MouseInfo.DragStates.Moving:
								Tracer.Debug("Moving complete");
								_mouseInfo.DragState = MouseInfo.DragStates.Dormant;
								// The committed shift runs from the press coordinate to the last
								// move coordinate, e.g. from (5,5) to (8,3) gives (3,-2). This
								// single ShiftPlaceObject call is what persists the move.
								Coordinate shift = new Coordinate(_mouseInfo.CurrentCoordinate.X - _mouseInfo.StartCoordinate.X, _mouseInfo.CurrentCoordinate.Y - _mouseInfo.StartCoordinate.Y);
								_placeObjectEditor.ShiftPlaceObject(_activePlace.MapLib, _currentClickInfo.PlaceObject, shift);
								break;

							case MouseInfo.DragStates.WaitForDrag:
								Tracer.Debug("Drag cancelled as mouse didn't move enough");
								_mouseInfo.DragState = MouseInfo.DragStates.Dormant;
								break;
						}
						break;

					case MouseInfo.EditStates.EditingPoints:
						switch (_mouseInfo.DragState)
						{
							case MouseInfo.DragStates.Scroll:
								_mouseInfo.DragState = MouseInfo.DragStates.Dormant;
								break;

							case MouseInfo.DragStates.MovingPolygonPoint:
								// The node is released so the next press must hit a node again.
								_editPoints_SelectedNode = -1;
								_mouseInfo.DragState = MouseInfo.DragStates.Dormant;
								break;

							case MouseInfo.DragStates.Dormant:
								_editPoints_SelectedNode = -1;
								break;
						}
						break;
				}
			}
			else if (Button == MouseButtons.Right)
			{
				if (_currentPlaceMode is EditMode)
				{
					switch (_mouseInfo.EditState)
					{
						case MouseInfo.EditStates.Normal:
							ContextMenu_Show(objPosition, objPoint, ContextMenu_Fill());
							break;

						case MouseInfo.EditStates.EditingPoints:
							ContextMenu_Show(objPosition, objPoint, EditPoints_FillContextMenu(objPosition, objPoint));
							break;
					}
				}
			}

			if (_currentPlaceMode is GpsMode)
			{
				_emulateTimer.Enabled = false;
			}

			// A fresh empty ClickInfo means the next press has no target unless Map_OnObjectDown
			// finds one.
			_currentClickInfo = new ClickInfo();
		}

		/// <summary>
		/// A drop is accepted over a region or a speaker on the active map. Over any other place
		/// object the handler returns without setting the effect. With no object or no map the
		/// effect is None.
		/// </summary>
		private void Map_DragOver(object sender, DragEventArgs e)
		{
			if (_activePlace != null && _activePlace.MapLib != null)
			{
				Map map = _activePlace.MapLib;
				Point screenPoint = new Point(e.X, e.Y);
				PlaceObject po = GetPlaceObjectDraggedOver(screenPoint, map);
				if (po != null)
				{
					if (po is BaseRegion || po is Speaker)
					{
						e.Effect = DragDropEffects.All;
					}
					return;
				}
			}
			e.Effect = DragDropEffects.None;
		}

		private PlaceObject GetPlaceObjectDraggedOver(Point screenPoint, Map map)
		{
			// Drag events give screen coordinates, so the point is turned into map client
			// coordinates and then a map position. Only the first object the map returns there is
			// checked.
			System.Drawing.Point clientPoint = map.PointToClient(new System.Drawing.Point(screenPoint.X, screenPoint.Y));
			Position pos = LocationUtils.PointOnControlToPosition(new Point(clientPoint.X, clientPoint.Y), map);
			IDrawObject drawObject = map.GetByPosition(pos, null);
			if (drawObject != null)
			{
				int id = _placeObjectEditor.GetIDFromIDrawObject(drawObject);
				PlaceObject po = _placeObjectEditor.FindPlaceObjectFromID(id);
				return po;
			}
			return null;
		}

		/// <summary>
		/// The dragged data is read as a string name and looked up in the mediascape; names not
		/// found are ignored. Over a region a wizard starts with the file and region. Over a
		/// speaker an audio file becomes its AudioName in one undoable transaction; other files
		/// only show a warning. A redraw is scheduled after any drop on the active map.
		/// </summary>
		private void Map_DragDrop(object sender, DragEventArgs e)
		{
			if (_activePlace != null && _activePlace.MapLib != null)
			{
				Map map = _activePlace.MapLib;
				Point screenPoint = new Point(e.X, e.Y);
				PlaceObject po = GetPlaceObjectDraggedOver(screenPoint, map);
				if (po != null)
				{
					string filename = e.Data.GetData(typeof(string)) as string;
					IScriptObject draggedFile = MediascapeManager.Mediascape.GetScriptObject(filename);
					if (draggedFile != null)
					{
						if (po is BaseRegion)
						{
							EaselEvents.StartWizard(draggedFile, po);
						}
						if (po is Speaker)
						{
							Speaker s = (Speaker)po;
							if (draggedFile is Audio)
							{
								Transaction t = new Transaction("Drop " + filename + " onto " + s.Name);
								t.AddEdit(new PropertyEdit(s, "AudioName", filename));
								t.Send();
								EaselEvents.SelectScriptObjects(s);
								MessageBoxEx.Show("", "The speaker will play audio '" + filename + "'", MessageBoxEx.Images.Info, Form.ActiveForm);
							}
							else
							{
								MessageBoxEx.Show("Warning", "You can only drop audio onto a speaker", MessageBoxEx.Images.Cross, Form.ActiveForm);
							}
						}
					}
				}
				Map_ScheduleRedraw();
			}
		}

		/// <summary>
		/// Builds the point-editing menu from what lies under the right click. On a node it offers
		/// Delete Point and keeps that node. Otherwise, over an edge of the region, it offers Add
		/// Point and keeps the edge index and position for ContextMenu_AddNode. A divider follows
		/// either item, and Finish Point Editing always comes last, so a click on empty map gives
		/// only that item.
		/// </summary>
		private MenuItem[] EditPoints_FillContextMenu(Position position, Point point)
		{
			Map map = _activePlace.MapLib;
			MenuItem item = null;
			ArrayList items = new ArrayList();

			// get node index if we're over one while editing points
			IDrawObject drawObject = map.GetByPosition(position, null);
			// Overwrites any node chosen by an earlier left press; -1 when the click is not on a
			// node.
			_editPoints_SelectedNode = _placeObjectEditor.EditPoints_GetNodeIndexFromID(_placeObjectEditor.GetIDFromIDrawObject(drawObject));

			// delete point: only while hovering over a point
			if (_editPoints_SelectedNode != -1)
			{
				item = new MenuItem("Delete Point");
				item.Click += new EventHandler(ContextMenu_DeleteNode);
				_menuExtender.SetImageIndex(item, ProjectIcons.Instance.GetImageIndexFromFilename("delete.gif"));
				items.Add(item);
			}
			else
			{
				_editPoints_StartNode = _placeObjectEditor.EditPoints_GetVectorClickedOn(_editPoints_Region, position);
				if (_editPoints_StartNode != -1)
				{
					item = new MenuItem("Add Point");
					item.Click += new EventHandler(ContextMenu_AddNode);
					_editPoints_NewNodePosition = position;
					_menuExtender.SetImageIndex(item, ProjectIcons.Instance.GetImageIndexFromFilename("newPoint.gif"));
					items.Add(item);
				}
			}
			// add a divider
			if (items.Count > 0)
			{
				item = new MenuItem("-");
				_menuExtender.SetImageIndex(item, -1);
				items.Add(item);
			}

			// finish: always shown in edit points mode
			item = new MenuItem("Finish Point Editing");
			item.Click += new EventHandler(ContextMenu_EndEditPoints);
			_menuExtender.SetImageIndex(item, ProjectIcons.Instance.GetImageIndexFromFilename("tick.gif"));
			items.Add(item);

			return (MenuItem[])items.ToArray(typeof(MenuItem));
		}

		/// <summary>
		/// Enters point editing for one polygon: the editor shows its nodes, the map is redrawn and
		/// the mouse state switches so later presses act on nodes. A null region leaves every state
		/// unchanged.
		/// </summary>
		private void EditPoints_Start(PolygonRegion region)
		{
			_editPoints_Region = region as PolygonRegion;
			if (_editPoints_Region != null)
			{
				Tracer.Information("In edit points mode..");
				Tracer.Information("Editing object '{0}'", _editPoints_Region.Name);
				_placeObjectEditor.EditPoints_PrepareForEditing(_editPoints_Region, true);
				Map_Redraw();
				_mouseInfo.EditState = MouseInfo.EditStates.EditingPoints;
				_mouseInfo.DragState = MouseInfo.DragStates.Dormant;
			}
		}

		/// <summary>
		/// Leaves point editing and commits the changed nodes as one transaction. The edit is
		/// finalised into the transaction before the node display is turned off, and the
		/// transaction is sent last. Does nothing when no region is being edited.
		/// </summary>
		private void EditPoints_End()
		{
			if (_editPoints_Region != null)
			{
				// end editpoints here
				_mouseInfo.EditState = MouseInfo.EditStates.Normal;
				Tracer.Information("Finished editing object '{0}'", _editPoints_Region.Name);
				// The edit state is already Normal when the transaction is sent, so any edit event
				// handled here during Send does not call this method again.
				Transaction t = new Transaction("Edit Points");
				_placeObjectEditor.EditPoints_FinalizeEdit(_editPoints_Region, t);
				_placeObjectEditor.EditPoints_PrepareForEditing(_editPoints_Region, false);
				t.Send();
				_editPoints_Region = null;
			}
		}

		/// <summary>
		/// Replaces the menu items, then opens the menu at the click point moved by the gap between
		/// the map's current Position in point space and the map's centre. E.g. a 600x400 map whose
		/// Position lies at (500,300) gives a shift of (200,100), so a click at (520,310) opens the
		/// menu at (320,210).
		/// </summary>
		private void ContextMenu_Show(Position objPosition, Point objPoint, MenuItem[] menuItems)
		{
			_contextMenu.MenuItems.Clear();
			_contextMenu.MenuItems.AddRange(menuItems);

			// centre on the map
			Map map = _activePlace.MapLib;
			Position mapPosition = map.Position;
			Point mapPoint = map.Position2Point(mapPosition);
			int shiftX = mapPoint.X - map.Width / 2;
			int shiftY = mapPoint.Y - map.Height / 2;

			// Kept for ContextMenu_Add, which runs only when an item is picked.
			_contextMenuGpsPosition = objPosition;
			_contextMenu.Show(this, new System.Drawing.Point(objPoint.X - shiftX, objPoint.Y - shiftY));
		}

		/// <summary>
		/// This is a bit ugly, we get an object of a particular type
		/// to create, but we want to place it at the last position the context
		/// menu was displayed at.
		/// </summary>
		private void ContextMenu_Add(object sender, EventArgs e)
		{
			if (_activePlace != null)
			{
				Coordinate coordinate = LocationUtils.PositionToCoordinate(_contextMenuGpsPosition);
				MenuItemEx mi = (MenuItemEx)sender;
				// The Tag holds the place object type set by ContextMenu_Fill.
				Type t = mi.Tag as Type;
				PlaceObject_Create(t, coordinate);
			}
		}

		/// <summary>
		/// Removal goes through a named transaction with an AddRemoveEdit (false meaning remove)
		/// rather than touching the map directly.
		/// </summary>
		private void ContextMenu_Delete(object sender, EventArgs e)
		{
			if (_activePlace != null)
			{
				MenuItemEx mi = (MenuItemEx)sender;
				PlaceObject deleteItem = mi.Tag as PlaceObject;
				if (deleteItem != null)
				{
					Transaction t = new Transaction(string.Format("Delete '{0}'", deleteItem.Name));
					AddRemoveEdit e0 = new AddRemoveEdit(deleteItem, deleteItem.Parent, false);
					t.AddEdit(e0);
					t.Send();
				}
			}
		}

		private void ContextMenu_EndEditPoints(object sender, EventArgs e)
		{
			EditPoints_End();
		}

		/// <summary>
		/// The Tag holds the polygon set by ContextMenu_Fill; any other tag gives null, which
		/// EditPoints_Start ignores.
		/// </summary>
		private void ContextMenu_EditPoints(object sender, EventArgs e)
		{
			MenuItemEx mi = (MenuItemEx)sender;
			EditPoints_Start(mi.Tag as PolygonRegion);

		}

		/// <summary>
		/// Uses the edge index and position captured when the menu was built, not the current mouse
		/// position.
		/// </summary>
		private void ContextMenu_AddNode(object sender, EventArgs e)
		{
			if (_editPoints_Region != null && _editPoints_StartNode != -1)
			{
				_placeObjectEditor.EditPoints_AddNode(_editPoints_Region, _editPoints_NewNodePosition, _editPoints_StartNode);
				Map_Redraw();
			}
		}

		/// <summary>
		/// Uses the node captured when the menu was built.
		/// </summary>
		private void ContextMenu_DeleteNode(object sender, EventArgs e)
		{
			if (_editPoints_Region != null && _editPoints_SelectedNode != -1)
			{
				_placeObjectEditor.EditPoints_DeleteNode(_editPoints_Region, _editPoints_SelectedNode);
				Map_Redraw();
			}
		}

		/// <summary>
		/// The draw order changes on the map, and the object moves to the end of its parent's items
		/// so its place among its siblings reflects the new order. ContextMenu_SendToBack moves it
		/// to index 0 instead.
		/// </summary>
		private void ContextMenu_BringToFront(object sender, EventArgs e)
		{
			MenuItemEx mi = sender as MenuItemEx;
			PlaceObject po = mi.Tag as PlaceObject;
			if (po != null && po.Parent != null)
			{
				_placeObjectEditor.BringToFront(_activePlace.MapLib, po);
				IScriptCollection parent = po.Parent;
				parent.Items.Remove(po);
				parent.Items.Add(po);
			}
			Map_Redraw();
		}

		private void ContextMenu_SendToBack(object sender, EventArgs e)
		{
			MenuItemEx mi = sender as MenuItemEx;
			PlaceObject po = mi.Tag as PlaceObject;
			if (po != null && po.Parent != null)
			{
				_placeObjectEditor.SendToBack(_activePlace.MapLib, po);
				IScriptCollection parent = po.Parent;
				parent.Items.Remove(po);
				parent.Items.Insert(0, po);
			}
			Map_Redraw();
		}

		/// <summary>
		/// After a right click on an object, lists Edit Points (polygons only), Send to Back, Bring
		/// to Front and Delete, each tagged with that object. A divider then separates these from
		/// one Add item per place object type. E.g. a polygon gives four object items, a divider
		/// and the Add items; empty map gives only the Add items.
		/// </summary>
		private MenuItem[] ContextMenu_Fill()
		{
			ArrayList items = new ArrayList();
			MenuItemEx item = null;

			PlaceObject deleteItem;
			if (_currentClickInfo != null)
			{
				deleteItem = _currentClickInfo.PlaceObject;
				if (deleteItem != null)
				{
					// edit points: if clicked on region		
					if (deleteItem is GartaFen.Location.PolygonRegion)
					{
						item = new MenuItemEx("Edit Points");
						item.Click += new EventHandler(ContextMenu_EditPoints);
						item.Tag = _currentClickInfo.PlaceObject;
						_menuExtender.SetImageIndex(item, ProjectIcons.Instance.GetImageIndexFromFilename("points.gif"));
						items.Add(item);
					}

					// order
					item = new MenuItemEx("Send to Back");
					item.Tag = deleteItem;
					item.Click += new EventHandler(ContextMenu_SendToBack);
					_menuExtender.SetImageIndex(item, ProjectIcons.Instance.GetImageIndexFromFilename("sendToBack.gif"));
					items.Add(item);

					item = new MenuItemEx("Bring to Front");
					item.Tag = deleteItem;
					item.Click += new EventHandler(ContextMenu_BringToFront);
					_menuExtender.SetImageIndex(item, ProjectIcons.Instance.GetImageIndexFromFilename("bringToFront.gif"));
					items.Add(item);

					// delete
					item = new MenuItemEx("Delete");
					item.Tag = deleteItem;
					item.Click += new EventHandler(ContextMenu_Delete);
					_menuExtender.SetImageIndex(item, ProjectIcons.Instance.GetImageIndexFromFilename("delete.gif"));
					items.Add(item);
				}
			}
			// add a divider
			if (items.Count > 0)
			{
				item = new MenuItemEx("-");
				_menuExtender.SetImageIndex(item, -1);
				items.Add(item);
			}
			// add the possible objects at this spot
			Type[] types = GetPlaceObjectTypes();
			foreach (Type t in types)
			{
				string niceName = TypeUtils.MakeFriendlyName(t.Name);
				string messagePrefix = "Add ";
				item = new MenuItemEx(messagePrefix + niceName);
				item.Tag = t;
				item.Click += new EventHandler(ContextMenu_Add);
				_menuExtender.SetImageIndex(item, ProjectIcons.Instance.GetImageIndexForType(t));
				items.Add(item);
			}
			return (MenuItem[])items.ToArray(typeof(MenuItem));
		}

		/// <summary>
		/// Whether PlaceObject is an interface is tested at run time, and the matching TypeUtils
		/// search is used: implementers for an interface, subclasses for a class. If a
		/// ReflectionTypeLoadException is thrown it is logged and the method returns null.
		/// </summary>
		private Type[] GetPlaceObjectTypes()
		{
			Type interfaceType = typeof(PlaceObject);
			Type[] types = null;
			if (interfaceType.IsInterface)
			{
				try
				{
					types = TypeUtils.GetTypesWithInterface(interfaceType, false, true);
				}
				catch (ReflectionTypeLoadException e)
				{
					Tracer.Error("Can't load all types. Message:" + e.Message);
				}
			}
			else
			{
				try
				{
					types = TypeUtils.GetTypesOfClass(interfaceType, true);
				}
				catch (ReflectionTypeLoadException e)
				{
					Tracer.Error("Can't load all types. Message:" + e.Message);
				}
			}
			return types;
		}

		/// <summary>
		/// Keeps one position icon per place on that place's map. The ID is looked up in
		/// _placeToPositionIconID, and the icon is created on first use. If the icon cannot be
		/// created the failure is logged and the position is not shown. Otherwise the icon moves to
		/// the given map coordinate. The redraw is scheduled, so frequent position updates collapse
		/// into one.
		/// </summary>
		private void Place_PositionChanged(Place place, double mapX, double mapY)
		{
			if (place.MapLib != null)
			{
				GpsViewNET.Icon icon;
				icon = place.MapLib.GetByID(GetPositionIconID(place)) as GpsViewNET.Icon;
				if (icon == null)
				{
					try
					{
						icon = place.MapLib.NewIcon(_positionIconName);
						_placeToPositionIconID[place] = icon.ID;
					}
					catch (Exception)
					{
						Tracer.VerboseDebug("Can't find pin icon: '{0}'", _positionIconName);
					}
				}
				if (icon != null)
				{
					icon.Position = LocationUtils.CoordinateToPosition(new Coordinate(mapX, mapY), place.MapLib);
				}
				Map_ScheduleRedraw();
			}
		}

		/// <summary>
		/// -1 stands for a place that has no icon yet.
		/// </summary>
		private int GetPositionIconID(Place place)
		{
			int id = -1;
			if (_placeToPositionIconID.Contains(place))
			{
				id = (int)_placeToPositionIconID[place];
			}
			return id;
		}

		/// <summary>
		/// If the active place's parent is a GPS object, the position is raised through it as a
		/// location; otherwise the place is updated directly from the latitude and longitude.
		/// </summary>
		private void EmulateTimer_Tick(object sender, EventArgs e)
		{
			if (_currentEmulatePosition != null && _activePlace != null)
			{
				GPS gps = _activePlace.Parent as GPS;
				if (gps != null)
				{
					gps.RaiseOnLocation(_currentEmulatePosition);
				}
				else
				{
					_activePlace.UpdateLocation(_currentEmulatePosition.Latitude, _currentEmulatePosition.Longitude);
				}
			}
		}

		#region Event Handling

		/// <summary>
		/// Each added kind is handled in turn: places rebuild the list, place objects are drawn,
		/// and groups draw all their nested objects.
		/// </summary>
		private void Edit_AddedItem(IScriptObject item, IScriptCollection parent, int index)
		{
			if (_mouseInfo.EditState == MouseInfo.EditStates.EditingPoints)
			{
				EditPoints_End();
			}
			if (item is Place)
			{
				Place_FindAll();
				// Deferred with BeginInvoke so it runs after this event and after Place_FindAll
				// has selected index 0; it then shows the last entry of the list.
				this.BeginInvoke(new MethodInvoker(
					delegate() { _uiCombo.SelectedIndex = _uiCombo.Items.Count - 1; }));
			}
			if (item is PlaceObject)
			{
				PlaceObject_Changed((PlaceObject)item, false);
			}
			if (item is MapGroup)
			{
				Group_UpdateItemsRecursive((MapGroup)item);
			}
		}

		/// <summary>
		/// Each descendant of a removed collection is sent back through this handler with its own
		/// parent and index, so removing a place or group clears every nested object's drawing.
		/// </summary>
		private void Edit_RemovingItem(IScriptObject item, IScriptCollection parent, int index)
		{
			if (_mouseInfo.EditState == MouseInfo.EditStates.EditingPoints)
			{
				EditPoints_End();
			}
			if (item is Place)
			{
				Place_Removed((Place)item);
			}
			if (item is PlaceObject)
			{
				Place place = PlaceObject_FindPlace((PlaceObject)item);
				if (place != null)
				{
					PlaceObject_Remove((PlaceObject)item, place);
				}
			}
			if (item is MapGroup)
			{
				Group_RemoveItemsRecursive((MapGroup)item);
			}
			// recurse on the items inside
			if (item is IScriptCollection)
			{
				IScriptObject[] all = ScriptObjectUtils.GetChildObjectsRecursive((IScriptCollection)item);
				foreach (IScriptObject child in all)
				{
					Edit_RemovingItem(child, child.Parent, child.Parent.Items.IndexOf(child));
				}
			}
		}

		private void Edit_RenamedItem(IScriptObject item, string oldName, string newName)
		{
			if (_mouseInfo.EditState == MouseInfo.EditStates.EditingPoints)
			{
				EditPoints_End();
			}
			if (item is Place)
			{
				Place_MapRenamed((Place)item);
			}
			if (item is PlaceObject)
			{
				PlaceObject_Changed((PlaceObject)item, false);
			}
		}

		/// <summary>
		/// A change to a place's Datafile rebuilds its view if it is shown; any property change on
		/// a place object redraws that object.
		/// </summary>
		private void Edit_PropertyChanged(IScriptObject item, string propertyName, object oldValue, object newValue)
		{
			if (_mouseInfo.EditState == MouseInfo.EditStates.EditingPoints)
			{
				EditPoints_End();
			}
			if (item is Place && propertyName == "Datafile")
			{
				Place_MapChanged((Place)item);
			}
			if (item is PlaceObject)
			{
				PlaceObject_Changed((PlaceObject)item, false);
			}
		}

		private void Edit_MovedItem(IScriptObject item, IScriptCollection oldParent, IScriptCollection newParent, int index)
		{
			if (_mouseInfo.EditState == MouseInfo.EditStates.EditingPoints)
			{
				EditPoints_End();
			}
			if (item is PlaceObject)
			{
				PlaceObject_Changed((PlaceObject)item, false);
			}
			if (item is MapGroup)
			{
				Group_UpdateItemsRecursive((MapGroup)item);
			}
		}

		/// <summary>
		/// Before a move the drawings leave the old place's map; Edit_MovedItem draws them again
		/// once the move is done.
		/// </summary>
		private void Edit_MovingItem(IScriptObject item, IScriptCollection oldParent, IScriptCollection newParent, int index)
		{
			if (item is PlaceObject)
			{
				PlaceObject_Remove((PlaceObject)item, ((PlaceObject)item).Place);
			}
			if (item is MapGroup)
			{
				Group_RemoveItemsRecursive((MapGroup)item);
			}
		}

		private void Editor_RefreshObject(IScriptObject ob)
		{
			if (ob is PlaceObject)
			{
				PlaceObject_Changed((PlaceObject)ob, false);
			}
			else if (ob is MapGroup)
			{
				MapGroup g = (MapGroup)ob;
				Group_UpdateItemsRecursive(g);
			}
		}

		/// <summary>
		/// Any selection change ends point editing first. A single selected place is made active
		/// before the editor is told the new selection, so the selection is applied to the map now
		/// on screen.
		/// </summary>
		private void Editor_SelectionChanged(IScriptObject[] objects)
		{
			if (_mouseInfo.EditState == MouseInfo.EditStates.EditingPoints)
			{
				EditPoints_End();
			}
			// A place selected (in the tree) is the one shown.
			if (objects.Length == 1 && objects[0] is Place)
			{
				Place_SetActive((Place)objects[0]);
			}
			_placeObjectEditor.SelectionChanged(_activePlace, objects);
			if (_activePlace != null && _activePlace.MapLib != null)
			{
				Map_Redraw();
			}
			// Only a single selection is kept; with none or several, new objects go into the place
			// itself.
			if (objects.Length == 1)
			{
				_selectedItem = objects[0];
			}
			else
			{
				_selectedItem = null;
			}
		}
		#endregion

		/// <summary>
		/// Switches tool from the button's Tag and unchecks the other tool buttons, so only one
		/// stays checked. A button with no PlaceMode tag leaves the mode null, and then none of the
		/// EditMode, GpsMode or MoveMode branches in the mouse handlers run.
		/// </summary>
		private void Tool_Clicked(object sender, EventArgs e)
		{
			_currentPlaceMode = ((ToolStripItem)sender).Tag as PlaceMode;
			if (_currentPlaceMode != null)
			{
				this.Cursor = _currentPlaceMode.Cursor;
			}
			// only one option at a time
			if (sender != _uiEditButton)
			{
				_uiEditButton.Checked = false;
			}
			if (sender != _uiGPSButton)
			{
				_uiGPSButton.Checked = false;
			}
			if (sender != _uiMoveButton)
			{
				_uiMoveButton.Checked = false;
			}
		}
		/// <summary>
		/// Creates the chosen type at the map's current Position.
		/// </summary>
		private void CreatePlaceObject_Clicked(object sender, EventArgs e)
		{
			ToolStripItem item = (ToolStripItem)sender;
			Type t = item.Tag as Type;
			if (t != null && _activePlace != null && _activePlace.MapLib != null)
			{
				Map map = _activePlace.MapLib;
				Position pos = map.Position;
				Coordinate coordinate = LocationUtils.PositionToCoordinate(pos);
				PlaceObject_Create(t, coordinate);
			}
		}

		private void Toolbar_Destroy()
		{
			// no need to null these out, form dispose will
			foreach (Control c in _uiToolbar2.Controls)
			{
				c.Dispose();
			}
		}

		/// <summary>
		/// Sets the tools by mode. The editor gets the Edit tool as default, plus one create button
		/// per place object type, named without 'Region' (e.g. PolygonRegion gives Polygon). The
		/// viewer gets the GPS tool, checked, as default. The Move tool gets its mode in both.
		/// </summary>
		private void Toolbar_Setup()
		{
			_uiToolbar2.SuspendLayout();
			if (_isEditor)
			{
				_uiGPSButton.Visible = false;
				_uiEditButton.Visible = true;
				_uiEditButton.Tag = new EditMode();
				// The Edit button starts checked from the designer, so the default mode and the
				// checked button agree.
				_currentPlaceMode = _uiEditButton.Tag as PlaceMode;
			}
			else
			{
				_uiGPSButton.Visible = true;
				_uiEditButton.Visible = false;
				_uiGPSButton.Tag = new GpsMode();
				_uiGPSButton.Checked = true;
				_currentPlaceMode = _uiGPSButton.Tag as PlaceMode;
			}
			_uiMoveButton.Tag = new MoveMode();

			if (_isEditor)
			{
				// one tool button for each place object
				Type[] types = GetPlaceObjectTypes();
				foreach (Type t in types)
				{
					ToolStripButton button = new ToolStripButton(t.Name.Replace("Region", ""),
						ProjectIcons.Instance.ImageList.Images[ProjectIcons.Instance.GetImageIndexForType(t)],
						CreatePlaceObject_Clicked);
					button.TextImageRelation = TextImageRelation.ImageAboveText;
					button.Tag = t;
					button.ToolTipText = string.Format("Creates a new {0} object at the center of the map", t.Name);
					_uiToolbar2.Items.Add(button);
				}
			}
			_uiToolbar2.ResumeLayout();
		}

		/// <summary>
		/// Result of a hit test: the place object hit, whether a selection-rectangle handle was
		/// hit, and which one. SelectedEdge defaults to Bottom and means something only when
		/// EdgeClicked is true.
		/// </summary>
		internal class ClickInfo
		{
			public PlaceObject PlaceObject;
			public bool EdgeClicked;
			public PlaceObjectEditor.SelectionRectangleParts SelectedEdge = PlaceObjectEditor.SelectionRectangleParts.Bottom;
		}

	}
}
