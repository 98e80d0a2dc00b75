using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.EditorLib;

using ImageComboBox;

namespace GartaFen.Location.Controls
{
	public class RecenterRegionsForm : GradientForm
	{
		private System.Windows.Forms.Button _uiOK;
		private System.Windows.Forms.Button _uiCancel;
		private System.Windows.Forms.ToolTip _tooltip;
		private System.ComponentModel.IContainer components;
		private ImageComboBox.ImageComboBox _uiStartPoint;
		private System.Windows.Forms.RadioButton _uiRadioManual;
		private System.Windows.Forms.RadioButton _uiRadioItem;
		private System.Windows.Forms.TextBox _uiX;
		private System.Windows.Forms.TextBox _uiY;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.Label label1;
			System.Windows.Forms.Label label2;
			System.Windows.Forms.Label label3;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecenterRegionsForm));
			this._uiOK = new System.Windows.Forms.Button();
			this._uiCancel = new System.Windows.Forms.Button();
			this._tooltip = new System.Windows.Forms.ToolTip(this.components);
			this._uiStartPoint = new ImageComboBox.ImageComboBox();
			this._uiRadioManual = new System.Windows.Forms.RadioButton();
			this._uiRadioItem = new System.Windows.Forms.RadioButton();
			this._uiX = new System.Windows.Forms.TextBox();
			this._uiY = new System.Windows.Forms.TextBox();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.BackColor = System.Drawing.Color.Transparent;
			label1.Location = new System.Drawing.Point(200, 90);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(14, 13);
			label1.TabIndex = 21;
			label1.Text = "X";
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.BackColor = System.Drawing.Color.Transparent;
			label2.Location = new System.Drawing.Point(200, 116);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(14, 13);
			label2.TabIndex = 21;
			label2.Text = "Y";
			// 
			// label3
			// 
			label3.BackColor = System.Drawing.SystemColors.ButtonFace;
			label3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			label3.Location = new System.Drawing.Point(13, 13);
			label3.Name = "label3";
			label3.Padding = new System.Windows.Forms.Padding(5);
			label3.Size = new System.Drawing.Size(364, 59);
			label3.TabIndex = 22;
			label3.Text = "This form allows you to move a group of regions, pins, and speakers to a new loca" +
				"tion.  The items will be moved so that they are centered around the given coordi" +
				"nate or Pin/Region/Speaker etc.";
			// 
			// _uiOK
			// 
			this._uiOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._uiOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._uiOK.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this._uiOK.Image = ((System.Drawing.Image)(resources.GetObject("_uiOK.Image")));
			this._uiOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._uiOK.Location = new System.Drawing.Point(227, 192);
			this._uiOK.Name = "_uiOK";
			this._uiOK.Size = new System.Drawing.Size(84, 23);
			this._uiOK.TabIndex = 6;
			this._uiOK.Text = "OK";
			this._uiOK.Click += new System.EventHandler(this._uiOK_Click);
			// 
			// _uiCancel
			// 
			this._uiCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._uiCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._uiCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this._uiCancel.Location = new System.Drawing.Point(317, 192);
			this._uiCancel.Name = "_uiCancel";
			this._uiCancel.Size = new System.Drawing.Size(60, 23);
			this._uiCancel.TabIndex = 7;
			this._uiCancel.Text = "Cancel";
			// 
			// _uiStartPoint
			// 
			this._uiStartPoint.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this._uiStartPoint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._uiStartPoint.ImageList = null;
			this._uiStartPoint.Indent = 0;
			this._uiStartPoint.ItemHeight = 15;
			this._uiStartPoint.Location = new System.Drawing.Point(227, 152);
			this._uiStartPoint.Name = "_uiStartPoint";
			this._uiStartPoint.Size = new System.Drawing.Size(150, 21);
			this._uiStartPoint.TabIndex = 5;
			this._tooltip.SetToolTip(this._uiStartPoint, "This object will be used to mark this mediascape on a map on community.example.\r\n\r\nIf " +
					"you choose a map, the center point of the map will be used.\r\nIf you choose a pi" +
					"n, its location will be used.");
			// 
			// _uiRadioManual
			// 
			this._uiRadioManual.AutoSize = true;
			this._uiRadioManual.BackColor = System.Drawing.Color.Transparent;
			this._uiRadioManual.Location = new System.Drawing.Point(13, 88);
			this._uiRadioManual.Name = "_uiRadioManual";
			this._uiRadioManual.Size = new System.Drawing.Size(151, 17);
			this._uiRadioManual.TabIndex = 1;
			this._uiRadioManual.Text = "Type coordinates manually";
			this._uiRadioManual.UseVisualStyleBackColor = false;
			this._uiRadioManual.CheckedChanged += new System.EventHandler(this._uiRadioManual_CheckedChanged);
			// 
			// _uiRadioItem
			// 
			this._uiRadioItem.AutoSize = true;
			this._uiRadioItem.BackColor = System.Drawing.Color.Transparent;
			this._uiRadioItem.Checked = true;
			this._uiRadioItem.Location = new System.Drawing.Point(13, 152);
			this._uiRadioItem.Name = "_uiRadioItem";
			this._uiRadioItem.Size = new System.Drawing.Size(172, 17);
			this._uiRadioItem.TabIndex = 4;
			this._uiRadioItem.TabStop = true;
			this._uiRadioItem.Text = "Recenter around item (e.g. Pin)";
			this._uiRadioItem.UseVisualStyleBackColor = false;
			this._uiRadioItem.CheckedChanged += new System.EventHandler(this._uiRadioItem_CheckedChanged);
			// 
			// _uiX
			// 
			this._uiX.Enabled = false;
			this._uiX.Location = new System.Drawing.Point(227, 87);
			this._uiX.Name = "_uiX";
			this._uiX.Size = new System.Drawing.Size(150, 20);
			this._uiX.TabIndex = 2;
			this._uiX.Text = "0";
			this._uiX.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
			// 
			// _uiY
			// 
			this._uiY.Enabled = false;
			this._uiY.Location = new System.Drawing.Point(227, 113);
			this._uiY.Name = "_uiY";
			this._uiY.Size = new System.Drawing.Size(150, 20);
			this._uiY.TabIndex = 3;
			this._uiY.Text = "0";
			this._uiY.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
			// 
			// RecenterRegionsForm
			// 
			this.AcceptButton = this._uiOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this._uiCancel;
			this.ClientSize = new System.Drawing.Size(400, 224);
			this.Controls.Add(label3);
			this.Controls.Add(label2);
			this.Controls.Add(label1);
			this.Controls.Add(this._uiY);
			this.Controls.Add(this._uiX);
			this.Controls.Add(this._uiRadioItem);
			this.Controls.Add(this._uiRadioManual);
			this.Controls.Add(this._uiStartPoint);
			this.Controls.Add(this._uiOK);
			this.Controls.Add(this._uiCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RecenterRegionsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Recenter Regions";
			this.Load += new System.EventHandler(this.RecenterRegionsForm_Load);
			this.Activated += new System.EventHandler(this.RecenterRegionsForm_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.RecenterRegionsForm_Closing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private Coordinate _center = new Coordinate();

		public RecenterRegionsForm()
		{
			InitializeComponent();

			_uiStartPoint.ImageList = ProjectIcons.Instance.ImageList;
		}

		/// <summary>
		/// Accepts only the three types loaded into the list. X and Y are read by reflection and
		/// unboxed as double, so such a type needs public double X and Y properties. The button's
		/// DialogResult is Cancel, so each early return closes the dialog as Cancel.
		/// </summary>
		private void _uiOK_Click(object sender, EventArgs e)
		{
			if (_uiRadioItem.Checked)
			{
				ImageComboBoxItem trueItem = _uiStartPoint.SelectedItem as ImageComboBoxItem;

				if (trueItem == null)
				{
					MessageBoxEx.Show("No Item Chosen", "Please select an item to center around", MessageBoxEx.Images.Warning, this);
					return;
				}

				IScriptObject choice = trueItem.Item as IScriptObject;

				Type t = choice.GetType();
				// Matches the exact runtime type name, so a subclass of Pin, CircleRegion or
				// Speaker is not accepted.
				if (t.Name == "Pin" || t.Name == "CircleRegion" || t.Name == "Speaker")
				{
					PropertyInfo prop = t.GetProperty("X");
					double x = (double)prop.GetValue(choice, null);
					prop = t.GetProperty("Y");
					double y = (double)prop.GetValue(choice, null);

					_center = new Coordinate(x, y);
				}
				else
				{
					return;
				}
			}
			else
			{
				try
				{
					// Double.Parse uses the current culture. On failure _center keeps its previous
					// value.
					_center = new Coordinate(Double.Parse(_uiX.Text), Double.Parse(_uiY.Text));
				}
				catch (Exception)
				{
					return;
				}
			}


			// Replaces the Cancel result the button set before Click ran, so only a successful
			// read closes with OK.
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Items are added as pins, then regions, then speakers, so index 0 is the first pin when
		/// any exist.
		/// </summary>
		private void RecenterRegionsForm_Load(object sender, EventArgs e)
		{
			IScriptObject[] pins = MediascapeManager.Mediascape.GetScriptObjectsOfType("Pin");
			ImageComboBoxItem item;
			foreach (IScriptObject pin in pins)
			{
				item = new ImageComboBoxItem(ProjectIcons.Instance.GetImageIndexForType(pin.GetType()), pin.Name, 0);
				item.Item = pin;
				_uiStartPoint.Items.Add(item);
			}

			IScriptObject[] regions = MediascapeManager.Mediascape.GetScriptObjectsOfType("CircleRegion");
			ImageComboBoxItem item2;
			foreach (IScriptObject region in regions)
			{
				item2 = new ImageComboBoxItem(ProjectIcons.Instance.GetImageIndexForType(region.GetType()), region.Name, 0);
				item2.Item = region;
				_uiStartPoint.Items.Add(item2);
			}

			IScriptObject[] speakers = MediascapeManager.Mediascape.GetScriptObjectsOfType("Speaker");
            ImageComboBoxItem item3;
			foreach (IScriptObject speaker in speakers)
			{
                item3 = new ImageComboBoxItem(ProjectIcons.Instance.GetImageIndexForType(speaker.GetType()), speaker.Name, 0);
                item3.Item = speaker;
                _uiStartPoint.Items.Add(item3);
			}

			//Check for empty lists and leave it default to manual
			if (_uiStartPoint.Items.Count == 0)
			{
				// Checking Manual runs its handler, which enables the X and Y boxes.
				_uiRadioManual.Checked = true;
				return;
			}

			_uiStartPoint.SelectedIndex = 0;
		}

		private void RecenterRegionsForm_Closing(object sender, CancelEventArgs e)
		{
		}

		private void RecenterRegionsForm_Activated(object sender, EventArgs e)
		{
			_uiStartPoint.Focus();
		}

		/// <summary>
		/// Holds the default Coordinate until OK succeeds.
		/// </summary>
		public Coordinate NewCenter
		{
			get
			{
				return _center;
			}
		}

		/// <summary>
		/// Empty text passes. A bad number only raises a warning, because e.Cancel is never set and
		/// focus can still leave.
		/// </summary>
		private void ValidateNumber(object sender, CancelEventArgs e)
		{
			try
			{
				string text = (sender as TextBox).Text;
				if (String.IsNullOrEmpty(text))
				{
					return;
				}

				Double result = Double.Parse(text);
			}
			catch (Exception)
			{
				MessageBoxEx.Show("Invalid Coordinates", "Please enter a valid coordinate e.g. 32000", MessageBoxEx.Images.Cross, this);
			}
		}

		private void _uiRadioItem_CheckedChanged(object sender, EventArgs e)
		{
			if (_uiRadioItem.Checked)
			{
				//Check for empty lists and leave it default to manual
				if (_uiStartPoint.Items.Count == 0)
				{
					// With no items to pick, switches straight back to manual entry.
					_uiRadioManual.Checked = true;
					return;
				}
				_uiX.Enabled = false;
				_uiY.Enabled = false;
				_uiStartPoint.Enabled = true;
			}
		}

		private void _uiRadioManual_CheckedChanged(object sender, EventArgs e)
		{
			if (_uiRadioManual.Checked)
			{
				_uiX.Enabled = true;
				_uiY.Enabled = true;
				_uiStartPoint.Enabled = false;
			}
		}
	}
}
