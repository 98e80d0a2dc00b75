using System;
using System.ComponentModel;

using GartaFen.Attributes.Type;
using GartaFen.Core;
using GartaFen.Core.Interfaces;

namespace GartaFen.Tools
{
    /// <summary>
    /// The Tools section: the objects that help a mediascape work, e.g. HTTP, timers, state
    /// machines, logger, word lists, the device and the buttons.
    /// </summary>
    [Description("Holds the tools the mediascape uses")]
    [ProjectIcon("folder.gif", "folder32.gif")]
    public class Tools : Section
    {
        public Tools() {
            _name = "Tools";
        }

        [Browsable(false)]
        public override Type ItemType {
            get {
                return typeof(ITools);
            }
        }
    }
}
