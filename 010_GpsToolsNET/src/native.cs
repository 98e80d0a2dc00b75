using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;

namespace GpsToolsNET
{
    /// <summary>
    /// This class wraps the MessageWindow,it is nessesary to avoid a
    /// conflict with the CF-Framework and the GpsLib-Callback.
    /// The callback-events are send by the MessageWindow to the parent parser.
    /// </summary>
    internal class CBWin:MessageWindow
    {
        internal const int WM_USER = 0x0400;
        internal const int WM_GPSTOOLS_EV = 0x0465;
        internal NmeaParser Parent = null;

        internal CBWin(NmeaParser parent)
        {
            Parent = parent;
        }

        protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message msg)
        {
            // Every window message, not only WM_GPSTOOLS_EV, is handed to the parser, so the
            // parser has to filter by message id.
            Parent.OnMessage(msg);
        }

    }

    /// <summary>
    /// This class was created to send the Events from the GpsLibCE
    /// through the MessageWindow to the CF-app.
    /// </summary>
    internal class CallbackWrapper
    {
        NmeaParser m_parent = null;
        internal int EventData = 0;
        internal int EventType = 0;

        internal CallbackWrapper(NmeaParser parent)
        {
            m_parent = parent;
        }

        /// <summary>
        /// The signature matches an EventHandler, so the wrapper can be handed to Control.Invoke
        /// and run DoEvent on the UI thread.
        /// </summary>
        internal void ChangeToMainThread(Object o, System.EventArgs ea)
        {
            m_parent.DoEvent(this);
        }
    }


    /// <summary>
    /// Common and internal used static methods.
    /// </summary>
    internal class Tools
    {
        [DllImport("oleaut32.dll")]
        static extern int SysFreeString(IntPtr bstr);
      
        internal Tools()
        {
        }
    
        internal static string BstrToString (IntPtr bz) {
            // A zero pointer yields null rather than an empty string, so callers can tell "no
            // text" from "empty text".
            string s = (bz != (IntPtr)0 ?  Marshal.PtrToStringUni(bz)
                : null);
            // The BSTR is freed only after its text has been copied into a managed string, which
            // makes this method the owner of the pointer; callers must not free it again.
            if (bz != (IntPtr)0) SysFreeString (bz);
            return s;
        }


    }

    /// <summary>
    /// Error class to query the GpsLibCE error system. Internal use only.
    /// </summary>
    internal class Error
    {
        int m_error_handle=0;

        [DllImport("GpsLibCE", EntryPoint="Error_ErrNum")]
        static extern short Error_ErrNum (int handle);


        [DllImport("GpsLibCE", EntryPoint="Error_ErrDesc")]
        static extern short Error_ErrDesc(int handle,ref IntPtr msg);


        [DllImport("oleaut32.dll")]
        static extern int SysFreeString(IntPtr bstr);

        internal Error(int handle)
        {
            m_error_handle = handle;
        }

        internal void m_check_err()
        {
            // A nonzero number means the last native call on this handle failed.
            short err_no = Error_ErrNum(m_error_handle);
            if (err_no!=0)
            {
                IntPtr bstr = (IntPtr)0;
                Error_ErrDesc(m_error_handle, ref bstr);
                string s = Tools.BstrToString(bstr);
                // The message has the form "[code] text", for example "[5] description"; a null
                // description leaves only "[5] ".
                throw new System.Exception(
                    "["+err_no.ToString()+"] "+s);
                

            }
        }
    }
}
