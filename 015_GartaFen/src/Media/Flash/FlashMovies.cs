/*
 * Hosts one ActiveX Flash player inside a panel and lets a collection of flash movie items load,
 * unload and exchange commands with it. Load discards any existing player, builds a new one, loads
 * the movie path, sets a version variable and raises the activate handlers, and Unload reverses
 * this only for the movie currently loaded. Outgoing calls from RunFunction are joined into one
 * pipe-separated string and written to a Flash variable. Until the player reaches ready state 4
 * and a start delay has passed, those calls are queued instead. Incoming FSCommand events are
 * split on commas and handed to the current movie. CreateUserInterface must run before Load,
 * because the player code uses the panel without checking it for null.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Xml.Serialization;

using GartaFen.Attributes.Type;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;

using GartaFen.Core.Collections;

//Enables playback of flash movies (.swf)
namespace GartaFen.Media.Flash
{
    [Description("Enables playback of interactive flash movies where commands can be sent and received to and from the flash movie.")]
    [ProjectIconAttribute("flashmovies.gif", "flashmovies32.gif")]
    public class FlashMovies : BaseScriptCollection, IGroupCollection, IScriptCollection, IMedia, IUserInterface, IShowable, IPlaylistItem, IScriptObject, INeedsDisposing
    {
        #region Fields

        /// <summary>
        /// Replaced by a fresh instance on every successful Load. It is null when no movie is
        /// loaded or the player could not be created, and every use checks for that.
        /// </summary>
        protected AxShockwaveFlashObjects.AxShockwaveFlash _flash;
        /// <summary>
        /// Kept separately from the player so that a mode set before any movie exists is still
        /// applied by Load after the movie is loaded.
        /// </summary>
        private ScaleModes _scaleMode = ScaleModes.noScale;

        private Label _placeholder;
        private bool _disposed = false;
        private Panel _flashPanel;

        private FlashMovie _currentFlashMovie;
        /// <summary>
        /// Becomes true only in the delayed timer tick after the ready-state change, and
        /// DisposePlayer resets it. While it is false, RunFunction queues instead of sending.
        /// </summary>
        private bool _ready;
        private bool _flashEnabled;
        /// <summary>
        /// Holds fully formatted command strings in call order. It is flushed once when the player
        /// becomes ready and is emptied without sending whenever the player is disposed.
        /// </summary>
        private List<string> _commandQueue = new List<string>();
        /// <summary>
        /// Milliseconds between the player reporting ready state 4 and queued commands being sent.
        /// </summary>
        int _startDelay = 1000;

        private EventHandler _activateHandler;
        private EventHandler _deactivateHandler;
        #endregion

        #region IDisposable Members

        public virtual void Dispose()
        {
            // The flag makes repeated Dispose calls harmless. Disposing does not raise Deactivate,
            // unlike Unload.
            if (!_disposed)
            {
                _disposed = true;

                _currentFlashMovie = null;
                DisposePlayer();
                this._activateHandler = null;
                this._deactivateHandler = null;
            }
        }

        #endregion

        #region Properties

        [TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
        [System.ComponentModel.Category("Status"), System.ComponentModel.Description("If true, the Flash system has initialized correctly and a movie is loaded. If false, no movie is loaded, a compatible version of Flash is not installed (PDA - Flash 7, Desktop - any version 7 or above), or memory is too low to run it"), System.ComponentModel.Editor(typeof(GartaFen.EditorLib.CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool FlashEnabled
        {
            get
            {
                return _flashEnabled;
            }
        }


        [XmlAttribute, System.ComponentModel.Category("Settings"), System.ComponentModel.Description("Determines the scaling mode of the flash movie. i.e. how it is scaled to fit the flash player window")]
        public virtual ScaleModes ScaleMode
        {
            get { return _scaleMode; }
            set
            {
                // The value is stored even when no player exists. If setting it on a live player
                // fails, the stored value and the player can differ until the next Load.
                _scaleMode = value;

                if (_flash != null)
                {
                    // AxHost throws InvalidActiveXStateException when the underlying control is
                    // not yet in a usable state, so that case is ignored without logging.
                    try
                    {
                        _flash.ScaleMode = (int)value;
                    }
                    catch (AxHost.InvalidActiveXStateException)
                    {
                    }
                    catch (Exception ex)
                    {
                        Tracer.Error("Can't set scale mode of flash movie: {0}", ex.Message);
                    }
                }
            }
        }

        #endregion

        #region IUserInterface Members
        [System.ComponentModel.Browsable(false)]
        public Control UserInterface
        {
            get { return _flashPanel; }
        }

        internal FlashMovie CurrentMovie
        {
            get
            {
                return _currentFlashMovie;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public void CreateUserInterface()
        {
            // Only creates the container. The player itself is created later, inside this panel,
            // by each Load.
            _flashPanel = new Panel();
        }

        private void CreatePlayer()
        {
            // Also removes any placeholder label from an earlier failed attempt.
            _flashPanel.Controls.Clear();

            try
            {
                _flash = new AxShockwaveFlashObjects.AxShockwaveFlash();

                _flash.FSCommand += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(Flash_FSCommand);
                _flash.OnReadyStateChange += new AxShockwaveFlashObjects._IShockwaveFlashEvents_OnReadyStateChangeEventHandler(Flash_StateChange);

                _flash.Visible = true;
                _flashPanel.Controls.Add(_flash);
                _flash.Dock = DockStyle.Fill;

                // Hidden here so that nothing shows until Load makes the panel visible after
                // assigning the movie.
                _flashPanel.Visible = false;
                this._flashEnabled = true;
            }
            catch (Exception e)
            {
                Tracer.Error("Can't load Flash player, either it is not installed or memory is low");
                Tracer.Error("Flash: {0}", e.Message);

                if (_flash != null)
                {
                    _flash.Dispose();
                    _flash = null;
                }

                // When the ActiveX control cannot be created, a label with the error text is added
                // so the panel shows why nothing plays. FlashEnabled then reports false.
                if (_placeholder == null)
                {
                    _placeholder = new Label();
                    _placeholder.Text = "Couldn't load flash. " + e.Message;
                    _placeholder.Size = new System.Drawing.Size(200, 200);
                    _placeholder.BackColor = System.Drawing.Color.White;
                    _placeholder.ForeColor = System.Drawing.Color.Black;
                    _placeholder.Dock = DockStyle.Fill;
                    _flashPanel.Controls.Add(_placeholder);
                }

                this._flashEnabled = false;
            }
        }

        private void Flash_StateChange(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_OnReadyStateChangeEvent e)
        {
            // Only state 4 matters. The player reference is captured so the tick can tell whether
            // the player was replaced while the timer ran.
            if (e.newState == 4)
            {
                AxShockwaveFlashObjects.AxShockwaveFlash player = _flash;
                Timer t = new Timer();
                t.Interval = this._startDelay;
                t.Tick += delegate(object a, EventArgs c) {
                    // The timer is stopped and disposed before anything else, so each ready-state
                    // change produces at most one tick.
                    t.Enabled = false;
                    t.Dispose();
                    // A timer started for a player that has since been replaced or removed does nothing.
                    if (player == null || player != _flash)
                    {
                        return;
                    }
                    if (_commandQueue.Count > 0)
                    {
                        // Any command queued because we were not ready yet will be sent now!
                        foreach (string command in _commandQueue)
                        {
                            // Commands go out in the order they were queued. DoRunFunction skips
                            // any that fail and only logs them.
                            DoRunFunction(command);
                        }
                        Tracer.Information("Flash: Sent " + _commandQueue.Count + " queued commands.");
                        _commandQueue.Clear();
                    }
                    _ready = true;
                };

                // delay before media loads due to some slow moving flash movies
                t.Enabled = true;
            }

        }

        internal void DisposePlayer()
        {
            if (_flash != null)
            {
                // Only the FSCommand subscription is removed here. The ready-state timer instead
                // guards itself by comparing players.
                _flash.FSCommand -= new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(Flash_FSCommand);

                // Pending commands belong to the old player and are dropped. Clearing the ready
                // flag makes calls queue again until the next player becomes ready.
                _commandQueue.Clear();
                _ready = false;

                try
                {
                    // make sure the flash player has been detached from the current movie and stop any ongoing SWF
                    _flash.Stop();
                    _flash.Movie = "";
 
                    _flash.Visible = false;
                    _flashPanel.Controls.Remove(_flash);
                    
                    _flash.Dispose();
                    _flash = null;
                }
                catch (Exception)
                {
                    // If tearing down the player throws, the reference is still cleared so a new
                    // player can be created.
                    _flash = null;
                }
            }

            if (_flashPanel != null)
            {
                _flashPanel.Visible = false;
            }
        }

        #endregion

        #region Implementation of IShowable

        public event EventHandler Activate
        {
            // The Synchronized attribute locks on this instance, so concurrent add and remove
            // calls cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._activateHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._activateHandler -= value;
            }
        }

        public event EventHandler Deactivate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._deactivateHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._deactivateHandler -= value;
            }
        }

        [Browsable(false)]
        public void VisibilityStatusChanged(bool visible)
        {

        }

        [Description("Ensures this object is visible on the screen")]
        public void Show()
        {
            // Show and Hide only raise the events and change no player state. Whatever handles the
            // events decides what visibility means.
            if (_activateHandler != null)
            {
                _activateHandler(this, EventArgs.Empty);
            }
        }

        [Description("Hides this object from the screen")]
        public void Hide()
        {
            if (_deactivateHandler != null)
            {
                _deactivateHandler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region NotifyArrayList stuff

        [Browsable(false)]
        public override Type ItemType
        {
            get { return typeof(FlashMovie); }
        }

        [Browsable(false)]
        public Type GroupType
        {
            get { return typeof(FlashFolder); }
        }

        /// <summary>
        /// Renames the serialized list element, matching the name FlashFolder uses, so movies
        /// serialize the same way at the top level and inside folders.
        /// </summary>
        [XmlElement("FlashObjects")]
        [Browsable(false)]
        public override NotifyArrayList Items
        {
            get
            {
                return base.Items;
            }
            set
            {
                base.Items = value;
            }
        }

        #endregion

        #region RunFunction

        [Browsable(false)]
        public void RunFunction(string name, object[] parameters)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(name);

            // Null arguments are skipped rather than written as empty fields. For example, name
            // "go" with { 3, null, "x" } becomes "go|3|x", and { null, "a" } gives the same string
            // as { "a" }.
            foreach (object arg in parameters)
            {
                if (arg != null)
                {
                    sb.Append("|");
                    sb.Append(arg.ToString());
                }
            }

            // Before the player is ready, the finished string is stored and sent later by the
            // ready-state timer in the same form.
            if (!_ready)
            {
                Tracer.Information("Flash Queued: " + sb);
                _commandQueue.Add(sb.ToString());
                return;
            }

            DoRunFunction(sb.ToString());
        }

        private void DoRunFunction(string function)
        {
            // With no player the command is dropped silently, not queued. Delivery to the movie
            // happens by writing the whole string into the hpFunctionCallData variable.
            if (_flash != null)
            {
                try
                {
                    _flash.SetVariable("hpFunctionCallData", function);
                }
                catch (Exception e)
                {
                    GartaFen.Core.Tracer.Error(e.Message);
                }
            }
        }

        #endregion

        #region load and unload flash movie
        internal void Load(string moviePath, FlashMovie movie)
        {
            // Loading the movie that is already current does nothing except log a warning. The old
            // player is not torn down.
            if (_currentFlashMovie == movie)
            {
                Tracer.Warning("FlashMovie {0} is already loaded, .Load() action ignored. To reload use .Unload() then .Load()", movie.Name);
            }
            else
            {
                // Every load starts from a newly created player, so there is never leftover movie
                // state, event wiring or queued commands from the previous movie.
                DisposePlayer();
                CreatePlayer();
                _currentFlashMovie = movie;

                _flashPanel.Visible = true;
                if (_flash != null)
                {
                    try
                    {
                        // Just to reset the flash player back to the beginning in case it is already playing
                        _flash.Rewind();
                        // The scale mode is applied after the movie is loaded and uses the stored
                        // value. This is how a mode set before the player existed takes effect.
                        _flash.LoadMovie(0, moviePath);

                        _flash.Loop = false;
                        _flash.Menu = false;
                        _flash.ScaleMode = (int)_scaleMode;
                    }
                    catch (Exception e)
                    {
                        Tracer.Error(e.ToString());
                    }
                }

                // Activate is raised even when the player could not be created, in which case the
                // panel shows the placeholder label.
                if (_activateHandler != null)
                {
                    _activateHandler(this, EventArgs.Empty);
                }

                string easelVersion = TypeUtils.GetAssemblyVersion(Assembly.GetExecutingAssembly(), false);
                if (_flash != null)
                {
                    try
                    {
                        // Set directly on the player rather than through the queue, so it is
                        // written before the ready-state delay has passed.
                        _flash.SetVariable("hpMscapeVersion", easelVersion);
                    }
                    catch (Exception e)
                    {
                        Tracer.Error(e.ToString());
                    }
                }
            }
        }

        protected void Flash_FSCommand(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEvent e)
        {
            // Events that arrive when no movie is current, or after the player was released, are
            // ignored.
            if (_flash != null && this._currentFlashMovie != null)
            {
                string command = e.command;
                if (command == null)
                {
                    command = "";
                }

                // our function call has completed so ignore it
                if (command == "hpFunctionComplete")
                {
                    return;
                }

                // Arguments come as one comma-separated string, so "a,b,c" becomes three strings,
                // and a value that itself contains a comma is split too. A null argument string
                // becomes an empty array.
                string[] args = e.args != null ? e.args.Split(',') : null;

                if (args == null)
                {
                    args = new string[] { };
                    Tracer.VerboseDebug("Flash FSCommand: Parameters are null");
                }

                // Simple command version
                this._currentFlashMovie.OnFSCommand.Invoke(this._currentFlashMovie, new Object[] { command, args });
            }

            return;
        }

        internal void Unload(FlashMovie movie)
        {
            // A movie that is not current, or a null movie, leaves the player untouched and raises
            // no Deactivate event.
            if (movie != null && movie == _currentFlashMovie)
            {
                _currentFlashMovie = null;
                DisposePlayer();

                if (_deactivateHandler != null)
                {
                    _deactivateHandler(this, EventArgs.Empty);
                }
            }
        }

        #endregion
    }

    #region FlashFolder

    /// <summary>
    /// Uses the same item type, group type and XML element name as FlashMovies, so folders can hold
    /// movies and further folders, and they serialize the same way as the top-level collection.
    /// </summary>
    public class FlashFolder : Folder
    {
        [Browsable(false)]
        public override System.Type ItemType
        {
            get { return typeof(FlashMovie); }
        }

        [Browsable(false)]
        public override System.Type GroupType
        {
            get { return typeof(FlashFolder); }
        }

        [Browsable(false)]
        [XmlElement("FlashObjects")]
        public override NotifyArrayList Items
        {
            get
            {
                return base.Items;
            }
            set
            {
                base.Items = value;
            }
        }

    }
    #endregion
}
