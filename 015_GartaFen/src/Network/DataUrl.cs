using System.Collections;
using System.Drawing.Design;
using System.Windows.Forms;

using GartaFen.Core;
using GartaFen.Core.Utils;
using GartaFen.State;
using System.Xml.Serialization;
using System.Xml;
using GartaFen.Core.Collections;



namespace GartaFen.Network
{
    /// <summary>
    /// Reply data from a form-encoded response, kept both as a name-value table and as a flat XML
    /// document.
    /// </summary>
    internal class DataUrl : InData
    {
        private Hashtable _uData;

        /// <summary>
        /// Parse the name value pairs into the items array.
        /// no attempt is made to make advanced serialisation structures.
        /// </summary>
        /// <param name="sResponse"></param>
        public DataUrl(string sResponse)
            : base()
        {           
            //save what we got
            _sResponse = sResponse;
            // The XML is built even for an empty response, so _xData always holds a declaration
            // and an empty form element.
            _format = ReceiveFormat.FormData;

            _xData = new XmlDocument();

            //add XML declaration
            XmlNode declaration = _xData.CreateXmlDeclaration("1.0", "UTF-8", null);
            _xData.AppendChild(declaration);

            XmlNode outerNode = _xData.CreateElement("form");
            _xData.AppendChild(outerNode);

            if (_sResponse == "")
            {
                // An empty table keeps FindTextNamed and the ConvertDataTo methods working,
                // returning nothing, instead of failing on a null table.
                _uData = new Hashtable();
                return;
            }

            //sort the response into the hashtable int ValueName:Value pairs
            _uData = NetUtils.queryStringToHashtable(_sResponse);
            convertUrlToXml(outerNode);
        }

        //many HTML forms return simple lists of name:value pairs, so run through our hashtable and make form elements
        private void convertUrlToXml(XmlNode outerNode)
        {
            XmlNode node;

            foreach(DictionaryEntry de in _uData)
            {
                // Each key becomes an element name, encoded so that a key that is not a valid XML
                // name still gives a valid element.
                node = _xData.CreateElement(XmlConvert.EncodeLocalName(de.Key.ToString()));
                node.AppendChild(_xData.CreateTextNode(de.Value.ToString()));
                outerNode.AppendChild(node);
            }
        }

        public override string FindTextNamed(string name)
        {
            if(_uData.ContainsKey(name))
            {
                return _uData[name].ToString();
            }
            else
            {
                // A missing field gives an empty string rather than null.
                return "";
            }
        }

        public override bool ConvertDataTo(StateGroup group)
        {
            SloppyParseFormData(group.Items);
           
            return true;
        }

        public override bool ConvertDataTo(StateList list)
        {
            SloppyParseFormData(list.Items);
            return true;
        }

        /// <summary>
        /// Every pair is matched against the target items by name, with no nesting; the result of
        /// each match is ignored and true is always returned.
        /// </summary>
        private void SloppyParseFormData(NotifyArrayList items)
        {
            foreach(DictionaryEntry de in _uData)
            {
                MatchVariables(de.Key.ToString(), de.Value.ToString(), items, false);
            }

        }
    }
}
