/*
 * Turns operating-system power notifications into window messages and then into .NET events.
 * PowerNotifier creates a message queue and registers it for power notifications. Its worker
 * thread waits on that queue and on a named quit event, decodes the flags word of each
 * notification, and posts a private message for on, off and suspend to the window held in
 * StaticPowerNotifier.EventCatcher. PowerEventCatcher receives those messages on its window's
 * thread and raises PowerOn, PowerOff or PowerSuspend. EventCatcher has to be stored before such
 * notifications arrive, and Stop blocks until the worker thread has exited.
 */
using System.Runtime.InteropServices;
using System.Threading;
using System;
using Microsoft.WindowsCE.Forms;
using Microsoft.Win32;

namespace GartaFen.Core
{
    /// <summary>
    /// Process-wide holder for one PowerNotifier and one PowerEventCatcher; the setters only store
    /// the value, and nothing here creates either object.
    /// </summary>
    public class StaticPowerNotifier
    {
        #region Fields

        private static PowerNotifier _instance = null;
        private static PowerEventCatcher _eventCatcher = null;
        #endregion // Fields

        #region Properties
        public static PowerNotifier Instance
        {
            // When nothing has been assigned, the getter passes a message to Tracer.Error and
            // still returns null, so the caller gets null rather than an exception.
            get
            {
                if (_instance == null)
                {
                    Tracer.Error("You must fill pass in a PowerNotifier instance before StaticPowerNotifier.Instance can be used");
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        public static PowerEventCatcher EventCatcher
        {
            get
            { 
                // PowerNotifier's worker thread reads Hwnd through this property for every on, off
                // or suspend notification, so it must be assigned before those arrive.
                if (_eventCatcher == null)
                {
                    Tracer.Error("You must first pass in a PowerEventCatcher instance before StaticPowerNotifier.EventCatcher can be used");
                }
                return _eventCatcher;
        }
            set
            {
                _eventCatcher = value;
            }
        }
        #endregion // Properties

    }

    /// <summary>
    /// Owns the message queue, the quit event and the worker thread; the constructor starts
    /// listening at once, and Stop or Dispose ends the thread and blocks until it has finished.
    /// </summary>
    public class PowerNotifier
    {
        #region Fields

        Thread t;
        /// <summary>
        /// Set by Stop and read by the worker loop; once true, Stop returns early and the loop
        /// exits after its current wait returns.
        /// </summary>
        private bool done; 

        private static readonly uint EVENT_PULSE = 0x00000001;
        private static readonly uint EVENT_RESET = 0x00000002;
        private static readonly uint EVENT_SET = 0x00000003;

        private bool _disposed = false;
        /// <summary>
        /// Signalled by the worker as its last step, whether the loop ended normally or through the
        /// catch, so that Stop can wait for it.
        /// </summary>
        private AutoResetEvent _threadClosed = new AutoResetEvent(false);

        /// <summary>
        /// Slot 0 receives the message queue in the constructor, and slot 1 is a named auto-reset
        /// quit event that starts unsignalled; the order matters because the wait in DoWork returns
        /// the index of the handle that fired.
        /// </summary>
        IntPtr[] _handles = { IntPtr.Zero, PowerNotifier.CreateEvent(IntPtr.Zero, false, false, "PowerQuitEvent") };
        #endregion //Fields

        #region Public Methods
        /// <summary>
        /// Sequential layout keeps the fields in declared order, so the struct can be passed by
        /// reference to CreateMsgQueue.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MsgQOptions
        {
            public uint dwSize;
            public uint dwFlags;
            public uint dwMaxMessages;
            public uint cbMaxMessage;
            public bool bReadAccess;
        }

        #region Interface Methods

        [DllImport("coredll.dll")]
        private static extern IntPtr RequestPowerNotifications(IntPtr hMsgQ, uint
        Flags);

        [DllImport("coredll")]
        private static extern bool EventModify(IntPtr hEvent, uint func);

        [DllImport("coredll.dll")]
        private static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool
            bManualReset, bool bIntialState, string lpName);

        [DllImport("coredll.dll")]
        private static unsafe extern uint WaitForMultipleObjects(uint nCount,
            IntPtr * hHandles, bool fWaitAll, int wait);

        [DllImport("coredll.dll")]
        private static extern IntPtr CreateMsgQueue(string name, ref MsgQOptions
            options);

        [DllImport("coredll.dll")]
        private static extern bool ReadMsgQueue(IntPtr hMsgQ, byte[] lpBuffer,
        uint cbBufSize, ref uint lpNumRead, int dwTimeout, ref uint pdwFlags);
       #endregion

        public PowerNotifier()
        {
            // Sets up a read-access queue of up to 20 messages of up to 10000 bytes each; dwSize
            // is filled last with the marshalled size of the struct.
            MsgQOptions options = new MsgQOptions();
            options.dwFlags = 0;
            options.dwMaxMessages = 20;
            options.cbMaxMessage = 10000;
            options.bReadAccess = true;
            options.dwSize =(uint) Marshal.SizeOf(options);
            _handles[0] = CreateMsgQueue("Test", ref options);
            // Setting every bit in the mask asks for every kind of power notification to be
            // written into the queue.
            IntPtr hPower = RequestPowerNotifications(_handles[0], 0xFFFFFFFF);
            
            // The thread is created and started here, so the instance is already listening when
            // construction returns.
            t = new Thread(new ThreadStart(DoWork));
            this.Start();

        }
        public void Dispose()
        {
            // The flag makes repeated Dispose calls do nothing; the first call stops the thread
            // and blocks until it has exited.
            if (!_disposed)
            {
                _disposed = true;
                Stop();
            }
        }
        public void Start()
        {
            // Resets the quit event before the thread starts so that an earlier Stop cannot end
            // the loop at once.
            EventModify(_handles[1], EVENT_RESET);
            t.Start();

        }
        /// <summary>
        /// Stop
        /// </summary>
        public void Stop()
        {
            // done is set before the event so the thread sees it as soon as the wait returns.
            // WaitOne then blocks until DoWork signals _threadClosed, so Stop must not be called
            // from the worker thread itself.
            if (done)
                return;
            done = true;
            EventModify(_handles[1], EVENT_SET);
            this._threadClosed.WaitOne();
        }
        #endregion

        #region Private Methods

        private unsafe void DoWork()
        {
            // The buffer matches the queue's cbMaxMessage of 10000 bytes, so any single message
            // fits, and it is reused for every read.
            byte[] arr = new byte[10000];
            uint bytesRead = 0;
            uint flags = 0;
            uint waitObject = 0;



            Console.WriteLine("starting loop");

            try
            {
                // Each pass blocks with no timeout until either the queue has a message or the
                // quit event is signalled.
                while (!done)
                {

                    // The array is pinned so its address can be passed as the handle list.
                    fixed (IntPtr* p = this._handles)
                        waitObject = WaitForMultipleObjects(2, p, false, -1);

                    // Only index 0 means a queued notification; index 1, the quit event, falls
                    // through so that the loop checks done again.
                    if (waitObject == 0)
                    {
                        // Reads one queued notification into arr with an infinite timeout.
                        PowerNotifier.ReadMsgQueue(this._handles[0], arr, (uint)arr.Length, ref
                            bytesRead, -1, ref flags);

                        // The state flags are the 32-bit little-endian value at byte offset 4, the
                        // same place POWER_BROADCAST.Flags reads; for example, bytes 00 00 20 00
                        // there give 0x00200000, which is the POWER_STATE_SUSPEND case.
                        uint m = ConvertByteArray(arr, 4);
                        String state = null;

                        // The value is compared as a whole, so a word with several flag bits set
                        // matches none of the cases and is logged as unknown; only the on, off and
                        // suspend cases post a message to the catcher window.
                        switch (m)
                        {
                            case 0x10000000:
                                state = "Power On";
                                    // Posting hands the notification to the window's own thread,
                                    // where PowerEventCatcher.WndProc raises the event; if
                                    // EventCatcher is still unset, the Hwnd access throws and the
                                    // catch below ends the thread.
                                    Message message = new Message();
                                    message.HWnd = StaticPowerNotifier.EventCatcher.Hwnd;
                                    message.Msg = PowerEventCatcher.EASEL_POWER_ON;
                                    MessageWindow.PostMessage(ref message);
                                    break;
                            case 0x00400000:
                                    state = "Power Off";
                                    Message message2 = new Message();
                                    message2.HWnd = StaticPowerNotifier.EventCatcher.Hwnd;
                                    message2.Msg = PowerEventCatcher.EASEL_POWER_OFF;
                                    MessageWindow.PostMessage(ref message2);
                                    break;
                            case (uint)PowerState.POWER_STATE_CRITICAL:
                                state = "Power Critical";
                                break;
                            case (uint)PowerState.POWER_STATE_BOOT:
                                state = "Power Boot";
                                break;
                            case (uint)PowerState.POWER_STATE_IDLE:
                                state = "Power Idle";
                                break;
                            case (uint)PowerState.POWER_STATE_SUSPEND:
                                state = "Power Suspend";
                                    Message message3 = new Message();
                                    message3.HWnd = StaticPowerNotifier.EventCatcher.Hwnd;
                                    message3.Msg = PowerEventCatcher.EASEL_POWER_SUSPEND;
                                    MessageWindow.PostMessage(ref message3);

                                break;
                            case (uint)PowerState.POWER_STATE_RESET:
                                state = "Power Reset";
                                break;
                            // A zero flags word is ignored without logging.
                            case 0:
                                break;
                            default:
                                    state = "Unknown Flag: " + m;
                                    break;
                        }
                            if (state != null)
                            {
                                Tracer.VerboseDebug("PowerNotifier: " + state);
                            }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged only while the notifier is still running; once Stop has
                // set done, an exception is dropped without a trace.
                if (!done)
                    Tracer.VerboseDebug("PowerNotifier: Got exception: " + e.ToString());
            }
            // Runs after either the loop or the catch, so Stop's WaitOne returns in both cases.
            this._threadClosed.Set();
        }

        /// <summary>
        /// Used to convert a byte array to a uint as the MsgQueue we use is different
        /// from the example guidance found on MSDN.
        /// </summary>
        private uint ConvertByteArray(byte[] array, int offset)
        {
            // Builds the value little-endian from four bytes, each weighted by a power of 256 for
            // its position: array[offset] is the lowest byte and array[offset + 3] the highest, so
            // offset + 3 must lie inside the array.
            uint value = 0;

            value += (uint)array[offset];
            value += (uint)array[offset + 1] * 256;
            value += (uint)array[offset + 2] * 65536;
            value += (uint)array[offset + 3] * 16777216;

            return value;
        }
        #endregion
    }

    /// <summary>
    /// Hidden window that turns the private messages posted by PowerNotifier into events raised on
    /// the thread that owns this window.
    /// </summary>
    public class PowerEventCatcher : MessageWindow
    {
        public event EventHandler PowerOff;
        public event EventHandler PowerOn;
        public event EventHandler PowerSuspend;

        #region Fields
        /// <summary>
        /// Private message ids that PowerNotifier posts to this window's handle; both sides must
        /// use the same values.
        /// </summary>
        internal const int EASEL_POWER_ON = 0x901; //0x0901
        internal const int EASEL_POWER_OFF = 0x902; //0x0902
        internal const int EASEL_POWER_SUSPEND = 0x903; //0x0903
        #endregion // Fields
        /// <summary>
        /// A recognised message raises its event if it has subscribers and is then passed to the
        /// base handler as well; any other message goes straight to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case EASEL_POWER_ON:
                    if(PowerOn != null)
                        PowerOn(this,EventArgs.Empty); 
                    break;
                case EASEL_POWER_OFF:
                    if (PowerOff != null)
                        PowerOff(this, EventArgs.Empty);
                    break;
                case EASEL_POWER_SUSPEND:
                    if (PowerSuspend != null)
                        PowerSuspend(this, EventArgs.Empty); 
                    break;
            }
            base.WndProc(ref m);
        }
    }
    /// <summary>
    /// Class form of the queue options with int fields; its constructor fills in 20 messages of 100
    /// bytes with flags 0 and bReadAccess 0, and sets dwSize from the class's marshalled size.
    /// </summary>
    class MSGQUEUEOPTIONS
    {
        public int dwSize;
        public int dwFlags;
        public int dwMaxMessages;
        public int cbMaxMessage;
        public int bReadAccess;

        public MSGQUEUEOPTIONS()
        {
            dwSize = Marshal.SizeOf(typeof(MSGQUEUEOPTIONS));
            dwFlags = 0;
            dwMaxMessages = 20;
            cbMaxMessage = 100;
            bReadAccess = 0;
        }
    }

#region Enums
    [Flags]
    internal enum PowerEventType
    {
        PBT_TRANSITION = 0x0001,
        PBT_RESUME = 0x0002,
        PBT_POWERSTATUSCHANGE = 0x0004,
        PBT_POWERINFOCHANGE = 0x0008,
    }
    /// <summary>
    /// POWER_STATE_*
    /// </summary>
    [Flags]
    internal enum PowerState
    {
        /// <summary>
        /// Single-bit flag values; DoWork compares several of them against the flags word read from
        /// each notification.
        /// </summary>
        POWER_STATE_ON = 0x00010000,
        POWER_STATE_OFF = 0x00020000,
        POWER_STATE_CRITICAL = 0x00040000,
        POWER_STATE_BOOT = 0x00080000,
        POWER_STATE_IDLE = 0x00100000,
        POWER_STATE_SUSPEND = 0x00200000,
        POWER_STATE_RESET = 0x00800000,
    };
#endregion



    /// <summary>
    /// Wraps a raw notification buffer and reads fields at fixed offsets: the message type at 0,
    /// the state flags at 4, a length at 8, and that many bytes of system power state from 12, all
    /// read with BitConverter in the machine's byte order.
    /// </summary>
    class POWER_BROADCAST
    {
        private byte[] _pb;
        public POWER_BROADCAST(int size)
        {
            this._pb = new byte[size];
        }
        public byte[] Data
        {
            get
            {
                return this._pb;
            }
        }
        public PowerEventType Message
        {
            get
            {
                return (PowerEventType)BitConverter.ToInt32(this._pb, 0);
            }
        }
        public PowerState Flags
        {
            get
            {
                return (PowerState)BitConverter.ToInt32(this._pb, 4);
            }
        }
        public int Length
        {
            get
            {
                return BitConverter.ToInt32(this._pb, 8);
            }
        }
        public byte[] SystemPowerState
        {
            get
            {
                // A new array is made on every call; the buffer must hold at least 12 + Length
                // bytes, or BlockCopy throws.
                byte[] sps = new byte[this.Length];
                Buffer.BlockCopy(this._pb, 12, sps, 0, this.Length);
                return sps;
            }
        }
    }

}
