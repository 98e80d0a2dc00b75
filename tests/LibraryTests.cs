/*
 * Runs the library manager's form inside the test process and checks its jobs end to end. The
 * constructor builds a fresh temporary folder holding a library, a device folder and a drive path.
 * It points the toolkit's registry key and two environment variables at them, and Dispose puts the
 * key back. Each test calls Start, which shows the form alongside a 100 ms timer whose Answer
 * handler answers or closes every dialog and records what it said in _seen. Tests reach private
 * fields and handlers by reflection through Field, Call, Click and CopyTo. They poll with Wait,
 * which pumps the message loop until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GartaFen.Core;
using Microsoft.Win32;
using mscapelibrary;
using mscapelibrary.User_Controls;
using XPTable.Models;
using Xunit;

namespace LibraryTests
{
	/// <summary>
	/// The library manager's jobs through its own form, started as mscapelibrary.exe starts it, over
	/// a library of three mediascapes saved as the editor saves them (and a file that isn't one), the
	/// device of the RAPI stand-in (a folder with My Documents and a storage card) and a folder
	/// standing for a removable drive. Its dialogs are answered as they open.
	/// </summary>
	public class LibraryTests : IDisposable
	{
		/// <summary>
		/// Registry path under HKEY_LOCAL_MACHINE that the constructor rewrites and Dispose
		/// restores; every test in the class rewrites this same key.
		/// </summary>
		const string Key = @"SOFTWARE\MScape\Toolkit";
		/// <summary>
		/// A new folder for each test instance, named with a GUID without hyphens, so one test's
		/// files never meet another's.
		/// </summary>
		readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lib" + Guid.NewGuid().ToString("N"))).FullName;
		readonly string _library, _device, _drive;
		/// <summary>
		/// The values the key held before the test, put back by Dispose; it stays empty when the
		/// key was missing, and then Dispose leaves no key behind.
		/// </summary>
		readonly Dictionary<string, object> _before = new Dictionary<string, object>();
		/// <summary>
		/// What the dialogs showed, in the order Answer and ClickOnScreen met them; tests wait on
		/// and assert against its entries, and Wait prints it on a timeout.
		/// </summary>
		readonly List<string> _seen = new List<string>();
		/// <summary>
		/// How a Yes/No box is answered when not clicking: Yes while true, No once a test clears
		/// it; a box without Yes/No gets No either way.
		/// </summary>
		bool _answerYes = true;
		// Set, a message box is answered with a click on the screen, once each: Yes, or Close.
		readonly HashSet<Form> _clicked = new HashSet<Form>();
		bool _byClick;
		MscapeLibraryForm _form;
		/// <summary>
		/// Created by Start and disposed along with the form.
		/// </summary>
		System.Windows.Forms.Timer _answer;

		public LibraryTests()
		{
			_library = Path.Combine(_dir, "library");
			_device = Path.Combine(_dir, "device");
			_drive = Path.Combine(_dir, "usb");
			Directory.CreateDirectory(Path.Combine(_device, "My Documents"));
			Directory.CreateDirectory(Path.Combine(_device, "Storage Card"));
			// A missing key opens as null, and then nothing is saved.
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Key))
				if (key != null)
					foreach (string name in key.GetValueNames())
						_before[name] = key.GetValue(name);
			// The key is removed whole, with false meaning no error if it is absent, so no values
			// from an earlier run reach the form.
			Registry.LocalMachine.DeleteSubKeyTree(Key, false);
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Key))
			{
				// The form finds its library through LibraryFolder; InstallDirectory is the temp
				// root, where the tests later look for the cabs folder.
				key.SetValue("LibraryFolder", _library);
				key.SetValue("InstallDirectory", _dir);
			}
			// Three mediascapes with content; the tests count on these titles and on three rows at
			// start.
			foreach (string name in new[] { "Walk", "Park", "Museum" })
				Save(_library, name);
			// An .msl file that is not a mediascape; because Start(3) waits for exactly three
			// rows, this file must be left out of the table.
			File.WriteAllText(Path.Combine(_library, "notes.msl"), "not a mediascape");
			// The device's root folder and the removable drive's path both lie under the temp
			// root; the drive folder is not created here, and tests create it when they want the
			// drive present.
			Environment.SetEnvironmentVariable("RAPI_DEVICE", _device);
			Environment.SetEnvironmentVariable("REMOVABLE_DRIVES", _drive);
		}

		public void Dispose()
		{
			if (_form != null)
			{
				// The device poll is stopped and its connection fields cleared before closing, so
				// the closing form no longer polls or talks to the device.
				Field<System.Windows.Forms.Timer>(_form, "_rapiTimer").Stop();
				typeof(MscapeLibraryForm).GetField("_isDeviceConnected", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_form, false);
				typeof(MscapeLibraryForm).GetField("_rapi", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_form, null);
				// RefreshLibrary is static and would outlive this form; nulling it keeps the next
				// test's form from reaching this one.
				typeof(MscapeLibraryForm).GetField("RefreshLibrary", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				// The first-time form shows its owner when it closes: it goes first.
				Wait(() => !Application.OpenForms.OfType<FirstTimeForm>().Any());
				_form.Close();
				_form.Dispose();
				_answer.Dispose();
				// Whatever the closed form still had queued is handled before the next test's form.
				for (int i = 0; i < 50; i++)
				{
					Application.DoEvents();
					Thread.Sleep(10);
				}
			}
			// The key is dropped, then rebuilt only when it had values, so a key that existed but
			// was empty is not recreated.
			Registry.LocalMachine.DeleteSubKeyTree(Key, false);
			if (_before.Count > 0)
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Key))
					foreach (var value in _before)
						key.SetValue(value.Key, value.Value);
		}

		/// <summary>A mediascape as the editor saves it: its content in the folder "name_Content"; without
		/// content, as CreateBlankScript leaves it: an empty ContentFolder.</summary>
		static void Save(string folder, string name, bool content = true)
		{
			// The manager's mode and audio are the whole process's: they are put back for the other test classes.
			FieldInfo[] shared = { typeof(MediascapeManager).GetField("_mode", BindingFlags.NonPublic | BindingFlags.Static), typeof(MediascapeManager).GetField("_audio", BindingFlags.NonPublic | BindingFlags.Static) };
			// The two static fields' values before the manager is built; the loop after the save
			// restores them.
			object[] before = Array.ConvertAll(shared, f => f.GetValue(null));
			// A throwaway manager in Editor mode, used only to create a blank script; suppressing
			// its finalizer and the audio's keeps them from running later, during another test.
			var manager = new MediascapeManager(new Control(), ToolkitMode.Editor, new PaxScriptingEngine());
			GC.SuppressFinalize(manager);
			GC.SuppressFinalize(MediascapeManager.Audio);
			// The file name comes from the Save call below, so the title and the file name both
			// equal name.
			Mediascape scape = manager.CreateBlankScript(folder);
			scape.Header.Title = name;
			scape.Header.Description = "About " + name;
			if (content)
			{
				// ContentFolder is relative to the .msl's folder; the 2000-byte zero-filled
				// sound.wav is what the copy, delete and import tests look for.
				scape.Header.ContentFolder = name + "_Content";
				Directory.CreateDirectory(Path.Combine(folder, scape.Header.ContentFolder));
				File.WriteAllBytes(Path.Combine(folder, scape.Header.ContentFolder, "sound.wav"), new byte[2000]);
			}
			scape.Save(Path.Combine(folder, name + ".msl"));
			// Puts the shared mode and audio back, in the same order they were read.
			for (int i = 0; i < shared.Length; i++)
				shared[i].SetValue(null, before[i]);
		}

		/// <summary>
		/// Builds the form, gives it command-line arguments, shows it, and returns once the table
		/// has scapes rows and the first-time form has been answered; for example, Start(3) fits
		/// the constructor's library.
		/// </summary>
		void Start(int scapes, params string[] args)
		{
			_form = new MscapeLibraryForm();
			// Arguments are processed before Show, so a file named here is handled as it would be
			// at launch.
			_form.ProcessParameters(_form, args);
			// The answering timer must run before the wait below, because that wait ends only
			// after Answer has closed the first-time form.
			_answer = new System.Windows.Forms.Timer { Interval = 100 };
			_answer.Tick += Answer;
			_answer.Start();
			_form.Show();
			Wait(() => Titles().Length == scapes && _seen.Contains("first time"));
		}

		/// <summary>Answers the program's dialogs as a user would, noting what they said.</summary>
		void Answer(object sender, EventArgs e)
		{
			// Copied to an array first, because closing a form inside the loop changes
			// Application.OpenForms.
			foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
			{
				// Hidden forms are skipped, so nothing is answered before it is on screen.
				if (!f.Visible)
					continue;
				if (f is mscapelibrary.Forms.MessageBox box)
				{
					if (_byClick)
					{
						// Add returns false for a box already clicked, so each box is clicked at
						// most once even if it is still open at the next tick.
						if (_clicked.Add(box))
							ClickOnScreen(box);
						continue;
					}
					// Recorded as "Title|Text"; setting DialogResult closes the modal box.
					_seen.Add(box.Title + "|" + box.MessageText);
					box.DialogResult = box.YesNo && _answerYes ? DialogResult.Yes : DialogResult.No;
				}
				else if (f is FirstTimeForm && f.Enabled)
				{
					// Only an enabled first-time form is closed; Start waits for this entry.
					_seen.Add("first time");
					f.Close();
				}
				else if (f is CopyingForm && Field<Button>(f, "_uiClose").Visible)
				{
					// A copy's form is closed only once its Close button shows; the entry joins
					// the error tree's top-level node texts with spaces, so it is empty when
					// nothing failed.
					_seen.Add(string.Join(" ", Field<TreeView>(f, "_uiErrorsView").Nodes.Cast<TreeNode>().Select(n => n.Text)));
					f.Close();
				}
				else if (f is ActiveSyncInstallForm)
				{
					// The form's single label holds its help text, which the sync-software test
					// searches.
					_seen.Add(f.Controls.OfType<Label>().Single().Text);
					f.Close();
				}
				else if (f is LanguageForm)
				{
					// Recorded as "form title: languages", using column 1 of each row trimmed;
					// then every row is ticked and the table's button pressed, which the language
					// pack tests rely on.
					LanguageTable table = f.Controls.OfType<LanguageTable>().Single();
					_seen.Add(f.Text + ": " + string.Join(",", table.XPTable.TableModel.Rows.Cast<Row>().Select(r => r.Cells[1].Text.Trim())));
					Field<ToolStripMenuItem>(table, "_uiSelectAll").PerformClick();
					Field<ToolStripButton>(table, "_uibtn_langtable").PerformClick();
				}
			}
		}

		/// <summary>
		/// Notes whether the screen shows each of the box's links whole, as the link draws itself,
		/// then clicks the first (Yes, or Close) where its text shows.
		/// </summary>
		void ClickOnScreen(mscapelibrary.Forms.MessageBox box)
		{
			// Painted and pumped first, so the screen holds the box before its pixels are read.
			box.Refresh();
			Application.DoEvents();
			Rectangle first = Rectangle.Empty;
			// A Yes/No box has two links, otherwise there is only Close; the first name in the
			// list is the one clicked.
			foreach (string name in box.YesNo ? new[] { "_uiYes", "_uiNo" } : new[] { "_uiClose" })
			{
				LinkLabel link = Field<LinkLabel>(box, name);
				// area is the link in screen coordinates; drawn is the bounds of the blue text as
				// the link paints itself, and shown is the same bounds as read off the screen.
				Rectangle area = link.RectangleToScreen(link.ClientRectangle), drawn, shown;
				using (Bitmap own = new Bitmap(area.Width, area.Height))
				using (Bitmap screen = new Bitmap(area.Width, area.Height))
				{
					link.DrawToBitmap(own, link.ClientRectangle);
					using (Graphics g = Graphics.FromImage(screen))
						g.CopyFromScreen(area.Location, Point.Empty, area.Size);
					drawn = Ink(own);
					shown = Ink(screen);
				}
				// "shown" when the blue bounds on screen match the link's own size; a link that is
				// covered or cut off gives a different size and "not shown whole".
				_seen.Add(link.Text + (drawn.IsEmpty || drawn.Size != shown.Size ? " not shown whole" : " shown"));
				// Only the first link's on-screen text bounds are kept, shifted back into screen
				// coordinates.
				if (first.IsEmpty)
					first = new Rectangle(area.X + shown.X, area.Y + shown.Y, shown.Width, shown.Height);
			}
			if (first.IsEmpty)
				box.DialogResult = DialogResult.No;
			else
				Process.Start("xdotool", string.Format("mousemove {0} {1} click 1", first.X + first.Width / 2, first.Y + first.Height / 2)).WaitForExit();
		}

		/// <summary>The bounds of the link-blue pixels of a picture.</summary>
		static Rectangle Ink(Bitmap picture)
		{
			// Starts inverted, so the first matching pixel sets all four bounds; right stays -1
			// when no pixel matches.
			int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
			for (int x = 0; x < picture.Width; x++)
				for (int y = 0; y < picture.Height; y++)
				{
					Color c = picture.GetPixel(x, y);
					// Link-blue means visible, with blue above both red and green by more than 60:
					// (0,0,255) passes, while grey (128,128,128) does not.
					if (c.A > 0 && c.B - Math.Max(c.R, c.G) > 60)
					{
						left = Math.Min(left, x);
						top = Math.Min(top, y);
						right = Math.Max(right, x);
						bottom = Math.Max(bottom, y);
					}
				}
			// FromLTRB treats right and bottom as exclusive, hence the +1: a single blue pixel at
			// (3,5) gives a 1×1 rectangle at (3,5).
			return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
		}

		/// <summary>
		/// The form and its dialogs run on this thread, so nothing happens between checks without
		/// DoEvents; pumps every 20 ms until done returns true.
		/// </summary>
		void Wait(Func<bool> done, int seconds = 30)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done())
			{
				// Past the deadline the test fails with the form's state: disposed flag,
				// libraries, titles, the dialog log and two device-path fields.
				Assert.True(DateTime.Now < end, "timed out: " + (_form == null ? "" : _form.IsDisposed + " " + string.Join(", ", Libraries()) + " / " + string.Join(", ", Titles())) + " / " + string.Join(" / ", _seen) + " temp=" + (_form == null ? "" : string.Join(",", Field<string[]>(_form, "temppaths")) + " list=" + string.Join(",", Field<string[]>(_form, "deviceList"))));
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		static T Field<T>(object o, string name)
		{
			// Walks up the base types, because GetField with Instance does not return private
			// fields declared on a base class.
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (f != null)
					return (T)f.GetValue(o);
			}
			throw new MissingFieldException(name);
		}

		static object Call(object o, string name, params object[] args)
		{
			// Reaches non-public handlers such as a link label's OnClick or the form's copy-menu
			// builder.
			return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
		}

		LibraryTable Table { get { return Field<LibraryTable>(_form, "_uiLibraryTable"); } }

		DevicesPanel Panel { get { return Field<DevicesPanel>(_form, "_uiDevicesPanel"); } }

		string[] Titles()
		{
			// Column 2 holds the title; sorting makes comparisons independent of row order.
			return Table.XPTable.TableModel.Rows.Cast<Row>().Select(r => r.Cells[2].Text).OrderBy(t => t).ToArray();
		}

		string[] Libraries()
		{
			// Each radio button in the panel's layout is one library, with its path in the Tag;
			// the order is the panel's own, which the first test checks.
			return Field<FlowLayoutPanel>(Panel, "_uiLayout").Controls.OfType<RadioButton>().Select(b => ((MediascapeLibraryInfo)b.Tag).Path).ToArray();
		}

		void Browse(string path, LibraryTypes type, params string[] titles)
		{
			// Selecting a library reloads the table; waits until the sorted titles equal titles,
			// so callers pass them sorted.
			Panel.SetSelectedLibrary(path, type);
			Wait(() => string.Join(",", Titles()) == string.Join(",", titles));
		}

		/// <summary>A click on a row of the table (the stand-in's grid), which ticks it.</summary>
		void Click(string title)
		{
			// The table's rows are shown in a DataGridView; calling its protected OnCellClick on
			// column 2 of the row stands for the mouse.
			int row = Table.XPTable.TableModel.Rows.Cast<Row>().ToList().FindIndex(r => r.Cells[2].Text == title);
			DataGridView grid = Table.XPTable.Controls.OfType<DataGridView>().Single();
			typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new DataGridViewCellEventArgs(2, row) });
		}

		/// <summary>Copy To, on the library of the given path.</summary>
		void CopyTo(string path)
		{
			// Builds the Copy To items as the form does, then clicks the one whose Tag path
			// matches; Single throws when none or several match.
			var items = (ToolStripItem[])Call(_form, "LibraryTable_FillCopyOptions");
			items.Single(i => ((MediascapeLibraryInfo)i.Tag).Path == path).PerformClick();
		}

		void ToDevice(string folder, string name)
		{
			// A device path such as \My Documents maps to the same-named subfolder of the device
			// folder.
			Save(Path.Combine(_device, folder), name);
		}

		[Fact]
		public void StartsWithTheLibraryTheFirstTimeFormTheDrivesAndTheDevice()
		{
			// Creating the folder is what makes the drive appear as a library.
			Directory.CreateDirectory(_drive);
			Start(3);
			Wait(() => Libraries().Contains(_drive) && Libraries().Contains(@"\Storage Card"));
			Assert.Equal(new[] { "Museum", "Park", "Walk" }, Titles());
			// The local library first, then the drive, then the device's folders, which are named
			// with a leading backslash.
			Assert.Equal(new[] { _library, _drive, @"\My Documents", @"\Storage Card" }, Libraries());
		}

		[Fact]
		public void BrowsesTheDeviceAndADriveWithTheDescriptionAndTheFreeSpace()
		{
			ToDevice("Storage Card", "Tour");
			Directory.CreateDirectory(_drive);
			Save(_drive, "Lake");
			Start(3);
			Wait(() => Libraries().Contains(_drive) && Libraries().Contains(@"\Storage Card"));
			Browse(@"\Storage Card", LibraryTypes.RemoteFolder, "Tour");
			// A device folder hides column 4 and shows column 3; a disk library shows column 4
			// again.
			Assert.False(Table.XPTable.ColumnModel.Columns[4].Visible);
			Assert.True(Table.XPTable.ColumnModel.Columns[3].Visible);
			Click("Tour");
			Assert.Equal("Tour", Field<Label>(_form, "_uiDescriptionTitle").Text);
			Assert.Equal("About Tour", Field<Label>(_form, "_uiDescriptionText").Text);
			Assert.EndsWith(" MB free", Field<ToolStripLabel>(Table, "_uiSpaceText").Text);
			Browse(_drive, LibraryTypes.Disk, "Lake");
			Assert.True(Table.XPTable.ColumnModel.Columns[4].Visible);
		}

		[Fact]
		public void SelectsAllAndNoneAndDeletesInTheLibraryAndOnTheDevice()
		{
			ToDevice("My Documents", "Tour");
			Start(3);
			Field<ToolStripMenuItem>(Table, "_uiSelectAll").PerformClick();
			// All three rows are ticked by Select All, and none are after Select None.
			Assert.Equal(3, Table.GetSelectedMscapes().Count);
			Field<ToolStripMenuItem>(Table, "_uiSelectNone").PerformClick();
			Assert.Empty(Table.GetSelectedMscapes());

			Click("Walk");
			Field<ToolStripButton>(Table, "_uiDelete").PerformClick();
			Wait(() => string.Join(",", Titles()) == "Museum,Park");
			Assert.False(File.Exists(Path.Combine(_library, "Walk.msl")));
			// Deleting a mediascape takes its content folder with it, but leaves the other
			// mediascapes' content.
			Assert.False(Directory.Exists(Path.Combine(_library, "Walk_Content")));
			Assert.True(File.Exists(Path.Combine(_library, "Park_Content", "sound.wav")));

			Wait(() => Libraries().Contains(@"\My Documents"));
			Browse(@"\My Documents", LibraryTypes.RemoteFolder, "Tour");
			Click("Tour");
			// While the poll thread has its turn on the connection, the delete waits for it.
			bool keptWhileHeld = false;
			var held = new ManualResetEventSlim();
			// The thread takes RapiLock, signals, holds it for 1.5 s and then checks the file;
			// held.Wait ensures the delete is clicked only after the lock is taken.
			var poll = new Thread(() => { lock (MscapeLibraryForm.RapiLock) { held.Set(); Thread.Sleep(1500); keptWhileHeld = File.Exists(Path.Combine(_device, "My Documents", "Tour.msl")); } });
			poll.Start();
			held.Wait();
			Field<ToolStripButton>(Table, "_uiDelete").PerformClick();
			poll.Join();
			// The file outlived the hold, so the delete waited for the lock.
			Assert.True(keptWhileHeld);
			Wait(() => Titles().Length == 0);
			Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(_device, "My Documents")));
			// The confirmation was answered Yes, since _answerYes is still true.
			Assert.Contains("Deleting a mediascape|Are you sure you want to delete?", _seen);
		}

		[Fact]
		public void TheDeleteQuestionShowsYesAndNoAndAClickOnYesDeletes()
		{
			Start(3);
			Click("Walk");
			// From here message boxes are clicked on screen and their text is not logged.
			_byClick = true;
			Field<ToolStripButton>(Table, "_uiDelete").PerformClick();
			Wait(() => string.Join(",", Titles()) == "Museum,Park" && _seen.Contains("Close shown"));
			// Skip(1) passes over the first-time entry; Yes and No come from the delete question,
			// and Close from a further box that the click also answered.
			Assert.Equal(new[] { "Yes shown", "No shown", "Close shown" }, _seen.Skip(1));
			Assert.False(File.Exists(Path.Combine(_library, "Walk.msl")));
		}

		[Fact]
		public void CopiesDiskToDiskDiskToDeviceAndDeviceToDisk()
		{
			ToDevice("My Documents", "Tour");
			Directory.CreateDirectory(_drive);
			Start(3);
			Wait(() => Libraries().Contains(_drive) && Libraries().Contains(@"\Storage Card"));
			Click("Walk");
			CopyTo(_drive);
			Wait(() => File.Exists(Path.Combine(_drive, "Walk.msl")));
			Assert.True(File.Exists(Path.Combine(_drive, "Walk_Content", "sound.wav")));
			// The same ticked mediascape goes next to the device's card.
			CopyTo(@"\Storage Card");
			Wait(() => File.Exists(Path.Combine(_device, "Storage Card", "Walk.msl")));
			Assert.True(File.Exists(Path.Combine(_device, "Storage Card", "Walk_Content", "sound.wav")));

			Browse(@"\My Documents", LibraryTypes.RemoteFolder, "Tour");
			Click("Tour");
			// Copying from a device folder into the local library brings the content folder along
			// too.
			CopyTo(_library);
			Wait(() => File.Exists(Path.Combine(_library, "Tour.msl")));
			Assert.True(File.Exists(Path.Combine(_library, "Tour_Content", "sound.wav")));
		}

		[Fact]
		public void AMediascapeWithoutAContentFolderIsDeletedAlone()
		{
			// Saved with an empty ContentFolder; the delete must leave the other content in place.
			Save(_library, "Plain", false);
			Start(4);
			Click("Plain");
			Field<ToolStripButton>(Table, "_uiDelete").PerformClick();
			Wait(() => string.Join(",", Titles()) == "Museum,Park,Walk");
			Assert.False(File.Exists(Path.Combine(_library, "Plain.msl")));
			Assert.True(File.Exists(Path.Combine(_library, "Walk_Content", "sound.wav")));
		}

		[Fact]
		public void AMediascapeWithoutAContentFolderIsCopiedAlone()
		{
			Save(_library, "Plain", false);
			Directory.CreateDirectory(_drive);
			Start(4);
			Wait(() => Libraries().Contains(_drive));
			Click("Plain");
			CopyTo(_drive);
			Wait(() => File.Exists(Path.Combine(_drive, "Plain.msl")));
			// Only the .msl arrives: no content folder is created for it.
			Assert.Equal(new[] { "Plain.msl" }, Directory.GetFileSystemEntries(_drive).Select(Path.GetFileName));
		}

		[Fact]
		public void ACopyToADeviceFolderThatIsGoneSaysSoAndLetsTheDeviceGo()
		{
			Start(3);
			Wait(() => Libraries().Contains(@"\Storage Card"));
			Click("Walk");
			// The menu is built while the card exists, then the card is removed, so the click aims
			// at a folder that is gone.
			var items = (ToolStripItem[])Call(_form, "LibraryTable_FillCopyOptions");
			Directory.Delete(Path.Combine(_device, "Storage Card"));
			items.Single(i => ((MediascapeLibraryInfo)i.Tag).Path == @"\Storage Card").PerformClick();
			// Checked straight after the click: the error box ran modally inside it and Answer
			// logged it there.
			Assert.Contains(_seen, s => s.Contains(@"Remote path '\Storage Card' was not found."));
			Wait(() => !Libraries().Contains(@"\Storage Card"));
			// IsEntered checks the calling thread, which here is the form's thread.
			Assert.False(Monitor.IsEntered(MscapeLibraryForm.RapiLock));
		}

		[Fact]
		public void ExportsAMszAndImportsItAndALanguagePackFromTheCommandLine()
		{
			string msz = Path.Combine(_dir, "walk.msz");
			// ShowDialog blocks until the export form closes by itself, since no answering timer
			// runs yet.
			new ExportForm(Path.Combine(_library, "Walk.msl"), Path.Combine(_library, "Walk_Content"), msz).ShowDialog();
			File.Delete(Path.Combine(_library, "Walk.msl"));
			Directory.Delete(Path.Combine(_library, "Walk_Content"), true);

			// The device gets the app key that the player install test creates, plus a
			// wceload.exe.
			Directory.CreateDirectory(Path.Combine(_device, ".registry", "HKEY_LOCAL_MACHINE", "Software", "Apps", "mscape-2.2.2"));
			Directory.CreateDirectory(Path.Combine(_device, "Windows"));
			File.WriteAllText(Path.Combine(_device, "Windows", "wceload.exe"), "");
			// The .mlp lies three folders above the test assembly, under stubs/Installers.
			string mlp = Path.Combine(Path.GetDirectoryName(typeof(LibraryTests).Assembly.Location), "..", "..", "..", "stubs", "Installers", "fr-FR.mlp");
			// Start expects 2 rows because Walk was removed; the .mlp argument is handled before
			// the form shows.
			Start(2, mlp);
			Wait(() => _seen.Contains("Install Language Pack: fr-FR"));
			// The pack's cab is placed in the cabs folder under the install directory.
			Assert.True(File.Exists(Path.Combine(_dir, "cabs", "fr-FR.cab")));

			// Processing the .msz imports Walk back, content included.
			_form.ProcessParameters(_form, new[] { msz });
			Wait(() => Titles().Length == 3);
			Assert.True(File.Exists(Path.Combine(_library, "Walk_Content", "sound.wav")));
		}

		[Fact]
		public void EditsTestsAndCreatesNewThroughTheEditorAndTheTester()
		{
			// The form starts the programs beside it, here the test host's folder: there, scripts
			// noting the name they were started by and the arguments stand in for them.
			string[] programs = { Path.Combine(GartaFen.Core.Utils.FileUtils.ProgramDirectory, "mscape maker.exe"), Path.Combine(GartaFen.Core.Utils.FileUtils.ProgramDirectory, "mscape tester.exe") };
			string started = Path.Combine(_dir, "started");
			try
			{
				foreach (string program in programs)
				{
					File.WriteAllText(program, "#!/bin/sh\necho \"${0##*/} $*\" >> '" + started + "'\n");
					Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
				}
				Start(3);
				Click("Walk");
				Field<ToolStripButton>(_form, "_uiEdit").PerformClick();
				Field<ToolStripButton>(_form, "_uiTest").PerformClick();
				Field<ToolStripMenuItem>(_form, "_uiMenuCreateNewMediascape").PerformClick();
				Wait(() => File.Exists(started) && File.ReadAllLines(started).Length == 3);
				string walk = Path.Combine(_library, "Walk.msl");
				// Sorted, because the three starts may finish in any order; Create New passes no
				// argument, which leaves a trailing space.
				Assert.Equal(new[] { "mscape maker.exe ", "mscape maker.exe " + walk, "mscape tester.exe " + walk }, File.ReadAllLines(started).OrderBy(l => l));
			}
			finally
			{
				// The scripts are removed even when the test fails.
				foreach (string program in programs)
					File.Delete(program);
			}
		}

		[Fact]
		public void RefreshShowsAMediascapeAddedToTheLibrary()
		{
			Start(3);
			Save(_library, "Lake");
			// Refresh rereads the library folder, so a mediascape saved after start appears.
			Field<ToolStripMenuItem>(_form, "_menuRefresh").PerformClick();
			Wait(() => Titles().Contains("Lake"));
		}

		[Fact]
		public void ImportsTheOldLibrary()
		{
			// The old library sits in mscape/library under the common application data folder;
			// that folder is deleted afterwards only if this test created it.
			string old = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "mscape");
			bool existed = Directory.Exists(old);
			Save(Path.Combine(old, "library"), "Lake");
			try
			{
				Start(3);
				Assert.True(Panel.ImportOldScapesButtonVisible);
				Call(Field<LinkLabel>(Panel, "_uiImportOldScapesButton"), "OnClick", EventArgs.Empty);
				Wait(() => Titles().Contains("Lake"));
				Assert.False(Panel.ImportOldScapesButtonVisible);
				Assert.True(File.Exists(Path.Combine(_library, "Lake_Content", "sound.wav")));
				// The import moves the mediascapes: the old library folder is gone afterwards.
				Assert.False(Directory.Exists(Path.Combine(old, "library")));
			}
			finally
			{
				if (!existed)
					Directory.Delete(old, true);
			}
		}

		[Fact]
		public void WithoutTheSyncSoftwareItsHelpShows()
		{
			// With the variable set to none the panel offers to install the sync software; finally
			// clears it again.
			Environment.SetEnvironmentVariable("RAPI_ACTIVESYNC", "none");
			try
			{
				Start(3);
				Wait(() => Panel.InstallActiveSyncButtonVisible);
				Call(Field<LinkLabel>(Panel, "_uiMoreInfo"), "OnClick", EventArgs.Empty);
				Assert.Contains(_seen, s => s.Contains("synchronisation software: ActiveSync"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("RAPI_ACTIVESYNC", null);
			}
		}

		[Fact]
		public void FollowsTheDeviceItsCardsAndTheDrivesWhileRunning()
		{
			string device = _device;
			// The device path names a folder that does not exist yet, so the form starts with no
			// device and must pick it up once the folder is moved there.
			Environment.SetEnvironmentVariable("RAPI_DEVICE", Path.Combine(_dir, "later"));
			Start(3);
			Directory.Move(device, Path.Combine(_dir, "later"));
			Wait(() => Libraries().Contains(@"\Storage Card"));
			// Folders named Storage Card2 and Storage Card3 show up as further libraries while the
			// form runs.
			Directory.CreateDirectory(Path.Combine(_dir, "later", "Storage Card2"));
			Directory.CreateDirectory(Path.Combine(_dir, "later", "Storage Card3"));
			Directory.CreateDirectory(_drive);
			Wait(() => Libraries().Contains(@"\Storage Card2") && Libraries().Contains(@"\Storage Card3") && Libraries().Contains(_drive));
			Directory.Delete(Path.Combine(_dir, "later", "Storage Card2"));
			Directory.Delete(_drive);
			Wait(() => !Libraries().Contains(@"\Storage Card2") && !Libraries().Contains(_drive));
			Assert.Contains(@"\Storage Card3", Libraries());
			// Moving the folder away from the watched path disconnects the device, leaving only
			// the local library.
			Directory.Move(Path.Combine(_dir, "later"), device);
			Wait(() => string.Join(",", Libraries()) == _library);
			// The device's poll ends with it.
			Assert.False((bool)typeof(MscapeLibraryForm).GetField("_isDeviceConnected", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form));
		}

		[Fact]
		public void InstallsThePlayerOnTheDeviceWithoutIt()
		{
			// Without the app key the player counts as missing; the CAB files come from the test
			// output's cabs folder.
			Directory.CreateDirectory(Path.Combine(_device, "Windows"));
			File.WriteAllText(Path.Combine(_device, "Windows", "wceload.exe"), "");
			Directory.CreateDirectory(Path.Combine(_dir, "cabs"));
			foreach (string cab in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(typeof(LibraryTests).Assembly.Location), "cabs"), "*.CAB"))
				File.Copy(cab, Path.Combine(_dir, "cabs", Path.GetFileName(cab)));
			Start(3);
			Wait(() => Panel.PlayerNotInstalledPanelVisible);
			Call(Field<LinkLabel>(Panel, "_uiInstallPlayer"), "OnClick", EventArgs.Empty);
			Assert.True(Directory.Exists(Path.Combine(_device, ".registry", "HKEY_LOCAL_MACHINE", "Software", "Apps", "mscape-2.2.2")));
			Assert.False(Panel.PlayerNotInstalledPanelVisible);
		}

		[Fact]
		public void TheUpdateCheckAsksWithTheToolkitsTitleAndText()
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Key))
				key.SetValue("ToolkitVersion", "2.2");
			// No is the answer to the update question and to any other Yes/No box.
			_answerYes = false;
			string here = Directory.GetCurrentDirectory();
			// The current folder moves three levels above the test assembly while the form starts,
			// and finally puts it back.
			Directory.SetCurrentDirectory(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(LibraryTests).Assembly.Location), "..", "..", "..")));
			try
			{
				Start(3);
				// The language packs box comes up, and the update question must be among the boxes
				// seen by then.
				Wait(() => _seen.Any(s => s.StartsWith("Language packs|")));
			}
			finally
			{
				Directory.SetCurrentDirectory(here);
			}
			Assert.Contains("Toolkit update|A new version of the toolkit is available. Open the download page?", _seen);
		}

		[Fact]
		public void DownloadsALanguagePackFromTheListAndInstallsItOnTheDevice()
		{
			Directory.CreateDirectory(Path.Combine(_device, ".registry", "HKEY_LOCAL_MACHINE", "Software", "Apps", "mscape-2.2.2"));
			Directory.CreateDirectory(Path.Combine(_device, "Windows"));
			File.WriteAllText(Path.Combine(_device, "Windows", "wceload.exe"), "");
			string here = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(LibraryTests).Assembly.Location), "..", "..", "..")));
			try
			{
				Start(3);
				// The menu item is clicked only once it is enabled.
				Wait(() => Field<ToolStripMenuItem>(_form, "_uiMenuDownloadLangPack").Enabled);
				Field<ToolStripMenuItem>(_form, "_uiMenuDownloadLangPack").PerformClick();
			}
			finally
			{
				Directory.SetCurrentDirectory(here);
			}
			Assert.True(File.Exists(Path.Combine(_dir, "cabs", "fr-FR.cab")));
			Field<ToolStripMenuItem>(_form, "_uiMenuTools").PerformClick();
			Field<ToolStripMenuItem>(_form, "_uiMenuInstallLangPack").PerformClick();
			// Each language form is recorded once, the download list and then the install list,
			// and each offers only fr-FR.
			Assert.Equal(new[] { "Download Language Pack: fr-FR", "Install Language Pack: fr-FR" }, _seen.Where(s => s.Contains("Language Pack:")));
			Assert.True(Directory.Exists(Path.Combine(_device, ".registry", "HKEY_LOCAL_MACHINE", "Software", "Apps", "fr-FR")), string.Join(" / ", _seen));
		}
	}
}
