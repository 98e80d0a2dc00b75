/*
 * Holds two strings, a script object and an action, which XmlSerializer writes as attributes of
 * the element rather than as child elements; both are null until set.
 */
using System;
using GartaFen.Attributes;
using GartaFen.Attributes.Type;
using System.Xml.Serialization;

namespace GartaFen.Tools
{
    [ScriptTerm]
    public class LoggedEvent
    {
        private String _scriptObject;
        private String _action;

        [XmlAttribute]
        public String ScriptObject
        {
            get { return _scriptObject; }
            set { _scriptObject = value; }
        }
        [XmlAttribute]
        public String Action
        {
            get { return _action; }
            set { _action = value; }
        }
    }

}
