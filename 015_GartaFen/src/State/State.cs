/*
 * Defines the project's State section, named "State", whose items must be IState, are serialized
 * under a StateObjects XML element and are grouped into StateGroup objects.
 */
using System;
using System.ComponentModel;

using GartaFen.Attributes.Type;
using GartaFen.Core;
using GartaFen.Core.Interfaces;

namespace GartaFen.State
{
    /// <summary>
    /// The State section - all the different Easel scripts that deal with data, for example
    /// parameter movement, sensory data etc.
    /// </summary>
    [Description("Holds objects that hold the state of the mediascape")]
    [ProjectIcon("state.gif","state32.gif")]
    public class State : Section, IGroupCollection
    {
        public State() {
            _name = "State";
        }

        /// <summary>
        /// Passes straight through to the base list, giving it the XML element name StateObjects
        /// and hiding it from the property grid.
        /// </summary>
        [Browsable(false)]
        [System.Xml.Serialization.XmlElement("StateObjects")]
        public override Core.Collections.NotifyArrayList Items {
            get {
                return base.Items;
            }
            set {
                base.Items = value;
            }
        }

        [Browsable(false)]
        public override Type ItemType {
            get {
                return typeof(IState);
            }
        }


        [Browsable(false)]
        public Type GroupType {
            get {    
                return typeof(StateGroup);
            }
        }
    }
}
