/*
 * A GenericList of strings with typed add and get.
 */
namespace GartaFen.State
{
	using System.ComponentModel;
	using GartaFen.Attributes.Type;

	[Description("A list of variables of type 'string', e.g. text")]
	[ProjectIcon("note.gif")]
	public class TextList : GenericList
	{
		public void AddText(string toAdd)
		{
			this.AddObject( toAdd );
		}

		public string GetText(int index)
		{
			// Out-of-range indexes and null entries both come back as empty text, while a
			// non-string entry makes this cast throw.
			string returnValue = (string)this.GetObject(index);
			if ( returnValue == null)
			{
				return "";
			}
			return returnValue;
		}
	}
}
