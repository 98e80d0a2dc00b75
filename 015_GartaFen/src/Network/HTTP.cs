/*
 * Hosts an embedded HTTP listener and routes its requests to named server objects held in this
 * collection. It also converts state payloads to XML, JSON or form data, and turns received text
 * into data objects. The listener is created and wired in the constructor but only started once
 * the mediascape has loaded, when at least one server item exists and the toolkit is not in editor
 * mode. Incoming GET and DELETE go through DoGet, POST and PUT through DoPost; both split the URL,
 * then hand off to the main thread, where the second path segment picks the server whose Response
 * is written back. Dispose cancels pending requesters, removes downloaded files and stops the
 * listener.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using GartaFen.Core;
using GartaFen.Core.Hardware;
using GartaFen.Core.Utils;
using GartaFen.Core.Interfaces;
using GartaFen.State;
using Bitmap = System.Drawing.Bitmap;
using LitJson;

namespace GartaFen.Network
{
  [Attributes.Type.ProjectIcon("world.png")]
  public class HTTP : BaseScriptCollection, ITools, IScriptObject, INeedsDisposing
  {
    #region variables
    /// <summary>
    /// Owned by this object: created in the constructor, restarted by the Port setter and stopped
    /// in Dispose.
    /// </summary>
    private MiniServ miniServer;

    /// <summary>
    /// Stays false until the mediascape has loaded, so a port change made during loading does not
    /// start the listener early.
    /// </summary>
    private bool scriptStarted = false;
    #endregion variables

    #region ScriptObject Properties

    [Browsable(false)]
    public override Type ItemType
    {
      get { return typeof(IHttp); }
    }

    [System.ComponentModel.Description("The port used for all HttpServer objects. Will be needed when accessing the server.")]
    public int Port
    {
      get { return miniServer.Port; }
      set
      {
        // Setting the same port is a no-op; a new port stops a running listener, and StartIfNeeded
        // restarts it only under the usual start conditions.
        if (value != miniServer.Port)
        {
          if (miniServer.Running)
          {
            try
            {
              miniServer.Stop();
            }
            catch (Exception)
            {
              Tracer.Error("Failed to cleanly close the miniserver");
            }
          }
          miniServer.Port = value;
          StartIfNeeded();
        }
      }
    }
    #endregion ScriptObject Properties

    #region Public methods
    public HTTP()
    {
      miniServer = new MiniServ();
      // DELETE shares the GET handler and PUT shares the POST handler, so servers cannot tell
      // those verbs apart.
      miniServer.GET += new MiniServ.CommandEventHandler(this.DoGet);
      miniServer.POST += new MiniServ.PostEventHandler(this.DoPost);
      miniServer.PUT += new MiniServ.PostEventHandler(this.DoPost);
      miniServer.DELETE += new MiniServ.CommandEventHandler(this.DoGet);

      MediascapeManager.Loaded += new MediascapeManager.MediascapeEventHandler(MediascapeManager_Loaded);
    }

    private void MediascapeManager_Loaded(Mediascape scape)
    {
      scriptStarted = true;
      StartIfNeeded();
      // The handler removes itself after the first load, so only the first Loaded event starts the
      // listener.
      MediascapeManager.Loaded -= new MediascapeManager.MediascapeEventHandler(MediascapeManager_Loaded);
    }

    private void StartIfNeeded()
    {
      if (!scriptStarted)
        return;
      bool anyServers = false;
      foreach (Object item in Items)
      {
        if (item is IHttpServer)
        {
          anyServers = true;
          break;
        }
      }
      // One server item is enough to start the listener; in editor mode it is never started from
      // here.
      if (anyServers && MediascapeManager.EaselMode != ToolkitMode.Editor)
      {
        miniServer.Run();
      }
    }


    [Browsable(false)]
    public void Dispose()
    {
      IScriptObject[] pendingRequests = MediascapeManager.Mediascape.GetScriptObjectsOfType(typeof(HttpRequester).ToString());
      // Pending requests are cancelled before their downloaded files are deleted below.
      foreach (HttpRequester r in pendingRequests)
      {
        r.CancelPending();
      }

      IScriptObject[] localFiles = MediascapeManager.Mediascape.GetScriptObjectsOfType(typeof(IFileBased).ToString());
      foreach (IFileBased so in localFiles)
      {
        // Only files whose data path begins with the download prefix are deleted; a failed delete
        // is logged and the loop continues.
        if (so.Datafile.ToString().StartsWith(HttpRequestObject.DownloadPrefix))
        {
          try
          {
            File.Delete(((IFileBased)so).Datafile.GetAbsolutePath((IScriptObject)so));
          }
          catch (Exception e)
          {
            Tracer.Error("Could not delete " + ((IFileBased)so).Datafile + ": " + e);
          }
        }
      }

      string directoryName = Path.Combine(MediascapeManager.ProjectDirectory, MediascapeManager.Mediascape.Header.ContentFolder);
      directoryName = Path.Combine(directoryName, HttpRequestObject.DownloadFolder);
      try
      {
        if (Directory.Exists(directoryName))
        {
          // Recursive delete removes the whole download folder under the project's content folder,
          // including any file the loop above missed.
          Directory.Delete(directoryName, true);
        }
      }
      catch (Exception e)
      {
        Tracer.Error("Could not delete directory: " + e);
      }

      miniServer.Stop();
    }
    #endregion public methods

    #region private methods

    internal static string SerializeToXml(RenamableScriptCollection payload)
    {
      MemoryStream memStream = new MemoryStream();
      XmlTextWriter myWriter = new XmlTextWriter(memStream, System.Text.Encoding.UTF8);
      myWriter.Formatting = Formatting.Indented;
      // The root element is named after the payload. A StateList named "scores" with Length 2
      // gives a scores root holding two scores children, one per index.
      myWriter.WriteStartElement(payload.Name);

      if (payload is StateList)
      {
        StateList list = (StateList)payload;
        for (int j = 0; j < list.Length; j++)
        {
          // Index is set before each pass, and its items are then written, so each child element
          // is written with the list at that index.
          list.Index = j;
          myWriter.WriteStartElement(payload.Name);

          SerializeXmlList(payload.Items, myWriter);
          myWriter.WriteEndElement();
        }
      }
      else
      {
        SerializeXmlList(payload.Items, myWriter);
      }
      myWriter.WriteEndElement();
      myWriter.Flush();

      memStream = (MemoryStream)myWriter.BaseStream;
      return (GartaFen.Core.Utils.NetUtils.UTF8ByteArrayToString(memStream.ToArray(), true, (int)memStream.Length));
    }

    private static void SerializeXmlList(ArrayList items, XmlTextWriter writer)
    {
      foreach (IState state in items)
      {
        if (state is GartaFen.State.StateGroup)
        {
          writer.WriteStartElement(((IScriptObject)state).Name);
          SerializeXmlList(((GartaFen.State.StateGroup)state).Items, writer);
          writer.WriteEndElement();
        }
        else if (state is StateList)
        {
          StateList list = (StateList)state;
          for (int j = 0; j < list.Length; j++)
          {
            list.Index = j;
            writer.WriteStartElement(list.Name);
            SerializeXmlList(list.Items, writer);
            writer.WriteEndElement();
          }
        }
        else
        {
          // Leaf values are written as the text of their value object, with no type information.
          writer.WriteElementString(((IScriptObject)state).Name, ((BaseVariable)state).ValueObject.ToString());
        }
      }
    }

    internal static string SerializeToJson(RenamableScriptCollection payload)
    {
      StringBuilder result = new StringBuilder();
      JsonWriter myWriter = new JsonWriter(result);

      try
      {
        myWriter.PrettyPrint = true;
        // Output has the form {"name": {...}} for a plain collection, or {"name": [{...}, {...}]}
        // for a StateList with one object per index.
        myWriter.WriteObjectStart();
        myWriter.WritePropertyName(payload.Name);

        if (payload is StateList)
        {
          myWriter.WriteArrayStart();
          StateList list = (StateList)payload;
          for (int j = 0; j < list.Length; j++)
          {
            list.Index = j;
            SerialiseJsonList(list.Items, myWriter);
          }
          myWriter.WriteArrayEnd();
        }
        else
        {
          SerialiseJsonList(payload.Items, myWriter);
        }
        myWriter.WriteObjectEnd();
      }
      catch (Exception)
      {
        // On any exception the caller receives this fixed text in place of JSON, so callers cannot
        // tell it from a payload by type alone.
        return ("Json Serialization failed.");
      }

      return result.ToString();
    }

    private static void SerialiseJsonList(ArrayList items, JsonWriter writer)
    {
      // Every call opens its own object, so each group or list row becomes a nested JSON object.
      writer.WriteObjectStart();

      foreach (IState state in items)
      {
        if (state is GartaFen.State.StateGroup)
        {
          writer.WritePropertyName(((IScriptObject)state).Name);
          SerialiseJsonList(((GartaFen.State.StateGroup)state).Items, writer);
        }
        else if (state is StateList)
        {
          StateList list = (StateList)state;
          writer.WritePropertyName(((IScriptObject)state).Name);
          writer.WriteArrayStart();
          for (int j = 0; j < list.Length; j++)
          {
            list.Index = j;
            SerialiseJsonList(list.Items, writer);
          }
          writer.WriteArrayEnd();
        }
        else
        {
          writer.WritePropertyName(((IScriptObject)state).Name);
          // Values are written as JSON strings, so a number 5 appears as "5".
          writer.Write(((BaseVariable)state).ValueObject.ToString());
        }
      }
      writer.WriteObjectEnd();
    }

    internal static string SerialiseToFormData(RenamableScriptCollection payload)
    {
      return GartaFen.Core.Utils.NetUtils.StateVariablesToFormPost(payload);
    }

    [Browsable(false)]
    public static InData stringToData(string content, string contentType, ReceiveFormat defaultFormat)
    {
      // Checks run in a fixed order and the first match wins. A body such as "{...}" sent as
      // "text/html" is read as JSON, because the content tests come before the HTML test; content
      // and contentType must not be null, since both are dereferenced.
      ReceiveFormat sentFormat = ReceiveFormat.unknown;
      contentType = contentType.ToLower();
      string trimmedContent = content.Trim();
      if (contentType.IndexOf("json") != -1 && sentFormat == ReceiveFormat.unknown)
      {
        sentFormat = ReceiveFormat.json;
      }
      if (contentType.IndexOf("xml") != -1 && sentFormat == ReceiveFormat.unknown)
      {
        sentFormat = ReceiveFormat.xml;
      }
      // The XML declaration test uses the untrimmed content, unlike the brace test below.
      if (content.StartsWith("<?xml") && sentFormat == ReceiveFormat.unknown)
      {
        sentFormat = ReceiveFormat.xml;
      }
      if ((trimmedContent.StartsWith("{") || trimmedContent.StartsWith("[")))
      {
        if (sentFormat == ReceiveFormat.unknown)
        {
          sentFormat = ReceiveFormat.json;
        }
      }
      if (contentType.StartsWith("text/html") && sentFormat == ReceiveFormat.unknown)
      {
        sentFormat = ReceiveFormat.html;
      }
      if (contentType.StartsWith("image") && sentFormat == ReceiveFormat.unknown)
      {
        sentFormat = ReceiveFormat.image;
      }
      if (contentType.StartsWith("audio") && sentFormat == ReceiveFormat.unknown)
      {
        sentFormat = ReceiveFormat.audio;
      }
      if (contentType.StartsWith("application/x-shockwave-flash") && sentFormat == ReceiveFormat.unknown)
      {
        sentFormat = ReceiveFormat.flash;
      }
      if (contentType.StartsWith("application/x-www-form-urlencoded") && sentFormat == ReceiveFormat.unknown)
      {
        sentFormat = ReceiveFormat.FormData;
      }
      //If no specific content type was given, then use the default format:
      if (sentFormat == ReceiveFormat.unknown)
      {
        sentFormat = defaultFormat;
      }

      InData result = null;
      switch (sentFormat)
      {
        case ReceiveFormat.json:
          try
          {
            result = new DataJson(content);
          }
          catch (Exception e)
          {
            // A JSON parse failure is logged and null is returned.
            Tracer.Error("Json Parse error: '" + content + "'\n" + e);
          }

          break;
        case ReceiveFormat.FormData:
          // Form data is unescaped pair by pair as it is parsed.
          result = new DataUrl(content);
          break;
        case ReceiveFormat.xml:
          result = new DataXml(content);
          break;
        // Reached only when the default format passed in is itself unknown; null is returned.
        case ReceiveFormat.unknown:
          Tracer.Error("Can't determine response type");
          break;
        case ReceiveFormat.image:
        case ReceiveFormat.audio:
        case ReceiveFormat.flash:
        case ReceiveFormat.html:
          // Binary-style formats and HTML keep the raw content unparsed.
          result = new DataFile(content, sentFormat);
          break;
      }
      return (result);
    }
    #endregion private methods

    #region Connection Delegates
    [Browsable(false)]
    public void DoGet(string argument, Connection connection, string userAgent)
    {
      string[] parts = splitUrl(argument);
      // One leading slash is removed, so "/mediascape/Weather" becomes "mediascape/Weather" before
      // routing.
      if(parts[0].StartsWith("/"))
        parts[0] = parts[0].Substring(1);

      // route all requests of form: /mediascape/<scriptobject-name>?parameters  (or scriptobject/parameters)
      if (parts[0].IndexOf("mediascape/") > -1)
      {
        // Control.Invoke runs sendScript on the UI thread and blocks this listener thread until it
        // returns, so server objects are only called on the main thread.
        MainThreadControl.Instance.Control.Invoke(new SendScriptDelegate(sendScript), new object[] { parts[0], parts[1], connection });
      }
      else
      {
        // Any path that does not contain "mediascape/" is rejected without reaching a server
        // object.
        connection.sendError(404, "Not found");
      }
    }
    private delegate void SendScriptDelegate(string url,
      string queryString,
      Connection con);

    [Browsable(false)]
    public void DoPost(string argument, string payload, string contentType, Connection connection, string userAgent)
    {
      string[] parts = splitUrl(argument);
      if (parts[0].StartsWith("/"))
        parts[0] = parts[0].Substring(1);

      if (parts[0].IndexOf("mediascape/") > -1)
      {
        Tracer.Information("Received: " + payload.Length + " characters from: " + connection.HostName + " " + userAgent);
        // Same hand-off as DoGet, with the body and content type passed through to processPost.
        MainThreadControl.Instance.Control.Invoke(new ProcessPostDelegate(processPost), new object[] { parts[0], parts[1], payload, contentType, connection });
      }
      else
      {
        connection.sendError(404, "Not found");
      }
    }
    private delegate void ProcessPostDelegate(
      string url,
      string queryString,
      string payload,
      string contentType,
      Connection con);
    #endregion Connection Delegates

    #region Support functions

    /// <summary>
    /// Returns a two-element array of script path and query string, each decoded after the split.
    /// "/mediascape/a%3Fb?x=St%20Ives HTTP/1.1" gives "/mediascape/a?b" and "?x=St Ives". A space
    /// ends the query, so any HTTP version text is dropped.
    /// </summary>
    protected string[] splitUrl(string argument)
    {
      string[] args = new string[2];

      // the first '?' starts the query string
      int index = argument.IndexOf('?');

      // if there is no '?', then we only need to split off an http version if one was given
      if (index == -1)
      {
        // With no query, the split is at the first space: "/mediascape/a HTTP/1.1" gives
        // "/mediascape/a" and "".
        index = argument.IndexOf(' ');
      }

      // no differentiation, entire argument is script name
      if (index == -1)
      {
        args[0] = Uri.UnescapeDataString(argument);
        args[1] = "";
      }
      else
      {
        // split script name and query string
        args[0] = Uri.UnescapeDataString(argument.Substring(0, index));
        // The query part keeps its leading '?', which urlArgs later strips.
        string tmp = argument.Substring(index);
        index = tmp.IndexOf(' ');
        if (index > -1 && index < tmp.Length)
          // The query stays as it was sent: its arguments are decoded once they are split.
          args[1] = tmp.Substring(0, index);
        else
          args[1] = "";
      }
      return args;
    }
    #endregion support functions

    
    internal QueryString urlArgs(string command)
    {
      Hashtable queryArgs = new Hashtable();
      // An empty query yields an empty argument table, not null.
      if (command == "")
      {
        return new QueryString(queryArgs, "");
      }

      // could be a command to a script containing '?' char
      // from the url encoding..  so check for the standard
      // ? mark that should delimit the script end from
      // query arguments
      int qm = command.IndexOf("?");
      if (qm != -1)
      {
        // Everything up to and including the first '?' is dropped: "?x=1&y=2" becomes "x=1&y=2".
        command = command.Substring(qm + 1);
      }

      if (command.Length > 0)
      {
        return new QueryString(NetUtils.queryStringToHashtable(command), command);
      }
      else
      {
        // A query that was just "?" ends here with an empty table.
        return new QueryString(queryArgs, command);
      }
    }
    protected void processPost(string url,
      string queryString,
      string payload,
      string contentType,
      Connection con)
    {
      try
      {
        IHttpServer ihttp = findServerFromUrl(url);
        if (ihttp != null)
        {
          // Runs on the main thread via DoPost; the query string is parsed into arguments only
          // now.
          Response r = ihttp.processPost(payload, contentType, con.HostName, urlArgs(queryString));

          byte[] rs = r.Reply;
          if (rs.Length == 0)
          {
            // An empty reply still answers 200, as text/html with zero length and no body.
            con.sendOk("text/html", 0);
          }
          else
          {
            con.sendOk(r.sendFormat, rs.Length);
            con.sendData(rs);
          }
        }
        else
        {
          con.sendError(404, "Not Found");
        }
      }
      catch (Exception e)
      {
        // Exceptions are only logged; nothing is sent to the connection from here.
        Tracer.Error("Failed to process post: " + e);
      }
    }

    protected void sendScript(string path,
      string queryString,
      Connection con)
    {
      try
      {
        IHttpServer ihttp = findServerFromUrl(path);
        if (ihttp != null)
        {
          // The GET path mirrors processPost: the same 404, empty-reply and exception handling,
          // without a payload.
          Response r = ihttp.processGet(urlArgs(queryString), con.HostName);

          byte[] rs = r.Reply;
          if (rs.Length == 0)
          {
            con.sendOk("text/html", 0);
          }
          else
          {
            con.sendOk(r.sendFormat, rs.Length);
            con.sendData(rs);
          }
        }
        else
        {
          con.sendError(404, "Not Found");
        }
      }
      catch (Exception e)
      {
        Tracer.Error("Failed to process post: " + e);
      }

    }

    private IHttpServer findServerFromUrl(string url)
    {
      // The URL arrives without its leading slash, so "mediascape/Weather" splits into
      // "mediascape" and "Weather", and the second part names the server.
      string[] urlArray = url.Split('/');
      if (urlArray.Length < 2)
      {
        return null;
      }
      //make sure we lowercase the second compare element
      urlArray[1] = urlArray[1].ToLower();
      // Names are compared case-insensitively and the first matching server item wins; no match
      // returns null, which callers answer with 404.
      foreach (object item in Items)
      {
        IHttpServer server = item as IHttpServer;
        if (server != null && server.Name.ToLower() == urlArray[1])
        {
          return (server);
        }
      }
      return (null);
    }
  }

  /// <summary>
  /// Abstract base for the server items this collection routes to: subclasses build the Response
  /// for a GET from the parsed query, and for a POST or PUT from the raw body, content type and
  /// query.
  /// </summary>
  public abstract class IHttpServer : RenamableScriptObject, IHttp
  {
    public abstract Response processGet(QueryString queryArgs, string hostName);
    public abstract Response processPost(string payload, string contentType, string hostName, QueryString queryArgs);

    protected IHttpServer()
      : base()
    {
    }
  }
}
