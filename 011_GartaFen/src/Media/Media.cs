/*
 * Top-level project section named Media whose items must be IMedia objects. The items are
 * serialized under a MediaTypes element.
 */
using System;
using System.Xml.Serialization;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Attributes.Type;
using System.ComponentModel;

namespace GartaFen.Media
{
    [ProjectIconAttribute("media.gif", "media32.gif")]
    [Description("Holds all media objects and their players, e.g. audio, images, html, flash etc")]
    public class Media: Section
    {
        public Media()
        {
            // The section's name is fixed here instead of being passed in.
            _name = "Media";
        }

        [Browsable(false)]
        public override Type ItemType
        {
            get
            {
                return typeof(IMedia);
            }
        }

        [Browsable(false)]
        [XmlElement("MediaTypes")]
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
    }
}
