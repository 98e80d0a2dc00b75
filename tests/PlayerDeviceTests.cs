using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GartaFen.Core;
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
		/// The player's device jobs (issue 26), started and driven as PlayerTests does: its
		/// settings menu entries tapped, its screens' own handlers called as their controls do.
		/// </summary>
		public class PlayerDeviceTests : IDisposable
		{
			readonly PlayerTests _p = new PlayerTests();

			[DllImport("libc")]
			static extern int kill(int pid, int signal);

			public void Dispose()
			{
				_p.Dispose();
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
				Call(screen, "KioskClicked", null, EventArgs.Empty);
				((CheckBoxControl)Field(screen, "ChkHideMineuIcon")).Checked = true;
				_p._answers.Enqueue("Yes");
				screen.BackPressed();
				Assert.Equal(State.Running, player.CurrentState);
				Assert.True(player.LockAllButtons);
				player.Close();
				typeof(SettingsManager).GetField("_settingsAndConf", Any).SetValue(null, null);
				Player next = Start("");
				Assert.Equal(new[] { true, true, false }, new[] { next.KioskMode.HideMenuIcon, next.LockAllButtons, next.PreventSuspend });
				next.Close();
			}

			[Fact]
			public void ButtonHelpListsTheButtonsTheMediascapeRegisters()
			{
				Player player = Menu("Lamp");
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
				screen.InfoScreen_KeyDown(null, new KeyEventArgs(Keys.F2));
				Assert.True(PumpUntil(() => _p._messages.Count > 0));
				Assert.Equal("Could not reconnect to the GPS.", _p._messages.Single());
			}
			[Fact]
			public void DesignerToolsOpenTheDebugScreenWithTheMediascapesObjects()
			{
				string lamp = _p.Sample("Lamp");
				File.WriteAllText(lamp, File.ReadAllText(lamp).Replace("<AllowDebugging>false", "<AllowDebugging>true"));
				Player player = Start(lamp);
				ContinueWithoutGps(player);
				Assert.True(PumpUntil(() => player.CurrentState == State.Running));
				Key(player, Keys.F1);
				Tap(player, "Designer Tools");
				Assert.True(player.DebugEnabled);
				Key(player, Keys.Escape);
				GUIForm gui = All<GUIForm>(player).Single();
				Call(gui, "_debugButton_MouseUp", null, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
				Assert.Equal(State.InDebugScreen, player.CurrentState);
				GartaFen.Player.DebugView view = All<GartaFen.Player.DebugView>(player).Single();
				Assert.True(view.Visible);
				Assert.NotEmpty(view.UiTree.Nodes);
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
				player.GpsCore.Port = 1;
				kill(System.Diagnostics.Process.GetCurrentProcess().Id, 10);
				Assert.True(PumpUntil(() => _p._messages.Count > 0));
				Assert.Equal("Unable to reconnect to GPS", _p._messages.First());
			}

			[Fact]
			public void FirmwareCheckOffersTheUpdateOnAnOldReceiverAndStartsTheUpdater()
			{
				string firmware = Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Firmware")).FullName;
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FWUpdate.exe"), Path.Combine(firmware, "FWUpdate.exe"));
				Registry.LocalMachine.CreateSubKey(@"Drivers\BuiltIn\Serial").SetValue("FirmwareVersion", "GSW3.2.1");
				Environment.SetEnvironmentVariable("IPAQ_MODEL", "HP iPAQ rx5700");
				try
				{
					_p._answers.Enqueue("Yes");
					Start("");
					Assert.Equal("GPS does not support pedestrian mode.\r\nDo you want to add it?", _p._messages.First());
					Assert.NotNull(Registry.LocalMachine.OpenSubKey(@"Software\FWUpdate").GetValue("Started"));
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
			public void LandscapeMediascapeTurnsTheScreen()
			{
				string lamp = _p.Sample("Lamp");
				File.WriteAllText(lamp, File.ReadAllText(lamp).Replace("<ScreenOrientation>Any", "<ScreenOrientation>Landscape"));
				SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
				Player player = Start(lamp);
				ContinueWithoutGps(player);
				Assert.True(PumpUntil(() => player.CurrentState == State.Running));
				Assert.Equal(ScreenOrientation.Angle90, SystemSettings.ScreenOrientation);
			}
		}
	}
}
