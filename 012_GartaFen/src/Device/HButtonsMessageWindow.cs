/*
 * Receives window messages for CaptureHButtons and turns two kinds into events: WM_HOTKEY becomes
 * HotKeyPressed and WM_KEYUP becomes HotKeyUp. Each event fires only when the wParam key code is
 * found in the matching list. Every message, handled or not, still goes to the base WndProc.
 */
namespace GartaFen.Device
{
    using System;
    using System.Collections;

    using Microsoft.WindowsCE.Forms;
    using OpenNETCF.Win32;
    using GartaFen.Core;
    
    public class HButtonsMessageWindow : MessageWindow
    {
        public HButtonsMessageWindow()
        {
        }

        public delegate void HotKeyPressedEventHandler(int KeyCode);
        public delegate void KeyUpEventHandler(int KeyCode);
        public event HotKeyPressedEventHandler HotKeyPressed;
        public event KeyUpEventHandler HotKeyUp;

        /// <summary>
        /// Public so CaptureHButtons can fill them. They must stay sorted in ascending order,
        /// because WndProc looks keys up by BinarySearch with the default comparer; 5 is only the
        /// initial capacity.
        /// </summary>
        public ArrayList registered_buttons = new ArrayList(5);
        public ArrayList associated_buttons = new ArrayList(5);

        public const int WM_HOTKEY = 0x0312;
        public const int WM_KEYUP = 0x0101;

        protected override void WndProc(ref Message msg)
        {
            switch (msg.Msg)
            {
                case WM_HOTKEY:
                    if (HotKeyPressed != null)
                    {
                        if (registered_buttons.BinarySearch(0, registered_buttons.Count, ((IntPtr)msg.WParam).ToInt32(), null) >= 0)
                        {
                            HotKeyPressed(((IntPtr)msg.WParam).ToInt32());
                        }
                    }
                    break;
                case WM_KEYUP:
                    if (HotKeyUp != null)
                    {
                        if (associated_buttons.BinarySearch(0, associated_buttons.Count, ((IntPtr)msg.WParam).ToInt32(), null) >= 0)
                        {
                            HotKeyUp(((IntPtr)msg.WParam).ToInt32());
                        }
                    }
                    break;
            }
            base.WndProc(ref msg);
        }
    }
}
