/*
 * Drives the editor as a user would, through its tree, context menus, shortcut keys, property grid
 * and events window, reaching private members by reflection where no public way exists. Each test
 * gets its own copy of the sample and runs its job inside Edit, on an STA thread that owns the
 * editor. Dialogs are answered by a timer that every 100 ms offers each visible form other than
 * the editor to the head of _replies; a reply that recognises its form clicks a button and is
 * dequeued. Edit always closes the editor and rethrows a failure of the job on the test thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EaselEditor;
using EaselEditor.UserControls;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.EditorLib;
using GartaFen.Media;
using Xunit;

namespace EditorTests
{
	/// <summary>The editor's editing jobs, on a copy of the emulator's sample mediascape (two images, a timer with an alarm).</summary>
	public class EditorEditingTests
	{
		/// <summary>
		/// A fresh folder per test instance keeps the files one test moves or deletes away from the
		/// others.
		/// </summary>
		readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "editing" + Guid.NewGuid().ToString("N"))).FullName;
		/// <summary>
		/// Replies are queued in the order their dialogs are expected. Only the head is offered to
		/// forms, so a reply waits until its dialog appears.
		/// </summary>
		readonly Queue<Func<Form, bool>> _replies = new Queue<Func<Form, bool>>();
		EaselEditorForm _editor;

		/// <summary>
		/// The sample folder lies three levels up from the test assembly's folder, then in the
		/// emulator's sample folder.
		/// </summary>
		static readonly string Sample = Path.Combine(Path.GetDirectoryName(typeof(EditorEditingTests).Assembly.Location), "..", "..", "..", "006_EaselEmulator", "sample");

		public EditorEditingTests()
		{
			foreach (string f in Directory.GetFiles(Sample, "*", SearchOption.AllDirectories))
				File.Copy(f, Directory.CreateDirectory(Path.GetDirectoryName(f.Replace(Sample, _dir))).FullName + "/" + Path.GetFileName(f), true);
		}

		string Msl { get { return Path.Combine(_dir, "Sample.msl"); } }

		// Opens the copied sample in the real editor on an STA thread; the dialogs it raises are
		// answered from the queue.
		void Edit(Action<EaselEditorForm> job)
		{
			// The static state saved here is put back only after the UI thread has ended.
			Action putBack = EditorTests.KeepStatics();
			// Points the per-user configuration home at the test folder for this run.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _dir);
			string settings = Path.Combine(_dir, "settings.xml");
			// The settings name the template file and the template folder beside the test
			// assembly.
			File.WriteAllText(settings, "<EditorSettings><DefaultTemplatePathRelative>" + Path.Combine(Path.GetDirectoryName(typeof(EditorEditingTests).Assembly.Location), "templates", "New Script", "New Script.msl") + "</DefaultTemplatePathRelative><TemplateDirectoryRelative>" + Path.Combine(Path.GetDirectoryName(typeof(EditorEditingTests).Assembly.Location), "templates") + "</TemplateDirectoryRelative></EditorSettings>");
			Exception failure = null;
			System.Threading.Thread thread = new System.Threading.Thread(() =>
			{
				// A Windows Forms timer ticks on this thread only while it pumps messages, which
				// includes the loops of modal dialogs. So a dialog shown with ShowDialog still
				// gets answered.
				Timer timer = new Timer { Interval = 100 };
				timer.Tick += delegate
				{
					// ToList takes a snapshot, since a clicked button can close a form and change
					// OpenForms during the loop.
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != _editor && f.Visible).ToList())
					{
						// A reply that does not recognise the form returns false and stays at the
						// head, and a form that no reply takes is left open.
						if (_replies.Count > 0 && _replies.Peek()(f))
							_replies.Dequeue();
					}
				};
				timer.Start();
				try
				{
					_editor = new EaselEditorForm(new EaselEditorForm.StartupOptions { FileToLoad = Msl, SettingsFile = settings });
					_editor.Show();
					Application.DoEvents();
					job(_editor);
				}
				catch (Exception e)
				{
					// An exception on this thread would not reach xunit, so it is kept and
					// rethrown on the test thread after Join.
					failure = e;
				}
				if (_editor != null && !_editor.IsDisposed)
				{
					// Queued before Close so that the save question closing may raise is answered
					// without saving.
					Reply<MessageBoxQuestion>("Don't Save");
					_editor.Close();
				}
				timer.Dispose();
				EditorTests.Closed(_editor);
			});
			// Windows Forms needs a single-threaded apartment for drag and drop, which the drag
			// tests use.
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			thread.Join();
			putBack();
			if (failure != null)
				throw new Exception(failure.Message, failure);
		}

		void Reply<T>(string button) where T : Form
		{
			_replies.Enqueue(f =>
			{
				if (!(f is T)) return false;
				// Looks for the button at any depth of the dialog; First throws if no button has
				// that text.
				All(f).OfType<Button>().First(b => b.Text == button).PerformClick();
				return true;
			});
		}

		static IEnumerable<Control> All(Control c)
		{
			// Walks depth first, each control before its children.
			return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
		}

		// Waits (pumping messages) until the condition holds.
		static void Until(Func<bool> done)
		{
			// Waits at most 100 rounds of 50 ms, about 5 seconds. It returns without failing,
			// leaving the assertion that follows to report a condition that never came true.
			for (int i = 0; i < 100 && !done(); i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(50);
			}
		}

		T Field<T>(string name)
		{
			// Reads a private editor field by name. A renamed field makes GetField return null,
			// and this line then throws.
			return (T)typeof(EaselEditorForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_editor);
		}

		static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
		}

		static IScriptObject Find(string name)
		{
			return MediascapeManager.Mediascape.GetScriptObject(name);
		}

		EditorScriptView Tree { get { return Field<EditorScriptView>("_uiScriptView"); } }

		TreeNode Node(string name)
		{
			return Tree.Nodes.Cast<TreeNode>().SelectMany(Flatten).First(n => n.Text == name);
		}

		static IEnumerable<TreeNode> Flatten(TreeNode n)
		{
			return new[] { n }.Concat(n.Nodes.Cast<TreeNode>().SelectMany(Flatten));
		}

		// Clicks an item of the tree's context menu for the object.
		void Menu(string objectName, string item)
		{
			Tree.SelectedNode = Node(objectName);
			Field<EaselEditor.Editor.ContextMenuManager>("_contextMenuManager").GetContextMenuItemsForObject(Find(objectName))
				.OfType<ToolStripMenuItem>().First(i => i.Text == item).PerformClick();
			Application.DoEvents();
		}

		void Press(Keys keys)
		{
			Message m = new Message();
			// Goes through the form's shortcut handling directly with an empty Message, so neither
			// keyboard focus nor a real key event is needed.
			typeof(EaselEditorForm).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_editor, new object[] { m, keys });
			Application.DoEvents();
		}

		// Renames the object's node as the user does: edit its label, type, Enter.
		void Rename(string name, string newName)
		{
			// LabelEdit must be on for BeginEdit to open the edit box, which is then the first
			// TextBox under the tree.
			Tree.LabelEdit = true;
			TreeNode node = Node(name);
			node.BeginEdit();
			Application.DoEvents();
			All(Tree).OfType<TextBox>().First().Text = newName;
			// Passing false commits the typed label rather than cancelling it.
			node.EndEdit(false);
			Application.DoEvents();
		}

		void Add(string parent, Type type)
		{
			Field<EaselEditor.ScriptManagement.ScriptObjectManagement>("_scriptObjectManagement").AddNewItem((IScriptCollection)Find(parent), type);
			Application.DoEvents();
		}

		// Drags the object's node with the mouse, as the user does (xdotool), onto the point of the target.
		void Drag(string name, Control target, System.Drawing.Point at)
		{
			// The press lands 2 pixels into the node's label at half its height, and the target
			// point is converted to screen coordinates.
			System.Drawing.Rectangle node = Node(name).Bounds;
			// xdotool presses at the node, moves 6 pixels along it, then moves to the target and
			// one pixel further, pausing 0.3 s between steps before releasing. Until keeps pumping
			// messages while xdotool runs, so the tree sees the drag, and gives up after about 5
			// seconds.
			System.Drawing.Point from = Tree.PointToScreen(new System.Drawing.Point(node.X + 2, node.Y + node.Height / 2)), to = target.PointToScreen(at);
			// The first move stays on the node: Mono's tree drags the node under the pointer.
			using (System.Diagnostics.Process xdotool = System.Diagnostics.Process.Start("xdotool", string.Format(
				"mousemove {0} {1} mousedown 1 sleep 0.3 mousemove {2} {1} sleep 0.3 mousemove {3} {4} sleep 0.3 mousemove {5} {4} sleep 0.3 mouseup 1", from.X, from.Y, from.X + 6, to.X, to.Y, to.X + 1)))
				Until(() => xdotool.HasExited);
		}

		[Fact]
		public void TreeRenamesInPlaceAndMovesByDragging()
		{
			Edit(editor =>
			{
				Rename("red", "crimson");
				Assert.NotNull(Find("crimson"));
				Assert.Contains(Tree.Nodes.Cast<TreeNode>().SelectMany(Flatten), n => n.Text == "crimson");


				// The new folder is named Folder01. Dropping 8 pixels into its label puts blue
				// inside it.
				Add("Images", typeof(ImageFolder));
				System.Drawing.Rectangle folder = Node("Folder01").Bounds;
				Drag("blue", Tree, new System.Drawing.Point(folder.X + 8, folder.Y + folder.Height / 2));
				// The drop is handled through pumped messages, so the move is awaited rather than
				// checked at once.
				Until(() => Find("blue").Parent == Find("Folder01"));
				Assert.Same(Find("Folder01"), Find("blue").Parent);
				Assert.Contains(Node("Folder01").Nodes.Cast<TreeNode>(), n => n.Text == "blue");
				// Moving the object also moves its file on disk, and undo brings the file back to
				// Sample_Content.
				Assert.True(File.Exists(Path.Combine(_dir, "Sample_Content", "Folder01", "blue.png")));
				Press(Keys.Control | Keys.Z);
				Assert.True(File.Exists(Path.Combine(_dir, "Sample_Content", "blue.png")));
			});
		}

		[Fact]
		public void ContextMenuAddsOnceSortsUndoablyAndDeletesContent()
		{
			Edit(editor =>
			{
				Menu("Tools", "Add Timer");
				// One click must add exactly one Timer to Tools.
				Assert.Single(((IScriptCollection)Find("Tools")).Items.OfType<GartaFen.Tools.Timer>());

				IScriptCollection images = (IScriptCollection)Find("Images");
				Menu("Images", "Sort");
				// The sample holds red before blue. Sorting puts them in name order, marks the
				// document modified and updates the tree, and undo restores the old order.
				Assert.Equal(new[] { "blue", "red" }, images.Items.Cast<IScriptObject>().Select(o => o.Name));
				Assert.True(MediascapeManager.Mediascape.IsModified);
				Assert.Equal(new[] { "blue", "red" }, Node("Images").Nodes.Cast<TreeNode>().Select(n => n.Text));
				Press(Keys.Control | Keys.Z);
				Assert.Equal(new[] { "red", "blue" }, images.Items.Cast<IScriptObject>().Select(o => o.Name));

				// The reply is queued before the click because the question appears while Delete
				// runs. Choosing Delete File removes blue.png too.
				Reply<MessageBoxQuestion>("Delete File");
				Menu("blue", "Delete");
				Until(() => Find("blue") == null);
				Assert.Null(Find("blue"));
				Assert.False(File.Exists(Path.Combine(_dir, "Sample_Content", "blue.png")));
			});
		}

		[Fact]
		public void SectionsOfferSlideshowButtonsNetConnectionAndDictionaryThatSaveAndReload()
		{
			Edit(editor =>
			{
				Menu("Media", "Add Slideshow");
				Menu("Tools", "Add Buttons");
				Menu("Tools", "Add Net Connection");
				Menu("State", "Add Dictionary");
				// The slideshow is found by type, because the test does not know the name it was
				// given.
				Menu(((IScriptCollection)Find("Media")).Items.OfType<GartaFen.Media.Slideshow>().Single().Name, "Configure Slideshow");
				// Configure Slideshow must have opened exactly one slideshow form, which is closed
				// before saving.
				Assert.Single(Application.OpenForms.OfType<GartaFen.Media.SlideshowForm>()).Close();
				Press(Keys.Control | Keys.S);
				Until(() => !MediascapeManager.Mediascape.IsModified);
			});
			// Read from disk after Edit has closed the editor, so only what Ctrl+S saved counts.
			// The holds check asks whether any section contains an object of the type.
			Mediascape saved = (Mediascape)Persistence.Load(Msl, typeof(Mediascape));
			Func<Type, bool> holds = type => saved.Items.Cast<IScriptCollection>().Any(section => section.Items.Cast<object>().Any(type.IsInstanceOfType));
			Assert.True(holds(typeof(GartaFen.Media.Slideshow)) && holds(typeof(GartaFen.Device.Buttons)) && holds(typeof(GartaFen.Device.NetConnection)) && holds(typeof(GartaFen.Library.Dictionary)));
		}

		// Types the value into the property grid's row for the label and presses Enter, as the user does.
		GridItem TypeInGrid(string objectName, string label, string value)
		{
			Tree.SelectedNode = Node(objectName);
			Application.DoEvents();
			EditorPropertyGrid grid = All(_editor).OfType<EditorPropertyGrid>().Single();
			// Row searches every category, so the label needs no category.
			grid.SelectedGridItem = Row(grid, label);
			Application.DoEvents();
			TextBox box = All(grid).OfType<TextBox>().Single(t => t.Visible);
			box.Text = value;
			// 0x100 is WM_KEYDOWN. PreProcessMessage lets the grid treat Enter in its edit box as
			// committing the value.
			Message enter = Message.Create(box.Handle, 0x100, (IntPtr)Keys.Enter, IntPtr.Zero);
			box.PreProcessMessage(ref enter);
			Application.DoEvents();
			// The row is looked up again after Enter, so the returned item is the one the grid
			// holds after the commit.
			return Row(grid, label);
		}

		static GridItem Row(PropertyGrid grid, string label)
		{
			GridItem root = grid.SelectedGridItem;
			while (root.Parent != null) root = root.Parent;
			return Flatten(root).First(g => g.Label == label);
		}

		[Fact]
		public void PropertyGridEditIsUndoneAndMarksModified()
		{
			Edit(editor =>
			{
				// swap's Period starts at 0. Typing 5 sets it to 5.0, undo must bring back 0, and
				// the save then writes 0 to the file.
				Assert.Equal(5d, TypeInGrid("swap", "Period", "5").Value);
				Assert.True(MediascapeManager.Mediascape.IsModified);
				Press(Keys.Control | Keys.Z);
				Assert.Equal(0d, Row(All(editor).OfType<EditorPropertyGrid>().Single(), "Period").Value);
				Press(Keys.Control | Keys.S);
				Until(() => !MediascapeManager.Mediascape.IsModified);
				Assert.Contains("Period=\"0\"", File.ReadAllText(Msl));
			});
		}

		[Fact]
		public void DuplicateNameTypedInPropertyGridIsMadeUnique()
		{
			Edit(editor =>
			{
				TypeInGrid("blue", "Name", "red");
				// Images holds red then blue. Renaming blue to red gives it red1, and the other
				// object keeps red.
				Assert.Equal(new[] { "red", "red1" }, ((IScriptCollection)Find("Images")).Items.Cast<IScriptObject>().Select(o => o.Name));
			});
		}

		static IEnumerable<GridItem> Flatten(GridItem g)
		{
			return new[] { g }.Concat(g.GridItems.Cast<GridItem>().SelectMany(Flatten));
		}

		[Fact]
		public void HandlerCodeIsSavedAndCheckSyntaxListsErrors()
		{
			Edit(editor =>
			{
				Tree.SelectedNode = Node("swap");
				Application.DoEvents();
				EventsWindow events = All(editor).OfType<EventsWindow>().Single();
				TextBox code = All(events).OfType<TextBox>().Single();
				// Selecting swap shows its OnRing handler, whose code in the sample calls
				// red.Show().
				Assert.Equal("OnRing", events.SelectedHandler.Name);
				Assert.Contains("red.Show()", code.Text);

				code.Text = "red.Show();";
				Press(Keys.Control | Keys.S);
				Until(() => !MediascapeManager.Mediascape.IsModified);
				Assert.Contains("<Code>red.Show();</Code>", File.ReadAllText(Msl));

				code.Text = "red.Show();\nred.Show(;";
				Press(Keys.F7);
				Form errors = Application.OpenForms.Cast<Form>().First(f => f.Text == "Script Errors");
				ListViewItem row = All(errors).OfType<ListView>().Single().Items[0];
				Assert.Equal(new[] { "swap", "OnRing", "2" }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(3).Select(s => s.Text));
				Assert.StartsWith("Line 2:", All(events).OfType<Label>().First(l => l.Text != "").Text);
			});
		}

		[Fact]
		public void ObjectDroppedOnHandlerCodeRunsEventWizard()
		{
			Edit(editor =>
			{
				Tree.SelectedNode = Node("swap");
				Application.DoEvents();
				TextBox code = All(All(editor).OfType<EventsWindow>().Single()).OfType<TextBox>().Single();
				// Dropping red on the middle of swap's handler code opens the event wizard.
				Drag("red", code, new System.Drawing.Point(code.Width / 2, code.Height / 2));
				Until(() => Application.OpenForms.OfType<EaselEditor.Forms.EventWizardForm>().Any(f => f.Visible));
				EaselEditor.Forms.EventWizardForm wizard = Application.OpenForms.OfType<EaselEditor.Forms.EventWizardForm>().Single();
				Assert.Equal("Event Wizard for swap", wizard.Text);
				ListBox methods = All(wizard).OfType<ListBox>().First(l => l.Visible);
				// IndexOf gives -1 if Hide is not listed, which leaves no method selected.
				methods.SelectedIndex = methods.Items.Cast<object>().Select(m => m.ToString()).ToList().IndexOf("Hide");
				Gui.Wizard.Wizard pages = All(wizard).OfType<Gui.Wizard.Wizard>().Single();
				// Two pages forward finish the wizard, which appends red.Hide() on a new line;
				// undo takes it out again.
				pages.Next();
				pages.Next();
				Assert.EndsWith("\r\nred.Hide();", ((GartaFen.Tools.Alarm)Find("swap")).OnRing.Code);
				Press(Keys.Control | Keys.Z);
				Assert.DoesNotContain("Hide", ((GartaFen.Tools.Alarm)Find("swap")).OnRing.Code);
			});
		}

		[Fact]
		public void FindUsagesRowSelectsTheEvent()
		{
			Edit(editor =>
			{
				// red is selected first, so the jump to swap below shows that choosing the row
				// moved the selection.
				Tree.SelectedNode = Node("red");
				Application.DoEvents();
				Menu("blue", "Find Uses");
				EaselEditor.Forms.FindUsagesForm find = Application.OpenForms.OfType<EaselEditor.Forms.FindUsagesForm>().Single();
				ListView list = All(find).OfType<ListView>().Single();
				// Rows are awaited rather than expected as soon as the form exists.
				Until(() => list.Items.Count > 0);
				Assert.Equal("swap", list.Items[0].Text);
				// Selecting the first row must select swap in the tree and show its OnRing
				// handler.
				list.Items[0].Selected = true;
				Application.DoEvents();
				EventsWindow events = All(editor).OfType<EventsWindow>().Single();
				Assert.Equal("OnRing", events.SelectedHandler.Name);
				Assert.Same(Find("swap"), Tree.SelectedNode.Tag);
			});
		}

		[Fact]
		public void SearchBoxSelectsTheNamedObject()
		{
			Edit(editor =>
			{
				SearchScriptComboBox search = Field<SearchScriptComboBox>("_uiSearch");
				search.Text = "blue";
				// The search button's handler is called through reflection, with the combo box as
				// sender.
				Call(editor, "Button_GoSearch", search, EventArgs.Empty);
				Assert.Same(Find("blue"), Tree.SelectedNode.Tag);
				search.Text = "nothing";
				Call(editor, "Button_GoSearch", search, EventArgs.Empty);
				Assert.True(search.Error);
			});
		}

		[Fact]
		public void FolderOnDiskFollowsAddRenameAndUndo()
		{
			Edit(editor =>
			{
				// Adding a folder object creates its folder on disk. Renaming moves the folder,
				// and undo moves it back.
				Add("Images", typeof(ImageFolder));
				string folder = Path.Combine(_dir, "Sample_Content", "Folder01");
				Assert.True(Directory.Exists(folder));
				Rename("Folder01", "photos");
				Assert.True(Directory.Exists(Path.Combine(_dir, "Sample_Content", "photos")));
				Assert.False(Directory.Exists(folder));
				Press(Keys.Control | Keys.Z);
				Assert.True(Directory.Exists(folder));
				Assert.False(Directory.Exists(Path.Combine(_dir, "Sample_Content", "photos")));

				// With a photos folder already on disk, the rename must be refused, and the node
				// keeps its old name.
				Directory.CreateDirectory(Path.Combine(_dir, "Sample_Content", "photos"));
				Rename("Folder01", "photos");
				Assert.Equal("Folder01", Tree.FindNode(Find("Folder01")).Text);
			});
		}

		[Fact]
		public void MissingFileListedOnLoadIsReplaced()
		{
			// blue.png is deleted before the editor opens, so loading lists blue as missing in a
			// form owned by the editor.
			File.Delete(Path.Combine(_dir, "Sample_Content", "blue.png"));
			Edit(editor =>
			{
				EaselEditor.Forms.MissingFilesForm missing = null;
				Until(() => (missing = Application.OpenForms.OfType<EaselEditor.Forms.MissingFilesForm>().FirstOrDefault(f => f.Visible && f.Owner == _editor)) != null);
				Assert.Equal(new IFileBased[] { (IFileBased)Find("blue") }, missing.MissingFiles);

				string green = Path.Combine(_dir, "green.png");
				// A 4 by 4 bitmap gives a real image file to use as the replacement.
				using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(4, 4))
					b.Save(green);
				All(missing).OfType<ListView>().Single().Items[0].Selected = true;
				// The path of green.png is handed to EditorTests.AnswerFile together with the
				// reply queue before the replace link is used.
				EditorTests.AnswerFile(_replies, green);
				Call(missing, "Link_ReplaceMissingFile", null, null);
				Assert.Equal("green.png", ((IFileBased)Find("blue")).Datafile.Name);
				// The replacement is copied into Sample_Content and becomes blue's data file, and
				// the missing list empties.
				Assert.True(File.Exists(Path.Combine(_dir, "Sample_Content", "green.png")));
				Assert.Empty(missing.MissingFiles);
			});
		}
	}
}
