/*
 * Immutable result handed to OnRequestFinished handlers: a success flag, the content type, and one
 * string that holds the response text, the saved file path or the failure message, depending on
 * the outcome.
 */
namespace GartaFen.Network
{
    public class XmlFinishedEventArgs
    {
        readonly bool _success;
        readonly string _XML;
        readonly string _contentType;

        public XmlFinishedEventArgs(string XML, bool success, string contentType)
        {
            _XML = XML;
            _success = success;
            _contentType = contentType;
        }

        public bool success
        {
            get { return _success; }
        }

        public string result
        {
            get { return _XML; }
        }

        public string ContentType
        {
            get { return _contentType; }
        }
    }
}
