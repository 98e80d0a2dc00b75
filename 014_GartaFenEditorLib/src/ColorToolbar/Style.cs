using System.Drawing;

namespace GartaFen.EditorLib.ColorToolbar
{
	/// <summary>
	/// The colours of a ColorToolbar's buttons: their background runs from BackColor1 at the top
	/// to BackColor2 at the bottom.
	/// </summary>
	public class Style
	{
		private Color _backColor1 = ThemedSystemColors.ControlLightLight;
		private Color _backColor2 = ThemedSystemColors.Control;

		public Color BackColor1
		{
			get { return _backColor1; }
			set { _backColor1 = value; }
		}

		public Color BackColor2
		{
			get { return _backColor2; }
			set { _backColor2 = value; }
		}
	}
}
