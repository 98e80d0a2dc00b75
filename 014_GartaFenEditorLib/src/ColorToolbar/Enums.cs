namespace GartaFen.EditorLib.ColorToolbar
{
	public class Enums
	{
		public Enums()
		{
		}

		/// <summary>
		/// Explicit values fix each mode's number.
		/// </summary>
		public enum TextRendering
		{
			SystemDefault = 0,
			Antialias     = 1,
			ClearType     = 2
		};
	}
}
