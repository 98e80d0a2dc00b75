/*
 * Turns a downloaded response into values that script state can use. InData keeps the raw text and
 * a parsed XmlDocument. It offers XPath lookups that convert text to numbers and booleans, plus
 * shared helpers that flatten nested StateGroup and StateList objects and assign a string to the
 * first variable whose name matches. DataXml parses the response once in its constructor. Name
 * lookups and ConvertDataTo then walk the whole document with SloppyParseXml, which tries element
 * names, inner text and name/value attribute pairs against the target variables and descends into
 * containers with matching names. Lookup failures are logged or swallowed and come back as empty
 * text, 0, false or a false return.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using GartaFen.Core;
using GartaFen.Core.Collections;
using GartaFen.Core.Hardware;
using GartaFen.Core.Interfaces;
using GartaFen.State;

namespace GartaFen.Network
{
    public class InData
    {
        /// <summary>
        /// Raw response text as received; GetResponseAsString returns it unchanged, and DataXml
        /// treats an empty string as nothing downloaded rather than as a parse failure.
        /// </summary>
        protected string _sResponse = "";
        /// <summary>
        /// Parsed form of _sResponse. It stays an empty document when the text is empty or
        /// malformed, and FindTextByPath may replace it with a namespace-free copy, so later calls
        /// see the replacement.
        /// </summary>
        protected XmlDocument _xData;
        /// <summary>
        /// Format of the parsed data; starts as unknown and DataXml sets it to xml.
        /// </summary>
        protected ReceiveFormat _format = ReceiveFormat.unknown;

        #region data to property functions
        [System.ComponentModel.Description("Returns the first value with the given name as text.  Returns an empty string if it can't find one.")]
        public virtual string FindTextNamed(string name)
        {
            // Base default: with no parsed data to search, every name misses. FindNumberNamed and
            // FindTrueFalseNamed call this method, so an override changes them too.
            return "";
        }

        [System.ComponentModel.Description("Returns the first value with the given name and converts it to a number. Returns zero if no matching value can be found or the value is not a number.")]
        public double FindNumberNamed(string name)
        {
            // Double.Parse uses the invariant culture, so a decimal point parses the same on
            // every locale.
            double num = 0;
            // A missing name yields an empty string, which throws and falls back to 0; text such
            // as 'abc' does the same. The default number style accepts an exponent, so '1e3' gives
            // 1000.
            try
            {
                num = Double.Parse(FindTextNamed(name), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return num;
            }

            return num;
        }

        [System.ComponentModel.Description("Returns the first value with the given name and converts it to a TrueFalse. Returns false if no matching value can be found or the value is not a TrueFalse.")]
        public bool FindTrueFalseNamed(String name)
        {
            bool btf = false;
            // bool.Parse accepts only 'true' or 'false' in any letter case, with surrounding
            // spaces; '1', 'yes' or an empty string throw, and the method returns false.
            try
            {
                btf = bool.Parse(FindTextNamed(name));
            }
            catch (Exception)
            {
                return btf;
            }

            return btf;
        }

        [System.ComponentModel.Description("Converts the data into a StateGroup, filling in all the values that can be matched by name. It will ignore values that cannot be matched. Returns false if there is an error, otherwise true.")]
        public virtual bool ConvertDataTo(StateGroup group)
        {
            // Base default reports failure without touching the group; DataXml overrides it.
            return false;
        }

        [System.ComponentModel.Description("Converts the data into a StateList. The StateList will be cleared, then repopulated using all values that can be matched by name. Values that cannot be matched will be ignored. Returns false if there is an error, otherwise true.")]
        public virtual bool ConvertDataTo(StateList list)
        {
            // Base default reports failure and leaves the list untouched, so the clearing
            // described above only happens in an override such as DataXml's.
            return false;
        }

        [System.ComponentModel.Description("Changes the given media object - Audio, Image, FlashMovie, Video etc - to use the downloaded data as the media file to play. Ensure that the type of the downloaded file matches that expected by the media object. Returns false if there is an error, otherwise true.")]
        public virtual bool SaveDataTo(BaseScriptObject media)
        {
            // Returns false unless a subclass overrides it; DataXml does not.
            return false;
        }
        #endregion

        #region Accessors
        [System.ComponentModel.Description("Returns the text that matches the given XPath expression. An empty string will be returned if no match is found.")]
        public string FindTextByPath(String path)
        {
            try
            {
                // Needs a loaded document: when _xData is null or has no root, dereferencing it
                // throws, and the catch below returns an empty string.
                XmlNode xRoot = _xData.DocumentElement;

                // XPath names without a prefix only match elements in no namespace, so a root
                // carrying a namespace is reloaded without it before the search; the stripped copy
                // replaces _xData for later calls.
                if (xRoot.NamespaceURI != "")
                {
                    _xData = stripDocumentNamespace(_xData);
                    xRoot = _xData.DocumentElement;
                }

                // The path is evaluated with the root element as context, so a relative path like
                // 'item/title' starts below the root, while a path starting with '/' is still
                // resolved from the document.
                XmlNode xFound = xRoot.SelectSingleNode(path);

                // No match gives an empty string; otherwise the node's text content is returned,
                // with InnerXml and an empty string only as further fallbacks.
                if (xFound == null)
                    return "";
                else if (xFound.InnerText != null)
                    return xFound.InnerText;
                else if (xFound.InnerXml != null)
                    return xFound.InnerXml;
                else
                    return "";
            }
            catch (Exception e)
            {
                // Malformed XPath and missing documents both land here and are logged with the
                // path, so callers see an empty string rather than an exception.
                Tracer.Error("Failed to find path: '" + path + "' in xml. " + e);
                return "";
            }
        }

        [System.ComponentModel.Description("Returns the number that matches the given XPath expression. 0 will be returned if no match is found or the match is not a number.")]
        public double FindNumberByPath(String path)
        {
            double num = 0;
            // Same fallback as FindNumberNamed: no match or non-numeric text gives 0, and the
            // invariant culture makes '3.5' parse as three and a half on every locale.
            try
            {
                num = Double.Parse(FindTextByPath(path), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return num;
            }

            return num;
        }

        [System.ComponentModel.Description("Returns the TrueFalse that matches the given XPath expression. False will be returned if no match is found or the match is not a TrueFalse.")]
        public bool FindTrueFalseByPath(String path)
        {
            bool btf = false;
            // Only 'true' or 'false' text, in any case, converts; anything else, including a
            // missing node, returns false.
            try
            {
                btf = bool.Parse(FindTextByPath(path));
            }
            catch (Exception)
            {
                return btf;
            }

            return btf;
        }

        [System.ComponentModel.Description("Returns the downloaded data as text.")]
        public String GetResponseAsString()
        {
            return _sResponse;
        }
        #endregion

        #region helper functions
        // sets the value of the named variable in the list, searcing recursively and crossing into StateGroups
        protected void MatchVariables(String name, String value, NotifyArrayList items, bool ignoreNamespaces)
        {
            // Names are compared in lower case on both sides, so 'Temp' in the data matches a
            // variable named 'TEMP'.
            name = name.ToLower();
            String truncatedname = "";
            // With namespaces ignored, the part after the first colon becomes a second candidate:
            // 'geo:lat' is tried as 'geo:lat' and then as 'lat'. A name without a colon leaves
            // truncatedname empty, which disables that second test.
            if (ignoreNamespaces && name.IndexOf(':') != -1)
            {
                truncatedname = name.Substring(name.IndexOf(':') + 1);
            }

            // Flattens nested StateGroup and StateList contents so that a variable at any depth
            // can match; the loop then walks them in that order.
            IState[] states = findAllObjects(items);
            foreach (IState ss in states)
            {
                String foundName = "";
                // if it matches, fill it
                if (name == ((IScriptObject)ss).Name.ToLower())
                    foundName = name;
                else if (truncatedname != "" && truncatedname == ((IScriptObject)ss).Name.ToLower())
                    foundName = truncatedname;

                // Only Text, Number and TrueFalse variables are assigned, and the break stops
                // after the first one set. When two variables share a name, only the first in
                // flattened order receives the value. A matching name of another type is passed
                // over and the search continues.
                if (foundName != "")
                {
                    if (ss is Text)
                    {
                        ((Text)ss).Value = value;
                        break;
                    }
                    else if (ss is Number)
                    {
                        double d = 0;
                        // Text that does not parse as an invariant-culture number still assigns 0
                        // rather than leaving the old value.
                        try { d = double.Parse(value, CultureInfo.InvariantCulture); }
                        catch (Exception) { }
                        ((Number)ss).Value = d;
                        break;
                    }
                    else if (ss is TrueFalse)
                    {
                        bool b = false;
                        // Unparseable text likewise assigns false, overwriting any earlier value.
                        try { b = bool.Parse(value); }
                        catch (Exception) { }
                        ((TrueFalse)ss).Value = b;
                        break;
                    }
                }
            } // end foreach
        }

        // returns all state objects and state objects in a state group and statelist, found recursively in the given list array
        protected IState[] findAllObjects(NotifyArrayList items)
        {
            // Plain variables are collected directly, and the contents of each StateGroup or
            // StateList are collected by recursing, keeping the order of items.
            List<IState> statesscripted = new List<IState>();
            foreach (IState istate in items)
            {
                if (istate is BaseVariable)
                {
                    // we have a match
                    statesscripted.Add(istate);
                }
                else if (istate is StateGroup)
                {
                    // possible stategroup with matching variable, recurse through
                    statesscripted.AddRange(findAllObjects(((StateGroup)istate).Items));
                }

                if (istate is StateList)
                {
                    // possible statelist with matching variable, recurse through, but mark the index for the list values.
                    StateList sl = (StateList)istate;
                    // Each row index from 0 to Length-1 is selected in turn and the list's Items
                    // are collected once per row. Afterwards Index is left at Length-1, or
                    // unchanged when the list is empty.
                    for (int i = 0; i < sl.Length; i++)
                    {
                        sl.Index = i;
                        statesscripted.AddRange(findAllObjects(sl.Items));
                    }
                }
            }

            return statesscripted.ToArray();
        }

        // looks for a stategroup or static state list that has the given name.
        protected IState findContainerCalled(String name, NotifyArrayList items)
        {
            // Only the direct members of items are checked, and the comparison is case sensitive,
            // unlike the lower-cased match in MatchVariables.
            foreach (IState istate in items)
            {
                if ((istate is StateGroup || istate is StateList) && name == ((IScriptObject)istate).Name)
                {
                    return istate;
                }
            }
            return null;
        }

        private XmlDocument stripDocumentNamespace(XmlDocument oldDom)
        {

            // A root without a namespace is returned as is. Otherwise the root's xmlns is blanked
            // and the document is rebuilt from its text into a new XmlDocument, which the caller
            // must swap in; oldDom's root keeps the blanked attribute.
            if (oldDom.DocumentElement.NamespaceURI.Length > 0)
            {

                // Inefficient but works.
                oldDom.DocumentElement.SetAttribute("xmlns", "");
                XmlDocument newDom = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the text are not
                // fetched during the reload.
                newDom.XmlResolver = null;
                newDom.LoadXml(oldDom.OuterXml);
                return newDom;
            }
            return oldDom;
        }
        #endregion
    }

    class DataXml : InData
    {
        /// <summary>
        /// Keeps the raw text and parses it at once; the document is created before the empty
        /// check, so _xData is never null for a DataXml.
        /// </summary>
        public DataXml(String sResponse)
        {
            this._sResponse = sResponse;
            this._format = ReceiveFormat.xml;
            this._xData = new XmlDocument();
            this._xData.XmlResolver = null;

            // An empty response leaves an empty document with no root; ConvertDataTo treats that
            // case as success with nothing filled.
            if (_sResponse == "") { return; }

            try
            {
                // Malformed text is logged with the full response and leaves _xData without a
                // root, which ConvertDataTo reports as false and the lookups walk as an empty
                // document.
                this._xData.LoadXml(_sResponse);
            }
            catch (Exception e)
            {
                Tracer.Error("XML Parse error: '" + _sResponse + "'\n" + e);
            }
        }

        #region Helper Functions
        // matches all possible variables from the xml to the given list of IState
        private void SloppyParseXml(XmlNodeList nodeList, NotifyArrayList items)
        {
            // Walks nodes depth first and offers each element's data to the variables in items.
            // For example, with a Number named 'lat' in items, '<point><lat>5</lat></point>' first
            // tries 'point' with text '5' and finds no container called point. It then recurses
            // into the children, where 'lat' receives 5.
            foreach (object o in nodeList)
            {
                // Text, comment and declaration nodes are not elements and are skipped.
                XmlElement xNode = o as XmlElement;

                if (xNode != null)
                {
                    // case: <variable>data</variable>
                    if (!xNode.IsEmpty)
                    {
                        // InnerText joins the text of all descendants, so
                        // '<pos><x>1</x><y>2</y></pos>' offers '12' to a variable named 'pos'.
                        MatchVariables(xNode.Name, xNode.InnerText, items, true);
                    }

                    String name = "";
                    String value = "";
                    IState container = null;

                    // A StateGroup or StateList with exactly this element name (case sensitive)
                    // takes the element's children, which are matched against the container's own
                    // items instead of the outer list.
                    container = findContainerCalled(xNode.Name, items);
                    if (container != null)
                    {
                        if (container is StateGroup)
                        {
                            SloppyParseXml(xNode.ChildNodes, ((StateGroup)container).Items);
                        }
                        if (container is StateList)
                        {
                            StateList list = (StateList)container;
                            // Each element named like the list calls Add before its children are
                            // parsed, so three repeated elements call Add three times.
                            list.Add();
                            SloppyParseXml(xNode.ChildNodes, list.Items);
                        }
                    }

                    // name and value collect across the attribute loop, so attribute order does
                    // not matter for a pair. With '<var name="lat" value="5"/>', the first pass
                    // has only the name and tries a variable called 'name' with 'lat'; the second
                    // pass has both and sets 'lat' to 5.
                    foreach (XmlAttribute attr in xNode.Attributes)
                    {
                        if (attr.Name.ToLower() == "name") name = attr.Value;
                        if (attr.Name.ToLower() == "value") value = attr.Value;

                        // case: <variable name="variableName" value="data"/> or 
                        // <container name="stategroupname"><variable name="variableName" value="data"/></container>
                        if (name != "" && value != "")
                        {
                            // Once both are known, this also runs for every remaining attribute,
                            // repeating the same assignment.
                            MatchVariables(name.ToLower(), value, items, true);
                        }
                        else
                        {
                            // case: <variableName name="stategroupname">data</variableName> or
                            // <container name="stategroupname"><variable name="nameddata">data</variable></container>
                            if (name != "" && !xNode.IsEmpty)
                            {
                                // A name attribute on an element with content names the variable,
                                // so '<item name="lat">5</item>' sets 'lat' to 5.
                                MatchVariables(name, xNode.InnerText, items, true);
                            }

                            // <container name="stategroupname"> <variableName foo="bar">data</variableName></container>
                            if (container != null)
                            {
                                if (container is StateGroup)
                                {
                                    MatchVariables(attr.Name, attr.Value, ((StateGroup)container).Items, true);
                                }
                                if (container is StateList)
                                {
                                    MatchVariables(attr.Name, attr.Value, ((StateList)container).Items, true);
                                }
                            }
                            else
                            {
                                // <variableName foo="bar">data</variableName>
                                MatchVariables(attr.Name, attr.Value, items, true);
                            }
                        }
                    }

                    // only call on child nodes if we have nothing to match.
                    if (container == null && xNode.ChildNodes.Count != 0)
                    {
                        SloppyParseXml(xNode.ChildNodes, items);
                    }

                }
            }
        }

        #endregion

        #region data to property functions
        public override string FindTextNamed(string name)
        {
            // Searches with a throwaway list holding one Text variable named as requested, so the
            // whole document is matched against just that name and the Text holds whatever was
            // assigned.
            NotifyArrayList items = new NotifyArrayList();
            Text text = new Text();
            text.Name = name;
            items.Add(text);

            SloppyParseXml(this._xData.ChildNodes, items);
            return text.Value;
        }

        public override bool ConvertDataTo(StateGroup group)
        {
            // False only when there was text that failed to parse; an empty response returns true
            // with nothing filled.
            if (_sResponse != "" && this._xData.DocumentElement == null) return false;
            NotifyArrayList items = new NotifyArrayList();
            items.Add(group);

            SloppyParseXml(this._xData.ChildNodes, items);

            // Missing matches are ignored, not reported.
            return true;
        }

        public override bool ConvertDataTo(StateList list)
        {
            if (_sResponse != "" && this._xData.DocumentElement == null) return false;
            // Clearing first means the rows afterwards come only from elements in this response,
            // one Add per matching element.
            list.Clear();
            NotifyArrayList items = new NotifyArrayList();
            items.Add(list);

            SloppyParseXml(this._xData.ChildNodes, items);

            return true;
        }
        #endregion
    }
}
