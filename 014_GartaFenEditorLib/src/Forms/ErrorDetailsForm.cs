using System;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.EditorLib.Properties;

namespace GartaFen.EditorLib.Forms
{
	/// <summary>
	/// Displays detailed error output.
	/// </summary>
	public class ErrorDetailsForm : GradientForm
	{
		#region Private and protected members

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button _uiClose;
		private System.Windows.Forms.TextBox _uiOutput;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of the <see cref="ErrorDetailsForm" /> class.
		/// </summary>
		public ErrorDetailsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#endregion

		#region Events and Handlers

		#region Button_Close

		private void Button_Close(object sender, EventArgs e)
		{
			Close();
		}

		#endregion

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets or sets the detailed output messages.
		/// </summary>
		public string OutputText
		{
			get { return _uiOutput.Text; }
			// Works before showing, since the constructor creates the text box.
			set { _uiOutput.Text = value; }
		}

		#endregion

		#region Windows Form Designer generated code

		#region Event Management Methods

		#region ErrorDetailsForm_Load
		/// <summary>
		/// Runs on Load, so these localized strings replace the asterisk placeholders, and any
		/// caption assigned to Text before showing is overwritten.
		/// </summary>
		private void ErrorDetailsForm_Load(object sender, EventArgs e)
		{
			_uiClose.Text = Strings.Close;
			Text = Strings.ErrorDetails;
		}
		#endregion

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Initialize Component Methods
		/// <summary>
		/// Right edges line up at 656 (12+644 and 570+86), leaving a 12 px margin in the 668 width;
		/// output ends at 236, 9 px above the button.
		/// </summary>
		private void InitializeComponent()
		{
			_uiClose = new Button();
			_uiOutput = new TextBox();
			SuspendLayout();
			// 
			// _uiClose
			// 
			_uiClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_uiClose.BackColor = SystemColors.Control;
			_uiClose.FlatStyle = FlatStyle.Popup;
			_uiClose.Location = new System.Drawing.Point(570, 245);
			_uiClose.Name = "_uiClose";
			_uiClose.Size = new System.Drawing.Size(86, 24);
			_uiClose.TabIndex = 4;
			_uiClose.Text = "*Close";
			_uiClose.UseVisualStyleBackColor = false;
			_uiClose.Click += Button_Close;
			// 
			// _uiOutput
			// 
			_uiOutput.Anchor = ((AnchorStyles) ((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right)));
			_uiOutput.BackColor = SystemColors.Window;
			_uiOutput.Location = new System.Drawing.Point(12, 12);
			_uiOutput.Multiline = true;
			_uiOutput.Name = "_uiOutput";
			_uiOutput.ReadOnly = true;
			_uiOutput.Size = new System.Drawing.Size(644, 224);
			_uiOutput.TabIndex = 5;
			// 
			// ErrorDetailsForm
			// 
			AcceptButton = _uiClose;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(668, 278);
			Controls.Add(_uiOutput);
			Controls.Add(_uiClose);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			Name = "ErrorDetailsForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "*Error Details";
			Load += ErrorDetailsForm_Load;
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

		#endregion
	}
}
