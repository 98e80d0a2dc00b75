/*
 * Holds the current theme; each set updates colors before brushes, since non-standard brushes are
 * built from the themed colors.
 */
namespace GartaFen.EditorLib
{
	public class ColorTheme
	{
		public enum Themes
		{
			Standard = 0,
			Blue = 1,
			Green = 2
		}

		private static Themes _theme;

		static ColorTheme()
		{
			Theme = Themes.Standard;
		}

		public static Themes Theme
		{
			get
			{
				return _theme;
			}
			set
			{
				_theme = value;
				ThemedSystemColors.ThemeChanged(value);
				ThemedSystemBrushes.ThemeChanged(value);
			}
		}
	}
}
