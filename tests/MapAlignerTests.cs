using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GpsToolsNET;
using MapAligner;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
	/// <summary>
	/// MapAligner (016, 017). The program is started and its dialogs answered as they open. The
	/// GpsToolsNET licence refuses the GPS port (no key), so the point jobs start behind it: the
	/// form is put at its point-marking screen with the map loaded, and the fixes, made from NMEA
	/// as GpsToolsTests makes them, are raised by the form's own parser.
	/// </summary>
	public class MapAlignerTests : IDisposable
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
		// The map: 400 x 300 pixels, 2 m each, its top left corner at 440000 E 5330000 N (UTM 31).
		const double E0 = 440000, N0 = 5330000;
		readonly string dir = Path.Combine(Path.GetTempPath(), "aligner-" + Guid.NewGuid().ToString("N"));
		readonly string map, settingsFile = Path.Combine(GartaFen.Core.Utils.FileUtils.ProgramDirectory, "Settings.xml");
		readonly List<string> shown = new List<string>();

		public MapAlignerTests()
		{
			Directory.CreateDirectory(dir);
			map = Path.Combine(dir, "map.bmp");
			using (var bmp = new Bitmap(400, 300)) bmp.Save(map, System.Drawing.Imaging.ImageFormat.Bmp);
			Registry.LocalMachine.CreateSubKey(@"Drivers\Active\MapAlignerTest").SetValue("Name", "COM27:");
			File.Delete(settingsFile);
		}

		public void Dispose()
		{
			Registry.LocalMachine.DeleteSubKeyTree(@"Drivers\Active\MapAlignerTest", false);
			File.Delete(settingsFile);
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Runs action while a timer answers each dialog that opens: answer gets the dialog and
		/// returns the button to press (for the file dialog: the file to open; a box with one button
		/// gets it pressed). Message boxes are
		/// recorded in shown as "caption: text".
		/// </summary>
		void Answering(Func<Form, string> answer, Action action)
		{
			var done = new HashSet<Form>();
			Exception failed = null;
			var timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !done.Contains(f)).ToList())
				try
				{
					done.Add(f);
					var text = f.GetType().GetField("msgbox_text", Private);
					if (text != null) shown.Add(f.Text + ": " + text.GetValue(f));
					string button = answer(f);
					if (f.GetType().Name == "DialogForm" && button != null)
					{
						f.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = button;
						button = "Open";
					}
					var buttons = f.Controls.OfType<Button>();
					(buttons.FirstOrDefault(b => b.Text.Replace("&", "") == (button ?? "Cancel")) ?? buttons.First()).PerformClick();
				}
				catch (Exception x)
				{
					// A failed answer closes the dialog, so the program goes on, and fails the test.
					failed = failed ?? x;
					f.Close();
				}
			};
			timer.Start();
			try { action(); }
			finally { timer.Dispose(); }
			if (failed != null) throw failed;
		}

		static object Get(object o, string field) => o.GetType().GetField(field, Private).GetValue(o);
		static Button ButtonOf(Form f, string name) => (Button)Get(f, name);

		// Starts the program as Main does and answers its dialogs until it closes.
		MapAligner.MapAligner Run(Func<Form, string> answer)
		{
			var form = new MapAligner.MapAligner();
			Answering(answer, () => { form.Show(); Application.DoEvents(); });
			return form;
		}

		[Fact]
		public void MapLoadsSettingsAreKeptAndTheGpsIsRefusedByTheLicence()
		{
			var first = Run(f =>
			{
				if (f is SettingsForm s)
				{
					var ports = (ComboBox)Get(s, "_UIGpsPort");
					ports.SelectedItem = ports.Items.OfType<GartaFen.Player.PortInfo>().Single(p => p.PortNumber == 27);
					ButtonOf(s, "_UIAdvancedButton").PerformClick();
					var countries = (ComboBox)Get(s, "_UICountry");
					countries.SelectedItem = countries.Items.OfType<countryAndGrids>().Single(c => c.Country == "Great Britain");
					((ComboBox)Get(s, "_UIGrid")).SelectedItem = Grid.BRITISH_GRID;
					return "Next";
				}
				return f.Text == "Open" ? map : f.Text == "Exit application?" ? "OK" : "Cancel";
			});
			Assert.True(first.IsDisposed);
			Assert.Contains("<PortNumber>27</PortNumber>", File.ReadAllText(settingsFile));
			Assert.Contains("No valid GpsTools licence key", shown.Single(m => m.StartsWith("Could not open COM port.")));

			// The next start shows the kept port (a COM number, not the list's index) and grid;
			// Retry goes back to the settings.
			var seen = new List<string>();
			Run(f =>
			{
				if (f is SettingsForm s)
				{
					seen.Add(((ComboBox)Get(s, "_UIGpsPort")).SelectedItem + " " + ((Label)Get(s, "_UICurrentGrid")).Text);
					return "Next";
				}
				if (f.Text == "Could not open COM port.") return seen.Count == 1 ? "Retry" : "Cancel";
				return f.Text == "Open" ? map : f.Text == "Exit application?" ? "OK" : "Cancel";
			});
			Assert.Equal(new[] { "27: Not named BRITISH_GRID", "27: Not named BRITISH_GRID" }, seen);
		}

		// A GGA fix at the map's pixel (x, y), moved by (dx, dy) metres.
		static GpsFix Fix(double x, double y, double dx = 0, double dy = 0)
		{
			var p = new Position { Grid = Grid.UTM_NORTH, Zone = "31", Easting = E0 + 2 * x + dx, Northing = N0 - 2 * y + dy };
			string body = string.Format(System.Globalization.CultureInfo.InvariantCulture, "GPGGA,123519,{0:00}{1:00.000000},N,{2:000}{3:00.000000},E,1,08,0.9,45.4,M,46.9,M,,",
				Math.Floor(p.Latitude), (p.Latitude % 1) * 60, Math.Floor(p.Longitude), (p.Longitude % 1) * 60);
			var parser = new gtNmeaParser();
			parser.Write(new gtString("$" + body + "*" + body.Aggregate(0, (sum, c) => sum ^ c).ToString("X2") + "\r\n"));
			Assert.True(parser.Parse());
			return new GpsFix(new gtGpsFix(parser.ReadSentence(), 1, null, null));
		}

		// The form at its point-marking screen with the map loaded, as after a connected GPS.
		MapAligner.MapAligner Marking()
		{
			var form = new MapAligner.MapAligner();
			form.GetType().GetField("_mapFileName", Private).SetValue(form, map);
			Assert.Equal(DialogResult.OK, form.GetType().GetMethod("LoadMapImage", Private).Invoke(form, new object[] { map }));
			var state = form.GetType().GetField("_currentState", Private);
			state.SetValue(form, Enum.Parse(state.FieldType, "Screen4"));
			form.Show();
			Application.DoEvents();
			return form;
		}

		static void Raise(MapAligner.MapAligner form, GpsFix fix)
		{
			var parser = (NmeaParser)Get(form, "_GpsParser");
			typeof(NmeaParser).GetMethod("raise_OnGpsFix", Private).Invoke(parser, new object[] { fix });
		}

		// Marks (x, y) on the map and averages 60 readings around the GPS's pixel (gx, gy).
		static void MarkPoint(MapAligner.MapAligner form, int x, int y, double gx, double gy)
		{
			var mapControl = ((Panel)Get(form, "_uiMapPanel")).Controls.OfType<MapControl>().Single();
			typeof(Control).GetMethod("OnMouseDown", Private).Invoke(mapControl, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
			ButtonOf(form, "_UIAddPoint").PerformClick();
			for (int i = 0; i < 60; i++)
			{
				Assert.False(ButtonOf(form, "_UIAddPoint").Enabled);
				Raise(form, Fix(gx, gy, i % 3 - 1, i % 5 - 2));
			}
			Assert.True(ButtonOf(form, "_UIAddPoint").Enabled);
			ButtonOf(form, "_UIAddPoint").PerformClick();
		}

		static string Info(MapAligner.MapAligner form) => ((TextBox)Get(form, "_UIInfo")).Text;

		[Fact]
		public void PointsAreAveragedSavedAndLoadedBack()
		{
			var form = Marking();
			MarkPoint(form, 20, 20, 20, 20);
			MarkPoint(form, 200, 30, 200, 30);
			Assert.False(ButtonOf(form, "_UISaveAndExit").Enabled);
			MarkPoint(form, 30, 180, 30, 180);
			Assert.True(ButtonOf(form, "_UISaveAndExit").Enabled);

			// With three points the GPS is drawn where the transform puts it.
			var mapControl = ((Panel)Get(form, "_uiMapPanel")).Controls.OfType<MapControl>().Single();
			Raise(form, Fix(100, 50));
			var here = (PointFWithErrors)Get(mapControl, "_currentLocation");
			Assert.Equal(100, here.X, 0);
			Assert.Equal(50, here.Y, 0);

			MarkPoint(form, 150, 120, 150, 120);
			Assert.Equal(4, form.CoordTran.DataPoints.Count);
			var first = (AlignPoint)form.CoordTran.DataPoints[0];
			Assert.Equal(60, first.noOfReadings);
			Assert.Equal(E0 + 40, first.GridSpace_point.X, 1);
			Assert.InRange(first.GridSpace_point.SDevX, 0.5, 1);

			Answering(f => "OK", () => ButtonOf(form, "_UISaveAndExit").PerformClick());
			Assert.StartsWith("Your data has been saved.", shown.Single());
			Assert.True(form.IsDisposed);
			string mad = Path.Combine(dir, "map.MAD");
			var ser = new GartaFen.Core.XmlSerializer(typeof(MapAlignmentDataFile));
			var saved = (MapAlignmentDataFile)ser.Deserialize(new System.Xml.XmlTextReader(mad), typeof(MapAlignmentDataFile));
			Assert.Empty(ser.Errors);
			Assert.Equal(E0, saved.TopLeftOfImageInGridSpace.X, 0);
			Assert.Equal(N0, saved.TopLeftOfImageInGridSpace.Y, 0);
			Assert.Equal(E0 + 800, saved.BottomRightOfImageInGridSpace.X, 0);
			Assert.Equal(N0 - 600, saved.BottomRightOfImageInGridSpace.Y, 0);
			Assert.Equal(Grid.UTM_NORTH, saved.MapGrid);

			// Opening the image again asks about its data file; Yes loads the points.
			shown.Clear();
			var again = Run(f => f.Text == "Open" ? map : f.Text == "Data file already exists." ? "Yes" : f is SettingsForm ? "Next" : f.Text == "Exit application?" ? "OK" : "Cancel");
			Assert.Equal(form.CoordTran.DataPoints.Cast<AlignPoint>().Select(p => p.PixelSpace_point.X + "," + p.PixelSpace_point.Y + " " + p.GridSpace_point.X + "," + p.GridSpace_point.Y),
				again.CoordTran.DataPoints.Cast<AlignPoint>().Select(p => p.PixelSpace_point.X + "," + p.PixelSpace_point.Y + " " + p.GridSpace_point.X + "," + p.GridSpace_point.Y));
			Assert.Equal(saved.TopRightOfImageInGridSpace.X, again.CoordTran.PixelsToGrid(new PointI(400, 0)).X, 6);
		}

		[Fact]
		public void AStrayPointIsDroppedAndTheLastPointDeleted()
		{
			var form = Marking();
			MarkPoint(form, 20, 20, 20, 20);
			MarkPoint(form, 200, 30, 200, 30);
			MarkPoint(form, 30, 180, 30, 180);
			MarkPoint(form, 150, 120, 150, 120);
			// Marked 80 pixels away from where the GPS stands: dropped as soon as it is added, and
			// the screen asks again for point 5.
			MarkPoint(form, 100, 100, 180, 40);
			Assert.Equal(4, form.CoordTran.DataPoints.Count);
			Assert.EndsWith("point number 5", Info(form));

			Answering(f => "Yes", () => ButtonOf(form, "_UIBack").PerformClick());
			Assert.Equal("Delete Point?: You are about to delete point number 4. Are you sure?", shown.Single());
			Assert.Equal(3, form.CoordTran.DataPoints.Count);
			Assert.EndsWith("point number 4", Info(form));
			form.GetType().GetField("_saved", Private).SetValue(form, true);
			form.Close();
		}

		[Fact]
		public void TooMuchMovementKeepsThePointBack()
		{
			var form = Marking();
			var mapControl = ((Panel)Get(form, "_uiMapPanel")).Controls.OfType<MapControl>().Single();
			typeof(Control).GetMethod("OnMouseDown", Private).Invoke(mapControl, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 50, 50, 0) });
			// Moving the mouse without a button marks nothing.
			typeof(Control).GetMethod("OnMouseMove", Private).Invoke(mapControl, new object[] { new MouseEventArgs(MouseButtons.None, 0, 90, 90, 0) });
			Assert.Equal(50, form.CurrentPoint.PixelSpace_point.X);
			ButtonOf(form, "_UIAddPoint").PerformClick();
			for (int i = 0; i < 60; i++)
				Raise(form, Fix(50, 50, 0, i % 2 * 30));
			Assert.False(ButtonOf(form, "_UIAddPoint").Enabled);
			Assert.Contains("Too much movement in north-south direction", Info(form));

			// Back throws the readings away.
			Answering(f => "Yes", () => ButtonOf(form, "_UIBack").PerformClick());
			Assert.Null(form.CurrentPoint);
			Assert.Empty(form.CoordTran.DataPoints);
			form.GetType().GetField("_saved", Private).SetValue(form, true);
			form.Close();
		}

		[Fact]
		public void ABadDataFileAndAFailedSaveGiveTheProgramsMessages()
		{
			string bad = Path.Combine(dir, "bad.MAD");
			File.WriteAllText(bad, "<MapAlignmentDataFile><DataPoints>");
			Run(f => f.Text == "Open" ? bad : f.Text == "Exit application?" ? "OK" : "Cancel");
			Assert.Contains(shown, m => m.Contains("The XML file is invalid."));
			Assert.StartsWith("Unable to load image.", shown.Last());

			// The data file can't be written (a full disk): the serializer's error is shown, not "saved".
			shown.Clear();
			var form = Marking();
			MarkPoint(form, 20, 20, 20, 20);
			MarkPoint(form, 200, 30, 200, 30);
			MarkPoint(form, 30, 180, 30, 180);
			System.Diagnostics.Process.Start("ln", "-s /dev/full " + Path.Combine(dir, "map.MAD")).WaitForExit();
			Answering(f => "OK", () => ButtonOf(form, "_UISaveAndExit").PerformClick());
			Assert.StartsWith(": Error Saving File:", shown.Single());
			Assert.False(form.IsDisposed);
			form.GetType().GetField("_saved", Private).SetValue(form, true);
			form.Close();
		}

		[Fact]
		public void WaitingForGpsClosesWhenTheGpsSendsNmea()
		{
			var status = new gtComStatus();
			var waiting = new WaitingForGps();
			var timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				waiting._theGPS_OnComStatus(new ComStatus(status));
				status.SetValidNmea(true);
			};
			timer.Start();
			Assert.Equal(DialogResult.OK, waiting.ShowDialog());
			timer.Dispose();
			Assert.StartsWith("No GPS data on this port yet.", waiting.Controls.OfType<Label>().Single().Text);
		}

		[Fact]
		public void AMapControlSmallerThanItsScrollBarsStillShowsTheMap()
		{
			using (var bmp = new Bitmap(map))
			using (var form = new MapAligner.MapAligner())
			using (var mapControl = new MapControl(bmp, form))
			{
				mapControl.Size = new Size(5, 5);
				mapControl.Size = new Size(240, 215);
				Assert.Equal(new Size(220, 195), ((Bitmap)Get(mapControl, "_zoomedImage")).Size);
			}
		}
	}
}
