/*
 * Drives the whole editor window through its menus on a thread of its own and checks packaging and
 * running results on disk: Save for Web, opening an .msz, running in the emulator, copying to and
 * running on the device, and converting an old format. Run starts a timer that answers the dialogs
 * queued in _answers, in order, while the test body clicks menu items. The constructor points
 * XDG_CONFIG_HOME and RAPI_DEVICE at folders under a temporary folder made for each test, and
 * Dispose clears both variables.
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
using EaselEditor;
using EaselEditor.Forms;
using EaselEditor.Utils;
using GartaFen.Core;
using GartaFen.Core.Hardware;
using GartaFen.EditorLib;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The editor's packaging and running jobs from its menus, on a mediascape whose content folder
	/// holds an image folder of two images; the device is the RAPI stand-in's folder.
	/// </summary>
	public class EditorPackagingTests : IDisposable
	{
		readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "packaging" + Guid.NewGuid().ToString("N"))).FullName;
		/// <summary>
		/// The folder RAPI_DEVICE names; it holds My Documents, Storage Card and the player
		/// executable.
		/// </summary>
		readonly string _device;
		/// <summary>
		/// The timer tries only the first entry against each visible form and removes it once it
		/// returns true, so answers are used in the order they were added.
		/// </summary>
		readonly List<Func<Form, bool>> _answers = new List<Func<Form, bool>>();
		/// <summary>
		/// The answer timer skips this form, and Run closes it at the end.
		/// </summary>
		EaselEditorForm _form;

		/// <summary>
		/// Templates and EaselEmulator.exe are looked up next to the test assembly.
		/// </summary>
		static readonly string Here = Path.GetDirectoryName(typeof(EditorPackagingTests).Assembly.Location);

		public EditorPackagingTests()
		{
			// Points the per-user config location at the temporary folder, so settings the editor
			// writes stay under _dir.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _dir);
			_device = Path.Combine(_dir, "device");
			foreach (string folder in new[] { "My Documents", "Storage Card", "Program Files/mscape" })
				Directory.CreateDirectory(Path.Combine(_device, folder));
			// An empty file: the run-on-device test checks the command line recorded in
			// .processes, not the program itself.
			File.WriteAllText(Path.Combine(_device, "Program Files/mscape/mscape player.exe"), "");
			Environment.SetEnvironmentVariable("RAPI_DEVICE", _device);
		}

		public void Dispose()
		{
			foreach (string name in new[] { "RAPI_DEVICE", "XDG_CONFIG_HOME" })
				Environment.SetEnvironmentVariable(name, null);
		}

		// The editor names its GUI thread, so each test runs on a thread of its own; the dialogs that
		// come up are answered in turn on a timer.
		void Run(Action test)
		{
			// The editor's manager sets the process's toolkit mode, audio manager, main thread control
			// and handlers of the core's static events: the other test classes' are put back afterwards.
			Action putBack = global::EditorTests.EditorTests.KeepStatics();
			Exception failure = null;
			// Exceptions are caught inside the thread and rethrown after Join, because an
			// unhandled exception on a worker thread ends the process instead of failing the test.
			Thread thread = new Thread(() =>
			{
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
				timer.Tick += delegate
				{
					// ToList copies the open forms first, because clicking a button can close a
					// form and change Application.OpenForms.
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != _form && f.Visible).ToList())
						if (_answers.Count > 0 && _answers[0](f))
							_answers.RemoveAt(0);
				};
				timer.Start();
				try
				{
					test();
				}
				catch (Exception e)
				{
					failure = e;
				}
				// Queued before _form closes, so a "Don't Save" question raised by Close is
				// answered; the timer keeps ticking while that question is modal.
				Answer<MessageBoxQuestion>(f => Button(f, "Don't Save"));
				_form?.Close();
				global::EditorTests.EditorTests.Closed(_form);
				timer.Dispose();
			});
			// WinForms dialogs need a single-threaded apartment.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			putBack();
			// The original exception is kept as InnerException, so the editor thread's stack is
			// not lost.
			if (failure != null)
				throw new Exception(failure.Message, failure);
		}

		// A mediascape made from the editor's template: Walk_Content/pics holds red.png and blue.png.
		string Mediascape()
		{
			string pics = Directory.CreateDirectory(Path.Combine(_dir, "walk", "Walk_Content", "pics")).FullName;
			string images = "";
			foreach (string name in new[] { "red", "blue" })
			{
				using (Bitmap b = new Bitmap(8, 8))
					b.Save(Path.Combine(pics, name + ".png"));
				// Each image becomes an Image element whose Datafile names its png, so the editor
				// sees red and blue in the pics folder.
				images += "<Image Name=\"" + name + "\"><CurrentHotspotIndex>-1</CurrentHotspotIndex><Datafile Name=\"" + name + ".png\" /><HotspotObjects /></Image>";
			}
			string file = Path.Combine(_dir, "walk", "Walk.msl");
			// The template's empty ContentFolder and MediaTypes elements are replaced by exact
			// text match.
			File.WriteAllText(file, File.ReadAllText(Path.Combine(Here, "templates", "New Script", "New Script.msl"))
				.Replace("<ContentFolder />", "<ContentFolder>Walk_Content</ContentFolder>")
				.Replace("<MediaTypes> </MediaTypes>", "<MediaTypes><Images ShrinkToFit=\"true\" StretchToFit=\"true\" MaintainAspectRatio=\"true\"><ImageObjects><ImageFolder Name=\"pics\"><ImageObjects>" + images + "</ImageObjects></ImageFolder></ImageObjects></Images></MediaTypes>"));
			return file;
		}


		void Start(string file = "")
		{
			string settings = Path.Combine(_dir, "settings.xml");
			// Writes a settings file with absolute template and emulator paths next to the test
			// assembly.
			File.WriteAllText(settings, "<EditorSettings><DefaultTemplatePathRelative>" + Path.Combine(Here, "templates", "New Script", "New Script.msl")
				+ "</DefaultTemplatePathRelative><TemplateDirectoryRelative>" + Path.Combine(Here, "templates") + "</TemplateDirectoryRelative><EmulatorRelativePath>" + Path.Combine(Here, "EaselEmulator.exe") + "</EmulatorRelativePath></EditorSettings>");
			_form = new EaselEditorForm(new EaselEditorForm.StartupOptions { FileToLoad = file, SettingsFile = settings });
			_form.Show();
			Application.DoEvents();
		}

		void Click(string menu, string item)
		{
			// Menu text is compared without "&", the mnemonic marker, so "File" matches "&File".
			ToolStripMenuItem top = _form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == menu);
			top.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == item).PerformClick();
			Application.DoEvents();
		}

		/// <summary>
		/// Recursively yields every descendant control, each parent before its children.
		/// </summary>
		static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(All(child)));

		static Button Button(Form f, string text) => All(f).OfType<Button>().First(b => b.Text == text);

		/// <summary>
		/// Reads only the top-level nodes of the form's single TreeView.
		/// </summary>
		static string[] Log(Form f) => All(f).OfType<TreeView>().Single().Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();

		// The next shown form of type T that press gives a button for is closed with that button.
		void Answer<T>(Func<T, Button> press) where T : Form
		{
			_answers.Add(f =>
			{
				// When press returns null, the answer stays queued for a later tick.
				Button button = f is T ? press((T)f) : null;
				button?.PerformClick();
				return button != null;
			});
		}

		// The next file dialog gets this file, and on a later tick (once Mono's dialog has taken the
		// name) its Open or Save button.
		void AnswerFile(string path)
		{
			_answers.Add(f =>
			{
				// The file dialog is recognized by its type name and its editable name box; this
				// answer fills the name, and the next one presses Open or Save.
				ComboBox name = f.GetType().Name == "DialogForm" ? f.Controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown) : null;
				if (name != null)
					name.Text = path;
				return name != null;
			});
			_answers.Add(f =>
			{
				Button open = f.GetType().Name == "DialogForm" ? f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "Open" || b.Text == "Save") : null;
				open?.PerformClick();
				return open != null;
			});
		}

		// Save to PDA (or Run on Mobile Device) into this device folder: the destination dialog is
		// answered, and the copy form's messages are kept when it shows its OK button.
		string[] ToDevice(string item, string folder)
		{
			string[] messages = null;
			Answer<DeviceDestinationDirectoryForm>(f =>
			{
				// The only combo box takes the remote folder, and the accept button closes the
				// dialog.
				All(f).OfType<ComboBox>().Single().Text = folder;
				return (Button)f.AcceptButton;
			});
			if (item == "Save to PDA")
			{
				// Only Save to PDA shows a copy form whose messages are captured; for Run on
				// Mobile Device, null is returned.
				Answer<GenericCopyForm>(f =>
				{
					messages = Log(f);
					return All(f).OfType<Button>().FirstOrDefault(b => b.Text == "OK");
				});
			}
			// Save to PDA is on the File menu; the other item is on the Run menu.
			Click(item == "Save to PDA" ? "File" : "Run", item);
			return messages;
		}

		static void Until(Func<bool> done)
		{
			// Polls every 20 ms for up to 30 seconds while pumping events; the final assert fails
			// the test on timeout.
			for (Stopwatch watch = Stopwatch.StartNew(); !done() && watch.ElapsedMilliseconds < 30000; Thread.Sleep(20))
				Application.DoEvents();
			Assert.True(done());
		}

		[Fact]
		public void SaveForWebZipsTheMediascapeWithItsImages() => Run(() =>
		{
			Start(Mediascape());
			string msz = Path.Combine(_dir, "Walk.msz");
			// The header form comes first, then the file dialog.
			Answer<ScriptHeaderForm>(f => (Button)f.AcceptButton);
			AnswerFile(msz);
			Click("File", "Save for Web");
			using (ZipFile zip = new ZipFile(msz))
				Assert.Equal(new[] { "Walk.msl", "Walk_Content/pics/blue.png", "Walk_Content/pics/red.png" },
					zip.Cast<ZipEntry>().Where(e => e.IsFile).Select(e => e.Name).OrderBy(n => n));
		});

		[Fact]
		public void AnMszOpensAsANewCopyOfItsMediascape() => Run(() =>
		{
			string file = Mediascape();
			string msz = Path.Combine(_dir, "Walk.msz");
			// Zips the walk folder itself, with Walk.msl and Walk_Content inside it.
			new FolderZipper().Zip(Path.GetDirectoryName(file), msz);
			Start();
			AnswerFile(msz);
			Click("File", "Open");
			Assert.True(MediascapeManager.ScriptIsTemplate);
			// The opened .msz becomes a template in a new project folder, not the folder it was
			// zipped from.
			Assert.NotEqual(Path.GetDirectoryName(file), MediascapeManager.ProjectDirectory);
			Assert.Equal("Walk_Content", MediascapeManager.Header.ContentFolder);
			Assert.True(File.Exists(Path.Combine(MediascapeManager.ProjectDirectory, "Walk_Content", "pics", "blue.png")));
		});

		[Fact]
		public void RunOnComputerStartsTheEmulatorOnATemporaryCopy() => Run(() =>
		{
			string file = Mediascape();
			Start(file);
			// With an emulator already running on the machine the editor asks first: another one is opened.
			Answer<MessageBoxQuestion>(f => All(f).OfType<Button>().FirstOrDefault(b => b.Text == "Continue"));
			Click("Run", "Run on Computer");
			// Drops any unused answer: the Continue question appears only when an emulator is
			// already running.
			_answers.Clear();
			// The temporary copy sits beside the original, named with a "~" prefix.
			string copy = Path.Combine(Path.GetDirectoryName(file), "~Walk.msl");
			string pid = null;
			// Finds the emulator by scanning /proc for a process whose command line contains the
			// copy's path.
			Until(() => (pid = Directory.GetDirectories("/proc").Select(Path.GetFileName).FirstOrDefault(p => Cmdline(p).Contains(copy))) != null);
			try
			{
				// /proc command lines separate arguments with NUL characters, so this matches the
				// emulator, the copy, the settings file and the temporaryfile flag as consecutive
				// arguments.
				Assert.Contains("EaselEmulator.exe\0" + copy + "\0EmulatorSettings.xml\0temporaryfile", Cmdline(pid));
				// Waits until the temporary copy has been removed; the emulator is killed in
				// finally either way.
				Until(() => !File.Exists(copy));
			}
			finally
			{
				Process.GetProcessById(int.Parse(pid)).Kill();
			}
		});

		static string Cmdline(string pid)
		{
			try
			{
				// A process can exit between the listing and the read, so any read error counts as
				// an empty command line.
				return File.ReadAllText("/proc/" + pid + "/cmdline");
			}
			catch (Exception)
			{
				return "";
			}
		}

		[Fact]
		public void SaveToPdaCopiesToTheChosenCardAndThenFindsItUpToDate() => Run(() =>
		{
			Start(Mediascape());
			Assert.Equal("Success!", ToDevice("Save to PDA", @"\Storage Card").Last());
			Assert.True(File.Exists(Path.Combine(_device, "Storage Card", "Walk.msl")));
			Assert.True(File.Exists(Path.Combine(_device, "Storage Card", "Walk_Content", "pics", "red.png")));
			// The second copy of unchanged files reports each one as up to date.
			Assert.Contains("File 'blue.png' is up to date.", ToDevice("Save to PDA", @"\Storage Card"));
		});

		[Fact]
		public void SaveToPdaWithoutTheCardSaysSoAndFails() => Run(() =>
		{
			Directory.Delete(Path.Combine(_device, "Storage Card"));
			Start(Mediascape());
			string[] messages = ToDevice("Save to PDA", @"\Storage Card");
			// The first message names the missing card folder, and the last says the run failed.
			Assert.Contains(@"\Storage Card", messages[0]);
			Assert.Equal("Failed", messages.Last());
		});

		[Fact]
		public void RunOnMobileDeviceStartsThePlayerOnTheCopiedFile() => Run(() =>
		{
			Start(Mediascape());
			ToDevice("Run on Mobile Device", @"\My Documents");
			Assert.True(File.Exists(Path.Combine(_device, "My Documents", "Walk_Content", "pics", "blue.png")));
			// .processes in the device folder records started programs: the player gets the copied
			// .msl's remote path in quotes.
			Assert.Equal("/Program Files/mscape/mscape player.exe \"\\My Documents\\Walk.msl\"", File.ReadAllText(Path.Combine(_device, ".processes")).Trim());
		});

		[Fact]
		public void ConvertMbSaysOnceThatTheFormatIsUnknown() => Run(() =>
		{
			Start();
			string mbw = Path.Combine(_dir, "old.mbw");
			File.WriteAllText(mbw, "");
			string[] messages = null;
			AnswerFile(mbw);
			// A Continue question comes between the file dialog and the converter form.
			Answer<MessageBoxQuestion>(f => Button(f, "Continue"));
			bool shown = false;
			Answer<ScriptConverterForm>(f =>
			{
				// The flag keeps the body from running a second time for the converter form.
				if (shown)
					return null;
				shown = true;
				// No window manager activates it here: activated twice, as when the user comes back to it.
				MethodInfo activated = typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance);
				activated.Invoke(f, new object[] { EventArgs.Empty });
				activated.Invoke(f, new object[] { EventArgs.Empty });
				messages = Log(f);
				return Button(f, "Close");
			});
			Click("File", "Convert MB");
			// Exactly three lines after two activations, so the format message appears only once.
			Assert.Equal(new[] { "Converting " + mbw, "The Mobile Bristol (.mbw) format is not described in this toolkit, so 'old.mbw' can't be read or converted",
				"The conversion was not completed properly" }, messages);
			// Nothing was converted, so the editor is still on its template.
			Assert.True(MediascapeManager.ScriptIsTemplate);
		});
	}
}
