using System;
using System.Windows.Forms;
using System.Drawing;

namespace mScapePlayer
{
    /// <summary>
    /// MainBody is a tap anywhere on the bar except the right button.
    /// </summary>
    public enum NiceBarTapZone
    {
        MainBody,
        RightButton,
    }

    public delegate void NiceBarTappedEventHandler(object sender, NiceBarTapZone tapzone);

    #region REDUNDANCY

    //Because .NET CF compact framework might not have the enum...
    public enum BarState
    {
        Up,
        MainDown,
        RightDown,
    }

    //Because .NET CF compact framework might not have the delegate...
    public delegate void MethodInvoker();

    /// <summary>
    /// Lets a drawn control receive focus, mouse, key, resize and paint calls from its host, which
    /// draws it onto a supplied bitmap instead of owning a window.
    /// </summary>
    public interface ICustomControl
    {
        void OnGotFocus();
        void OnLostFocus();
        void OnMouseDown(MouseEventArgs e);
        void OnMouseUp(MouseEventArgs e);
        void OnMouseMove(MouseEventArgs e);
        void OnResize(Control e);
        void Control_KeyDown(object sender, KeyEventArgs e);
        void OnPaint(Bitmap e);

        /// <summary>
        /// Raised when the control's focus changes so the host can update tab order.
        /// </summary>
        event EventHandler onFocusUpdate;
        event EventHandler OnInvalidate;

        int Height { get; set; }
        int Width { get; set; }
        bool Visible { get; set; }
        Point Location { get; set; }
        int TabIndex { get; set; }
        bool TabStop { get; set; }
        bool Focused { get; set; }

        int Right { get; }
        int Left { get; }
        int Top { get; }
        int Bottom { get; }

        Rectangle ClientRectangle { get; }
    }

    public interface IMenuBar
    {
        /// <summary>
        /// Selects which bitmap is drawn: Background when Up, BackgroundDown when a zone is
        /// pressed.
        /// </summary>
        BarState barStateGraphical { get; set; }
        Bitmap Background { get; set; }  // We need to make sure all the parts are the same size as the BACKGROUND
        Bitmap BackgroundDown { get; set; }

        /// <summary>
        /// The point is in client-area coordinates, the same space MouseIsUp uses.
        /// </summary>
        void MouseHasMoved(Point mouse);  // x and y are the mouse's current position in clientArea space
        void MouseIsUp(Point mouse);	  // x and y are the mouse's current position in clientArea space
    }

    public delegate void DownloadMediascapeEventHandler(MenuBarInfoDownloadMediascape entry);
    public delegate void LoadMscapeEventHandler(string filename);
    public delegate void ChangeThisPortEventDelegate(string name, int port);

    #endregion
}
