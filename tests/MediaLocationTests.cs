/*
 * Tests location, media and editor objects inside a blank mediascape that the shared manager
 * creates in a fresh temp folder for each test. Each test puts objects into the Media, Sensors or
 * Tools section and drives them by raising GPS positions, calling Control's protected mouse
 * handlers and pumping the message loop. It then checks the objects' state and _fired, the handler
 * names recorded since the constructor subscribed Record to the static Handler.Invoked event.
 * Dispose unsubscribes and unloads the manager, and editor tests reset static fields by reflection
 * and route transactions through WithOwnUndo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Location;
using GartaFen.Media;
using GartaFen.Transactions;
using Xunit;

namespace MediaLocationTests
{
	/// <summary>
	/// 011's jobs in a blank mediascape of an emulator-mode manager: the GPS in Sensors hands
	/// positions to a Place, as the place view's GPS emulation does; audio goes through the FMOD
	/// stand-in. Handlers are seen through Handler.Invoked, where the manager runs their code.
	/// </summary>
	public class MediaLocationTests : IDisposable
	{
		// The core tests' manager: a second one would run every handler in its own engine as well.
		static readonly MediascapeManager Manager = GartaFenCoreTests.GartaFenCoreTests.Manager;
		/// <summary>
		/// A new folder per test instance, named by a GUID in "N" form, holds the blank script and
		/// every file the test writes, so tests never share files.
		/// </summary>
		readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "media" + Guid.NewGuid().ToString("N"))).FullName;
		/// <summary>
		/// Handler names in the order they ran, as "Owner.Handler", e.g. "circle.OnEnter"; tests
		/// filter it with FindAll.
		/// </summary>
		readonly List<string> _fired = new List<string>();
		readonly Mediascape _scape;

		public MediaLocationTests()
		{
			_scape = Manager.CreateBlankScript(_dir);
			// The event is static, so this subscription is paired with the removal in Dispose to
			// keep recording within this test's lifetime.
			Handler.Invoked += Record;
		}

		public void Dispose()
		{
			Handler.Invoked -= Record;
			Manager.Unload();
		}

		void Record(object sender, EventArgs e)
		{
			// The sender is the Handler that ran and the args carry its owner: owner "circle" with
			// handler "OnLeave" gives "circle.OnLeave".
			_fired.Add(((Handler.HandlerInvokedEventArgs)e).Owner.Name + "." + ((Handler)sender).Name);
		}

		/// <summary>
		/// Searches only the mediascape's top-level items and returns the first of type T, or null;
		/// a Place inside a GPS is not reached this way.
		/// </summary>
		T Section<T>() where T : class
		{
			foreach (object o in _scape.Items)
				if (o is T) return (T)o;
			return null;
		}

		/// <summary>
		/// Writes a blank w by h PNG, 100 by 100 by default, into the test folder, replacing any
		/// file of that name, and returns its path.
		/// </summary>
		string File(string name, int w = 100, int h = 100)
		{
			string file = Path.Combine(_dir, name);
			using (Bitmap b = new Bitmap(w, h))
				b.Save(file, System.Drawing.Imaging.ImageFormat.Png);
			return file;
		}

		/// <summary>A Place in a GPS, on a map whose pixel (x, y) is latitude 60 - y / 10, longitude x / 10 - 10.</summary>
		Place NewPlace(GPS gps)
		{
			// The map library is one line naming the blank PNG written beside it; each call
			// rewrites both files.
			System.IO.File.WriteAllText(Path.Combine(_dir, "m.maplib"), "map m " + Path.GetFileName(File("m.png")) + " NO_GRID -10 60 0.1\n");
			GpsViewNET.Map map = new GpsViewNET.Map();
			map.Open(Path.Combine(_dir, "m.maplib"));
			Place place = new Place { Name = "place" };
			place.MapLib = map;
			// The GPS sits in the Sensors section and the place inside the GPS, the chain by which
			// Move's positions reach the place's regions and speakers.
			Section<GartaFen.Sensors.Sensors>().Items.Add(gps);
			gps.Items.Add(place);
			return place;
		}

		static void Move(GPS gps, double lat, double lon)
		{
			// Only latitude and longitude are set; the tests assert right after each call, relying
			// on the handlers having run by then.
			gps.RaiseOnLocation(new GpsToolsNET.Position { Latitude = lat, Longitude = lon });
		}

		Audio NewAudio(Audios audios, string name)
		{
			Audio a = new Audio { Name = name };
			// The audio joins its collection before GetAbsolutePath resolves its relative file
			// name; an empty file is then created at that path.
			a.Datafile = name + ".mp3";
			audios.Items.Add(a);
			Directory.CreateDirectory(Path.GetDirectoryName(a.Datafile.GetAbsolutePath(a)));
			System.IO.File.WriteAllText(a.Datafile.GetAbsolutePath(a), "");
			return a;
		}

		[Fact]
		public void BlankMediascapeHasMediaAndSensors()
		{
			Assert.NotNull(Section<Media>());
			Assert.NotNull(Section<GartaFen.Sensors.Sensors>());
		}

		[Fact]
		public void RegionsFireEnterAndLeaveAsThePositionCrossesThem()
		{
			GPS gps = new GPS();
			Place place = NewPlace(gps);
			place.Items.Add(new Pin { Name = "pin", X = 55, Y = -5 });
			CircleRegion circle = new CircleRegion { Name = "circle", X = 55, Y = -5, Radius = 1 };
			place.Items.Add(circle);
			MapGroup group = new MapGroup { Name = "group" };
			place.Items.Add(group);
			PolygonRegion poly = new PolygonRegion { Name = "poly" };
			poly.Points = new CoordinateCollection { new Coordinate(54, -4), new Coordinate(56, -4), new Coordinate(55, -2) };
			group.Items.Add(poly);

			// Trace: (55, -8) is 3 from the circle's centre; (55.5, -5.5) is inside it; (55, -4.5)
			// is 0.5 from the centre and below the triangle, whose y runs from -4 to -2, so
			// nothing fires; (55, -3.5) is 1.5 out of the circle and inside the triangle, so the
			// circle is left and the polygon entered; (55, -1) is past the apex at -2.
			Move(gps, 55, -8);
			Move(gps, 55.5, -5.5);
			Move(gps, 55, -4.5);
			Move(gps, 55, -3.5);
			Move(gps, 55, -1);
			Assert.Equal(new[] { "circle.OnEnter", "circle.OnLeave", "poly.OnEnter", "poly.OnLeave" },
				_fired.FindAll(s => s.Contains(".OnEnter") || s.Contains(".OnLeave")));
			// Staying inside at (55, -4.5) raised no second entry, so the count is 1.
			Assert.Equal(1, circle.EnteredCount);

			// With its group disabled, the polygon stays outside although (55, -3.5) lies inside
			// it.
			group.Enabled = false;
			Move(gps, 55, -3.5);
			Assert.False(poly.IsInside);
			place.Reset();
			Assert.Equal(0, circle.EnteredCount);
		}

		[Fact]
		public void SpeakerVolumeFollowsDistance()
		{
			Audios audios = new Audios();
			Section<Media>().Items.Add(audios);
			Audio sound = NewAudio(audios, "sound");
			GPS gps = new GPS();
			Place place = NewPlace(gps);
			Speaker speaker = new Speaker { Name = "speaker", X = 55, Y = -5, Range = 1 };
			place.Items.Add(speaker);
			speaker.AudioName = "sound";

			// Expression is 1 minus distance over range: 0.5 away with range 1 gives 0.5, 0.2 away
			// gives 0.8; at (55, -3) the distance 2 exceeds the range, so the audio stops.
			Move(gps, 55, -5.5);
			Assert.True(sound.Playing);
			Assert.Equal(0.5f, sound.Expression, 3);
			Move(gps, 55.2, -5);
			Assert.Equal(0.8f, sound.Expression, 3);
			Move(gps, 55, -3);
			Assert.False(sound.Playing);
			Assert.Equal(2, speaker.DistanceFromCenter, 3);
			Assert.Equal(new[] { "speaker.OnInRange", "speaker.OnOutOfRange" }, _fired.FindAll(s => s.StartsWith("speaker.")));

			// With Resume, leaving the range pauses the audio, also without Fade.
			speaker.Resume = true;
			Move(gps, 55, -5.5);
			Move(gps, 55, -3);
			Assert.True(sound.Paused);
		}

		[Fact]
		public void PlaylistPlaysSkipsAndStops()
		{
			Audios audios = new Audios();
			Section<Media>().Items.Add(audios);
			Audio first = NewAudio(audios, "first"), second = NewAudio(audios, "second");
			Playlist playlist = new Playlist();

			// The first item added to the idle playlist starts at once and the second waits, so
			// one item is queued.
			playlist.Add(first);
			playlist.Add(second);
			Assert.True(first.Playing);
			Assert.Equal(1, playlist.ItemsInQueue);
			playlist.Skip();
			Assert.False(first.Playing);
			Assert.True(second.Playing);
			Assert.Same(second, playlist.NowPlaying);
			playlist.Stop();
			Assert.False(second.Playing);
			// The playlist has no name set, and its handler is recorded under the owner name
			// "Playlist".
			Assert.Contains("Playlist.OnStarted", _fired);
		}
		/// <summary>
		/// With withFile a 200 by 100 PNG is copied to the image's data file; without it no file
		/// exists there, so loading that image fails.
		/// </summary>
		GartaFen.Media.Image NewImage(Images images, string name, bool withFile)
		{
			GartaFen.Media.Image image = new GartaFen.Media.Image { Name = name };
			image.Datafile = name + ".png";
			images.Items.Add(image);
			if (withFile)
				System.IO.File.Copy(File("img.png", 200, 100), image.Datafile.GetAbsolutePath(image), true);
			return image;
		}

		/// <summary>
		/// Calls the Control mouse handler named by method through reflection with a single
		/// left-button event at (x, y), as if real input had arrived.
		/// </summary>
		static void Mouse(Control c, string method, int x, int y)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		static void WaitFor(Func<bool> done)
		{
			// Pumps messages until done is true or 10 seconds pass; on timeout it returns quietly
			// and the next assertion reports the failure.
			for (DateTime end = DateTime.Now.AddSeconds(10); !done() && DateTime.Now < end; )
				Application.DoEvents();
		}

		[Fact]
		public void ShownImageRunsTheTappedHotspotAfterAFailedLoad()
		{
			Images images = new Images();
			Section<Media>().Items.Add(images);
			GartaFen.Media.Image missing = NewImage(images, "missing", false), shown = NewImage(images, "shown", true);
			shown.Items.Add(new Hotspot { Name = "hot", X = 20, Y = 20, Width = 50, Height = 30 });
			images.CreateUserInterface();
			using (Form form = new Form { ClientSize = new Size(200, 100) })
			{
				images.UserInterface.Dock = DockStyle.Fill;
				form.Controls.Add(images.UserInterface);
				form.Show();
				int loads = 0;
				missing.Loaded += delegate { loads++; };
				shown.Loaded += delegate { loads++; };
				// A failed load still raises Loaded, which is what the first wait counts.
				missing.Show();
				WaitFor(() => loads == 1);
				shown.Show();
				WaitFor(() => loads == 2);
				Assert.Equal("shown", images.CurrentImageName);
				// (45, 35) lies in the hotspot's rectangle, x 20 to 70 and y 20 to 50, so both the
				// image tap and the hotspot tap fire; (150, 80) fires only the image tap.
				Mouse(images.UserInterface, "OnMouseDown", 45, 35);
				Mouse(images.UserInterface, "OnMouseDown", 150, 80);
				// Hiding the top image brings back the one under it without activating the player.
				int activated = 0;
				images.Activate += delegate { activated++; };
				shown.Hide();
				WaitFor(() => loads == 3);
				Assert.Equal("missing", images.CurrentImageName);
				Assert.Equal(0, activated);
			}
			Assert.Equal(new[] { "Images.OnImageTapped", "hot.OnTapped", "Images.OnImageTapped" },
				_fired.FindAll(f => f.Contains("Tapped")));
		}

		[Fact]
		public void HotspotDrawnInTheEditorIsUndone()
		{
			Images images = new Images();
			Section<Media>().Items.Add(images);
			GartaFen.Media.Image image = NewImage(images, "picture", true);
			WithOwnUndo(undo =>
			{
				using (GartaFen.Basic.HotspotEditorForm form = new GartaFen.Basic.HotspotEditorForm(image))
				{
					form.Show();
					GartaFen.Basic.ShapeEditorControl editor = (GartaFen.Basic.ShapeEditorControl)typeof(GartaFen.Basic.HotspotEditorForm)
						.GetField("_uiShapeControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
					editor.Option = GartaFen.Basic.ShapeOptions.DrawRectangle;
					// Dragging from (10, 10) to (60, 40) gives a 50 by 30 rectangle at (10, 10);
					// mouse up adds it to the image as a hotspot and sets the tool back to Select.
					Mouse(editor, "OnMouseDown", 10, 10);
					Mouse(editor, "OnMouseMove", 60, 40);
					Mouse(editor, "OnMouseUp", 60, 40);

					Hotspot hotspot = Assert.IsType<Hotspot>(Assert.Single(image.Items));
					Assert.Equal(new[] { 10.0, 10, 50, 30 }, new[] { hotspot.X, hotspot.Y, hotspot.Width, hotspot.Height });
					Assert.Equal(GartaFen.Basic.ShapeOptions.Select, editor.Option);
					Assert.Single(editor.Shapes.List);

					// One undo removes the hotspot from both the image and the editor's shape
					// list.
					undo.Undo();
					Assert.Empty(image.Items);
					Assert.Empty(editor.Shapes.List);
				}
			});
		}

		[Fact]
		public void OnLoadedShowsTheMapAndPlaysAVideoInThePlayersView()
		{
			Place place = NewPlace(new GPS());
			string file = Path.Combine(_dir, "scape.msl");
			MediascapeManager.ScriptFilename = file;
			place.Datafile = "m.maplib";
			Section<GartaFen.Tools.Tools>().Items.Add(new MapDisplayer { PlaceName = "place", EventButtonText = "Go", Zoom = 3 });
			GartaFen.Media.Flash.Videos videos = new GartaFen.Media.Flash.Videos();
			Section<Media>().Items.Add(videos);
			videos.Items.Add(new GartaFen.Media.Flash.Video { Name = "clip", Datafile = "clip.flv" });
			_scape.OnLoaded.Code = "clip.Play(); MapDisplayer.Show();";
			_scape.Save(file);

			string error = null;
			EaselEvents.FatalErrorEventHandler onError = (title, message) => error = message;
			using (Form form = new Form { ClientSize = new Size(240, 320) })
			{
				GUIView view = new GUIView { Dock = DockStyle.Fill };
				form.Controls.Add(view);
				form.Show();
				// As the player's ScriptManager_ScriptLoaded hands the loaded screens to its view.
				MediascapeManager.MediascapeEventHandler join = scape => view.AddGUIDisplayers(Manager.UserInterfaceObjects);
				MediascapeManager.Loaded += join;
				EaselEvents.FatalError += onError;
				// Removal in finally keeps the static Loaded and FatalError events clear of this
				// test's handlers even when Load throws.
				try { Manager.Load(file, false); }
				finally
				{
					MediascapeManager.Loaded -= join;
					EaselEvents.FatalError -= onError;
				}
				Assert.Null(error);
				// The objects checked are the loaded copies found by GetScriptObject, not the ones
				// built before saving; the zoom of 3 has come through the save and load.
				Control map = ((MapDisplayer)MediascapeManager.Mediascape.GetScriptObject("MapDisplayer")).UserInterface;
				Control clip = ((GartaFen.Media.Flash.Videos)MediascapeManager.Mediascape.GetScriptObject(videos.Name)).UserInterface;
				Assert.Same(view, map.Parent);
				Assert.Same(view, clip.Parent);
				Assert.True(map.Visible);
				Assert.Equal(3, ((MapDisplayer)MediascapeManager.Mediascape.GetScriptObject("MapDisplayer")).Zoom);
			}
		}

		/// <summary>
		/// Runs a job with the editor's one undo system hearing the transactions; undo systems of
		/// earlier tests are set aside meanwhile.
		/// </summary>
		static void WithOwnUndo(Action<UndoSystem> job)
		{
			// The delegate list in Transaction's private static SendTransactionEvent is kept and
			// cleared, so only the UndoSystem made for the job hears the transactions; finally
			// restores the list even if the job throws.
			FieldInfo listeners = typeof(Transaction).GetField("SendTransactionEvent", BindingFlags.NonPublic | BindingFlags.Static);
			object others = listeners.GetValue(null);
			listeners.SetValue(null, null);
			try { job(new UndoSystem()); }
			finally { listeners.SetValue(null, others); }
		}

		[Fact]
		public void PlaceEditorCreatesMovesAndChoosesPlaces()
		{
			// A fresh icon table and place editor: another test's window may have left its own (disposed) ones.
			typeof(GartaFen.EditorLib.ProjectIcons).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(Place).GetField("_viewControlDesktop", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			GartaFen.EditorLib.ProjectIcons icons = GartaFen.EditorLib.ProjectIcons.Instance;
			icons.ImageList = new ImageList();
			icons.LoadScriptObjectIcons();
			GPS gps = new GPS();
			Place place = NewPlace(gps), other = new Place { Name = "other" };
			gps.Items.Add(other);
			CircleRegion circle = new CircleRegion { Name = "circle", X = 55, Y = -5, Radius = 1 };
			place.Items.Add(circle);
			WithOwnUndo(undo =>
			{
				using (Form form = new Form { ClientSize = new Size(200, 150) })
				{
					GartaFen.Location.Controls.PlaceViewControlDesktop view = (GartaFen.Location.Controls.PlaceViewControlDesktop)place.EditorControl;
					view.Dock = DockStyle.Fill;
					form.Controls.Add(view);
					form.Show();
					view.GetType().GetMethod("Place_FindAll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, null);
					foreach (ToolStripItem button in view.Controls.OfType<ToolStrip>().Single().Items)
						if (button.Text == "Pin") button.PerformClick();
					Assert.IsType<Pin>(place.Items[1]);

					GpsViewNET.Map map = place.MapLib;
					GpsViewNET.Point at = map.Position2Point(LocationUtils.CoordinateToPosition(circle.Center, map)), middle = map.Position2Point(map.Position);
					// The circle's centre in control coordinates: its map point minus that of the
					// map's current position, plus half the control size, the current position
					// being drawn in the middle.
					int x = at.X - middle.X + map.Width / 2, y = at.Y - middle.Y + map.Height / 2;
					Mouse(map, "OnMouseDown", x, y);
					Mouse(map, "OnMouseMove", x + 5, y);
					Mouse(map, "OnMouseMove", x + 10, y + 10);
					Mouse(map, "OnMouseUp", x + 10, y + 10);
					// Ten pixels are one unit on this map at zoom 1, so the 10-pixel drag down and
					// right moves the centre by 1 / Zoom: at zoom 2, X becomes 54.5 and Y -4.5.
					Assert.Equal(55 - 1 / map.Zoom, circle.X, 3);
					Assert.Equal(-5 + 1 / map.Zoom, circle.Y, 3);

					ToolStripComboBox places = (ToolStripComboBox)view.GetType().GetField("_uiCombo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
					// The combo is double-clicked through Control's protected OnDoubleClick, after
					// which the other place is selected.
					typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(places.ComboBox, new object[] { EventArgs.Empty });
					Assert.Same(other, places.SelectedItem);
				}
			});
		}
	}
}
