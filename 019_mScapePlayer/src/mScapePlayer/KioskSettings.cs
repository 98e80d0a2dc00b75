using System.Xml.Serialization;

// KioskSettings class used to store the serializeable data structures for storing 
// the kiosk settings.

namespace mScapePlayer
{
	/// <summary>
	/// Summary description for KioskSettings.
	/// </summary>
	public class KioskSettings
	{
		bool _enabled;
		bool _hideMenuIcon;
		/// <summary>
		/// Menu limiting is on by default, but like HideMenuIcon it only takes effect while Enabled
		/// is true.
		/// </summary>
		bool _limitMenu = true;

		public bool HideMenuIcon
		{
			get { return _hideMenuIcon; }
			set { _hideMenuIcon = value; }
		}

		public bool LimitMenu
		{
			get { return _limitMenu; }
			set { _limitMenu = value; }
		}
		
		/// <summary>
		/// Enabled is not serialized, so kiosk mode must be switched on at runtime each session;
		/// only the preferences persist.
		/// </summary>
		[XmlIgnore()]
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>
		/// The effective values that callers should read, combining the stored preference with the
		/// runtime Enabled flag.
		/// </summary>
		public bool CurrentlyHideMenuIcon
		{
			get
			{
				if(_enabled && _hideMenuIcon) return true;
				else return false;
			}
		}
		
		public bool CurrentlyLimitMenu
		{
			get
			{
				if(_enabled && _limitMenu) return true;
				else return false;
			}
		}

		public KioskSettings() {}
	}
}
