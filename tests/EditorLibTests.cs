/*
 * Checks EditorLib's file jobs end to end, each test in its own new temporary folder. Project
 * files are synced to a local folder and to the device through the copier's events, and a failed
 * shell folder move is rolled back. The tests also cover the recent-file list, window bounds,
 * icons from an extension module and two editor forms driven directly. Each test writes its inputs
 * under _dir through Write and then checks the results on disk or in the forms' controls. Tests
 * that build a MediascapeManager save the process-wide statics first and restore them at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EaselEditor.Forms;
using GartaFen.Core;
using GartaFen.EditorLib;
using GartaFen.EditorLib.ActiveSync;
using GartaFen.EditorLib.FileManagement;
using OpenNETCF.Desktop.Communication;
using Xunit;

namespace EditorLibTests
{
	/// <summary>A script object of an extension module, with the folder icons of its base class.</summary>
	public class IconFolder : Folder
	{
		/// <summary>
		/// Reports IconFolder itself as the item type, so the icon test checks that a type from a
		/// loaded module still resolves to the folder.gif and folder32.gif indexes of its base
		/// class.
		/// </summary>
		public override Type ItemType { get { return typeof(IconFolder); } }
	}

	/// <summary>
	/// EditorLib's jobs: syncing a project's files to a folder and to the device (the RAPI stand-in's
	/// folder), shell file actions with rollback, recent files, window places and icons.
	/// </summary>
	public class EditorLibTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so each test gets its own empty folder under
		/// the temp path.
		/// </summary>
		readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "editorlib" + Guid.NewGuid().ToString("N"))).FullName;

		/// <summary>
		/// Creates any missing parent folders first, so callers can pass nested paths such as
		/// src/content/b.txt; returns the full path.
		/// </summary>
		string Write(string relative, string text)
		{
			string file = Path.Combine(_dir, relative);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, text);
			return file;
		}

		/// <summary>Runs a copy as the editor's copy form does, pumping its events; returns the result.</summary>
		static BaseScriptCopier.SyncResult Sync(BaseScriptCopier copier, List<string> messages, params BaseScriptCopier.ProjectFile[] files)
		{
			// Nullable, so the wait loop can tell an unfinished run from any real SyncResult
			// value.
			BaseScriptCopier.SyncResult? result = null;
			copier.Message += (text, type) => messages.Add(type + ": " + text);
			copier.Finished += r => result = r;
			// The run can end after this call returns, so the result is taken from the Finished
			// handler rather than a return value.
			copier.SyncronizeFiles(new BaseScriptCopier.ProjectFilesInfo(files, "\\My Documents"));
			// Waits at most about 10 seconds (1000 × 10 ms); if Finished never fires, result.Value
			// below throws InvalidOperationException and the test fails.
			for (int i = 0; result == null && i < 1000; i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return result.Value;
		}

		[Fact]
		public void ProjectFilesSyncToALocalFolderNewerOnly()
		{
			Form parent = new Form();
			// Reading Handle creates the form's native window, so the parent has a handle before
			// it is given to a syncer.
			IntPtr handle = parent.Handle;
			string a = Write("src/a.txt", "a"), b = Write("src/content/b.txt", "b");
			string dest = Path.Combine(_dir, "dest");
			List<string> messages = new List<string>();
			// The second file's destination has a subfolder, so the first run also has to create
			// dest/content.
			BaseScriptCopier.ProjectFile[] files = { new BaseScriptCopier.ProjectFile(a, "a.txt"), new BaseScriptCopier.ProjectFile(b, Path.Combine("content", "b.txt")) };

			LocalFileSyncer syncer = new LocalFileSyncer(parent) { DestinationDirectory = dest };
			Assert.Equal(BaseScriptCopier.SyncResult.Success, Sync(syncer, messages, files));
			Assert.Equal("b", File.ReadAllText(Path.Combine(dest, "content", "b.txt")));

			// A newer source is copied, a newer destination is kept, an equal one is up to date.
			File.WriteAllText(b, "b2");
			// Times are set in the future so the outcome doesn't depend on timestamp resolution:
			// b's source is one minute ahead of its copy, and a's copy is two minutes ahead of its
			// source.
			File.SetLastWriteTime(b, DateTime.Now.AddMinutes(1));
			File.WriteAllText(Path.Combine(dest, "a.txt"), "mine");
			File.SetLastWriteTime(Path.Combine(dest, "a.txt"), DateTime.Now.AddMinutes(2));
			messages.Clear();
			// Each run uses a new syncer, so its Message and Finished handlers are attached only
			// once.
			Assert.Equal(BaseScriptCopier.SyncResult.Success, Sync(new LocalFileSyncer(parent) { DestinationDirectory = dest }, messages, files));
			Assert.Equal("b2", File.ReadAllText(Path.Combine(dest, "content", "b.txt")));
			Assert.Equal("mine", File.ReadAllText(Path.Combine(dest, "a.txt")));
			Assert.Contains(messages, m => m.Contains("Copying newer file 'b.txt'"));
			Assert.Contains(messages, m => m.Contains("Current copy of 'a.txt' is newer"));

			// A folder that can't be made is reported by its own name, and the run fails.
			File.WriteAllText(Path.Combine(dest, "blocked"), "a file where the folder goes");
			messages.Clear();
			Assert.Equal(BaseScriptCopier.SyncResult.Fail, Sync(new LocalFileSyncer(parent) { DestinationDirectory = dest }, messages,
				new BaseScriptCopier.ProjectFile(a, Path.Combine("blocked", "a.txt"))));
			// The error must name the folder that couldn't be made, dest/blocked, not the file
			// being copied.
			Assert.Contains(messages, m => m.StartsWith("Error") && m.Contains(Path.Combine(dest, "blocked")));
			parent.Dispose();
		}

		[Fact]
		public void ProjectFilesSyncToTheDevice()
		{
			Form parent = new Form();
			IntPtr handle = parent.Handle;
			// Creates device/My Documents and keeps device, the folder RAPI_DEVICE names; remote
			// paths such as \My Documents\walk map below it.
			string device = Directory.CreateDirectory(Path.Combine(_dir, "device", "My Documents")).Parent.FullName;
			Environment.SetEnvironmentVariable("RAPI_DEVICE", device);
			string a = Write("a.txt", "a");
			// The source is an hour old, so the equal write times checked below can only come from
			// the copier setting the copy's time from the source.
			File.SetLastWriteTime(a, DateTime.Now.AddHours(-1));
			RAPI rapi = new RAPI();
			rapi.Connect();
			List<string> messages = new List<string>();
			// The walk folder doesn't exist on the device yet, which produces the 'Created remote
			// directory' message.
			BaseScriptCopier.ProjectFile file = new BaseScriptCopier.ProjectFile(a, "\\My Documents\\walk\\a.txt");

			Assert.Equal(BaseScriptCopier.SyncResult.Success, Sync(new ToActiveSyncCopier(parent) { Rapi = rapi }, messages, file));
			string copy = Path.Combine(device, "My Documents", "walk", "a.txt");
			Assert.Equal("a", File.ReadAllText(copy));
			Assert.Equal(File.GetLastWriteTimeUtc(a), File.GetLastWriteTimeUtc(copy));
			Assert.Contains(messages, m => m.Contains("Created remote directory"));

			// The same file again is up to date (the device's time read through rapi.dll); a missing
			// one fails the run.
			messages.Clear();
			// Two files: a.txt is unchanged and reported up to date, and gone.txt doesn't exist
			// locally; one failing file makes the whole result Fail.
			Assert.Equal(BaseScriptCopier.SyncResult.Fail, Sync(new ToActiveSyncCopier(parent) { Rapi = rapi }, messages,
				file, new BaseScriptCopier.ProjectFile(Path.Combine(_dir, "gone.txt"), "\\My Documents\\walk\\gone.txt")));
			Assert.Contains("Information: File 'a.txt' is up to date.", messages);
			Assert.Contains(messages, m => m.StartsWith("Error") && m.Contains("gone.txt"));
			// Only My Documents exists under the device folder, so it is the only root found.
			Assert.Equal(new[] { "\\My Documents" }, ActiveSyncUtils.FindStorageCardsAndMyDocuments(rapi));

			// A device without the root folder aborts the run, naming the folder.
			Directory.Delete(Path.Combine(device, "My Documents"), true);
			messages.Clear();
			// Abort rather than Fail: the root folder is checked before any file, and that error
			// is the only message.
			Assert.Equal(BaseScriptCopier.SyncResult.Abort, Sync(new ToActiveSyncCopier(parent) { Rapi = rapi }, messages, file));
			Assert.Equal(new[] { "Error: Remote path '\\My Documents' was not found." }, messages);
			parent.Dispose();
		}

		[Fact]
		public void AFailedFolderMoveIsUndoneAndADeleteRollbackGoesOn()
		{
			string a = Write("src/a.txt", "a");
			Write("src/sub/c.txt", "c");
			string dest = Path.Combine(_dir, "dest");
			// A plain file named sub in dest blocks the move of src/sub, so the move fails partway
			// through.
			Write("dest/sub", "a file where the folder goes");
			ShellFileAction action = new ShellFileAction(IntPtr.Zero);

			// After the failure, a.txt is back in src and absent from dest, so the part that had
			// succeeded was undone; exactly one error is recorded.
			ShellFileAction.FolderActionResult result = action.CopyDeleteMoveFolder(Path.Combine(_dir, "src"), dest, SHFileOperationWrapper.FO_Func.FO_MOVE, true);
			Assert.Single(result.ErrorMessages);
			Assert.Equal("a", File.ReadAllText(a));
			Assert.False(File.Exists(Path.Combine(dest, "a.txt")));

			// A delete can't be brought back, but the actions after it are still reversed.
			string copied = Write("copied.txt", "x");
			ShellFileAction.FolderActionResult mixed = new ShellFileAction.FolderActionResult();
			// The entries are recorded as delete, then copy; undoing the copy removes its target,
			// copied.txt, even though the delete before it can't be reversed.
			mixed.AddFileSuccess(new ShellFileAction.FileActionSuccess(action, Path.Combine(_dir, "deleted.txt"), "", SHFileOperationWrapper.FO_Func.FO_DELETE));
			mixed.AddFileSuccess(new ShellFileAction.FileActionSuccess(action, a, copied, SHFileOperationWrapper.FO_Func.FO_COPY));
			mixed.AddError("failed");
			mixed.UndoFailedAction();
			Assert.False(File.Exists(copied));
		}

		[Fact]
		public void RecentFilesKeepTheNewestFirstUpToTheLimit()
		{
			MRU mru = new MRU { List = new ArrayList(), MaxItems = 3 };
			// With MaxItems 3: a → [a], b → [b,a], c → [c,b,a], d → [d,c,b] drops a, and b again
			// moves to the front without a duplicate → [b,d,c].
			foreach (string file in new[] { "a", "b", "c", "d", "b" })
				mru.AddFilename(file);
			Assert.Equal(new object[] { "b", "d", "c" }, mru.List.ToArray());
		}

		[Fact]
		public void WindowStateIsStoredAndRestored()
		{
			Rectangle screen = Screen.PrimaryScreen.Bounds;
			// The size is capped to the primary screen, so the bounds can be restored as stored.
			Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(10, 20), Size = new Size(Math.Min(600, screen.Width), Math.Min(450, screen.Height)) };
			form.Show();
			GartaFen.EditorLib.WindowState state = new GartaFen.EditorLib.WindowState();
			state.StoreWindowState(form);
			// Manual start position, so WinForms' default placement doesn't override the restored
			// location.
			Form restored = new Form { StartPosition = FormStartPosition.Manual };
			restored.Show();
			state.RestoreWindowState(restored);
			Assert.Equal(form.Bounds, restored.Bounds);

			// A place on no screen comes back at the origin.
			state.X = screen.Right + 100;
			state.RestoreWindowState(restored);
			Assert.Equal(Point.Empty, restored.Location);
			form.Dispose();
			restored.Dispose();
		}

		[Fact]
		public void IconsAreFoundForAScriptObjectType()
		{
			// This assembly is loaded as the editor loads an extension module.
			string modules = Directory.CreateDirectory(Path.Combine(_dir, "modules")).FullName;
			// Copies this test assembly into modules under another name, so IconFolder is found
			// there as an extension module type.
			File.Copy(typeof(IconFolder).Assembly.Location, Path.Combine(modules, "Tests.dll"));
			new SystemLoader().LoadExtensionModules(modules);
			ProjectIcons icons = new ProjectIcons { ImageList = new ImageList(), LargeImageList = new ImageList { ImageSize = new Size(32, 32) } };
			// Both image sets are loaded before any lookup; a type's index is checked against the
			// index of the matching file name.
			icons.LoadEditorLibImages();
			icons.LoadScriptObjectIcons();
			Assert.True(icons.GetImageIndexFromFilename("folder.gif") >= 0);
			Assert.Equal(icons.GetImageIndexFromFilename("folder.gif"), icons.GetImageIndexForType(typeof(IconFolder)));
			Assert.Equal(icons.GetLargeImageIndexFromFilename("folder32.gif"), icons.GetLargeImageIndexForType(typeof(IconFolder)));
			// A type that isn't a script object gets -1.
			Assert.Equal(-1, icons.GetImageIndexForType(typeof(string)));
		}

		[Fact]
		public void AMszPackageIsUnpackedByTheExtractorForm()
		{
			// A package as Save for Web zips it: the .msl and its content folder.
			Write("walk/walk.msl", "<Mediascape />");
			Write("walk/images/a.png", "a");
			Write("walk/images/b.png", "b");
			// The walk folder itself is zipped, so walk.msl and images/ end up at the library's
			// root when extracted.
			string msz = Path.Combine(_dir, "walk.msz");
			new EaselEditor.Utils.FolderZipper().Zip(Path.Combine(_dir, "walk"), msz);
			string library = Directory.CreateDirectory(Path.Combine(_dir, "library")).FullName;
			// The library already holds an older images/a.png; the check below shows it is
			// overwritten with "a".
			Write("library/images/a.png", "old");

			// ShowDialog blocks until the form closes, so extraction has finished before the
			// asserts run.
			using (MszExtractorForm form = new MszExtractorForm(msz, library))
				form.ShowDialog();
			Assert.Equal("<Mediascape />", File.ReadAllText(Path.Combine(library, "walk.msl")));
			Assert.Equal("a", File.ReadAllText(Path.Combine(library, "images", "a.png")));
			Assert.Equal("b", File.ReadAllText(Path.Combine(library, "images", "b.png")));
		}

		[Fact]
		public void ConvertingAnEslOrMbwMediascapeSaysItsFormatCantBeRead()
		{
			foreach (string format in new[] { "Easel 1.0 (.esl)", "Mobile Bristol (.mbw)" })
			{
				// Takes the four characters before the closing parenthesis, ".esl" and ".mbw", so
				// the files are old.esl and old.mbw.
				string file = Write("old" + format.Substring(format.Length - 5, 4), "old");
				using (ScriptConverterForm form = new ScriptConverterForm { ScriptFile = file })
				{
					// The form converts when activated; Xvfb, with no window manager, activates no window.
					form.Show();
					// Form.OnActivated is protected, so it is called through reflection to raise
					// Activated by hand.
					typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { EventArgs.Empty });
					// The TreeView sits one level inside the form's controls; Single fails unless
					// there is exactly one.
					TreeView output = form.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<TreeView>().Single();
					Assert.Contains(output.Nodes.Cast<TreeNode>(), n => n.Text.StartsWith("The " + format + " format is not described") && n.ForeColor == Color.Red);
					Assert.Equal("The conversion was not completed properly", output.Nodes[output.Nodes.Count - 1].Text);
					Assert.False(form.Success);
					// No old.msl is written when the conversion fails.
					Assert.False(File.Exists(Path.ChangeExtension(file, ".msl")));
				}
			}
		}

		[Fact]
		public void FindUsagesRowsSortByLineNumberAsNumbers()
		{
			// The editor's manager mode is the whole process's: it is put back for the other test classes.
			Action putBack = global::EditorTests.EditorTests.KeepStatics();
			MediascapeManager manager = new MediascapeManager(new Control(), ToolkitMode.Editor, new PaxScriptingEngine());
			// The manager's and the audio manager's finalizers are suppressed, so they don't run
			// later during another test.
			GC.SuppressFinalize(manager);
			GC.SuppressFinalize(MediascapeManager.Audio);
			Mediascape scape = manager.CreateBlankScript(_dir);
			GartaFen.Tools.Timer timer = new GartaFen.Tools.Timer();
			GartaFen.Tools.Alarm alarm = new GartaFen.Tools.Alarm { Name = "ring" };
			alarm.OnRing.Code = "x = 0;\nswap.Show();\n" + string.Concat(Enumerable.Repeat("x = 1;\n", 7)) + "swap.Hide();";
			timer.Items.Add(alarm);
			((BaseScriptCollection)scape.GetScriptObjectsOfType("GartaFen.Tools.Tools")[0]).Items.Add(timer);
			using (FindUsagesForm find = new FindUsagesForm { SearchTerm = "swap" })
			{
				find.Show();
				find.StartSearch();
				ListView list = find.Controls.OfType<ListView>().Single();
				// Reads column 2, the line number, of every row as text, joined with commas.
				Func<string> lines = () => string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
				// A click on the "Line #" header, then another.
				MethodInfo columnClick = typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance);
				columnClick.Invoke(list, new object[] { new ColumnClickEventArgs(2) });
				// Compared as strings, "10" would sort before "2", so the order 2,10 shows a
				// numeric comparison.
				Assert.Equal("2,10", lines());
				columnClick.Invoke(list, new object[] { new ColumnClickEventArgs(2) });
				// A second click on the same column reverses the order.
				Assert.Equal("10,2", lines());
			}
			// The manager is unloaded before putBack restores the saved statics.
			manager.Unload();
			putBack();
		}
	}
}
