/*
 * Defines the shapes that XML serialization maps a language-pack config onto. A MscapeLanguages
 * holds a list of entries, and each Language pairs a culture with a download page. CultureType and
 * URLType each carry their single value as an XML attribute rather than as element text.
 */
using System;
using System.Collections;

namespace GartaFen.Core
{
    #region Data Type Serialization Classes

    /// <summary>
    /// The Mscape Languages config
    /// </summary>
    [Attributes.Type.ScriptTerm()]
    public class MscapeLanguages
    {

        private ArrayList _langpacks;

        /// <summary>
        /// Each list entry is written as its own "LanguagePacks" element directly under the parent,
        /// with no wrapping array element. The list is null until it is set or deserialized.
        /// </summary>
        [System.Xml.Serialization.XmlElement("LanguagePacks")]
        public ArrayList Items
        {
            get { return _langpacks; }
            set { _langpacks = value; }
        }

    }

    [Attributes.Type.ScriptTerm()]
    public class Language
    {

        private URLType _downloadpage;
        private CultureType _culture;

        [System.Xml.Serialization.XmlElement("Culture")]
        public CultureType Culture
        {
            get { return _culture; }
            set { _culture = value; }
        }

        public URLType DownloadPage
        {
            get { return _downloadpage; }
            set { _downloadpage = value; }
        }

    }
    #endregion
}

/// <summary>
/// Declared outside the GartaFen.Core namespace, so this type and URLType sit in the global
/// namespace.
/// </summary>
public class CultureType
{
    private string _name;

    [System.Xml.Serialization.XmlAttribute]
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }
}
public class URLType
{
    private string _url;

    /// <summary>
    /// The parameterless constructor lets XmlSerializer create instances while reading.
    /// </summary>
    public URLType() { }
    public URLType(string url) { _url = url; }

    [System.Xml.Serialization.XmlAttribute]
    public string Url
    {
        get { return _url; }
        set { _url = value; }
    }
}
