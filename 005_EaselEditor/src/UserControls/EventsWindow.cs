using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Dotnetrix.Controls;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.EditorLib;
using GartaFen.Transactions;

namespace EaselEditor.UserControls
{
	/// <summary>
	/// The handler code window: a tab for each handler of the selected object and its code below.
	/// Changed code is kept as a CodeEdit (undoable) when another handler or object is chosen or
	/// the mediascape is saved. The script errors of the shown handler are listed under the code;
	/// Check Syntax asks the main form to check the script. While pinned, selecting another object
	/// keeps the shown one.
	/// </summary>
	public class EventsWindow : UserControl
	{
		public delegate void DescriptionUpdatedEventHandler(string description);

		public event EventHandler CheckSyntaxPressed;
		public event DescriptionUpdatedEventHandler DescriptionUpdated;

		private readonly TabControlEX _uiTabs = new TabControlEX();
		private readonly TextBox _uiCode = new TextBox();
		private readonly Label _uiErrors = new Label();
		private readonly CheckBox _uiPinned = new CheckBox();
		private IScriptObject _selectedObject;
		private ScriptMessage[] _errors = new ScriptMessage[0];
		private bool _showing;
		// The handler whose code the box holds (Mono's tabs may change selection unannounced).
		private Handler _shownHandler;

		public EventsWindow()
		{
			Panel bar = new Panel();
			bar.Dock = DockStyle.Top;
			bar.Height = 24;
			Button check = new Button();
			check.Text = "Check Syntax";
			check.Width = 90;
			check.Dock = DockStyle.Right;
			check.Click += delegate { if (CheckSyntaxPressed != null) CheckSyntaxPressed(this, EventArgs.Empty); };
			_uiPinned.Text = "Pin";
			_uiPinned.Width = 50;
			_uiPinned.Dock = DockStyle.Right;
			_uiTabs.Dock = DockStyle.Fill;
			_uiTabs.SelectedTabColor = SystemColors.Window;
			_uiTabs.SelectedIndexChanged += delegate { SaveChanges(); ShowSelectedHandler(); };
			bar.Controls.Add(_uiTabs);
			bar.Controls.Add(_uiPinned);
			bar.Controls.Add(check);

			_uiCode.Multiline = true;
			_uiCode.AcceptsTab = true;
			_uiCode.AcceptsReturn = true;
			_uiCode.ScrollBars = ScrollBars.Both;
			_uiCode.WordWrap = false;
			_uiCode.Font = new Font("Courier New", 10F);
			_uiCode.Dock = DockStyle.Fill;
			_uiErrors.Dock = DockStyle.Bottom;
			_uiErrors.ForeColor = Color.DarkRed;
			_uiErrors.Height = 0;
			// An object dragged from the tree onto the code starts the event wizard for the shown
			// object, as a file dropped on a place region does.
			_uiCode.AllowDrop = true;
			_uiCode.DragEnter += delegate(object sender, DragEventArgs e) { e.Effect = e.Data.GetDataPresent(typeof(string)) ? DragDropEffects.Copy : DragDropEffects.None; };
			_uiCode.DragDrop += delegate(object sender, DragEventArgs e)
			{
				IScriptObject dropped = MediascapeManager.Mediascape.GetScriptObject(e.Data.GetData(typeof(string)) as string);
				if (dropped != null && _selectedObject != null)
				{
					EaselEvents.StartWizard(dropped, _selectedObject);
				}
			};
			Controls.Add(_uiCode);
			Controls.Add(_uiErrors);
			Controls.Add(bar);

			EaselEvents.OnSelectionChanged += new EaselEvents.ScriptObjectsEventHandler(EaselEvents_SelectionChanged);
			EaselEvents.OnSelectEvent += new EaselEvents.SelectEventEventHandler(EaselEvents_SelectEvent);
			CodeEdit.EditedCode += new CodeEdit.EditingCodeEventHandler(CodeEdit_EditedCode);
			MediascapeManager.Closed += delegate { Clear(); };
		}

		public IScriptingEngine ScriptingEngine { get; set; }

		public MediascapeManager MediascapeManager { get; set; }

		public ImageList ImageList
		{
			get { return _uiTabs.ImageList; }
			set { _uiTabs.ImageList = value; }
		}

		public bool Pinned
		{
			get { return _uiPinned.Checked; }
			set { _uiPinned.Checked = value; }
		}

		/// <summary>
		/// The handler whose code is shown.
		/// </summary>
		public Handler SelectedHandler
		{
			get { return _uiTabs.SelectedTab == null ? null : _uiTabs.SelectedTab.Tag as Handler; }
		}

		/// <summary>
		/// Keeps the shown code as an edit of its handler when it was changed.
		/// </summary>
		public void SaveChanges()
		{
			Handler handler = _showing ? null : _shownHandler;
			string code = _uiCode.Text;
			if (_selectedObject != null && handler != null && code.Replace("\r\n", "\n") != handler.Code.Replace("\r\n", "\n"))
			{
				Transaction transaction = new Transaction(string.Format("Edit {0} {1}", _selectedObject.Name, handler.Name));
				transaction.AddEdit(new CodeEdit(_selectedObject, handler, code));
				transaction.Send();
			}
		}

		public void Clear()
		{
			_selectedObject = null;
			_showing = true;
			_uiTabs.TabPages.Clear();
			_uiCode.Text = "";
			_shownHandler = null;
			_showing = false;
			ShowErrors();
			if (DescriptionUpdated != null)
			{
				DescriptionUpdated("");
			}
		}

		/// <summary>
		/// The errors of the last syntax check; those of the shown handler are listed.
		/// </summary>
		public void ScriptErrorsUpdated(ScriptMessage[] errors)
		{
			_errors = errors ?? new ScriptMessage[0];
			ShowErrors();
		}

		/// <summary>
		/// Shows the object, handler and line of an error.
		/// </summary>
		public void DisplayError(ScriptMessage error)
		{
			IScriptObject ob = MediascapeManager.Mediascape.GetScriptObject(error.ScriptObjectName);
			if (ob != null)
			{
				Pinned = false;
				EaselEvents.SelectScriptObjects(ob);
			}
			EaselEvents_SelectEvent(error.HandlerName, error.LineNumber);
		}

		private void EaselEvents_SelectionChanged(IScriptObject[] obs)
		{
			if (obs.Length == 0 || obs[0] == _selectedObject || Pinned)
			{
				return;
			}
			SaveChanges();
			_selectedObject = obs[0];
			_showing = true;
			_uiTabs.TabPages.Clear();
			foreach (Handler handler in TypeUtils.GetHandlers(_selectedObject, false))
			{
				TabPageEX page = new TabPageEX(handler.Name);
				page.Tag = handler;
				page.ToolTipText = handler.Description;
				page.ImageIndex = IconFor(handler.Code);
				_uiTabs.TabPages.Add(page);
			}
			_showing = false;
			ShowSelectedHandler();
			if (DescriptionUpdated != null)
			{
				DescriptionUpdated(_selectedObject.Name);
			}
		}

		private void EaselEvents_SelectEvent(string eventName, int lineNumber)
		{
			foreach (TabPage page in _uiTabs.TabPages)
			{
				if (((Handler)page.Tag).Name.ToLower() == (eventName ?? "").ToLower())
				{
					_uiTabs.SelectedTab = page;
					ShowSelectedHandler();
					if (lineNumber > 0 && lineNumber <= _uiCode.Lines.Length)
					{
						_uiCode.Select(_uiCode.GetFirstCharIndexFromLine(lineNumber - 1), _uiCode.Lines[lineNumber - 1].Length);
						_uiCode.ScrollToCaret();
						_uiCode.Focus();
					}
					return;
				}
			}
		}

		private void CodeEdit_EditedCode(IScriptObject item, Handler handler, string newCode)
		{
			foreach (TabPage page in _uiTabs.TabPages)
			{
				if (page.Tag == handler)
				{
					page.ImageIndex = IconFor(newCode);
				}
			}
			if (handler == SelectedHandler && _uiCode.Text != newCode)
			{
				ShowSelectedHandler();
			}
		}

		private void ShowSelectedHandler()
		{
			Handler handler = SelectedHandler;
			_showing = true;
			_uiCode.Text = handler == null ? "" : handler.Code;
			_shownHandler = handler;
			_uiCode.Enabled = handler != null;
			_showing = false;
			ShowErrors();
		}

		private void ShowErrors()
		{
			List<string> lines = new List<string>();
			Handler handler = SelectedHandler;
			foreach (ScriptMessage error in _errors)
			{
				if (handler != null && _selectedObject != null && error.ScriptObjectName == _selectedObject.Name && error.HandlerName == handler.Name)
				{
					lines.Add(string.Format("Line {0}: {1}", error.LineNumber, error.Message));
				}
			}
			_uiErrors.Text = string.Join("\r\n", lines.ToArray());
			_uiErrors.Height = lines.Count * 15;
		}

		private static int IconFor(string code)
		{
			return ProjectIcons.Instance.GetImageIndexFromFilename(string.IsNullOrEmpty(code) ? "eventEmpty.gif" : "event.gif");
		}
	}
}
