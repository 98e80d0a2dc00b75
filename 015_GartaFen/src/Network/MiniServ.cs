/*
 * A small HTTP server. MiniServ listens on a TCP port from a background thread and wraps each
 * accepted socket in a Connection. Each Connection receives data asynchronously and appends it to
 * one text buffer, re-parsing the header each time, until the request looks complete. It then
 * dispatches on the method prefix to MiniServ's doGet, doPost, doPut or doDelete, which raise the
 * matching event. Handlers answer through the connection's send methods before returning, because
 * the socket is closed once the handler returns.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using GartaFen.Core;
using GartaFen.Core.Utils;

namespace GartaFen.Network
{
    public class Connection
    {

        private readonly Socket socket;
        /// <summary>
        /// Shared by all connections as both the buffer size and the receive chunk size; the
        /// constructor resets values below 1 to 1024.
        /// </summary>
        internal static int initialLength = 1024;
        private readonly byte[] buffer;
		/// <summary>
		/// Request header fields, cleared and rebuilt on every ReadHeader call; StringDictionary
		/// keys are case-insensitive, so "content-length" also matches.
		/// </summary>
		protected StringDictionary parameters;
        /// <summary>
        /// All text decoded so far for this request; the header is re-parsed from its start after
        /// every receive.
        /// </summary>
        private string data = "";
		private string command = "";
		private string payload = "";
		private long payloadLength = -1;

		/// <summary>
		/// Set once a blank line ends the header and never reset, so later receives only extend the
		/// payload.
		/// </summary>
		private bool readEndOfHeader = false;

		public long PayloadLength
		{
			get { return payloadLength; }
			set { payloadLength = value; }
		}

		private readonly MiniServ parent;
		/// <summary>
		/// Sent as the Server header in sendOk and sendError replies.
		/// </summary>
		private readonly string ourServerID = "mscape player " + TypeUtils.GetAssemblyVersion(System.Reflection.Assembly.GetExecutingAssembly(), false);
		private readonly string hostName = "";

		public Connection(Socket socket, MiniServ parent)
		{
			this.socket = socket;
			this.parent = parent;
			socket.ReceiveTimeout = 100;

			// If the remote endpoint can't be read, HostName stays an empty string.
			try
			{
				IPEndPoint ipEndPoint = (IPEndPoint)socket.RemoteEndPoint;
				IPAddress address = ipEndPoint.Address;
				hostName = ipEndPoint.Address.ToString();
			}
			catch (Exception e)
			{
				Tracer.Error("MiniServ: Could not determine endpoint address:" + e);
			}


			Tracer.Debug("Got a connection from " + socket.RemoteEndPoint.ToString());

			if (initialLength < 1)
			{
				initialLength = 1024;
			}
			buffer = new byte[initialLength];
			parameters = new StringDictionary();

			try
			{
				if (socket != null)
				{
					// The first receive; ReceiveCallBack keeps re-arming itself on this same
					// buffer until the request is judged complete.
					socket.BeginReceive(buffer, 0, initialLength, System.Net.Sockets.SocketFlags.Partial,
						new System.AsyncCallback(ReceiveCallBack), this);
				}
			}

			catch ( Exception e )
			{
				Tracer.Error( "MiniServ: error receiving data: " + e);
			}


		}

		/// <summary>
		/// Runs on each completed receive. It appends the chunk to data, re-parses the header and
		/// decides whether another receive is needed; if not, it dispatches the request and closes
		/// the socket. A zero-byte read, meaning the peer closed, also leads to dispatch with
		/// whatever was parsed, so an empty command gets a 405.
		/// </summary>
		private void ReceiveCallBack(IAsyncResult ar)
		{
			Connection thisCon = (Connection)ar.AsyncState;

			TextReader tr = null;


			bool wantToReceiveMore = false;

			try
			{
				int readThisTime = thisCon.socket.EndReceive(ar);

				List<System.Net.Sockets.Socket> checkSocket = new List<System.Net.Sockets.Socket>(1);

				if (readThisTime > 0)
				{
					// convert the data received into a string and 
					// append to data, just in case we haven't received all the data yet
					thisCon.data += NetUtils.UTF8ByteArrayToString(thisCon.buffer, true, readThisTime);

					// Returns a reader positioned just after the blank line when the header has
					// ended, so ReadToEnd below yields only the body.
					tr = ReadHeader(thisCon);

					if (thisCon.readEndOfHeader)
					{
						// Reassigned from the full accumulated text each time, so it always holds
						// the whole body received so far.
						thisCon.payload = tr.ReadToEnd();

						// payload may be fragmented this time
						if (false == thisCon.command.StartsWith("GET"))
						{
							if (thisCon.parameters.ContainsKey("Content-Length"))
							{
								string lenString = thisCon.parameters["Content-Length"];
								long contentLength = 0;
								try
								{
									// An unparsable length leaves 0, which makes the body count as
									// already complete.
									contentLength = long.Parse(lenString);
								}
								catch (Exception)
								{
									Tracer.Warning("Couldn't parse the content length ({0})", lenString);
								}

								// Compares bytes, not characters: with Content-Length 10 and a
								// payload of "héllo" (6 UTF-8 bytes), another receive is started.
								if (contentLength > Encoding.UTF8.GetByteCount(thisCon.payload))
								{
									wantToReceiveMore = true;
								}
							}
							else if (thisCon.parameters.ContainsKey("Transfer-Encoding"))
							{
								Tracer.Warning("ReceiveCallback: Got a Transfer-Encoding request, don't know what to do with it.");
							}
						}
					}
					else
					{
						// end of header has not been seen
						wantToReceiveMore = true;
					}

					// Keep reading if we've filled the buffer, unless the header has ended and a
					// GET or a Content-Length already says the request is complete.
					checkSocket.Add(thisCon.socket);
					// Select's timeout is in microseconds, and it removes the socket from the list
					// unless it is readable, so a non-empty list means more data, or a close, is
					// already waiting.
					System.Net.Sockets.Socket.Select(checkSocket, null, null, 50);
					// Example: 1024 bytes read and the header not yet ended, so keep reading; a
					// full buffer alone does not force a read once a GET or a Content-Length has
					// settled completeness.
					if (readThisTime == initialLength && !(thisCon.readEndOfHeader && (thisCon.command.StartsWith("GET") || thisCon.parameters.ContainsKey("Content-Length"))))
					{
						wantToReceiveMore = true;
					}
					else if (checkSocket.Count > 0)
					{
						wantToReceiveMore = true;
					}

					if (wantToReceiveMore)
					{
						thisCon.socket.BeginReceive( thisCon.buffer, 0, initialLength, System.Net.Sockets.SocketFlags.Partial,
							new System.AsyncCallback(ReceiveCallBack), thisCon);
					}
				}

				if (false == wantToReceiveMore)
				{
					// we can assume that all data has been read
					Tracer.Debug("MiniServ: " + thisCon.command);

					// StringDictionary returns null for a missing key, hence the fallback to "".
					string userAgent = thisCon.parameters["User-Agent"];
					if (userAgent == null) userAgent = "";

					string cmdString = CommandArg( thisCon.command );
					if (cmdString == null) cmdString = "";

					string contentType = thisCon.parameters["Content-Type"];
					if (contentType == null) contentType = "";

					string payload = thisCon.payload;
					if (payload == null) payload = "";

					// Prefix matching on the request line, so "GET /x HTTP/1.1" dispatches to
					// doGet.
					if (thisCon.command.StartsWith("GET"))
					{
						thisCon.parent.doGet(cmdString, thisCon, userAgent);
					}
					else if (thisCon.command.StartsWith("POST"))
					{
						thisCon.parent.doPost(cmdString, payload, contentType, thisCon, userAgent);
					}
					else if (thisCon.command.StartsWith("PUT"))
					{
						thisCon.parent.doPut(cmdString, payload, contentType, thisCon, userAgent);
					}
					else if (thisCon.command.StartsWith("DELETE"))
					{
						thisCon.parent.doDelete(cmdString, thisCon, userAgent);
					}
					else
					{
						thisCon.sendError(405, "Method Not Allowed");
					}

					// A 2-second linger lets response bytes still queued be sent before Close
					// tears the connection down.
					thisCon.socket.LingerState = new LingerOption(true, 2);

					// if we don't do this then the client will be left hanging
					thisCon.socket.Close();
				}
			}
			catch (SocketException e)
			{
				Tracer.Error("MiniServ: Caught Socket exception " + e);
			}
			catch (IOException e)
			{
				Tracer.Error("MiniServ: Caught IO exception " + e);
			}
		}

	  public string HostName
	  {
		get{ return hostName;}
	  }

		/// <summary>
		/// The first non-empty line becomes the command. Later lines are split at their first
		/// colon, and lines with no colon or with a leading colon are dropped. A repeated header
		/// keeps its last value. Parsing stops at the first blank line or at the end of the text.
		/// </summary>
		private static TextReader ReadHeader(Connection thisCon)
		{
			TextReader data = new StringReader(thisCon.data);
			string header;
			bool first = true;

			thisCon.parameters.Clear();
			while ((header = data.ReadLine()) != null && header.Length > 0)
			{
				if (first)
				{
					thisCon.command = header;
					first = false;
				}
				else
				{
					int separatorIndex = header.IndexOf(":");
					if (separatorIndex > 0)
					{
						thisCon.parameters[header.Substring(0, separatorIndex).Trim()] = header.Substring(separatorIndex + 1).Trim();
					}
				}
			}

			// A null header means the text ran out before a blank line, so the header is still
			// incomplete and readEndOfHeader stays false.
			if ((header != null) && (header.Length == 0))
			{
				// cache the remaining text as payload
				thisCon.readEndOfHeader = true;
			}

			return data;
		}

		/// <summary>
		/// Skips leading whitespace and then the method token, and returns the rest trimmed.
		/// Example: "GET /index.html HTTP/1.1" gives "/index.html HTTP/1.1", so the protocol
		/// version stays in the argument. A command with no second token gives an empty string.
		/// </summary>
		protected static string CommandArg(string command)
		{
			int argStart = 0;
			while (argStart < command.Length && Char.IsWhiteSpace(command,argStart))
			{
				argStart++;
			}
			if (argStart >= command.Length)
			{
				return String.Empty;
			}
			while (argStart < command.Length && ! Char.IsWhiteSpace(command, argStart))
			{
				argStart++;
			}
			if (argStart >= command.Length)
			{
				return String.Empty;
			}

			return command.Substring(argStart).Trim();
		}

		/// <summary>
		/// Throws when the file does not exist; otherwise it sends the file in blocking 2048-byte
		/// chunks and logs any read or send error instead of rethrowing it.
		/// </summary>
		public static void sendfile(string path, Socket soc)
		{
			if (!File.Exists(path))
			{
				throw new Exception("MiniServ: missing file: sendfile({0})" + path);
			}
			Tracer.Debug("MiniServ: sending file '{0}'", path);
			byte[] buf = new byte[2048];
			try
			{
				int thisRead;
				FileStream fs = File.OpenRead(path);
				while ((thisRead = fs.Read(buf, 0, 2048)) > 0)
				{
					soc.Send(buf, thisRead, SocketFlags.None);
				}
				fs.Close();
			}
			catch (Exception e)
			{
				Tracer.Error("MiniServ: Sendfile exception " + e);
			}
		}

		/// <summary>
		/// Encodes as UTF-8 and sends with a blocking call; failures are logged, not thrown.
		/// </summary>
		public void sendString(string msg)
		{
			byte[] b = Encoding.UTF8.GetBytes(msg);
			try 
			{
				socket.Send(b, b.Length, SocketFlags.None );
			}
			catch (Exception e)
			{
				Tracer.Error("MiniServ: sendString Exception:{0} ", e);
			}
		}

		public void sendData( byte[] msg)
		{
			try
			{
				socket.Send(msg, msg.Length, SocketFlags.None );
			}
			catch (Exception e)
			{
				Tracer.Error("MiniServ: sendString Exception:{0} ", e);
			}
		}


        /// <summary>
        /// Writes only a status line and headers with Content-Length 0; no body follows.
        /// </summary>
        public void sendError(int errno, string errString)
        {
            sendString($"HTTP/1.1 {errno} {errString}\r\n");
            sendString($"Date:{DateTime.Now}\r\n");
            sendString($"Server:{ourServerID}\r\n");
            sendString("Content-Type: text/html; charset=utf-8\r\n");
            sendString("Content-Length: 0\r\n");
            sendString("Connection: close\r\n\r\n");
        }

		/// <summary>
		/// Declares a zero-length body; a handler sending content should call the overload with its
		/// byte count.
		/// </summary>
		public void sendOk(string contentType)
		{
            sendOk(contentType, 0);
		}

        public void sendOk(string contentType, int contentLength)
        {
            sendString("HTTP/1.1 200 OK\r\n");
            sendString($"Date:{DateTime.Now}\r\n");
            sendString($"Server:{ourServerID}\r\n");
            sendString("Content-Length:" + contentLength + "\r\n");
            sendString("Connection: close\r\n");
            // The charset is appended here, so callers pass a bare media type such as
            // "text/plain".
            sendString("Content-Type: " + contentType + "; charset=utf-8\r\n\r\n");
        }
	}

	public class MiniServ
	{
		public delegate void PostEventHandler(string argument, string payload, string contentType, Connection thisCon, string userAgent);
		public delegate void CommandEventHandler(string argument, Connection thisCon, string userAgent);

		/// <summary>
		/// Raised from the receive-callback thread; a handler must write its whole reply before
		/// returning, because the socket is closed right after.
		/// </summary>
		public event PostEventHandler POST;
		public event CommandEventHandler GET;
		public event PostEventHandler PUT;
		public event CommandEventHandler DELETE;

		protected string HostName
		{
			get {return hname; }
		}
		protected IPAddress CurrentAddress
		{
			get {return ia; }
		}

		public int Port
		{
			get {return serverPort; }
			set {serverPort = value; }
		}
    
		private bool enabled = true;
    
		[Browsable(false)]
		public bool Running
		{
  
			get {return ready;}

		}
    
		private IPAddress ia;
		private int serverPort;
		private Thread runningThread;
		private TcpListener ServerListener;
		private string hname;
		private bool ready;

		/// <summary>
		/// Port 81 unless changed before Run.
		/// </summary>
		public MiniServ()
		{
			Port = 81;
		}

		public void Dispose()
		{
			Stop();
		}

    
		/// <summary>
		/// Called at the start of runThread, before the listener is created; a port of 0 is
		/// rejected.
		/// </summary>
		protected virtual void checkCanRun()
		{
			if (serverPort == 0)
			{
				throw new Exception("MiniServ: Configuration Error: Port not set");
			}
		}

		[Browsable(false)]
		public void Run() 
		{
			// A second Run aborts the previous listening thread before starting a new one.
			if (runningThread != null)
			{
				runningThread.Abort();
			}
			runningThread = new Thread(new ThreadStart(this.runThread));
			runningThread.IsBackground = true;
			runningThread.Start();
		}
    
		[Browsable(false)]
		public void Stop()
		{
			if (runningThread != null)
			{
				try
				{
					// Stopping the listener first makes the blocking AcceptSocket in loop fail,
					// ending the accept loop.
					ServerListener.Stop();
					runningThread.Abort();
				}
				finally
				{
					runningThread = null;
				}
			}
		}
    
    
		private void runThread()
		{

			checkCanRun();
			try
			{
				// IPAddress.Any listens on every local interface.
				ServerListener = new TcpListener(System.Net.IPAddress.Any, serverPort);
				ServerListener.Start(); 
				// Running reports true only between a successful listener start and the finally
				// block below.
				ready = true;
				loop();
			}
			catch (Exception e)
			{
				Tracer.Error("Can't run miniServ: " + e);
			}
			finally
			{     
				ServerListener.Stop();
				ready = false;
				Tracer.Error("MiniServ::run() terminated at: {0}", DateTime.Now);
			}
		}
    
		// loop: loop forever waiting for connection requests, then process them
		private void loop()
		{
			Tracer.Debug("MiniServ: server started");

			// Never returns normally; it ends only through an exception, such as the listener
			// being stopped or the thread being aborted.
			while (true)
			{
				//create a new socket and bind it to the completed connection
				new Connection (ServerListener.AcceptSocket(), this);
			}
		}
	
		/// <summary>
		/// Each do method raises its event only when a handler is subscribed; with none, nothing is
		/// written and the caller just closes the socket.
		/// </summary>
		internal void doPost(string argument, string payload, string contentType, Connection thisCon, string userAgent)
		{
		  if (POST != null)
		  {
			POST(argument, payload, contentType, thisCon, userAgent);
		  }
		}
		internal void doGet(string argument, Connection thisCon, string userAgent)
		{
		  if (GET != null)
		  {
			GET(argument, thisCon, userAgent);
		  }
		}

		internal void doPut(string argument, string payload, string contentType, Connection thisCon, string userAgent)
		{
		  if (PUT != null)
		  {
			PUT(argument, payload, contentType, thisCon, userAgent);
		  }
		}
		internal void doDelete(string argument, Connection thisCon, string userAgent)
		{
		  if (DELETE != null)
		  {
			DELETE(argument, thisCon, userAgent);
		  }
		}

	}
}
