/*
 * Exercises the scripting core. One shared manager in emulator mode loads mediascapes saved to a
 * temporary folder, compiles their handler code with the scripting engine, and runs it.
 * TestSection and TestItem give the saved file a section type and a scriptable item with one
 * handler. The tests check saving and loading, compile errors through the fatal-error event, undo
 * and redo of transactions, the heartbeat, version comparison, operator text and loading an
 * installer manifest. Each test that loads a file replaces the manager's current mediascape.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Hardware;
using GartaFen.Transactions;
using Xunit;

namespace GartaFenCoreTests
{
	/// <summary>
	/// A section whose items are TestItems, giving the saved scape a place to hold them.
	/// </summary>
	public class TestSection : Section
	{
		public override Type ItemType { get { return typeof(TestItem); } }
	}

	/// <summary>
	/// A named script object with a Count and an OnPoke handler that takes one int, amount.
	/// </summary>
	public class TestItem : RenamableScriptObject
	{
		private Handler _onPoke = new Handler("OnPoke");

		public TestItem()
		{
			// The parameter list is set in the constructor, so every item has it, including items
			// made while loading.
			_onPoke.Parameters = new Handler.Parameter[] { new Handler.Parameter("amount", typeof(int), "") };
		}

		[System.Xml.Serialization.XmlAttribute]
		public int Count { get; set; }

		public Handler OnPoke
		{
			get { return _onPoke; }
			// Setting copies only the code into the item's own handler, so the name and the amount
			// parameter set in the constructor stay when a loaded handler is assigned.
			set { _onPoke.Code = value.Code; }
		}
	}

	/// <summary>
	/// The core's jobs through one MediascapeManager in emulator mode, as the emulator joins it
	/// (the manager, the undo system and the handlers use static events, so there is one of each).
	/// </summary>
	public class GartaFenCoreTests
	{
		/// <summary>
		/// Created once for the class: the manager is built on this engine, and later tests read
		/// the engine's compile messages.
		/// </summary>
		static readonly PaxScriptingEngine Engine = new PaxScriptingEngine();
		internal static readonly MediascapeManager Manager = new MediascapeManager(new Control(), ToolkitMode.Emulator, Engine);
		static readonly UndoSystem Undo = new UndoSystem();
		readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "core" + Guid.NewGuid().ToString("N"))).FullName;

		static GartaFenCoreTests()
		{
			// Registers this test assembly's types with the serializer before any test saves or
			// loads a TestSection or TestItem.
			XmlSerializer.AddAssemblyTypes(typeof(TestItem).Assembly);
			// Once another manager replaces it, its audio manager's finalizer would close the audio engine that all share.
			GC.SuppressFinalize(MediascapeManager.Audio);
		}

		/// <summary>A saved mediascape with a section holding two items, the first with handler code.</summary>
		string SaveScape(string code)
		{
			// item1 gets Count 1 and the code, while item2 keeps Count 0, so code such as
			// item2.Count = me.Count + amount starts from known values.
			Mediascape scape = new Mediascape();
			TestSection section = new TestSection();
			scape.Items.Add(section);
			section.Items.Add(new TestItem { Name = "item1", Count = 1 });
			section.Items.Add(new TestItem { Name = "item2" });
			((TestItem)section.Items[0]).OnPoke.Code = code;
			string file = Path.Combine(_dir, "scape.msl");
			scape.Save(file);
			return file;
		}

		[Fact]
		public void BlankMediascapeIsSavedAndLoadedBack()
		{
			Mediascape blank = Manager.CreateBlankScript(_dir);
			blank.Header.Title = "Walk";
			string file = Path.Combine(_dir, "blank.msl");
			blank.Save(file);
			// Unload clears the current mediascape; Load then brings the saved file back, and its
			// title is also read through LoadScriptHeader.
			Manager.Unload();
			Assert.Null(MediascapeManager.Mediascape);

			Mediascape loaded = Manager.Load(file, false);
			Assert.Equal("Walk", loaded.Header.Title);
			Assert.Equal("Walk", Mediascape.LoadScriptHeader(file).Title);
			Assert.Empty(Persistence.Errors);
		}

		[Fact]
		public void HandlerCodeIsCompiledAndRun()
		{
			// With amount 41 and item1's Count of 1, the handler sets item2.Count to 1 + 41 = 42.
			Manager.Load(SaveScape("item2.Count = me.Count + amount;"), false);
			TestItem item1 = (TestItem)MediascapeManager.Mediascape.GetScriptObject("item1");

			string called = "";
			// The static OnMethodInvoked event reports each call by method name, here
			// item1_OnPoke. The handler is removed at once because every test shares the event.
			MethodInvoked onCall = (owner, method, parameters) => called += method.Name + " ";
			MediascapeManager.OnMethodInvoked += onCall;
			item1.OnPoke.Invoke(item1, 41);
			MediascapeManager.OnMethodInvoked -= onCall;

			Assert.Equal(42, ((TestItem)MediascapeManager.Mediascape.GetScriptObject("item2")).Count);
			Assert.Contains("item1_OnPoke", called);
			// Objects can be looked up by short type name or by full name: two TestItems and one
			// TestSection.
			Assert.Equal(2, MediascapeManager.Mediascape.GetScriptObjectsOfType("TestItem").Length);
			Assert.Single(MediascapeManager.Mediascape.GetScriptObjectsOfType(typeof(TestSection).FullName));
			// item1 is taken, so the unique name gets a 1 appended: item11.
			Assert.Equal("item11", MediascapeManager.Mediascape.GetValidUniqueName("item1"));
		}

		[Fact]
		public void AnObjectNamedLikeATypeIsReachedByItsName()
		{
			Mediascape scape = new Mediascape();
			TestSection section = new TestSection();
			scape.Items.Add(section);
			// The item is named TestItem, like its type, and its code writes TestItem.Count. The
			// test expects the name to win, so amount 7 lands in Count.
			TestItem item = new TestItem { Name = "TestItem" };
			item.OnPoke.Code = "TestItem.Count = amount;";
			section.Items.Add(item);
			string file = Path.Combine(_dir, "named.msl");
			scape.Save(file);

			Manager.Load(file, false);
			TestItem loaded = (TestItem)MediascapeManager.Mediascape.GetScriptObject("TestItem");
			loaded.OnPoke.Invoke(loaded, 7);
			Assert.Equal(7, loaded.Count);
		}

		[Fact]
		public void CompileErrorGetsTheFriendlyMessage()
		{
			string reported = null;
			// FatalError is static, so the handler is removed in finally even if Load throws.
			EaselEvents.FatalErrorEventHandler onError = (title, message) => reported = message;
			EaselEvents.FatalError += onError;
			try
			{
				Manager.Load(SaveScape("item2.Count = 2;\r\nitem3.Count = 3;"), false);
			}
			finally
			{
				EaselEvents.FatalError -= onError;
			}

			// Takes the first message of type Error from the engine's list.
			ScriptMessage error = Array.Find(Engine.Messages, m => m.MessageType == ScriptMessage.MessageTypes.Error);
			Assert.Equal("item1", error.ScriptObjectName);
			Assert.Equal("OnPoke", error.HandlerName);
			Assert.Equal(2, error.LineNumber);
			Assert.StartsWith("Can't find an action or property of that name.", error.DetailedMessage);
			Assert.StartsWith("In item1's OnPoke event", reported);
		}

		[Fact]
		public void EditsAreUndoneAndRedone()
		{
			Manager.Load(SaveScape(""), false);
			TestSection section = (TestSection)MediascapeManager.Mediascape.Items[0];
			TestItem item1 = (TestItem)section.Items[0], item2 = (TestItem)section.Items[1];
			TestSection other = new TestSection();

			// The edits to item2 and the move of item1 go into one transaction, so a single Undo
			// reverts all three.
			Transaction t = new Transaction("edit");
			t.AddEdit(new PropertyEdit(item2, "Count", 7));
			t.AddEdit(new PropertyEdit(item2, "Name", "renamed"));
			Assert.Equal("Name", t.GetPropertyEdit("Name").PropertyName);
			// other is a section never added to the scape; the move only changes item1's parent.
			t.AddEdit(new MoveEdit(item1, other));
			t.Send();
			Assert.Same(other, item1.Parent);
			Assert.Equal(7, item2.Count);

			Undo.Undo();
			// After Undo, item1 is back in section before item2, and item2 has Count 0 and its old
			// name.
			Assert.Equal(new object[] { item1, item2 }, section.Items.ToArray());
			Assert.Equal(0, item2.Count);
			Assert.Equal("item2", item2.Name);

			// Redo reapplies the whole transaction, which moves item1 out again. That leaves
			// section holding only item2, so removing it empties the list.
			Undo.Redo();
			Assert.Equal("renamed", item2.Name);

			Transaction remove = new Transaction("remove");
			// false marks a removal from section; Undo puts item2 back with section as its parent.
			remove.AddEdit(new AddRemoveEdit(item2, section, false));
			remove.Send();
			Assert.Empty(section.Items);
			Undo.Undo();
			Assert.Same(section, item2.Parent);
		}

		[Fact]
		public void HeartbeatTicksWhileAMediascapeIsLoaded()
		{
			int ticks = 0;
			// The half-second event is static and this handler stays subscribed; only this test
			// reads the count.
			Heartbeat.Instance.OnHeartbeatHalfSecond += (s, e) => ticks++;
			Manager.Load(SaveScape(""), false);
			// Two half-second ticks need about one second; the 1.6 s limit leaves room, and
			// DoEvents lets the timer messages run.
			DateTime end = DateTime.Now.AddSeconds(1.6);
			while (DateTime.Now < end && ticks < 2)
				Application.DoEvents();
			Assert.True(ticks >= 2);
		}

		[Fact]
		public void AHeaderOfANewerMajorVersionMeansAnOlderToolkit()
		{
			string toolkit = GartaFen.Core.Utils.TypeUtils.GetAssemblyVersion(typeof(Mediascape).Assembly, true);
			// The major version plus one, so a toolkit at 2.x gives 3.0.0, a file from a newer
			// major version.
			string newer = (int.Parse(toolkit.Split('.')[0]) + 1) + ".0.0";
			Assert.Equal(GartaFen.Core.Utils.TypeUtils.VersionComparison.MuchOlderToolkit, GartaFen.Core.Utils.TypeUtils.DetmineVersionComparison(newer));
		}

		[Fact]
		public void AFunctionLosesOnlyTheBracketsAroundItsWholeArgument()
		{
			// (a + b) is one bracketed argument, so its brackets go and the result is Next(a + b +
			// 1). In (a) + (b) the first bracket closes before the end, so the brackets stay.
			Assert.Equal("(new Random()).Next(a + b + 1)", OperatorLibrary.Get("rand").ToString("(a + b)"));
			Assert.Equal("(new Random()).Next((a) + (b) + 1)", OperatorLibrary.Get("rand").ToString("(a) + (b)"));
		}

		[Fact]
		public void PersistenceLoadsAnMScapeManifest()
		{
			string file = Path.Combine(_dir, "MScapeInstallers.xml");
			// A manifest with one installer at version 2.1.3; CompareTo against 2.1.2 gives 1
			// because the last number is higher.
			File.WriteAllText(file, "<MScape><Installers><Installer Name=\"Player\"><Version Number=\"2.1.3\"/>" +
				"<DownloadPage Url=\"http://localhost/player\"/></Installer></Installers></MScape>");

			MScape manifest = (MScape)Persistence.Load(file, typeof(MScape));

			Installer installer = (Installer)manifest.Items[0];
			Assert.Equal("Player", installer.Name);
			Assert.Equal(1, installer.Version.CompareTo(new VersionType("2.1.2")));
			Assert.Equal("http://localhost/player", installer.DownloadPage.Url);
		}
	}
}
