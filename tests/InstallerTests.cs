/*
 * Tests the player installer wizard and PlayerInstallation against a device that RAPI sees as the
 * folder named by RAPI_DEVICE, with the CABs kept in a per-test install folder. The constructor
 * builds the device folders, writes four 3000-character CABs into install\cabs, and points both
 * the environment variable and the toolkit key's InstallDirectory at them. Dispose removes that
 * registry value and every RAPI_* variable the tests set. The tests reach the forms' private
 * controls through reflection and pump the message loop until the background work shows up. They
 * judge an install by the folder it leaves under the device's
 * .registry\HKEY_LOCAL_MACHINE\Software\Apps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Gui.Wizard;
using Microsoft.Win32;
using OpenNETCF.Desktop.Communication;
using PlayerInstaller;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The player installer (022) over the RAPI stand-in's device folder, with the CABs in the
	/// cabs folder of an install directory that the toolkit's registry key names.
	/// </summary>
	public class InstallerTests : IDisposable
	{
		const string Toolkit = @"SOFTWARE\MScape\Toolkit";
		/// <summary>
		/// xUnit makes a new instance for each test, so every test gets its own randomly named
		/// temporary directory.
		/// </summary>
		readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "installer" + Guid.NewGuid().ToString("N"))).FullName;
		readonly string _device, _cabs;

		public InstallerTests()
		{
			_device = Path.Combine(_dir, "device");
			foreach (string folder in new[] { "My Documents", "Storage Card", "Windows" })
				Directory.CreateDirectory(Path.Combine(_device, folder));
			// The device's Windows folder holds an empty wceload.exe, as the library tests also
			// set up before installing on a device.
			File.WriteAllText(Path.Combine(_device, "Windows", "wceload.exe"), "");
			_cabs = Directory.CreateDirectory(Path.Combine(_dir, "install", "cabs")).FullName;
			// Every CAB holds 3000 characters, which the free-space test below measures against.
			foreach (string cab in new[] { "mscape-2.2.2", "mapaligner-visiblevenice", "netcf_wm5_3", "netcf35sp2-2003" })
				File.WriteAllText(Path.Combine(_cabs, cab + ".CAB"), new string('c', 3000));
			Environment.SetEnvironmentVariable("RAPI_DEVICE", _device);
			// InstallDirectory names the parent of the cabs folder, so the installer is pointed at
			// install\cabs through the registry.
			Registry.LocalMachine.CreateSubKey(Toolkit).SetValue("InstallDirectory", Path.GetDirectoryName(_cabs));
		}

		public void Dispose()
		{
			// CreateSubKey opens the key if it exists, and DeleteValue with false does not throw
			// when the value is already gone; the key itself is left in place.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Toolkit))
				key.DeleteValue("InstallDirectory", false);
			foreach (string name in new[] { "RAPI_DEVICE", "RAPI_DEVICE_OS", "RAPI_DEVICE_PLATFORM" })
				Environment.SetEnvironmentVariable(name, null);
		}

		/// <summary>
		/// GetField on a derived type does not return private fields declared in a base class, so
		/// callers pass the declaring type to read those fields, for example FileDialog's.
		/// </summary>
		static T Field<T>(object owner, string name, Type declaring = null) =>
			(T)(declaring ?? owner.GetType()).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

		/// <summary>
		/// Processes queued window messages every 10 ms until the condition holds or 10 seconds
		/// pass. The closing assert turns a timeout into a failure rather than a hang.
		/// </summary>
		static void Pump(Func<bool> done)
		{
			for (Stopwatch watch = Stopwatch.StartNew(); !done() && watch.ElapsedMilliseconds < 10000; Thread.Sleep(10))
				Application.DoEvents();
			Assert.True(done());
		}

		/// <summary>
		/// Gives the texts of the top-level nodes of the form's progress tree, in order.
		/// </summary>
		static string[] Log(PlayerInstallerForm form) =>
			Field<TreeView>(form, "treeView1").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();

		/// <summary>
		/// A package counts as installed when the device's registry folder has an Apps subfolder of
		/// that name.
		/// </summary>
		bool Installed(string app) => Directory.Exists(Path.Combine(_device, ".registry", "HKEY_LOCAL_MACHINE", "Software", "Apps", app));

		/// <summary>A connected RAPI, as Program.Main makes it.</summary>
		static RAPI Connect()
		{
			RAPI rapi = new RAPI();
			rapi.Connect(false, -1);
			return rapi;
		}

		/// <summary>Installs as the library manager does; returns the messages.</summary>
		static List<string> Install(PlayerInstallation installation)
		{
			List<string> messages = new List<string>();
			// The handler is kept so it can be removed after Install; otherwise a reused
			// installation would keep adding messages to this list.
			PlayerInstallation.MessageEventHandler add = messages.Add;
			installation.Message += add;
			installation.Install();
			installation.Message -= add;
			return messages;
		}

		/// <summary>Clicks the wizard's button; a message box that comes up is answered, its text returned.</summary>
		static string Click(Wizard wizard, string button, string answer)
		{
			// Stays null when no message box comes up.
			string question = null;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			// PerformClick below does not return while a modal box runs its own message loop, and
			// this timer still ticks inside that loop. It finds the box by type name, reads its
			// private text and clicks the button whose text, with '&' removed, matches the answer.
			timer.Tick += (s, e) =>
			{
				Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
				if (box == null)
					return;
				// Stopping first means only one box is answered per click.
				timer.Stop();
				question = Field<string>(box, "msgbox_text");
				Field<Button[]>(box, "buttons").Single(b => b != null && b.Text.Replace("&", "") == answer).PerformClick();
			};
			timer.Start();
			wizard.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == button).PerformClick();
			timer.Dispose();
			return question;
		}

		[Fact]
		public void NextIsEnabledOnceTheDeviceIsConnected()
		{
			// With the device folder moved away, the form starts with no device connected.
			Directory.Move(_device, _device + ".away");
			RAPI rapi = Connect();
			using (PlayerInstallerForm form = new PlayerInstallerForm(rapi))
			{
				form.Show();
				Wizard wizard = Field<Wizard>(form, "_uiWizard");
				Label label = Field<Label>(form, "_uiPleaseConnect");
				Assert.False(wizard.NextEnabled);
				Assert.StartsWith("Your device does not appear to be connected", label.Text);

				Directory.Move(_device + ".away", _device);
				// The form only notices the device coming back while messages are pumped.
				Pump(() => wizard.NextEnabled);
				Assert.Equal("Click 'Next' to continue.", label.Text);
				Directory.Move(_device, _device + ".away");
				Pump(() => !wizard.NextEnabled);
				form.Close();
			}
			rapi.Dispose();
		}

		[Fact]
		public void TheWizardInstallsThePlayerItsHelperAndTheCabsTheDeviceNeeds()
		{
			RAPI rapi = Connect();
			using (PlayerInstallerForm form = new PlayerInstallerForm(rapi))
			{
				form.Show();
				Wizard wizard = Field<Wizard>(form, "_uiWizard");
				wizard.Next();
				Pump(() => Log(form).Contains("Completed."));
				// Three copy steps, each followed by Done., come before the CAB install, and the
				// log ends with Completed.
				Assert.Equal(new[] { "Copying...", "Done.", "Copying...", "Done.", "Copying...", "Done.", "Installing CAB files...", "Completed." }, Log(form));
				// The progress bar can lag behind the log, so it is waited for separately.
				Pump(() => Field<ProgressBar>(form, "_uiProgressBar").Value == 100);
				form.Close();
			}
			rapi.Dispose();
			// A Pocket PC on Windows Mobile 6 without the Compact Framework: the player, MapAligner and
			// the Windows Mobile 5 framework are installed and their CABs taken away.
			Assert.True(Installed("mscape-2.2.2") && Installed("mapaligner-visiblevenice") && Installed("netcf_wm5_3"));
			// The other framework CAB is not installed, and no copied CAB is left in the device
			// root.
			Assert.False(Installed("netcf35sp2-2003"));
			Assert.Empty(Directory.GetFiles(_device, "*.CAB"));
		}

		[Fact]
		public void ASecondInstallOnASmartphoneWithTheFrameworkAndFlashCompletes()
		{
			RAPI rapi = Connect();
			PlayerInstallation installation = new PlayerInstallation(rapi, new object());
			Assert.Contains("Completed.", Install(installation));
			string software = Path.Combine(_device, ".registry", "HKEY_LOCAL_MACHINE", "Software");
			// Removing Apps makes the second run find nothing installed. The framework value
			// written next, together with the SmartPhone platform, changes which CABs are chosen.
			Directory.Delete(Path.Combine(software, "Apps"), true);
			File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(software, "Microsoft", ".NETCompactFramework")).FullName, "3.5.7283.0"), "1");
			File.WriteAllText(Path.Combine(_cabs, "Flash7.CAB"), "flash");
			Environment.SetEnvironmentVariable("RAPI_DEVICE_PLATFORM", "SmartPhone");

			List<string> messages = Install(installation);
			Assert.Equal("Completed.", messages.Last());
			Assert.True(Installed("mscape-2.2.2") && Installed("Flash7"));
			Assert.False(Installed("mapaligner-visiblevenice") || Installed("netcf_wm5_3"));
			// The first message starts with a CAB name that is not among those written to the cabs
			// folder.
			Assert.StartsWith("nbffcfv2_1_003_001.CAB", messages[0]);
			Assert.True(installation.PlayerInstalled);
			rapi.Dispose();
		}

		[Fact]
		public void CabsGoToACardWhenTheDeviceIsFullAndTooLittleSpaceIsReported()
		{
			// The .size files set the capacity of the device and of the card. The 12000-byte map
			// leaves 8000 bytes free on the card, which the message reports as 7 Kb.
			File.WriteAllText(Path.Combine(_device, ".size"), "5000");
			File.WriteAllText(Path.Combine(_device, "Storage Card", ".size"), "20000");
			File.WriteAllText(Path.Combine(_device, "Storage Card", "map.png"), new string('m', 12000));
			RAPI rapi = Connect();
			List<string> messages = Install(new PlayerInstallation(rapi, new object()));
			// The space message is the second-last one.
			Assert.Equal("Not enough space to continue installation (need 8 Kb, available 7 Kb)", messages[messages.Count - 2]);

			File.Delete(Path.Combine(_device, "Storage Card", "map.png"));
			// With the map gone the same install completes, and the CABs copied to the card are
			// removed afterwards.
			Assert.Equal("Completed.", Install(new PlayerInstallation(rapi, new object())).Last());
			Assert.True(Installed("mscape-2.2.2"));
			Assert.Empty(Directory.GetFiles(Path.Combine(_device, "Storage Card"), "*.CAB"));
			rapi.Dispose();
		}

		[Fact]
		public void AnOldDeviceOrAMissingPlayerCabStopsTheInstallAndAFixedOneCompletes()
		{
			RAPI rapi = Connect();
			PlayerInstallation installation = new PlayerInstallation(rapi, new object());
			// OS version 4.1 is refused before any CAB is looked for; the failure reports three
			// messages in this order.
			Environment.SetEnvironmentVariable("RAPI_DEVICE_OS", "4.1");
			Assert.Equal(new[] { "Your operating system version is too old to install mscape Player. Please update to the latest version.", "No cab files found.", "Failed." }, Install(installation));
			Environment.SetEnvironmentVariable("RAPI_DEVICE_OS", "4.2");
			// Moving the player CAB out of the cabs folder makes the first message name the folder
			// that was searched.
			File.Move(Path.Combine(_cabs, "mscape-2.2.2.CAB"), Path.Combine(_dir, "player.CAB"));
			Assert.Equal("Can't find MScape cab file (" + _cabs + ")", Install(installation)[0]);
			Assert.False(Installed("mscape-2.2.2"));

			// Windows Mobile 2003 (4.2) takes the 2003 framework.
			File.Move(Path.Combine(_dir, "player.CAB"), Path.Combine(_cabs, "mscape-2.2.2.CAB"));
			Assert.Equal("Completed.", Install(installation).Last());
			Assert.True(Installed("mscape-2.2.2") && Installed("netcf35sp2-2003"));
			rapi.Dispose();
		}

		[Fact]
		public void HelperAndGpsSettingsGoToTheDeviceRootWhenTheirFolderCantBeMade()
		{
			// A file named Program Files blocks the folder of that name, so both copies must land
			// in the device root.
			File.WriteAllText(Path.Combine(_device, "Program Files"), "a file where the folder goes");
			RAPI rapi = Connect();
			string here = AppDomain.CurrentDomain.BaseDirectory;
			Assert.True(MscapeHelperApp.AllowMscapeRapi(here, rapi));
			Assert.True(PlayerInstaller.GPSPortSettings.CopyGPSPortSettings(here, rapi));
			Assert.True(File.Exists(Path.Combine(_device, "InstallHelperApplication.exe")));
			// The helper tool is compared byte for byte with the one in the test's base directory.
			Assert.Equal(File.ReadAllBytes(Path.Combine(here, "GPSPortSettings.exe")), File.ReadAllBytes(Path.Combine(_device, "GPSPortSettings.exe")));
			rapi.Dispose();
		}

		[Fact]
		public void TheFlashWizardCopiesTheChosenCabWhereTheInstallerLooks()
		{
			string download = Directory.CreateDirectory(Path.Combine(_dir, "download")).FullName;
			File.WriteAllText(Path.Combine(download, "fp7_ppc_en.cab"), "flash player");
			using (FlashInstallerForm form = new FlashInstallerForm())
			{
				form.Show();
				// Two Next clicks reach the file page, where Next stays disabled until a CAB is
				// chosen.
				Wizard wizard = Field<Wizard>(form, "m_uiWizard");
				wizard.Next();
				wizard.Next();
				Assert.False(wizard.NextEnabled);
				OpenFileDialog dialog = Field<OpenFileDialog>(form, "m_openFileDialog");
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
				// The open dialog is modal, so this timer fills it in from inside its loop. It
				// waits until FileDialog's private form is visible, types the path into the file
				// name box and presses the open button.
				timer.Tick += (s, e) =>
				{
					if (!Field<Form>(dialog, "form", typeof(FileDialog)).Visible)
						return;
					timer.Stop();
					Field<ComboBox>(dialog, "fileNameComboBox", typeof(FileDialog)).Text = Path.Combine(download, "fp7_ppc_en.cab");
					Field<Button>(dialog, "openSaveButton", typeof(FileDialog)).PerformClick();
				};
				timer.Start();
				Field<Button>(form, "m_uiBrowse").PerformClick();
				timer.Dispose();
				// The chosen file is copied under the fixed name Flash7.CAB into the cabs folder,
				// and the wizard moves on to its finish page.
				Assert.Equal("flash player", File.ReadAllText(Path.Combine(_cabs, "Flash7.CAB")));
				Assert.True(wizard.Page.IsFinishPage);
				form.Close();
			}
			RAPI rapi = Connect();
			// A new installation then reports Flash as present, from the cabs folder set up
			// through the registry.
			Assert.True(new PlayerInstallation(rapi).FlashExists);
			rapi.Dispose();
		}

		[Fact]
		public void CancelAsksAndStopsTheInstall()
		{
			RAPI rapi = Connect();
			Thread installing = null;
			// The first copy-progress event records the installing thread and blocks it forever,
			// holding the install in the middle of a copy.
			rapi.OnRAPIFileCopyProgress += (s, e) =>
			{
				installing = Thread.CurrentThread;
				Thread.Sleep(Timeout.Infinite);
			};
			using (PlayerInstallerForm form = new PlayerInstallerForm(rapi))
			{
				form.Show();
				Wizard wizard = Field<Wizard>(form, "_uiWizard");
				wizard.Next();
				Pump(() => installing != null);
				// Answering No leaves both the form and the blocked thread running.
				Assert.Equal("Installation", Click(wizard, "Cancel", "No"));
				Assert.True(form.Visible && installing.IsAlive);

				// Answering Yes ends the thread, clears the form's _thread field and hides the
				// form.
				Assert.Equal("Installation", Click(wizard, "Cancel", "Yes"));
				Assert.False(installing.IsAlive);
				Assert.Null(Field<Thread>(form, "_thread"));
				Assert.False(form.Visible);
			}
			rapi.Dispose();
			// The cancelled install leaves nothing installed and no CAB in the device root.
			Assert.False(Installed("mscape-2.2.2"));
			Assert.Empty(Directory.GetFiles(_device, "*.CAB"));
		}
	}
}
