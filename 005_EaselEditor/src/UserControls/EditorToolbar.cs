/*
 * Builds the editor's button strip and turns each click into one of its events, leaving the work
 * to whoever subscribes. It follows selection changes to remember the first selected object, which
 * Import uses to choose where new files go. Setup must run before UndoEnabled, RedoEnabled or
 * SettingsEnabled are set, since those write to buttons Setup creates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EaselEditor.Editor;
using GartaFen.Attributes.Type;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.EditorLib;
using GartaFen.EditorLib.ColorToolbar;

namespace EaselEditor.UserControls
{
	/// <summary>
	/// The editor's toolbar: New, Open, Save, Undo, Redo, Delete, Settings, Import (a menu of the
	/// kinds of file objects, imported into the selected folder or else the first that holds that
	/// kind), Run on Computer and Run on Mobile Device. Each button raises its event.
	/// </summary>
	public class EditorToolbar : UserControl
	{
		public event EventHandler New;
		public event EventHandler Open;
		public event EventHandler Save;
		public event EventHandler Undo;
		public event EventHandler Redo;
		public event EventHandler Delete;
		public event EventHandler Settings;
		public event EventHandler TryOnPC;
		public event EventHandler TryOnMobileDevice;
		public event ContextMenuManager.AddItemEventHandler ImportFiles;

		private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel();
		private HoverGradientButton _undo, _redo, _settings;
		private IScriptObject _selectedObject;

		public EditorToolbar()
		{
			_buttons.Dock = DockStyle.Fill;
			Controls.Add(_buttons);
			// An empty selection clears the remembered object, so Import then searches the whole
			// mediascape.
			EaselEvents.OnSelectionChanged += delegate(IScriptObject[] obs) { _selectedObject = obs.Length > 0 ? obs[0] : null; };
		}

		/// <summary>
		/// Makes the buttons; Undo, Redo and Settings start disabled.
		/// </summary>
		public void Setup()
		{
			// Clearing first lets Setup run again without doubling the buttons.
			_buttons.Controls.Clear();
			AddButton("New", Properties.Resources._new, Properties.Resources.Tooltip_New, delegate(object s, EventArgs e) { Raise(New); });
			AddButton("Open", Properties.Resources.folder, Properties.Resources.Tooltip_Open, delegate(object s, EventArgs e) { Raise(Open); });
			AddButton("Save", Properties.Resources.disk, Properties.Resources.Tooltip_Save, delegate(object s, EventArgs e) { Raise(Save); });
			_undo = AddButton("Undo", Properties.Resources.arrow_undo, Properties.Resources.Tooltip_Undo, delegate(object s, EventArgs e) { Raise(Undo); });
			_redo = AddButton("Redo", Properties.Resources.arrow_redo, Properties.Resources.Tooltip_Redo, delegate(object s, EventArgs e) { Raise(Redo); });
			AddButton("Delete", null, "Deletes the selected object", delegate(object s, EventArgs e) { Raise(Delete); });
			_settings = AddButton("Settings", Properties.Resources.bricks, "Shows the settings of the selected object", delegate(object s, EventArgs e) { Raise(Settings); });
			// No click handler is passed here; the menu is built fresh on each click and opened
			// just below the button.
			HoverGradientButton import = AddButton("Import", Properties.Resources.folder_explore, "Imports files as new objects", null);
			import.Click += delegate { ImportMenu().Show(import, new Point(0, import.Height)); };
			AddButton("Run", Properties.Resources.tester16, Properties.Resources.Tooltip_RunOnPC, delegate(object s, EventArgs e) { Raise(TryOnPC); });
			AddButton("Device", Properties.Resources.player16, Properties.Resources.Tooltip_RunOnMobileDevice, delegate(object s, EventArgs e) { Raise(TryOnMobileDevice); });
			// These start disabled until the owner turns them on.
			UndoEnabled = RedoEnabled = SettingsEnabled = false;
		}

		public bool UndoEnabled
		{
			set { _undo.Enabled = value; }
		}

		public bool RedoEnabled
		{
			set { _redo.Enabled = value; }
		}

		public bool SettingsEnabled
		{
			set { _settings.Enabled = value; }
		}

		private HoverGradientButton AddButton(string text, Image image, string tooltip, EventHandler click)
		{
			HoverGradientButton button = new HoverGradientButton();
			button.Text = text;
			button.Image = image;
			button.Size = new Size(52, 36);
			button.Margin = new Padding(1, 2, 1, 0);
			button.TextAlign = ContentAlignment.BottomCenter;
			if (click != null)
			{
				button.Click += click;
			}
			// Each button gets its own ToolTip.
			new ToolTip().SetToolTip(button, tooltip);
			_buttons.Controls.Add(button);
			return button;
		}

		private void Raise(EventHandler handler)
		{
			// An event with no subscriber makes its button do nothing.
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private ContextMenuStrip ImportMenu()
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			// Every IFileBased type with an ImportFileAttribute gets an item; types without it are
			// left out, so the menu can be empty.
			foreach (Type type in TypeUtils.GetTypesWithInterface(typeof(IFileBased), false, true))
			{
				// Local copy so each item's delegate keeps its own type.
				Type t = type;
				ImportFileAttribute import = TypeUtils.GetAttributeFromClass(t, typeof(ImportFileAttribute), true) as ImportFileAttribute;
				if (import != null)
				{
					menu.Items.Add("Import " + import.FileDescription + " Files...", null, delegate { ImportInto(t); });
				}
			}
			return menu;
		}

		/// <summary>
		/// The selected collection takes the files if it holds that kind of object; otherwise the
		/// first collection of the mediascape that does.
		/// </summary>
		private void ImportInto(Type type)
		{
			IScriptCollection parent = _selectedObject as IScriptCollection;
			// The selection is kept only when it is a collection whose item type accepts the
			// chosen type.
			if (parent == null || parent.ItemType == null || !parent.ItemType.IsAssignableFrom(type))
			{
				// Reset before the walk so the search can tell whether any collection was found.
				parent = null;
				ScriptWalker walker = new ScriptWalker();
				walker.ItemFound += delegate(IScriptObject ob)
				{
					IScriptCollection c = ob as IScriptCollection;
					// The parent == null check keeps the first match; the walk still visits the
					// rest.
					if (parent == null && c != null && c.ItemType != null && c.ItemType.IsAssignableFrom(type))
						parent = c;
				};
				walker.WalkScript(MediascapeManager.Mediascape);
			}

			if (parent == null)
			{
				// No collection anywhere accepts the type, so the user is told to add a folder for
				// it.
				MessageBoxEx.Show("Import", string.Format("Add a folder for {0} objects first", TypeUtils.MakeFriendlyName(type.Name)), MessageBoxEx.Images.Info, FindForm());
			}
			else if (ImportFiles != null)
			{
				ImportFiles(parent, type);
			}
		}
	}
}
