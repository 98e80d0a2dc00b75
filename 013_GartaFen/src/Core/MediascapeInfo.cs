using System;
using System.IO;
using System.Xml.Serialization;

using GartaFen.Core;
using GartaFen.Core.Interfaces;

namespace GartaFen.Core
{
	/// <summary>
	/// Holds the state of the currently loaded mediascape.
	/// </summary>
	public class MediascapeInfo
	{
		
		/// <summary>
		/// The actual mediascape 
		/// </summary>
		private Mediascape _script;


		/// <summary>
		///The Mediascape.Mediascape 
		/// </summary>
		public Mediascape Mediascape
		{
			get{ return _script;}
			set{_script = value;}
		}

		/// <summary>
		/// The filename of the mediascape
		/// </summary>
		private string _filename = "";
		
		/// <summary>
		/// The filename of the mediascape
		/// </summary>
		public string Filename
		{
			get{ return _filename;}
			set{_filename = value;}
		}

		/// <summary>
		/// The director name of the mediascape project
		/// </summary>
		public string ProjectDirectory
		{
			get
			{
				try
				{
					// Returns null for a root path or an empty filename; only an ArgumentException
					// from invalid path characters is caught, giving "".
					return Path.GetDirectoryName(_filename);
				}
				catch(ArgumentException e)
				{
					Tracer.Error("Getting ProjectDirectory failed. " + e.Message, new object[0]);
					return "";
				}
			}
		}

		/// <summary>
		/// The name of the mediascape
		/// </summary>
		public string Name
		{
			// For a blank script this returns "New Script", taken from the default filename.
			get{ return Path.GetFileNameWithoutExtension(_filename); }
		}

		/// <summary>
		/// Whether the mediascape is a template
		/// </summary>
		private bool _isTemplate;


		/// <summary>
		/// Whether the mediascape is a template
		/// </summary>
		public bool IsTemplate
		{
			get{ return _isTemplate; }
			set{ _isTemplate = value;}
		}


//Script Header//////////////////////////////////////////////////
		// The actual header
		private Mediascape.ScriptHeader _header;

		/// <summary>
		/// The script header. Always contains the definitive 
		/// header, no matter where the file is currently
		/// located.
		/// </summary>
		public Mediascape.ScriptHeader Header
		{
			get
			{ 
				return _header; 
			}
			set { _header = value; }
		}

//////////////////////////////////////////////////////////////




//Constructor and Methods////////////////////////////////////
		public MediascapeInfo()
		{
		}
//////////////////////////////////////////////////////////////

	}
}
