/*
 * Holds the description of one remote mediascape: its URL, short description, tags, icon URL,
 * category, title, latitude, longitude and msin. Each field is a lower-case read/write property.
 * The parameterless constructor and public setters let XML serialization fill an instance, and the
 * other constructor sets every field at once.
 */
using System;

namespace mScapePlayer
{
	/// <summary>
	/// Summary description for RemoteMediascapes.
	/// </summary>
	public class RemoteMediascapes
	{
		private string _url;
		private string _shortDesc;
		private string _iconUrl;
		private string _category;
		private string _title;
		private double _lat;
		private double _lon;
		private string _msin;
		/// <summary>
		/// Starts as an empty array so that instances built for serialization have non-null tags,
		/// though the constructor or setter can still store null.
		/// </summary>
		private string[] _tags = new String [0];  
		
		// required for XML serialization
		public RemoteMediascapes()
		{
		}
        
		/// <summary>
		/// Assigns each argument directly, so the caller's tags array is shared rather than copied.
		/// </summary>
		public RemoteMediascapes(string url, string shortDesc, string[] tags, string iconUrl, string category, string title, double lat, double lon, string msin)
		{
			_url = url;
			_shortDesc = shortDesc;
			_tags = tags;
			_iconUrl = iconUrl;
			_category = category;
			_title = title;
			_lat = lat;
			_lon = lon;
			_msin = msin;
		}

		public double lon{
			get{
				return _lon;
			}
			set {
				_lon = value;
			}
		}
		public double lat{
			get{
				return _lat;
			}
			set {
				_lat = value;
			}
		}
        public string title{
			get{
				return _title;
			}
			set {
				_title = value;
			}
		}
		public string category{
			get{
				return _category;
			}
			set {
				_category = value;
			}
		}
		public string iconUrl{
			get{
				return _iconUrl;
			}
			set {
				_iconUrl = value;
			}
		}
		public string[] tags{
			get{
				return _tags;
			}
			set {
				_tags = value;
			}
		}
		public string shortDesc{
			get{
				return _shortDesc;
			}
			set {
				_shortDesc = value;
			}
		}
		public string url{
			get{
				return _url;
			}
			set {
				_url = value;
			}
		}
		public string msin{
			get{
				return _msin;
			}
			set {
				_msin = value;
			}
		}
	}
}
