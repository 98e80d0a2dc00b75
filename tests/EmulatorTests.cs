/*
 * Drives the emulator's main form, its screen-size window and its parameters form through their
 * own controls. Windows Forms timers answer the modal windows that a click opens. The first test
 * loads a mediascape written as XML into a temporary folder, runs a handler, changes the device
 * screen through the menu, and reads back the state file written on closing. The manager's mode,
 * audio and handlers belong to the whole process, so that test puts them back with
 * EditorTests.KeepStatics before reading the file. The other two tests build their forms directly
 * and read the results from events and properties.
 */
using System;
using System.IO;
using System.Windows.Forms;
using EaselEmulator;
using EaselEmulator.UserControls;
using GartaFen.Core;
using GartaFen.EditorLib;
using GartaFen.Tools;
using Xunit;

namespace EmulatorTests
{
	/// <summary>The emulator's jobs through its own form, as EaselEmulator.exe starts it.</summary>
	public class EmulatorTests
	{
		/// <summary>
		/// Each test gets its own folder, because xUnit builds a new instance of the class for
		/// every test; the folder name is a fresh GUID written as 32 hex digits.
		/// </summary>
		readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "emul" + Guid.NewGuid().ToString("N"))).FullName;

		[Fact]
		public void LoadsAMediascapeRunsATestEventTellsTheDeviceItsScreenAndSavesTheStateOnClosing()
		{
			// The state goes to this test's own folder, not the machine's.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _dir);
			// The alarm starts with Period 1 and its OnRing code adds 4, so one run gives the 5
			// checked below. The header asks for landscape, and the device reports 320x240 before
			// any change.
			string file = Path.Combine(_dir, "walk.msl");
			File.WriteAllText(file, "<Mediascape><Header><Title>Walk</Title><ScreenOrientation>Landscape</ScreenOrientation></Header><Items><Tools><Items><Timer><TimerObjects>"
				+ "<Alarm Name=\"swap\" Period=\"1\"><OnRing><Code>swap.Period = swap.Period + 4;</Code></OnRing></Alarm></TimerObjects></Timer><Device /></Items></Tools></Items></Mediascape>");
			// The emulator's manager sets the process's mode, audio and static handlers: they are put back for the other test classes.
			Action putBack = global::EditorTests.EditorTests.KeepStatics();
			// The file goes in through the startup options, so the form loads it itself.
			EaselEmulatorForm form = new EaselEmulatorForm(new EaselEmulatorForm.StartupOptions { FileToLoad = file });
			form.Show();

			Alarm swap = (Alarm)MediascapeManager.Mediascape.GetScriptObject("swap");
			// Runs the alarm's OnRing code once on swap, taking Period from 1 to 5.
			EmulatorUtils.RunHandler(swap.OnRing, swap, "Test 'OnRing' event");
			Assert.Equal(5, swap.Period);
			// The title begins with the file name without its extension.
			Assert.StartsWith("walk - mscape tester", form.Text);
			Device device = (Device)MediascapeManager.Mediascape.GetScriptObject("Device");
			Assert.Equal("320x240", device.ScreenWidth + "x" + device.ScreenHeight);

			// The user picks 240 X 320 in the screen size window and closes it.
			System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 200 };
			answer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms)
					if (open is UserInterfaceSelectSizeForm && open.Visible)
					{
						// The timer is stopped first so that a later tick cannot act on the window
						// while it closes.
						answer.Stop();
						((RadioButton)open.Controls.Find("_UIScreenSize240X320", true)[0]).PerformClick();
						open.Close();
						return;
					}
			};
			answer.Start();
			// Walks every top-level menu's drop-down for the item whose text, & mnemonic marker
			// included, reads Set Device &Screen Size.
			foreach (ToolStripMenuItem item in ((MenuStrip)form.Controls.Find("menuStrip1", true)[0]).Items)
				foreach (ToolStripItem sub in item.DropDownItems)
					if (sub.Text == "Set Device &Screen Size")
						sub.PerformClick();
			Assert.Equal("240x320", device.ScreenWidth + "x" + device.ScreenHeight);

			form.Close();
			// Its finalizers would close the audio engine that all share.
			GC.SuppressFinalize(typeof(EaselEmulatorForm).GetField("_scriptManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form));
			GC.SuppressFinalize(MediascapeManager.Audio);
			// The statics are put back before the state file is read. The last assert checks that
			// the writable folder still lies under this test's folder, as set through
			// XDG_CONFIG_HOME.
			putBack();
			// The state file is written when the form closes and holds the width chosen in the
			// size window.
			string state = File.ReadAllText(Path.Combine(ConfigFiles.WritableDirectory, "EmulatorState.xml"));
			Assert.Contains("<ScreenWidth>240</ScreenWidth>", state);
			Assert.StartsWith(_dir, ConfigFiles.WritableDirectory);
		}

		[Fact]
		public void ScreenSizeTakesItsPresetOrTheCustomBoxes()
		{
			// For the first three sizes the window is never shown: SetScreenSize alone raises
			// ScreenSizeChanged.
			UserInterfaceSelectSizeForm sizes = new UserInterfaceSelectSizeForm();
			string raised = "";
			sizes.ScreenSizeChanged += (x, y) => raised += x + "x" + y + " ";
			bool fullScreen = false;
			sizes.GoFullScreen += (s, e) => fullScreen = true;
			// 640x480 matches a preset, so the size is reported and GoFullScreen is not raised.
			sizes.SetScreenSize(new System.Drawing.Size(640, 480));
			Assert.EndsWith("640x480 ", raised);
			Assert.False(fullScreen);
			// A size no preset has goes to the custom boxes, and each one is reported.
			sizes.SetScreenSize(new System.Drawing.Size(300, 200));
			sizes.SetScreenSize(new System.Drawing.Size(310, 210));
			Assert.EndsWith("300x200 310x210 ", raised);

			// Digits past an int's range, then leaving the box, bring a message and the fallback size.
			sizes.Show();
			sizes.Activate();
			Control customX = sizes.Controls.Find("_UICustomX", true)[0];
			customX.Focus();
			// 99999999999 has 11 digits, past int.MaxValue (2147483647), so it cannot be read as a
			// width.
			customX.Text = "99999999999";
			int shown = 0;
			System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 };
			// The message box's window class is nested in MessageBox, so DeclaringType finds it.
			// Each tick closes at most one box and counts it.
			closer.Tick += (s, e) => { foreach (Form f in Application.OpenForms) if (f.Visible && f.GetType().DeclaringType == typeof(MessageBox)) { shown++; f.Close(); break; } };
			closer.Start();
			sizes.Controls.Find("_UICustomY", true)[0].Focus();
			// Pumps messages for up to 5 seconds until the box has been seen, since the box opens
			// during the focus change.
			for (DateTime end = DateTime.Now.AddSeconds(5); shown == 0 && DateTime.Now < end; )
				Application.DoEvents();
			closer.Dispose();
			// After the box, the size falls back to 240x320 and is reported once more, following
			// the earlier 310x210.
			Assert.EndsWith("310x210 240x320 ", raised);
			Assert.Equal(1, shown);
			sizes.Dispose();
		}

		[Fact]
		public void TheParametersFormHandsTheGridsValuesToTheAction()
		{
			// Three parameters: a Uri, which gets no grid row, an int, and a string with an empty
			// description.
			ParametersForm form = new ParametersForm(new[] { new Handler.Parameter("address", typeof(Uri), "No row: Uri has no parameterless constructor"), new Handler.Parameter("count", typeof(int), "How many"), new Handler.Parameter("name", typeof(string), "") }, "Run");
			form.Show();
			PropertyGrid grid = null;
			foreach (Control c in form.Controls)
				if (c is PropertyGrid)
					grid = (PropertyGrid)c;
			// The grid's selected object has one property per row, named after its parameter, so
			// setting count through TypeDescriptor stands for typing 7 into the grid.
			System.ComponentModel.TypeDescriptor.GetProperties(grid.SelectedObject)["count"].SetValue(grid.SelectedObject, 7);
			((Button)form.AcceptButton).PerformClick();
			// Results keep the parameters' order: null for the Uri without a row, 7 for count and
			// an empty string for name.
			Assert.Equal(new object[] { null, 7, "" }, form.Results);
			Assert.Equal(DialogResult.OK, form.DialogResult);
		}
	}
}
