using System.ComponentModel;
using GartaFen.Core;

namespace GartaFen.Device
{
    /// <summary>
    /// A base station the mediascape knows: an item of WiFiBaseStations.
    /// </summary>
    [Description("A WiFi base station or WiFi-enabled device")]
    [Attributes.Type.ProjectIconAttribute("wiFi.gif")]
    public class WiFiBaseStation : RenamableScriptObject
    {
    }
}
