/*
 * Builds a scrolling settings screen with two views that share one set of controls. The device
 * view has a volume slider and a power-saving override, plus a lock-all-buttons option while kiosk
 * mode is off. It also has a button that opens kiosk options, shown only when a mediascape is
 * loaded and kiosk mode is off. The kiosk view has reduce-menus and hide-menu-icon checkboxes. The
 * kioskMode property switches between the views by toggling visibility, moving focus and changing
 * the parent's top bar headline. Device options reach the player as soon as they change, while
 * kiosk options are applied only by BackPressed after the user confirms a popup.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;

using GartaFen.ClientLib;
using GartaFen.Core;
using GartaFen.Device;

#endregion Using Directives

namespace mScapePlayer
{
	/// <summary>
	/// Provides UI to allow the user to set kiosk options on the Device
	/// </summary>
	public class DeviceSettingsInfoScreen : BaseInfoScreen
	{
		#region Member Data
		/// <summary>
		/// Backing store for InUse.
		/// </summary>
		private bool _inUse=false;
		/// <summary>
		/// Which view is showing: true for kiosk options, false for device settings. OnResize and
		/// BackPressed branch on it, so set it through the kioskMode property, which also updates
		/// the controls.
		/// </summary>
		private bool _kioskMode;

		/// <summary>
		/// Kept only so the kioskMode setter can change the headline on the parent's top bar.
		/// </summary>
		MenuSystem _parent;
		#endregion Memer Data

		#region Controls
		/// <summary>
		/// Hosts every other control, so key presses and focus go through it rather than through
		/// the screen itself.
		/// </summary>
		ScrollerControl _scroll = new ScrollerControl();
		private SliderControl VolumeContr = new SliderControl();
		private CheckBoxControl ChkPower = new CheckBoxControl();
		private CheckBoxControl ChkButtons = new CheckBoxControl();
		private LabelControl label1 = new LabelControl();
		private LabelControl label2 = new LabelControl();
		private LabelControl label3 = new LabelControl();
		/// <summary>
		/// A label styled with a button image that acts as the entry into the kiosk view.
		/// </summary>
		private LabelControl KioskButton = new LabelControl();
		
		// Kiosk settings
		private CheckBoxControl ChkReduceMenus = new CheckBoxControl();
		/// <summary>
		/// Together with ChkReduceMenus, this belongs only to the kiosk view and is hidden in the
		/// device view.
		/// </summary>
		private CheckBoxControl ChkHideMineuIcon = new CheckBoxControl();
		private LabelControl label5 = new LabelControl();
		private LabelControl label6 = new LabelControl();
		#endregion Controls

		#region Constructor
		public DeviceSettingsInfoScreen(MenuSystem parent)
		{
			this._parent = parent;

			mScapePlayer.DontHideTaskBar();

			// Controls must exist before the kioskMode setter runs on the next line, because the
			// setter changes their visibility.
			loadControls();

			// Assigned through the property, not the field: the field already defaults to false,
			// so only the setter hides the kiosk controls and sets the "Device Settings" headline.
			kioskMode = false;
		}//constructor

		#endregion Constructor

		#region overrides
		/// <summary>
		/// InUse flag to ssee if in menu
		/// </summary>
		public override bool InUse
		{
			set{ this._inUse = value;}
			get{ return this._inUse;}
		}
		
		// Is the screen scrolling?
		public override bool Scrolling
		{
			get{ return _scroll.Scrollable;}
		}
		#endregion overrides

		#region event handlers
		/// <summary>
		/// Loads the controls onto the info screen.
		/// </summary>
		private void loadControls()
		{
			this.Controls.Add(_scroll);
			_scroll.Location = new Point(0, 0);
			_scroll.BackColor = this.BackColor;
			_scroll.onScrollable += new EventHandler(scroll_onScrollable);
			_scroll.offScrollable += new EventHandler(scroll_offScrollable);
			_scroll.onScrolling += new EventHandler(scroll_onScrolling);
			// The scroller is the control that receives focus (see OnResize), so its key presses
			// are routed to this screen's key handler.
			this._scroll.KeyDown += new KeyEventHandler(InfoScreen_KeyDown);
			
			this._scroll.AddControls(this.label1);
			// volume label
			this.label1.BackColour = base.BackColor;
			this.label1.TabStop = false;
			this.label1.Font = SkinEngine.BoldFont;
			// Shows the current level, for example "Volume = 50%"; VolumeContr_SliderValChange
			// rebuilds the same text after every change.
			this.label1.Text = LanguageEngine.GetString("Volume") + " = " + CoreDll.Volume + "%"; 
			
			// volume control.
			VolumeContr.BackColour = this.BackColor;
			this._scroll.AddControls(this.VolumeContr);
			// The slider starts at the stored volume so that the slider and the label agree on
			// first display.
			this.VolumeContr.SliderValue = CoreDll.Volume;
			VolumeContr.SliderValChange+= new EventHandler(VolumeContr_SliderValChange);
			VolumeContr.onFocusUpdate += new EventHandler(VolumeContr_onFocusUpdate);
			VolumeContr.TabIndex = 1;
			VolumeContr.SoundEffects = true;

			// checkbox prevent suspend
			this.ChkPower.BackColour = base.BackColor;
			this._scroll.AddControls(this.ChkPower);
			this.ChkPower.Checked = mScapePlayer.ThePlayer.PreventSuspend;
			this.ChkPower.CheckBoxValChange += new EventHandler(Power_CheckValChange);
			this.ChkPower.TabIndex = 2;

			//prevent suspend label
			this._scroll.AddControls(this.label2);
			this.label2.BackColour = base.BackColor;
			this.label2.Text = LanguageEngine.GetString("Override windows power saving");
			this.label2.TabStop = false;
			this.label2.Font = SkinEngine.BoldFont;

			// The lock-buttons row is only created while kiosk mode is off, and LayoutControls
			// repeats the same test before positioning it.
			if (!mScapePlayer.ThePlayer.KioskMode.Enabled)
			{
				//lock all buttons checkbox and label

				this.ChkButtons.BackColour = base.BackColor;
				this._scroll.AddControls(this.ChkButtons);

				this.ChkButtons.Checked = mScapePlayer.ThePlayer.LockAllButtons;
				this.ChkButtons.CheckBoxValChange += new EventHandler(Buttons_CheckValChange);
				this.ChkButtons.TabIndex = 3;

				this._scroll.AddControls(this.label3);
				this.label3.BackColour = base.BackColor;
				this.label3.Text = LanguageEngine.GetString("Lock all buttons");
				this.label3.TabStop = false;
				this.label3.Font = SkinEngine.BoldFont;
			}
			
			//kiosk mode
			if (MediascapeManager.Mediascape != null && !mScapePlayer.ThePlayer.KioskMode.Enabled)
			{
				this._scroll.AddControls(this.KioskButton);
				this.KioskButton.BackColour = base.BackColor;
				this.KioskButton.Text = LanguageEngine.GetString("Kiosk Options");
				this.KioskButton.TabStop=true;
				this.KioskButton.TabIndex = 4;
				this.KioskButton.Font = SkinEngine.BoldFont;
				this.KioskButton.image = SkinEngine.GreyOnGreyMediumButtonUp;
				this.KioskButton.onMouseDown_Label+=new EventHandler(KioskClicked);
			}

			// Kiosk settings
			// reduce menu checkbox and label
			this.ChkReduceMenus.BackColour = base.BackColor;
			this._scroll.AddControls(this.ChkReduceMenus);
			// These starting values are overwritten with false when the kiosk view opens, so the
			// user always starts from unchecked boxes.
			this.ChkReduceMenus.Checked = mScapePlayer.ThePlayer.KioskMode.LimitMenu;
			this.ChkReduceMenus.TabIndex = 5;
			this.ChkReduceMenus.TabStop=true;

			this._scroll.AddControls(this.label5);
			this.label5.BackColour = base.BackColor;
			this.label5.Text = LanguageEngine.GetString("Reduce Menus");
			this.label5.TabStop = false;
			this.label5.Font = SkinEngine.BoldFont;

			// remove menu icon checkbox and label
			this.ChkHideMineuIcon.BackColour = base.BackColor;
			this._scroll.AddControls(this.ChkHideMineuIcon);
			this.ChkHideMineuIcon.Checked = mScapePlayer.ThePlayer.KioskMode.HideMenuIcon;
			this.ChkHideMineuIcon.TabIndex = 6;
			this.ChkHideMineuIcon.TabStop = true;

			this._scroll.AddControls(this.label6);
			this.label6.BackColour = base.BackColor;
			this.label6.Text = LanguageEngine.GetString("Hide Menu Icon");
			this.label6.TabStop = false;
			this.label6.Font = SkinEngine.BoldFont;

			//position the controls
			LayoutControls();
		}//loadControls

		//Goto kiosk screen
		private void KioskClicked(object sender, System.EventArgs e)
		{
			// Setting the property, rather than the field, performs the whole view switch.
			kioskMode = true;
		}//KioskClicked
		
		/// <summary>
		/// Size and position the controls.
		/// </summary>
		private void LayoutControls()
		{	
			// size _scroll control
			_scroll.Width = this.Width;
			_scroll.Height = this.Height;

			//volume
			label1.Location = new Point(SkinEngine.FixedScreenSizes.Leftborder, SkinEngine.FixedScreenSizes.Leftborder);
			// For example, on a 240-pixel-wide screen label1 becomes 204 pixels wide and the
			// slider below it 216.
			label1.Height = SkinEngine.FixedScreenSizes.FontHeight; label1.Width = (int)(Width*0.85);
			VolumeContr.Location = new Point(SkinEngine.FixedScreenSizes.Leftborder, label1.Location.Y + label1.Height);
			VolumeContr.Width = (int)(Width * 0.9);

			//override power
			ChkPower.Location = new Point(SkinEngine.FixedScreenSizes.Leftborder, VolumeContr.Bottom + 2);
			label2.Location = new Point(ChkPower.Location.X + ChkPower.Width + 5, ChkPower.Location.Y);
			// Fills the space up to 90% of the width. For example, Width 240 with ChkPower.Right
			// 30 gives 216 - 30 = 186.
			label2.Width = (int)(Width*0.9 - ChkPower.Right); label2.Height = label1.Height + 10;

			if (!mScapePlayer.ThePlayer.KioskMode.Enabled)
			{
				//lock buttons
				ChkButtons.Location = new Point(SkinEngine.FixedScreenSizes.Leftborder, ChkPower.Location.Y +ChkPower.Height + 5 );
				label3.Location = new Point(ChkButtons.Location.X + ChkButtons.Width + SkinEngine.FixedScreenSizes.Leftborder, ChkButtons.Location.Y);
				label3.Height = label2.Height; 
				label3.Width = (int)(Width*0.9 - ChkButtons.Right);
			}

			if (MediascapeManager.Mediascape != null)
			{
				// The button is placed under the lock-buttons checkbox and is three checkboxes
				// wide.
				this.KioskButton.Location = new Point(SkinEngine.FixedScreenSizes.Leftborder, ChkButtons.Bottom + 3);
				this.KioskButton.Width = this.ChkButtons.Width * 3;
				this.KioskButton.Height = ChkPower.Height;
				this.KioskButton.CenterText = true;
			}

			// The kiosk checkboxes are put at the same Y as ChkPower. The two views overlap on
			// screen, and only kioskMode's visibility toggling keeps them apart.
			ChkReduceMenus.Location = new Point(SkinEngine.FixedScreenSizes.Leftborder, VolumeContr.Bottom + 2);
			ChkHideMineuIcon.Location = new Point(SkinEngine.FixedScreenSizes.Leftborder, ChkReduceMenus.Location.Y +ChkReduceMenus.Height + 5 );

			label5.Location = new Point(ChkReduceMenus.Location.X + ChkReduceMenus.Width + 5, ChkReduceMenus.Location.Y);
			// Measured against ChkPower.Right, which sits at the same X as ChkReduceMenus, so this
			// width matches label2's.
			label5.Width = (int)(Width*0.9 - ChkPower.Right); label5.Height = label1.Height + 10;

			label6.Location = new Point(ChkHideMineuIcon.Location.X + ChkHideMineuIcon.Width + SkinEngine.FixedScreenSizes.Leftborder, ChkHideMineuIcon.Location.Y);
			label6.Height = label5.Height;
			label6.Width = label5.Width;
		}

		// Notify the mScapePlayer that the content is scrollable.
		void scroll_onScrollable(object sender, EventArgs e)
		{
			// Notify the mScapePlayer that the content is scrollable.
			if (DisplayButtons != null)
				DisplayButtons(true);
		}
		
		// Notify the mScapePlayer to hide scroll UI
		void scroll_offScrollable(object sender, EventArgs e)
		{
			// Tells the host to hide the scroll buttons once the content fits.
			if (DisplayButtons != null)
				DisplayButtons(false);
		}

		// Write a code to enable both scroll bar buttons. mscapePlayer will disable what is at now.
		void scroll_onScrolling(object sender, EventArgs e)
		{
			// Write a code to enable both scroll bar buttons. mscapePlayer will disable what is at now.
			if (EnableUpButton != null)
				EnableUpButton(true);
			if (EnableDownButton != null)
				EnableDownButton(true);	
			// VScrollValue runs from 0 at the top to 100 at the bottom. Both buttons are enabled
			// first, and then the one pointing past an end is disabled: at 0 only Down stays
			// enabled, at 100 only Up.
			if (_scroll.VScrollValue == 0 && EnableUpButton != null)
				EnableUpButton(false);
			if (_scroll.VScrollValue == 100 && EnableDownButton != null)
				EnableDownButton(false);
		}


		/// <summary>
		/// Check box override power has changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void Power_CheckValChange(object sender, EventArgs e)
		{
			// Applied immediately on every toggle, with no confirmation or undo on Back.
			mScapePlayer.ThePlayer.PreventSuspend = ChkPower.Checked;
		}

		/// <summary>
		/// Check box lock all buttons has changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Buttons_CheckValChange(object sender, EventArgs e)
		{
			// Applied immediately. Entering kiosk mode in BackPressed later forces this setting to
			// true whatever the box shows.
			mScapePlayer.ThePlayer.LockAllButtons = ChkButtons.Checked;
		}

		/// <summary>
		/// Scroll back to top.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void VolumeContr_onFocusUpdate(object sender, EventArgs e)
		{
			// Get out of the slider control focus by updateing focus.
			_scroll.scrollToTop();
		}

		/// <summary>
		/// Slider value has changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void VolumeContr_SliderValChange(object sender, EventArgs e)
		{
			// The label then reads the value back from CoreDll.Volume rather than from the slider,
			// so it shows what the core actually holds.
			CoreDll.Volume = VolumeContr.SliderValue;
			this.label1.Text = LanguageEngine.GetString("Volume") + " = " + CoreDll.Volume + "%"; 
		}
		#endregion event handlers

		public override void InfoScreen_KeyDown(Object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Keys arrive through the scroller's KeyDown hookup in loadControls.
			switch(e.KeyCode)
			{
				case Keys.Up:
					// On touch screens Up and Down scroll the content; otherwise they move the
					// selection between controls.
					if (mScapePlayer.ThePlayer.IsTouchScreen)
						_scroll.scrollUp();
					else
						_scroll.SelectUpControl();
					break;
				case Keys.Down:
					if (mScapePlayer.ThePlayer.IsTouchScreen)
						_scroll.scrollDown();
					else
						_scroll.SelectDownControl();
					break;

				//Controls
				case Keys.Enter:
				// Enter, Left and Right are forwarded to the scroller so that the selected control
				// (slider or checkbox) handles them.
				case Keys.Left:
				case Keys.Right:
					_scroll.ScrollerControl_KeyDown(sender, e);
					break;

				//controls
				case Keys.F1:
					// F1 acts as Back, so it either leaves the kiosk view or leaves the screen.
					BackPressed();
					break;
				// F2 is swallowed here so that it does not reach the base handler.
				case Keys.F2:
					break;
				default:
					base.InfoScreen_KeyDown(sender, e);
					break;
			}//switch
		}//InfoScreen_KeyDown

		protected override void OnResize(EventArgs e)
		{
			// Marks the first control of the current view as selected before the scroller takes
			// focus, then everything is laid out again for the new size.
			if (_kioskMode)
				ChkReduceMenus.Focused = true;
			else
				VolumeContr.Focused = true;
			_scroll.Focus();
			LayoutControls();
			base.OnResize (e);
		}//OnResize

		/// <summary>
		/// Switches between the kiosk view and the device view by showing and hiding the shared
		/// controls, resetting the scroll position and focus, and setting the parent's headline.
		/// </summary>
		public bool kioskMode
		{
			get{return this._kioskMode;}

			set
			{

				this._kioskMode = value;
				if (_kioskMode)
				{
					// kiosk options
					_parent.TopBar.Headline = LanguageEngine.GetString("Kiosk Options");
					// In the kiosk view label1 holds explanatory text instead of the volume, so it
					// is allowed to grow to fit.
					this.label1.AutoHeight = true;
					this.label1.Text = LanguageEngine.GetString("Kiosk info");
					

					label2.Visible = false;
					label3.Visible = false;
					this.KioskButton.Visible = false;
					ChkButtons.Visible = false;
					ChkPower.Visible = false;
					this.VolumeContr.Visible = false;

					label5.Visible = true;
					label6.Visible = true;
					// Both kiosk options are cleared on every entry, so nothing is pre-selected
					// from earlier settings.
					this.ChkHideMineuIcon.Checked = false;
					this.ChkHideMineuIcon.Visible = true;
					this.ChkReduceMenus.Checked =false;
					this.ChkReduceMenus.Visible = true;

					_scroll.scrollToTop();
					ChkReduceMenus.Focused = true;
				}
				else
				{
					//device settings
					_parent.TopBar.Headline = LanguageEngine.GetString("Device Settings");
					// Restores label1 from the kiosk explanation back to the volume readout at its
					// one-line height.
					this.label1.Text = LanguageEngine.GetString("Volume") + " = " + CoreDll.Volume + "%";
					this.label1.Height = SkinEngine.FixedScreenSizes.FontHeight;

					label2.Visible = true;
					label3.Visible = true;
					this.KioskButton.Visible = true;
					this.ChkButtons.Visible = true;
					ChkPower.Visible = true;
					this.VolumeContr.Visible = true;

					label5.Visible = false;
					label6.Visible = false;
					this.ChkHideMineuIcon.Visible = false;
					this.ChkReduceMenus.Visible = false;

					_scroll.scrollToTop();
					VolumeContr.Focused = true;
				}
			}//set
		}//kioskMode

		#region BackPressed
		public void BackPressed()
		{
			// In the kiosk view, Back either commits kiosk mode or falls back to the device view.
			// In the device view it leaves the screen through PopLastState.
			if (kioskMode)
			{
				// A kioskmode settings

				if (this.ChkHideMineuIcon.Checked || this.ChkReduceMenus.Checked)
				{
					PopUpBox popUp = new PopUpBox(true);
					popUp.Info=LanguageEngine.GetString("Enter kiosk mode?");
					popUp.Button1 = LanguageEngine.GetString("Yes");
					popUp.Button2 = LanguageEngine.GetString("No");
					popUp.ShowDialog();
					// On Yes the options are stored, all buttons are locked and kiosk mode is
					// enabled, and only then does DropToRunning close the menu. On No the screen
					// returns to the device view and nothing is saved.
					if (popUp.popUpResult == PopUpBox.PopUpResult.Button1)
					{//Yes 
						//enable kiosk mode
						mScapePlayer.ThePlayer.KioskMode.HideMenuIcon = this.ChkHideMineuIcon.Checked;
						mScapePlayer.ThePlayer.KioskMode.LimitMenu = this.ChkReduceMenus.Checked;
						mScapePlayer.ThePlayer.LockAllButtons = true;
						mScapePlayer.ThePlayer.KioskMode.Enabled = true;


						//close the menu and reload the last mediascape copying any fResults on
						mScapePlayer.ThePlayer.DropToRunning();
					}
					else
						this.kioskMode = false;

				}
				else
					this.kioskMode = false;
			}//kioskmode true
			else
			{
				//normal mode
				mScapePlayer.ThePlayer.PopLastState();
			}
		}//BackPressed
		#endregion BackPressed
	}//DeviceSettingsInfoScreen
}//Namespace mScapePlayer
