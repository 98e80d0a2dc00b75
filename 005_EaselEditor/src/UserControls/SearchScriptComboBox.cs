using System;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Transactions;
using GartaFen.ScriptUtils;

namespace EaselEditor.UserControls
{
	/// <summary>
	/// Combo box for searching script.
	/// </summary>
	public class SearchScriptComboBox : Compona.Windows.Forms.AutoCompleteComboControl
	{
		/// <summary>
		/// Construct
		/// </summary>
		public SearchScriptComboBox() : base()
		{
			DisplayMember = "Name";
			Sorted = true;
			InitializeComponent();

			// These are static events, so the handlers must be removed in Dispose or the control
			// stays referenced after it is closed.
			MediascapeManager.Loaded += new MediascapeManager.MediascapeEventHandler(MediascapeManager_ScriptLoaded);
			MediascapeManager.Closed += new MediascapeManager.MediascapeEventHandler(MediascapeManager_ScriptClosed);
			AddRemoveEdit.AddedItem += new AddRemoveEdit.AddRemoveEventHandler(AddRemoveEdit_AddedItem);
			AddRemoveEdit.RemovedItem += new AddRemoveEdit.AddRemoveEventHandler(AddRemoveEdit_RemovedItem);
			EaselEvents.OnSelectionChanged += new EaselEvents.ScriptObjectsEventHandler(EaselEvents_OnSelectionChanged);
			_timer.Interval = 2000;
			_timer.Tick += new EventHandler(Timer_Tick);
		}

		/// <summary>
		/// Being disposed of
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// Removing a new delegate instance works because delegate equality compares the target
			// and method, not the instance.
			MediascapeManager.Loaded -= new MediascapeManager.MediascapeEventHandler(MediascapeManager_ScriptLoaded);
			MediascapeManager.Closed -= new MediascapeManager.MediascapeEventHandler(MediascapeManager_ScriptClosed);
			AddRemoveEdit.AddedItem -= new AddRemoveEdit.AddRemoveEventHandler(AddRemoveEdit_AddedItem);
			AddRemoveEdit.RemovedItem -= new AddRemoveEdit.AddRemoveEventHandler(AddRemoveEdit_RemovedItem);
			EaselEvents.OnSelectionChanged -= new EaselEvents.ScriptObjectsEventHandler(EaselEvents_OnSelectionChanged);
			base.Dispose(disposing);
		}

		/// <summary>
		/// Called when the script is loaded.
		/// </summary>
		private void MediascapeManager_ScriptLoaded(Mediascape script)
		{
			if (script != null)
			{
				// Rebuilds the whole list from the newly loaded script; a null script leaves the
				// previous items in place.
				IScriptObject[] objs = MediascapeManager.Mediascape.GetScriptObjectsOfType(typeof(IScriptObject).FullName);
				Items.Clear();
				Items.AddRange(objs);
			}
		}

		/// <summary>
		/// Called when the script closes.
		/// </summary>
		/// <param name="script"></param>
		private void MediascapeManager_ScriptClosed(Mediascape script)
		{
			Items.Clear();
		}

		/// <summary>
		/// Called when something has been added to the script.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="parent"></param>
		/// <param name="index"></param>
		private void AddRemoveEdit_AddedItem(IScriptObject item, IScriptCollection parent, int index)
		{
			// Items with no parent are not added to the list.
			if (item != null && parent != null)
			{
				Items.Add(item);
				if (item is IScriptCollection)
				{
					// An added collection brings its children with it, so they are added too to
					// keep the list matching the script.
					IScriptObject[] newObs = ScriptObjectUtils.GetChildObjectsRecursive((IScriptCollection)item);
					Items.AddRange(newObs);
				}
			}
		}

		/// <summary>
		/// Called when something gets removed from the script.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="parent"></param>
		/// <param name="index"></param>
		private void AddRemoveEdit_RemovedItem(IScriptObject item, IScriptCollection parent, int index)
		{
			if (item != null && parent != null)
			{
				// Children of a removed collection are removed as well; removing an item that is
				// not in the list does nothing.
				if (Items.Contains(item))
				{
					Items.Remove(item);
				}
				if (item is IScriptCollection)
				{
					IScriptObject[] oldObs = ScriptObjectUtils.GetChildObjectsRecursive((IScriptCollection)item);
					foreach (IScriptObject foo in oldObs)
					{
						Items.Remove(foo);
					}
				}
			}
		}

		/// <summary>
		/// Set up the various bits of the control.
		/// </summary>
		private void InitializeComponent()
		{

		}

		/// <summary>
		/// Called when the selection changes.
		/// </summary>
		/// <param name="ob"></param>
		private void EaselEvents_OnSelectionChanged(IScriptObject[] ob)
		{
		}

		/// <summary>
		/// Gets or sets a value indicating whether the combo com an error from
		/// trying to find something that doesn't exist.
		/// </summary>
		public bool Error
		{
			get { return _error; }
			set
			{
				// The colour and timer change only on a false-to-true transition, so repeated
				// errors do not restart the 2 second reset.
				if (value)
				{
					if (!_error)
					{
						ForeColor = Color.Red;
						_timer.Enabled = true;
					}
				}
				else
				{
					if (_error)
					{
						ForeColor = SystemColors.ControlText;
					}
				}
				_error = value;
			}
		}

		/// <summary>
		/// Holds a value indicating whether the combo box has an error from
		/// trying to find something that doesn't exist.
		/// </summary>
		private bool _error = false;

		/// <summary>
		/// Once error has been found this timer is used to reset the colour of the combo
		/// box.
		/// </summary>
		private System.Windows.Forms.Timer _timer = new Timer();

		/// <summary>
		/// Once error has been found this timer is used to reset the colour of the combo
		/// box.
		/// </summary>
		private void Timer_Tick(object sender, EventArgs e)
		{
			// The timer is stopped first so it fires once per error, then the colour goes back to
			// normal.
			_timer.Enabled = false;
			Error = false;
		}
	}
}
