using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GartaFen.Core.Interfaces;

using GartaFen.EditorLib;
using GartaFen.Location;
using GartaFen.Core;
using GartaFen.Core.Utils;

namespace GartaFen.Location
{
    /// <summary>
    /// Panel that sets the emulated GPS fix, speed and heading. Listeners are told only that
    /// something changed and read the new value back through the properties.
    /// </summary>
    public class GPSEmulatorControl : System.Windows.Forms.UserControl
    {
        public event EventHandler OnGpsEmulatorFixChanged;
        public event EventHandler OnGpsEmulatorSpeedChanged;
        public event EventHandler OnGpsEmulatorAngleChanged;

        private CheckBox _UIHasFix;
        private NumericUpDown _UISpeed;
        private Label label1;
        private CompassEmulatorControl _UIOrientationControl;
        private Label _UISpeedUnits;
        private Panel _uiCompassArea;
        private Label label2;
        private bool _disposed=false;
        private System.ComponentModel.Container components = null;

        public GPSEmulatorControl()
        {
            InitializeComponent();
            // The compass takes the position and size of _uiCompassArea, which is hidden and
            // serves only as a layout placeholder in the designer.
            _UIOrientationControl = new CompassEmulatorControl();
            _UIOrientationControl.Location = _uiCompassArea.Location;
            _UIOrientationControl.Name = "Orientation Control";
            _UIOrientationControl.Size = _uiCompassArea.Size;
            _UIOrientationControl.TabIndex = 4;
            this.Controls.Add(_UIOrientationControl);
            _UIOrientationControl.OrientationChanged += new CompassEmulatorControl.OrientationControlChangedDelegate(_UIOrientationControl_OrientationChanged);
        }

        protected override void Dispose(bool disposing)
        {
          // The _disposed flag keeps the handler from being detached twice if Dispose is called
          // again.
          if (disposing && _disposed == false)
          {
            _disposed=true;
            _UIOrientationControl.OrientationChanged -= new CompassEmulatorControl.OrientationControlChangedDelegate(_UIOrientationControl_OrientationChanged);
            if (components != null)
            {
              components.Dispose();
            }
          }
          base.Dispose( disposing );
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this._UIHasFix = new System.Windows.Forms.CheckBox();
            this._UISpeed = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this._UISpeedUnits = new System.Windows.Forms.Label();
            this._uiCompassArea = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._UISpeed)).BeginInit();
            this.SuspendLayout();
            // 
            // _UIHasFix
            // 
            this._UIHasFix.Anchor = System.Windows.Forms.AnchorStyles.Top |
                System.Windows.Forms.AnchorStyles.Left |
                System.Windows.Forms.AnchorStyles.Right;
            this._UIHasFix.BackColor = System.Drawing.Color.Transparent;
            this._UIHasFix.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._UIHasFix.Location = new System.Drawing.Point(0, 0);
            this._UIHasFix.Name = "_UIHasFix";
            this._UIHasFix.Size = new System.Drawing.Size(144, 24);
            this._UIHasFix.TabIndex = 0;
            this._UIHasFix.Text = "Has Fix";
            this._UIHasFix.CheckedChanged += new System.EventHandler(this._UIHasFIx_CheckedChanged);
            // 
            // _UISpeed
            // 
            this._UISpeed.Location = new System.Drawing.Point(80, 24);
            this._UISpeed.Name = "_UISpeed";
            this._UISpeed.Size = new System.Drawing.Size(64, 20);
            this._UISpeed.TabIndex = 2;
            this._UISpeed.Value = new decimal(new int[] {
                1,
                0,
                0,
                0});
            this._UISpeed.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._UISpeed_KeyPress);
            this._UISpeed.ValueChanged += new System.EventHandler(this._UISpeed_ValueChanged);
            this._UISpeed.Leave += new System.EventHandler(this._UISpeed_Leave);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(0, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 24);
            this.label1.TabIndex = 3;
            this.label1.Text = "Speed";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _UISpeedUnits
            // 
            this._UISpeedUnits.BackColor = System.Drawing.Color.Transparent;
            this._UISpeedUnits.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this._UISpeedUnits.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this._UISpeedUnits.Location = new System.Drawing.Point(38, 24);
            this._UISpeedUnits.Name = "_UISpeedUnits";
            this._UISpeedUnits.Size = new System.Drawing.Size(44, 24);
            this._UISpeedUnits.TabIndex = 1;
            this._UISpeedUnits.Text = "Not Set";
            this._UISpeedUnits.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _uiCompassArea
            // 
            this._uiCompassArea.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this._uiCompassArea.BackColor = System.Drawing.Color.Transparent;
            this._uiCompassArea.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._uiCompassArea.Location = new System.Drawing.Point(24, 72);
            this._uiCompassArea.Name = "_uiCompassArea";
            this._uiCompassArea.Size = new System.Drawing.Size(96, 80);
            this._uiCompassArea.TabIndex = 4;
            this._uiCompassArea.Visible = false;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Location = new System.Drawing.Point(0, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(144, 24);
            this.label2.TabIndex = 5;
            this.label2.Text = "Orientation";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // GPSEmulatorControl
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this._UISpeed);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._UISpeedUnits);
            this.Controls.Add(this._uiCompassArea);
            this.Controls.Add(this._UIHasFix);
            this.Controls.Add(this.label1);
            this.Name = "GPSEmulatorControl";
            this.Size = new System.Drawing.Size(150, 160);
            ((System.ComponentModel.ISupportInitialize)(this._UISpeed)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // The child labels and the check box have transparent backgrounds, so this drawing
            // shows through them.
            GuiUtils.DrawTabPaneBackground(pevent.Graphics, this.Width, this.Height);
        }

        private void _UIHasFIx_CheckedChanged(object sender, EventArgs e)
        {
          if (OnGpsEmulatorFixChanged != null)
          {
            // Listeners read HasFix for the new state.
            OnGpsEmulatorFixChanged(this, EventArgs.Empty);
          }
        }

        private void _UISpeed_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Lets through only digits and control keys such as Backspace, so no sign or decimal
            // point can be typed.
            if (!(Char.IsNumber(e.KeyChar) || Char.IsControl(e.KeyChar)))
                e.Handled = true;
        }

        private void _UIOrientationControl_OrientationChanged(int angle)
        {
            if (OnGpsEmulatorAngleChanged != null)
            {
                // The angle argument is not forwarded. Listeners read Angle instead.
                OnGpsEmulatorAngleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A typed value may not raise ValueChanged until the field loses focus, so leaving the
        /// field also notifies. Listeners can therefore get the event twice for one change.
        /// </summary>
        private void _UISpeed_Leave(object sender, System.EventArgs e)
        {
            if (OnGpsEmulatorSpeedChanged != null)
            {
                OnGpsEmulatorSpeedChanged(this, EventArgs.Empty);
            }
        }

        private void _UISpeed_ValueChanged(object sender, EventArgs e)
        {
            if (OnGpsEmulatorSpeedChanged != null)
            {
                OnGpsEmulatorSpeedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A mutator method that sets a the units that will be displayed for the current speed, not actually used for any conversions
        /// </summary>
        public SpeedUnits SpeedUnits
        {
            // Only changes the units label. The speed value is not converted.
            set
            {
                switch (value)
                {
                    case SpeedUnits.KilometersPerHour:
                        _UISpeedUnits.Text = "(KPH)";
                        break;
                    case SpeedUnits.MetersPerSecond:
                        _UISpeedUnits.Text = "(M/S)";
                        break;
                    case SpeedUnits.MilesPerHour:
                        _UISpeedUnits.Text = "(MPH)";
                        break;
                    default:
                        _UISpeedUnits.Text = "(N/A)";
                        break;
                }
            }
        }

        /// <summary>
        /// The text value of the speed displayed in the field pertaining to the current speed
        /// </summary>

        public int Speed
        {
            get
            {
                // Reads the displayed text rather than Value, so it reflects what the user typed.
                // Falls back to Value when the text is empty or not a whole number.
                int speed;
                if (System.Int32.TryParse(_UISpeed.Text, out speed))
                    return speed;
                return (int)_UISpeed.Value;
            }
            set
            {
                _UISpeed.Text = value.ToString();
            }
        }

        /// <summary>
        /// Whether the emulated receiver currently has a fix
        /// </summary>

        public bool HasFix
        {
            get
            {
                return _UIHasFix.Checked;
            }
            set
            {
                _UIHasFix.Checked = value;
            }
        }

        /// <summary>
        /// Angle of orientation  on an "analog" clock when zero degrees on the clock represents north
        /// </summary>
        public int Angle
        {
            get
            {
                return _UIOrientationControl.Angle;
            }
            set
            {
                _UIOrientationControl.Angle = value;
            }
        }
    }
}
