using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Collections;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.EditorLib;
using GartaFen.EditorLib.UserControls;
using GartaFen.Attributes.Type;
using GartaFen.Media;
using GartaFen.Transactions;
using GartaFen.ScriptUtils;

namespace GartaFen.Media
{
	/// <summary>
	/// Form for editing a slideshow.
	/// </summary>
	public class SlideshowForm : GartaFen.EditorLib.GradientForm
	{
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Button _uiDelete;
		private System.Windows.Forms.ListView _uiList;
		private System.Windows.Forms.Button _uiOK;
		private System.Windows.Forms.Button _uiCancel;
		private System.Windows.Forms.PictureBox _uiSequenceIcon;
		private System.Windows.Forms.Label _uiSequenceName;
		private bool _dirty = false;
		private System.Windows.Forms.ColumnHeader _colObject;
		private System.Windows.Forms.ColumnHeader _colTime;
		private DropBox _uiSoundtrack;
		// Reference to the slideshow we're editing
		private Slideshow _slideshow = null;
		// Title base for form
		private string _title = "Edit Slideshow";

		public SlideshowForm() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Add the small image list to the form
			_uiList.SmallImageList = ProjectIcons.Instance.ImageList;
			_uiDelete.ImageList = ProjectIcons.Instance.ImageList;
			_uiDelete.ImageIndex = ProjectIcons.Instance.GetImageIndexFromFilename("delete.gif");

			EaselEvents.OnRefreshObject += new EaselEvents.ScriptObjectEventHandler(this.EaselEvents_OnRefreshObject);

			this._uiSoundtrack.ObjectType = typeof(GartaFen.Media.Audio);
			this._uiSoundtrack.SelectedObjectChanged += new System.EventHandler(this.Soundtrack_SelectedObjectChanged); ;

			AddRemoveEdit.RemovedItem +=new AddRemoveEdit.AddRemoveEventHandler(AddRemoveEdit_RemovedItem);
			RenameEdit.RenamedItem += new RenameEdit.RenamingItemEventHandler(RenameEdit_RenamedItem);
		}

		/// <summary>
		/// Executed when a RenameEdit.RenamedItem event is broadcast
		/// Renames all instances of item in the list of visual objects
		/// </summary>
		/// <param name="item">The object that was renamed</param>
		/// <param name="oldName">The previous name of the object</param>
		/// <param name="newName">The new name of the object</param>
		private void RenameEdit_RenamedItem(IScriptObject item, string oldName, string newName) {
			// If this isn't a visual object then return
			if (!VisualObject.IsVisualObject(item)) {
				return;
			}
			bool found = false;
			foreach(ListViewItem i in this._uiList.Items) {
				// Every row's Tag is a VisualObject, because AddVisualObject and AddItem always
				// set it.
				VisualObject o = (VisualObject)i.Tag;
				// Matching is by name, so every row that refers to the renamed object is updated.
				if (o.ObjectName == oldName) {
					o.ObjectName = newName;
					found = true;
				}
			}
			if(found) {
				refresh(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Executed when an AddRemoveEdit.RemovedItem event is broadcast
		/// Removes all instances of item from list of visual objects
		/// </summary>
		/// <param name="item">The object that was removed</param>
		/// <param name="parent">The object's parent</param>
		/// <param name="index">The index where the object was removed</param>
		private void AddRemoveEdit_RemovedItem(IScriptObject item, IScriptCollection parent, int index)
		{
			// If this isn't a visual object then return
			if (!VisualObject.IsVisualObject(item)) {
				return;
			}
			ListViewItem listItem;
			VisualObject obj;
			bool found = false;
			for(int i=0;i<this._uiList.Items.Count;i++) {
				listItem = this._uiList.Items[i];
				obj = (VisualObject)listItem.Tag;
				if (obj.ObjectName == item.Name) {
					this._uiList.Items.RemoveAt(i);
					// Step back so the item that shifted into index i is also checked.
					i--;
					found = true;
				}
			}
			if(found) {
				refresh(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The current slideshow displayed by this form
		///</summary>
		public Slideshow SelectedSlideshow {
			get {
				return _slideshow;
			}
			set {
				// If dirty check for changes
				if(Dirty) {
					// Pending edits are offered for saving against the old slideshow before the
					// target is replaced. FillList then discards the list either way.
					CheckForChanges();
				}
				_slideshow = value;
				if(_slideshow != null) {
					_uiSequenceName.Text = _slideshow.Name;
					// The icon comes from a ProjectIconAttribute on the slideshow's type or a base
					// type. With no attribute, the icon is cleared.
					ProjectIconAttribute iconAttribute = (ProjectIconAttribute)TypeUtils.GetAttributeFromClass(value.GetType(), typeof(ProjectIconAttribute), true);
					if(iconAttribute != null)
						_uiSequenceIcon.Image = ProjectIcons.Instance.GetBitmapFromFilename(iconAttribute.IconFilename);
					else
						_uiSequenceIcon.Image = null;
				} else {
					_uiSequenceName.Text = null;
					_uiSequenceIcon.Image = null;
				}
				FillList();
			}
		}

		/// <summary>
		/// Indicates if the user has made changes to the object
		///</summary>
		private bool Dirty {
			get {
				return _dirty;
			}
			set {
				_dirty = value;
				if(_dirty) {
					this.Text=_title+" (changed)";
				} else {
					this.Text=_title;
				}
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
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
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SlideshowForm));
			this.label1 = new System.Windows.Forms.Label();
			this._uiOK = new System.Windows.Forms.Button();
			this._uiCancel = new System.Windows.Forms.Button();
			this._uiDelete = new System.Windows.Forms.Button();
			this._uiList = new System.Windows.Forms.ListView();
			this._colTime = new System.Windows.Forms.ColumnHeader();
			this._colObject = new System.Windows.Forms.ColumnHeader();
			this._uiSequenceIcon = new System.Windows.Forms.PictureBox();
			this._uiSequenceName = new System.Windows.Forms.Label();
			this._uiSoundtrack = new GartaFen.EditorLib.UserControls.DropBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(8, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(264, 32);
			this.label1.TabIndex = 1;
			this.label1.Text = "Drag media such as videos or images into the list below to add them to the slidesh" +
	"ow.";
			// 
			// _uiOK
			// 
			this._uiOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this._uiOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._uiOK.Location = new System.Drawing.Point(128, 312);
			this._uiOK.Name = "_uiOK";
			this._uiOK.Size = new System.Drawing.Size(96, 23);
			this._uiOK.TabIndex = 2;
			this._uiOK.Text = "OK";
			this._uiOK.Click += new System.EventHandler(this.Button_OK);
			// 
			// _uiCancel
			// 
			this._uiCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this._uiCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._uiCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._uiCancel.Location = new System.Drawing.Point(232, 312);
			this._uiCancel.Name = "_uiCancel";
			this._uiCancel.Size = new System.Drawing.Size(96, 23);
			this._uiCancel.TabIndex = 3;
			this._uiCancel.Text = "Cancel";
			this._uiCancel.Click += new System.EventHandler(this.Button_Cancel);
			// 
			// _uiDelete
			// 
			this._uiDelete.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this._uiDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._uiDelete.Location = new System.Drawing.Point(304, 80);
			this._uiDelete.Name = "_uiDelete";
			this._uiDelete.Size = new System.Drawing.Size(24, 23);
			this._uiDelete.TabIndex = 4;
			this._uiDelete.Click += new System.EventHandler(this.Button_Delete);
			// 
			// _uiList
			// 
			this._uiList.Alignment = System.Windows.Forms.ListViewAlignment.Default;
			this._uiList.AllowDrop = true;
			this._uiList.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this._uiList.AutoArrange = false;
			this._uiList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this._colTime,
																					  this._colObject});
			this._uiList.FullRowSelect = true;
			this._uiList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this._uiList.HideSelection = false;
			this._uiList.LabelEdit = true;
			this._uiList.Location = new System.Drawing.Point(8, 104);
			this._uiList.MultiSelect = false;
			this._uiList.Name = "_uiList";
			this._uiList.Size = new System.Drawing.Size(320, 200);
			this._uiList.TabIndex = 5;
			this._uiList.View = System.Windows.Forms.View.Details;
			this._uiList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.List_MouseUp);
			this._uiList.DragDrop += new System.Windows.Forms.DragEventHandler(this.List_DragDrop);
			this._uiList.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this._uiList_AfterLabelEdit);
			this._uiList.DragEnter += new System.Windows.Forms.DragEventHandler(this.List_DragEnter);
			this._uiList.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this._uiList_BeforeLabelEdit);
			// 
			// _colTime
			// 
			this._colTime.Text = "Time (sec)";
			this._colTime.Width = 99;
			// 
			// _colObject
			// 
			this._colObject.Text = "Name";
			this._colObject.Width = 217;
			// 
			// _uiSequenceIcon
			// 
			this._uiSequenceIcon.BackColor = System.Drawing.Color.Transparent;
			this._uiSequenceIcon.Image = ((System.Drawing.Image)(resources.GetObject("_uiSequenceIcon.Image")));
			this._uiSequenceIcon.Location = new System.Drawing.Point(8, 8);
			this._uiSequenceIcon.Name = "_uiSequenceIcon";
			this._uiSequenceIcon.Size = new System.Drawing.Size(16, 16);
			this._uiSequenceIcon.TabIndex = 6;
			this._uiSequenceIcon.TabStop = false;
			// 
			// _uiSequenceName
			// 
			this._uiSequenceName.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this._uiSequenceName.BackColor = System.Drawing.Color.Transparent;
			this._uiSequenceName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this._uiSequenceName.Location = new System.Drawing.Point(40, 8);
			this._uiSequenceName.Name = "_uiSequenceName";
			this._uiSequenceName.Size = new System.Drawing.Size(296, 16);
			this._uiSequenceName.TabIndex = 7;
			this._uiSequenceName.Text = "<Media Sequence Name>";
			this._uiSequenceName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// _uiSoundtrack
			// 
			this._uiSoundtrack.AllowDrop = true;
			this._uiSoundtrack.HelpText = "Drop an audio here to set the soundtrack";
			this._uiSoundtrack.Location = new System.Drawing.Point(8, 40);
			this._uiSoundtrack.Name = "_uiSoundtrack";
			this._uiSoundtrack.ObjectType = null;
			this._uiSoundtrack.SelectedObject = null;
			this._uiSoundtrack.ShowCloseButton = true;
			this._uiSoundtrack.Size = new System.Drawing.Size(320, 24);
			this._uiSoundtrack.TabIndex = 8;
			// 
			// SlideshowForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(338, 342);
			this.Controls.Add(this._uiSoundtrack);
			this.Controls.Add(this._uiSequenceIcon);
			this.Controls.Add(this._uiList);
			this.Controls.Add(this._uiCancel);
			this.Controls.Add(this._uiOK);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._uiDelete);
			this.Controls.Add(this._uiSequenceName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SlideshowForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Edit Slideshow";
			this.Resize += new System.EventHandler(this.SlideshowForm_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Fills the list of objects.
		/// </summary>
		private void FillList() {
			// Form is clean
			Dirty = false;

			// Clear list
			_uiList.Items.Clear();
			if (_slideshow != null) {
				// Re-add old objects to make copies so canceling doesn't modify
				foreach (VisualObject oldObj in _slideshow.VisualObjects) {
					// Only these four fields are copied. Any other state on the original
					// VisualObject is not carried into the list.
					VisualObject obj = new VisualObject();
					obj.Image = oldObj.Image ;
					obj.Video = oldObj.Video;
					obj.ObjectName = oldObj.ObjectName;
					obj.StartTimeInMilliSec = oldObj.StartTimeInMilliSec;
					AddVisualObject(obj);
				}
				// The soundtrack is looked up by name in the current mediascape.
				IScriptObject soundtrack = MediascapeManager.Mediascape.GetScriptObject(this._slideshow.AudioName);
				this._uiSoundtrack.SelectedObject = soundtrack;
			}
			SortList();
		}

		private void AddVisualObject(VisualObject obj) {
			ListViewItem item = new ListViewItem();
			item.Tag = obj;
			int index = 0;
			// If both Image and Video are set, the video's icon is used.
			if(obj.Image != null)
				index = ProjectIcons.Instance.GetImageIndexForType(obj.Image.GetType());
			if(obj.Video != null)
				index = ProjectIcons.Instance.GetImageIndexForType(obj.Video.GetType());
			item.ImageIndex = index;
			// 2500 ms is shown as "2.5"; 12345 ms is shown as "12.3".
			item.Text = string.Format("{0:###0.0}",(float)obj.StartTimeInMilliSec/1000.0);
			item.SubItems.Add(obj.ObjectName);
			_uiList.Items.Add(item);
		}



		/// <summary>
		/// Add IScriptObject to the end of the list
		/// </summary>
		/// <param name="ob">The item to add</param>
		private void AddItem(IScriptObject ob) {
			// Create a new list item object with label
			ListViewItem item = new ListViewItem();
			VisualObject obj = new VisualObject();
			obj.ObjectName = ob.Name;
			// An object that is both an Image and ISequenceable fills both fields.
			if(ob is Image) {
				obj.Image = (Image)ob;
			}

			if(ob is ISequenceable) {
				obj.Video = (ISequenceable)ob;
			}
			item.Tag = obj;
			int index = ProjectIcons.Instance.GetImageIndexForType(ob.GetType());
			item.ImageIndex = index;
			item.Text = string.Format("{0:###0.0}",obj.StartTimeInMilliSec/1000);
			item.SubItems.Add(obj.ObjectName);

			// Add the item
			_uiList.Items.Add(item);
			
			// Sort the list
			SortList();
		}


		/// <summary>
		/// Handle closing of the window
		/// </summary>
		/// <param name="e">The event arguments</param>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Closing is always cancelled and the form is only hidden, so the same instance can be
			// shown again. If saving fails, the form stays visible with its changes.
			if(CheckForChanges()) {
				Hide();
				e.Cancel = true;	// Don't really close
				base.OnClosing (e);
			} else {
				e.Cancel = true;	// Don't close
			}
		}


		private bool CheckForChanges() {
			if(_dirty) {
				// Any answer other than Yes discards the edits. The list is reloaded the next time
				// FillList runs.
				if(MessageBoxQuestion.Show("Do you want to save changes to this sequence?", "Save Changes", "Abandon Changes", Owner) == MessageBoxQuestion.ButtonPressed.Button1) {
					if(!SaveChanges()) {
						return false;	// Can't close since didn't save
					}
				} else {
					// The field is set directly, so the title still shows "(changed)" until
					// FillList resets it.
					_dirty = false;
				}
			}
			return true;
		}

		/// <summary>
		/// Executed when the delete button is clicked
		/// </summary>
		/// <param name="sender">The object that send the event</param>
		/// <param name="e">The event related parameters</param>
		private void Button_Delete(object sender, System.EventArgs e) {
			if(_uiList.SelectedItems.Count > 0) {
				ListViewItem item = _uiList.SelectedItems[0];
				if(item!=null) {
					int index = _uiList.Items.IndexOf(item);
					_uiList.Items.RemoveAt(index);
					Dirty = true;
				}
			}
		}

		/// <summary>
		/// Save changes to the object
		/// <returns>True if changes are successfully saved, false otherwise</returns>
		/// </summary>
		private bool SaveChanges()
		{	
			// Save changes
			if(_slideshow != null && Dirty)
			{
				// Indicate we're saving the changes		
				Dirty = false;

				// Check to see if there are conflicting start times, if so don't save
				// If the times overlap, stop before saving anything
				// Sorted by time, so only need to check neighbors
				if(this._uiList.Items.Count>=2) {
					VisualObject prevItem, curItem;
					prevItem = (VisualObject)this._uiList.Items[0].Tag;
					ArrayList bad = new ArrayList(); // Used to store list of bad items
					// This relies on SortList having put equal times next to each other. For times
					// 1.0, 1.0, 1.0 on A, B and C, bad holds A, B, B, C, so B is named in both
					// pairs.
					for(int j=1; j < _uiList.Items.Count;j++) {
						curItem = (VisualObject)this._uiList.Items[j].Tag;
						// A null tag is skipped, and the comparison restarts from the next item.
						if(prevItem == null  || curItem == null) {
							prevItem = curItem;
							continue;
						}
						if(curItem.StartTimeInMilliSec == prevItem.StartTimeInMilliSec) {
							bad.Add(prevItem);
							bad.Add(curItem);
						}
						prevItem = curItem;
					}
					if(bad.Count>0) {
						// Build an informative error string
						StringBuilder errorMessage = new StringBuilder();
						errorMessage.Append("You can not have two slides starting at the same time. Right now objects:\n\r");
						// Items are always added to bad in pairs, so i+1 is in range.
						for(int i=0;i<bad.Count;i+=2) {
							errorMessage.Append(((VisualObject)bad[i]).ObjectName);
							errorMessage.Append(" and ");
							errorMessage.Append(((VisualObject)bad[i+1]).ObjectName);
							errorMessage.Append(",\n\r");
						}
						errorMessage.Append("all have the same times. Please fix this before saving.");
						MessageBoxEx.Show("Slides have the same time.",errorMessage.ToString(),MessageBoxEx.Images.Warning, GuiUtils.MainForm);
						// Indicate that we're not saving the changes
						_dirty = true; 
						// Notify the parent that we didn't save successfully
						return false;
					}
				}

				// Save the new ordering
				NotifyArrayList imgs=new NotifyArrayList();
				// The list order, which is start-time order, becomes the slideshow's order. The
				// copies made in FillList are stored, not the originals.
				foreach( ListViewItem item in _uiList.Items) {
					imgs.Add((item.Tag as VisualObject));
				}
				// Both property edits go in one transaction, so a single undo reverts the slides
				// and the soundtrack together.
				Transaction transaction = new Transaction("Edit Slideshow");
				transaction.AddEdit(new PropertyEdit(_slideshow, "VisualObjects", imgs));
				IScriptObject soundtrack = this._uiSoundtrack.SelectedObject;
				// No soundtrack is stored as an empty name.
				string soundName = (soundtrack != null) ? soundtrack.Name : "";
				transaction.AddEdit(new PropertyEdit(_slideshow, "AudioName", soundName));
				transaction.Send();
			}
			return true;
		}


		/// <summary>
		/// When an object is dragged over the list view
		/// </summary>
		/// <param name="sender">The object that send the event</param>
		/// <param name="e">The event related parameters</param>
		private void List_DragEnter(object sender, System.Windows.Forms.DragEventArgs e) {
			// Test to see if we have a string
			bool textPresent = (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.Text));
			bool visualObject = false;
			if(textPresent) {
				// Check if the drop object is an editable object
				string actorname = (string) e.Data.GetData(System.Windows.Forms.DataFormats.Text);
				IScriptObject obj = ScriptObjectUtils.FindScriptObject(actorname, MediascapeManager.Mediascape);
				visualObject = VisualObject.IsVisualObject(obj);
			}

			if(textPresent && visualObject) {
				// Only text that names a visual object in the current mediascape is accepted as a
				// drop.
				e.Effect = System.Windows.Forms.DragDropEffects.All;
			}
			else {
				e.Effect = System.Windows.Forms.DragDropEffects.None;
			}
		}

		/// <summary>
		/// Executed when an item is dropped on the list view
		/// </summary>
		/// <param name="sender">The object that send the event</param>
		/// <param name="e">The event related parameters</param>
		private void List_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
			// Check if the drop object is an editable object
			string actorname = (string) e.Data.GetData(System.Windows.Forms.DataFormats.Text);
			IScriptObject ob = ScriptObjectUtils.FindScriptObject(actorname, MediascapeManager.Mediascape);
			if(!VisualObject.IsVisualObject(ob)) {
				// This forces a repaint before we bring up the message box
				Application.DoEvents();
				MessageBoxEx.Show("Invalid Object", "Please drag an image or video object to this list", MessageBoxEx.Images.Warning, this);
				return;
			}
			// A slideshow can itself count as a visual object, so this check stops it being added
			// to itself.
			if(ob==(IScriptObject)_slideshow) {
				// This forces a repaint before we bring up the message box
				Application.DoEvents();
				MessageBoxEx.Show("Invalid Object", "You can't add a slideshow to itself", MessageBoxEx.Images.Cross, this);
				return;
			}

			// Indicate we've made changes
			Dirty = true;

			// Update the list view
			AddItem(ob);
		}


		/// <summary>
		/// The form closes only after a successful save. OnClosing then hides it instead of
		/// disposing it.
		/// </summary>
		private void Button_OK(object sender, System.EventArgs e) {
			if(SaveChanges()) {
				Close();
			}
		}

		private void Button_Cancel(object sender, System.EventArgs e) {
			// Hidden only if the user saved successfully or chose to abandon the changes.
			if(CheckForChanges()) { 
				Hide();
			}
		}

		/// <summary>
		/// If the selected slideshow gets refreshed then reload the UI
		/// </summary>
		/// <param name="ob">The object that got refreshed</param>
		private void EaselEvents_OnRefreshObject(IScriptObject ob)
		{
			// Only a refresh of the slideshow being edited reloads the list, and that reload drops
			// any unsaved edits.
			if(ob!= null && ob == _slideshow) {
				FillList();
			}
		}

		// Only allow valid numbers to be enterred
		private void _uiList_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e) {
			// handle canceled events here so that we don't get errors
			ListViewItem item;
			// e.Item may no longer index a row, because the list is cleared and rebuilt by
			// SortList.
			try {
				item=_uiList.Items[e.Item];
			} catch (Exception) {
				return; // Item is null, do nothing
			}
			if(item == null) {
				return; // Item is null, do nothing
			}

			// Label is null when the user cancels the edit, so the stored time is left as it was.
			if(e.Label != null) {
				// A label of "2.5" becomes 2.5 * 1000 = 2500 ms. The cast to long drops any
				// fraction of a millisecond. decimal.Parse uses the current culture's number
				// format.
				try {
					((VisualObject)item.Tag).StartTimeInMilliSec = (long) ((float)decimal.Parse(e.Label)*1000f);
				} catch (Exception) {
					MessageBoxEx.Show("Error setting time.", "Could not set the start time of this object in the slide show. Please type in a time in seconds.", MessageBoxEx.Images.Warning, GuiUtils.MainForm);
					e.CancelEdit = true;
				}
			}
			_dirty = true;
			

			SortList();
			// Deferred until this handler returns, because the ListView writes e.Label into the
			// item text only after AfterLabelEdit finishes. The later refresh then rewrites every
			// label from StartTimeInMilliSec, so a typed "2.50" is shown as "2.5".
			BeginInvoke(new EventHandler(this.refresh));
		}

		private void SortList() {
			// Sort list based on starttime
			ArrayList objs = new ArrayList();
			foreach(ListViewItem item in _uiList.Items) {
				objs.Add((VisualObject)item.Tag);
			}
			// Sort by time
			objs.Sort();

			_uiList.Items.Clear();
			// Add back to list
			foreach(VisualObject item in objs) {
				AddVisualObject(item);
			}
		}

		private void refresh (object sender, EventArgs e) {
			SortList();
			// Update time in listbox
			foreach(ListViewItem item in _uiList.Items) {
				VisualObject obj = (VisualObject)item.Tag;
				item.Text = string.Format("{0:###0.0}",(float)obj.StartTimeInMilliSec/1000.0);
			}
			_uiList.Refresh();
		}


		private void _uiList_BeforeLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e) {
			try {
				ListViewItem item;
				try {
					item = _uiList.Items[e.Item];
				} catch (Exception) {
					return; // Item is null, do nothing
				}
				if(item == null) {
					return; // Item is null, do nothing
				}
				// This parses the time already shown, not the text the user is about to type. A
				// negative or unparsable current value blocks editing that row.
				decimal newTime = decimal.Parse(item.Text);
				if(newTime<0) {
					MessageBoxEx.Show("Error setting time.", "You can't set a negative time", MessageBoxEx.Images.Warning, GuiUtils.MainForm);
					e.CancelEdit = true;
					return;
				}
			} catch (Exception) {
				MessageBoxEx.Show("Error setting time.", "This does not seem to be a valid time", MessageBoxEx.Images.Warning, GuiUtils.MainForm);
				e.CancelEdit = true;
			}
		}

		private void SlideshowForm_Resize(object sender, System.EventArgs e) {
			// A width of -2 lets the ListView size the last column to fill the remaining width.
			_colObject.Width = -2;
		}

		private void Soundtrack_SelectedObjectChanged(object sender, System.EventArgs e) {
			Dirty = true;
		}

		private void List_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			ListViewItem item = this._uiList.GetItemAt(e.X,e.Y);
			// Label editing changes item.Text, which is the time column, so only clicks inside
			// that column start an edit.
			if(item != null && e.X < this._colTime.Width) {
				item.BeginEdit();
				item.Selected = true;
			}
		}
	}
}
