/*
 * Supplies brushes for the control shades of the current theme: the standard theme reuses the
 * platform's system brushes, and any other theme gets new solid brushes built from
 * ThemedSystemColors. ThemeChanged reassigns the fields, so a brush a caller fetched earlier keeps
 * its old color.
 */
using System.Drawing;

namespace GartaFen.EditorLib
{
	public class ThemedSystemBrushes
	{
		static Brush _brushControlLightLight;
		static Brush _brushControlLight;
		static Brush _brushControl;
		static Brush _brushControlDark;
		static Brush _brushControlDarkDark;
		static Brush _brushControlHotTrack;

		/// <summary>
		/// Starts on the standard theme so the getters have brushes before any theme is set.
		/// </summary>
		static ThemedSystemBrushes()
		{
			ThemeChanged(ColorTheme.Themes.Standard);
		}

		public static Brush ControlLightLight
		{
			get { return _brushControlLightLight; }
		}
		public static Brush ControlLight
		{
			get { return _brushControlLight; }
		}
		public static Brush Control
		{
			get { return _brushControl; }
		}
		public static Brush ControlDark
		{
			get { return _brushControlDark; }
		}
		public static Brush ControlDarkDark
		{
			get { return _brushControlDarkDark; }
		}
		public static Brush HotTrack
		{
			get { return _brushControlHotTrack; }
		}

		internal static void ThemeChanged(ColorTheme.Themes newTheme)
		{
			// Any value other than Standard, even one outside the enum, takes the SolidBrush path,
			// which reads ThemedSystemColors, so those colors must be updated first.
			if (newTheme == ColorTheme.Themes.Standard)
			{
				_brushControlLightLight = SystemBrushes.ControlLightLight;
				_brushControlLight = SystemBrushes.ControlLight;
				_brushControl = SystemBrushes.Control;
				_brushControlDark = SystemBrushes.ControlDark;
				_brushControlDarkDark = SystemBrushes.ControlDarkDark;
				_brushControlHotTrack = SystemBrushes.HotTrack;
			}
			else
			{
				_brushControlLightLight = new SolidBrush(ThemedSystemColors.ControlLightLight);
				_brushControlLight = new SolidBrush(ThemedSystemColors.ControlLight);
				_brushControl = new SolidBrush(ThemedSystemColors.Control);
				_brushControlDark = new SolidBrush(ThemedSystemColors.ControlDark);
				_brushControlDarkDark = new SolidBrush(ThemedSystemColors.ControlDarkDark);
				_brushControlHotTrack = new SolidBrush(ThemedSystemColors.ControlLightLight);
			}
		}
	}
}
