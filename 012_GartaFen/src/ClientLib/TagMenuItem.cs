/*
 * A menu item that carries an arbitrary object in Tag alongside its text. The object is set either
 * through the two-argument constructor or later through the property.
 */
using System.Windows.Forms;

namespace GartaFen.ClientLib
{
    public class TagMenuItem : MenuItem
    {
        public TagMenuItem(string text)
        {
            this.Text = text;
        }
        public TagMenuItem(string text, object tag)
        {
            this.Text = text;
            this._tag = tag;
        }
        #region Data Members

        private object _tag;
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        #endregion

    }
}
