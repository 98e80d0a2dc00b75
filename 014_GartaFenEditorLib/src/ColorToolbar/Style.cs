using System.Drawing;
using System.Drawing.Drawing2D;

namespace GartaFen.EditorLib.ColorToolbar
{
	/// <summary>
	/// The colours of a ColorToolbar's buttons: their background runs from BackColor1 to
	/// BackColor2 in GradientMode's direction; under the mouse from HoverColor1 to HoverColor2
	/// (text in HoverForeColor), while pressed from ClickColor1 to ClickColor2, and when selected
	/// from SelectedColor1 to SelectedColor2 (SelectedHoverColor1 and 2 under the mouse). Each
	/// state's frame is drawn in its colour when its Border flag is on; TextQuality is how the
	/// text is smoothed.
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

		public LinearGradientMode GradientMode { get; set; } = LinearGradientMode.Vertical;
		public Color HoverColor1 { get; set; } = ThemedSystemColors.Control;
		public Color HoverColor2 { get; set; } = ThemedSystemColors.ControlLightLight;
		public Color HoverForeColor { get; set; } = ThemedSystemColors.WindowText;
		public Color ClickColor1 { get; set; } = ThemedSystemColors.ControlDark;
		public Color ClickColor2 { get; set; } = ThemedSystemColors.Control;
		public Color SelectedColor1 { get; set; } = ThemedSystemColors.ControlLight;
		public Color SelectedColor2 { get; set; } = ThemedSystemColors.Control;
		public Color SelectedHoverColor1 { get; set; } = ThemedSystemColors.ControlDark;
		public Color SelectedHoverColor2 { get; set; } = ThemedSystemColors.Control;
		public bool BorderNormal { get; set; }
		public Color BorderNormalColor { get; set; } = ThemedSystemColors.ControlDark;
		public bool BorderHover { get; set; } = true;
		public Color BorderHoverColor { get; set; } = ThemedSystemColors.ControlDark;
		public bool BorderSelected { get; set; } = true;
		public Color BorderSelectedColor { get; set; } = ThemedSystemColors.ControlDarkDark;
		public Enums.TextRendering TextQuality { get; set; } = Enums.TextRendering.SystemDefault;
	}
}
