using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.EditorLib.Controls;
using GartaFen.EditorLib;
using mscapelibrary.Properties;

namespace mscapelibrary.Forms
{
  /// <summary>
  /// A message box to display custom messages
  /// </summary>
  public class MessageBox : GradientForm
  {
    /// <summary>
    /// Win32 class style that gives the window a drop shadow; it is OR-ed into the class style in
    /// CreateParams.
    /// </summary>
    private const int CS_DROPSHADOW = 0x20000;

    /// <summary>
    /// Constructor
    /// </summary>
    public MessageBox()
    {
      InitializeComponent();

      // Close leaves DialogResult unset, so ShowDialog reports Cancel for the Close link.
      _uiClose.Click += delegate
      {
        Close();
      };

      _uiYes.Click += delegate
      {
        // DialogResult is set before Close so ShowDialog returns the user's choice.
        DialogResult = DialogResult.Yes;
        Close();
      };

      _uiNo.Click += delegate
      {
        DialogResult = DialogResult.No;
        Close();
      };

      // Localised captions replace the designer placeholder texts.
      _uiYes.Text = Strings.Yes;
      _uiNo.Text = Strings.No;
      _uiClose.Text = Strings.Close;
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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this._uiTitle = new GartaFen.EditorLib.Controls.VerticalResizeLabel();
      this._uiText = new GartaFen.EditorLib.Controls.VerticalResizeLabel();
      this._uiIcon = new System.Windows.Forms.PictureBox();
      this._uiClose = new GartaFen.EditorLib.Controls.AlignedLinkLabel();
      this._uiLeftPanel = new System.Windows.Forms.Panel();
      this._uiYesNoPanel = new System.Windows.Forms.Panel();
      this._uiNo = new GartaFen.EditorLib.Controls.AlignedLinkLabel();
      this._uiYes = new GartaFen.EditorLib.Controls.AlignedLinkLabel();
      ((System.ComponentModel.ISupportInitialize)(this._uiIcon)).BeginInit();
      this._uiLeftPanel.SuspendLayout();
      this._uiYesNoPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // _uiTitle
      // 
      this._uiTitle.BackColor = System.Drawing.Color.Transparent;
      this._uiTitle.Dock = System.Windows.Forms.DockStyle.Top;
      this._uiTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this._uiTitle.Location = new System.Drawing.Point(70, 10);
      this._uiTitle.Name = "_uiTitle";
      this._uiTitle.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
      this._uiTitle.Size = new System.Drawing.Size(208, 16);
      this._uiTitle.TabIndex = 0;
      this._uiTitle.Text = "<title>";
      // 
      // _uiText
      // 
      this._uiText.BackColor = System.Drawing.Color.Transparent;
      this._uiText.Dock = System.Windows.Forms.DockStyle.Top;
      this._uiText.Location = new System.Drawing.Point(70, 26);
      this._uiText.Name = "_uiText";
      this._uiText.Size = new System.Drawing.Size(208, 13);
      this._uiText.TabIndex = 1;
      this._uiText.Text = "<text>";
      // 
      // _uiIcon
      // 
      this._uiIcon.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this._uiIcon.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(218)))), ((int)(((byte)(231)))));
      this._uiIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this._uiIcon.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this._uiIcon.Location = new System.Drawing.Point(3, 3);
      this._uiIcon.Name = "_uiIcon";
      this._uiIcon.Size = new System.Drawing.Size(54, 49);
      this._uiIcon.TabIndex = 2;
      this._uiIcon.TabStop = false;
      // 
      // _uiClose
      // 
      this._uiClose.BackColor = System.Drawing.Color.Transparent;
      this._uiClose.Dock = System.Windows.Forms.DockStyle.Top;
      this._uiClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this._uiClose.Location = new System.Drawing.Point(70, 39);
      this._uiClose.Name = "_uiClose";
      this._uiClose.Size = new System.Drawing.Size(208, 28);
      this._uiClose.TabIndex = 3;
      this._uiClose.TabStop = true;
      this._uiClose.Text = "*Close";
      this._uiClose.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
      this._uiClose.Visible = false;
      // 
      // _uiLeftPanel
      // 
      this._uiLeftPanel.BackColor = System.Drawing.Color.Transparent;
      this._uiLeftPanel.Controls.Add(this._uiIcon);
      this._uiLeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
      this._uiLeftPanel.Location = new System.Drawing.Point(10, 10);
      this._uiLeftPanel.Name = "_uiLeftPanel";
      this._uiLeftPanel.Size = new System.Drawing.Size(60, 55);
      this._uiLeftPanel.TabIndex = 4;
      // 
      // _uiYesNoPanel
      // 
      this._uiYesNoPanel.BackColor = System.Drawing.Color.Transparent;
      this._uiYesNoPanel.Controls.Add(this._uiNo);
      this._uiYesNoPanel.Controls.Add(this._uiYes);
      this._uiYesNoPanel.Dock = System.Windows.Forms.DockStyle.Top;
      this._uiYesNoPanel.Location = new System.Drawing.Point(70, 67);
      this._uiYesNoPanel.Name = "_uiYesNoPanel";
      this._uiYesNoPanel.Size = new System.Drawing.Size(208, 18);
      this._uiYesNoPanel.TabIndex = 5;
      this._uiYesNoPanel.Visible = false;
      // 
      // _uiNo
      // 
      this._uiNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this._uiNo.BackColor = System.Drawing.Color.Transparent;
      this._uiNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this._uiNo.Location = new System.Drawing.Point(110, 1);
      this._uiNo.Name = "_uiNo";
      this._uiNo.Size = new System.Drawing.Size(88, 20);
      this._uiNo.TabIndex = 4;
      this._uiNo.TabStop = true;
      this._uiNo.Text = "*No";
      this._uiNo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // _uiYes
      // 
      this._uiYes.BackColor = System.Drawing.Color.Transparent;
      this._uiYes.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this._uiYes.Location = new System.Drawing.Point(0, 1);
      this._uiYes.Name = "_uiYes";
      this._uiYes.Size = new System.Drawing.Size(104, 20);
      this._uiYes.TabIndex = 4;
      this._uiYes.TabStop = true;
      this._uiYes.Text = "*Yes";
      this._uiYes.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // MessageBox
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.ClientSize = new System.Drawing.Size(288, 75);
      this.Color1 = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(248)))), ((int)(((byte)(255)))));
      this.Color2 = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(208)))), ((int)(((byte)(221)))));
      this.ColorAngle = 90F;
      this.ControlBox = false;
      this.Controls.Add(this._uiYesNoPanel);
      this.Controls.Add(this._uiClose);
      this.Controls.Add(this._uiText);
      this.Controls.Add(this._uiTitle);
      this.Controls.Add(this._uiLeftPanel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "MessageBox";
      this.Padding = new System.Windows.Forms.Padding(10);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this._uiIcon)).EndInit();
      this._uiLeftPanel.ResumeLayout(false);
      this._uiYesNoPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    private System.ComponentModel.IContainer components;
    private GartaFen.EditorLib.Controls.VerticalResizeLabel _uiTitle;
    private GartaFen.EditorLib.Controls.VerticalResizeLabel _uiText;
    private System.Windows.Forms.PictureBox _uiIcon;
    private GartaFen.EditorLib.Controls.AlignedLinkLabel _uiClose;
    private System.Windows.Forms.Panel _uiLeftPanel;
    private System.Windows.Forms.Panel _uiYesNoPanel;
    private GartaFen.EditorLib.Controls.AlignedLinkLabel _uiNo;
    private GartaFen.EditorLib.Controls.AlignedLinkLabel _uiYes;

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
    
    /// <summary>
    /// Gets/Sets the icon image displayed
    /// </summary>
    public Image Icon
    {
      get 
      {
        return _uiIcon.BackgroundImage; 
      }
      set 
      {
        _uiIcon.BackgroundImage = value;
        // A null image hides the icon panel so the text takes its place. A later non-null image
        // does not show the panel again.
        if (value == null)
          _uiLeftPanel.Visible = false;
      }
    }

    /// <summary>
    /// Gets/Sets the text displayed in the big text box
    /// </summary>
    public string MessageText
    {
      get 
      { 
        return _uiText.Text; 
      }
      set 
      { 
        _uiText.Text = value; 
      }
    }

    /// <summary>
    /// Gets/Sets the title displayed at the top of the form
    /// </summary>
    public string Title
    {
      get 
      { 
        return _uiTitle.Text; 
      }
      set 
      { 
        _uiTitle.Text = value; 
      }
    }
   
    /// <summary>
    /// Gets/Sets whether the 'Yes'/'No' selection is displayed versus the 'Close' link
    /// </summary>
    public bool YesNo
    {
      get 
      { 
        return _uiYesNoPanel.Visible; 
      }
      set 
      { 
        // Exactly one of the Yes/No panel and the Close link is visible.
        _uiYesNoPanel.Visible = value;
        _uiClose.Visible = !value;
      }
    }    

    /// <summary>
    /// Displays the message box.
    ///
    /// Main thread if supported will be used to create the form, which will then be displayed
    /// </summary>
    public static void Show( String text )
    {
      // These overloads pass no icon, so the icon panel is hidden.
      Show( text, String.Empty, ( Image ) null );
    }

    /// <summary>
    /// Displays the message box.
    ///
    /// Main thread if supported will be used to create the form, which will then be displayed
    /// </summary>
    public static void Show( String text, String title )
    {
      Show( text, title, ( Image ) null );
    }

    /// <summary>
    /// Displays the message box using an icon supplied.
    ///
    /// Main thread if supported will be used to create the form, which will then be displayed
    /// </summary>
    public static void Show( String text, String title, Image icon )
    {
      // From a non-UI thread the dialog is posted to the main thread, and Show returns at once
      // without waiting. On the UI thread Show blocks until the dialog is closed.
      Control mainControl = GartaFen.Core.Hardware.MainThreadControl.Instance.Control;
      if( mainControl != null && mainControl.InvokeRequired )
      {
        // The argument array follows DoShow's order (icon, text, title), not the order of Show's
        // parameters.
        mainControl.BeginInvoke( new DoShowEventHandler( DoShow ), new object[]{ icon, text, title } );
      }
      else
      {
        DoShow( icon, text, title );
      }
    }

    delegate void DoShowEventHandler( Image icon, String text, String title );
    static void DoShow( Image icon, String text, String title )
    {
      MessageBox mb = new MessageBox();
      mb.MessageText = text;
      mb.Title = title;
      mb.Icon = icon;
      mb.YesNo = false;
      mb.Owner = GartaFen.Core.Utils.GuiUtils.MainForm;
      CenterForm( mb );

      mb.ShowDialog();
    }

    public static void CenterForm( Form mb )
    {
      // Determine the where to center the window over the main form.
      System.Windows.Forms.Form mainForm = GartaFen.Core.Utils.GuiUtils.MainForm;
      if( mainForm != null )
      {
        try
        {
          Rectangle parentRect = mainForm.RectangleToScreen( mainForm.ClientRectangle );
          // The form's top-left corner is placed half its size before the centre of the main
          // form's client area. For a client area at (100, 50) sized 800x600 and a 300x100 box,
          // the centre is (500, 350) and the location is (350, 300).
          Point startPosition = new Point( parentRect.X + parentRect.Width / 2, parentRect.Y + parentRect.Height / 2 );
          startPosition.X -= mb.Size.Width / 2 ;
          startPosition.Y -= mb.Size.Height / 2;

          // Manual is required, otherwise the Location set here is overridden when the form is
          // shown.
          mb.StartPosition = FormStartPosition.Manual;
          mb.Location = new Point( startPosition.X, startPosition.Y );
        }
        catch( Exception )
        {
          // Most likely the main form has been closed or the origin changed so just let Windows place this form.
        }
      }
    }

    /// <summary>
    /// Displays the message box as a dialog and returns the user's choice.
    /// </summary>
    public static DialogResult Show( String text, String title, MessageBoxButtons buttons, MessageBoxIcon icon )
    {
      // This overload runs on the calling thread and always blocks. Any buttons value other than
      // YesNo shows only the Close link.
      MessageBox mb = new MessageBox();
      mb.MessageText = text;
      mb.Title = title;
      mb.YesNo = ( buttons == MessageBoxButtons.YesNo );
      mb.Owner = GartaFen.Core.Utils.GuiUtils.MainForm;
      mb.Icon = null;
      CenterForm( mb );

      return mb.ShowDialog();
    }
  }
}
