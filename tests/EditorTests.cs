using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EaselEditor;
using EaselEditor.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.EditorLib;
using GartaFen.EditorLib.UserControls;
using Microsoft.Win32;
using Xunit;

namespace EditorTests
{
	/// <summary>The editor's file jobs through its own form, menus and dialogs, as EaselEditor.exe starts it.</summary>
	public class EditorTests : IDisposable
	{
		const string Toolkit = @"SOFTWARE\MScape\Toolkit";
		readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "editor" + Guid.NewGuid().ToString("N"))).FullName;
		readonly Queue<Func<Form, bool>> _answers = new Queue<Func<Form, bool>>();
		readonly List<string> _messages = new List<string>();
		EaselEditorForm _form;

		public EditorTests()
		{
			// The state goes to this test's folder, the library too.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _dir);
			SetLibrary();
		}

		void SetLibrary()
		{
			using (RegistryKey toolkit = Registry.LocalMachine.CreateSubKey(Toolkit))
				toolkit.SetValue("LibraryFolder", Directory.CreateDirectory(Path.Combine(_dir, "library")).FullName);
		}

		public void Dispose()
		{
			using (RegistryKey toolkit = Registry.LocalMachine.CreateSubKey(Toolkit))
				toolkit.DeleteValue("LibraryFolder", false);
		}

		// Each test runs on a thread of its own, as the editor names its GUI thread once. The dialogs
		// that come up are answered in turn, and the editor's own messages are kept.
		// The editor's one message box (MessageBoxEx)
		static readonly FieldInfo MessageBox = typeof(MessageBoxEx).GetField("_messageBox", BindingFlags.NonPublic | BindingFlags.Static);

		// The editor's handlers of the library's static events, the mediascape manager's state and
		// main thread control are put back afterwards, as one editor runs in a process.
		internal static Action KeepStatics()
		{
			// The heartbeat is the process's: its clock and its handlers of the manager's events are made
			// here on the test's thread, before the statics are kept, and not on the editor's, which ends.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(GartaFen.Core.Hardware.Heartbeat).TypeHandle);
			// So is Windows Forms: it starts on the test's thread, as on the program's main thread.
			using (Control first = new Control())
				first.CreateControl();
			var statics = new[] { typeof(MediascapeManager).Assembly, typeof(EaselEditorForm).Assembly }.SelectMany(a => a.GetTypes())
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(f => (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.DeclaringType == typeof(MediascapeManager)) && !f.IsLiteral && !f.IsInitOnly && !f.DeclaringType.ContainsGenericParameters)
				.ToDictionary(f => f, f => f.GetValue(null));
			// The editor's undo system is the one that does the edits.
			typeof(GartaFen.Transactions.Transaction).GetField("SendTransactionEvent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Control mainThread = GartaFen.Core.Hardware.MainThreadControl.Instance.Control;
			// The icons go into the image list of the editor that starts, and its places get a place editor of their own.
			typeof(ProjectIcons).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(GartaFen.Location.Place).GetField("_viewControlDesktop", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			// Handlers run in the one manager that the editor or emulator makes, as in its own process.
			typeof(Handler).GetField("Invoked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			return () =>
			{
				foreach (var field in statics)
					field.Key.SetValue(null, field.Value);
				GartaFen.Core.Hardware.MainThreadControl.Instance.Control = mainThread;
				typeof(EaselEditor.Editor.TransactionListener).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			};
		}

		// Run on the editor's thread once its form is closed.
		internal static void Closed(EaselEditorForm form)
		{
			// Its finalizer would dispose the audio of the mediascape manager that comes next.
			if (form != null)
			{
				GC.SuppressFinalize(typeof(EaselEditorForm).GetField("_scriptManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
				GC.SuppressFinalize(GartaFen.Core.MediascapeManager.Audio);
			}
			// The shared message box belongs to this thread's windows: the next test makes its own.
			((Form)MessageBox.GetValue(null))?.Dispose();
			MessageBox.SetValue(null, null);
		}

		void Run(Action test)
		{
			Action putBack = KeepStatics();
			Exception failure = null;
			System.Threading.Thread thread = new System.Threading.Thread(() =>
			{
				Timer timer = new Timer { Interval = 100 };
				timer.Tick += delegate
				{
					Collect();
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != _form && f.Visible).ToList())
					{
						if (_answers.Count > 0 && _answers.Peek()(f))
							_answers.Dequeue();
					}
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
				if (_form != null && !_form.IsDisposed)
				{
					Answer<MessageBoxQuestion>("Don't Save");
					_form.Close();
				}
				timer.Dispose();
				_answers.Clear();
				Closed(_form);
			});
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			thread.Join();
			putBack();
			if (failure != null)
				throw new Exception(failure.Message, failure);
		}

		// The template beside the program (the test's folder: the test host is the program here).
		static readonly string Template = Path.Combine(Path.GetDirectoryName(typeof(EditorTests).Assembly.Location), "templates", "New Script", "New Script.msl");

		EaselEditorForm Start(string file = "", string mapService = "")
		{
			string settings = Path.Combine(_dir, "settings.xml");
			File.WriteAllText(settings, "<EditorSettings><DefaultTemplatePathRelative>" + Template + "</DefaultTemplatePathRelative><TemplateDirectoryRelative>"
				+ Path.GetDirectoryName(Path.GetDirectoryName(Template)) + "</TemplateDirectoryRelative><MapServiceURL>" + mapService + "</MapServiceURL></EditorSettings>");
			_form = new EaselEditorForm(new EaselEditorForm.StartupOptions { FileToLoad = file, SettingsFile = settings });
			_form.Show();
			Application.DoEvents();
			return _form;
		}

		void Click(params string[] path)
		{
			ToolStripItemCollection items = _form.MainMenuStrip.Items;
			ToolStripMenuItem item = null;
			foreach (string text in path)
			{
				item = items.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == text);
				items = item.DropDownItems;
			}
			item.PerformClick();
			Application.DoEvents();
		}

		void Collect()
		{
			MessageBoxExInt box = (MessageBoxExInt)MessageBox.GetValue(null);
			if (box != null && box.Visible && !_messages.Contains(box.Title + ": " + box.Text))
				_messages.Add(box.Title + ": " + box.Text);
		}

		// Lets the windows work until the condition holds, 3 s at most.
		void Wait(Func<bool> until)
		{
			for (int i = 0; i < 30 && !until(); i++)
			{
				System.Threading.Thread.Sleep(100);
				Application.DoEvents();
				Collect();
			}
		}

		bool Press(Keys keys)
		{
			Message m = new Message();
			object[] args = { m, keys };
			return (bool)typeof(EaselEditorForm).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_form, args);
		}

		// The next dialog of type T is closed with the button of that text.
		void Answer<T>(string button) where T : Form
		{
			_answers.Enqueue(f =>
			{
				if (!(f is T)) return false;
				Descendants(f).OfType<Button>().First(b => b.Text == button).PerformClick();
				return true;
			});
		}

		// The next file dialog is given this file, then (on a later tick, once Mono's file view has
		// caught up with the name) its Open or Save button.
		void AnswerFile(string path)
		{
			AnswerFile(_answers, path);
		}

		internal static void AnswerFile(Queue<Func<Form, bool>> _answers, string path)
		{
			_answers.Enqueue(f =>
			{
				if (!f.GetType().FullName.Contains("DialogForm")) return false;
				f.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				return true;
			});
			_answers.Enqueue(f =>
			{
				if (!f.GetType().FullName.Contains("DialogForm")) return false;
				f.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
				return true;
			});
		}

		// The next description dialog gets this title and OK.
		void AnswerDescription(string title)
		{
			_answers.Enqueue(f =>
			{
				ScriptHeaderForm header = f as ScriptHeaderForm;
				if (header == null) return false;
				header.Title = title;
				((Button)header.AcceptButton).PerformClick();
				return true;
			});
		}

		static IEnumerable<Control> Descendants(Control c)
		{
			foreach (Control child in c.Controls)
			{
				yield return child;
				foreach (Control d in Descendants(child))
					yield return d;
			}
		}

		// Runs the item of the script tree's context menu for the object.
		void ContextMenu(IScriptObject ob, string text)
		{
			ScriptTreeView tree = Descendants(_form).OfType<ScriptTreeView>().Single();
			var items = (List<ToolStripItem>)typeof(ScriptTreeView).GetMethod("MakeContextMenuItems", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { ob });
			ToolStripItem item = items.FirstOrDefault(i => i.Text == text);
			if (item == null) throw new Exception(ob.Name + ": " + string.Join("|", items.Select(i => i.Text)));
			item.PerformClick();
			Application.DoEvents();
		}

		static IScriptCollection ImageFolder()
		{
			IScriptCollection images = (IScriptCollection)((IScriptCollection)MediascapeManager.Mediascape.GetScriptObject("Media")).Items[0];
			return (IScriptCollection)images.Items[0];
		}

		// A mediascape saved by the editor: an image folder holding two images, and a state variable.
		string MakeMediascape(string name)
		{
			Start();
			IScriptCollection media = (IScriptCollection)MediascapeManager.Mediascape.GetScriptObject("Media");
			ContextMenu(media, "Add Images");
			ContextMenu((IScriptObject)media.Items[0], "Add Image Folder");
			IScriptCollection folder = (IScriptCollection)((IScriptCollection)media.Items[0]).Items[0];
			string images = Directory.CreateDirectory(Path.Combine(_dir, "pictures")).FullName;
			foreach (string image in new[] { "red", "blue" })
				using (Bitmap b = new Bitmap(8, 8))
					b.Save(Path.Combine(images, image + ".png"));
			AnswerFile("\"" + Path.Combine(images, "red.png") + "\" \"" + Path.Combine(images, "blue.png") + "\"");
			ContextMenu(folder, "Import Image Files...");
			ContextMenu(MediascapeManager.Mediascape.GetScriptObject("State"), "Add Number");
			string file = Path.Combine(_dir, name + ".msl");
			AnswerDescription(name);
			AnswerFile(file);
			Click("File", "Save As..");
			return file;
		}

		[Fact]
		public void StartsWithTheTemplateOrTheFileAndSettingsGiven()
		{
			Run(() =>
			{
				Start();
				Assert.True(MediascapeManager.ScriptIsTemplate);
				Assert.StartsWith("New Script - mscape maker", _form.Text);
				Assert.Equal(File.ReadAllText(Template), File.ReadAllText(MediascapeManager.ScriptFilename));
			});
			Run(() =>
			{
				string file = Path.Combine(_dir, "walk.msl");
				File.Copy(Template, file);
				Start(file, "http://maps.test/");
				Assert.Equal(file, MediascapeManager.ScriptFilename);
				Assert.False(MediascapeManager.ScriptIsTemplate);
				Assert.StartsWith("walk - mscape maker", _form.Text);
				Assert.Equal("http://maps.test/", EaselEditorForm.ConfigFiles.EditorSettings.MapServiceURL);
				Assert.Empty(_messages);
			});
		}

		[Fact]
		public void SaveAsCopiesTheContentSaveWritesAndSaveToLibrary() => Run(() =>
		{
			string file = MakeMediascape("Harbour Walk");
			Assert.Equal(file, MediascapeManager.ScriptFilename);
			Assert.Equal("Harbour Walk_Content", MediascapeManager.Header.ContentFolder);
			string folder = ImageFolder().Name;
			Assert.Equal(new[] { "blue.png", "red.png" }, Directory.GetFiles(Path.Combine(_dir, "Harbour Walk_Content", folder)).Select(Path.GetFileName).OrderBy(n => n));
			Assert.Contains("<Title>Harbour Walk</Title>", File.ReadAllText(file));
			Assert.StartsWith("Harbour Walk - mscape maker", _form.Text);

			ContextMenu(MediascapeManager.Mediascape.GetScriptObject("State"), "Add Text");
			Click("File", "Save");
			Assert.Contains("Text01", File.ReadAllText(file));
			Assert.DoesNotContain("*", _form.Text);

			string inLibrary = Path.Combine(_dir, "library", "Harbour.msl");
			SetLibrary();
			AnswerDescription("Harbour");
			AnswerFile(inLibrary);
			Click("File", "Save to Library");
			Assert.Equal(inLibrary, MediascapeManager.ScriptFilename);
			Assert.Equal(2, Directory.GetFiles(Path.Combine(_dir, "library", "Harbour_Content", folder)).Length);
			Assert.Empty(_messages);
		});

		[Fact]
		public void NewStartsFromTheTemplate() => Run(() =>
		{
			string file = Path.Combine(_dir, "walk.msl");
			File.Copy(Template, file);
			Start(file);
			Assert.True(Press(Keys.N | Keys.Control));
			Assert.True(MediascapeManager.ScriptIsTemplate);
			Assert.NotEqual(file, MediascapeManager.ScriptFilename);
			Assert.Equal("", MediascapeManager.Header.Title);
		});

		[Fact]
		public void OpensFromDiskTheLibraryAndRecentFiles()
		{
			string file = null;
			Run(() => file = MakeMediascape("Park"));
			Run(() =>
			{
				// A second start opens the saved file from the command line.
				Start(file);
				Assert.Equal(file, MediascapeManager.ScriptFilename);
				Assert.Equal(2, ImageFolder().Items.Count);

				Click("File", "New");
				ToolStripMenuItem recent = (ToolStripMenuItem)((ToolStripMenuItem)_form.MainMenuStrip.Items[0]).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "Recent Mediascapes...");
				recent.ShowDropDown();
				recent.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "Park").PerformClick();
				recent.HideDropDown();
				Assert.Equal(file, MediascapeManager.ScriptFilename);

				Click("File", "New");
				AnswerFile(file);
				Click("File", "Open");
				Assert.Equal(file, MediascapeManager.ScriptFilename);

				// The library dialog starts in the library folder: the name alone finds the file there.
				string inLibrary = Path.Combine(_dir, "library", "Park.msl");
				File.Copy(file, inLibrary);
				SetLibrary();
				AnswerFile("Park.msl");
				Click("File", "Open From Library");
				Assert.Equal(inLibrary, MediascapeManager.ScriptFilename);
				Assert.Empty(_messages);

				// An older-format file that the user does not convert is not opened.
				File.Copy(file, Path.Combine(_dir, "library", "Old.esl"));
				AnswerFile(Path.Combine(_dir, "library", "Old.esl"));
				Answer<MessageBoxQuestion>("Cancel");
				Click("File", "Open");
				AnswerFile("Old.esl");
				Answer<MessageBoxQuestion>("Cancel");
				Click("File", "Open From Library");
				Assert.Equal(inLibrary, MediascapeManager.ScriptFilename);
			});
		}

		[Fact]
		public void DescriptionUndoRedoOutputAboutAndHelp() => Run(() =>
		{
			Start();
			AnswerDescription("Castle");
			Click("Tools", "Edit Mediascape Description");
			Assert.Equal("Castle", MediascapeManager.Header.Title);
			Assert.True(_form.Text.EndsWith("*"), _form.Text);

			IScriptCollection state = (IScriptCollection)MediascapeManager.Mediascape.GetScriptObject("State");
			ContextMenu(state, "Add Number");
			Assert.Single(state.Items);
			Click("Edit", "Undo");
			Assert.Empty(state.Items);
			Assert.True(Press(Keys.Z | Keys.Shift | Keys.Control), "redo key");
			Assert.Single(state.Items);

			Click("Tools", "Show Output Window");
			OutputWindow output = Descendants(_form).OfType<OutputWindow>().Single();
			Assert.True(output.Visible, "output");
			output.UpdateTraces();
			Assert.Contains(output.Lines, l => l.Contains("Loaded template script"));

			_answers.Enqueue(f => { if (!(f is AboutBox)) return false; Assert.StartsWith("mscape maker", ((AboutBox)f).CopyrightText); f.Close(); return true; });
			Click("Help", "About");
			Assert.Empty(_answers);
			Click("Help", "Local Help");
			Wait(() => _messages.Count > 0);
			Assert.Contains(_messages, m => m.StartsWith("Help Missing: Cannot find help file"));
		});

		[Fact]
		public void ClosingAsksWhenModifiedAndSavesTheState() => Run(() =>
		{
			Start();
			ContextMenu(MediascapeManager.Mediascape.GetScriptObject("State"), "Add Number");
			Answer<MessageBoxQuestion>("Cancel");
			_form.Close();
			Assert.False(_form.IsDisposed);
			// Save, then Cancel in the Save As dialog: nothing is saved, so the window stays.
			Answer<MessageBoxQuestion>("Save");
			AnswerDescription("Castle");
			_answers.Enqueue(f =>
			{
				if (!f.GetType().FullName.Contains("DialogForm")) return false;
				f.Controls.OfType<Button>().First(b => b.Text == "Cancel").PerformClick();
				return true;
			});
			_form.Close();
			Assert.False(_form.IsDisposed);
			Assert.Empty(_answers);
			Answer<MessageBoxQuestion>("Don't Save");
			_form.Close();
			Assert.True(_form.IsDisposed);
			Assert.Empty(_answers);
			Assert.Contains("<ScriptViewWidth>", File.ReadAllText(Path.Combine(ConfigFiles.WritableDirectory, "EditorState.xml")));
			Assert.StartsWith(_dir, ConfigFiles.WritableDirectory);
		});

		// The next "Add a Map" question is answered with the choice of that tag.
		void AnswerMap(string choice)
		{
			_answers.Enqueue(f =>
			{
				if (!(f is ImportMapForm)) return false;
				var tile = Descendants(f).OfType<EaselEditor.UserControls.ImportMapControl>().Single(c => (string)c.Tag == choice);
				tile.GetType().GetMethod("TriggerClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tile, new object[] { tile, EventArgs.Empty });
				return true;
			});
		}

		[Fact]
		public void AMapMadeFromAnImageIsImportedAsAPlaceWithItsTab() => Run(() =>
		{
			Start();
			ContextMenu(MediascapeManager.Mediascape.GetScriptObject("Sensors"), "Add GPS");
			IScriptCollection gps = (IScriptCollection)((IScriptCollection)MediascapeManager.Mediascape.GetScriptObject("Sensors")).Items[0];
			AnswerMap("MscapeMapService");
			ContextMenu(gps, "Import Map Files...");
			Wait(() => _messages.Count > 0);
			Assert.StartsWith("Cannot access map service", _messages.Single());

			string image = Path.Combine(_dir, "harbour.png"), library = Path.Combine(_dir, "harbour.maplib");
			using (Bitmap b = new Bitmap(200, 100))
				b.Save(image);
			AnswerMap("CreateMap");
			_answers.Enqueue(f =>
			{
				if (!(f is MapAligner.CreateMaplibFileForEasel)) return false;
				TextBox[] boxes = Descendants(f).OfType<TextBox>().ToArray();
				boxes[0].Text = image;
				boxes[1].Text = "-6";
				boxes[2].Text = "50.2";
				boxes[3].Text = "-5";
				// Clicked after this tick, as the click opens the save dialog that the next answers fill.
				f.BeginInvoke((Action)Descendants(f).OfType<Button>().First(b => b.Text == "Create...").PerformClick);
				return true;
			});
			AnswerFile(library);
			ContextMenu(gps, "Import Map Files...");
			Assert.True(File.Exists(library));
			Assert.Empty(gps.Items);
			// The library holds its image: the map shows with the image gone.
			File.Delete(image);

			AnswerMap("ExistingMap");
			AnswerFile(library);
			ContextMenu(gps, "Import Map Files...");
			var place = gps.Items.OfType<GartaFen.Location.Place>().Single();
			TabControl tabs = Tabs();
			Assert.Same(place, tabs.SelectedTab.Tag);
			Assert.Same(place.MapLib, Descendants(tabs.SelectedTab).OfType<GpsViewNET.Map>().Single());

			// With its tab closed, a double-click on the place in the tree opens it again.
			tabs.TabPages.Remove(tabs.SelectedTab);
			EaselEvents.SelectScriptObjects(place);
			var tree = Descendants(_form).OfType<EaselEditor.UserControls.EditorScriptView>().Single();
			tree.GetType().GetMethod("Tree_DoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { tree, EventArgs.Empty });
			Assert.Same(place, tabs.SelectedTab.Tag);
		});

		TabControl Tabs() => (TabControl)typeof(EaselEditorForm).GetField("_uiTabControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);

		[Fact]
		public void TwoPlacesShareOneTabThatShowsThePlaceSelectedInTheTree() => Run(() =>
		{
			Start();
			ContextMenu(MediascapeManager.Mediascape.GetScriptObject("Sensors"), "Add GPS");
			IScriptCollection gps = (IScriptCollection)((IScriptCollection)MediascapeManager.Mediascape.GetScriptObject("Sensors")).Items[0];
			string libraries = string.Join(" ", new[] { "harbour", "bay" }.Select(name =>
			{
				string image = Path.Combine(_dir, name + ".png"), library = Path.Combine(_dir, name + ".maplib");
				using (Bitmap b = new Bitmap(200, 100))
					b.Save(image);
				File.WriteAllText(library, "map " + name + " " + image + " NO_GRID -6 50.2 0.005");
				return "\"" + library + "\"";
			}));
			AnswerMap("ExistingMap");
			AnswerFile(libraries);
			ContextMenu(gps, "Import Map Files...");
			var tree = Descendants(_form).OfType<EaselEditor.UserControls.EditorScriptView>().Single();
			Assert.Equal(2, gps.Items.Count);
			foreach (GartaFen.Location.Place place in gps.Items)
			{
				tree.SelectedNode = tree.FindNode(place);
				Application.DoEvents();
				Assert.Same(place.MapLib, Descendants(Tabs().SelectedTab).OfType<GpsViewNET.Map>().Single());
			}
			Assert.Single(Tabs().TabPages);
		});

		[Fact]
		public void AFileThatIsNotAMediascapeGivesTheEditorsError() => Run(() =>
		{
			string file = Path.Combine(_dir, "notes.msl");
			File.WriteAllText(file, "shopping: bread, milk");
			Start(file);
			Wait(() => _messages.Count > 0);
			Assert.Contains(_messages, m => m.StartsWith("Script Loading Error"));
			Assert.True(MediascapeManager.ScriptIsTemplate);
		});
	}
}
