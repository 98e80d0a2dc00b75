using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CodeVendor.Controls;


namespace EaselEmulator.UserControls
{
    /// <summary>
    /// A tool window that lets the user pick the emulated device screen size.
    /// </summary>
    public class UserInterfaceSelectSizeForm : Form
    {
        /// <summary>
        /// Raised when the screen size has been changed by the user.
        /// </summary>
        public event ScreenSizeChangedEventHandler ScreenSizeChanged;
        /// <summary>
        /// The delegate used to notify that the screen size has been changed.
        /// </summary>
        public delegate void ScreenSizeChangedEventHandler(int x, int y);

        /// <summary>
        /// Raised when the user clicks on the link to go to full screen mode.
        /// </summary>
        public event EventHandler GoFullScreen;

        #region Controls
        /// <summary>
        /// The groupbox that holds all of the size radio buttons
        /// </summary>
		private Grouper _UIGrouper;
        /// <summary>
        /// The 480x480 screen size radio button
        /// </summary>
		private RadioButton _UIScreenSize480X480;
        /// <summary>
        /// The custom x size textbox
        /// </summary>
		private TextBox _UICustomX;
        /// <summary>
        /// The 352x440 screen size radio button
        /// </summary>
		private RadioButton _UIScreenSize352X440;
        /// <summary>
        /// The custom screen size radio button
        /// </summary>
		private RadioButton _UIScreenSizeCustom;
        /// <summary>
        /// The 240x240 screen size radio button
        /// </summary>
		private RadioButton _UIScreenSize240X240;
        /// <summary>
        /// The 176x220 screen size radio button
        /// </summary>
		private RadioButton _UIScreenSize176X220;
        /// <summary>
        /// The 320x240 screen size radio button
        /// </summary>
		private RadioButton _UIScreenSize320X240;
        /// <summary>
        /// The 480x640 screen size radio button
        /// </summary>
		private RadioButton _UIScreenSize480X640;
        /// <summary>
        /// The 640x480 screen size radio button
        /// </summary>
		private RadioButton _UIScreenSize640X480;
        /// <summary>
        /// The 240x320 screen size radio button
        /// </summary>
		private RadioButton _UIScreenSize240X320;
        /// <summary>
        /// The custom Y size textbox
        /// </summary>
		private TextBox _UICustomY;
        /// <summary>
        /// "Square" label
        /// </summary>
		private Label label1;
        /// <summary>
        /// "Portrait" label
        /// </summary>
		private Label label2;
        /// <summary>
        /// "Landscape" label
        /// </summary>
		private Label label3;
        /// <summary>
        /// "X" Label
        /// </summary>
		private Label label4;
        /// <summary>
        /// "Custom" Label
        /// </summary>
		private Label label5;
        /// <summary>
        /// A tool tip for the form's controls.
        /// </summary>
		private ToolTip _toolTip;
        /// <summary>
        /// A link that will send us in full screen mode
        /// </summary>
		private LinkLabel linkLabel1;
        /// <summary>
        /// A Radio button that will also send us into full screen mode
        /// </summary>
		private RadioButton _uiFullScreen;
        #endregion
        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Create the form and set the background of the group box to look nice.
        /// </summary>
        public UserInterfaceSelectSizeForm()
        {
            // InitializeComponent sets the gradient mode to None, so this must come after it to
            // take effect.
            InitializeComponent();

            // set the background gradient
            _UIGrouper.BackgroundGradientMode = Grouper.GroupBoxGradientMode.BackwardDiagonal;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserInterfaceSelectSizeForm));
            this._UIGrouper = new CodeVendor.Controls.Grouper();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this._UIScreenSize480X480 = new System.Windows.Forms.RadioButton();
            this._UICustomX = new System.Windows.Forms.TextBox();
            this._UIScreenSize352X440 = new System.Windows.Forms.RadioButton();
            this._UIScreenSizeCustom = new System.Windows.Forms.RadioButton();
            this._UIScreenSize240X240 = new System.Windows.Forms.RadioButton();
            this._UIScreenSize176X220 = new System.Windows.Forms.RadioButton();
            this._UIScreenSize320X240 = new System.Windows.Forms.RadioButton();
            this._uiFullScreen = new System.Windows.Forms.RadioButton();
            this._UIScreenSize480X640 = new System.Windows.Forms.RadioButton();
            this._UIScreenSize640X480 = new System.Windows.Forms.RadioButton();
            this._UIScreenSize240X320 = new System.Windows.Forms.RadioButton();
            this._UICustomY = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._UIGrouper.SuspendLayout();
            this.SuspendLayout();
            // 
            // _UIGrouper
            // 
            this._UIGrouper.BackgroundColor = System.Drawing.Color.White;
            this._UIGrouper.BackgroundGradientColor = System.Drawing.SystemColors.Control;
            this._UIGrouper.BackgroundGradientMode = CodeVendor.Controls.Grouper.GroupBoxGradientMode.None;
            this._UIGrouper.BorderColor = System.Drawing.Color.Black;
            this._UIGrouper.BorderThickness = 1F;
            this._UIGrouper.Controls.Add(this.linkLabel1);
            this._UIGrouper.Controls.Add(this.label1);
            this._UIGrouper.Controls.Add(this._UIScreenSize480X480);
            this._UIGrouper.Controls.Add(this._UICustomX);
            this._UIGrouper.Controls.Add(this._UIScreenSize352X440);
            this._UIGrouper.Controls.Add(this._UIScreenSizeCustom);
            this._UIGrouper.Controls.Add(this._UIScreenSize240X240);
            this._UIGrouper.Controls.Add(this._UIScreenSize176X220);
            this._UIGrouper.Controls.Add(this._UIScreenSize320X240);
            this._UIGrouper.Controls.Add(this._uiFullScreen);
            this._UIGrouper.Controls.Add(this._UIScreenSize480X640);
            this._UIGrouper.Controls.Add(this._UIScreenSize640X480);
            this._UIGrouper.Controls.Add(this._UIScreenSize240X320);
            this._UIGrouper.Controls.Add(this._UICustomY);
            this._UIGrouper.Controls.Add(this.label2);
            this._UIGrouper.Controls.Add(this.label3);
            this._UIGrouper.Controls.Add(this.label4);
            this._UIGrouper.Controls.Add(this.label5);
            this._UIGrouper.CustomGroupBoxColor = System.Drawing.Color.White;
            this._UIGrouper.GroupImage = ((System.Drawing.Image)(resources.GetObject("_UIGrouper.GroupImage")));
            this._UIGrouper.GroupTitle = "Screen Size";
            this._UIGrouper.Location = new System.Drawing.Point(8, 8);
            this._UIGrouper.Name = "_UIGrouper";
            this._UIGrouper.Padding = new System.Windows.Forms.Padding(20);
            this._UIGrouper.PaintGroupBox = false;
            this._UIGrouper.RoundCorners = 10;
            this._UIGrouper.ShadowColor = System.Drawing.SystemColors.ControlDark;
            this._UIGrouper.ShadowControl = true;
            this._UIGrouper.ShadowThickness = 4;
            this._UIGrouper.Size = new System.Drawing.Size(384, 144);
            this._UIGrouper.TabIndex = 19;
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(308, 143);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(60, 13);
            this.linkLabel1.TabIndex = 19;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Full Screen";
            this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._uiFullScreen_LinkClicked);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.Location = new System.Drawing.Point(24, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 16);
            this.label1.TabIndex = 16;
            this.label1.Text = "Square";
            // 
            // _UIScreenSize480X480
            // 
            this._UIScreenSize480X480.Location = new System.Drawing.Point(24, 72);
            this._UIScreenSize480X480.Name = "_UIScreenSize480X480";
            this._UIScreenSize480X480.Size = new System.Drawing.Size(112, 16);
            this._UIScreenSize480X480.TabIndex = 6;
            this._UIScreenSize480X480.Tag = "480,480";
            this._UIScreenSize480X480.Text = "480 X 480";
            this._UIScreenSize480X480.CheckedChanged += new System.EventHandler(this.Radio_Changed);
            // 
            // _UICustomX
            // 
            this._UICustomX.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._UICustomX.Location = new System.Drawing.Point(40, 110);
            this._UICustomX.Name = "_UICustomX";
            this._UICustomX.Size = new System.Drawing.Size(32, 20);
            this._UICustomX.TabIndex = 11;
            this._UICustomX.Text = "240";
            this._UICustomX.Leave += new System.EventHandler(this.Custom_Leave);
            this._UICustomX.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Custom_KeyPress);
            // 
            // _UIScreenSize352X440
            // 
            this._UIScreenSize352X440.Location = new System.Drawing.Point(136, 88);
            this._UIScreenSize352X440.Name = "_UIScreenSize352X440";
            this._UIScreenSize352X440.Size = new System.Drawing.Size(112, 16);
            this._UIScreenSize352X440.TabIndex = 8;
            this._UIScreenSize352X440.Tag = "352,440";
            this._UIScreenSize352X440.Text = "352 X 440";
            this._UIScreenSize352X440.CheckedChanged += new System.EventHandler(this.Radio_Changed);
            // 
            // _UIScreenSizeCustom
            // 
            this._UIScreenSizeCustom.Location = new System.Drawing.Point(24, 112);
            this._UIScreenSizeCustom.Name = "_UIScreenSizeCustom";
            this._UIScreenSizeCustom.Size = new System.Drawing.Size(16, 16);
            this._UIScreenSizeCustom.TabIndex = 10;
            this._UIScreenSizeCustom.CheckedChanged += new System.EventHandler(this.Radio_Changed);
            // 
            // _UIScreenSize240X240
            // 
            this._UIScreenSize240X240.Location = new System.Drawing.Point(24, 56);
            this._UIScreenSize240X240.Name = "_UIScreenSize240X240";
            this._UIScreenSize240X240.Size = new System.Drawing.Size(112, 16);
            this._UIScreenSize240X240.TabIndex = 1;
            this._UIScreenSize240X240.Tag = "240,240";
            this._UIScreenSize240X240.Text = "240 X 240";
            this._UIScreenSize240X240.CheckedChanged += new System.EventHandler(this.Radio_Changed);
            // 
            // _UIScreenSize176X220
            // 
            this._UIScreenSize176X220.Location = new System.Drawing.Point(136, 56);
            this._UIScreenSize176X220.Name = "_UIScreenSize176X220";
            this._UIScreenSize176X220.Size = new System.Drawing.Size(112, 16);
            this._UIScreenSize176X220.TabIndex = 7;
            this._UIScreenSize176X220.Tag = "176,220";
            this._UIScreenSize176X220.Text = "176 X 220";
            this._UIScreenSize176X220.CheckedChanged += new System.EventHandler(this.Radio_Changed);
            // 
            // _UIScreenSize320X240
            // 
            this._UIScreenSize320X240.Location = new System.Drawing.Point(256, 56);
            this._UIScreenSize320X240.Name = "_UIScreenSize320X240";
            this._UIScreenSize320X240.Size = new System.Drawing.Size(112, 16);
            this._UIScreenSize320X240.TabIndex = 3;
            this._UIScreenSize320X240.Tag = "320,240";
            this._UIScreenSize320X240.Text = "320 X 240";
            this._UIScreenSize320X240.CheckedChanged += new System.EventHandler(this.Radio_Changed);
            // 
            // _uiFullScreen
            // 
            this._uiFullScreen.Location = new System.Drawing.Point(256, 104);
            this._uiFullScreen.Name = "_uiFullScreen";
            this._uiFullScreen.Size = new System.Drawing.Size(112, 16);
            this._uiFullScreen.TabIndex = 5;
            this._uiFullScreen.Tag = "640,480";
            this._uiFullScreen.Text = "Full screen";
            this._uiFullScreen.Click += new System.EventHandler(this._uiFullScreen_LinkClicked);
            // 
            // _UIScreenSize480X640
            // 
            this._UIScreenSize480X640.Location = new System.Drawing.Point(136, 104);
            this._UIScreenSize480X640.Name = "_UIScreenSize480X640";
            this._UIScreenSize480X640.Size = new System.Drawing.Size(112, 16);
            this._UIScreenSize480X640.TabIndex = 4;
            this._UIScreenSize480X640.Tag = "480,640";
            this._UIScreenSize480X640.Text = "480 X 640";
            this._UIScreenSize480X640.CheckedChanged += new System.EventHandler(this.Radio_Changed);
            // 
            // _UIScreenSize640X480
            // 
            this._UIScreenSize640X480.Location = new System.Drawing.Point(256, 72);
            this._UIScreenSize640X480.Name = "_UIScreenSize640X480";
            this._UIScreenSize640X480.Size = new System.Drawing.Size(112, 16);
            this._UIScreenSize640X480.TabIndex = 5;
            this._UIScreenSize640X480.Tag = "640,480";
            this._UIScreenSize640X480.Text = "640 X 480";
            this._UIScreenSize640X480.CheckedChanged += new System.EventHandler(this.Radio_Changed);
            // 
            // _UIScreenSize240X320
            // 
            this._UIScreenSize240X320.Checked = true;
            this._UIScreenSize240X320.Location = new System.Drawing.Point(136, 72);
            this._UIScreenSize240X320.Name = "_UIScreenSize240X320";
            this._UIScreenSize240X320.Size = new System.Drawing.Size(112, 16);
            this._UIScreenSize240X320.TabIndex = 2;
            this._UIScreenSize240X320.TabStop = true;
            this._UIScreenSize240X320.Tag = "240,320";
            this._UIScreenSize240X320.Text = "240 X 320";
            this._UIScreenSize240X320.CheckedChanged += new System.EventHandler(this.Radio_Changed);
            // 
            // _UICustomY
            // 
            this._UICustomY.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._UICustomY.Location = new System.Drawing.Point(80, 110);
            this._UICustomY.Name = "_UICustomY";
            this._UICustomY.Size = new System.Drawing.Size(32, 20);
            this._UICustomY.TabIndex = 12;
            this._UICustomY.Text = "320";
            this._UICustomY.Leave += new System.EventHandler(this.Custom_Leave);
            this._UICustomY.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Custom_KeyPress);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label2.Location = new System.Drawing.Point(136, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 16);
            this.label2.TabIndex = 16;
            this.label2.Text = "Portrait";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label3.Location = new System.Drawing.Point(256, 40);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 16);
            this.label3.TabIndex = 16;
            this.label3.Text = "Landscape";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(70, 112);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(16, 16);
            this.label4.TabIndex = 17;
            this.label4.Text = "X";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label5.Location = new System.Drawing.Point(24, 96);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 16);
            this.label5.TabIndex = 16;
            this.label5.Text = "Custom";
            // 
            // UserInterfaceSelectSizeForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(402, 160);
            this.Controls.Add(this._UIGrouper);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "UserInterfaceSelectSizeForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select Mobile Device Screen Size";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form_Closing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form_KeyDown);
            this._UIGrouper.ResumeLayout(false);
            this._UIGrouper.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// When any of the radio buttons are clicked, the sender will be that radio button;
        /// we always know that the new screen size should be the radio button size so we call
        /// ChangeSizeToRadioButtonSize, unless the user clicked on the custom size radio button,
        /// in which case we call ChangeSizeToCustomIfSelected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Radio_Changed(object sender, EventArgs e)
        {
            // Every control wired to this handler is a RadioButton, so the cast holds.
            // CheckedChanged fires both for the button being cleared and for the one being
            // checked, so switching between two presets raises ScreenSizeChanged twice.
            RadioButton radioButton = (RadioButton) sender;
            if (radioButton == _UIScreenSizeCustom)
                ChangeSizeToCustomIfSelected();
            else
                ChangeSizeToRadioButtonSize(radioButton);
        }

        /// <summary>
        /// If the custom size radio button is selected, we send the new screen
        /// size event from the custom inputted string
        /// </summary>
        private void ChangeSizeToCustomIfSelected()
        {
            // While a preset is chosen, nothing is raised here: not when the custom button is
            // unchecked, not when its text boxes lose focus, and not when Enter is pressed.
            if (_UIScreenSizeCustom.Checked)
            {
                // The fallback 240x320 matches the preset checked at start and the boxes' initial
                // text. If only Y fails to parse, X keeps its parsed value: X "300" with an
                // unparsable Y gives 300x320.
                int x = 240, y = 320;
                ParseCustomXY(ref x, ref y);
                if (ScreenSizeChanged != null)
                    ScreenSizeChanged(x, y);
            }
        }

        /// <summary>
        /// We send the new screen size event, this time without as much trouble since
        /// all of the radio buttons have the proper size already stored as a string
        /// in the tag
        /// </summary>
        /// <param name="radioButton"></param>
        private void ChangeSizeToRadioButtonSize(RadioButton radioButton)
        {
            // Tags hold "width,height": "176,220" gives x=176, y=220.
            int x = 240, y = 320;
            try
            {
                String tag = radioButton.Tag as String;
                String []results = tag.Split(',');
                x = int.Parse(results[0]);
                y = int.Parse(results[1]);
            }
            catch (Exception)
            {
                // A missing or malformed tag lands here. The event below is still raised, with
                // 240x320.
                MessageBox.Show("Invalid size for button " + radioButton.Name);
            }
            if (ScreenSizeChanged != null)
                ScreenSizeChanged(x, y);
        }

        /// <summary>
        /// Parse the x and y from the custom boxes
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void ParseCustomXY(ref int x, ref int y)
        {
            try
            {
                // X is assigned before Y is parsed, so a bad Y leaves the new X and the caller's
                // Y.
                x = int.Parse(_UICustomX.Text);
                y = int.Parse(_UICustomY.Text);
            }
            catch (Exception)
            {
                MessageBox.Show("Please choose valid sizes for the custom screen size");
            }
        }

        /// <summary>
        /// Make sure that only numbers can be entered in the custom entry fields.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Custom_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Backspace and other control keys must pass so the boxes stay editable. Pasted text
            // bypasses this filter, and a long run of digits overflows an int, which is why parsing
            // still catches a bad number.
            if (!char.IsNumber(e.KeyChar) && !char.IsControl(e.KeyChar))
                e.Handled=true;
        }

        /// <summary>
        /// If the user leaves the custom text boxes we want to send the new
        /// screen size event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Custom_Leave(object sender, EventArgs e)
        {
            ChangeSizeToCustomIfSelected();
        }

        /// <summary>
        /// If the user presses enter on the form, set the screen size
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so Enter reaches this handler even while a text box has focus.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return)
                ChangeSizeToCustomIfSelected();
        }

        /// <summary>
        /// Make sure that this form will not be closed - instead just hide it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form_Closing(object sender, CancelEventArgs e)
        {
            // The form is hidden instead of closed, so one instance keeps its selection and can be
            // shown again. Callers must not expect it to be disposed on close. A modal dialog is not
            // disposed on close, and closing it is what gives its owner back (Mono).
            if (Modal)
                return;
            e.Cancel = true;
            Hide();
        }

        /// <summary>
        /// Set the sizes to a specific value; we look through all the radio buttons for
        /// a size matching what we have; if not found, then we use custom
        /// </summary>
        /// <param name="size"></param>
        public void SetScreenSize(Size size)
        {
            bool found = false;
            // The first control in Controls order whose tag matches wins. _uiFullScreen, which
            // carries the same "640,480" tag as _UIScreenSize640X480, is no size and is skipped.
            foreach (Control ctrl in _UIGrouper.Controls)
            {
                String tag = ctrl.Tag as String;
                if (tag == null || ctrl == _uiFullScreen)
                    continue;
                // Tags that do not parse as two integers are skipped silently.
                try
                {
                    String []results = tag.Split(',');
                    Size testSize = new Size(int.Parse(results[0]), int.Parse(results[1]));
                    if (size == testSize)
                    {
                        RadioButton radioButton = ctrl as RadioButton;
                        // A matching tag on a non-radio control is ignored and the search goes on.
                        if (radioButton == null)
                            continue;
                        // Checking a button raises CheckedChanged, so listeners get
                        // ScreenSizeChanged unless this button was already checked.
                        radioButton.Checked = true;
                        found = true;
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
            if (!found)
            {
                // The boxes are written first, so the event reports the new size. Writing the text
                // raises nothing by itself, so with custom already checked the size is sent here.
                _UICustomX.Text = size.Width.ToString();
                _UICustomY.Text = size.Height.ToString();
                if (_UIScreenSizeCustom.Checked)
                    ChangeSizeToCustomIfSelected();
                else
                    _UIScreenSizeCustom.Checked = true;
            }
            
        }

        /// <summary>
        /// User wants to go to full screen, pass the event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _uiFullScreen_LinkClicked(object sender, EventArgs e)
        {
            // Both the link and the Full screen radio button route here. With no subscribers the
            // click does nothing.
            if (GoFullScreen != null)
                GoFullScreen(this, EventArgs.Empty);
        }
    }
}
