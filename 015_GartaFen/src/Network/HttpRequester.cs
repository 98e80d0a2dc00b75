/*
 * Lets script send GET, DELETE, POST and PUT requests and hear back through two script handlers,
 * OnResponse and OnResponseFailed. The Post and Put methods turn a state collection into text in
 * the chosen format, encode the text as UTF-8 bytes and pass it to initiateRequest, which builds
 * an HttpRequestObject and keeps it in _currentRequests while it runs. When a request finishes,
 * newRequest_OnRequestFinished takes it out of that list, sets _lastRequestSucceeded and calls one
 * of the two handlers. RequestPending and CancelPending both work on that same list, so a request
 * must be added to it before it starts and removed from it when it ends.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Data;
using System.Xml.Serialization;

using GartaFen.Core;
using GartaFen.Core.Utils;
using GartaFen.Core.Interfaces;
using GartaFen.Attributes.Type;
using GartaFen.State;


namespace GartaFen.Network
{
    [ProjectIcon("server_go.png")]
    public class HttpRequester :
        RenamableScriptObject,
        IHttp,
        INeedsAdditionalTypes
    {
    #region Private Members

        private Handler _onResponse;
        private Handler _onResponseFailed;

        /// <summary>
        /// Changes only when a request finishes or fails to start, so it reflects the most recent
        /// outcome, not the most recent call.
        /// </summary>
        private bool _lastRequestSucceeded = false;

        /// <summary>
        /// Held in milliseconds while the Timeout property works in seconds, so this default reads
        /// back as 120.
        /// </summary>
        private double _timeout = 120000;


        /// <summary>
        /// Requests that have started and not yet finished, failed to start or been cancelled;
        /// RequestPending is true while this list is not empty.
        /// </summary>
        private List<HttpRequestObject> _currentRequests = new List<HttpRequestObject>();

    #endregion

    #region ScriptObject Events

        public HttpRequester()
        {
            _onResponse = new Handler("OnResponse");
            _onResponse.Description =
                "Triggered when the response to this request is received from the server. \r\n" +
                "Use the IncomingData parameter to access the data";

            // The parameter name given here is the name script uses to reach the response data.
            _onResponse.Parameters = new Handler.Parameter[] {
                new Handler.Parameter("IncomingData", typeof(GartaFen.Network.InData), "The data")
            };

            _onResponseFailed = new Handler("OnResponseFailed");
            _onResponseFailed.Description =
                "Triggered when this request fails. \r\n" +
                "Use the Reason parameter to find out why";

            _onResponseFailed.Parameters = new Handler.Parameter[] {
                new Handler.Parameter("Reason", typeof(string), "Reason for the failure")
            };
        }

    #endregion

    #region Web Methods


        [Description("Does a HTTP GET on the specified URL.")]
        public void Get(string url)
        {
            // A null payload makes initiateRequest log the GET without a byte count.
            initiateRequest(null, url, SendFormat.Unknown, "GET"); 
        }

        [Description("Does a HTTP DELETE on the specified URL.")]
        public void Delete(string url)
        {
            initiateRequest(null, url, SendFormat.Unknown, "DELETE");
        }

        [Description("Does a HTTP POST on the specified URL, with this payload, encoded using this format.")]
        public void PostStateGroup(string url, StateGroup payload, SendFormat sendFormat)
        {
            PostReal(url, payload, sendFormat, false);
        }

        [Description("Does a HTTP POST on the specified URL, with this payload, encoded using this format.")]
        public void PostStateList(string url, StateList payload, SendFormat sendFormat)
        {
            PostReal(url, payload, sendFormat, false);
        }

        [Description("Does a HTTP POST on the specified URL, with this exact payload.")]
        public void PostText(string url, string payload)
        {
            // The text is sent exactly as given, and the request is still marked as form data.
            PostRealText(url, payload, SendFormat.FormData, false);
        }



        //put also supported
        [Description("Does a HTTP PUT on the specified URL, with this payload, encoded using this format.")]
        public void PutStateGroup(string url, StateGroup payload, SendFormat sendFormat)
        {
            PostReal(url, payload, sendFormat, true);
        }



        [Description("Does a HTTP PUT on the specified URL, with this payload, encoded using this format.")]
        public void PutStateList(string url, StateList payload, SendFormat sendFormat)
        {
            PostReal(url, payload, sendFormat, true);
        }

        [Description("Does a HTTP PUT on the specified URL, with this exact payload.")]
        public void PutText(string url, string payload)
        {
           PostRealText(url, payload, SendFormat.FormData, true);
        }



        [Description("Cancels all currently pending requests. Neither onResponse or onResponseFailed will be called.")]
        public void CancelPending()
        {
            // Unsubscribing after Abort means no handler runs for these requests, even if an abort
            // raises a finish event later. Removing a fresh delegate works because delegates
            // compare equal when their target and method match.
            foreach (HttpRequestObject request in _currentRequests)
            {
                request.Abort();
                request.OnRequestFinished -=
                    new HttpRequestObject.RequestFinishedEventHandler(
                        newRequest_OnRequestFinished);                
            }

            _currentRequests.Clear();
        }




        private void PostReal(string url, RenamableScriptCollection payload, SendFormat format, Boolean put)
        {
            string payloadString = "";

            // The result depends on the format: json, xml and FormData each have their own
            // serializer, and every other value, Unknown included, falls back to XML.
            switch (format)
            {
                case SendFormat.json:

                    payloadString = HTTP.SerializeToJson(payload);
                    break;


                case SendFormat.xml:

                    payloadString = HTTP.SerializeToXml(payload);
                    break;

                case SendFormat.FormData:

                    payloadString = HTTP.SerialiseToFormData(payload);
                    break;

                default:
                    payloadString = HTTP.SerializeToXml(payload);
                    break;
            }

            PostRealText(url, payloadString, format, put);
        }

        private void PostRealText(string url, string payloadString, SendFormat format, bool put)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            // The bytes carry no byte order mark, so the body starts straight away with the
            // payload text.
            byte[] bytes = encoding.GetBytes(payloadString);


            if (put)
                initiateRequest(bytes, url, format, "PUT");
            else
                initiateRequest(bytes, url, format, "POST");
        }




        private bool initiateRequest(byte[] payload, string url, SendFormat format, string verb)
        {
            // The log entry gives a byte count for any verb that has a body. A DELETE has no body
            // and is logged as sending 0 bytes.
            if (payload != null)
                Tracer.Information(verb + "ing: " + payload.Length + " bytes to: " + url);
            else
            {
                if (verb == "GET")
                    Tracer.Information(verb + "ing: " + url);
                else
                    Tracer.Information(verb + "ing: " + "0 " + "bytes to: " + url);
            }

            HttpRequestObject newRequest = null;

            try
            {
                newRequest = new HttpRequestObject(url, verb, payload, ReceiveFormat.unknown, format);
                // Timeout is in whole seconds, so the request gets milliseconds: at the default,
                // 120 × 1000 = 120000.
                newRequest.Timeout = (int) Math.Round(Timeout) * 1000;
                newRequest.Rock = this;
                // The handler is attached and the request listed before StartRequest, so a finish
                // event raised during the start can still find the request in the list.
                newRequest.OnRequestFinished += new HttpRequestObject.RequestFinishedEventHandler(newRequest_OnRequestFinished);

                _currentRequests.Add(newRequest);
                newRequest.StartRequest();

                return true;

            }
            catch (Exception e)
            {
                // Any error from building, setting up or starting the request ends here and goes
                // to OnResponseFailed as the exception text, not as a thrown exception.
                Tracer.Error("Failed to perform " + verb + " on " + Name + " : " + e);

                // Undoes the setup so that a request that never started does not keep
                // RequestPending true and cannot call back later.
                if (newRequest != null)
                {
                    newRequest.OnRequestFinished -= 
                        new HttpRequestObject.RequestFinishedEventHandler(newRequest_OnRequestFinished);

                    if (_currentRequests.Contains(newRequest))
                    {
                        _currentRequests.Remove(newRequest);
                    }
                }

                _lastRequestSucceeded = false;
                IScriptObject script = this;
                _onResponseFailed.Invoke(script, e.ToString());

                return false;
            }


        }



        //handles the  end of the server request
        void newRequest_OnRequestFinished(object sender, XmlFinishedEventArgs args)
        {
            int requestIndex = -1;

            // Requests are matched by reference. A sender missing from the list is still processed
            // below; it just has nothing to remove.
            for(int i=0; i<_currentRequests.Count; i++)
            {
                if(_currentRequests[i] == (HttpRequestObject)sender)
                {
                    requestIndex = i;
                    break;
                }
            }

            if (requestIndex != -1)
            {
                _currentRequests[requestIndex].OnRequestFinished -=
                    new HttpRequestObject.RequestFinishedEventHandler(newRequest_OnRequestFinished);

                _currentRequests.RemoveAt(requestIndex);
            }

            if (args.success)
            {
                _lastRequestSucceeded = true;
                // The result text is converted using the response content type, with
                // ReceiveFormat.xml as the third argument.
                InData inData = HTTP.stringToData(args.result, args.ContentType, ReceiveFormat.xml);
                if (inData != null)
                {
                    IScriptObject script = this;
                    _onResponse.Invoke(script, inData);
                    
                    // A file-backed response is deleted once the handler returns, so the handler
                    // must finish with the file during the call.
                    if (inData is DataFile)
                    {
                        ((DataFile)inData).DeleteFile();
                    }
                }
                else
                {
                    // When the response cannot be converted, no handler runs, and
                    // LastRequestSucceeded stays true because it was set above.
                    Tracer.Error("Can't dtermine response type.");
                }
            }
            else
            {
                _lastRequestSucceeded = false;
                
                IScriptObject script = this;
                _onResponseFailed.Invoke(script, args.result);
            }
        }

    #endregion

    #region IScriptObject

        [Browsable(false)]
        public Handler reply
        {
            get { return _onResponse; }
            // Only the script code is copied, so the existing handler keeps its name, description
            // and parameter list.
            set { _onResponse.Code = value.Code; }
        }

        [Browsable(false)]
        public Handler replyFailed
        {
            get { return _onResponseFailed; }
            set { _onResponseFailed.Code = value.Code; }
        }

   #endregion

    #region Public Properties

        [Category("Settings"),
        Description("How long in seconds to wait before the request fails.")]
        public double Timeout
        {
            // Converts the stored milliseconds to seconds.
            get { return _timeout/1000; }
            set
            {
                // Zero and negative values are ignored. Other values are rounded to whole seconds
                // using banker's rounding: 2.6 becomes 3, 2.5 becomes 2, and 3 is stored as 3000.
                if (value > 0)
                    _timeout = (int)Math.Round(value) * 1000;
            }
        }

        [Category("Status"),
        Description("True if you are currently sending a message.")]
        public bool RequestPending
        {
            get
            {
                if (_currentRequests.Count == 0)
                    return false;

                else return true;
            }
        }

        [Category("Status"),
        Description("True if the last request succeeded.")]
        public bool LastRequestSucceeded
        {
            get { return _lastRequestSucceeded; }
        }

    #endregion

        [Browsable(false)]
        public Type[] GetAdditionalTypes()
        {
            // Gives INeedsAdditionalTypes four more types besides this class: InData, IFileBased
            // and the two format enums.
            return new Type[]
            {
                typeof(InData),
                typeof(GartaFen.Core.Interfaces.IFileBased),
                typeof(SendFormat),
                typeof(ReceiveFormat)
            };
        }
    }
}
