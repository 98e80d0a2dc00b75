using System;

namespace mScapePlayer
{
    class KeepAlive
    {
        private System.Threading.Timer _timer;
        
        public void Start()
        {
            // A second Start while running does nothing, so there is only ever one timer.
            if( _timer == null )
            {
                System.Threading.TimerCallback timerCallback = new System.Threading.TimerCallback(
                    delegate( object unused )
                    {
                        // Action that the thread performs
                        ResetIdleTimer();
                    }
                );
                // Fires immediately and then every 8000 ms, so the idle timeout needs to exceed 8
                // seconds for this to prevent blanking.
                _timer = new System.Threading.Timer(timerCallback, null, 0, 8000);
            }
        }
        public void Stop()
        {
            if (_timer != null)
            {
                // Callbacks already queued may still run once after Stop.
                _timer.Dispose();
                _timer = null;
            }
        }

        [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "keybd_event", SetLastError = true)]
        extern static void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
        // Press and release "VK_SHIFT" key - resets Idle timer for the device so
        // devices screen won't blank or turn off backlight.

        void ResetIdleTimer()
        {
            try
            {
                byte VK_SHIFT = 0x10;
                keybd_event(VK_SHIFT, 0, 0x0, 0); //key down
                // Flag 0x2 is the key-up event; without it Shift would remain held down for the
                // whole device.
                keybd_event(VK_SHIFT, 0, 0x2, 0); //key up
            }
            catch (Exception)
            {
                // A failed keypress is only logged, and the timer keeps running.
                GartaFen.Core.Tracer.Error("ResetIdleTimer: Sending fake keypress failed");
            }
        } //end ResetIdleTimer
    }
}
