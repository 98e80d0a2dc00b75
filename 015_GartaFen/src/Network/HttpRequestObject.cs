/*
 * Runs one HTTP request asynchronously and delivers its body to subscribers on the main thread.
 * Construction normalizes the URL and turns the format enums into header strings. StartRequest
 * builds the HttpWebRequest and either writes a POST body (writeCallback) or asks for the response
 * directly (RespCallback). Both routes end in HandleResponceInWorkerThread, which reads 1024-byte
 * chunks and hands each to HandleReadInWorkerThread, which appends decoded text or writes a file
 * depending on the content type. Finished closes the file, wraps the text, path or error in
 * XmlFinishedEventArgs and posts FinishedAsync to the main thread, which raises OnRequestFinished.
 * The callbacks share state through the instance's fields, so each instance serves one request,
 * and handlers should be attached before StartRequest.
 */
namespace GartaFen.Network
{
    using System;
    using System.IO;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Text;
    using GartaFen.Core;

    public class HttpRequestObject
    {
        /// <summary>
        /// Signature of OnRequestFinished handlers; they run on the main thread through
        /// FinishedAsync.
        /// </summary>
        public delegate void RequestFinishedEventHandler(object sender, XmlFinishedEventArgs args);
        /// <summary>
        /// Chunk size: each read moves at most 0x400 = 1024 bytes into BufferRead.
        /// </summary>
        private const int BUFFER_SIZE = 0x400;
        private string _contentType = "";
        private string _postFormatString;
        private byte[] _postData = new byte[0];
        private string _receiveFormatString;
        /// <summary>
        /// 0x1d4c0 is 120000 milliseconds; StartRequest copies it into the request.
        /// </summary>
        private int _timeout = 0x1d4c0;
        private object _rock;
        private string _url;
        /// <summary>
        /// Prefix and folder used when a file-type response is saved; HandleReadInWorkerThread
        /// combines them into the full path.
        /// </summary>
        private static string downloadPrefix = "_mscape_downloaded_this_";
        private static string downloadFolder = "_tempDownloads";
        public byte[] BufferRead;
        /// <summary>
        /// Chosen from the response content type before reading; defaults to text, the enum's first
        /// member.
        /// </summary>
        public incomingDataStyleEnum incomingStyle;
        public string filename;
        public FileStream fileToWrite;
        public BinaryWriter binaryWriter;
        public HttpWebRequest request;
        public StringBuilder requestData;
        /// <summary>
        /// One decoder per instance carries partial UTF-8 sequences from one chunk to the next, so
        /// it must not be shared between requests.
        /// </summary>
        private Decoder textDecoder = Encoding.UTF8.GetDecoder();
        public HttpWebResponse response;
        public Stream streamResponse;
        public Stream streamToPost;
        public int totalRead;
        private string method = "";

        /// <summary>
        /// Backing delegate for OnRequestFinished; stays null until a handler is added.
        /// </summary>
        private event RequestFinishedEventHandler requestFinished;

        public HttpRequestObject(string url)
        {
            this.Initiate(url, "GET", new byte[0], FormatToAcceptType(ReceiveFormat.unknown), FormatToContentPostType(SendFormat.Unknown));
        }

        public HttpRequestObject(string url, string method, byte[] postData, ReceiveFormat receiveFormat, SendFormat postFormat)
        {
            this.Initiate(url, method, postData, FormatToAcceptType(receiveFormat), FormatToContentPostType(postFormat));
        }

        /// <summary>
        /// Only stores settings; nothing touches the network until StartRequest.
        /// </summary>
        private void Initiate(string url, string method, byte[] postData, String receiveFormat, String postFormat)
        {

            this.BufferRead = new byte[BUFFER_SIZE];
            this.requestData = new StringBuilder("");
            this.request = null;
            this.streamResponse = null;
            this.method = method;
            this._postData = postData;
            try
            {
                Uri uri = new Uri(url);
                if (!Uri.CheckSchemeName(uri.Scheme))
                {
                    url = "HTTP://" + url;
                }
            }
            catch (Exception)
            {
                url = "HTTP://" + url;
            }
            this._url = url;
            this._receiveFormatString = receiveFormat;
            this._postFormatString = postFormat;
        }

        public void StartRequest()
        {
            // Must follow construction and handler registration; Timeout is read here, so later
            // changes have no effect on this request.
            this.request = (HttpWebRequest)WebRequest.Create(this._url);
            this.request.Timeout = this._timeout;
            request.Method = method;
            // Asks caches along the way not to serve a stored copy.
            request.Headers.Add("Cache-Control", "no-cache");
            // A non-empty body takes the write path; a null or empty one goes straight to the
            // response.
            if (this._postData != null && this._postData.Length > 0)
            {
                this.request.AllowWriteStreamBuffering = true;
                this.request.ContentType = this._postFormatString;
                // GetRequestStream blocks until the stream is available; only the write itself is
                // asynchronous, with the instance passed as state for writeCallback.
                this.streamToPost = this.request.GetRequestStream();
                this.streamToPost.BeginWrite(this._postData, 0, this._postData.Length, new AsyncCallback(writeCallback), this);

            }
            else
            {
                // The instance travels as AsyncState so that the static RespCallback can find its
                // request.
                this.request.BeginGetResponse(new AsyncCallback(RespCallback), this);
            }
        }

        private static void writeCallback(IAsyncResult result)
        {
            // Runs after the body write; it ends the write, closes the stream and then waits
            // synchronously for the response on this same thread.
            HttpRequestObject myRequestObject = (HttpRequestObject)result.AsyncState;

            try
            {
                // A failed EndWrite is only logged; execution still continues to the response step
                // below.
                myRequestObject.streamToPost.EndWrite(result);
            }
            catch (Exception e)
            {
                Tracer.Error("failed to write post data to: {0}  because {1}.", myRequestObject._url, e.ToString());
            }

            if (result.IsCompleted)
            {
                try
                {
                    myRequestObject.streamToPost.Flush();
                    myRequestObject.streamToPost.Close();
                    // GetResponse blocks here; an error status or network failure throws and is
                    // reported through Finished(false).
                    myRequestObject.response = (HttpWebResponse)myRequestObject.request.GetResponse();
                    HandleResponceInWorkerThread(myRequestObject);
                }
                catch (Exception ex)
                {
                    Tracer.Error("failed to write post data to: {0}  because {1}.", myRequestObject._url, ex.ToString());
                    myRequestObject.Finished(false, ex.Message);
                }

            }
            else
            {
                try
                {
                    // This path writes the whole body synchronously instead, then follows the same
                    // response steps.
                    myRequestObject.streamToPost.Write(myRequestObject._postData, 0, myRequestObject._postData.Length);
                    myRequestObject.streamToPost.Flush();
                    myRequestObject.streamToPost.Close();
                    myRequestObject.response = (HttpWebResponse)myRequestObject.request.GetResponse();
                    HandleResponceInWorkerThread(myRequestObject);
                }
                catch (Exception ex)
                {
                    Tracer.Error("Failed to syncronously write post data because: " + ex);
                    myRequestObject.Finished(false, ex.Message);
                }
            }
        }

        /// <summary>
        /// Alias for Abort()
        /// </summary>
        public void Dispose()
        {
            Abort();
        }

        /// <summary>
        /// Timeout in milliseconds.  Defaults to 2 minutes.
        /// </summary>
        public int Timeout
        {
            get { return _timeout; }
            // Only read by StartRequest, so set it before starting the request.
            set { _timeout = value; }
        }

        /// <summary>
        /// The cookie jar, or whatever you want to give this request object.
        /// </summary>
        public object Rock
        {
            get { return _rock; }
            set { _rock = value; }
        }

        /// <summary>
        /// When a file is downloaded, it is downloaded to a temporary folder, with a certain prefix prepended to the old name. 
        /// </summary>
        public static string DownloadPrefix
        {
            get { return downloadPrefix; }
        }

        /// <summary>
        /// All downloaded files are stored in the download folder, in the mediascape directory.
        /// </summary>
        public static string DownloadFolder
        {
            get { return downloadFolder; }
        }

        public event RequestFinishedEventHandler OnRequestFinished
        {
            // Synchronized locks the instance during add and remove, so handlers attached from
            // different threads do not overwrite each other's update.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.requestFinished += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.requestFinished -= value;
            }
        }

        internal void Abort()
        {
            // Requires StartRequest to have run, since request is null before that.
            request.Abort();
        }

        /// <summary>
        /// Called on the worker thread at the end of a request, successful or not, to close the
        /// download file and notify subscribers.
        /// </summary>
        void Finished(bool success, string failureReason)
        {
            XmlFinishedEventArgs fe = null;
            try
            {
                // fileToWrite is only set for file downloads; it is flushed and closed before
                // subscribers receive its path.
                if (fileToWrite != null)
                {
                    fileToWrite.Flush();
                    fileToWrite.Close();
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.ToString());
            }

            if (success)
            {
                switch (this.incomingStyle)
                {
                    // For a file the result string is the saved path; for text it is the
                    // accumulated body.
                    case incomingDataStyleEnum.file:
                        fe = new XmlFinishedEventArgs(filename, success, this._contentType);
                        break;
                    case incomingDataStyleEnum.text:
                        fe = new XmlFinishedEventArgs(requestData.ToString(), success, this._contentType);
                        break;
                    // determineIncomingDataType only returns file or text, so this branch covers
                    // the binary style, which is reported as a failure.
                    default:
                        fe = new XmlFinishedEventArgs("invalid format", false, this._contentType);
                        break;
                }
            }
            else
            {
                fe = new XmlFinishedEventArgs(failureReason, success, this._contentType);
            }
            try
            {
                // Handlers run on the main thread via BeginInvoke, not on this worker thread; if
                // posting throws, only a warning is logged and no handler runs.
                Core.Hardware.MainThreadControl.Instance.Control.BeginInvoke(new RequestFinishedEventHandler(this.FinishedAsync), this, fe);
            }
            catch (Exception e)
            {
                Tracer.Warning("Calling a beginInvoke when I shouldn't: " + e);
            }
        }

        private void FinishedAsync(object sender, XmlFinishedEventArgs result)
        {
            // Null when nobody has subscribed.
            if (this.requestFinished != null)
            {
                this.requestFinished(this, result);
            }
        }

        private static void RespCallback(IAsyncResult asynchronousResult)
        {
            HttpRequestObject myRequestObject = null;
            try
            {
                
                // StartRequest passed the instance as the state object.
                myRequestObject = (HttpRequestObject)asynchronousResult.AsyncState;

                HttpWebRequest myHttpWebRequest = myRequestObject.request;
                // EndGetResponse throws a WebException for timeouts, network failures and error
                // statuses such as 404, all of which are reported through Finished(false).
                myRequestObject.response = (HttpWebResponse)myHttpWebRequest.EndGetResponse(asynchronousResult);

                HandleResponceInWorkerThread(myRequestObject);
            }
            catch (WebException webEx)
            {
                Tracer.Error("Error in HttpRequesterObject: " + webEx.Message + " " + webEx.Status);
                if (myRequestObject != null)
                {
                    myRequestObject.Finished(false, webEx.Message);
                }
            }
        }

        private static void HandleResponceInWorkerThread(HttpRequestObject myRequestObject)
        {
            try
            {
                // The content type decides between text and file handling before any bytes are
                // read.
                myRequestObject._contentType = myRequestObject.response.ContentType;
                myRequestObject.incomingStyle = determineIncomingDataType(myRequestObject._contentType);
                Stream responseStream = myRequestObject.response.GetResponseStream();
                myRequestObject.streamResponse = responseStream;


                // The first read happens here. Each HandleReadInWorkerThread call consumes the
                // current chunk and returns the next read count, and -1 ends the loop. A 2500-byte
                // body read as 1024, 1024 and 452 bytes and then 0 takes four calls, the last of
                // which finishes the request.
                int read = responseStream.Read(myRequestObject.BufferRead, 0, BUFFER_SIZE);
                while (read > -1)
                {
                    read = HandleReadInWorkerThread(myRequestObject, read);
                }
            }
            catch (WebException webEx)
            {
                Tracer.Error("Error in HttpRequesterObject: " + webEx.Message + " " + webEx.Status);
                if (myRequestObject != null)
                {
                    myRequestObject.Finished(false, webEx.Message);
                }
            }
            catch (IOException ioEx)
            {
                Tracer.Error("Error in HttpRequesterObject: " + ioEx.Message + " " + ioEx.InnerException);
                myRequestObject.Finished(false, ioEx.Message);
            }
        }

        private static incomingDataStyleEnum determineIncomingDataType(string contentType)
        {
            // Lower-cased first, so 'Image/PNG' counts. 'image/png' and 'audio/mpeg' are saved to
            // a file, as is anything starting 'application/x-', which includes
            // 'application/x-www-form-urlencoded'. 'text/html', 'application/json' and
            // 'application/xml' are kept as text.
            contentType = contentType.ToLower();

            // application/x- to catch shockwave and other plugins
            if (contentType.StartsWith("image") || contentType.StartsWith("audio") || contentType.StartsWith("application/x-"))
                return incomingDataStyleEnum.file;
            else
                return incomingDataStyleEnum.text;
        }

        private static int HandleReadInWorkerThread(HttpRequestObject myRequestObject, int read)
        {
            try
            {
                System.IO.Stream responseStream = myRequestObject.streamResponse;
                // A positive count means data to store; 0 means the stream is exhausted.
                if (read > 0)
                {
                    switch (myRequestObject.incomingStyle)
                    {
                        case incomingDataStyleEnum.text:
                            // The decoder keeps the first bytes of a UTF-8 character that is split
                            // across two chunks until the rest arrives.
                            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(BUFFER_SIZE)];
                            // GetChars returns how many characters it produced, so only that many
                            // are appended.
                            myRequestObject.requestData.Append(chars, 0, myRequestObject.textDecoder.GetChars(myRequestObject.BufferRead, 0, read, chars, 0));
                            return responseStream.Read(myRequestObject.BufferRead, 0, BUFFER_SIZE);
                        case incomingDataStyleEnum.file:
                            try
                            {
                                // The file is created on the first chunk only and reused for the
                                // rest.
                                if (myRequestObject.binaryWriter == null)
                                {
                                    // The folder sits in the project's directory under the
                                    // header's content folder and is created when missing.
                                    string downloadDirectory = Path.Combine(Core.MediascapeManager.Mediascape.ProjectDirectory, Path.Combine(Core.MediascapeManager.Mediascape.Header.ContentFolder, DownloadFolder));
                                    if (!Directory.Exists(downloadDirectory))
                                    {
                                        Directory.CreateDirectory(downloadDirectory);
                                    }
                                    // The saved name is the prefix plus the last segment of the
                                    // URL's path, without its query, so two downloads of the same
                                    // name overwrite each other through FileMode.Create.
                                    myRequestObject.filename = Path.Combine(downloadDirectory, DownloadPrefix + Path.GetFileName(new Uri(myRequestObject._url).LocalPath));
                                    myRequestObject.fileToWrite = new System.IO.FileStream(myRequestObject.filename, System.IO.FileMode.Create);
                                    myRequestObject.binaryWriter = new System.IO.BinaryWriter(myRequestObject.fileToWrite);
                                }

                                // Each chunk is written, and the count from the next read is
                                // returned.
                                myRequestObject.binaryWriter.Write(myRequestObject.BufferRead, 0, read);
                                return responseStream.Read(myRequestObject.BufferRead, 0, BUFFER_SIZE);
                            }
                            catch (Exception e)
                            {
                                Tracer.Warning("failed to read from file download: " + e);
                                // Returning -1 stops the loop; Finished reports the failed file
                                // write to the subscribers.
                                myRequestObject.Finished(false, e.Message);
                                return -1;
                            }
                        default:
                            break;
                    }
                }
                else
                {
                    // done reading either file or text, release the response stream.
                    myRequestObject.Finished(true, "");
                    // Finished only posts the handlers, so closing the stream afterwards does not
                    // delay them.
                    responseStream.Close();
                    return -1;
                }

                // Reached for the binary style, which stops the loop.
                return -1;
            }
            catch (WebException webEx)
            {
                Tracer.Error("Error in HttpRequesterObject: " + webEx.Message + " " + webEx.Status);
                // Closing the writer also closes the file stream beneath it, so a partial file is
                // released before the failure is reported.
                if (myRequestObject.incomingStyle == incomingDataStyleEnum.file && myRequestObject.binaryWriter != null)
                {
                    myRequestObject.binaryWriter.Flush();
                    myRequestObject.binaryWriter.Close();
                }
                myRequestObject.Finished(false, webEx.Message);
            }
            catch (IOException ioEx)
            {
                Tracer.Error("Error in HttpRequesterObject: " + ioEx.Message + " " + ioEx.InnerException);
                if (myRequestObject.incomingStyle == incomingDataStyleEnum.file && myRequestObject.binaryWriter != null)
                {
                    myRequestObject.binaryWriter.Flush();
                    myRequestObject.binaryWriter.Close();
                }
                myRequestObject.Finished(false, ioEx.Message);
            }


            return -1;
        }

        internal static string FormatToAcceptType(ReceiveFormat format)
        {
            switch (format)
            {
                case ReceiveFormat.json: return "application/json";
                case ReceiveFormat.xml: return "application/xml";
                case ReceiveFormat.FormData: return "text/*, application/x-www-form-urlencode";

                case ReceiveFormat.audio: return "audio/mpeg, audio/x-wav, audio/*";
                case ReceiveFormat.flash: return "application/x-shockwave-flash";
                case ReceiveFormat.image: return "image/jpeg, image/png, image/*";
                case ReceiveFormat.text: return "text/plain";

                default: return "*/*";
            }
        }

        internal static string FormatToContentPostType(SendFormat format)
        {
            switch (format)
            {
                case SendFormat.json: return "application/json";
                case SendFormat.xml: return "application/xml";
                case SendFormat.FormData: return "application/x-www-form-urlencoded";

                default: return "*/*";
            }
        }

        /// <summary>
        /// text is the first member, so a new instance starts in text style.
        /// </summary>
        public enum incomingDataStyleEnum
        {
            text,
            binary,
            file
        }
    }
}
