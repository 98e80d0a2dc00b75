using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GartaFen.Player
{
    /// <summary>
    /// Static helpers that wrap the Windows CE shell calls for full-screen play. Taskbar and SIP
    /// button state is changed system-wide, not per form.
    /// </summary>
    public class FullScreenHelper
    {
        #region private fields
        /// <summary>
        /// The window class name that GetWindowHandle passes to FindWindow, paired with the form's
        /// caption.
        /// </summary>
        private const string   formWindowClassName = "#NETCF_AGL_BASE_";
        static private readonly int SHFS_SHOWTASKBAR = 0x0001;
        static private readonly int SHFS_HIDETASKBAR = 0x0002;
        static private readonly int SHFS_SHOWSIPBUTTON = 0x0004;
        static private readonly int SHFS_HIDESIPBUTTON = 0x0008;
        static int _taskBarHeight = 0;
        #endregion
        #region private methods

        /// <summary>
        /// Show/Hide the TaskBar 
        /// </summary>
        [DllImport("aygshell.dll")]
        private static extern int SHFullScreen(IntPtr hWnd, int dwState);

        /// <summary>
        /// Find the TaskBar window
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("coredll.dll")]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder   className, int maxCount);

        [DllImport("Coredll.dll")]
        public static extern uint GetForegroundWindow();

        [DllImport("CoreDll")]
        public static extern bool MoveWindow(
        IntPtr hwnd,     // handle to window
        int X,           // horizontal position
        int Y,           // vertical position
        int nWidth,      // width
        int nHeight,     // height
        bool bRepaint    // repaint option
        );

        #endregion

        /// <summary>
        /// Show/Hide the SIP Control Button on Pocket PC2003 when SIP mode is turned off 
        /// </summary>
        static public bool ShowSIPButton(Form f, bool bShow)
        {
            bool      bSucceeded = false;
            int       dwState;
            
            dwState = bShow ? SHFS_SHOWSIPBUTTON : SHFS_HIDESIPBUTTON;
            // This acts on whichever window is in the foreground when the call runs. SHFullScreen
            // returns nonzero on success.
            if (SHFullScreen((IntPtr)GetForegroundWindow(), dwState) != 0)
                bSucceeded = true;

            return bSucceeded;
        }

        /// <summary>
        /// Show/Hide the Task Bar on Pocket PC2003 when in full screen mode
        /// </summary>
        static public void HideTaskBar(bool hide)
        {
            // The window is looked up by the class name "HHTaskBar" on every call, and the handle
            // is not cached between calls.
            IntPtr hwnd = FindWindow("HHTaskBar", "");
            // The height is only captured while the taskbar takes space from the working area.
            // Once the taskbar is hidden the difference is 0, so the last nonzero height is kept
            // for restoring it later.
            if (Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height > 0)
                _taskBarHeight = Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height;
            if (hide)
            {
                // The window is shrunk to zero size before SHFullScreen hides it, so it no longer
                // covers any of the screen.
                MoveWindow(hwnd, 0, 0, 0, 0, true);
                SHFullScreen(hwnd, SHFS_HIDETASKBAR);
            }
            else
            {
                // Puts the taskbar back across the top at full screen width with the remembered
                // height. If no height was ever captured, this is still 0.
                MoveWindow(hwnd, 0, 0, Screen.PrimaryScreen.Bounds.Width, _taskBarHeight, true);
                SHFullScreen(hwnd, SHFS_SHOWTASKBAR);
            }
        }

        /// <summary>
        /// Get the window handle of the main window
        /// </summary>
        static private IntPtr GetWindowHandle(Form f)
        {
            return FindWindow(formWindowClassName, f.Text);
        }
    }
}
