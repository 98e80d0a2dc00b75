using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GartaFen.EditorLib
{
	public class NativeMethods
	{
		#region C Declarations
		/// <summary>
		/// Values combine bitwise, for example AW_SLIDE | AW_HOR_POSITIVE for a slide from left to
		/// right.
		/// </summary>
		[Flags]
		public enum AnimateWindowFlags : uint
		{
			AW_HOR_POSITIVE = 0x00000001,  
			AW_HOR_NEGATIVE = 0x00000002,  
			AW_VER_POSITIVE = 0x00000004,  
			AW_VER_NEGATIVE = 0x00000008,  
			AW_CENTER = 0x00000010,  
			AW_HIDE = 0x00010000,  
			AW_ACTIVATE = 0x00020000,  
			AW_SLIDE = 0x00040000,  
			AW_BLEND = 0x00080000  
		}

		/// <summary>
		/// Win32 show command that displays a window without activating it.
		/// </summary>
		private const int SW_SHOWNA = 8;

		[DllImport("user32", CharSet=CharSet.Auto)]
		static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll")]
		public static extern bool AnimateWindow( IntPtr hwnd, uint dwTime, uint dwFlags );

		/// <summary>
		/// The show commands that MenuTooltipper uses (SW_HIDE, SW_SHOWNOACTIVATE).
		/// </summary>
		public enum WindowShowStyle
		{
			Hide = 0,
			ShowNoActivate = 4
		}

		[DllImport("user32")]
		public static extern bool ShowWindow(IntPtr hWnd, WindowShowStyle nCmdShow);

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		[DllImport("user32.dll")]
		public static extern bool GetMenuItemRect(IntPtr hWnd, IntPtr hMenu, uint uItem, out RECT lprcItem);

		#endregion

		/// <summary>
		/// Shows the form without taking focus. Reading form.Handle creates the handle if it
		/// doesn't exist yet.
		/// </summary>
		public static void ShowWindow(Form form)
		{
			ShowWindow(form.Handle, SW_SHOWNA);
		}

	}		
}
