using System;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Forms;

using GartaFen.Core;
using GartaFen.Core.Collections;
using GartaFen.Core.Utils;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Hardware;
using GartaFen.Editor;
using GartaFen.Transactions;
using GartaFen.Attributes.Type;


namespace GartaFen.Tools
{
    /// <summary>The tool that allows you to create a state machine - ie. a collection of states which when in each is capable of directing the activity of the script
    /// Each state is a ScriptObject taking the form of a class called by state machine
    /// </summary>
    [Description("Allows your script to incorporate a state machine")]
    [GartaFen.Attributes.Type.ProjectIcon("statemachine.png")]
    public class StateMachine : BaseScriptCollection, IGroupCollection, IScriptCollection, ITools, IScriptObject
    {
        private Mstate _currentState;
        private bool _changingState;

        private Handler _onChange;


        /// <summary>Creates the state machine and registers it with its states.</summary>
        public StateMachine()
        {
            // instantiate all Handlers
            Mstate.Player = this;

            // The handler is named "OnEnter" even though it is exposed as OnChange.
            _onChange = new Handler("OnEnter");
            _onChange.Description = "Raised when the state machine changes state";
            _onChange.Parameters = new Handler.Parameter[]
			{
				new Handler.Parameter("LastStateName",typeof(string),"Name of the state just left"),
                new Handler.Parameter("NextStateName", typeof(string),"Name of the state being entered"),
			};


        }

        /// <summary>What objects may be placed insode of this</summary>
        /// <remarks>This does NOT need to called by Mediascape script</remarks>
        [Browsable(false)]
        public override Type ItemType
        {
            get { return typeof(Mstate); }
        }

        /// <summary>What type of the group this collction may contain</summary>
        /// <remarks>This doesn't need to be called by Mediascape script</remarks>
        [Browsable(false)]
        public Type GroupType
        {
            get { return typeof(MstateFolder); }
        }

        /// <summary>The actual items stored in here </summary>
        [Browsable(false)]
        [XmlElement("MstateObjects")]
        public override NotifyArrayList Items
        {
            get { return base.Items; }
            set { base.Items = value; }
        }

        /// <summary>Name of the currenty active state in this state machine.</summary>
        [Description("Name of currently active state"), Category("Settings"), XmlIgnore]
        public string ActiveState
        {
            get
            {
                if (_currentState == null) return "";
                return _currentState.Name;
            }
        }

        /// <summary>Is true if the state machine is currently changing state</summary>
        [Browsable(false)]
        public bool ChangingState
        {
            get { return _changingState; }
            set { _changingState = value; }
        }

        /// <summary>Raised when the state machine changes state</summary>
        [BrowsableAttribute(false)]
        public Handler OnChange
        {
            get { return _onChange; }
            // Only the script code is copied, so the handler object, its name and its parameters
            // stay those built in the constructor.
            set { _onChange.Code = value.Code; }
        }

        /// <summary>Enter the specificed state</summary>
        [Description("Enter specified state")]
        public void Enter(Mstate state)
        {
            // A call made while a change is running, e.g. from an OnChange, OnLeave or OnEnter
            // handler, is dropped with a warning and not queued.
            if (_changingState)
            {
                Tracer.Warning("StateMachine is already in the process of changing state - no further state changes are possible for the moment"
                    );
                return;
            }

            // set a block so we can't change state again while changing
            _changingState = true;


            // A null state, or the state that is already current, changes nothing, but the block
            // is still set and cleared.
            if (state != null && _currentState != state)
            {
                Mstate lastState = _currentState;
                // The current state is switched before any handler runs, so handlers already see
                // the new ActiveState.
                _currentState = state;

                // Fire OnChange event
                string lastStateName = "";
                if (lastState != null)
                {
                    lastStateName = lastState.Name;
                }

                // Events fire in this order: OnChange on the machine, OnLeave on the old state,
                // then OnEnter on the new one; on the first change the last name is "".
                _onChange.Invoke(this, lastStateName, _currentState.Name);

                // Leave current state
                if (lastState != null)
                {
                    lastState.LeaveState(_currentState.Name);
                }

                // and enter new one
                _currentState.EnterState(lastStateName);

            }

            // clear block
            _changingState = false;
        }

    }

    /// <summary>Provides one of the states that the state machine may enter.</summary>
    [GartaFen.Attributes.Type.ProjectIcon("state.png")]
    [Description("Provides one of the states that the state machine may enter.")]
    public class Mstate : RenamableScriptObject
    {
        // Fields
        private static StateMachine _stateMachine;
        private bool _active;

        private Handler _onEnter;
        private Handler _onLeave;
        /// <summary>Creates a state and its OnEnter and OnLeave handlers</summary>
        public Mstate()
        {
            _onEnter = new Handler("OnEnter");
            _onEnter.Description = "Raised when the state machine enters this state";
            _onEnter.Parameters = new Handler.Parameter[]
			{
				new Handler.Parameter("LastStateName",typeof(string),"Name of the  state just left"),
			};
            _onLeave = new Handler("OnLeave");
            _onLeave.Description = "Raised when the state machine leaves this state";
            _onLeave.Parameters = new Handler.Parameter[]
			{
				new Handler.Parameter("NextStateName",typeof(string),"Name of the  state being entered"),
			};
        }


        // Properties
        /// <summary>Sets the state machine that the states belong to.</summary>
        /// <remarks>This does not need to be called by Mediascape script</remarks>
        static public StateMachine Player
        {
            set
            {
                // Every StateMachine constructor overwrites this: the machine built last, used only
                // for a state outside any machine.
                _stateMachine = value;
            }
        }

        /// <summary>Understands if state is active or not. Depreciated - use ActiveState property from StateMachine object</summary>
        [Category("Settings"), Description("true if this state is currently active."), XmlIgnore]
        public bool Active
        {
            get { return _active; }
        }

        #region Handlers

        /// <summary>Raised when the state machine enters this state</summary>
        [BrowsableAttribute(false)]
        public Handler OnEnter
        {
            get { return _onEnter; }
            set { _onEnter.Code = value.Code; }
        }

        /// <summary>Raised when the state machine leaves this state</summary>
        [BrowsableAttribute(false)]
        public Handler OnLeave
        {
            get { return _onLeave; }
            set { _onLeave.Code = value.Code; }
        }
        #endregion Handlers

        #region Functions
        /// <summary>Enter this state</summary>
        [Description("Enter this state")]
        public void Enter()
        {
            // The state's own machine is the nearest StateMachine above it; the machine built last
            // stands in for a state outside any machine (it throws if none has been built yet).
            StateMachine machine = _stateMachine;
            for (IScriptObject o = Parent; o != null; o = o.Parent)
                if (o is StateMachine) { machine = (StateMachine)o; break; }
            machine.Enter(this);

        }



        /// <summary>Enter this state. </summary>
        /// <remarks>This does NOT need to be called by Mediascape script</remarks>
        [BrowsableAttribute(false)]
        public void EnterState(string lastStateName)
        {
            // Active is set before OnEnter fires, so the handler sees this state as active.
            _active = true;

            // fire event
            _onEnter.Invoke(this, lastStateName);
        }

        /// <summary>Leave this state</summary>
        /// <remarks>This does NOT need to be called by Mediascape script</remarks>
        [BrowsableAttribute(false)]
        public void LeaveState(string nextStateName)
        {
            // Active is cleared before OnLeave fires, so the handler sees this state as inactive.
            _active = false;
            // fire event
            _onLeave.Invoke(this, nextStateName);
        }

        #endregion Functions
    }

    /// <summary>Holds a collection of state machine states</summary>
    [Description("Holds a collection of state machine states")]
    public class MstateFolder : Group
    {
        /// <summary>What kind of objects may be contained in this folder?</summary>
        public override Type ItemType
        {
            get { return typeof(Mstate); }
        }
        /// <summary>Inside we have a GrupType - a collection of groups. Normally null, but not in some specialized groups, say of Scenes</summary>
        [Browsable(false)]
        public override Type GroupType
        {
            get { return typeof(GartaFen.Core.Group); }
        }

        /// <summary>Needed to make sure we serialize this properly</summary>
        [Browsable(false)]
        [XmlElement("MstateObjects")]
        public override NotifyArrayList Items
        {
            get { return base.Items; }
            set { base.Items = value; }
        }
    }
}
