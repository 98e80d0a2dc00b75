/*
 * Exposes the device's five cursor buttons to mediascape scripts as handlers. When the first
 * mediascape loads, it registers a help description for each button with the player and subscribes
 * to the player's button-press event. Each press, whether from the player or from the emulator
 * calling Click directly, goes to the matching handler. Centre presses are throttled by a 100 ms
 * timer. The emulator control is created only when first requested. Dispose unregisters from the
 * player, releases the timer and unhooks the emulator control.
 */
using System;
using System.ComponentModel;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using System.Windows.Forms;
using System.Xml.Serialization;
using GartaFen.Core.Hardware;
using System.Drawing.Design;
using GartaFen.Attributes.Type;

namespace GartaFen.Device
{
	/// <summary>
	///  Allows a mediascape to respond to the user
	///  pressing the device's cursor buttons
	/// </summary>
	[ Description
		( "Allows a mediascape to respond to the user pressing the device's cursor buttons"
		),
    ProjectIcon("buttons.gif","buttons32.gif")
    ]
	public class Buttons : BaseScriptObject, IGadget, INeedsDisposing, ITools
	{
        /// <summary>
        /// Each handler is created once in the constructor and keeps its identity; the property
        /// setters below only copy script code into it.
        /// </summary>
        private Handler _onUp;
        private Handler _onDown;
        private Handler _onLeft;
        private Handler _onRight;
        private Handler _onCenter;

        /// <summary>
        /// Help text per button, sent to the player when RegisterButtons runs; these start as empty
        /// strings, and a change made after that first load is not sent again.
        /// </summary>
        private string _upDescription = "";
        private string _downDescription = "";
        private string _leftDescription = "";
        private string _rightDescription = "";
        private string _centerDescription = "";
        /// <summary>
        /// Debounce timer for the centre button: while it is enabled, further centre presses are
        /// ignored, and it switches itself off on its first tick.
        /// </summary>
        private System.Windows.Forms.Timer _returnTimer = new System.Windows.Forms.Timer();
        private bool _disposed;
        private ButtonsEmulatorControl _emulatorControl = null;
        
        public Buttons()
        {
            // 100 ms window: a centre press at t=0 fires OnCenter, a press at t=50 ms is dropped,
            // and a press after the tick (about t=100 ms or later) fires again.
            _returnTimer.Interval = 100;
            _returnTimer.Tick += new EventHandler(Timer_Tick);

            _onUp = new Handler("OnUp");
            _onUp.Description = "Called when the up button is pressed";
            _onDown = new Handler("OnDown");
            _onDown.Description = "Called when the down button is pressed";
            _onLeft = new Handler("OnLeft");
            _onLeft.Description = "Called when the left button is pressed";
            _onRight = new Handler("OnRight");
            _onRight.Description = "Called when the right button is pressed";
            _onCenter = new Handler("OnCenter");
            _onCenter.Description = "Called when the central cursor button is pressed";
            // Registration waits for the load event, so the descriptions registered are the ones
            // assigned by the time it fires.
            MediascapeManager.Loaded += new MediascapeManager.MediascapeEventHandler(MediascapeManager_Loaded);
        }

        private void MediascapeManager_Loaded(Mediascape scape)
        {
            // Unsubscribing first makes registration happen once per instance, even if further
            // mediascapes load.
            MediascapeManager.Loaded -= new MediascapeManager.MediascapeEventHandler(MediascapeManager_Loaded);
            RegisterButtons();
        }


        private void RegisterButtons()
        {
            // Sends one description per position, five in all, in the order Up, Down, Left, Right,
            // Centre.
            PlayerObjectAccess.RegisterButtons(new PlayerObjectAccess.ButtonDescription[] {
                new PlayerObjectAccess.ButtonDescription(UpDescription, PlayerObjectAccess.ButtonPosition.Up),
                new PlayerObjectAccess.ButtonDescription(DownDescription, PlayerObjectAccess.ButtonPosition.Down),
                new PlayerObjectAccess.ButtonDescription(LeftDescription, PlayerObjectAccess.ButtonPosition.Left),
                new PlayerObjectAccess.ButtonDescription(RightDescription, PlayerObjectAccess.ButtonPosition.Right),
                new PlayerObjectAccess.ButtonDescription(CenterDescription, PlayerObjectAccess.ButtonPosition.Centre) });

            // Player presses reach Click through this subscription; Unregister removes it again.
            PlayerObjectAccess.ButtonPressedEvent += PlayerObjectAccess_ButtonPressedEvent;
        }

        // this is called from the Player's PlayerObject when the user presses one of the cursor buttons
        private void PlayerObjectAccess_ButtonPressedEvent(object sender, ButtonPressedEventArgs e)
        {
            Click(e.ButtonPos);
        }


        // called when a cursor pad button is pressed (in the emulator, we call this ourselves)
        public void Click(PlayerObjectAccess.ButtonPosition button)
        {
            // Up, Down, Left and Right invoke their handler on every press; only Centre is
            // throttled.
            switch (button)
            {
                case PlayerObjectAccess.ButtonPosition.Up:
                    {
                        OnUp.Invoke(this);
                        break;
                    }
                case PlayerObjectAccess.ButtonPosition.Down:
                    {
                        OnDown.Invoke(this);
                        break;
                    }
                case PlayerObjectAccess.ButtonPosition.Left:
                    {
                        OnLeft.Invoke(this);
                        break;
                    }
                case PlayerObjectAccess.ButtonPosition.Right:
                    {
                        OnRight.Invoke(this);
                        break;
                    }
                case PlayerObjectAccess.ButtonPosition.Centre:
                    {
                        // Checking Enabled first means a burst of centre presses runs OnCenter
                        // once per timer window.
                        if (!_returnTimer.Enabled)
                        {
                            // The timer is started before the handler runs, so the window is
                            // measured from the press itself, not from when the handler finishes.
                            _returnTimer.Enabled = true;
                            OnCenter.Invoke(this);
                        }
                        break;
                    }
                // Any other position value, such as an out-of-range enum cast, is logged as a
                // warning and otherwise ignored.
                default:
                    {
                        Tracer.Warning("Buttons: Invalid key code in Click function");
                        break;
                    }
            }
        }

        public void Dispose()
        {
            // The flag turns repeated Dispose calls into no-ops.
            if (!_disposed)
            {
                _disposed = true;
                // Detaches from the player's button event and unregisters the button descriptions.
                Unregister();
                _returnTimer.Tick -= new EventHandler(Timer_Tick);
                _returnTimer.Dispose();
                _returnTimer = null;

                if (_emulatorControl != null)
                {
                    // Breaks the emulator control's link to this object before disposing it; a
                    // later GadgetControl read would build a fresh control.
                    _emulatorControl.ButtonsObject = null;
                    _emulatorControl.Dispose();
                    _emulatorControl = null;
                }
            }
        }

        [Browsable(false)]
        public Handler OnUp
        {
            get { return _onUp; }
            // Assignment copies only the Code of the given handler, so the name and description
            // set in the constructor stay; the other four handler setters work the same way.
            set { _onUp.Code = value.Code; }
        }
        
        [Browsable(false)]
        public Handler OnDown
        {
            get { return _onDown; }
            set { _onDown.Code = value.Code; }
        }
        
        [Browsable(false)]
        public Handler OnLeft
        {
            get { return _onLeft; }
            set { _onLeft.Code = value.Code; }
        }
        
        [Browsable(false)]
        public Handler OnRight
        {
            get { return _onRight; }
            set { _onRight.Code = value.Code; }
        }
        
        [Browsable(false)]
        public Handler OnCenter
        {
            get { return _onCenter; }
            set { _onCenter.Code = value.Code; }
        }

        [Description("Text describing action that is taken when the down button is pressed. " +
                     "This will be displayed on the Buttons Help screen on the Player")]
        [XmlAttribute]
        public string DownDescription
        {
            set 
            { 
                _downDescription = value;
            }
            get { return (_downDescription); }
        }

        [Description("Text describing action that is taken when the left button is pressed. " +
                     "This will be displayed on the Buttons Help screen on the Player")]
        [XmlAttribute]
        public string LeftDescription
        {
            set
            {
                _leftDescription = value;
            }
            get { return (_leftDescription); }
        }
        [Description("Text describing action that is taken when the right button is pressed. " +
                     "This will be displayed on the Buttons Help screen on the Player")]
        [XmlAttribute]
        public string RightDescription
        {
            set
            {
                _rightDescription = value;
            }
            get { return (_rightDescription); }
        }
        [Description("Text describing action that is taken when the central cursor button is pressed. " +
                     "This will be displayed on the Buttons Help screen on the Player")]
        [XmlAttribute]
        public string CenterDescription
        {
            set
            {
                _centerDescription = value;
            }
            get { return (_centerDescription); }
        }

        [Description("Text describing action that is taken when the up button is pressed. " +
                     "This will be displayed on the Buttons Help screen on the Player")]
        [XmlAttribute]
        public string UpDescription
        {
            set
            {
                _upDescription = value;
            }
            get { return (_upDescription); }
        }

        [Browsable(false)]
        public Control GadgetControl
        {
            get
            {
                // Created on first access and linked back to this object so the emulator can call
                // Click; later reads return the same control.
                if (_emulatorControl == null)
                {
                    _emulatorControl = new ButtonsEmulatorControl();
                    _emulatorControl.ButtonsObject = this;
                }
                return _emulatorControl;
            }
        }

        private void Unregister()
        {
            PlayerObjectAccess.ButtonPressedEvent -= PlayerObjectAccess_ButtonPressedEvent;
            PlayerObjectAccess.UnregisterButtons();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Closes the debounce window, so the next centre press fires OnCenter again.
            _returnTimer.Enabled = false;
        }
	}
}
