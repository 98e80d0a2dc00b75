/*
 * A group of place objects that the editor can show, hide and recenter. Its items are serialized
 * under a PlaceObjects element, and its Enabled and Visible flags are written as attributes.
 * Visibility cascades down to nested groups and depends on ancestors: a group can only be shown
 * while every group between it and its owning Place is visible. The getter clears a true flag
 * whose ancestors are hidden. Changing either flag refreshes the script object, and the Commands
 * list offers Hide or Show to match the current state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using GartaFen.Core;
using GartaFen.Core.Collections;
using GartaFen.Core.Interfaces;
using GartaFen.Editor;
using GartaFen.EditorLib;
using GartaFen.Attributes;
using GartaFen.Attributes.Type;

namespace GartaFen.Location
{
    [EditorStatus(true, true)]
    [Description("Contains a collection of place objects")]
    public class MapGroup: Group, IEditorCommands
    {
        /// <summary>
        /// Enabled is only stored and refreshed here; it is not pushed down to child groups.
        /// </summary>
        bool _enabled = true;
        bool _visible = true;

        [Browsable(false)]
        public override Type GroupType
        {
            get
            {
                return typeof(MapGroup);
            }
        }

        [Browsable(false)]
        public override Type ItemType
        {
            get
            {
                return typeof(PlaceObject);
            }
        }

        [Browsable(false)]
        [XmlElement("PlaceObjects")]
        public override Core.Collections.NotifyArrayList Items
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

        [Editor(typeof(CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [XmlAttribute]
        [TypeConverter(typeof(EditorLib.BoolConverter))]
        [Category("Settings")]
        [Description("If false, the events of all place objects contained in this group will be disabled")]
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
                GartaFen.Core.EaselEvents.RefreshScriptObject(this);
            }
        }

        [Category("Settings")]
        [Editor(typeof(CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Determines if the place objects inside this group are currently drawn on the map")]
        [XmlAttribute]
        [TypeConverter(typeof(EditorLib.BoolConverter))]
        public bool Visible
        {
            get
            {
                // fix the visible flag if something has gone wrong
                if (_visible)
                {
                    // Assigning through the setter rather than the field also hides every nested
                    // group.
                    if (!AreParentsVisible())
                        Visible = false;
                }
                return _visible;
            }
            set
            {
                // Only a hidden group being shown checks its ancestors. Hiding a group, or setting
                // true on an already visible one, always goes through.
                if (!_visible)
                {
                    if (value && !AreParentsVisible())
                    {
                        Tracer.Information("Can't make this layer visible as the parents are invisible");
                        return;
                    }
                }

                // The field is set before the children are updated because each child's setter
                // checks its ancestors and must see this group as visible.
                _visible = value;
                SetChildrenVisibility(this, value);
                GartaFen.Core.EaselEvents.RefreshScriptObject(this);
            }
        }

        /// <summary>
        /// Sets the visibility of all child groups.
        /// </summary>
        /// <param name="group">group whose children are updated</param>
        /// <param name="visible">new visibility</param>
        private static void SetChildrenVisibility(MapGroup group, bool visible)
        {
            // Only nested MapGroup items carry a visibility flag; other place objects are left
            // alone.
            foreach( IScriptObject item in group.Items )
            {
                if ( item is MapGroup )
                {
                    MapGroup childGroup = (MapGroup)item;
                    childGroup.Visible = visible;
                    SetChildrenVisibility(childGroup, visible);
                }
            }
        }

        private bool AreParentsVisible()
        {
            // This walks up the Parent chain. Reaching a Place means every group on the way was
            // visible, a hidden MapGroup stops with false, and a chain that ends without a Place
            // also counts as not visible.
            for (IScriptCollection p = Parent; p != null; p = ((IScriptObject)p).Parent)
            {
                if ( p is Place)
                    return true;

                if (p is MapGroup )
                {
                    MapGroup mg = (MapGroup)p;
                    if ( mg.Visible == false )
                        return false; 
                }
            }

            return false;
        } 

        /// <summary>
        /// Owner place of this group.
        /// </summary>
        [Browsable(false)]
        public Place Place
        {
            get
            {
                // Returns the nearest Place ancestor, or null for a group not attached under one.
                for (IScriptCollection p = Parent; p != null; p = ((IScriptObject)p).Parent)
                {
                    if (p is Place)
                        return (Place)p;
                }
                return null;
            }
        }

        [Browsable(false)]
        public void Command_RecenterRegions(object sender, EventArgs e)
        {
            PlaceUtils.RecenterRegions(this);
        }

        [Browsable(false)]
        public CommandEntry[] Commands
        {
            get
            {
                List<CommandEntry> commands = new List<CommandEntry>();
                commands.Add(new CommandEntry("Recenter/Move Regions", new EventHandler(Command_RecenterRegions), "Moves all regions, pins, etc to a new position", "move.gif", this));
                // Recenter is always offered. Hide appears for a visible group, and Show only for
                // a hidden group whose ancestors are visible, so a group under a hidden parent
                // gets neither.
                if ( Visible )
                    commands.Add( new CommandEntry( "Hide Group", new EventHandler(Command_Hide), "Hides this group from the map display. Note that the objects are still active when hidden", "hide.gif", this ) );
                else if( AreParentsVisible() )
                    commands.Add( new CommandEntry( "Show Group", new EventHandler(Command_Show), "Shows this group on the map display", "show.gif", this ) );
                return commands.ToArray();
            }
        }

        void Command_Hide(object sender, EventArgs e)
        {
            Visible = false;
        }

        void Command_Show(object sender, EventArgs e)
        {
            Visible = true;
        }

        [Browsable(false)]
        public void DoubleClick()
        {
        }
    }
}
