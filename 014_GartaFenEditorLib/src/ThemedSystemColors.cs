/*
 * Keeps a static table of colors for control shades and window parts, selected by the current
 * theme. ThemeChanged overwrites the table, and the static constructor fills it with the standard
 * theme, so reads made before any theme change return the platform's system colors. Blue and Green
 * swap in fixed opaque shades for the five control colors, while text, window and scroll-bar
 * colors always come from SystemColors.
 */
using System.Drawing;

namespace GartaFen.EditorLib
{
	public class ThemedSystemColors
	{
		static Color _colorControlLightLight;
		static Color _colorControlLight;
		static Color _colorControl;
		static Color _colorControlDark;
		static Color _colorControlDarkDark;
		static Color _colorWindowText;
		static Color _colorWindow;
		static Color _colorScrollBar;
		static Color _colorGrayText;

		static ThemedSystemColors()
		{
			ThemeChanged(ColorTheme.Themes.Standard);
		}

		public static Color ControlLightLight
		{
			get { return _colorControlLightLight; }
		}
		public static Color ControlLight
		{
			get { return _colorControlLight; }
		}
		public static Color Control
		{
			get { return _colorControl; }
		}
		public static Color ControlDark
		{
			get { return _colorControlDark; }
		}
		public static Color ControlDarkDark
		{
			get { return _colorControlDarkDark; }
		}
		public static Color WindowText
		{
			get { return _colorWindowText; }
		}
		public static Color Window
		{
			get { return _colorWindow; }
		}
		public static Color ScrollBar
		{
			get { return _colorScrollBar; }
		}
		public static Color GrayText
		{
			get { return _colorGrayText; }
		}

		internal static void ThemeChanged(ColorTheme.Themes newTheme)
		{
			// A theme outside the three cases matches no branch, so the five control colors and
			// GrayText keep their previous values; GrayText is the system color in every case.
			switch (newTheme)
			{
				case ColorTheme.Themes.Standard:
					_colorControlLightLight = SystemColors.ControlLightLight;
					_colorControlLight = SystemColors.ControlLight;
					_colorControl = SystemColors.Control;
					_colorControlDark = SystemColors.ControlDark;
					_colorControlDarkDark = SystemColors.ControlDarkDark;
					_colorGrayText = SystemColors.GrayText;
					break;
				case ColorTheme.Themes.Blue:
					// Alpha 255 makes each shade fully opaque; Blue and Green share the same white
					// for the lightest shade.
					_colorControlLightLight = Color.FromArgb(255, 255, 255, 255);
					_colorControlLight = Color.FromArgb(255, 200, 205, 255);
					_colorControl = Color.FromArgb(255, 173, 193, 242);
					_colorControlDark = Color.FromArgb(255, 30, 156, 213);
					_colorControlDarkDark = Color.FromArgb(255, 0, 73, 150);
					_colorGrayText = SystemColors.GrayText;
					break;
				case ColorTheme.Themes.Green:
					_colorControlLightLight = Color.FromArgb(255, 255, 255, 255);
					_colorControlLight = Color.FromArgb(255, 200, 205, 200);
					_colorControl = Color.FromArgb(255, 180, 190, 180);
					_colorControlDark = Color.FromArgb(255, 140, 150, 140);
					_colorControlDarkDark = Color.FromArgb(255, 60, 70, 60);
					_colorGrayText = SystemColors.GrayText;
					break;
			}

			// These three are set after the switch, so every theme, known or not, refreshes them
			// from SystemColors.
			_colorWindowText = SystemColors.WindowText;
			_colorWindow = SystemColors.Window;
			_colorScrollBar = SystemColors.ScrollBar;
		}
	}
}
