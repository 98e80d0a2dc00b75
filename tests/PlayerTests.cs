/*
 * Drives the player end to end in this process, as its own executable would run it. The
 * constructor fakes two serial ports in the registry, hands the skin engine its assembly and
 * starts a timer that answers pop-ups. Dispose undoes all of it, including the process-wide
 * statics the player touches, so the next test starts clean. The helpers start a player, pump the
 * message loop until a state is reached, and tap menu entries and keys through the form's own
 * handlers. The pop-up timer only fires while the message loop is pumped, so every wait goes
 * through PumpUntil, DoEvents or a modal loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using GartaFen.Core;
using Microsoft.Win32;
using mScapePlayer;
using Xunit;
using Player = mScapePlayer.mScapePlayer;
using State = mScapePlayer.mScapePlayer.PlayerStateEnum;

namespace PlayerTests
{
	/// <summary>
	/// The player's jobs through its own form and classes, as mScapePlayer.exe starts it: the
	/// device's serial ports in Mono's registry, mediascapes in My Documents, its pop-ups answered
	/// by tapping their buttons. The player is one per process, so a closed one's handlers are
	/// taken off the static events before the next starts. Its program folder is the test host's,
	/// so the skin engine is handed the skin assembly that the build puts beside the tests.
	/// </summary>
	public partial class PlayerTests : IDisposable
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		/// <summary>
		/// A fresh folder under My Documents per test class instance, so the load menu sees only
		/// the mediascapes a test copies in.
		/// </summary>
		readonly string _docs = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "playertest" + Guid.NewGuid().ToString("N"))).FullName;
		/// <summary>
		/// The player reads and writes its settings beside the program, which here is the test
		/// host's folder, so it is deleted before and after each test.
		/// </summary>
		readonly string _settings = Path.Combine(Application.StartupPath, "settings.xml");
		/// <summary>
		/// Every pop-up's full text, in the order the pop-ups were answered.
		/// </summary>
		readonly List<string> _messages = new List<string>();
		/// <summary>
		/// Button texts to tap on the next pop-ups; when empty, the first button is tapped.
		/// </summary>
		readonly Queue<string> _answers = new Queue<string>();
		readonly System.Windows.Forms.Timer _popUps = new System.Windows.Forms.Timer { Interval = 100 };
		// The manager's mode and audio, and the managers that run handlers, are the whole process's: put back for the other test classes.
		readonly FieldInfo[] _shared = { typeof(MediascapeManager).GetField("_mode", Any), typeof(MediascapeManager).GetField("_audio", Any), typeof(Handler).GetField("Invoked", Any) };
		/// <summary>
		/// Values of _shared taken before the constructor clears the handler managers, written back
		/// in Dispose in the same order.
		/// </summary>
		readonly object[] _before;

		[DllImport("coredll")]
		static extern void keybd_event(byte vk, byte scan, int flags, int extra);

		public PlayerTests()
		{
			// COM1 has a driver key whose BuiltIn entry gives the friendly name "Serial Cable";
			// COM14 has no driver key and no device behind it, so trying it fails.
			RegistryKey serial = Registry.LocalMachine.CreateSubKey(@"Drivers\Active\PlayerTest1");
			serial.SetValue("Name", "COM1:");
			serial.SetValue("Key", @"Drivers\BuiltIn\PlayerTest");
			Registry.LocalMachine.CreateSubKey(@"Drivers\BuiltIn\PlayerTest").SetValue("FriendlyName", "Serial Cable");
			Registry.LocalMachine.CreateSubKey(@"Drivers\Active\PlayerTest2").SetValue("Name", "COM14:");
			// Without a settings file the player starts with no stored port and shows the port
			// chooser.
			File.Delete(_settings);
			typeof(SkinEngine).GetField("_skinAssembly", Any).SetValue(null, Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GartaFen.Skins.dll")));
			_popUps.Tick += AnswerPopUp;
			_popUps.Start();
			// The snapshot is taken after the timer starts but before Invoked is cleared, so
			// Dispose puts back the outer value.
			_before = Array.ConvertAll(_shared, f => f.GetValue(null));
			// Handlers run in the player's own manager alone, as in its own process.
			_shared[2].SetValue(null, null);
		}

		public void Dispose()
		{
			_popUps.Stop();
			// The last player created in the process, if any; its manager is kept from being
			// finalized, as in Start.
			object last = typeof(Player).GetField("_self", Any).GetValue(null);
			// GC.SuppressFinalize throws on null, so the test object itself stands in when there
			// is no manager or audio.
			if (last != null)
				GC.SuppressFinalize(typeof(Player).GetField("_mediaScapeManager", Any).GetValue(last) ?? this);
			GC.SuppressFinalize(MediascapeManager.Audio ?? (object)this);
			// ToArray copies the list first, since closing a form removes it from OpenForms.
			foreach (Form form in Application.OpenForms.Cast<Form>().OfType<Player>().ToArray())
				form.Close();
			// Static events on these types outlive each player; handlers whose target control is
			// already disposed are removed one by one, so the next test's events don't call into a
			// closed form.
			foreach (Type t in new[] { typeof(MediascapeManager), typeof(PlayerObjectAccess), typeof(EaselEvents), typeof(MenuBarInfoLoadmScape), typeof(mediascapeDescInfoScreen), typeof(MenuBarChangePortSettings) })
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
					foreach (Delegate d in ((Delegate)f.GetValue(null))?.GetInvocationList() ?? new Delegate[0])
						if (d.Target is Control && ((Control)d.Target).IsDisposed)
							f.SetValue(null, Delegate.Remove((Delegate)f.GetValue(null), d));
			// The second argument false makes a missing key no error, so this runs even if a test
			// never created the player's own key.
			foreach (string key in new[] { @"Drivers\Active\PlayerTest1", @"Drivers\Active\PlayerTest2", @"Drivers\BuiltIn\PlayerTest", @"Software\mscape" })
				Registry.LocalMachine.DeleteSubKeyTree(key, false);
			Directory.Delete(_docs, true);
			File.Delete(_settings);
			// Restores the manager's mode, audio and handler managers for the other test classes.
			for (int i = 0; i < _shared.Length; i++)
				_shared[i].SetValue(null, _before[i]);
		}

		/// <summary>Taps the pop-up's button whose text is the next answer, keeping its message.</summary>
		void AnswerPopUp(object sender, EventArgs e)
		{
			// ToArray takes the visible boxes first, since tapping a button may close the box and
			// change OpenForms.
			foreach (PopUpBox box in Application.OpenForms.OfType<PopUpBox>().Where(b => b.Visible).ToArray())
			{
				_messages.Add((string)typeof(PopUpBox).GetField("_fullInfo", Any).GetValue(box));
				// Any queued answer other than the first button's text taps the second button.
				string answer = _answers.Count > 0 ? _answers.Dequeue() : box.Button1;
				Rectangle button = (Rectangle)typeof(PopUpBox).GetField(answer == box.Button1 ? "_button1Rect" : "_button2Rect", Any).GetValue(box);
				// One pixel inside the button's top-left corner, so the tap lands within its
				// rectangle.
				MouseEventArgs tap = new MouseEventArgs(MouseButtons.Left, 1, button.X + 1, button.Y + 1, 0);
				typeof(Control).GetMethod("OnMouseDown", Any).Invoke(box, new object[] { tap });
				typeof(Control).GetMethod("OnMouseUp", Any).Invoke(box, new object[] { tap });
			}
		}

		/// <summary>
		/// Runs the message loop in 10 ms steps until done holds or ms elapses, then checks done
		/// once more, so a caller can assert the result; with the default, gives up after 15
		/// seconds.
		/// </summary>
		static bool PumpUntil(Func<bool> done, int ms = 15000)
		{
			DateTime until = DateTime.Now.AddMilliseconds(ms);
			while (!done() && DateTime.Now < until)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return done();
		}

		/// <summary>
		/// Depth-first over the whole control tree, each parent before its children; the cast goes
		/// through object because T has no constraint.
		/// </summary>
		static IEnumerable<T> All<T>(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				if (c is T)
					yield return (T)(object)c;
				foreach (T t in All<T>(c))
					yield return t;
			}
		}

		/// <summary>The player's sample mediascape (019_mScapePlayer/sample), copied to My Documents.</summary>
		string Sample(string name)
		{
			// The samples are found relative to the test output folder, three levels up.
			string from = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../019_mScapePlayer/sample", name);
			string dir = Directory.CreateDirectory(Path.Combine(_docs, name)).FullName;
			// Each file keeps its path below the sample folder: the part after from's length
			// starts with a separator and is appended to dir, creating subfolders as needed.
			foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
				File.Copy(file, Directory.CreateDirectory(Path.GetDirectoryName(dir + file.Substring(from.Length))).FullName + "/" + Path.GetFileName(file));
			// For example, Sample("Walk") returns <docs>/Walk/Walk.msl.
			return Path.Combine(dir, name + ".msl");
		}

		static Player Start(string file)
		{
			Player player = new Player(file, false);
			player.Show();
			// Waits at most 3 seconds for the port search and returns the player even if that
			// state was not reached.
			PumpUntil(() => player.CurrentState == State.FindingGPS, 3000);
			// Not finalized later: a manager's or audio's finalizer closes the audio engine the other test classes share.
			GC.SuppressFinalize(typeof(Player).GetField("_mediaScapeManager", Any).GetValue(player));
			GC.SuppressFinalize(MediascapeManager.Audio);
			return player;
		}

		/// <summary>OK on the port chooser's first entry, "0: Disabled".</summary>
		static void ContinueWithoutGps(Player player)
		{
			player.Controls.OfType<PortChooserControl>().Single().SoftOnePressed();
			// Waits until the player leaves the port search, up to the default 15 seconds.
			PumpUntil(() => player.CurrentState != State.FindingGPS);
		}

		static void Key(Player player, Keys key)
		{
			// Calls the form's own key-down handler directly, then pumps once so its effects show.
			typeof(Control).GetMethod("OnKeyDown", Any).Invoke(player, new object[] { new KeyEventArgs(key) });
			Application.DoEvents();
		}

		/// <summary>A key pressed in the window on the focused control: the message loop's own pre-processing of its key down.</summary>
		static void Press(Control focused, Keys key)
		{
			Message down = Message.Create(focused.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
			focused.PreProcessControlMessage(ref down);
			Application.DoEvents();
		}

		static IEnumerable<MenuBarInfo> Entries(Player player)
		{
			// Single throws unless exactly one middle menu panel is on the form; its private entry
			// list holds the menu's MenuBarInfo items in order.
			return ((ArrayList)typeof(MenuPanelMiddle).GetField("_menuEntries", Any).GetValue(All<MenuPanelMiddle>(player).Single())).Cast<MenuBarInfo>();
		}

		/// <summary>Taps the body of the menu entry with this title (and tag, where given).</summary>
		static void Tap(Player player, string title, object tag = null)
		{
			// First throws when no entry matches; the tag, when given, tells apart entries with
			// the same title, such as two mediascapes named alike.
			typeof(MenuBarInfo).GetMethod("barClicked", Any).Invoke(Entries(player).First(e => e.Title == title && (tag == null || tag.Equals(e.Tag))), new object[] { player, NiceBarTapZone.MainBody });
			Application.DoEvents();
		}

		[Fact]
		public void StartTakesTheFileBesideKioskAndSaysWhenItIsMissing()
		{
			string missing = Path.Combine(_docs, "missing.msl");
			bool kiosk = false;
			// Main runs its own message loop and returns only once its form closes, so this timer
			// plays the user from inside that loop.
			System.Windows.Forms.Timer user = new System.Windows.Forms.Timer { Interval = 200 };
			user.Tick += delegate
			{
				Player player = Application.OpenForms.OfType<Player>().SingleOrDefault();
				if (player == null)
					return;
				PortChooserControl chooser = player.Controls.OfType<PortChooserControl>().SingleOrDefault();
				// Disabled is chosen, so the player goes on without GPS.
				if (chooser != null)
					chooser.SoftOnePressed();
				else if (player.CurrentState == State.LoadingMenu && _messages.Count > 0)
				{
					kiosk = player.KioskMode.Enabled;
					user.Stop();
					player.Close();
				}
			};
			user.Start();
			typeof(Player).Assembly.GetType("mScapePlayer.Program").GetMethod("Main", Any).Invoke(null, new object[] { new[] { "/kiosk", missing } });
			Assert.True(kiosk);
			Assert.Equal(new[] { "The mediascape '" + missing + "' does not exist." }, _messages);
		}

		[Fact]
		public void PortChooserListsTheRegistrysPortsAndAFailedPortLeadsOnWithoutGps()
		{
			Player player = Start("");
			PortChooserControl chooser = player.Controls.OfType<PortChooserControl>().Single();
			// The friendly name comes from the BuiltIn key that COM1's driver key points to.
			Assert.Equal("Serial Cable", GartaFen.Player.ComPortEnum.EnumPortsByDriver().Single(p => p.PortNumber == 1).FriendlyName);
			// At most 20 steps down the chooser, stopping on COM14.
			for (int i = 0; i < 20 && chooser.SelectedPort != 14; i++)
				chooser.SoftDownPressed();
			// Answers the pop-up that opening COM14 brings up.
			_answers.Enqueue("Continue without GPS");
			chooser.SoftOnePressed();
			Assert.True(PumpUntil(() => player.CurrentState == State.LoadingMenu));
			Assert.Equal(new[] { "Failed to detect a GPS device on COM14." }, _messages);
			// After the failure no working port is kept.
			Assert.True(player.settingsAndConf.GpsPort <= 0);

			// At the next start the stored port is tried first; without GPS the load menu follows.
			player.settingsAndConf.GpsPort = 14;
			player.settingsAndConf.saveSettings();
			player.Close();
			// Clears the cached settings so the next player reads the saved file again and tries
			// COM14 first.
			typeof(SettingsManager).GetField("_settingsAndConf", Any).SetValue(null, null);
			_answers.Enqueue("Continue without GPS");
			Player next = Start("");
			Assert.True(PumpUntil(() => next.CurrentState == State.LoadingMenu));
			// One failure from each start.
			Assert.Equal(2, _messages.Count);
		}

		[Fact]
		public void LoadMenuListsMyDocumentsMediascapesShowsOneAndPlaysIt()
		{
			string walk = Sample("Walk");
			string lamp = Sample("Lamp");
			Player player = Start("");
			ContinueWithoutGps(player);
			// The player finds the mediascapes in My Documents asynchronously, so this waits for
			// both entries.
			Assert.True(PumpUntil(() => Entries(player).Count(e => e.Tag.Equals(walk) || e.Tag.Equals(lamp)) == 2));
			// The topmost bar on screen shows the menu's first entry.
			Assert.Equal(Entries(player).First().Title, All<NiceBar>(player).OrderBy(b => b.Top).First().Title);
			Tap(player, "Walk", walk);
			Assert.Equal(State.InDescScreen, player.CurrentState);
			// Enter on the description screen starts the mediascape.
			All<mediascapeDescInfoScreen>(player).Single().InfoScreen_KeyDown(null, new KeyEventArgs(Keys.Enter));
			Assert.True(PumpUntil(() => player.CurrentState == State.Running));
			Assert.Equal("Walk", MediascapeManager.Mediascape.Header.Title);
			Assert.DoesNotContain(_messages, m => m.Contains("toolkit"));
		}

		[Fact]
		public void RunningMediascapeChangesItsScreenAndTakesTheSoftKeysAndItsButtons()
		{
			Player player = Start(Sample("Lamp"));
			ContinueWithoutGps(player);
			Assert.True(PumpUntil(() => player.CurrentState == State.Running));
			GartaFen.Media.Image on = (GartaFen.Media.Image)MediascapeManager.Mediascape.GetScriptObject("on");
			Assert.False(on.Visible);
			// The key goes through the system's input queue rather than a handler call, so the
			// running mediascape receives it as a real key press would arrive.
			keybd_event((byte)Keys.Enter, 0, 0, 0);
			keybd_event((byte)Keys.Enter, 0, 2, 0);
			// Pressing Enter makes the Lamp sample's "on" image visible and sets its "lit" state.
			Assert.True(PumpUntil(() => on.Visible));
			Assert.True(((GartaFen.State.TrueFalse)MediascapeManager.Mediascape.GetScriptObject("lit")).Value);
			Key(player, Keys.F1);
			Assert.Equal(State.SettingsMenu, player.CurrentState);
		}

		[Fact]
		public void EscapeInTheSettingsMenuGoesBack()
		{
			Player player = Start(Sample("Walk"));
			ContinueWithoutGps(player);
			Assert.True(PumpUntil(() => player.CurrentState == State.Running));
			Key(player, Keys.F1);
			// Escape reaches the menu through key pre-processing, as the message loop would
			// deliver it to the focused control.
			Press(All<MenuSystem>(player).Single(), Keys.Escape);
			Assert.Equal(State.Running, player.CurrentState);
		}

		[Fact]
		public void SettingsMenuAboutAndExitSaveTheSettingsForTheNextStart()
		{
			Player player = Start(Sample("Walk"));
			ContinueWithoutGps(player);
			Assert.True(PumpUntil(() => player.CurrentState == State.Running));
			Key(player, Keys.F1);
			Tap(player, "About Player");
			Assert.Equal(State.InInfoScreen, player.CurrentState);
			Assert.Single(All<AboutInfoScreen>(player));
			Key(player, Keys.Escape);
			Assert.Equal(State.SettingsMenu, player.CurrentState);
			// Changed before Exit so the test can see the value was saved.
			player.PreventSuspend = false;
			_answers.Enqueue("Yes");
			Tap(player, "Exit");
			Assert.True(PumpUntil(() => player.IsDisposed));
			Assert.Equal("Are you sure you want to exit?", _messages.Last());
			// A new engine reads the settings file written on exit.
			Assert.False(new SettingsAndConfigEngine().PreventSuspend);
		}

		[Fact]
		public void ALabelNarrowerThanALetterPaintsALetterALine()
		{
			LabelControl label = new LabelControl { Text = "Hello", Width = 2, Height = 40, Font = new Font(FontFamily.GenericSansSerif, 10) };
			// Painting runs on a worker thread; Wait returns false if it has not finished within 5
			// seconds, so a paint that never ends fails the test instead of hanging it.
			Assert.True(System.Threading.Tasks.Task.Run(() => label.OnPaint(new Bitmap(240, 320))).Wait(5000));
		}
	}
}
