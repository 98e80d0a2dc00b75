namespace Privitix.BlueTools.SDP
{
	/// <summary>
	/// Represents a language and character encoding.
	/// </summary>
	public class LanguageBase 
	{
		string languageCode;
		string characterEncoding;
		/// <summary>
		/// Base id added to offsets of language-specific attributes.
		/// </summary>
		int attributeBase;
	
	

		public LanguageBase(string languageCode, string characterEncoding, int attributeBase) 
		{
			this.languageCode = languageCode;
			this.characterEncoding = characterEncoding;
			this.attributeBase = attributeBase;
		}

		/// <summary>
		/// Gets the ISO 639:1988 (E/F) language code of this service.
		/// </summary>
		public string LanguageCode 
		{
			get 
			{
				return languageCode;
			}
		}

		public string CharacterEncoding
		{
			get 
			{
				return characterEncoding;
			}
		}

		public int AttributeBase
		{
			get 
			{
				return attributeBase; 
			}
		}


		/// <summary>
		/// <br>Returns the default LanguageBase object.</br>
		/// <br></br><br>That is: no language code or character encoding and a base attribute id of 0x100.</br>
		/// </summary>
		public static LanguageBase Neutral 
		{
			get 
			{
				// Null code and encoding mean no language; 0x100 is the attribute base.
				return new LanguageBase(null, null, 0x100);
			}
		}
	}
}
