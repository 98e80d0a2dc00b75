/*
 * Opens GX input while locked and re-sends selected keys from a parent form as synthesized key
 * presses. Setting locked to true runs Lock, which opens GX input, hooks the parent's KeyDown and
 * starts a background thread that polls F1 and F2. Setting it to false, or calling Dispose, or
 * finalization, runs Unlock, which undoes these steps. Both KeyDown presses and polled F1/F2
 * presses go through the Key delegate to Send_KeyEvent, which closes GX input around a keybd_event
 * down/up pair. The polling thread reaches the UI thread only through _parent.Invoke.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using GartaFen.Core;

namespace GartaFen.ClientLib
{

    /// <summary>
    /// Locks the device hotkeys down and passes key presses back to the parent form.
    /// </summary>
    public class KeyLocker : IDisposable
    {
        /// <summary>
        /// Form whose KeyDown is hooked and on whose thread the polling thread runs Key. When it is
        /// null, Lock only opens GX input and starts no thread.
        /// </summary>
        private Form _parent;
        private Thread th;
        /// <summary>
        /// Loop flag for Thread_Listen. It is set before the thread starts and cleared by Unlock,
        /// so the loop ends after its current pass.
        /// </summary>
        private bool listen;
        private bool _locked = false;
        /// <summary>
        /// Multicast delegate that holds Send_KeyEvent while locked. Both the KeyDown handler and
        /// the polling thread call it.
        /// </summary>
        private ForInvoke Key;
        private bool _disposed = false;

        const uint SPI_GETPLATFORMTYPE = 0x0101;
        const int KEYEVENTF_KEYDOWN = 0;
        const int KEYEVENTF_KEYUP = 2;
        const ushort WM_KEYDOWN = 0x0100;
        const ushort WM_KEYUP = 0x0101;

        [DllImport("coredll.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        [DllImport("coredll.dll")]
        private static extern short GetAsyncKeyState(int vKey);

        [DllImport("coredll.dll")]
        private static extern int SystemParametersInfo(uint uiAction, uint uiParam, System.Text.StringBuilder pvParam, uint fWiniIni);

		/// <summary>
		/// With no parent, locking only toggles GX input and no key events are forwarded.
		/// </summary>
		public KeyLocker()
		{
        }

        public KeyLocker(Form parent)
        {
            this._parent = parent;
        }

        /// <summary>
        /// Runs only if Dispose did not, and releases the lock the same way Dispose does.
        /// </summary>
        ~KeyLocker()
        {
            if (!_disposed)
            {
                Unlock();
                _parent = null;
                _disposed = true;
            }
        }

        private delegate void ForInvoke(Keys k);

        /// <summary>
        /// GX input stays closed only for the down/up pair, so the synthesized key is sent while
        /// the hold is released. It is then taken again.
        /// </summary>
        private void Send_KeyEvent(Keys k)
        {
            GX.CloseInput();
            keybd_event((byte)k, 0, KEYEVENTF_KEYDOWN, 0);
            keybd_event((byte)k, 0, KEYEVENTF_KEYUP, 0);
            GX.OpenInput();
        }

		private void Lock()
		{
            try
            {
		    GX.OpenInput();
                // The event hookup, the delegate and the thread all depend on the parent. Any
                // exception here is logged, not rethrown.
                if (_parent != null)
                {
                    _parent.KeyDown += new KeyEventHandler(Parent_KeyDown);
                    Key += new ForInvoke(Send_KeyEvent);
                    this.listen = true;
                    this.th = new Thread(new ThreadStart(Thread_Listen));
                    this.th.Start();
                }
            }
            catch (Exception ex)
            {
                Tracer.Error("Key locker error: " + ex.ToString());
            }
        }

		private void Unlock()
		{
            try
            {
		
                // Clearing listen and then joining waits for at most one 50 ms poll. The join pumps
                // messages so a listener inside _parent.Invoke can finish when this runs on the UI
                // thread; GX input is closed afterwards so a late key event cannot reopen it.
                if (_parent != null)
                {
                    Key -= new ForInvoke(Send_KeyEvent);
                    _parent.KeyDown -= new KeyEventHandler(Parent_KeyDown);
                    this.listen = false;
                    if (this.th != null)
                    {
                        while (!this.th.Join(50))
                        {
                            Application.DoEvents();
                        }
                    }
                }
                // Reset whether or not a parent existed, so a later Lock starts a fresh thread.
                this.th = null;
                GX.CloseInput();
 
            }
            catch (Exception ex)
            {
                Tracer.Error("Key locker error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Read anew on each key press. It is true only when the platform string contains PocketPC;
        /// a SmartPhone string, a string with neither name, a failed query or an exception give
        /// false. PocketPC is checked last, so it wins if both names appear.
        /// </summary>
        private bool IsTouchScreen
        {
            get
            {
                bool ret = false;
                try
                {
                    System.Text.StringBuilder lpPlatform = new System.Text.StringBuilder(128);
                    // The buffer's capacity of 128 is passed as its size, so the call knows how
                    // much it may write.
                    int status = SystemParametersInfo(SPI_GETPLATFORMTYPE, (uint)lpPlatform.Capacity, lpPlatform, 0);
                    if (status == 0)
                    {
                        ret = false; // error retrieving the data, default to SmartPhone style
                    }
                    else
                    {
                        if (lpPlatform.ToString().IndexOf("SmartPhone") != -1)
                        {
                            ret = false; // SmartPhone style
                        }
                        if (lpPlatform.ToString().IndexOf("PocketPC") != -1)
                        {
                            ret = true; // If PocketPC or not-smartphone
                        }
                    }
                }
                catch (Exception)
                {
                    ret = false;
                }
                return ret;
            }
        }



#region GX
        /// <summary>
        /// Picks a key set by button layout. Without a touch screen, digits 2, 4, 5, 6 and 8 and
        /// their numpad twins are re-sent, and the key is not marked handled. With one, the arrow
        /// keys and Return are re-sent, and every key press is marked handled, including keys not
        /// in the list.
        /// </summary>
        private void Parent_KeyDown(object sender, KeyEventArgs e)
        {
            // Determine the button layout on this device
            if (!IsTouchScreen)
            {
                switch (e.KeyCode)
                {
                    case Keys.D2:
                        Key.Invoke(Keys.D2);
                        break;

                    case Keys.NumPad2:
                        Key.Invoke(Keys.NumPad2);
                        break;

                    case Keys.D8:
                        Key.Invoke(Keys.D8);
                        break;

                    case Keys.NumPad8:
                        Key.Invoke(Keys.NumPad8);
                        break;

                    case Keys.D4:
                        Key.Invoke(Keys.D4);
                        break;

                    case Keys.NumPad4:
                        Key.Invoke(Keys.NumPad4);
                        break;

                    case Keys.D5:
                        Key.Invoke(Keys.D5);
                        break;

                    case Keys.NumPad5:
                        Key.Invoke(Keys.NumPad5);
                        break;

                    case Keys.D6:
                        Key.Invoke(Keys.D6);
                        break;

                    case Keys.NumPad6:
                        Key.Invoke(Keys.NumPad6);
                        break;

                    // Any key not named in either switch is likewise not re-sent.
                    case Keys.D3:
                    case Keys.D7:
                    case Keys.NumPad3:
                    case Keys.NumPad7:
                        // This is what we want, do nothing
                        break;
                }
            }
            else
            {
                switch (e.KeyCode)
                {
                    case Keys.Up:
                        Key.Invoke(Keys.Up);
                        break;
                    case Keys.Down:
                        Key.Invoke(Keys.Down);
                        break;
                    case Keys.Right:
                        Key.Invoke(Keys.Right);
                        break;

                    case Keys.Left:
                        Key.Invoke(Keys.Left);
                        break;

                    case Keys.Return:
                        // Keys.Return and Keys.Enter share one value, so the same key is re-sent.
                        Key.Invoke(Keys.Enter);
                        break;
                }
                e.Handled = true;                
            }
        }
        #endregion

        /// <summary>
        /// Polls virtual keys 0x70 and 0x71, which are F1 and F2, every 50 ms. Any non-zero
        /// GetAsyncKeyState result counts as a press and sends that key once through Key on the UI
        /// thread.
        /// </summary>
        private void Thread_Listen()
        {
            short f1keystate = 0;
            short f2keystate = 0;            
            while (listen)
            {
                f1keystate = GetAsyncKeyState(0x70);                
                
                if (f1keystate != 0)
                {
                    // Invoke blocks until the UI thread has run Key; Unlock pumps messages while
                    // it waits for this thread, so the two cannot deadlock.
                    _parent.Invoke(Key, new object[] { Keys.F1 });                                        
                    f1keystate = 0;
                }

                f2keystate = GetAsyncKeyState(0x71);
                
                if (f2keystate != 0)
                {
                    _parent.Invoke(Key, new object[] { Keys.F2 });                    
                    f2keystate = 0;
                }

                Thread.Sleep(50);

            }

        }


        /// <summary>
        /// This property determines whether the hotkeys are locked down
        /// </summary>
        public bool locked
        {
            // Acts only on a change, so setting the same value twice does not start a second
            // thread. _locked takes the requested value even when Lock or Unlock logged an error,
            // because both methods catch their own exceptions.
            set
            {
                if (this._locked != value)
                {
                    if (value)
                    {
                        Lock();
                    }
                    else Unlock();

                    this._locked = value;
                }
            }
            get
            {
                return this._locked;
            }

        }

        #region IDisposable Members

        /// <summary>
        /// Repeat calls do nothing. SuppressFinalize keeps the finalizer from running Unlock a
        /// second time.
        /// </summary>
        public void Dispose()
        {
            if (!this._disposed)
            {
                Unlock();
                _parent = null;
                GC.SuppressFinalize(this);
                _disposed = true;
            }
        }

        #endregion

    }
}
