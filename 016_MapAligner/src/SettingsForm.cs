/*
 * Lets the user pick a GPS port and, through the advanced panel, a country and map grid, writing
 * each choice straight into the Settings object given through the settings property before the
 * form loads. The constructor fills the port combo with a "Disabled" entry followed by the
 * enumerated ports. OnLoad then selects the entries that match the settings. Each selection
 * handler copies its combo value back into the settings, and does nothing while no settings object
 * is set. The country list is added to its combo only when the advanced panel is opened, and
 * choosing a country refills the grid combo.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using GartaFen.Player;

namespace MapAligner
{
	public class SettingsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox _UIGpsPort;
		private System.Windows.Forms.ComboBox _UICountry;
		private System.Windows.Forms.ComboBox _UIGrid;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button _UINext;
		private System.Windows.Forms.Label _UICurrentGrid;
		private System.Windows.Forms.Panel _UIAdvancedPanel;
		private System.Windows.Forms.Button _UIAdvancedButton;

		private Settings _settings;
		private System.Windows.Forms.Label label6;
		private ArrayList _countries = new ArrayList();
		private PortInfo[] _ports;

		public SettingsForm()
		{
			InitializeComponent();
			_UICountry.SelectedIndexChanged += new EventHandler(_UICountry_SelectedIndexChanged);
			_UIGrid.SelectedIndexChanged += new EventHandler(_UIGrid_SelectedIndexChanged);
			_UIGpsPort.SelectedIndexChanged += new EventHandler(_UIGpsPort_SelectedIndexChanged);

			// build a full country list as well
			_countries.AddRange(countryAndGrids.BuildCountryList());

			// build the GPS port list
			_ports = ComPortEnum.EnumPortsByDriver();

			// first entry disables the GPS
			_UIGpsPort.Items.Add("Disabled");

			// add the full Gps port list
			foreach (PortInfo a in _ports)
			{
				// Port combo index is one more than the index into _ports, since index 0 is the
				// "Disabled" entry (port number 0); PortNumber stores the port's COM number.
				_UIGpsPort.Items.Add(a);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if (_settings != null) 
			{
				// FindIndex gives -1 when no port matches, so adding one selects "Disabled"; a
				// match at _ports[2] selects combo index 3. Setting the index fires the port
				// handler, so an unmatched port is written back as 0.
				_UIGpsPort.SelectedIndex = Array.FindIndex(_ports, p => p.PortNumber == _settings.PortNumber) + 1;
				_UICurrentGrid.Text = _settings.MapGrid.ToString();
				// When fromMad is set, the advanced grid options cannot be opened at all.
				if (_settings.fromMad)
				{
					_UIAdvancedButton.Visible = false;
				}
			}

			base.OnLoad (e);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this._UIGpsPort = new System.Windows.Forms.ComboBox();
			this._UIAdvancedButton = new System.Windows.Forms.Button();
			this._UICountry = new System.Windows.Forms.ComboBox();
			this._UIGrid = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this._UINext = new System.Windows.Forms.Button();
			this._UIAdvancedPanel = new System.Windows.Forms.Panel();
			this._UICurrentGrid = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this._UIAdvancedPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 32);
			this.label1.Text = "GPS port:";
			// 
			// _UIGpsPort
			// 
			this._UIGpsPort.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this._UIGpsPort.Location = new System.Drawing.Point(70, 8);
			this._UIGpsPort.Name = "_UIGpsPort";
			this._UIGpsPort.Size = new System.Drawing.Size(165, 22);
			this._UIGpsPort.TabIndex = 3;
			// 
			// _UIAdvancedButton
			// 
			this._UIAdvancedButton.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this._UIAdvancedButton.Location = new System.Drawing.Point(3, 166);
			this._UIAdvancedButton.Name = "_UIAdvancedButton";
			this._UIAdvancedButton.Size = new System.Drawing.Size(237, 22);
			this._UIAdvancedButton.TabIndex = 6;
			this._UIAdvancedButton.Text = "Set Advanced Grid options";
			this._UIAdvancedButton.Click += new EventHandler(AdvancedOption_click);
			// 
			// _UICountry
			// 
			this._UICountry.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this._UICountry.Location = new System.Drawing.Point(67, 6);
			this._UICountry.Name = "_UICountry";
			this._UICountry.Size = new System.Drawing.Size(165, 22);
			this._UICountry.TabIndex = 2;
			// 
			// _UIGrid
			// 
			this._UIGrid.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this._UIGrid.Location = new System.Drawing.Point(67, 41);
			this._UIGrid.Name = "_UIGrid";
			this._UIGrid.Size = new System.Drawing.Size(165, 22);
			this._UIGrid.TabIndex = 3;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(5, 8);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 20);
			this.label4.Text = "Country:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(3, 41);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(60, 20);
			this.label5.Text = "Map Grid:";
			// 
			// _UINext
			// 
			this._UINext.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this._UINext.Location = new System.Drawing.Point(171, 271);
			this._UINext.Name = "_UINext";
			this._UINext.Size = new System.Drawing.Size(64, 22);
			this._UINext.TabIndex = 2;
			this._UINext.Text = "Next";
			this._UINext.Click += new EventHandler(_UINext_Click);
			// 
			// _UIAdvancedPanel
			// 
			this._UIAdvancedPanel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this._UIAdvancedPanel.Controls.Add(this.label4);
			this._UIAdvancedPanel.Controls.Add(this.label5);
			this._UIAdvancedPanel.Controls.Add(this._UICountry);
			this._UIAdvancedPanel.Controls.Add(this._UIGrid);
			this._UIAdvancedPanel.Location = new System.Drawing.Point(3, 87);
			this._UIAdvancedPanel.Name = "_UIAdvancedPanel";
			this._UIAdvancedPanel.Size = new System.Drawing.Size(237, 73);
			this._UIAdvancedPanel.Visible = false;
			// 
			// _UICurrentGrid
			// 
			this._UICurrentGrid.Location = new System.Drawing.Point(16, 64);
			this._UICurrentGrid.Name = "_UICurrentGrid";
			this._UICurrentGrid.Size = new System.Drawing.Size(208, 20);
			this._UICurrentGrid.Text = "UTM_NORTH";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(3, 40);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(100, 16);
			this.label6.Text = "Current Grid:";
			// 
			// SettingsForm
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.ControlBox = false;
			this.Controls.Add(this.label6);
			this.Controls.Add(this._UICurrentGrid);
			this.Controls.Add(this._UINext);
			this.Controls.Add(this._UIGpsPort);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._UIAdvancedPanel);
			this.Controls.Add(this._UIAdvancedButton);
			this.Name = "SettingsForm";
			this.Text = "Settings";
			this.Load += new EventHandler(SettingsForm_Load);
			this._UIAdvancedPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void AdvancedOption_click(object sender, System.EventArgs e)
		{
			if (!_UIAdvancedPanel.Visible)
			{
				_UIAdvancedPanel.Visible = true;
				_UIAdvancedButton.Text = "Hide Advanced options.";

				// show the right country too
				countryAndGrids currentCountry = null;
				foreach (countryAndGrids c in _countries)
				{
					// The Contains check stops repeated openings of the panel from adding each
					// country again.
					if (!_UICountry.Items.Contains(c))
						_UICountry.Items.Add(c);
					if (currentCountry == null && _settings != null)
					{
						if (c.Country == _settings.Country)
						{
							currentCountry = c;
						}
					}
				}
				if (currentCountry != null)
				{
					// Selecting the country fires the country handler, which refills the grid
					// combo.
					_UICountry.SelectedItem = currentCountry;
				}
			}
			else
			{
				_UIAdvancedPanel.Visible = false;
				_UIAdvancedButton.Text = "Set Advanced Grid options";
			}
		}

		private void _UICountry_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			_UIGrid.Items.Clear();
			countryAndGrids c = (countryAndGrids)_UICountry.SelectedItem;
			foreach (GpsToolsNET.Grid g in c.Grids)
			{
				_UIGrid.Items.Add(g);
			}
			// setDefault records whether the saved grid is one of this country's grids.
			bool setDefault = false;

			if (_settings != null)
			{
				// use the settings we have to setup the grid combo
				foreach (GpsToolsNET.Grid g in _UIGrid.Items) 
				{
					if (_settings.MapGrid == g) 
					{
						_UIGrid.SelectedItem = g;
						setDefault = true;
					}
				}

				// set the country
				_settings.Country = c.Country;
			}
			// Otherwise the first grid is chosen, and the grid handler writes it into the
			// settings.
			if (!setDefault)
				_UIGrid.SelectedIndex = 0;
		}

		public Settings settings 
		{
			get 
			{
				return _settings;
			}
			set 
			{
				_settings = value;
			}
		}

		private void _UIGrid_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			_UICurrentGrid.Text = _UIGrid.SelectedItem.ToString();
			if (_settings != null)
			{
				_settings.MapGrid = (GpsToolsNET.Grid)_UIGrid.SelectedItem;
			}
		}

		private void _UIGpsPort_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (_settings != null)
			{
				// The combo index minus one indexes _ports, because index 0 is "Disabled" and
				// stores port number 0.
				_settings.PortNumber = _UIGpsPort.SelectedIndex > 0 ? _ports[_UIGpsPort.SelectedIndex - 1].PortNumber : 0;
			}
		}

		private void _UINext_Click(object sender, System.EventArgs e)
		{
			// An OK result tells the caller to go on with the chosen settings.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void SettingsForm_Load(object sender, System.EventArgs e)
		{
			FullScreenHelper.ShowSIPButton(this,false);
		}


	}
}
