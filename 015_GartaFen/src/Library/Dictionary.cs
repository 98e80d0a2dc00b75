using System.ComponentModel;
using GartaFen.Core;
using GartaFen.Attributes.Type;
using GartaFen.State;

namespace GartaFen.Library
{
	[Description("A list of named variables of type 'string', e.g. text")]
	[ProjectIcon("note.gif")]
		public class Dictionary : GenericNamedList, IState
	{
		/// <summary>
		/// Adds a text entry to the Dictionary
		/// </summary>
		[Description("Add an entry to the dictionary. An entry consists of a word and the associated piece of text. If the word already exists then the associated text will be overwritten.")]
		public void AddEntry(string word, string text) {
			// Replacing an existing word relies on AddPair overwriting rather than adding a
			// duplicate.
			this.AddPair (word, text);
		}

		/// <summary>
		/// Returns the string for the given name; if said name isn't in the container, return an empty string (as opposed to null)
		/// </summary>
		[Description("Gets the text associated with the given word. If there is no text in the list with that name then it will return a string with no text in it.")]
		public string GetTextByName(string word) {
			// The cast throws if the stored entry is not a string; a missing word comes back as
			// null and is turned into "".
			string text = (string) GetEntryByName(word);
			if (text == null) {
				return "";
			}
			return text;
		}

		/// <summary>
		/// Returns a string based on its position in the array; if said name isn't in the container, return an empty string (as opposed to null)
		/// </summary>
		[Description("Gets the text stored at the given position in the list. The first piece of text is at '0' and the last is at 'total length - 1'.")]
		public string GetTextByPosition(int count) {
			// Positions are zero-based; a position with no entry gives "", so callers cannot tell
			// a missing entry from a stored empty string.
			string text = (string) GetEntryInOrder(count);
			if (text == null) {
				return "";
			}
			return text;
		}
	}
}
