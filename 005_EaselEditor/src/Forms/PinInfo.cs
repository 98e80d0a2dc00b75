/*
 * Pairs a display text with a name, both changeable through properties; string conversion returns
 * the text, so wherever an instance is shown as a string the text appears while the name stays
 * reachable.
 */
namespace EaselEditor.Forms {
	using System.Windows.Forms;
	using EaselEditor.Code;
    using EaselEditor;
	using GartaFen.Core;
	using GartaFen.Core.Interfaces;
	using static GartaFen.Core.Mediascape;

    public class PinInfo
    {
        string text;
        string name;

       public override string ToString()
        {
        	return text;
        }

       public PinInfo(string text, string name)
        {
            this.text = text;
            this.name = name;
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
