/*
 * Defines classes that XmlSerializer can read and write to describe installers. MScape exposes its
 * installer list as Items, mapped to the XML name "Installers". Each Installer carries a name
 * attribute, a version, three URL entries and a supported-OS list. VersionType keeps the dotted
 * version text and parses it into major, minor and build integers whenever that text is set, and
 * CompareTo orders versions by those integers. URLType wraps one URL attribute.
 */
namespace GartaFen.Core
{
	using System;
	using System.Collections;
	using System.Xml.Serialization;

	using GartaFen.Attributes;
	using GartaFen.Attributes.Type;
	using GartaFen.Core;
	using GartaFen.Core.Interfaces;

	[ScriptTerm]
	public class MScape
	{
		private ArrayList _installer;

		[XmlElement("Installers")]
		public System.Collections.ArrayList Items
		{
			get
			{
				return _installer;
			}
			set
			{
				_installer = value;
			}
		}
	}

	[ScriptTerm]
	public class Installer
	{
		private string _name;
		private VersionType _version;
		private URLType _licenseAgreement;
		private URLType _instructions;
		private URLType _downloadpage;
		private ArrayList _supportedOS;

		[XmlAttribute]
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		[XmlElement("Version")]
		public VersionType Version
		{
			get
			{
				return _version;
			}
			set
			{
				_version = value;
			}
		}

		public URLType LicenseAgreement
		{
			get
			{
				return _licenseAgreement;
			}
			set
			{
				_licenseAgreement = value;
			}
		}

		public URLType Instructions
		{
			get
			{
				return _instructions;
			}
			set
			{
				_instructions = value;
			}
		}

		public URLType DownloadPage
		{
			get
			{
				return _downloadpage;
			}
			set
			{
				_downloadpage = value;
			}
		}

		[XmlElement("SupportedOS")]
		public System.Collections.ArrayList Items
		{
			get
			{
				return _supportedOS;
			}
			set
			{
				_supportedOS = value;
			}
		}

                
	}

	public class VersionType : System.IComparable
    {
		private string _number;
		private int _majorVersion;
		private int _minorVersion;
		private int _buildVersion;

		[XmlAttribute]
		public string Number
		{
			get
			{
				return _number;
			}
			set
			{
				_number = value;
				
				// A null value skips parsing, so the earlier major, minor and build numbers stay
				// as they were.
				if (_number != null)
					ParseVersionText();
			}
		}
		
		/// <summary>
		/// Only Number is serialized; setting this directly does not update Number.
		/// </summary>
		[XmlIgnore]
		public int MajorVersion
		{
			get
			{
				return _majorVersion;
			}
			set
			{
				_majorVersion = value;
			}
		}

		[XmlIgnore]
		public int MinorVersion
		{
			get
			{
				return _minorVersion;
			}
			set
			{
				_minorVersion = value;
			}
		}

		[XmlIgnore]
		public int BuildVersion
		{
			get
			{
				return _buildVersion;
			}
			set
			{
				_buildVersion = value;
			}
		}

		public VersionType()
		{
		}

		public VersionType(string number)
		{
			this._number = number;
			if (_number != null)
				ParseVersionText();
		}

		void ParseVersionText()
		{
			if (_number != null && _number.Length > 0)
			{
				String[] bits = _number.Split('.');
				
				for(int i=0; i<bits.Length; i++)
				{
					switch (i)
					{
						case 0:
							//Set major version
							_majorVersion = Convert.ToInt32(bits[i]);
							break;
						case 1:
							_minorVersion = Convert.ToInt32(bits[i]);
							break;
						case 2:
							_buildVersion = Convert.ToInt32(bits[i]);
							break;
						default:
							break;
					}
				}
			}
		}

		public override string ToString()
		{
			// This is the raw text, which is null when only the numeric properties were set.
			return _number;
		}

		#region IComparable Members

		//Implement IComparable.CompareTo
		//note when equal v1.CompareTo(v2) gives 0, v1 < v2 gives < 0, v1 > v2 gives > 0
		//so useful for sorting as ascending!
		public int CompareTo(object obj) 
		{
			int retSortOrder = 0;

			VersionType aVersion = obj as VersionType;
			if (aVersion != null) 
			{
				// Major, then minor, then build are compared by subtraction. For example, 1.4.0
				// against 1.2.9 gives a major difference of 0 and then a minor difference of 2, so
				// the result is 2. A null argument, or any other type, throws.
				retSortOrder = _majorVersion - aVersion._majorVersion;
				if (retSortOrder == 0)
				{
					retSortOrder = _minorVersion - aVersion._minorVersion;
					if (retSortOrder == 0)
					{
						retSortOrder = _buildVersion - aVersion._buildVersion;
					}
				}
			} 
			else
			{
				throw new System.ArgumentException("Invalid type for comparison of VersionType");
			}
			return retSortOrder;
		}

		#endregion
	}

	public class URLType
	{
		private string _url;

		[XmlAttribute]
		public string Url
		{
			get
			{
				return _url;
			}
			set
			{
				_url = value;
			}
		}

		public URLType()
		{
		}

		public URLType(string url)
		{
			_url = url;
		}
	}
}
