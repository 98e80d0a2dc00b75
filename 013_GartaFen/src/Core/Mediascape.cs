using System;
using System.IO;
using System.Xml;
using System.Text;
using System.ComponentModel;
using System.Xml.Serialization;
using GartaFen.Attributes.Assembly;
using GartaFen.Core.Interfaces;
using GartaFen.Transactions;

namespace GartaFen.Core
{
	/// <summary>
	/// The root of a mediascape: its header and the sections that hold every script object.
	/// </summary>
	public class Mediascape : BaseScriptCollection
	{
		public delegate void ModifiedEventHandler(bool modifiedState);
		public event ModifiedEventHandler Modified;

		private ScriptHeader _header = new ScriptHeader();
		private bool _isModified;
		private Handler _onLoaded = new Handler("OnLoaded");
		private Handler _onUnloading = new Handler("OnUnloading");

		public Mediascape()
		{
			_onLoaded.Description = "Called when the mediascape has been loaded.";
			_onUnloading.Description = "Called when the mediascape is about to be unloaded.";
		}

		[Browsable(false)]
		public override Type ItemType
		{
			get { return typeof(Section); }
		}

		[Browsable(false)]
		public ScriptHeader Header
		{
			get { return _header; }
			set { _header = value; }
		}

		[Browsable(false)]
		public Handler OnLoaded
		{
			get { return _onLoaded; }
			set { _onLoaded.Code = value.Code; }
		}

		[Browsable(false)]
		public Handler OnUnloading
		{
			get { return _onUnloading; }
			set { _onUnloading.Code = value.Code; }
		}

		[Browsable(false)]
		public string ProjectDirectory
		{
			get { return MediascapeManager.ProjectDirectory; }
		}

		[Browsable(false)]
		public bool IsModified
		{
			get { return _isModified; }
		}

		public void SetModified(bool modified)
		{
			_isModified = modified;
			if (Modified != null)
				Modified(modified);
		}

		/// <summary>
		/// Marks the mediascape modified whenever an edit is sent.
		/// </summary>
		public void SetEvents()
		{
			Transaction.SendTransaction -= new Transaction.SendTransactionEventHandler(Transaction_Sent);
			Transaction.SendTransaction += new Transaction.SendTransactionEventHandler(Transaction_Sent);
		}

		private void Transaction_Sent(Transaction t)
		{
			SetModified(true);
		}

		public void Save(string filename)
		{
			Persistence.Save(filename, this);
			SetModified(false);
		}

		public void OnScriptLoaded()
		{
			_onLoaded.Invoke(this);
		}

		public void OnScriptUnloading()
		{
			_onUnloading.Invoke(this);
		}

		/// <summary>
		/// Every object of the script whose type, one of its base types or interfaces is named
		/// typeName, by short or full name.
		/// </summary>
		public IScriptObject[] GetScriptObjectsOfType(string typeName)
		{
			System.Collections.ArrayList found = new System.Collections.ArrayList();
			ScriptWalker walker = new ScriptWalker();
			walker.ItemFound += delegate(IScriptObject ob)
			{
				for (Type t = ob.GetType(); t != null; t = t.BaseType)
					if (t.Name == typeName || t.FullName == typeName) { found.Add(ob); return; }
				foreach (Type t in ob.GetType().GetInterfaces())
					if (t.Name == typeName || t.FullName == typeName) { found.Add(ob); return; }
			};
			walker.WalkScript(this);
			return (IScriptObject[])found.ToArray(typeof(IScriptObject));
		}

		/// <summary>
		/// The first object of the script with the given name, or null.
		/// </summary>
		public IScriptObject GetScriptObject(string name)
		{
			IScriptObject found = null;
			ScriptWalker walker = new ScriptWalker();
			walker.ItemFound += delegate(IScriptObject ob)
			{
				if (found == null && ob.Name == name)
					found = ob;
			};
			walker.WalkScript(this);
			return found;
		}

		/// <summary>
		/// Turns name into an identifier that no object of the script has yet, e.g. "my song.mp3"
		/// gives "my_song_mp3", or "my_song_mp31" when that is taken.
		/// </summary>
		public string GetValidUniqueName(string name)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in name)
				sb.Append(char.IsLetterOrDigit(c) ? c : '_');
			if (sb.Length == 0 || char.IsDigit(sb[0]))
				sb.Insert(0, '_');
			string valid = sb.ToString();
			string unique = valid;
			for (int i = 1; GetScriptObject(unique) != null; i++)
				unique = valid + i;
			return unique;
		}

		/// <summary>
		/// Reads only the header of a mediascape file, without creating its objects; null when the
		/// file has none or is no XML (the player's load menu skips such files).
		/// </summary>
		public static ScriptHeader LoadScriptHeader(string filename)
		{
			using (XmlTextReader reader = new XmlTextReader(filename))
			{
				try
				{
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element && reader.Name == "Header" && reader.Depth == 1)
							return new XmlSerializer(typeof(ScriptHeader)).Deserialize(reader, typeof(ScriptHeader)) as ScriptHeader;
					}
				}
				catch (XmlException)
				{
				}
			}
			return null;
		}

		public enum ScreenOrientations
		{
			Any,
			Portrait,
			Landscape,
			Square
		}

		/// <summary>
		/// A named latitude and longitude where the mediascape starts.
		/// </summary>
		public class GeoCode
		{
			private string _label = "";
			private double _lat;
			private double _lng;

			[XmlAttribute]
			public string Label
			{
				get { return _label; }
				set { _label = value; }
			}

			[XmlAttribute]
			public double Lat
			{
				get { return _lat; }
				set { _lat = value; }
			}

			[XmlAttribute]
			public double Lng
			{
				get { return _lng; }
				set { _lng = value; }
			}
		}

		/// <summary>
		/// The description of a mediascape, stored at the top of its file.
		/// </summary>
		public class ScriptHeader
		{
			private string _title = "";
			private string _description = "";
			private string _authors = "";
			private string _tags = "";
			private string _contentFolder = "";
			private string _platformVersion = "";
			private PlatformTypes _platformType = PlatformTypes.Public;
			private string _mediascapeVersion = "1.0";
			private ScreenOrientations _screenOrientation = ScreenOrientations.Any;
			private bool _allowDebugging;
			private bool _portable;
			private GeoCode _geocode = new GeoCode();

			public string Title { get { return _title; } set { _title = value; } }
			public string Description { get { return _description; } set { _description = value; } }
			public string Authors { get { return _authors; } set { _authors = value; } }
			public string Tags { get { return _tags; } set { _tags = value; } }
			public string ContentFolder { get { return _contentFolder; } set { _contentFolder = value; } }
			public string PlatformVersion { get { return _platformVersion; } set { _platformVersion = value; } }
			public PlatformTypes PlatformType { get { return _platformType; } set { _platformType = value; } }
			public string MediascapeVersion { get { return _mediascapeVersion; } set { _mediascapeVersion = value; } }
			public ScreenOrientations ScreenOrientation { get { return _screenOrientation; } set { _screenOrientation = value; } }
			public bool AllowDebugging { get { return _allowDebugging; } set { _allowDebugging = value; } }
			public bool Portable { get { return _portable; } set { _portable = value; } }
			public GeoCode Geocode { get { return _geocode; } set { _geocode = value; } }
		}
	}
}
