using System;
using System.Drawing.Design;
using System.ComponentModel; 
using System.Windows.Forms;
using System.Collections;

using GartaFen.EditorLib;
using EaselEditor.Code;
using GartaFen.Core;

namespace EaselEditor
{
	/// <summary>
	/// General state and serialization helper -- all state that must be written out on termination
	/// should be accessible through a property in the Editor state class! 
	/// </summary>
	public class EditorState
	{
		private string _proxy;

		//Data members for global state.
		// Stores the most recently used files for easy access
		ArrayList _MRUList							= new ArrayList();									
		/// <summary>
		/// Device-side path used as the default target when publishing through ActiveSync.
		/// </summary>
		string _activeSyncPublishPath		= @"\My Documents";	
		/// <summary>
		/// Defaults to the user's Personal folder, resolved once when the state object is built.
		/// </summary>
		string _localPublishPath				= System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
		EaselEditor.Code.ViewSettings _viewSettings			= new EaselEditor.Code.ViewSettings();
		WindowState _windowState				= new WindowState();		
										
		public EditorState()
		{
		}

		/// <summary>
		/// The collection of most recently openeld files.
		/// </summary>
		[Browsable(false)]
		public ArrayList MruList 
		{ 
			get{return _MRUList;}
			set{_MRUList = value;}
		}

		/// <summary>
		/// The last view settings in the design view.
		/// </summary>
		[Browsable(false)]
		public EaselEditor.Code.ViewSettings ViewSettings 
		{ 
			// Never null after construction, because the setter replaces null with a fresh
			// default.
			get{return _viewSettings;}
			set
			{
				// A null here, as a missing value after deserialization would give, resets to
				// default settings rather than leaving the property empty.
				if(value!=null)
					_viewSettings=value;
				else
					_viewSettings = new EaselEditor.Code.ViewSettings();
			}
		}

		/// <summary>
		/// The state of the mainform on closing (maximized, minimized, normal);
		/// </summary>
		[Browsable(false)]
		public WindowState WindowState 
		{ 
			get{return _windowState;}
			set
			{

				// Same rule as ViewSettings: null is swapped for a new default so callers can read
				// the state without checking.
				if(value==null)
					_windowState=new GartaFen.EditorLib.WindowState();
				else
					_windowState=value;
			}
		}

		/// <summary>
		/// The desired path used when publishing to an attached pocket pc
		/// </summary>
		[Category("Publishing")]
		[Description("The default publish path used when publishing via ActiveSync")]
		public string ActiveSyncPublishPath 
		{ 
			get{return _activeSyncPublishPath;}
			set{_activeSyncPublishPath=value;}
		}

		/// <summary>
		/// The desired path used when publishing to an file locations (emulator or device connected through the file locations)
		/// </summary>
		[Category("Publishing")]
		[Description("The default publish path used when publishing to disk")]
		public string LocalSyncPublishPath 
		{ 
			get{return _localPublishPath;}
			set{_localPublishPath=value;}
		}

		[Category("Web")]
		[Description("The URL, including port nubmber, of the proxy server for Web access")]
		public string Proxy
		{
			// No default; stays null until a value is set.
			get{return _proxy;}
			set{_proxy = value;}
		}

	}//class
}//namespace
