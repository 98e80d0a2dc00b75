/*
 * Captures hardware buttons for the application through an HButtonsMessageWindow, in two separate
 * ways. Binding associates a button with the window through SHSetAppKeyWndAssoc, and its key-ups
 * surface as BindedButtonPressed. Registering makes a button a hotkey through RegisterHotKey, and
 * its WM_HOTKEY messages surface as RegisteredButtonPressed. The window's associated_buttons and
 * registered_buttons lists record each success and are kept sorted, because the duplicate checks
 * here and the message filter in the window both use BinarySearch. Dispose releases whatever is
 * recorded, then empties the lists.
 */
using GartaFen.ClientLib;

namespace GartaFen.Device
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using Microsoft.WindowsCE.Forms;
    using OpenNETCF.Win32;
    using GartaFen.Core;
    
    public sealed class CaptureHButtons : Component
    {
        /// <summary>
        /// Owns the window. Its handle is the target of every bind and register call, and its lists
        /// are the only record of those calls.
        /// </summary>
        private HButtonsMessageWindow mWnd;
        private bool disposed;

        public CaptureHButtons()
        {
            mWnd = new HButtonsMessageWindow();
            mWnd.HotKeyPressed += new HButtonsMessageWindow.HotKeyPressedEventHandler(this.mWnd_HotKeyPressed);
            mWnd.HotKeyUp += new HButtonsMessageWindow.KeyUpEventHandler(this.mWnd_KeyUp);
        }

        /// <summary>
        /// Native releases run only on explicit disposal. Their boolean results are ignored, and
        /// the lists are cleared even if a release failed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (mWnd.registered_buttons.Count > 0)
                        this.UnregisterAll();

                    if (mWnd.associated_buttons.Count > 0)
                        this.UnbindAll();

                    mWnd.registered_buttons.Clear();
                    mWnd.associated_buttons.Clear();

                    mWnd.Dispose();
                }
            }
            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each subkey name under Shell\Keys that contains 40 is read as a key: the text after the
        /// first 40 is parsed as hex, so a name like 40C1 gives 0xC1, which is 193. A name ending
        /// in 40 leaves an empty string, and a value above 255 fails byte.Parse; either exception
        /// leaves this method. A failed association makes the result false, but the loop continues.
        /// </summary>
        public bool FindAndBindAll()
        {
            bool error = false;
            RegistryKey btns = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Shell\Keys", false);
            string[] str = btns.GetSubKeyNames();
            for (int i = 0; i < btns.SubKeyCount; i++)       
            {          
                int indexVAL = str[i].IndexOf("40");
                if (indexVAL != -1)
                {
                    int keyVK = int.Parse(str[i].Substring((indexVAL + 2), (str[i].Length - indexVAL - 2)), System.Globalization.NumberStyles.HexNumber);
                    // The int becomes a byte by a text round-trip, because SHSetAppKeyWndAssoc
                    // takes a byte key code.
                    bool ret = SHSetAppKeyWndAssoc(byte.Parse(keyVK.ToString()), mWnd.Hwnd);
                    if (ret == true)
                    {
                        // The key is added only when absent, then the list is re-sorted so later
                        // BinarySearch calls stay valid.
                        if (mWnd.associated_buttons.BinarySearch(0, mWnd.associated_buttons.Count, keyVK, null) < 0)
                        {
                            mWnd.associated_buttons.Add(keyVK);
                            mWnd.associated_buttons.Sort();
                        }
                    }
                    else 
                        error = true;
                }
            }
            btns.Close();
            return !error; 
        }

        /// <summary>
        /// Uses the same registry scan as FindAndBindAll, but each key becomes a hotkey with the
        /// Windows modifier and with the key code itself as the hotkey id.
        /// </summary>
        public bool FindAndRegisterAll()
        {
            bool error = false;
            RegistryKey btns = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Shell\Keys", false);
            string[] str = btns.GetSubKeyNames();
            for (int i = 0; i < btns.SubKeyCount; i++)       
            {          
                int indexVAL = str[i].IndexOf("40");
                if (indexVAL != -1)                
                {
                    int keyVK = int.Parse(str[i].Substring((indexVAL+2), (str[i].Length - indexVAL - 2)), System.Globalization.NumberStyles.HexNumber);                    
                    // Because the key code is the id, the WM_HOTKEY wParam equals the key code,
                    // which is what the window looks up in registered_buttons.
                    bool ret = RegisterHotKey(mWnd.Hwnd, keyVK, KeyModifiers.Windows, keyVK);
                    if ( ret == true)
                    {
                        if (mWnd.registered_buttons.BinarySearch(0, mWnd.registered_buttons.Count, keyVK, null) < 0)
                        {
                            mWnd.registered_buttons.Add(keyVK);
                            mWnd.registered_buttons.Sort();
                        }
                    }
                    else
                        error = true;
                }
            }
            btns.Close();
            return !error;
        }

        /// <summary>
        /// Clears each recorded association by passing a null window handle. The list keeps its
        /// entries; Dispose clears it afterwards.
        /// </summary>
        public bool UnbindAll()
        {
            bool error = false;
            if (mWnd.associated_buttons.Count > 0)
            {
                for (int i = 0; i < mWnd.associated_buttons.Count; i++)
                {
                    bool ret = SHSetAppKeyWndAssoc(byte.Parse(mWnd.associated_buttons[i].ToString()), IntPtr.Zero);
                    if (!ret)
                        error = true;
                }
            }
            return !error;
        }

        /// <summary>
        /// Unregisters each recorded hotkey by its id, which equals its key code. The list itself
        /// is not changed here.
        /// </summary>
        public bool UnregisterAll()
        {
            bool error = false;
            if (mWnd.registered_buttons.Count > 0)
            {
                for (int i = 0; i < mWnd.registered_buttons.Count; i++)
                {
                    bool ret = UnregisterHotKey(mWnd.Hwnd, (int)mWnd.registered_buttons[i]);
                    if (!ret)
                        error = true;

                }
            }
            return !error;
        }

        // Parametro en KeyCode: Virtual Key Code de Windows a enlazar.
        public bool BindHardwareButton(int KeyCode)
        {
            bool ret = SHSetAppKeyWndAssoc(byte.Parse(KeyCode.ToString()), mWnd.Hwnd);            
            if (ret)
            {
                if (mWnd.associated_buttons.BinarySearch(0, mWnd.associated_buttons.Count, KeyCode, null) < 0)
                {
                    mWnd.associated_buttons.Add(KeyCode);
                    mWnd.associated_buttons.Sort();                
                }
            }
            return ret;
        }

        // Parametro en KeyCode: Virtual Key Code de Windows a liberar.
        public bool UnbindHardwareButton(int KeyCode)
        {
            // Returns false without a native call when the key was never bound through this
            // instance.
            int boundIndex = mWnd.associated_buttons.BinarySearch(0, mWnd.associated_buttons.Count, KeyCode, null);
            if (boundIndex < 0)
                return false;
            bool ret = SHSetAppKeyWndAssoc(byte.Parse(KeyCode.ToString()), IntPtr.Zero);
            if (ret)
            {                              
                mWnd.associated_buttons.RemoveAt(boundIndex);
                mWnd.associated_buttons.Sort();
            }
            return ret;
        }
        // Parametro en KeyCode: Virtual Key Code de Windows a enlazar.
        public bool RegisterHardwareButton(int KeyCode)
        {
            return RegisterHardwareButton(KeyCode, KeyModifiers.Windows);
        }

        /// <summary>
        /// Registers with the given modifiers, using the key code as both the hotkey id and the
        /// key. The key is recorded only on success.
        /// </summary>
        public bool RegisterHardwareButton(int KeyCode, KeyModifiers mod)
        {
            bool ret = RegisterHotKey(mWnd.Hwnd, KeyCode, mod, KeyCode);
            if (ret)
            {
                if (mWnd.registered_buttons.BinarySearch(0, mWnd.registered_buttons.Count, KeyCode, null) < 0)
                {
                    mWnd.registered_buttons.Add(KeyCode);
                    mWnd.registered_buttons.Sort();
                }
            }
            return ret;
        }

        // Parametro en KeyCode: Virtual Key Code de Windows a liberar.
        public bool UnregisterHardwareButton(int KeyCode)
        {
            // Returns false without a native call for a key not recorded as registered. The entry
            // is removed only when UnregisterHotKey succeeds.
            int registeredIndex = mWnd.registered_buttons.BinarySearch(0, mWnd.registered_buttons.Count, KeyCode, null);
            if (registeredIndex < 0)
                return false;

            bool ret = UnregisterHotKey(mWnd.Hwnd, KeyCode);
            if (ret)
                mWnd.registered_buttons.RemoveAt(registeredIndex);

            return ret;
        }

        public delegate void CapturedButtonEventHandler(int KeyCode);
        public delegate void KeyUpEventHandler(int KeyCode);
        public event CapturedButtonEventHandler RegisteredButtonPressed;
        public event KeyUpEventHandler BindedButtonPressed;

        /// <summary>
        /// These handlers pass the window's events on to this component's subscribers. With no
        /// subscribers attached, the key is dropped.
        /// </summary>
        private void mWnd_HotKeyPressed(int KeyCode)
        {
            if (RegisteredButtonPressed != null)
                RegisteredButtonPressed(KeyCode);
        }
        private void mWnd_KeyUp(int KeyCode)
        {
            if (BindedButtonPressed != null)
                BindedButtonPressed(KeyCode);
        }
        /// <summary>
        /// SetLastError lets callers read the Win32 error after a false result through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("aygshell.dll", SetLastError=true)]
        private static extern bool SHSetAppKeyWndAssoc(byte bVk, IntPtr hWnd);
        [DllImport("coredll.dll", SetLastError=true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers Modifiers, int key);
        [DllImport("coredll.dll", SetLastError=true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

    }

}
