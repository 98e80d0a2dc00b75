using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;

namespace GartaFen.Core.Utils
{
	/// <summary>
	/// Static helpers for the editor UI. MainForm must be assigned before anything reads it.
	/// </summary>
	public class GuiUtils
	{
		static Form _mainForm;
		public static Form MainForm
		{
			get 
			{
				// Reading before assignment, or after assigning null, throws rather than returning
				// null.
				if (_mainForm != null)
				{
					return _mainForm;
				}
				else
				{
					throw new Exception("Please set the main form before calling this function.");
				}
  
			}
			set
			{
				_mainForm = value;
			}
		}

		/// <summary>
		/// Load an embedded bitmap.  
		/// </summary>
		/// <param name="bitmapName">Name of the bitmap in the resource stream (do not include the namespace)</param>
		/// <param name="assembly">The assembly that has the resource stream</param>
		/// <returns>Returns the loaded bitmap.  Returns null if it couldn't load the bitmap.  </returns>
		public static Bitmap LoadEmbeddedBitmap(string bitmapName, Assembly assembly)
		{
			try
			{
				// The manifest name is the assembly's simple name, a dot, then the given name.
				string ns = assembly.GetName().Name;
				Stream bitmapStream = assembly.GetManifestResourceStream(ns + "." + bitmapName);
  
				// A missing resource yields a null stream, which makes this constructor throw and
				// the method return null.
				Bitmap bitmap;
				using (Bitmap loaded = new Bitmap(bitmapStream))
				{
					bitmap = new Bitmap(loaded);
				}
				bitmapStream.Close();
				return bitmap;
                
			}
			catch (Exception )
			{
				return null;
			}
		}
		public static Icon LoadEmbeddedIcon(string s, Assembly assembly)
		{
			
			try
			{
				string ns = assembly.GetName().Name;
				Stream iconStream = assembly.GetManifestResourceStream(ns + "." + s);
  
				Icon icon = new Icon(iconStream);
				iconStream.Close();
				return icon;
                
			}
			catch (Exception )
			{
				return null;
			}
		}
		public static Color TraceLevelToColor(Tracer.Levels level)
		{
			// Levels not listed below stay black.
			Color color = Color.Black;
			switch (level)
			{
				case Tracer.Levels.CriticalError:
					color = Color.Red;
					break;
				case Tracer.Levels.Error:
					color = Color.DarkRed;
					break;
				case Tracer.Levels.Warning:
					color = Color.OrangeRed;
					break;
				case Tracer.Levels.Information:
					color = Color.Blue;
					break;
				case Tracer.Levels.User:
					color = Color.Black;
					break;
				case Tracer.Levels.Debug:
					color = Color.DarkGray;
					break;
				case Tracer.Levels.VerboseDebug:
					color = Color.Gray;
					break;
			}
			return color;
		}

		public static void DrawTabPaneBackground(System.Drawing.Graphics g, int width, int height) 
		{
			// A gradient brush cannot be built over an empty rectangle, so zero or negative sizes
			// draw nothing.
			if (width > 0 && height > 0)
			{
				Rectangle rect = new Rectangle(0, 0, width, height);    
				// At 90 degrees the gradient runs top to bottom, from ControlLightLight to
				// Control.
				System.Drawing.Drawing2D.LinearGradientBrush brush2 = new System.Drawing.Drawing2D.LinearGradientBrush(rect, SystemColors.ControlLightLight, SystemColors.Control, 90.0f);
				g.FillRectangle(brush2, rect);
				brush2.Dispose();
			}
		}

	}
}
