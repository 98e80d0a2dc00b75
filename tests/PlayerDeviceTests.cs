/*
 * Drives the player's settings screens, designer tools, sensor setup, language packs and firmware
 * check through its own forms, using the outer class's helpers through a private PlayerTests
 * instance that answers pop-ups and undoes its setup. A test starts a player, takes the GPS
 * chooser's disabled entry, waits for Running and opens the settings menu with F1 before tapping
 * entries. Screen handlers are called directly with the values their controls would pass. Tests
 * that add files, registry values, languages or loaded assemblies put them back in finally blocks,
 * and Dispose clears process-wide objects so the next test makes its own.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Device;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;
using mScapePlayer;
using Xunit;
using Player = mScapePlayer.mScapePlayer;
using State = mScapePlayer.mScapePlayer.PlayerStateEnum;

namespace PlayerTests
{
	public partial class PlayerTests
	{
		/// <summary>
		/// The player's device jobs, started and driven as PlayerTests does: its
		/// settings menu entries tapped, its screens' own handlers called as their controls do.
		/// </summary>
		public class PlayerDeviceTests : IDisposable
		{
			/// <summary>
			/// Owns the registry ports, documents folder, pop-up timer and saved statics; disposed
			/// first in Dispose so its cleanup runs before the statics below are cleared.
			/// </summary>
			readonly PlayerTests _p = new PlayerTests();

			/// <summary>
			/// Sends a signal to this process from the resume test.
			/// </summary>
			[DllImport("libc")]
			static extern int kill(int pid, int signal);

			public void Dispose()
			{
				_p.Dispose();
				// Clearing the cached settings object makes the next player read settings.xml
				// again instead of reusing this test's values.
				typeof(SettingsManager).GetField("_settingsAndConf", Any).SetValue(null, null);
				// The hardware buttons' message window posts to the thread that made it: the next test's makes its own.
				FieldInfo capture = typeof(HardwareButtons).GetField("_hbuttons", Any);
				((IDisposable)capture.GetValue(null))?.Dispose();
				capture.SetValue(null, null);
			}

			object Field(object o, string name)
			{
				return o.GetType().GetField(name, Any).GetValue(o);
			}

			void Call(object o, string name, params object[] args)
			{
				o.GetType().GetMethod(name, Any).Invoke(o, args);
			}

			/// <summary>Starts the sample without GPS, runs it and opens the settings menu.</summary>
			Player Menu(string sample)
			{
				// A null sample starts with no mediascape and returns at the chooser's end state;
				// a sample is played and F1 opens the menu only once Running is reached.
				Player player = Start(sample == null ? "" : _p.Sample(sample));
				ContinueWithoutGps(player);
				if (sample != null)
				{
					Assert.True(PumpUntil(() => player.CurrentState == State.Running));
					Key(player, Keys.F1);
				}
				return player;
			}

			[Fact]
			public void DeviceSettingsSetTheVolumeAndKioskOptionsHoldAtTheNextStart()
			{
				Player player = Menu("Walk");
				Tap(player, "Device Settings");
				DeviceSettingsInfoScreen screen = All<DeviceSettingsInfoScreen>(player).Single();
				((SliderControl)Field(screen, "VolumeContr")).SliderValue = 40;
				screen.VolumeContr_SliderValChange(null, EventArgs.Empty);
				Assert.Equal(40, CoreDll.Volume);
				((CheckBoxControl)Field(screen, "ChkPower")).Checked = false;
				screen.Power_CheckValChange(null, EventArgs.Empty);
				// KioskClicked takes no value from the screen, so it is invoked as the control's
				// click would, with a null sender.
				Call(screen, "KioskClicked", null, EventArgs.Empty);
				((CheckBoxControl)Field(screen, "ChkHideMineuIcon")).Checked = true;
				// Backing out of the screen raises a pop-up; the queued Yes makes the answering
				// timer tap the button of that text.
				_p._answers.Enqueue("Yes");
				screen.BackPressed();
				Assert.Equal(State.Running, player.CurrentState);
				Assert.True(player.LockAllButtons);
				player.Close();
				// Without dropping the cached settings the next player would see this one's
				// object, not what was saved on close.
				typeof(SettingsManager).GetField("_settingsAndConf", Any).SetValue(null, null);
				Player next = Start("");
				// Hide-menu-icon ticked, kiosk clicked and power unticked must come back as true,
				// true, false after a fresh start.
				Assert.Equal(new[] { true, true, false }, new[] { next.KioskMode.HideMenuIcon, next.LockAllButtons, next.PreventSuspend });
				next.Close();
			}

			[Fact]
			public void ButtonHelpListsTheButtonsTheMediascapeRegisters()
			{
				Player player = Menu("Lamp");
				// The entry's description is expected to hold the text of a button the Lamp
				// registers before the screen is even opened.
				Assert.Contains("Switch the lamp", Entries(player).Single(e => e.Title == "Button Help").Description);
				Tap(player, "Button Help");
				Assert.Single(All<ButtonsInfoScreen>(player));
			}

			[Fact]
			public void GpsScreenShowsTheStateAndReconnectStaysBehindTheLicence()
			{
				Player player = Menu("Walk");
				Tap(player, "GPS");
				GpsInfoScreen screen = All<GpsInfoScreen>(player).Single();
				// F2 on the GPS screen asks for a reconnect; with the chooser left disabled the
				// failure arrives as a pop-up, recorded by the answering timer.
				screen.InfoScreen_KeyDown(null, new KeyEventArgs(Keys.F2));
				Assert.True(PumpUntil(() => _p._messages.Count > 0));
				Assert.Equal("Could not reconnect to the GPS.", _p._messages.Single());
			}
			/// <summary>Plays the Lamp with designer tools on and opens the debug screen by its button.</summary>
			GartaFen.Player.DebugView DebugScreen()
			{
				string lamp = _p.Sample("Lamp");
				// Designer Tools is offered only when the mediascape allows debugging, so the
				// Lamp's copy is rewritten before it is loaded.
				File.WriteAllText(lamp, File.ReadAllText(lamp).Replace("<AllowDebugging>false", "<AllowDebugging>true"));
				Player player = Start(lamp);
				ContinueWithoutGps(player);
				Assert.True(PumpUntil(() => player.CurrentState == State.Running));
				Key(player, Keys.F1);
				Tap(player, "Designer Tools");
				Assert.True(player.DebugEnabled);
				// Escape leaves the menu so the GUI form with the debug button is the one shown.
				Key(player, Keys.Escape);
				GUIForm gui = All<GUIForm>(player).Single();
				// A left-button release at (1, 1) is enough for the handler; it must move the
				// player to InDebugScreen.
				Call(gui, "_debugButton_MouseUp", null, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
				Assert.Equal(State.InDebugScreen, player.CurrentState);
				return All<GartaFen.Player.DebugView>(player).Single();
			}

			static TreeNode Node(TreeNodeCollection nodes, Func<TreeNode, bool> match)
			{
				// Searches in pre-order: each node is returned if it matches, else the first match
				// in its subtree; Select is lazy, so the search stops at the first hit and gives
				// null when none match.
				return nodes.Cast<TreeNode>().Select(n => match(n) ? n : Node(n.Nodes, match)).FirstOrDefault(n => n != null);
			}

			/// <summary>Selects the object in the debug screen's tree and opens a dialog with its command, driving the dialog when it shows.</summary>
			void OpenDialog<T>(GartaFen.Player.DebugView view, string objectName, string command, Action<T> drive) where T : Form
			{
				// The tree node is found by the name of the script object in its tag; nodes
				// without one are skipped.
				view.UiTree.SelectedNode = Node(view.UiTree.Nodes, n => (n.Tag as IScriptObject)?.Name == objectName);
				// The command's call does not come back until the dialog closes, so a timer
				// started beforehand finds and drives the dialog from inside the message loop that
				// runs meanwhile.
				System.Windows.Forms.Timer user = new System.Windows.Forms.Timer { Interval = 100 };
				Exception failed = null;
				user.Tick += delegate
				{
					T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
					if (dialog != null)
					{
						// Stopped first so a later tick cannot drive the same dialog twice.
						user.Stop();
						try
						{
							drive(dialog);
						}
						catch (Exception e)
						{
							// An exception thrown in a tick would escape inside the dialog's loop;
							// it is kept and rethrown once the command returns.
							failed = e;
						}
						// Closing the dialog, even after a failure, is what lets the command's
						// call return.
						dialog.Close();
					}
				};
				user.Start();
				Call(view, command, null, EventArgs.Empty);
				user.Dispose();
				if (failed != null)
					throw failed;
			}

			[Fact]
			public void DesignerToolsOpenTheDebugScreenWithTheMediascapesObjects()
			{
				GartaFen.Player.DebugView view = DebugScreen();
				Assert.True(view.Visible);
				Assert.NotEmpty(view.UiTree.Nodes);
			}

			[Fact]
			public void DebugScreensMenuInThePlayersWindowListsTheViewsOptionsAndBackReturns()
			{
				Player player = (Player)DebugScreen().TopLevelControl;
				MenuItem tools = player.Menu.MenuItems.Cast<MenuItem>().Single(i => i.Text == "Tools");
				// The Tools menu must hold exactly Debug, a separator and Full Screen Trace, in
				// that order.
				Assert.Equal(new[] { "Debug", "-", "Full Screen Trace" }, tools.MenuItems.Cast<MenuItem>().Select(i => i.Text));
				player.Menu.MenuItems.Cast<MenuItem>().Single(i => i.Text == "Back").PerformClick();
				Assert.Equal(State.Running, player.CurrentState);
			}

			[Fact]
			public void ArrowKeysInTheWindowRunTheMediascapesButtonHandlers()
			{
				string lamp = _p.Sample("Lamp");
				// Adds handlers after OnCenter: Up and Left show the "on" image, Down and Right
				// show "off".
				File.WriteAllText(lamp, File.ReadAllText(lamp).Replace("</OnCenter>", "</OnCenter><OnUp><Code>on.Show();</Code></OnUp><OnDown><Code>off.Show();</Code></OnDown><OnLeft><Code>on.Show();</Code></OnLeft><OnRight><Code>off.Show();</Code></OnRight>"));
				Player player = Start(lamp);
				ContinueWithoutGps(player);
				Assert.True(PumpUntil(() => player.CurrentState == State.Running));
				// With every button locked, the arrows must still reach the mediascape's own
				// handlers.
				player.LockAllButtons = true;
				GartaFen.Media.Image on = (GartaFen.Media.Image)MediascapeManager.Mediascape.GetScriptObject("on");
				foreach (Keys key in new[] { Keys.Up, Keys.Down, Keys.Left, Keys.Right })
				{
					Press(All<GUIForm>(player).Single(), key);
					// After Up or Left "on" must be visible, after Down or Right hidden; the key's
					// name labels a failure.
					Assert.True(PumpUntil(() => on.Visible == (key == Keys.Up || key == Keys.Left), 3000), key.ToString());
				}
			}

			[Fact]
			public void DesignerToolsPropertyChangeIsSentAsAnUndoableEdit()
			{
				GartaFen.Player.DebugView view = DebugScreen();
				GartaFen.Transactions.Transaction sent = null;
				// The handler is held in a variable so the same delegate can be taken off the
				// static event in finally, leaving no test code on it for later tests.
				GartaFen.Transactions.Transaction.SendTransactionEventHandler keep = t => sent = t;
				GartaFen.Transactions.Transaction.SendTransaction += keep;
				try
				{
					OpenDialog<GartaFen.Player.PropertyGridForm>(view, "lit", "_uiProperties_Click", grid =>
					{
						// The property grid's Value row is the panel carrying a Value label; its
						// one check box edits the flag.
						Control value = All<Panel>(grid).Single(p => p.Controls.OfType<Label>().Any(l => l.Text == "Value"));
						value.Controls.OfType<CheckBox>().Single().Checked = true;
						Call(grid, "_uiOK_Click", null, EventArgs.Empty);
					});
				}
				finally
				{
					GartaFen.Transactions.Transaction.SendTransaction -= keep;
				}
				GartaFen.State.TrueFalse lit = (GartaFen.State.TrueFalse)MediascapeManager.Mediascape.GetScriptObject("lit");
				Assert.True(lit.Value);
				// Reversing the sent edit must put the flag back to false, which shows the change
				// went out as one undoable transaction.
				sent.GetPropertyEdit("Value").Reverse();
				Assert.False(lit.Value);
			}

			[Fact]
			public void DesignerToolsListTheObjectsHandlersAndRunTheChosenOne()
			{
				GartaFen.Player.DebugView view = DebugScreen();
				OpenDialog<GartaFen.Player.HandlersDialog>(view, "Buttons", "_uiRunHandler_Click", dialog =>
				{
					TreeView handlers = All<TreeView>(dialog).Single();
					handlers.SelectedNode = Node(handlers.Nodes, n => n.Text == "OnCenter");
					Call(dialog, "_uiInvoke_Click", null, EventArgs.Empty);
				});
				// The Lamp's OnCenter handler shows "on", so a visible image proves the chosen
				// handler ran.
				Assert.True(((GartaFen.Media.Image)MediascapeManager.Mediascape.GetScriptObject("on")).Visible);
			}

			[Fact]
			public void DesignerToolsRunTheChosenActionOfAnObject()
			{
				GartaFen.Player.DebugView view = DebugScreen();
				OpenDialog<GartaFen.Player.MethodsDialog>(view, "on", "_uiRunMethod_Click", dialog =>
				{
					TreeView actions = All<TreeView>(dialog).Single();
					actions.SelectedNode = Node(actions.Nodes, n => n.Text == "Show");
					Call(dialog, "_uiRun_Click", null, EventArgs.Empty);
				});
				Assert.True(((GartaFen.Media.Image)MediascapeManager.Mediascape.GetScriptObject("on")).Visible);
			}

			[Fact]
			public void MinimiseLeavesFullScreen()
			{
				Player player = Menu("Walk");
				Tap(player, "Minimise");
				Assert.Equal(FormWindowState.Normal, player.WindowState);
			}

			[Fact]
			public void ResumeReconnectsTheGpsAndSaysWhenItCannot()
			{
				Player player = Menu("Walk");
				// Port 1 is set before the signal so the reconnect has a port to try; the first
				// recorded message must be its failure.
				player.GpsCore.Port = 1;
				kill(System.Diagnostics.Process.GetCurrentProcess().Id, 10);
				Assert.True(PumpUntil(() => _p._messages.Count > 0));
				Assert.Equal("Unable to reconnect to GPS", _p._messages.First());
			}

			[Fact]
			public void FirmwareCheckOffersTheUpdateOnAnOldReceiverAndStartsTheUpdater()
			{
				string firmware = Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Firmware")).FullName;
				// The updater is copied into the Firmware folder of the program folder, where the
				// check is expected to start it.
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FWUpdate.exe"), Path.Combine(firmware, "FWUpdate.exe"));
				// The receiver's firmware version and the model variable are the values the check
				// reads; the finally block removes both since they are process-wide.
				Registry.LocalMachine.CreateSubKey(@"Drivers\BuiltIn\Serial").SetValue("FirmwareVersion", "GSW3.2.1");
				Environment.SetEnvironmentVariable("IPAQ_MODEL", "HP iPAQ rx5700");
				try
				{
					_p._answers.Enqueue("Yes");
					Start("");
					Assert.Equal("GPS does not support pedestrian mode.\r\nDo you want to add it?", _p._messages.First());
					Assert.NotNull(Registry.LocalMachine.OpenSubKey(@"Software\FWUpdate").GetValue("Started"));
					// The Firmware folder must be gone after the updater has started.
					Assert.False(Directory.Exists(firmware));
				}
				finally
				{
					Environment.SetEnvironmentVariable("IPAQ_MODEL", null);
					Registry.LocalMachine.DeleteSubKeyTree(@"Drivers\BuiltIn\Serial", false);
					Registry.LocalMachine.DeleteSubKeyTree(@"Software\FWUpdate", false);
				}
			}

			[Fact]
			public void ChosenLanguageShowsThePlayersTextFromItsCultureFolder()
			{
				// A culture folder as a language pack installs it: the player's strings in a satellite assembly. The player
				// lists the folders of its program folder (the test host's); Mono looks for the satellite beside its assembly.
				string folder = Directory.CreateDirectory(Path.Combine(Application.StartupPath, "fi")).FullName;
				string satelliteFolder = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fi")).FullName;
				string strings = Path.Combine(_p._docs, "mScapePlayer.regions.region.fi.resources");
				using (System.Resources.ResourceWriter writer = new System.Resources.ResourceWriter(strings))
					writer.AddResource("About Player", "Tietoja");
				// The satellite is compiled from a single AssemblyCulture attribute, with the
				// resource file embedded.
				System.CodeDom.Compiler.CompilerParameters satellite = new System.CodeDom.Compiler.CompilerParameters { OutputAssembly = Path.Combine(satelliteFolder, "mScapePlayer.resources.dll") };
				satellite.EmbeddedResources.Add(strings);
				Assert.False(new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(satellite, "[assembly: System.Reflection.AssemblyCulture(\"fi\")]").Errors.HasErrors);
				// A second copy goes in the program folder's fi folder, which is what the player
				// lists as an available language.
				File.Copy(satellite.OutputAssembly, Path.Combine(folder, "mScapePlayer.resources.dll"));
				FieldInfo[] language = typeof(LanguageEngine).GetFields(BindingFlags.Static | BindingFlags.NonPublic);
				// Choosing a language changes LanguageEngine's statics for the whole process, so
				// their values are kept and restored in finally.
				object[] before = language.Select(f => f.GetValue(null)).ToArray();
				try
				{
					Player player = Menu("Walk");
					Tap(player, "Language Settings");
					LanguageSettingsInfoScreen screen = All<LanguageSettingsInfoScreen>(player).Single();
					screen.SelectedIndex = screen.ItemList.IndexOf("fi");
					BottomBar bar = All<BottomBar>(player).Single(b => b.Visible);
					Rectangle ok = (Rectangle)Field(bar, "_OKButtonRect");
					// The OK button is drawn, not a control, so a mouse down one pixel inside its
					// rectangle stands for the tap.
					typeof(Control).GetMethod("OnMouseDown", Any).Invoke(bar, new object[] { new MouseEventArgs(MouseButtons.Left, 1, ok.X + 1, ok.Y + 1, 0) });
					Assert.Equal(State.SettingsMenu, player.CurrentState);
					// The menu rebuilt in Finnish must show the translated About entry, and the
					// default culture must be saved as fi.
					Assert.Contains(Entries(player), e => e.Title == "Tietoja");
					Assert.Equal("fi", player.settingsAndConf.DefaultCulture);
				}
				finally
				{
					for (int i = 0; i < language.Length; i++)
						language[i].SetValue(null, before[i]);
					Directory.Delete(folder, true);
					Directory.Delete(satelliteFolder, true);
				}
			}

			[Fact]
			public void SensorSetupSetsTheStoredPortOfAnExtensionsSensorWhichTheNextLoadConnects()
			{
				// An extension module beside the player with a sensor on a serial port, and a mediascape that holds one.
				string extensions = Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Extensions")).FullName;
				System.CodeDom.Compiler.CompilerParameters module = new System.CodeDom.Compiler.CompilerParameters(new[] { typeof(IComPort).Assembly.Location, "System.Xml.dll" }, Path.Combine(extensions, "Compass.dll"));
				// The compiled Compass sensor does no serial work: Connect and Disconnect only set
				// Connected, so the test can see when the player connects it.
				Assert.False(new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(module, "using System.Xml.Serialization; namespace Sensors { public class Compass : GartaFen.Core.RenamableScriptObject, GartaFen.Core.Interfaces.ISensor, GartaFen.Core.Interfaces.IComPort { [XmlIgnore] public int Port { get; set; } [XmlIgnore] public bool Connected { get; set; } public void Connect() { Connected = true; } public void Disconnect() { Connected = false; } public void Dispose() { } } }").Errors.HasErrors);
				string walk = _p.Sample("Walk");
				// The Walk sample's empty sensor list is replaced by one Compass named compass.
				File.WriteAllText(walk, File.ReadAllText(walk).Replace("<SensorObjects> </SensorObjects>", "<SensorObjects><Compass Name=\"compass\" /></SensorObjects>"));
				FieldInfo[] loaded = new[] { typeof(SystemLoader).GetField("_assemblies", Any), typeof(GartaFen.Core.XmlSerializer).GetField("_assemblies", Any), typeof(GartaFen.Core.XmlSerializer).GetField("_loadedTypes", Any) };
				// Shallow copies of the static lists of loaded assemblies and types; putting them
				// back in finally keeps the compiled module out of later tests.
				object[] before = loaded.Select(f => ((System.Collections.ArrayList)f.GetValue(null)).Clone()).ToArray();
				try
				{
					Player player = Start(walk);
					ContinueWithoutGps(player);
					Assert.True(PumpUntil(() => player.CurrentState == State.Running));
					IComPort compass = (IComPort)MediascapeManager.Mediascape.GetScriptObject("compass");
					Assert.False(compass.Connected);
					Assert.Empty(_p._messages);
					Key(player, Keys.F1);
					Tap(player, "Sensor setup");
					Tap(player, "Compass");
					PortChooserControl chooser = player.Controls.OfType<PortChooserControl>().Single();
					// Steps down at most 20 times until COM1 is selected, so a missing port cannot
					// loop forever.
					for (int i = 0; i < 20 && chooser.SelectedPort != 1; i++)
						chooser.SoftDownPressed();
					chooser.SoftOnePressed();
					// Choosing COM1 must set both the live sensor's port and the port stored under
					// its type name.
					Assert.Equal(new[] { 1, 1 }, new[] { compass.Port, player.settingsAndConf.getStoredPort("Compass") });
					Assert.True(compass.Connected);
					Assert.Equal("Currently assigned to COM1", Entries(player).Single(e => e.Title == "Compass").Description);
					// The next load of the mediascape connects its sensor at the stored port.
					Key(player, Keys.Escape);
					Tap(player, "Load mediascape");
					// The tag picks the entry by its file path, since another entry could share
					// the title.
					Tap(player, "Walk", walk);
					All<mediascapeDescInfoScreen>(player).Single().InfoScreen_KeyDown(null, new KeyEventArgs(Keys.Enter));
					// Waits for a compass object different from the old one, so the check below is
					// on the reloaded mediascape.
					Assert.True(PumpUntil(() => player.CurrentState == State.Running && MediascapeManager.Mediascape.GetScriptObject("compass") != compass));
					compass = (IComPort)MediascapeManager.Mediascape.GetScriptObject("compass");
					Assert.True(compass.Connected && compass.Port == 1);
				}
				finally
				{
					for (int i = 0; i < loaded.Length; i++)
						loaded[i].SetValue(null, before[i]);
					Directory.Delete(extensions, true);
				}
			}

			[Fact]
			public void LandscapeMediascapeTurnsTheScreen()
			{
				string lamp = _p.Sample("Lamp");
				File.WriteAllText(lamp, File.ReadAllText(lamp).Replace("<ScreenOrientation>Any", "<ScreenOrientation>Landscape"));
				// The screen is set upright first, so a 90-degree turn can only come from loading
				// the landscape mediascape.
				SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
				Player player = Start(lamp);
				ContinueWithoutGps(player);
				Assert.True(PumpUntil(() => player.CurrentState == State.Running));
				Assert.Equal(ScreenOrientation.Angle90, SystemSettings.ScreenOrientation);
			}
		}
	}
}
