using System;

namespace GartaFen.Core
{
    /// <summary>
    /// The access to common player media and object functions
    /// </summary>
    public class PlayerObjectAccess
    {
        /// Current GPS.
        private static BaseGPS _baseGPS = null;
        /// <summary>
        /// The current GPS
        /// </summary>
        public static BaseGPS BaseGPS
        {
            get { return _baseGPS; }
            set { _baseGPS = value; }
        }

        /// Is the player running in touch screen mode.
        private static bool _touchScreen = true;
        /// <summary>
        /// Is the player running in touch screen mode
        /// </summary>
        public static bool TouchScreen
        {
            get { return _touchScreen; }
            set { _touchScreen = value; }
        }

        /// Are the 'go back' buttons registered be the player.
        /// Used to avoid multiple insertion of the ok and back buttons.
        /// On some screen types (e.g correct answer in probe) the Responses are added
        /// before the main content and the dynamic buttons would appear in the wrong
        /// place.  To faciliate this we register when they are inserted.
        private static bool _buttonsRegistered = false;
        /// <summary>
        /// Have the cursor buttons been registered.
        /// </summary>
        public static bool ButtonsRegistered
        {
            // Reflects only the most recent RegisterButtons or UnregisterButtons call. Nothing
            // counts nested registrations.
            get { return _buttonsRegistered; }
        }

        /// <summary>
        /// Delegate that defines the signature for when the a model needs the back buttons to
        /// perform there task.
        /// </summary>
        /// <param name="buttons"></param>
        public delegate void RegisterButtonsEventHandler(PlayerObjectAccess.ButtonDescription[] buttons);

        /// <summary>
        /// Handlers to call when a button is pressed.
        /// </summary>
        static PlayerObjectButtonPressed ButtonPressedEventHandler;

        /// <summary>
        /// Defines whether the 'back' buttons can be shown.
        /// </summary>
        static PlayerObjectAccess.RegisterButtonsEventHandler ButtonRegistrationEvent;

        /// <summary>
        /// Handlers to call when the buttons are unregistered.
        /// </summary>
        static EventHandler ButtonUnRegistrationEvent;

        /// <summary>
        /// Used to enable or disable the 'Ok' and 'Back'. 
        /// Used by the player engine and other objects that require the notofication, e.g. Wheel Of Fortune.
        /// </summary>
        public static event PlayerObjectButtonPressed ButtonPressedEvent
        {
            add { ButtonPressedEventHandler += value; }
            remove { ButtonPressedEventHandler -= value; }
        }
        /// <summary>
        /// Used to enable or disable the 'Ok' and 'Back'. 
        /// Used by the player engine and other objects that require the notofication, e.g. Wheel Of Fortune.
        /// </summary>
        public static event PlayerObjectAccess.RegisterButtonsEventHandler RegisterCursorButtons
        {
            add { ButtonRegistrationEvent += value; }
            remove { ButtonRegistrationEvent -= value; }
        }

        /// <summary>
        /// Used to enable or disable the 'Ok' and 'Back'. 
        /// Used by the player engine and other objects that require the notofication, e.g. Wheel Of Fortune.
        /// </summary>
        public static event EventHandler UnregisterCursorButtons
        {
            add { ButtonUnRegistrationEvent += value; }
            remove { ButtonUnRegistrationEvent -= value; }
        }

        /// <summary>
        /// Register with the player (See event description).
        /// </summary>
        /// <param name="buttons"></param>
        public static void RegisterButtons(PlayerObjectAccess.ButtonDescription[] buttons)
        {
            if (ButtonRegistrationEvent != null)
                ButtonRegistrationEvent(buttons);
            // The flag is set even when no handler is attached. It records only that
            // RegisterButtons was called.
            _buttonsRegistered = true;  // If this has been called, the the buttonns have been registered.
        }

        /// <summary>
        /// UnRegister with the player (See event description).
        /// </summary>
        public static void UnregisterButtons()
        {
            if (ButtonUnRegistrationEvent != null)
                ButtonUnRegistrationEvent(new object(), EventArgs.Empty);
            // The flag is cleared whether or not any handler listened.
            _buttonsRegistered = false;     // If this has been called, then the buttonns have possibly not been registered.
        }

        /// Description of the buttons.
        public class ButtonDescription
        {
            private string _description; private ButtonPosition _position;

            /// <summary>
            /// Capture the description and button position
            /// </summary>
            /// <param name="_description"></param>
            /// <param name="_possiton"></param>
            public ButtonDescription(string _description, ButtonPosition _possiton)
            {
                this._description = _description;
                this._position = _possiton;
            }

            /// <summary>
            /// The position for the button.
            /// </summary>
            public ButtonPosition Position { get { return _position; } }
            
            /// <summary>
            /// The discription for the buttons position
            /// </summary>
            public string Description { get { return _description; } }
        }

        /// <summary>
        /// Notifies the handlers of the ButtonPressedEvent that a button has been pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pressed"></param>
        public static void ProcessKey(object sender, ButtonPosition pressed)
        {
            if (ButtonPressedEventHandler != null)
            {
                // The sender is passed through unchanged, so handlers can tell which object
                // reported the key.
                ButtonPressedEventHandler(sender, new ButtonPressedEventArgs(pressed));
            }
        }

        /// <summary>
        /// Handlers to call when the task bar should not be shown.
        /// </summary>
        static EventHandler DoNotShowTaskBarEvent;
        /// <summary>
        /// Raised when the player should not show the task bar.
        /// </summary>
        public static event EventHandler DontShowTaskBarEvent
        {
            add { DoNotShowTaskBarEvent += value; }
            remove { DoNotShowTaskBarEvent -= value; }
        }

        /// <summary>
        /// Asks the player not to show the task bar.
        /// </summary>
        public static void DontShowTaskBar()
        {
            // Handlers receive a null sender.
            if (DoNotShowTaskBarEvent != null)
                DoNotShowTaskBarEvent(null, System.EventArgs.Empty);
        }

        /// <summary>
        /// The navigational buttons to be used when preforming an action. These should remain the same etc for Ok and Cancel etc each time and The layout 
        /// for each Button should identify what it does.
        /// </summary>
        public enum ButtonPosition
        {
            /// <summary>
            /// Production of an Up Button
            /// </summary>
            Up,
            /// <summary>
            /// Production of an Down Button
            /// </summary>
            Down,
            /// <summary>
            /// Production of an Left Button
            /// </summary>
            Left,
            /// <summary>
            /// Production of an Right Button
            /// </summary>
            Right,
            /// <summary>
            /// Production of an Centre Button
            /// </summary>
            Centre,
            /// <summary>
            /// Whether to use the back button to elicite an OK response
            /// </summary>
            Ignore
        }
    }


    /// <summary>
    /// Used to send the button pressed event arguments
    /// </summary>
    public class ButtonPressedEventArgs : System.EventArgs
    {
        private PlayerObjectAccess.ButtonPosition _buttonPosition;
        /// <summary>
        /// Default constructor for the ButtonPressedEventsArgs, stores which button has been pressed.
        /// </summary>
        /// <param name="buttonPosition"></param>
        public ButtonPressedEventArgs(PlayerObjectAccess.ButtonPosition buttonPosition)
        {
            _buttonPosition = buttonPosition;
        }
        /// <summary>
        /// This is used to retrieve the Button Position
        /// </summary>
        public PlayerObjectAccess.ButtonPosition ButtonPos
        {
            get { return _buttonPosition; }
        }
    }
}
