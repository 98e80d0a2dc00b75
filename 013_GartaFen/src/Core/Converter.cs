using System.Collections;
using System.IO;

namespace GartaFen.Core
{
	/// <summary>
	/// Converts mediascapes of older formats to a .msl beside the original: Easel 1.0 scripts
	/// (.esl), whose objects that have no counterpart are listed in EslObjectsDeleted and in the
	/// file DeletedObjectsFilePath, and Mobile Bristol mediascapes (.mbw), whose map images get their
	/// grid through OnMapLibGridEvent. Neither format is described anywhere in the toolkit, so no
	/// file of them can be read: each conversion says so through OnStatusEvent and returns false.
	/// </summary>
	public class Converter
	{
		public enum GridTypes
		{
			None
		}

		public class StatusEventArgs
		{
			public StatusEventArgs(string message, bool statusGood)
			{
				Message = message;
				StatusGood = statusGood;
			}

			public string Message { get; private set; }
			public bool StatusGood { get; private set; }
		}

		/// <summary>A map image of a Mobile Bristol mediascape: its file, its origin and its width in metres.</summary>
		public class MapLibGridArgs
		{
			public string ImageFile { get; set; }
			public double XOrig { get; set; }
			public double yOrig { get; set; }
			public double MetreWidth { get; set; }
		}

		public delegate void StatusEventHandler(Converter sender, StatusEventArgs e);
		public delegate GridTypes MapLibGridEventHandler(Converter sender, MapLibGridArgs e);

		public event StatusEventHandler OnStatusEvent;
		public event MapLibGridEventHandler OnMapLibGridEvent;

		private ArrayList _eslObjectsDeleted = new ArrayList();

		/// <summary>The names of the .esl objects left out of the last conversion.</summary>
		public ArrayList EslObjectsDeleted
		{
			get { return _eslObjectsDeleted; }
		}

		/// <summary>The file listing EslObjectsDeleted; null while no conversion has written one.</summary>
		public string DeletedObjectsFilePath { get; private set; }

		public bool ConvertESL(string path)
		{
			return Unknown(path, "Easel 1.0 (.esl)");
		}

		public bool ConvertMBW(string path)
		{
			return Unknown(path, "Mobile Bristol (.mbw)");
		}

		private bool Unknown(string path, string format)
		{
			Status("Converting " + path, true);
			Status(string.Format("The {0} format is not described in this toolkit, so '{1}' can't be read or converted", format, Path.GetFileName(path)), false);
			return false;
		}

		private void Status(string message, bool good)
		{
			Tracer.Information("Converter: {0}", message);
			if (OnStatusEvent != null)
				OnStatusEvent(this, new StatusEventArgs(message, good));
		}
	}
}
