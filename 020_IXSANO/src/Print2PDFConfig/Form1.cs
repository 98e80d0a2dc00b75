using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Drawing.Printing;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;

namespace Print2PDFConfig
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private int	uniqueFiles;
		private string	pdfFolderName;
		private string	pdfFileName;
		private int	pdfType;
		private int	pdfResolution;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.RadioButton rbTrueColor;
		private System.Windows.Forms.RadioButton rbGrayscale;
		private System.Windows.Forms.RadioButton rbMonochrome;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton rb300dpi;
		private System.Windows.Forms.RadioButton rb200dpi;
		private System.Windows.Forms.RadioButton rb150dpi;
		private System.Windows.Forms.RadioButton rb100dpi;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbPdfFolder;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button bBrowseFolders;
		private System.Windows.Forms.Button bSave;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.CheckBox cbUniqueFileName;
		private System.Windows.Forms.TextBox tbPdfFile;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}


		/// <summary>
		/// Since it's not done automatically we'll
		/// do it by hand.
		/// </summary>
		/// <param name="frm">The form on which you
		/// want to center the
		/// screen</param>
		private void CenterScreen(Form frm) {

			// Determine the screen/desktop size.
			Int32 FormWidth	= frm.Width;
			Int32 FormHeight = frm.Height;
			Int32 ScreenWidth, ScreenHeight;
			Screen scrn = Screen.PrimaryScreen;
			ScreenHeight = scrn.Bounds.Height;
			ScreenWidth	= scrn.Bounds.Width;

			// Now set the form's new Left and Top properties.
			frm.Left= (ScreenWidth-FormWidth) / 2;
			frm.Top	= (ScreenHeight-FormHeight) / 2;
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			// make sure we are on the center of the screen
			CenterScreen(this);

			// Get the registry key for this printer
			RegistryKey regkey;
			// A null key means the printer's settings are absent, so the form closes during Load.
			regkey = Registry.LocalMachine.OpenSubKey(@"Printers\Fenlevio Automation Print2PDF");
			if (regkey == null) {
				MessageBox.Show("Print2PDF is not installed", "Print2PDF Config");
				Close();
				return;
			}

			// Loadup the values
			try {
				// A missing value comes back as null, and unboxing null to int throws, so the
				// catch also covers absence and gives 0.
				uniqueFiles = (int)regkey.GetValue("Create Unique Output Files");
			} catch (Exception e1) {
				uniqueFiles = 0;
			}
			try {
				// Casting null to string does not throw, so a missing value is handled by the
				// empty check below.
				pdfFileName = (string)regkey.GetValue("PDF File Name");
			} catch (Exception e1) {
				pdfFileName = @"\Print2PDF_Output\PrintOutput.pdf";
			}
			if (pdfFileName == null || pdfFileName.Length == 0) {
				pdfFileName = @"\Print2PDF_Output\PrintOutput.pdf";
			}
			try {
				pdfFolderName = (string)regkey.GetValue("PDF Output Folder");
			} catch (Exception e2) {
				// With the default name this yields "\Print2PDF_Output".
				pdfFolderName = Path.GetDirectoryName(pdfFileName);
			}
			if (pdfFolderName == null || pdfFolderName.Length == 0) {
				pdfFolderName = Path.GetDirectoryName(pdfFileName);
			}
			// In unique mode the folder comes from its own value; otherwise it comes from the
			// directory part of the stored file name.
			if (1 == uniqueFiles) 
			{
				cbUniqueFileName.Checked = true;
				tbPdfFolder.Text = pdfFolderName;
				tbPdfFile.Enabled = false;
				tbPdfFile.Text = "PrintOutput_<date>_<time>.pdf";
			}
			else
			{
				cbUniqueFileName.Checked = false;
				tbPdfFolder.Text = Path.GetDirectoryName(pdfFileName);
				tbPdfFile.Enabled = true;
				tbPdfFile.Text = Path.GetFileName(pdfFileName);
			}
			try {
				pdfResolution = (int)regkey.GetValue("PDF Image Resolution");
				// Stored codes 0..3 map to 100/150/200/300 DPI, and any other value shows 100 DPI.
				// This must stay in step with the mapping in bSave_Click.
				if (3 == pdfResolution) {
					rb300dpi.Checked = true;
					rb300dpi.TabStop = true;
				} else if (2 == pdfResolution) {
					rb200dpi.Checked = true;
					rb200dpi.TabStop = true;
				} else if (1 == pdfResolution) {
					rb150dpi.Checked = true;
					rb150dpi.TabStop = true;
				} else {
					rb100dpi.Checked = true;
					rb100dpi.TabStop = true;
				}
			} catch (Exception e2) {
				rb100dpi.Checked = true;
				rb100dpi.TabStop = true;
			}
			try {
				pdfType = (int)regkey.GetValue("PDF Image Type");
				// Stored codes: 0 monochrome, 1 grayscale, 2 true color, and anything else shows
				// monochrome.
				if (2 == pdfType) {
					rbTrueColor.Checked = true;
					rbTrueColor.TabStop = true;
				} else if (1 == pdfType) {
					rbGrayscale.Checked = true;
					rbGrayscale.TabStop = true;
				} else {
					rbMonochrome.Checked = true;
					rbMonochrome.TabStop = true;
				}
			} catch (Exception e1) {
				rbMonochrome.Checked = true;
				rbMonochrome.TabStop = true;
			}
		}

		private void bCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private bool tbPdfFolderIsValid() 
		{
			bool	retVal = false;

			// Invalid characters are checked first because GetFullPath throws on them.
			if (-1 != tbPdfFolder.Text.IndexOfAny(Path.GetInvalidPathChars())) {
				MessageBox.Show("Invalid Folder name", "Print2PDF Config");
			} else {
				try {
					// get canonical path; an empty name throws here and is reported below
					tbPdfFolder.Text = Path.GetFullPath(tbPdfFolder.Text);
					tbPdfFolder.Refresh();

					// check to see if this folder exists.  If it doesn't
					// create the path, however, create the full path
					if (!Directory.Exists(tbPdfFolder.Text)) {
						// Creates every missing parent folder too.
						Directory.CreateDirectory(tbPdfFolder.Text);
					}
					retVal = true;
					this.pdfFolderName = tbPdfFolder.Text;
				} catch {
					MessageBox.Show("Unable to access " + tbPdfFolder.Text, 
						"Print2PDF Config");
				}
			}
			if (!retVal) {
				tbPdfFolder.Focus();
			}
			return retVal;
		}

		private bool tbPdfFileIsValid() 
		{
			bool	retVal = false;

			// make sure there is at least some name
			if (0 == tbPdfFile.Text.Trim().Length ||
				-1 != tbPdfFile.Text.IndexOfAny(Path.GetInvalidPathChars()) || 
				-1 != tbPdfFile.Text.IndexOfAny(new char[]{':', '\\'})) {
				MessageBox.Show("Invalid File name", "Print2PDF Config");
			} else {
					string s = Path.Combine(tbPdfFolder.Text, tbPdfFile.Text);
					// An existing file is accepted: each print writes over it.
					retVal = true;
					this.pdfFileName = s;
			}
			if (!retVal) {
				tbPdfFile.Focus();
			}
			return retVal;
		}
		/// <summary>
		/// If the OutputFolder is valid, writeout the configuration
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void bSave_Click(object sender, System.EventArgs e)
		{
			// The folder is validated first because the file check combines with the normalized
			// folder text. In unique mode pdfFileName keeps the value loaded at start.
			if (tbPdfFolderIsValid() && (cbUniqueFileName.Checked || tbPdfFileIsValid())) 
			{
				// folder looks okay, let's save them
				RegistryKey regkey;
				// Opened writable, so this needs write access to the machine hive; without it, or
				// without the key, the user is told and nothing is saved.
				try {
					regkey = Registry.LocalMachine.OpenSubKey(@"Printers\Fenlevio Automation Print2PDF", true);
				} catch (Exception) {
					regkey = null;
				}
				if (regkey == null) {
					MessageBox.Show("Unable to save the settings", "Print2PDF Config");
					return;
				}

				// save these
				regkey.SetValue("Create Unique Output Files", uniqueFiles, RegistryValueKind.DWord);
				regkey.SetValue("PDF File Name", pdfFileName, RegistryValueKind.String);
				regkey.SetValue("PDF Output Folder", pdfFolderName, RegistryValueKind.String);
				// compute the PDF type
				pdfType = 0;
				if (rbGrayscale.Checked) {
					pdfType = 1;
				} else if (rbTrueColor.Checked) {
					pdfType = 2;
				}

				// compute the PDF resolution
				regkey.SetValue("PDF Image Type", pdfType, RegistryValueKind.DWord);
				pdfResolution = 0;
				if (rb150dpi.Checked) {
					pdfResolution = 1;
				} else if (rb200dpi.Checked) {
					pdfResolution = 2;
				} else if (rb300dpi.Checked) {
					pdfResolution = 3;
				}
				// save these
				regkey.SetValue("PDF Image Resolution", pdfResolution, RegistryValueKind.DWord);
				Close();
			}
		}

		private void bBrowseFolders_Click(object sender, System.EventArgs e)
		{
			IXSANO.FolderBrowserDialog FileDialog = new IXSANO.FolderBrowserDialog();
			FileDialog.SelectedPath = tbPdfFolder.Text;
			DialogResult result;

			result = FileDialog.ShowDialog();
			if (DialogResult.OK == result) {
				tbPdfFolder.Text = Path.GetFullPath(FileDialog.SelectedPath);
			}
		}

		/// <summary>
		/// Wired to Click rather than CheckedChanged, so setting Checked in Form1_Load does not run
		/// this and leaves uniqueFiles as read from the registry.
		/// </summary>
		private void cbUniqueFileName_CheckedChanged(object sender, System.EventArgs e)
		{
			if (cbUniqueFileName.Checked) {
				uniqueFiles = 1;
				tbPdfFile.Enabled = false;
				tbPdfFile.Text = "PrintOutput_<date>_<time>.pdf";
			} else {
				uniqueFiles = 0;
				tbPdfFile.Enabled = true;
				tbPdfFile.Text = Path.GetFileName(pdfFileName);;
			}
		}
		#region Windows Form Designer generated code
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

		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.rbTrueColor = new System.Windows.Forms.RadioButton();
			this.rbGrayscale = new System.Windows.Forms.RadioButton();
			this.rbMonochrome = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.rb300dpi = new System.Windows.Forms.RadioButton();
			this.rb200dpi = new System.Windows.Forms.RadioButton();
			this.rb150dpi = new System.Windows.Forms.RadioButton();
			this.rb100dpi = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.panel3 = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.cbUniqueFileName = new System.Windows.Forms.CheckBox();
			this.tbPdfFile = new System.Windows.Forms.TextBox();
			this.bBrowseFolders = new System.Windows.Forms.Button();
			this.tbPdfFolder = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.bSave = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.rbTrueColor);
			this.panel1.Controls.Add(this.rbGrayscale);
			this.panel1.Controls.Add(this.rbMonochrome);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(115, 98);
			this.panel1.TabIndex = 1;
			// 
			// rbTrueColor
			// 
			this.rbTrueColor.Location = new System.Drawing.Point(11, 60);
			this.rbTrueColor.Name = "rbTrueColor";
			this.rbTrueColor.Size = new System.Drawing.Size(101, 17);
			this.rbTrueColor.TabIndex = 3;
			this.rbTrueColor.Text = "True Color";
			// 
			// rbGrayscale
			// 
			this.rbGrayscale.Location = new System.Drawing.Point(11, 40);
			this.rbGrayscale.Name = "rbGrayscale";
			this.rbGrayscale.Size = new System.Drawing.Size(101, 17);
			this.rbGrayscale.TabIndex = 2;
			this.rbGrayscale.Text = "Grayscale";
			// 
			// rbMonochrome
			// 
			this.rbMonochrome.Location = new System.Drawing.Point(11, 20);
			this.rbMonochrome.Name = "rbMonochrome";
			this.rbMonochrome.Size = new System.Drawing.Size(101, 17);
			this.rbMonochrome.TabIndex = 1;
			this.rbMonochrome.Text = "Monochrome";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(1, 2);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(113, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "PDF Type";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.rb300dpi);
			this.panel2.Controls.Add(this.rb200dpi);
			this.panel2.Controls.Add(this.rb150dpi);
			this.panel2.Controls.Add(this.rb100dpi);
			this.panel2.Controls.Add(this.label2);
			this.panel2.Location = new System.Drawing.Point(121, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(115, 98);
			this.panel2.TabIndex = 2;
			// 
			// rb300dpi
			// 
			this.rb300dpi.Location = new System.Drawing.Point(18, 80);
			this.rb300dpi.Name = "rb300dpi";
			this.rb300dpi.Size = new System.Drawing.Size(64, 17);
			this.rb300dpi.TabIndex = 4;
			this.rb300dpi.Text = "300 DPI";
			// 
			// rb200dpi
			// 
			this.rb200dpi.Location = new System.Drawing.Point(18, 60);
			this.rb200dpi.Name = "rb200dpi";
			this.rb200dpi.Size = new System.Drawing.Size(64, 17);
			this.rb200dpi.TabIndex = 3;
			this.rb200dpi.Text = "200 DPI";
			// 
			// rb150dpi
			// 
			this.rb150dpi.Location = new System.Drawing.Point(18, 40);
			this.rb150dpi.Name = "rb150dpi";
			this.rb150dpi.Size = new System.Drawing.Size(64, 17);
			this.rb150dpi.TabIndex = 2;
			this.rb150dpi.Text = "150 DPI";
			// 
			// rb100dpi
			// 
			this.rb100dpi.Location = new System.Drawing.Point(18, 20);
			this.rb100dpi.Name = "rb100dpi";
			this.rb100dpi.Size = new System.Drawing.Size(64, 17);
			this.rb100dpi.TabIndex = 1;
			this.rb100dpi.Text = "100 DPI";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(1, 2);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(113, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "PDF Resolution";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.label5);
			this.panel3.Controls.Add(this.label4);
			this.panel3.Controls.Add(this.cbUniqueFileName);
			this.panel3.Controls.Add(this.tbPdfFile);
			this.panel3.Controls.Add(this.bBrowseFolders);
			this.panel3.Controls.Add(this.tbPdfFolder);
			this.panel3.Controls.Add(this.label3);
			this.panel3.Location = new System.Drawing.Point(0, 98);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(304, 84);
			this.panel3.TabIndex = 3;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(4, 66);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(39, 13);
			this.label5.TabIndex = 6;
			this.label5.Text = "File:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(4, 43);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(42, 13);
			this.label4.TabIndex = 5;
			this.label4.Text = "Folder:";
			// 
			// cbUniqueFileName
			// 
			this.cbUniqueFileName.Location = new System.Drawing.Point(16, 17);
			this.cbUniqueFileName.Name = "cbUniqueFileName";
			this.cbUniqueFileName.Size = new System.Drawing.Size(300, 18);
			this.cbUniqueFileName.TabIndex = 1;
			this.cbUniqueFileName.Text = "Create unique file names using date_time";
			this.cbUniqueFileName.Click += new System.EventHandler(this.cbUniqueFileName_CheckedChanged);
			// 
			// tbPdfFile
			// 
			this.tbPdfFile.Location = new System.Drawing.Point(52, 60);
			this.tbPdfFile.Name = "tbPdfFile";
			this.tbPdfFile.Size = new System.Drawing.Size(216, 20);
			this.tbPdfFile.TabIndex = 3;
			// 
			// bBrowseFolders
			// 
			this.bBrowseFolders.Location = new System.Drawing.Point(274, 37);
			this.bBrowseFolders.Name = "bBrowseFolders";
			this.bBrowseFolders.Size = new System.Drawing.Size(22, 22);
			this.bBrowseFolders.TabIndex = 4;
			this.bBrowseFolders.Text = "...";
			this.bBrowseFolders.Click += new System.EventHandler(this.bBrowseFolders_Click);
			// 
			// tbPdfFolder
			// 
			this.tbPdfFolder.Location = new System.Drawing.Point(52, 37);
			this.tbPdfFolder.Name = "tbPdfFolder";
			this.tbPdfFolder.Size = new System.Drawing.Size(216, 20);
			this.tbPdfFolder.TabIndex = 2;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(1, 1);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(302, 14);
			this.label3.TabIndex = 0;
			this.label3.Text = "Store Print2PDF Output in:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// bSave
			// 
			this.bSave.Location = new System.Drawing.Point(240, 56);
			this.bSave.Name = "bSave";
			this.bSave.Size = new System.Drawing.Size(59, 44);
			this.bSave.TabIndex = 4;
			this.bSave.Text = "Save";
			this.bSave.Click += new System.EventHandler(this.bSave_Click);
			// 
			// bCancel
			// 
			this.bCancel.Location = new System.Drawing.Point(240, 5);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(59, 44);
			this.bCancel.TabIndex = 0;
			this.bCancel.Text = "Cancel";
			this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
			// 
			// Form1
			// 
			this.ClientSize = new System.Drawing.Size(304, 182);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bSave);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Name = "Form1";
			this.Text = "Print2PDF Config";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
