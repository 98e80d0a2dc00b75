/*
 * Abstract Windows Forms control that HTML displays subclass to show, refresh and zoom pages.
 */
using System.Windows.Forms;

namespace GartaFen.Media.Html
{
    abstract public class HtmlDisplayControlClass : Control
    {
        public abstract int zoomLevel { get; set; }

        public abstract void DisplayPage(string filename);

        public abstract void RefreshPage();
    }
}
