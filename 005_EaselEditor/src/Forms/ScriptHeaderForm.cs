using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EaselEditor.Forms
{
	/// <summary>
	/// Dialog that edits a mediascape's header fields; the caller fills it through the properties
	/// and reads them back after it closes with OK.
	/// </summary>
	public class ScriptHeaderForm : GartaFen.EditorLib.GradientForm
	{
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.RadioButton _uiAny;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.RadioButton _uiSquare;
    private System.Windows.Forms.RadioButton _uiPortrait;
    private System.Windows.Forms.RadioButton _uiLandscape;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.PictureBox _uiIconImage;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.CheckBox _uiAllowDebugging;
    private System.Windows.Forms.Label label9;
    private ImageComboBox.ImageComboBox _uiStartPoint;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox _uiTitle;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Button _uiOK;
    private System.Windows.Forms.Button _uiCancel;
    private System.Windows.Forms.TextBox _uiAuthor;
    private System.Windows.Forms.TextBox _uiDescription;
    private CodeVendor.Controls.Grouper grouper1;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.NumericUpDown _uiMajorVersion;
    private System.Windows.Forms.NumericUpDown _uiMinorVersion;
    private System.Windows.Forms.ToolTip _tooltip;
    private System.Windows.Forms.TextBox _uiTags;
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.LinkLabel _uiBrowse;
    private System.Windows.Forms.Panel panel3;
    private System.Windows.Forms.RadioButton _uiCategoryPortable;
    private System.Windows.Forms.RadioButton _uiCategoryAnchored;
    private System.Windows.Forms.Panel _uiPanelAnchored;
    private string _iconFilename = "";

		public ScriptHeaderForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
      // Assigned after InitializeComponent, because the designer sets ImageList to null.
      _uiStartPoint.ImageList = GartaFen.EditorLib.ProjectIcons.Instance.ImageList;
		}

    private void _uiOK_Click(object sender, System.EventArgs e)
    {
      // The designer gives this button DialogResult.Cancel. Setting OK here, after the button has
      // applied its own result, is what makes the dialog return OK.
      DialogResult = DialogResult.OK;
    }

    private void _uiIconImage_Click(object sender, System.EventArgs e)
    {
      OpenFileDialog f = new OpenFileDialog();
      f.Filter = "Image Files (jpg, gif, bmp, png)|*.jpg;*.gif;*.bmp;*.png";
      f.Title = "Select an image to represent your mediascape";
      if (f.ShowDialog() == DialogResult.OK)
      {
        try 
        {
          // The new image is loaded first, so a file that fails to load leaves both the shown icon
          // and _iconFilename unchanged.
          Image newImage = Image.FromFile(f.FileName);
          Image oldImage = _uiIconImage.Image;
          if (oldImage != null)
          {
            // Clears the picture box before disposing the old image so the control never holds a
            // disposed image.
            _uiIconImage.Image = null;
            oldImage.Dispose();
          }

          _uiIconImage.Image = newImage;
          // Recorded only after the image has loaded.
          _iconFilename = f.FileName;
        }
        catch (Exception)
        {
          GartaFen.EditorLib.MessageBoxEx.Show("Error Loading Image", 
            "Couldn't load the image. Please choose another",
            GartaFen.EditorLib.MessageBoxEx.Images.Cross,
            this);
        }
      }
    }

    private void ScriptHeaderForm_Load(object sender, System.EventArgs e)
    {
      try
      {
        if (System.IO.File.Exists(_iconFilename))
        {
          // Set IconFilename before showing the form, because the file is only read here at load.
          // If it fails to load, the designer image stays.
          _uiIconImage.Image = Image.FromFile(_iconFilename);
        }
      }
      catch (Exception)
      {
      }
    }

    private void ScriptHeaderForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      Image oldImage = _uiIconImage.Image;
      if (oldImage != null)
      {
        // Runs on every close, including Cancel. Image.FromFile keeps the file open until the
        // image is disposed.
        oldImage.Dispose();
        _uiIconImage.Image = null;
      }      
    }

    /// <summary>
    /// Activated fires every time the dialog regains focus, so focus returns to the title each
    /// time.
    /// </summary>
    private void ScriptHeaderForm_Activated(object sender, System.EventArgs e)
    {
      _uiTitle.Focus();
    }

    #region Properties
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

    public string Author
    {
      get
      {
        return _uiAuthor.Text;
      }
      set
      {
        _uiAuthor.Text = value;
      }
    }

    public string Description
    {
      get
      {
        return _uiDescription.Text;
      }
      set
      {
        _uiDescription.Text = value;
      }
    }

    public int MajorVersion
    {
      get
      {
        return (int)_uiMajorVersion.Value;
      }
      set
      {
        // NumericUpDown throws ArgumentOutOfRangeException outside Minimum to Maximum, which are 0
        // to 100 here since the designer leaves them at their defaults. For example, 150 throws.
        _uiMajorVersion.Value = value;
      }
    }

    public int MinorVersion
    {
      get
      {
        return (int)_uiMinorVersion.Value;
      }
      set
      {
        _uiMinorVersion.Value = value;
      }
    }

    public string Tags
    {
      get
      {
        return _uiTags.Text;
      }
      set
      {
        _uiTags.Text = value;
      }
    }

    public string IconFilename
    {
      get
      {
        return _iconFilename;
      }
      set
      {
        _iconFilename = value;
      }
    }

    /// <summary>
    /// If no button is checked, the getter reports Any. The setter leaves the buttons unchanged for
    /// a value it does not list.
    /// </summary>
    public GartaFen.Core.Mediascape.ScreenOrientations ScreenOrientation
    {
      get
      {
        if (_uiAny.Checked)
        {
          return GartaFen.Core.Mediascape.ScreenOrientations.Any;
        }
        if (_uiLandscape.Checked)
        {
          return GartaFen.Core.Mediascape.ScreenOrientations.Landscape;
        }
        if (_uiPortrait.Checked)
        {
          return GartaFen.Core.Mediascape.ScreenOrientations.Portrait;
        }
        if (_uiSquare.Checked)
        {
          return GartaFen.Core.Mediascape.ScreenOrientations.Square;
        }
        return GartaFen.Core.Mediascape.ScreenOrientations.Any;
      }
      set
      {
        switch (value)
        {
          case GartaFen.Core.Mediascape.ScreenOrientations.Any:
            _uiAny.Checked = true;
            break;
          case GartaFen.Core.Mediascape.ScreenOrientations.Landscape:
            _uiLandscape.Checked = true;
            break;
          case GartaFen.Core.Mediascape.ScreenOrientations.Portrait:
            _uiPortrait.Checked = true;
            break;
          case GartaFen.Core.Mediascape.ScreenOrientations.Square:
            _uiSquare.Checked = true;
            break;
        }
      }
    }

    public bool AllowDebugging
    {
      get
      {
        return _uiAllowDebugging.Checked;
      }
      set
      {
        _uiAllowDebugging.Checked = value;
      }
    }

    public bool Portable
    {
      get
      {
        return _uiCategoryPortable.Checked;
      }
    }

    /// <summary>
    /// With no places or pins, the dialog is forced to Portable and Anchored is disabled. An
    /// unknown name selects the first entry. Anchored is checked before Portable can override it,
    /// so a start point is already selected if the user later switches to Anchored.
    /// </summary>
    public void SetPortableAnchored(bool portable, string startPointName)
    {
      FillStartPointList();
      if (_uiStartPoint.Items.Count == 0)
      {
        _uiCategoryPortable.Checked = true;
        _uiCategoryAnchored.Enabled = false;
        return;
      }
      int index = _uiStartPoint.FindStringExact(startPointName);
      if (index != -1)
      {
        _uiStartPoint.SelectedIndex = index;
        _uiCategoryAnchored.Checked = true;
      }
      else
      {
        _uiStartPoint.SelectedIndex = 0;
        _uiCategoryAnchored.Checked = true;
      }
      if (portable)
      {
        _uiCategoryPortable.Checked = true;
      }
    }

    /// <summary>
    /// Empty when Portable is chosen or nothing is selected.
    /// </summary>
    public string StartPointObjectName
    {
      get
      {
        if (_uiCategoryAnchored.Checked)
        {
          object item = _uiStartPoint.SelectedItem;
          if (item != null)
          {
            return ((ImageComboBox.ImageComboBoxItem)item).Text;
          }
          return string.Empty;
        }
        return string.Empty;
      }
    }
    #endregion

    private void _uiStartPoint_DropDown(object sender, System.EventArgs e)
    {
      FillStartPointList();
    }

    private void FillStartPointList()
    {
      // The list is only filled when empty, so repeated drop-downs add no duplicates, but objects
      // added after the first fill never appear. Places are listed before pins.
      if (_uiStartPoint.Items.Count == 0)
      {
        GartaFen.Core.Interfaces.IScriptObject[] locations = GartaFen.Core.MediascapeManager.Mediascape.GetScriptObjectsOfType("Place");
        foreach (GartaFen.Core.Interfaces.IScriptObject ob in locations)
        {
          ImageComboBox.ImageComboBoxItem item = new ImageComboBox.ImageComboBoxItem(
            GartaFen.EditorLib.ProjectIcons.Instance.GetImageIndexForType(ob.GetType()), ob.Name, 0
            );
          _uiStartPoint.Items.Add(item);
        }
        {
          GartaFen.Core.Interfaces.IScriptObject[] pins = GartaFen.Core.MediascapeManager.Mediascape.GetScriptObjectsOfType("Pin");
          foreach (GartaFen.Core.Interfaces.IScriptObject ob in pins)
          {
            ImageComboBox.ImageComboBoxItem item = new ImageComboBox.ImageComboBoxItem(
              GartaFen.EditorLib.ProjectIcons.Instance.GetImageIndexForType(ob.GetType()), ob.Name, 0
              );
            _uiStartPoint.Items.Add(item);
          }
        }
      }
    }

    /// <summary>
    /// Both radio buttons raise CheckedChanged on a switch, so each handler acts only for the
    /// button that became checked.
    /// </summary>
    private void Anchored_Changed(object sender, System.EventArgs e)
    {
      if (_uiCategoryAnchored.Checked)
      {
        _uiPanelAnchored.Visible = true;
      }
    }

    private void Portable_Changed(object sender, System.EventArgs e)
    {
      if (_uiCategoryPortable.Checked)
      {
        _uiPanelAnchored.Visible = false;
      }
    }

    private void _uiStartPoint_SelectionChangeCommitted(object sender, System.EventArgs e)
    {
    }

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Form designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptHeaderForm));
      this.label1 = new System.Windows.Forms.Label();
      this._uiTitle = new System.Windows.Forms.TextBox();
      this._uiAuthor = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this._uiDescription = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this._uiOK = new System.Windows.Forms.Button();
      this._uiCancel = new System.Windows.Forms.Button();
      this.grouper1 = new CodeVendor.Controls.Grouper();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.panel3 = new System.Windows.Forms.Panel();
      this._uiCategoryPortable = new System.Windows.Forms.RadioButton();
      this._uiCategoryAnchored = new System.Windows.Forms.RadioButton();
      this.panel1 = new System.Windows.Forms.Panel();
      this._uiIconImage = new System.Windows.Forms.PictureBox();
      this._uiBrowse = new System.Windows.Forms.LinkLabel();
      this.label7 = new System.Windows.Forms.Label();
      this._uiMinorVersion = new System.Windows.Forms.NumericUpDown();
      this._uiMajorVersion = new System.Windows.Forms.NumericUpDown();
      this.label9 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this._uiTags = new System.Windows.Forms.TextBox();
      this._uiPanelAnchored = new System.Windows.Forms.Panel();
      this._uiStartPoint = new ImageComboBox.ImageComboBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this._uiAllowDebugging = new System.Windows.Forms.CheckBox();
      this.label8 = new System.Windows.Forms.Label();
      this.panel2 = new System.Windows.Forms.Panel();
      this._uiSquare = new System.Windows.Forms.RadioButton();
      this._uiPortrait = new System.Windows.Forms.RadioButton();
      this._uiLandscape = new System.Windows.Forms.RadioButton();
      this._uiAny = new System.Windows.Forms.RadioButton();
      this.label10 = new System.Windows.Forms.Label();
      this._tooltip = new System.Windows.Forms.ToolTip(this.components);
      this.grouper1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.panel3.SuspendLayout();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._uiIconImage)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._uiMinorVersion)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._uiMajorVersion)).BeginInit();
      this._uiPanelAnchored.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.BackColor = System.Drawing.Color.Transparent;
      this.label1.Location = new System.Drawing.Point(4, 19);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(64, 16);
      this.label1.TabIndex = 0;
      this.label1.Text = "Title";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // _uiTitle
      // 
      this._uiTitle.Location = new System.Drawing.Point(76, 19);
      this._uiTitle.Name = "_uiTitle";
      this._uiTitle.Size = new System.Drawing.Size(290, 20);
      this._uiTitle.TabIndex = 1;
      this._tooltip.SetToolTip(this._uiTitle, "The title of your mediascape");
      // 
      // _uiAuthor
      // 
      this._uiAuthor.Location = new System.Drawing.Point(76, 43);
      this._uiAuthor.Name = "_uiAuthor";
      this._uiAuthor.Size = new System.Drawing.Size(290, 20);
      this._uiAuthor.TabIndex = 2;
      this._tooltip.SetToolTip(this._uiAuthor, "The designer(s) of the mediascape");
      // 
      // label2
      // 
      this.label2.BackColor = System.Drawing.Color.Transparent;
      this.label2.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.label2.Location = new System.Drawing.Point(4, 43);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(64, 16);
      this.label2.TabIndex = 0;
      this.label2.Text = "Credits";
      this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // _uiDescription
      // 
      this._uiDescription.AcceptsReturn = true;
      this._uiDescription.Location = new System.Drawing.Point(76, 91);
      this._uiDescription.Multiline = true;
      this._uiDescription.Name = "_uiDescription";
      this._uiDescription.Size = new System.Drawing.Size(290, 96);
      this._uiDescription.TabIndex = 4;
      this._tooltip.SetToolTip(this._uiDescription, "A description of the mediascape");
      // 
      // label3
      // 
      this.label3.BackColor = System.Drawing.Color.Transparent;
      this.label3.Location = new System.Drawing.Point(4, 91);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(64, 16);
      this.label3.TabIndex = 0;
      this.label3.Text = "Description";
      this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // _uiOK
      // 
      this._uiOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this._uiOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._uiOK.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this._uiOK.Image = ((System.Drawing.Image)(resources.GetObject("_uiOK.Image")));
      this._uiOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this._uiOK.Location = new System.Drawing.Point(203, 405);
      this._uiOK.Name = "_uiOK";
      this._uiOK.Size = new System.Drawing.Size(104, 23);
      this._uiOK.TabIndex = 8;
      this._uiOK.Text = "OK";
      this._uiOK.Click += new System.EventHandler(this._uiOK_Click);
      // 
      // _uiCancel
      // 
      this._uiCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this._uiCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._uiCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this._uiCancel.Location = new System.Drawing.Point(313, 405);
      this._uiCancel.Name = "_uiCancel";
      this._uiCancel.Size = new System.Drawing.Size(75, 23);
      this._uiCancel.TabIndex = 9;
      this._uiCancel.Text = "Cancel";
      // 
      // grouper1
      // 
      this.grouper1.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
      this.grouper1.BackgroundGradientColor = System.Drawing.SystemColors.ControlLight;
      this.grouper1.BackgroundGradientMode = CodeVendor.Controls.Grouper.GroupBoxGradientMode.DiagonalLeft;
      this.grouper1.BorderColor = System.Drawing.Color.Black;
      this.grouper1.BorderThickness = 1F;
      this.grouper1.Controls.Add(this.groupBox2);
      this.grouper1.Controls.Add(this.groupBox1);
      this.grouper1.CustomGroupBoxColor = System.Drawing.Color.White;
      this.grouper1.GroupImage = null;
      this.grouper1.GroupTitle = "";
      this.grouper1.Location = new System.Drawing.Point(8, 0);
      this.grouper1.Name = "grouper1";
      this.grouper1.Padding = new System.Windows.Forms.Padding(20);
      this.grouper1.PaintGroupBox = false;
      this.grouper1.RoundCorners = 10;
      this.grouper1.ShadowColor = System.Drawing.Color.DarkGray;
      this.grouper1.ShadowControl = true;
      this.grouper1.ShadowThickness = 3;
      this.grouper1.Size = new System.Drawing.Size(384, 396);
      this.grouper1.TabIndex = 9;
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.panel3);
      this.groupBox2.Controls.Add(this.panel1);
      this.groupBox2.Controls.Add(this._uiTitle);
      this.groupBox2.Controls.Add(this.label3);
      this.groupBox2.Controls.Add(this._uiBrowse);
      this.groupBox2.Controls.Add(this._uiDescription);
      this.groupBox2.Controls.Add(this.label7);
      this.groupBox2.Controls.Add(this.label2);
      this.groupBox2.Controls.Add(this._uiMinorVersion);
      this.groupBox2.Controls.Add(this._uiAuthor);
      this.groupBox2.Controls.Add(this._uiMajorVersion);
      this.groupBox2.Controls.Add(this.label1);
      this.groupBox2.Controls.Add(this.label9);
      this.groupBox2.Controls.Add(this.label6);
      this.groupBox2.Controls.Add(this.label4);
      this.groupBox2.Controls.Add(this.label5);
      this.groupBox2.Controls.Add(this._uiTags);
      this.groupBox2.Controls.Add(this._uiPanelAnchored);
      this.groupBox2.Location = new System.Drawing.Point(4, 12);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(372, 310);
      this.groupBox2.TabIndex = 19;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "Description";
      // 
      // panel3
      // 
      this.panel3.Controls.Add(this._uiCategoryPortable);
      this.panel3.Controls.Add(this._uiCategoryAnchored);
      this.panel3.Location = new System.Drawing.Point(76, 257);
      this.panel3.Name = "panel3";
      this.panel3.Size = new System.Drawing.Size(102, 45);
      this.panel3.TabIndex = 17;
      // 
      // _uiCategoryPortable
      // 
      this._uiCategoryPortable.Image = ((System.Drawing.Image)(resources.GetObject("_uiCategoryPortable.Image")));
      this._uiCategoryPortable.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this._uiCategoryPortable.Location = new System.Drawing.Point(3, 22);
      this._uiCategoryPortable.Name = "_uiCategoryPortable";
      this._uiCategoryPortable.Size = new System.Drawing.Size(96, 25);
      this._uiCategoryPortable.TabIndex = 15;
      this._uiCategoryPortable.Text = "Portable";
      this._uiCategoryPortable.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this._tooltip.SetToolTip(this._uiCategoryPortable, "This mediascape can be played anywhere in the world.\r\n");
      this._uiCategoryPortable.UseVisualStyleBackColor = true;
      this._uiCategoryPortable.CheckedChanged += new System.EventHandler(this.Portable_Changed);
      // 
      // _uiCategoryAnchored
      // 
      this._uiCategoryAnchored.Checked = true;
      this._uiCategoryAnchored.Image = ((System.Drawing.Image)(resources.GetObject("_uiCategoryAnchored.Image")));
      this._uiCategoryAnchored.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this._uiCategoryAnchored.Location = new System.Drawing.Point(3, 2);
      this._uiCategoryAnchored.Name = "_uiCategoryAnchored";
      this._uiCategoryAnchored.Size = new System.Drawing.Size(96, 25);
      this._uiCategoryAnchored.TabIndex = 15;
      this._uiCategoryAnchored.TabStop = true;
      this._uiCategoryAnchored.Text = "Anchored";
      this._uiCategoryAnchored.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this._tooltip.SetToolTip(this._uiCategoryAnchored, "This mediascape is designed for a specific location.\r\nThe user must go to that pl" +
        "ace for the experience.");
      this._uiCategoryAnchored.UseVisualStyleBackColor = true;
      this._uiCategoryAnchored.CheckedChanged += new System.EventHandler(this.Anchored_Changed);
      // 
      // panel1
      // 
      this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panel1.Controls.Add(this._uiIconImage);
      this.panel1.Location = new System.Drawing.Point(76, 191);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(35, 35);
      this.panel1.TabIndex = 14;
      // 
      // _uiIconImage
      // 
      this._uiIconImage.BackColor = System.Drawing.SystemColors.ControlLight;
      this._uiIconImage.Dock = System.Windows.Forms.DockStyle.Fill;
      this._uiIconImage.Image = ((System.Drawing.Image)(resources.GetObject("_uiIconImage.Image")));
      this._uiIconImage.Location = new System.Drawing.Point(0, 0);
      this._uiIconImage.Name = "_uiIconImage";
      this._uiIconImage.Size = new System.Drawing.Size(31, 31);
      this._uiIconImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this._uiIconImage.TabIndex = 4;
      this._uiIconImage.TabStop = false;
      this._tooltip.SetToolTip(this._uiIconImage, "Click to select an image to represent your mediascape");
      // 
      // _uiBrowse
      // 
      this._uiBrowse.Location = new System.Drawing.Point(116, 207);
      this._uiBrowse.Name = "_uiBrowse";
      this._uiBrowse.Size = new System.Drawing.Size(100, 16);
      this._uiBrowse.TabIndex = 5;
      this._uiBrowse.TabStop = true;
      this._uiBrowse.Text = "Browse..";
      this._tooltip.SetToolTip(this._uiBrowse, "Click to browse for an image");
      this._uiBrowse.Click += new System.EventHandler(this._uiIconImage_Click);
      // 
      // label7
      // 
      this.label7.Location = new System.Drawing.Point(116, 191);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(256, 16);
      this.label7.TabIndex = 13;
      this.label7.Text = "An image that represents the mediascape";
      // 
      // _uiMinorVersion
      // 
      this._uiMinorVersion.Location = new System.Drawing.Point(119, 231);
      this._uiMinorVersion.Name = "_uiMinorVersion";
      this._uiMinorVersion.Size = new System.Drawing.Size(38, 20);
      this._uiMinorVersion.TabIndex = 7;
      this._uiMinorVersion.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this._tooltip.SetToolTip(this._uiMinorVersion, "The minor version number of your mediascape");
      // 
      // _uiMajorVersion
      // 
      this._uiMajorVersion.Location = new System.Drawing.Point(76, 231);
      this._uiMajorVersion.Name = "_uiMajorVersion";
      this._uiMajorVersion.Size = new System.Drawing.Size(35, 20);
      this._uiMajorVersion.TabIndex = 6;
      this._uiMajorVersion.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this._tooltip.SetToolTip(this._uiMajorVersion, "The major version number of your mediascape");
      this._uiMajorVersion.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      // 
      // label9
      // 
      this.label9.BackColor = System.Drawing.Color.Transparent;
      this.label9.Location = new System.Drawing.Point(6, 263);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(64, 16);
      this.label9.TabIndex = 12;
      this.label9.Text = "Category";
      this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // label6
      // 
      this.label6.BackColor = System.Drawing.Color.Transparent;
      this.label6.Location = new System.Drawing.Point(4, 231);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(64, 16);
      this.label6.TabIndex = 12;
      this.label6.Text = "Version";
      this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // label4
      // 
      this.label4.BackColor = System.Drawing.Color.Transparent;
      this.label4.Location = new System.Drawing.Point(4, 191);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(64, 16);
      this.label4.TabIndex = 9;
      this.label4.Text = "Icon";
      this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // label5
      // 
      this.label5.BackColor = System.Drawing.Color.Transparent;
      this.label5.Location = new System.Drawing.Point(4, 67);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(64, 16);
      this.label5.TabIndex = 11;
      this.label5.Text = "Tags";
      this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // _uiTags
      // 
      this._uiTags.Location = new System.Drawing.Point(76, 67);
      this._uiTags.Name = "_uiTags";
      this._uiTags.Size = new System.Drawing.Size(290, 20);
      this._uiTags.TabIndex = 3;
      this._tooltip.SetToolTip(this._uiTags, "Choose keywords that can be used to describe your mediascape");
      // 
      // _uiPanelAnchored
      // 
      this._uiPanelAnchored.Controls.Add(this._uiStartPoint);
      this._uiPanelAnchored.Location = new System.Drawing.Point(182, 257);
      this._uiPanelAnchored.Name = "_uiPanelAnchored";
      this._uiPanelAnchored.Size = new System.Drawing.Size(190, 47);
      this._uiPanelAnchored.TabIndex = 18;
      // 
      // _uiStartPoint
      // 
      this._uiStartPoint.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this._uiStartPoint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._uiStartPoint.ImageList = null;
      this._uiStartPoint.Indent = 0;
      this._uiStartPoint.ItemHeight = 15;
      this._uiStartPoint.Location = new System.Drawing.Point(5, 3);
      this._uiStartPoint.Name = "_uiStartPoint";
      this._uiStartPoint.Size = new System.Drawing.Size(179, 21);
      this._uiStartPoint.TabIndex = 15;
      this._tooltip.SetToolTip(this._uiStartPoint, "This object will be used to mark this mediascape on a map on community.example.\r\n\r\nIf" +
        " you choose a map, the center point of the map will be used.\r\nIf you choose a p" +
        "in, its location will be used.");
      this._uiStartPoint.SelectionChangeCommitted += new System.EventHandler(this._uiStartPoint_SelectionChangeCommitted);
      this._uiStartPoint.DropDown += new System.EventHandler(this._uiStartPoint_DropDown);
      // 
      // groupBox1
      // 
      this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBox1.Controls.Add(this._uiAllowDebugging);
      this.groupBox1.Controls.Add(this.label8);
      this.groupBox1.Controls.Add(this.panel2);
      this.groupBox1.Controls.Add(this.label10);
      this.groupBox1.Location = new System.Drawing.Point(4, 325);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(372, 63);
      this.groupBox1.TabIndex = 18;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Device Settings";
      // 
      // _uiAllowDebugging
      // 
      this._uiAllowDebugging.AutoSize = true;
      this._uiAllowDebugging.Location = new System.Drawing.Point(342, 24);
      this._uiAllowDebugging.Name = "_uiAllowDebugging";
      this._uiAllowDebugging.Size = new System.Drawing.Size(15, 14);
      this._uiAllowDebugging.TabIndex = 15;
      this._uiAllowDebugging.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this._tooltip.SetToolTip(this._uiAllowDebugging, "If checked, the user of the mediascape can use the debugging tools in mscape play" +
        "er");
      this._uiAllowDebugging.UseVisualStyleBackColor = true;
      // 
      // label8
      // 
      this.label8.BackColor = System.Drawing.Color.Transparent;
      this.label8.Location = new System.Drawing.Point(4, 21);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(64, 34);
      this.label8.TabIndex = 12;
      this.label8.Text = "Orientation";
      this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this._tooltip.SetToolTip(this.label8, "The screen orientation that the mediascape is designed use");
      // 
      // panel2
      // 
      this.panel2.Controls.Add(this._uiSquare);
      this.panel2.Controls.Add(this._uiPortrait);
      this.panel2.Controls.Add(this._uiLandscape);
      this.panel2.Controls.Add(this._uiAny);
      this.panel2.Location = new System.Drawing.Point(75, 19);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(141, 37);
      this.panel2.TabIndex = 16;
      // 
      // _uiSquare
      // 
      this._uiSquare.AutoSize = true;
      this._uiSquare.Location = new System.Drawing.Point(63, 20);
      this._uiSquare.Name = "_uiSquare";
      this._uiSquare.Size = new System.Drawing.Size(59, 17);
      this._uiSquare.TabIndex = 15;
      this._uiSquare.Text = "Square";
      this._tooltip.SetToolTip(this._uiSquare, "Designed for a square screen");
      this._uiSquare.UseVisualStyleBackColor = true;
      // 
      // _uiPortrait
      // 
      this._uiPortrait.AutoSize = true;
      this._uiPortrait.Location = new System.Drawing.Point(3, 20);
      this._uiPortrait.Name = "_uiPortrait";
      this._uiPortrait.Size = new System.Drawing.Size(58, 17);
      this._uiPortrait.TabIndex = 15;
      this._uiPortrait.Text = "Portrait";
      this._tooltip.SetToolTip(this._uiPortrait, "Designed for a portrait format screen, e.g. one that is taller than it is wide");
      this._uiPortrait.UseVisualStyleBackColor = true;
      // 
      // _uiLandscape
      // 
      this._uiLandscape.AutoSize = true;
      this._uiLandscape.Location = new System.Drawing.Point(63, 2);
      this._uiLandscape.Name = "_uiLandscape";
      this._uiLandscape.Size = new System.Drawing.Size(78, 17);
      this._uiLandscape.TabIndex = 15;
      this._uiLandscape.Text = "Landscape";
      this._tooltip.SetToolTip(this._uiLandscape, "Designed for a landscape format screen, e.g. one that is wider than it is tall");
      this._uiLandscape.UseVisualStyleBackColor = true;
      // 
      // _uiAny
      // 
      this._uiAny.AutoSize = true;
      this._uiAny.Location = new System.Drawing.Point(3, 2);
      this._uiAny.Name = "_uiAny";
      this._uiAny.Size = new System.Drawing.Size(43, 17);
      this._uiAny.TabIndex = 15;
      this._uiAny.Text = "Any";
      this._tooltip.SetToolTip(this._uiAny, "The orientation does not matter for this mediascape");
      this._uiAny.UseVisualStyleBackColor = true;
      // 
      // label10
      // 
      this.label10.BackColor = System.Drawing.Color.Transparent;
      this.label10.Location = new System.Drawing.Point(222, 22);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(114, 14);
      this.label10.TabIndex = 12;
      this.label10.Text = "Allow Debugging";
      this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this._tooltip.SetToolTip(this.label10, "If checked, the user of the mediascape can use the debugging tools in mscape play" +
        "er");
      // 
      // ScriptHeaderForm
      // 
      this.AcceptButton = this._uiOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this._uiCancel;
      this.ClientSize = new System.Drawing.Size(400, 437);
      this.Controls.Add(this.grouper1);
      this.Controls.Add(this._uiOK);
      this.Controls.Add(this._uiCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ScriptHeaderForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Mediascape Description";
      this.Activated += new System.EventHandler(this.ScriptHeaderForm_Activated);
      this.Closing += new System.ComponentModel.CancelEventHandler(this.ScriptHeaderForm_Closing);
      this.Load += new System.EventHandler(this.ScriptHeaderForm_Load);
      this.grouper1.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.panel3.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this._uiIconImage)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._uiMinorVersion)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._uiMajorVersion)).EndInit();
      this._uiPanelAnchored.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.ResumeLayout(false);

    }
		#endregion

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
  }
}
