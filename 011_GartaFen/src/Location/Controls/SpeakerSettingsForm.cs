using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GartaFen.Location.Controls
{
	public class SpeakerSettingsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ColorDialog _colorDialog;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button _uiCancel;
		private System.Windows.Forms.Button _uiOK;
		private System.Windows.Forms.ComboBox _uiAudio;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SpeakerSettingsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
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
			this._colorDialog = new System.Windows.Forms.ColorDialog();
			this.label2 = new System.Windows.Forms.Label();
			this._uiCancel = new System.Windows.Forms.Button();
			this._uiOK = new System.Windows.Forms.Button();
			this._uiAudio = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// _colorDialog
			// 
			this._colorDialog.AnyColor = true;
			this._colorDialog.Color = System.Drawing.Color.Red;
			this._colorDialog.SolidColorOnly = true;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 8);
			this.label2.Name = "label2";
			this.label2.TabIndex = 1;
			this.label2.Text = "Audio";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _uiCancel
			// 
			this._uiCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this._uiCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._uiCancel.Location = new System.Drawing.Point(216, 40);
			this._uiCancel.Name = "_uiCancel";
			this._uiCancel.TabIndex = 3;
			this._uiCancel.Text = "Cancel";
			this._uiCancel.Click += new System.EventHandler(this._uiCancel_Click);
			// 
			// _uiOK
			// 
			this._uiOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this._uiOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._uiOK.Location = new System.Drawing.Point(136, 40);
			this._uiOK.Name = "_uiOK";
			this._uiOK.TabIndex = 3;
			this._uiOK.Text = "OK";
			this._uiOK.Click += new System.EventHandler(this._uiOK_Click);
			// 
			// _uiAudio
			// 
			this._uiAudio.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._uiAudio.Location = new System.Drawing.Point(112, 8);
			this._uiAudio.Name = "_uiAudio";
			this._uiAudio.Size = new System.Drawing.Size(176, 21);
			this._uiAudio.TabIndex = 4;
			// 
			// SpeakerSettingsForm
			// 
			this.AcceptButton = this._uiOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 64);
			this.Controls.Add(this._uiAudio);
			this.Controls.Add(this._uiCancel);
			this.Controls.Add(this.label2);
			this.Controls.Add(this._uiOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "SpeakerSettingsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}
		#endregion

		private void _uiOK_Click(object sender, System.EventArgs e)
		{
			// Set before Close so ShowDialog reports OK.
			DialogResult=System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void _uiCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Index 0 is always the "(none)" string, and AudioName depends on that, so set this before
		/// AudioName.
		/// </summary>
		public GartaFen.Media.Audio[] Audios
		{
			set {
				_uiAudio.Items.Clear();
				_uiAudio.Items.Add("(none)");
				_uiAudio.Items.AddRange(value);
			}
		}

		public string AudioName
		{
			get 
			{
				// Only the "(none)" entry is a string, so a string selection means no clip and
				// yields "".
				if (_uiAudio.SelectedItem is string)
				{
					return "";
				}
				return ((GartaFen.Media.Audio)_uiAudio.SelectedItem).Name; 
			}
			set 
			{   GartaFen.Media.Audio audio;
				// The first clip whose Name equals value exactly, case-sensitive, is selected.
				foreach (object o in _uiAudio.Items)
				{
					if (o is GartaFen.Media.Audio)
					{
						audio = (GartaFen.Media.Audio)o;
						if (audio.Name==value)
						{
							_uiAudio.SelectedItem = audio; 
							return;
						}
					}
				}
				// When no clip name matches, the "(none)" entry is selected.
				_uiAudio.SelectedIndex = 0;
			}
		}

		public string  ObjectName
		{
			set 
			{ 
				Text = "Settings for " + value;
			}
		}
	}
}
