/*
 * Keeps a list of LanguageBase entries, at most one per language code, found by linear search.
 */
using System.Collections;

namespace Privitix.BlueTools.SDP
{
	public class LanguageBaseAttributeIDList
	{
		private ArrayList languageBases = new ArrayList();

		public LanguageBaseAttributeIDList()
		{
		}

		public LanguageBase[] LanguageBases {
			get {
				LanguageBase[] retval = new LanguageBase[languageBases.Count];
				for(int i = 0; i < languageBases.Count; i++) {
					retval[i] = (LanguageBase)languageBases[i];
				}
				return retval;
			}
		}

		public LanguageBase this[string languageCode] {
			get {
				foreach(LanguageBase languageBase in languageBases) {
					if(languageBase.LanguageCode == languageCode)
						return languageBase;
				}

				return null;
			}

			set {
				// The key comes from value.LanguageCode, not the indexer argument: list["fr"] = b,
				// where b has code "en", replaces the "en" entry and moves it to the end.
				LanguageBase old = this[value.LanguageCode];
				if(old != null)
					languageBases.Remove(old);

				languageBases.Add(value);
			}
		}
	}
}
