/*
 * Tests state, tool, network and device objects by building them, saving them into a mediascape
 * file in a per-test temp folder and loading it through the shared manager, which compiles their
 * handler code. Tests then fetch the loaded copies by name or type, drive them, and pump the
 * message loop while timers, scans, server threads and web requests finish. Handler code mostly
 * appends to or sets a Text or Number that the assertions read back. HTTP tests use local
 * listeners on loopback ports found by FreePort, and the class shares the "BlueTools radio"
 * collection fixture, whose settings file the Bluetooth test rewrites.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Hardware;
using GartaFen.Network;
using GartaFen.State;
using GartaFen.Tools;
using Xunit;

namespace NetStateTests
{
	/// <summary>
	/// 015's jobs in a mediascape loaded by the core tests' MediascapeManager (the manager and the
	/// handlers use static events, so the process has one), with its handlers' code compiled and run.
	/// </summary>
	[Collection("BlueTools radio")]
	public class NetStateTests
	{
		static readonly MediascapeManager Manager = GartaFenCoreTests.GartaFenCoreTests.Manager;
		/// <summary>
		/// A unique folder per test; the mediascape is saved here, and the words file, the logger's
		/// _Logger folder and the access point list below all live in it.
		/// </summary>
		readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "net" + Guid.NewGuid().ToString("N"))).FullName;

		// The radio's settings file names the Bluetooth devices in range.
		public NetStateTests(global::Tests.BlueToolsRadio radio)
		{
			// A control created on the test thread is registered as MainThreadControl's control
			// before any mediascape loads.
			Control main = new Control();
			main.CreateControl();
			MainThreadControl.Instance.Control = main;
		}

		/// <summary>Saves a mediascape with a State and a Tools section holding these objects, and loads it.</summary>
		Mediascape Load(object[] state, params object[] tools)
		{
			// Each object in tools goes into Sensors if it is an ISensor and into Tools otherwise,
			// e.g. a GPS lands in Sensors and a Timer in Tools.
			Mediascape scape = new Mediascape();
			GartaFen.State.State stateSection = new GartaFen.State.State();
			Tools toolsSection = new Tools();
			scape.Items.Add(stateSection);
			scape.Items.Add(toolsSection);
			foreach (object o in state) stateSection.Items.Add(o);
			GartaFen.Sensors.Sensors sensors = new GartaFen.Sensors.Sensors();
			scape.Items.Add(sensors);
			foreach (object o in tools) (o is GartaFen.Core.Interfaces.ISensor ? sensors.Items : toolsSection.Items).Add(o);
			string file = Path.Combine(_dir, "scape.msl");
			// Every call overwrites the same scape.msl, so a second Load in one test replaces the
			// first mediascape's file.
			scape.Save(file);
			// The objects built here hear the Loaded event too: emptied, their servers don't start.
			foreach (object o in tools)
				if (o is GartaFen.Core.Interfaces.IScriptCollection)
					((GartaFen.Core.Interfaces.IScriptCollection)o).Items.Clear();
			// The returned mediascape holds new objects read from the file; the objects passed in
			// only serve to write it, so tests fetch the loaded ones with Get.
			return Manager.Load(file, false);
		}

		/// <summary>
		/// Looks up a loaded object by name in the current mediascape and casts it; a wrong T
		/// throws InvalidCastException.
		/// </summary>
		static T Get<T>(string name) { return (T)MediascapeManager.Mediascape.GetScriptObject(name); }

		static void PumpUntil(Func<bool> done, double seconds)
		{
			// Returns when done is true or when the time runs out, without failing on timeout;
			// with done always false it simply pumps for the whole time.
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end)
				Application.DoEvents();
		}

		[Fact]
		public void StateGroupIsSavedAndLoadedBack()
		{
			StateGroup store = new StateGroup { Name = "store", Filename = "prefs" };
			store.Items.Add(new Number { Name = "score" });
			store.Items.Add(new Text { Name = "player" });
			Load(new object[] { store });
			// store is rebound to the loaded group; the values set next belong to the loaded
			// Number and Text.
			store = Get<StateGroup>("store");
			Get<Number>("score").Value = 12;
			Get<Text>("player").Value = "Ann";
			store.Save();
			Assert.Equal(StateGroup.StoreStatus.SaveSuccess, store.Status);

			// Clearing the values before Load shows they come back from the saved "prefs" store.
			Get<Number>("score").Value = 0;
			Get<Text>("player").Value = "";
			store.Load();
			Assert.Equal(StateGroup.StoreStatus.LoadSuccess, store.Status);
			Assert.Equal(12, Get<Number>("score").Value);
			Assert.Equal("Ann", Get<Text>("player").Value);
		}

		[Fact]
		public void StateListAddAndRemoveKeepTheCurrentEntry()
		{
			StateList list = new StateList { Name = "list" };
			list.Items.Add(new Text { Name = "word" });
			Load(new object[] { list });
			list = Get<StateList>("list");
			Text word = Get<Text>("word");
			// Each Add starts a new entry and the value set after it fills that entry, giving "a",
			// "b", "c" at indices 0 to 2.
			foreach (string w in new[] { "a", "b", "c" })
			{
				list.Add();
				word.Value = w;
			}
			list.Index = 1;
			Assert.Equal("b", word.Value);

			// Removing entry 0 shifts "b" to index 0 and the index follows it; later, removing the
			// current entry at 1 ("c") leaves one entry with "b" current.
			list.RemoveAt(0);
			Assert.Equal(0, list.Index);
			Assert.Equal("b", word.Value);
			list.Index = 1;
			Assert.Equal("c", word.Value);
			list.RemoveAt(1);
			Assert.Equal(1, list.Length);
			Assert.Equal("b", word.Value);
		}

		[Fact]
		public void StateMachineEntersStatesAndRunsTheirHandlers()
		{
			Text log = new Text { Name = "log" };
			StateMachine machine = new StateMachine();
			Mstate a = new Mstate { Name = "a" }, b = new Mstate { Name = "b" };
			machine.Items.Add(a);
			machine.Items.Add(b);
			a.OnLeave.Code = "log.Value += \"leave a;\";";
			b.OnEnter.Code = "log.Value += \"enter b from \" + LastStateName + \";\";";
			Load(new object[] { log }, machine);
			new StateMachine();

			// Entering b while a is active runs a's OnLeave before b's OnEnter, with LastStateName
			// then "a", giving "leave a;enter b from a;".
			Get<Mstate>("a").Enter();
			Get<Mstate>("b").Enter();
			// The machine has no name set and is found under "StateMachine".
			Assert.Equal("b", Get<StateMachine>("StateMachine").ActiveState);
			Assert.True(Get<Mstate>("b").Active);
			Assert.False(Get<Mstate>("a").Active);
			Assert.Equal("leave a;enter b from a;", Get<Text>("log").Value);
		}

		[Fact]
		public void AlarmRingsOnceAndStops()
		{
			Number rings = new Number { Name = "rings" };
			GartaFen.Tools.Timer timer = new GartaFen.Tools.Timer();
			Alarm alarm = new Alarm { Name = "alarm", Period = 1 };
			alarm.OnRing.Code = "rings.Value = rings.Value + 1;";
			timer.Items.Add(alarm);
			// The GPS's types add a second "using System" to the script, which must not stop it.
			Load(new object[] { rings }, timer, new GartaFen.Location.GPS());

			Get<Alarm>("alarm").Start();
			Assert.True(Get<Alarm>("alarm").Running);
			// The first ring is awaited for up to 3 seconds; the extra 1.2 seconds give time for a
			// second ring after the 1-second period, and none may come.
			PumpUntil(() => Get<Number>("rings").Value > 0, 3);
			PumpUntil(() => false, 1.2);
			Assert.Equal(1, Get<Number>("rings").Value);
			Assert.False(Get<Alarm>("alarm").Running);
			// A period under half a second still rings after a whole second.
			Assert.Equal(1, new Alarm { Period = 0.3 }.Period);
		}

		[Fact]
		public void WiFiBaseStationsAreFoundAndLost()
		{
			// The stand-in board's wireless adapter reads the access points in range from this folder.
			Environment.SetEnvironmentVariable("WINCE_DEVICE", _dir);
			// Each line names one access point, MAC address first and SSID last.
			string inRange = Path.Combine(_dir, "accesspoints.txt");
			File.WriteAllText(inRange, "00:11:22:33:44:55 -60 lab\n0A:0B:0C:0D:0E:0F -85 hall\n");
			Text seen = new Text { Name = "seen" };
			GartaFen.Device.WiFiBaseStations built = new GartaFen.Device.WiFiBaseStations();
			built.FoundNewAP.Code = "seen.Value += \"+\" + SSID;";
			built.LostAp.Code = "seen.Value += \"-\" + MAC;";
			built.OnScan.Code = "seen.Value += APsFound.Count;";
			Load(new object[] { seen }, built);
			// The built object is disposed once the file is loaded; the test works on the loaded
			// copy found under its name.
			built.Dispose();
			GartaFen.Device.WiFiBaseStations wifi = Get<GartaFen.Device.WiFiBaseStations>(built.Name);
			wifi.ScanInterval = 3;
			wifi.WiFiEnabled = true;

			PumpUntil(() => Get<Text>("seen").Value.Length > 0, 5);
			// FoundNewAP adds "+" and the SSID for each new point, then OnScan adds the count, so
			// the first scan gives "+lab+hall2", 10 characters; the next wait ends when anything
			// more is appended.
			Assert.Equal("+lab+hall2", Get<Text>("seen").Value);
			// Dropping the hall line makes the next scan raise LostAp with its MAC and report 1
			// point found.
			File.WriteAllText(inRange, "00:11:22:33:44:55 -60 lab\n");
			PumpUntil(() => Get<Text>("seen").Value.Length > 10, 5);
			Assert.Equal("+lab+hall2-0A:0B:0C:0D:0E:0F1", Get<Text>("seen").Value);
			wifi.Dispose();
		}

		[Fact]
		public void ABluetoothDeviceThatLeavesIsLostAndFoundAgain()
		{
			// The BLUETOOLS_CONFIG variable points at the radio's settings file; both keeps its
			// full text so it can be restored.
			string config = Environment.GetEnvironmentVariable("BLUETOOLS_CONFIG"), both = File.ReadAllText(config);
			Text seen = new Text { Name = "seen" };
			GartaFen.Bluetooth.BluetoothDevices built = new GartaFen.Bluetooth.BluetoothDevices();
			built.OnDeviceLost.Code = "seen.Value += \"-\" + ID;";
			GartaFen.Bluetooth.BluetoothDevice phone = new GartaFen.Bluetooth.BluetoothDevice { Name = "phone", ID = "Phone" };
			phone.OnEncountered.Code = "seen.Value += \"+phone\";";
			phone.OnLost.Code = "seen.Value += \"-phone\";";
			built.Items.Add(phone);
			Load(new object[] { seen }, built);
			built.Dispose();
			GartaFen.Bluetooth.BluetoothDevices devices = Get<GartaFen.Bluetooth.BluetoothDevices>(built.Name);
			devices.StartBTDiscovery();
			Assert.Equal("+phone", Get<Text>("seen").Value);

			// The next discoveries, as the 30-second timer makes them.
			File.WriteAllText(config, both.Substring(0, both.IndexOf("device 00:1B")));
			devices.StartBTDiscovery();
			// On loss the collection's OnDeviceLost runs first with the ID "Phone", then the
			// device's own OnLost; restoring the file makes the phone encountered again.
			Assert.Equal("+phone-Phone-phone", Get<Text>("seen").Value);
			File.WriteAllText(config, both);
			devices.StartBTDiscovery();
			Assert.Equal("+phone-Phone-phone+phone", Get<Text>("seen").Value);
			devices.Dispose();
		}

		[Fact]
		public void LoggerWritesItsFile()
		{
			Logger logger = new Logger();
			logger.Filename = "walk";
			Load(new object[0], logger);

			// The logger is found by its default name "Logger"; its file ends up as
			// _Logger/walk.txt under the test folder.
			Get<Logger>("Logger").LogToFile("started");
			Get<Logger>("Logger").WriteHeader("Door", 3);
			Get<Logger>("Logger").Dispose();

			string[] lines = File.ReadAllLines(Path.Combine(_dir, "_Logger", "walk.txt"));
			// Each line starts with the time as hh:mm:ss and a comma; WriteHeader writes HEADER
			// followed by its two values.
			Assert.Matches(@"^\d\d:\d\d:\d\d,started$", lines[0]);
			Assert.EndsWith(",HEADER,Door,3", lines[1]);
		}

		[Fact]
		public void WordListFindsAWord()
		{
			File.WriteAllLines(Path.Combine(_dir, "words.txt"), new[] { "apple", "pear", "apple" });
			WordList words = new WordList { Name = "words", Datafile = "words.txt" };
			Load(new object[0], words);

			words = Get<WordList>("words");
			words.Load();
			// The lookup is case-sensitive, and the duplicate "apple" counts once, so three lines
			// give a length of 2.
			Assert.True(words.WordExists("pear"));
			Assert.False(words.WordExists("Pear"));
			Assert.Equal(2, words.ListLength);
			Assert.Single(words.Commands);
		}
		static int FreePort()
		{
			// Port 0 lets the system pick a free loopback port, which is read and released for the
			// test to bind again.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		static string Pumped(Func<string> request)
		{
			// The blocking request runs on a pool thread while the test thread pumps messages for
			// up to 10 seconds; GetAwaiter().GetResult rethrows the request's own exception, such
			// as a WebException, instead of an AggregateException.
			Task<string> t = Task.Run(request);
			PumpUntil(() => t.IsCompleted, 10);
			return t.GetAwaiter().GetResult();
		}

		[Fact]
		public void MiniServAnswersGetAndPostThroughAServersHandlers()
		{
			HTTP http = new HTTP();
			http.Port = FreePort();
			HttpServer server = new HttpServer { Name = "srv" };
			server.OnGet.Code = "srv.Reply(\"hello \" + QueryArgs.GetValue(\"name\") + \" from \" + HostName);";
			server.OnPost.Code = "srv.Reply(\"score \" + IncomingData.FindTextNamed(\"score\"));";
			http.Items.Add(server);
			Load(new object[0], http);
			// The server starts listening on its own thread: the first request waits for it.
			MiniServ mini = (MiniServ)typeof(HTTP).GetField("miniServer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MediascapeManager.Mediascape.GetScriptObjectsOfType(typeof(HTTP).ToString())[0]);
			PumpUntil(() => mini.Running, 5);
			// Requests reach a server under /mediascape/ followed by its name, srv.
			string url = "http://127.0.0.1:" + http.Port + "/mediascape/srv";

			// "%20" in the query is decoded, so the name arrives as "Ann Lee".
			Assert.Equal("hello Ann Lee from 127.0.0.1", Pumped(() => new WebClient().DownloadString(url + "?name=Ann%20Lee")));
			Assert.Equal("score 5", Pumped(() => { WebClient c = new WebClient(); c.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded"; return c.UploadString(url, "score=5"); }));
			// Each pair is decoded once it is split off: an encoded '&' or '=' stays in its value, a '+' is a space.
			Assert.Equal("score 5&x=1 6", Pumped(() => { WebClient c = new WebClient(); c.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded"; return c.UploadString(url, "score=5%26x%3D1+6&y=2"); }));
			Assert.Equal("hello A&B from 127.0.0.1", Pumped(() => new WebClient().DownloadString(url + "?name=A%26B")));
			// A request that fills the server's buffer exactly is answered.
			string head = "GET /mediascape/srv?name=";
			string tail = " HTTP/1.0\r\nHost: 127.0.0.1\r\n\r\n";
			// head is 25 characters and tail 30, so pad is 1024 - 25 - 30 = 969 letters and the
			// request is exactly 1024 bytes.
			string pad = new string('a', 1024 - head.Length - tail.Length);
			Assert.EndsWith("hello " + pad + " from 127.0.0.1", Pumped(() =>
			{
				// ReadToEnd returns once the server closes the connection, with the 5-second
				// receive timeout as a limit; the reply includes the status line and headers,
				// hence EndsWith.
				using (TcpClient raw = new TcpClient("127.0.0.1", http.Port))
				{
					raw.ReceiveTimeout = 5000;
					byte[] request = Encoding.ASCII.GetBytes(head + pad + tail);
					raw.GetStream().Write(request, 0, request.Length);
					return new StreamReader(raw.GetStream()).ReadToEnd();
				}
			}));
			// "srvx" names no server, so the reply is 404 and WebClient throws a WebException
			// carrying the response.
			WebException missing = Assert.Throws<WebException>(() => Pumped(() => new WebClient().DownloadString(url + "x")));
			Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)missing.Response).StatusCode);
			Manager.Unload();
		}

		[Fact]
		public void NetConnectionChecksItsDestinationWithoutHoldingTheWindow()
		{
			// A destination that takes the connection and never answers.
			TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			DateTime start = DateTime.Now;
			GartaFen.Device.NetConnection built;
			// Load has to return in under 4 seconds although the silent destination's check is
			// allowed its 5-second Timeout.
			Load(new object[0], built = new GartaFen.Device.NetConnection { Destination = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/", Timeout = 5 });
			Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(4));

			int port = FreePort();
			HttpListener site = new HttpListener();
			site.Prefixes.Add("http://127.0.0.1:" + port + "/");
			site.Start();
			// The site answers only the first request it gets, with an empty response.
			site.BeginGetContext(ar => site.EndGetContext(ar).Response.Close(), null);
			GartaFen.Device.NetConnection net = (GartaFen.Device.NetConnection)MediascapeManager.Mediascape.GetScriptObjectsOfType(typeof(GartaFen.Device.NetConnection).ToString())[0];
			// Disabling, changing Destination and enabling again makes the loaded connection check
			// the new address.
			net.Enabled = false;
			net.Destination = "http://127.0.0.1:" + port + "/";
			net.Enabled = true;
			PumpUntil(() => net.ConnectedToDestination, 10);
			Assert.True(net.ConnectedToDestination);
			built.Dispose();
			// The next mediascape loads without the unloaded connection hearing it.
			Load(new object[0]);
			site.Stop();
			silent.Stop();
		}

		[Fact]
		public void RequestFillsAStateGroupFromJson()
		{
			int port = FreePort();
			HttpListener site = new HttpListener();
			site.Prefixes.Add("http://127.0.0.1:" + port + "/");
			site.Start();
			// Each call answers exactly one next request with the given content type and body; a
			// null type also sets status 500.
			Action<string, string> serve = (type, reply) => site.BeginGetContext(ar => {
				HttpListenerContext c = site.EndGetContext(ar);
				if (type == null) c.Response.StatusCode = 500;
				byte[] body = Encoding.UTF8.GetBytes(reply);
				c.Response.ContentType = type;
				c.Response.OutputStream.Write(body, 0, body.Length);
				c.Response.Close();
			}, null);
			serve("application/json", "{\"result\": {\"score\": 7.5, \"name\": \"Ann\"}}");
			StateGroup result = new StateGroup { Name = "result" };
			result.Items.Add(new Number { Name = "score" });
			result.Items.Add(new Text { Name = "name" });
			HTTP http = new HTTP();
			HttpRequester req = new HttpRequester { Name = "req" };
			StateList rows = new StateList { Name = "rows" };
			rows.Items.Add(new Number { Name = "n" });
			req.reply.Code = "IncomingData.ConvertDataTo(result); IncomingData.ConvertDataTo(rows);";
			req.replyFailed.Code = "failure.Value = Reason;";
			http.Items.Add(req);
			// The same reply code fills both result and rows; failure receives the Reason of a
			// failed request.
			Load(new object[] { result, rows, new Text { Name = "failure" } }, http);

			// Downloaded numbers have a decimal point, also where the machine's own numbers have a comma.
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// Under de-DE a comma is the decimal separator, so reading "7.5" by the thread's
			// culture would not give 7.5.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				Get<HttpRequester>("req").Get("http://127.0.0.1:" + port + "/score");
				// Get only starts the request; RequestPending turns false once the reply has been
				// handled.
				PumpUntil(() => !Get<HttpRequester>("req").RequestPending, 10);
				Assert.True(Get<HttpRequester>("req").LastRequestSucceeded);
				Assert.Equal(7.5, Get<Number>("score").Value);
				Assert.Equal("Ann", Get<Text>("name").Value);

				serve("application/xml", "<result><score>2.5</score></result>");
				Get<HttpRequester>("req").Get("http://127.0.0.1:" + port + "/score");
				PumpUntil(() => !Get<HttpRequester>("req").RequestPending, 10);
				Assert.Equal(2.5, Get<Number>("score").Value);

				// A character whose bytes arrive in two reads is read whole.
				string name = string.Concat(System.Linq.Enumerable.Repeat("\u00e9\u20ac", 2000));
				serve("application/json", "{\"result\": {\"score\": 1, \"name\": \"" + name + "\"}}");
				Get<HttpRequester>("req").Get("http://127.0.0.1:" + port + "/score");
				PumpUntil(() => !Get<HttpRequester>("req").RequestPending, 10);
				Assert.Equal(name, Get<Text>("name").Value);
			}
			finally
			{
				// Restored in finally so later tests run under the original culture even if an
				// assertion fails.
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
			// A list is emptied before each reply fills it.
			for (int i = 0; i < 2; i++)
			{
				serve("application/xml", "<data><rows><n>1</n></rows><rows><n>2</n></rows></data>");
				Get<HttpRequester>("req").Get("http://127.0.0.1:" + port + "/rows");
				PumpUntil(() => !Get<HttpRequester>("req").RequestPending, 10);
			}
			// The two-row reply arrived twice, yet the list ends with 2 entries, not 4.
			Assert.Equal(2, Get<StateList>("rows").Length);
			// A post that the server answers with an error is reported as failed.
			serve(null, "");
			// The reply to this post has status 500, no content type and an empty body.
			Get<HttpRequester>("req").PostText("http://127.0.0.1:" + port + "/score", "score=1");
			PumpUntil(() => !Get<HttpRequester>("req").RequestPending, 10);
			Assert.False(Get<HttpRequester>("req").LastRequestSucceeded);
			Assert.NotEqual("", Get<Text>("failure").Value);
			Get<Text>("failure").Value = "";
			site.Stop();

			// With the listener stopped, this request goes to a fresh free port where nothing
			// listens, and must also fail with a Reason.
			Get<HttpRequester>("req").Get("http://127.0.0.1:" + FreePort() + "/score");
			PumpUntil(() => !Get<HttpRequester>("req").RequestPending, 10);
			Assert.False(Get<HttpRequester>("req").LastRequestSucceeded);
			Assert.NotEqual("", Get<Text>("failure").Value);
		}
	}
}
