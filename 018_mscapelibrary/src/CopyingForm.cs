using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using GartaFen.EditorLib;
using GartaFen.EditorLib.FileManagement;
using GartaFen.Core.Utils;
using GartaFen.Core;
using mscapelibrary.Properties;

namespace mscapelibrary
{
  /// <summary>
  /// A form that will copy the necessary files to the remote device
  /// </summary>
  public class CopyingForm : GradientForm 
  {
    /// <summary>
    /// Win32 class style that gives the window a drop shadow; it is OR-ed into the class style in
    /// CreateParams.
    /// </summary>
    private const int CS_DROPSHADOW = 0x20000;

    private BaseScriptCopier _fileCopier;
    private BaseScriptCopier.ProjectFilesInfo _projectFileInfo;

    /// <summary>
    /// Initializes a new instance of the <see cref="CopyingForm"/> class.
    /// </summary>
    /// <param name="fileCopier">The file copier.</param>
    /// <param name="projectFileInfo">The project file info.</param>
    public CopyingForm(BaseScriptCopier fileCopier, BaseScriptCopier.ProjectFilesInfo projectFileInfo)
    {
      InitializeComponent();

      _fileCopier = fileCopier;
      _projectFileInfo = projectFileInfo;
    }

    /// <summary>
    /// Cleans up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
      if( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyingForm));
      this._uiErrorsView = new System.Windows.Forms.TreeView();
      this._imageList = new System.Windows.Forms.ImageList(this.components);
      this._uiPicture = new System.Windows.Forms.PictureBox();
      this._uiProgress = new System.Windows.Forms.ProgressBar();
      this._uiStatusText = new System.Windows.Forms.Label();
      this._uiStatusText2 = new System.Windows.Forms.Label();
      this._uiCancel = new GartaFen.EditorLib.Controls.AlignedLinkLabel();
      this._uiFileProgress = new System.Windows.Forms.ProgressBar();
      this._uiClose = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this._uiPicture)).BeginInit();
      this.SuspendLayout();
      // 
      // _uiErrorsView
      // 
      this._uiErrorsView.ImageIndex = 0;
      this._uiErrorsView.ImageList = this._imageList;
      this._uiErrorsView.Location = new System.Drawing.Point(6, 81);
      this._uiErrorsView.Name = "_uiErrorsView";
      this._uiErrorsView.SelectedImageIndex = 0;
      this._uiErrorsView.ShowLines = false;
      this._uiErrorsView.ShowPlusMinus = false;
      this._uiErrorsView.ShowRootLines = false;
      this._uiErrorsView.Size = new System.Drawing.Size(362, 171);
      this._uiErrorsView.TabIndex = 17;
      this._uiErrorsView.Visible = false;
      // 
      // _imageList
      // 
      this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
      this._imageList.TransparentColor = System.Drawing.Color.Transparent;
      this._imageList.Images.SetKeyName(0, "eventError.gif");
      // 
      // _uiPicture
      // 
      this._uiPicture.BackColor = System.Drawing.Color.Transparent;
      this._uiPicture.Image = global::mscapelibrary.Properties.Resources.busy1;
      this._uiPicture.Location = new System.Drawing.Point(20, 22);
      this._uiPicture.Name = "_uiPicture";
      this._uiPicture.Size = new System.Drawing.Size(35, 36);
      this._uiPicture.TabIndex = 15;
      this._uiPicture.TabStop = false;
      // 
      // _uiProgress
      // 
      this._uiProgress.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
      this._uiProgress.Location = new System.Drawing.Point(75, 37);
      this._uiProgress.Name = "_uiProgress";
      this._uiProgress.Size = new System.Drawing.Size(281, 23);
      this._uiProgress.TabIndex = 14;
      // 
      // _uiStatusText
      // 
      this._uiStatusText.AutoEllipsis = true;
      this._uiStatusText.BackColor = System.Drawing.Color.Transparent;
      this._uiStatusText.Location = new System.Drawing.Point(75, 3);
      this._uiStatusText.Name = "_uiStatusText";
      this._uiStatusText.Size = new System.Drawing.Size(281, 30);
      this._uiStatusText.TabIndex = 12;
      this._uiStatusText.Text = "<status text>";
      this._uiStatusText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // _uiStatusText2
      // 
      this._uiStatusText2.AutoEllipsis = true;
      this._uiStatusText2.BackColor = System.Drawing.Color.Transparent;
      this._uiStatusText2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this._uiStatusText2.Location = new System.Drawing.Point(75, 58);
      this._uiStatusText2.Name = "_uiStatusText2";
      this._uiStatusText2.Size = new System.Drawing.Size(281, 19);
      this._uiStatusText2.TabIndex = 13;
      this._uiStatusText2.Text = "<status text 2>";
      this._uiStatusText2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // _uiCancel
      // 
      this._uiCancel.BackColor = System.Drawing.Color.Transparent;
      this._uiCancel.Location = new System.Drawing.Point(4, 61);
      this._uiCancel.Name = "_uiCancel";
      this._uiCancel.Size = new System.Drawing.Size(66, 17);
      this._uiCancel.TabIndex = 18;
      this._uiCancel.TabStop = true;
      this._uiCancel.Text = "*Cancel";
      this._uiCancel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      this._uiCancel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Button_Cancel);
      // 
      // _uiFileProgress
      // 
      this._uiFileProgress.Location = new System.Drawing.Point(78, 81);
      this._uiFileProgress.Name = "_uiFileProgress";
      this._uiFileProgress.Size = new System.Drawing.Size(278, 10);
      this._uiFileProgress.TabIndex = 19;
      this._uiFileProgress.Visible = false;
      // 
      // _uiClose
      // 
      this._uiClose.Location = new System.Drawing.Point(293, 253);
      this._uiClose.Name = "_uiClose";
      this._uiClose.Size = new System.Drawing.Size(75, 23);
      this._uiClose.TabIndex = 20;
      this._uiClose.Text = "*Close";
      this._uiClose.UseVisualStyleBackColor = true;
      this._uiClose.Visible = false;
      this._uiClose.Click += new System.EventHandler(this.Button_Close);
      // 
      // CopyingForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ClientSize = new System.Drawing.Size(374, 276);
      this.Color1 = System.Drawing.SystemColors.Control;
      this.ControlBox = false;
      this.Controls.Add(this._uiClose);
      this.Controls.Add(this._uiFileProgress);
      this.Controls.Add(this._uiCancel);
      this.Controls.Add(this._uiErrorsView);
      this.Controls.Add(this._uiPicture);
      this.Controls.Add(this._uiProgress);
      this.Controls.Add(this._uiStatusText);
      this.Controls.Add(this._uiStatusText2);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CopyingForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_FormClosing);
      this.Load += new System.EventHandler(this.Form_Load);
      ((System.ComponentModel.ISupportInitialize)(this._uiPicture)).EndInit();
      this.ResumeLayout(false);
    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TreeView _uiErrorsView;
    private System.Windows.Forms.PictureBox _uiPicture;
    private System.Windows.Forms.ProgressBar _uiProgress;
    private System.Windows.Forms.Label _uiStatusText;
    private System.Windows.Forms.Label _uiStatusText2;
    private GartaFen.EditorLib.Controls.AlignedLinkLabel _uiCancel;
    private System.Windows.Forms.ImageList _imageList;
    private System.Windows.Forms.ProgressBar _uiFileProgress;
    private System.Windows.Forms.Button _uiClose;

    #endregion

    protected override CreateParams CreateParams
    {
      get 
      { 
        CreateParams cp = base.CreateParams;
        cp.ClassStyle |= CS_DROPSHADOW;
        return cp;
      }
    }

    private void Form_Load( object sender, EventArgs e )
    {
      // Clears the designer placeholder texts so nothing shows until the copier reports.
      _uiStatusText.Text = String.Empty;
      _uiStatusText2.Text = String.Empty;

      _uiCancel.Text = Strings.Cancel;
      _uiClose.Text = Strings.Close;

      // Show the form as in background.
      Application.DoEvents();
      // Activate is queued rather than called, so it runs after Load returns and the form is on
      // screen. DoEvents first lets pending paint messages draw the form before the copy starts.
      BeginInvoke( new MethodInvoker( Activate ) );

      // Copy the files on a thread.
      ThreadPool.QueueUserWorkItem( new WaitCallback( Thread_CopyFiles ) );
    }

    private void Form_FormClosing( object sender, FormClosingEventArgs e )
    {
    }
    
    /// <summary>
    /// A message has been received so output it to the status window
    /// </summary>
    private void MessageReceived( string message, BaseScriptCopier.MessageType type )
    {
      // Null messages are ignored for every message type.
      if (message == null)
        return;

      switch (type)
      {
        case BaseScriptCopier.MessageType.Error:
          _uiErrorsView.Visible = true;
          // Image index 0 is the error icon in the image list; EnsureVisible scrolls to the newest
          // error.
          TreeNode tn = new TreeNode(message, 0, 0);
          _uiErrorsView.Nodes.Add(tn);
          tn.EnsureVisible();
          break;

        case BaseScriptCopier.MessageType.Information:
          _uiStatusText.Text = message;
          break;

        default:
          break;
      }
    }

    /// <summary>
    /// Background thread to copy the files
    /// </summary>
    private void Thread_CopyFiles( object state )
    {
      try
      {
        // Handlers are attached before SyncronizeFiles starts, so no early message or event is
        // missed.
        _fileCopier.Message += this.MessageReceived;
        _fileCopier.FileCopied += delegate( string source, string destination )
        {
          _uiStatusText2.Text = ( _fileCopier.CurrentFileIndex + 1 ) + " / " + _fileCopier.TotalFiles + " " + Strings.Copied;
          // CurrentFileIndex is zero-based, so the last file gives 100. Multiplying before
          // dividing keeps integer precision: file index 4 of 20 gives (4 + 1) * 100 / 20 = 25.
          _uiProgress.Value = ( _fileCopier.CurrentFileIndex + 1 ) * 100 / _fileCopier.TotalFiles;
        };

        _fileCopier.Finished += delegate( BaseScriptCopier.SyncResult result )
        {
          // Close and the control updates for the result are posted to the form's own thread.
          BeginInvoke( new MethodInvoker(
            delegate
            {
              switch( result )
              {
                // These results count as complete, and the form closes by itself.
                case BaseScriptCopier.SyncResult.Success:
                case BaseScriptCopier.SyncResult.NoAction:
                  _uiStatusText.Text = Strings.CopyComplete;
                  Close();
                  break;

                // The form stays open so the listed errors can be read, and Close replaces Cancel.
                case BaseScriptCopier.SyncResult.Fail:
                case BaseScriptCopier.SyncResult.Abort:
                case BaseScriptCopier.SyncResult.Cancelled:
                  _uiStatusText.Text = Strings.CopyErrors;
                  _uiProgress.Text = String.Empty;
                  _uiPicture.Image = Resources.busyStopped;
                  _uiClose.Visible = true;
                  _uiCancel.Visible = false;
                  break;
                default:
                  break;
              }
            }
          ) );
        };

        // Start copy.
        _fileCopier.SyncronizeFiles( _projectFileInfo );
      }
      catch( Exception ex )
      {
        // The exception is traced and listed in the form, not rethrown, because an unhandled
        // exception on a thread-pool thread ends the process.
        Tracer.Error( String.Format( "CopyingForm.Thread_CopyFiles exited with {0}. {1}", ex.GetType().Name, ex.Message ) );
        BeginInvoke( new MethodInvoker(
          delegate
          {
            MessageReceived( ex.Message, BaseScriptCopier.MessageType.Error );
            _uiStatusText.Text = Strings.CopyErrors;
            _uiPicture.Image = Resources.busyStopped;
            _uiClose.Visible = true;
            _uiCancel.Visible = false;
          }
        ) );
      }
    }

    private void Button_Cancel( object sender, LinkLabelLinkClickedEventArgs e )
    {
      // Cancel only sets the copier's Stop flag, and the copier ends the copy in its own time. The
      // link is disabled so the request is made once.
      _fileCopier.Stop = true;
      _uiCancel.Enabled = false;
      _uiStatusText.Text = Strings.Cancelling;
    }

    private void Button_Close( object sender, EventArgs e )
    {
      Close();
    }
  }
}
