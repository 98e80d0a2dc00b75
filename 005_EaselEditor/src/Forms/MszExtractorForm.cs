using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using EaselEditor.Properties;
using GartaFen.Core;
using GartaFen.EditorLib;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace EaselEditor.Forms
{
    /// <summary>
    /// A form that shows extraction progress for (mszs and Easelzips) and (libary zips) in a window.
    /// </summary>
    public class MszExtractorForm : Form
    {
        private IContainer components;
        private PictureBox pictureBox1;
        private Label _uiLabel;
        private Label _uiStatus;
        private string _mszPath = "";
        private string _libraryPath;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this._uiStatus = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this._uiLabel = new System.Windows.Forms.Label();
            GartaFen.EditorLib.RoundedPanel roundedPanel1 = new GartaFen.EditorLib.RoundedPanel();
            roundedPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // roundedPanel1
            // 
            roundedPanel1.AntiAlias = true;
            roundedPanel1.ColorBottom = System.Drawing.SystemColors.ControlLightLight;
            roundedPanel1.ColorTop = System.Drawing.SystemColors.Control;
            roundedPanel1.Controls.Add(this._uiStatus);
            roundedPanel1.Controls.Add(this.pictureBox1);
            roundedPanel1.Controls.Add(this._uiLabel);
            roundedPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            roundedPanel1.Location = new System.Drawing.Point( 0, 0 );
            roundedPanel1.Name = "roundedPanel1";
            roundedPanel1.Rounded = false;
            roundedPanel1.Size = new System.Drawing.Size( 374, 58 );
            roundedPanel1.TabIndex = 2;
            // 
            // _uiStatus
            // 
            this._uiStatus.Anchor = ( (System.Windows.Forms.AnchorStyles)
            ( ( ( (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left )
            | System.Windows.Forms.AnchorStyles.Right)));
            this._uiStatus.AutoEllipsis = true;
            this._uiStatus.BackColor = System.Drawing.Color.Transparent;
            this._uiStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)( 0 )));
            this._uiStatus.Location = new System.Drawing.Point(67, 31);
            this._uiStatus.Name = "_uiStatus";
            this._uiStatus.Size = new System.Drawing.Size(295, 22);
            this._uiStatus.TabIndex = 2;
            this._uiStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = EaselEditor.Properties.Resources.busy1;
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(37, 35);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // _uiLabel
            // 
            this._uiLabel.Anchor = ( (System.Windows.Forms.AnchorStyles)
            ( ( ( (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left )
            | System.Windows.Forms.AnchorStyles.Right )));
            this._uiLabel.AutoEllipsis = true;
            this._uiLabel.BackColor = System.Drawing.Color.Transparent;
            this._uiLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)( 0 )));
            this._uiLabel.Location = new System.Drawing.Point( 67, 9 );
            this._uiLabel.Name = "_uiLabel";
            this._uiLabel.Size = new System.Drawing.Size( 295, 22 );
            this._uiLabel.TabIndex = 1;
            this._uiLabel.Text = "Extracting Mediascape..";
            this._uiLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MszExtractorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 374, 58 );
            this.ControlBox = false;
            this.Controls.Add( roundedPanel1 );
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MszExtractorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.MszExtractorForm_Load);
            roundedPanel1.ResumeLayout( false );
            ( (System.ComponentModel.ISupportInitialize)( this.pictureBox1 ) ).EndInit();
            this.ResumeLayout( false );
        }

        /// <summary>
        /// Unzip a .MSZ or .ZIP files containers.
        /// </summary>
        /// <param name="mszPath">The path to the .msz file containing the Mediscape and files.</param>
        /// <param name="libraryPath">The path where the libaries are extracted.</param>
        public MszExtractorForm(string mszPath, string libraryPath)
        {
            _mszPath 	= mszPath;
            _libraryPath = libraryPath;
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Give the window a drop shadow.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams p = base.CreateParams;
                // |= keeps the class styles set by the base and adds only this bit.
                p.ClassStyle |= 0x20000;
                return p;
            }
        }
    
        private void MszExtractorForm_Load(object sender, EventArgs e)
        {
            // Force activate the window.
            Application.DoEvents();

            // Activate is queued to run after Load returns and the window is shown.
            BeginInvoke(new MethodInvoker(Activate));

            // Extraction runs on a pool thread so the UI keeps painting; the callbacks below run
            // off the UI thread and reach controls only through BeginInvoke.
            ThreadPool.QueueUserWorkItem(new WaitCallback(Thread_Unzip));
        }

        /// <summary>
        /// Thread entry point.
        /// </summary>
        private void Thread_Unzip(object state)
        {
            try
            {
                MszExtract.Extract( _mszPath, _libraryPath, new ProcessFileHandler( this.ProcessFile ), new FileFailureHandler( this.FileFailure ) );
            }
            catch(Exception ex)
            {
                MessageBox.Show(string.Format("*Extracting zip failed. {0}",ex.Message));
            }
            
            // Runs after success and failure alike, and marshals Close onto the UI thread.
            this.BeginInvoke(new MethodInvoker(delegate(){this.Close();}));
        }

        /// <summary>
        /// Event handler called when a file is to be extracted.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments.</param>
        private void ProcessFile(object sender, ScanEventArgs e)
        {
            // Display the current file being exported.
            this.BeginInvoke(new MethodInvoker(delegate()
                {
                    // The label may lag behind the file being copied, since each update waits for
                    // the UI thread.
                    this._uiStatus.Text = string.Format( "{0} {1}", LanguageEngine.GetString( "Copying" ), e.Name );
                }));
        }

        /// <summary>
        /// Event handler called when there is a failure.
        /// </summary>
        private void FileFailure(object sender, ScanFailureEventArgs e)
        {
            // MessageBox.Show blocks the calling thread until the box is dismissed.
            MessageBox.Show(LanguageEngine.GetString("UnzipFileFailure") + " " + e.Exception.Message);
        }
    }
}
