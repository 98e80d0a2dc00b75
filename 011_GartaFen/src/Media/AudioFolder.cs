/*
 * A project-tree folder whose items are Audio objects. It keeps the base group type and serializes
 * its items under an AudioObjects element, the same element name that the Audios collection uses.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using GartaFen.Core.Collections;
using GartaFen.Core;
using System.Drawing.Design;

namespace GartaFen.Media
{
    [Description("Contains a collection of audios")]
    public class AudioFolder:Folder
    {
        [Browsable(false)]
        public override Type ItemType
        {
            get{ return typeof(Audio);}
        }

        [Browsable(false)]
        public override Type GroupType
        {
            get
            {
                return base.GroupType;
            }
        }

        [XmlElement("AudioObjects")]
        [Browsable(false)]
        public override NotifyArrayList Items
        {
            get{return base.Items;}
            set{base.Items=value;}
        }
    }
}
