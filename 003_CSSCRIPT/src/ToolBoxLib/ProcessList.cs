/*
 * Wraps native device functions for managed callers: a process-list snapshot from a native toolbox
 * library, the System event log read as raw XML and parsed into records, CPU-load sampling through
 * a native callback, and a telnet client that drives a test monitor service. Nearly every native
 * call sits in its own catch for MissingMethodException, which prints to the console and keeps a
 * zero, empty or false default. ProcessListClass.Update asks native code to rebuild its list,
 * which Count and Item then query by index. In TuxClass, Connect makes sure the service runs,
 * opens TCP port 23 and starts a reader thread; the thread fills a shared text buffer and signals
 * an event on each prompt, and SendCMD and ExecuteTest wait on that event for their reply.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;

namespace ToolBoxLib
{

    /// <summary>
    /// Plain record of one process, filled by ProcessListClass.Item from the native per-index
    /// getters; values are stored exactly as those ints are returned.
    /// </summary>
    public class IProcess
    {
        public string Name;
        public int    Pid;
        public int    ThreadCount;
        public int    BaseAddress;
        public int    HeapSize;
        public int    VirtualMemory;
        public int    VirtualMemoryCommitted;
        public int    VirtualMemoryReserved;
    }

    /// <summary>
    /// One event-log entry; Update copies each field from an attribute of an "evt" element, and
    /// XmlReader.GetAttribute leaves null for any attribute that is absent.
    /// </summary>
    public class EventData
    {
        public string Type;
        public string Date;
        public string Time;
        public string Category;
        public string MsgID;
        public string Message;
    }

    /// <summary>
    /// Running two-sum checksum over any number of Add calls, both sums kept modulo 255; Add({1,2})
    /// gives CheckSum1 1 then 3, CheckSum2 1 then 4, so Value is (4&lt;&lt;8)|3 = 1027.
    /// </summary>
    public class CheckSum
    {
        ushort CheckSum1;
        ushort CheckSum2;
        uint Counter;
        public void Add(byte[] buffer)
        {
	        for (int i = 0; i < buffer.Length; i++)
	        {
		        // Each sum stays below 255 after the modulo, so the addition never exceeds 509 and
		        // the ushort cast never truncates.
		        CheckSum1 = (ushort)((CheckSum1 + buffer[i]) % 255); 
		        CheckSum2 = (ushort)((CheckSum2 + CheckSum1) % 255);
	        }
	        // Total bytes over all Add calls; wraps silently past uint.MaxValue.
	        Counter += (uint)buffer.Length;
        }
        /// <summary>
        /// Private, so outside code cannot read it; the setter discards its value.
        /// </summary>
        uint Count
        {
	        get {
				return Counter;
            }
	        set {
            }
        }
        /// <summary>
        /// CheckSum2 goes into the high byte and CheckSum1 into the low byte; both are below 255,
        /// so the halves never overlap. The setter discards its value.
        /// </summary>
        public ushort Value
        {
	        get {
				return (ushort)((CheckSum2 << 8) | CheckSum1);
            }
	        set {
            }
        }
    }

    /// <summary>
    /// Reads and clears the System event log and writes events into it through the coredll exports
    /// below; Update fills EventsList, and EventCount and getItem read from it.
    /// </summary>
    public class EventLogClass
    {
        /// <summary>
        /// A zero handle from these open and register functions is how every caller in this class
        /// detects failure.
        /// </summary>
        [DllImport("coredll.dll", SetLastError=true)]
        static extern UIntPtr RegisterEventSourceW(
            string sServer,           // Name of the server
            string sSource            // Source name of the event
            );
        [DllImport("coredll.dll", SetLastError=true)]
        static extern int  DeregisterEventSource(
            UIntPtr handle            // Handle to the source opened
            );
        [DllImport("coredll.dll", SetLastError=true)]
        static extern UIntPtr OpenEventLogW(
            string sServer,           // Name of the server
            string sSource            // Source name of the event
            );
        [DllImport("coredll.dll", SetLastError=true)]
        static extern int CloseEventLog(
            UIntPtr handle            // Handle to the source opened
            );
        [DllImport("coredll.dll", SetLastError=true)]
        static extern int LockEventLog(
            UIntPtr handle            // Handle to the source opened
            );
        [DllImport("coredll.dll", SetLastError=true)]
        static extern int UnLockEventLog(
            UIntPtr handle            // Handle to the source opened
            );
        /// <summary>
        /// Fills bdata with at most size bytes and reports the count written through r; Update
        /// stops reading when the return value or r is zero.
        /// </summary>
        [DllImport("coredll.dll", SetLastError=true)]
        static extern int ReadEventLogRaw(
            UIntPtr handle,           // Handle to the source opened
            [Out] byte[] bdata,       // Output buffer
            uint size,                // Size of output buffer
            ref long r                // Returned size of data in the buffer
            );
        [DllImport("coredll.dll", SetLastError=true)]
        static extern int ClearEventLogW(
            UIntPtr handle,           // Handle of the open event log  
            string sBackup            // Name of the backup file for the log or NULL
            );
        [DllImport("coredll.dll", SetLastError=true)]
        static extern bool ReportEventW(
            UIntPtr handle,           // Handle to the source opened
            ushort type,              // Type of event
            ushort category,          // Category of event
            uint eventID,             // Event identifier
            IntPtr pSID,              // Security identifier filled in by caller
            ushort numStrings,        // Number of strings to add
            uint dataSize,            // Size of memory in buffer arg
            string[] lpStrings,       // Array of strings to add to message
            IntPtr pdata              // Address of the memory to add
            );
        /// <summary>
        /// All raw chunks from the last Update, joined and decoded as ASCII.
        /// </summary>
        string sData;
        /// <summary>
        /// Replaced by a new list on every Update, so EventData objects returned earlier remain
        /// usable but are no longer in the list.
        /// </summary>
        List<EventData> EventsList;

        public EventLogClass()
        {
            EventsList  = new List<EventData>(); 
        }

        /// <summary>
        /// Reflects only the last Update and is zero until Update has run; the setter discards its
        /// value.
        /// </summary>
        public int EventCount
        {
	        get {
				return EventsList.Count;
            }
	        set {
            }
        }

        /// <summary>
        /// Indexes straight into the list, so an index outside 0..EventCount-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public EventData getItem(int index)
        {
	        return EventsList[index];
        }


        /// <summary>
        /// Opens the System log, clears it without a backup file and closes the handle; nothing
        /// happens when the open throws or returns zero.
        /// </summary>
        public void Clear()
        {
            UIntPtr hEventLog = (UIntPtr)0;
            try {
                hEventLog =  OpenEventLogW(null, "System");
            } catch (MissingMethodException ex) {
                Console.WriteLine("Unable to call the OpenEventLogW method: {0}",ex.Message);
            }
            if (hEventLog != (UIntPtr)0) {
                try {
                    ClearEventLogW(hEventLog, null);
                } catch (MissingMethodException ex) {
                    Console.WriteLine("Unable to call the ClearEventLogW method: {0}",ex.Message);
                }
                try {
                    CloseEventLog(hEventLog);
                } catch (MissingMethodException ex) {
                    Console.WriteLine("Unable to call the CloseEventLog method: {0}",ex.Message);
                }
            }
        }

        /// <summary>
        /// Opens the System log, locks it, reads all raw data in chunks, parses the text as XML
        /// into EventsList, then unlocks (only if the lock succeeded) and closes.
        /// </summary>
        public void Update()
        {
            int iRes = 0;
            UIntPtr hEventLog = (UIntPtr)0;
            try {
                hEventLog =  OpenEventLogW(null, "System");
            } catch (MissingMethodException ex) {
                Console.WriteLine("Unable to call the OpenEventLogW method: {0}",ex.Message);
            }
            // ASCII decoding turns every byte above 0x7F into '?', so non-ASCII message text
            // reaches the parser already altered.
            System.Text.ASCIIEncoding  ByteConverter = new System.Text.ASCIIEncoding();
            // Buffer and list are reset before the handle check, so a failed open leaves
            // EventCount at zero and does not keep the old records.
            sData = "";
            EventsList  = new List<EventData>(); 

            if (hEventLog != (UIntPtr)0) {
                try {
                    // The result is kept because UnLockEventLog is called later only when this
                    // returned 1.
                    iRes = LockEventLog(hEventLog);
                } catch (MissingMethodException ex) {
                    Console.WriteLine("Unable to call the LockEventLog method: {0}",ex.Message);
                }
                // The catch below swallows any exception from reading or parsing, including
                // malformed XML; records added before the failure stay in the list, and unlock and
                // close still run.
                try
                {
                    byte[] bdata;
                    long lr;
                    int iRead;
                    // If the native side returns 1024, 1024 and 452 bytes and then reports zero,
                    // the loop ends with 2500 characters in sData.
                    for (;;) 
                    {
                        // A fresh buffer and a zeroed lr on every pass mean a read that throws
                        // leaves lr at 0 and ends the loop.
                        bdata = new byte [1024];
                        lr = 0;
                        iRead=0;
                        try {
                            iRead=ReadEventLogRaw(hEventLog, bdata, 1024, ref lr);
                        } catch (MissingMethodException ex) {
                            Console.WriteLine("Unable to call the ReadEventLogRaw method: {0}",ex.Message);
                        }
                        if ((iRead == 0) || (lr == 0)) {
                            break;
                        } 
                        // Only the first lr bytes of the chunk are decoded; the rest of the
                        // 1024-byte buffer is ignored.
                        sData+= ByteConverter.GetString(bdata,0,(int)lr);
                    }
                    if (sData.Length > 0)
                    {
                        // Read data from Stream
                        System.Xml.XmlTextReader textReader = new System.Xml.XmlTextReader(new System.IO.StringReader(sData));
                        // With no resolver, no external DTDs or entities are fetched while
                        // parsing.
                        textReader.XmlResolver = null;

                        // Parse the data.
                        while (textReader.Read()) 
                        {
                            // Check for elements.
                            if (textReader.NodeType == System.Xml.XmlNodeType.Element) 
                            {
                                // Only elements named "evt" become records, at any depth; every
                                // other element is passed over.
                                if (textReader.Name == "evt") 
                                 {
                                     EventData oData = new EventData();
                                     oData.Type=textReader.GetAttribute("type");
                                     oData.Date=textReader.GetAttribute("d");
                                     oData.Time=textReader.GetAttribute("t");
                                     oData.Category=textReader.GetAttribute("c");
                                     oData.MsgID=textReader.GetAttribute("id");
                                     oData.Message=textReader.GetAttribute("msg");
                                     EventsList.Add(oData);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // The two checks are separate so a valid handle is always closed, even when the lock
            // failed and no unlock is due.
            if (((UIntPtr)0) != hEventLog) {
                if (1 == iRes) {
                    try {
                        UnLockEventLog(hEventLog);
                    } catch (MissingMethodException ex) {
                        Console.WriteLine("Unable to call the UnLockEventLog method: {0}",ex.Message);
                    }
                }
            }
            if (((UIntPtr)0) != hEventLog) {
                try {
                    CloseEventLog(hEventLog);
                } catch (MissingMethodException ex) {
                    Console.WriteLine("Unable to call the CloseEventLog method: {0}",ex.Message);
                }

            }
        }

        /// <summary>
        /// Registers an event source for the System log, writes one event and deregisters it
        /// again. ReportEventW is called even when the registration returned a zero handle; the
        /// result is then whatever the native call reports.
        /// </summary>
        public bool ReportEvent(
            ushort type,              // Type of event
            ushort category,          // Category of event
            uint eventID,             // Event identifier
            IntPtr pSID,              // Security identifier filled in by caller
            ushort numStrings,        // Number of strings to add
            uint dataSize,            // Size of memory in buffer arg
            string[] lpStrings,       // Array of strings to add to message
            IntPtr pdata              // Address of the memory to add
            )
        {
            // Stays false when ReportEventW throws, so a missing export reads as a failed report.
            bool bRes = false;
            UIntPtr hEventLog = (UIntPtr)0;
            try {
                hEventLog =  RegisterEventSourceW(null, "System");
            } catch (MissingMethodException ex) {
                Console.WriteLine("Unable to call the RegisterEventSourceW method: {0}",ex.Message);
            }
            try {
                bRes = ReportEventW(hEventLog, type, category, eventID, pSID, numStrings, dataSize, lpStrings, pdata);
            } catch (MissingMethodException ex) {
                Console.WriteLine("Unable to call the ReportEventW method: {0}",ex.Message);
            }
            // The source is deregistered only when registration returned a non-zero handle.
            if (((UIntPtr)0) != hEventLog) {
                try {
                    DeregisterEventSource(hEventLog);
                } catch (MissingMethodException ex) {
                    Console.WriteLine("Unable to call the DeregisterEventSource method: {0}",ex.Message);
                }
            }
            return bRes;
        }
    }


    /// <summary>
    /// Relays CPU-load samples from native code to subscribers of Measurement; Start hands native
    /// code the subscriber list as it is at that moment.
    /// </summary>
    public class CpuLoadClass
    {
        [DllImport("PVToolbox.Dll")]
        private static extern int CpuLoadStart();
        [DllImport("PVToolbox.Dll")]
        private static extern int CpuLoadStop();
        [DllImport("PVToolbox.Dll")]
        private static extern int SetCpuLoadCallback(cpuLoad_MeasurementDelegate del);
        /// <summary>
        /// Native code calls this with an int load value for each measurement.
        /// </summary>
        public delegate void cpuLoad_MeasurementDelegate(int cpuLoad);
        /// <summary>
        /// The combined handlers from Measurement; null while nobody has subscribed.
        /// </summary>
        private cpuLoad_MeasurementDelegate this_cpuLoad_MeasurementDelegate;
        /// <summary>
        /// The delegate last passed to native code; holding it keeps it reachable while native code
        /// may still call it, also after handlers are added or removed.
        /// </summary>
        private cpuLoad_MeasurementDelegate nativeCallback;
        /// <summary>
        /// The accessors change only the managed field, so handlers added or removed after Start
        /// reach native code only when Start is called again.
        /// </summary>
        public event cpuLoad_MeasurementDelegate Measurement
        {
            add { this_cpuLoad_MeasurementDelegate +=  value; } 
            remove { this_cpuLoad_MeasurementDelegate -=  value; }
        }
        public void Start()
        {
            try {
                // The current combination is stored before registration; with no subscribers both
                // fields are null and null is passed to native code.
                nativeCallback = this_cpuLoad_MeasurementDelegate;
                SetCpuLoadCallback(nativeCallback);
            } catch (MissingMethodException ex) {
                Console.WriteLine("Unable to call the SetCpuLoadCallback method: {0}",ex.Message);
            }
            try {
                CpuLoadStart();
            } catch (MissingMethodException ex) {
                Console.WriteLine("Unable to call the CpuLoadStart method: {0}",ex.Message);
            }
        }
        /// <summary>
        /// Stops sampling but leaves nativeCallback set, so the last registered delegate stays
        /// referenced.
        /// </summary>
        public void Stop()
        {
            try {
                CpuLoadStop();
            } catch (MissingMethodException ex) {
                Console.WriteLine("Unable to call the CpuLoadStop method: {0}",ex.Message);
            }
        }
    }

    /// <summary>
    /// Reads a process list kept by the native toolbox library: Update rebuilds it, Count gives its
    /// size and Item copies one entry into an IProcess.
    /// </summary>
    public class ProcessListClass
    {
        //Win32 Process API
        [DllImport("PVToolbox.Dll")]
        private static extern int GetCount();
        [DllImport("PVToolbox.Dll")]
        private static extern int UpdateProcessList();
        [DllImport("PVToolbox.Dll")]
        private static extern int GetProcessName(int n, StringBuilder s);
        [DllImport("PVToolbox.Dll")]
        private static extern int GetProcessID(int n);
        [DllImport("PVToolbox.Dll")]
        private static extern int GetProcessThreadCount(int n);
        [DllImport("PVToolbox.Dll")]
        private static extern int GetProcessBaseAddress(int n);
        [DllImport("PVToolbox.Dll")]
        private static extern int GetProcessHeapSize(int n);
        [DllImport("PVToolbox.Dll")]
        private static extern int GetProcessVirtualMemory(int n);
        [DllImport("PVToolbox.Dll")]
        private static extern int GetProcessVirtualMemoryCommitted(int n);
        [DllImport("PVToolbox.Dll")]
        private static extern int GetProcessVirtualMemoryReserved(int n);

        public String sCommandLine;

        /// <summary>
        /// Empty private subclass; Item creates one and hands it out as IProcess.
        /// </summary>
        class CMyprocess: IProcess 
        {
        }

        /// <summary>
        /// Calls native code on every read and returns 0 when the export is missing; the setter
        /// discards its value.
        /// </summary>
        public int Count {
            get {
                int nCount=0;
                try {
                    nCount = GetCount();
                } catch (MissingMethodException ex) {
                    Console.WriteLine("Unable to call the GetCount method: {0}",ex.Message);
                }
                return nCount;
            }
            set {
            }
        }

        public void Update()
        {
            try {
                UpdateProcessList();
            } catch (MissingMethodException ex) {
                Console.WriteLine("Unable to call the UpdateProcessList method: {0}",ex.Message);
            }
        }

        /// <summary>
        /// Passes i straight to every native getter; no range check is done here against Count.
        /// </summary>
        public IProcess Item(int i)
        {
            CMyprocess p = new CMyprocess();
            // 256 characters of capacity for the native name copy; if the call throws, the name
            // stays an empty string.
            StringBuilder val = new StringBuilder(256);

            try {
                GetProcessName(i, val);
            } catch (MissingMethodException ex) {
                Console.WriteLine("Unable to call the GetProcessName method: {0}",ex.Message);
            }
            p.Name = val.ToString();
            // These getters share one try, so if one export is missing, that field and all fields
            // after it stay 0 while the earlier ones keep their values.
            try {
                p.Pid = GetProcessID(i);
                p.ThreadCount = GetProcessThreadCount(i);
                p.BaseAddress = GetProcessBaseAddress(i);
                p.HeapSize = GetProcessHeapSize(i);
                p.VirtualMemory = GetProcessVirtualMemory(i);
                p.VirtualMemoryCommitted = GetProcessVirtualMemoryCommitted(i);
                p.VirtualMemoryReserved = GetProcessVirtualMemoryReserved(i);
            } catch (MissingMethodException ex) {
                Console.WriteLine("Unable to call the GetProcessXXX method: {0}",ex.Message);
            }
            IProcess ret = p;
            return ret;
        }
    }

    /// <summary>
    /// Telnet client for the TestMon service: it starts or checks the service through coredll and
    /// the registry, connects over TCP, and runs commands that wait for the "TestMon&gt;" prompt.
    /// </summary>
    public class TuxClass
    {
        [System.Runtime.InteropServices.DllImport("coredll.dll", CharSet = CharSet.Auto)]
        public static extern void OutputDebugString(string message);
        [DllImport("coredll", EntryPoint = "ActivateService")]
        private static extern int ActivateService(string lpszDevKey, int dwClientInfo);
        [DllImport("coredll", EntryPoint = "GetServiceHandle")]
        private static extern int GetServiceHandle(string szPrefix, int szDllName, int pdwDllBuf);
        [DllImport("coredll", EntryPoint = "DeregisterService")]
        private static extern bool DeregisterService(int hDevice);
        
        // Mode flags
        private const int DEFAULT_RESPONSE_TIMEOUT = 5000;
        /// <summary>
        /// FLAG_UNSET and FLAG_SET are the command codes WriteTestMonFlags accepts and the results
        /// TestMonFlagsStatus returns; DEVFLAGS_NOLOAD is the bit with value 4 in the registry
        /// Flags value.
        /// </summary>
        private const int FLAG_UNSET = 0;
        private const int FLAG_SET = 1;
        private const int DEVFLAGS_NOLOAD = 4;

        /// <summary>
        /// Reader thread, created anew on each successful Connect.
        /// </summary>
        private Thread thread;
        private System.Net.Sockets.Socket socket;
        /// <summary>
        /// Set by AppendText when the prompt arrives and waited on by GetResponse; being
        /// auto-reset, each Set releases one wait.
        /// </summary>
        private System.Threading.AutoResetEvent autoResetEvent;
        /// <summary>
        /// Written by the reader thread and read and cleared by GetResponse on the caller's thread.
        /// </summary>
        private string sRecvData;
        private string sCwd;
        private string sLogDebug;
        private string sLogLevel;
        private string sLogMode;
        private int nDefaultResponseTimeout;

        /// <summary>
        /// These defaults are sent as "set" commands on every Connect; the socket is created once
        /// here and is never recreated.
        /// </summary>
        public TuxClass()
        {
            sCwd = "\\usb storage";
            sLogDebug = "0";
            sLogLevel = "61439";
            sLogMode = "1";
            nDefaultResponseTimeout = DEFAULT_RESPONSE_TIMEOUT;

            autoResetEvent = new System.Threading.AutoResetEvent(false);
            socket = new System.Net.Sockets.Socket(
                System.Net.Sockets.AddressFamily.InterNetwork, 
                System.Net.Sockets.SocketType.Stream, 
                System.Net.Sockets.ProtocolType.Tcp
            );
        }

        delegate void AppendBSDelegate();
        /// <summary>
        /// Drops the last received character; does nothing when the buffer is empty.
        /// </summary>
        private void AppendBS()
        {
            if (sRecvData.Length > 0)
                sRecvData = sRecvData.Remove(sRecvData.Length-1, 1);
        }

        delegate void AppendTextDelegate(string sText, bool fScroll);
        /// <summary>
        /// Appends received text and signals a waiting caller when the whole buffer ends with CR LF
        /// followed by "TestMon&gt;".
        /// </summary>
        private void AppendText(string sText, bool fScroll)
        {
            sRecvData += sText;
            // The check runs on the whole buffer, so a prompt split across two received chunks is
            // still detected.
            if(sRecvData.EndsWith("\r\nTestMon>"))
            {
                // allow blocked thread to continue
                autoResetEvent.Set();
            }
        }

        /// <summary>
        /// Encodes as ASCII, so any non-ASCII character is sent as '?'; returns false when not
        /// connected or when fewer bytes were sent than encoded.
        /// </summary>
        private bool Send(char[] chr)
        {
            bool fRet = false;

            if(socket.Connected)
            {
                byte[] data = System.Text.Encoding.ASCII.GetBytes(chr);
                
                int iSentBytes = socket.Send(data, data.Length, System.Net.Sockets.SocketFlags.None);
                if(iSentBytes == data.Length)
                    fRet = true;
            }

            return fRet;
        }

        /// <summary>
        /// Takes only bytes already waiting on the socket and returns "" when there are none, so
        /// the reader loop never blocks here.
        /// </summary>
        private string Receive()
        {
            byte[] data;
            string text = "";
           
            int iLengthBytes = socket.Available;
            if(iLengthBytes > 0)
            {
                data = new byte[iLengthBytes];
                socket.Receive(data);     // sets data length
                text = System.Text.Encoding.GetEncoding("utf-8").GetString(data, 0, iLengthBytes);
            }

            return text;
        }

        /// <summary>
        /// Polls the socket about every 100 ms while it is connected, passing text to AppendBS or
        /// AppendText; any exception is swallowed and the loop carries on.
        /// </summary>
        private void TelnetThread()
        {
            while (socket.Connected)
            {
                try
                {
                    string strRead = Receive();

                    // remove any null that may have been added
                    strRead = strRead.Replace("\0", "");

                    //process all of the telnet text read from the device
                    if (strRead.Length > 0)
                    {
                        // Only a read that is exactly one backspace deletes a character; a
                        // backspace inside longer text is appended unchanged.
                        if(strRead == "\b")
                        {
                            // handle backspaces appropriately
                            AppendBS();
                        }
                        else
                        {
                            int iRead;
                            // Splits the text into 80-character slices: 200 characters go in as
                            // 80, 80 and 40.
                            for(int iBuff=0; iBuff < strRead.Length; iBuff += 80)
                            {
                                iRead = 80;
                                if(iBuff+80 > strRead.Length)
                                {
                                    iRead = strRead.Length - iBuff;
                                }

                                AppendText(strRead.Substring(iBuff, iRead), true);
                            }
                        }
                    }


                    Thread.Sleep(100);
                }
                catch(Exception)
                {
                }
            }
        }

        /// <summary>
        /// Shuts down both directions and closes; Connected then turns false, which ends the reader
        /// loop.
        /// </summary>
        public void Disconnect()
        {
            if (socket.Connected)
            {
               // Perform disconnect
                socket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                // Closed, so the telnet thread, which never reads the end of the stream, sees it.
                socket.Close();
            }
        }

        public bool Connect()
        {
            return Connect("localhost");
        }
        /// <summary>
        /// Starts TestMon if it is not active, resolves the host, connects to port 23, starts the
        /// reader thread and sends the four stored settings.
        /// </summary>
        public bool Connect(string sConnectionString)
        {
            System.Net.IPAddress ipLocalAddress;
            int nPort = 23; // default telnet port

            sRecvData = "";
            // Fails only when the service is not active and starting it also fails.
            if(!TestMonActive() && !StartTestMon())
            {
                return false;
            }
           
            System.Net.IPEndPoint ipep;
            try
            {
                System.Net.IPHostEntry ipHostEntry = System.Net.Dns.GetHostEntry(sConnectionString);

                // Uses the first resolved address; parsing is tried only when DNS returns an empty
                // list, and a resolve that throws returns false.
                if(ipHostEntry.AddressList.Length > 0)
                    ipLocalAddress = ipHostEntry.AddressList[0];
                else
                    ipLocalAddress = System.Net.IPAddress.Parse(sConnectionString);

                ipep = new System.Net.IPEndPoint(ipLocalAddress, nPort);
            }
            catch(Exception)
            {
                return false;
            }

            try
            {
                socket.Connect(ipep);
            }
            catch(Exception)
            {
                return false;
            }

            // The four replies are not checked, so Connect returns true even if every setting
            // timed out.
            if(socket.Connected)
            {
                thread = new Thread(new System.Threading.ThreadStart(this.TelnetThread));
                thread.Start();
                
                // set default members
                SendCMD("set cwd ("+sCwd+")");
                SendCMD("set logdebug "+sLogDebug);
                SendCMD("set loglevel "+sLogLevel);
                SendCMD("set logmode "+sLogMode);
            }

            return true;
        }

        /// <summary>
        /// On timeout it returns "" and leaves sRecvData as it is, so text that arrives late
        /// becomes the start of the next response.
        /// </summary>
        private string GetResponse(int nWait)
        {
            string sText="";
            if(autoResetEvent.WaitOne(nWait, false) == false)
            {
                // empty string returned
                return sText;
            }

            // return received data up until the WaitOne call was responded to
            sText = sRecvData;

            // clear the response buffer
            sRecvData = "";

            return sText;
        }

        /// <summary>
        /// Appends a carriage return, sends the command and waits for the prompt; returns false on
        /// a failed send or an empty or timed-out reply, and discards the reply text.
        /// </summary>
        public bool SendCMD(string sCmdText)
        {
            sCmdText += '\r';
            bool fRet = Send(sCmdText.ToCharArray());
            if(!(fRet))
                return fRet;

            string sResponse = GetResponse(nDefaultResponseTimeout);
            if(sResponse.Length<1)
                return false;

            return true;
        }

        /// <summary>
        /// Like SendCMD but with its own wait, and it passes the reply back through sResults.
        /// </summary>
        private bool SendTUX(string sCmdText, ref string sResults, int nWait)
        {
            sCmdText += '\r';
            bool fRet = Send(sCmdText.ToCharArray());
            if(!(fRet))
                return fRet;

            sResults = GetResponse(nWait);
            if(sResults.Length<1)
                return false;

            return true;
        }

        /// <summary>
        /// These setters only store values; the new settings are sent on the next Connect.
        /// </summary>
        public bool SetCWD(string sCmdText)
        {
            sCwd = sCmdText;
            return true;
        }

        public bool SetLogDebug(ushort siLogDebug)
        {
            sLogDebug = siLogDebug.ToString();
            return true;
        }

        public bool SetLogLevel(ushort siLogLevel)
        {
            sLogLevel = siLogLevel.ToString();
            return true;
        }

        public bool SetLogMode(short siLogMode)
        {
            sLogMode = siLogMode.ToString();
            return true;
        }

        /// <summary>
        /// Applies at once to SendCMD and to the ExecuteTest overload without nWait.
        /// </summary>
        public bool SetResponseTimeout(int nTimeout)
        {
            nDefaultResponseTimeout = nTimeout;
            return true;
        }

        public bool Reset()
        {
            return SendCMD("reset");
        }

        public string ExecuteTest(string sDllName, int nTestNumber, string sParams, out bool fPassed, System.Text.StringBuilder sComments)
        {
            return ExecuteTest(sDllName, nTestNumber, sParams, out fPassed, sComments, nDefaultResponseTimeout);
        }

        /// <summary>
        /// Sends "tux &lt;dll&gt; &lt;number&gt; &lt;params&gt;"; for the reply
        /// "echo\r\nid;P;text:0\r\n\r\nTestMon&gt;", "echo\r\n" goes to sComments, the line
        /// "id;P;text:0\r" is cut at the last colon and split into id, P and text, so fPassed is
        /// true and "text" is returned.
        /// </summary>
        public string ExecuteTest(string sDllName, int nTestNumber, string sParams, out bool fPassed, System.Text.StringBuilder sComments, int nWait)
        {
            fPassed=false;
            string sResults="";
            string sExecText="tux ";

            sExecText += sDllName;
            sExecText += " ";
            sExecText += nTestNumber;
            sExecText += " ";
            sExecText += sParams;

            // When the send fails or times out, sResults stays or becomes "" and that is returned
            // with fPassed false.
            if(SendTUX(sExecText, ref sResults, nWait))
            {

                string[] sPass;
                int i;

                string[] returnResults;
                sPass = sResults.Split('\n');
                // With three lines or fewer the whole reply is parsed; with more, every line
                // before the last three goes to sComments.
                if(sPass.Length > 3)
                {
                    // we got an odd return - cwd issue
                    for(i=0; i<(sPass.Length - 3); i++)
                    {
                        sComments.Append(sPass[i] + "\n");
                    }

                    // take the third line from the bottom
                    sResults = sPass[sPass.Length-3];
                }

                // now we need to take the last set from the end 
                int lIndex;
                lIndex = sResults.LastIndexOf(':');
                // A colon at index 0 counts as no colon; then, or when there are not exactly three
                // fields, the text is returned unparsed with fPassed false.
                if(lIndex > 0)
                {
                    sResults = sResults.Substring(0, lIndex);

                     // split and return args
                    returnResults = sResults.Split(';');

                    if(3 == returnResults.Length)
                    {
                        fPassed = (returnResults[1] == "P");
                        sResults = returnResults[2];
                    }
                }
 
            }

            return sResults;

        }

        // Startup & monitoring methods
        public bool StartTestMon()
        {
            // The no-load bit is cleared before activation and stays cleared even if activation
            // fails.
            WriteTestMonFlags(FLAG_UNSET);
            return StartService("TestMon");
        }

        public bool StopTestMon()
        {
            // Sets the no-load bit, then deregisters the running instance by its "TST0:" prefix.
            WriteTestMonFlags(FLAG_SET);
            return StopService("TST0:");
        }

        public bool TestMonActive()
        {
            // A handle of -1 is treated as the service not running.
            return (-1 == GetServiceHandle("TST0:", 0, 0)) ? false : true;
        }

        public bool TestMonEnabled()
        {
            // Returns true when the no-load bit is clear, as StartTestMon leaves it.
            // TestMonFlagsStatus maps a set bit to FLAG_SET, as WriteTestMonFlags writes it.
            return (TestMonFlagsStatus() == FLAG_UNSET) ? true : false;
        }

        private int TestMonFlagsStatus()
        {
            // Reads Flags under HKLM\Services\TestMon; a missing Flags value converts to 0 and
            // gives FLAG_UNSET, while a missing key makes OpenSubKey return null and the next call
            // throw to the caller.
            int iRegStatus = FLAG_SET;

            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
            key = key.OpenSubKey(@"Services", true);
            key = key.OpenSubKey(@"TestMon", true);
            int nFlags = Convert.ToInt32(key.GetValue("Flags"));

            nFlags &= DEVFLAGS_NOLOAD; // retrieve current flags setting
            // Flags 0x14 masked with 4 gives 4, so the result is FLAG_SET; 0x10 gives 0 and
            // FLAG_UNSET.
            if(DEVFLAGS_NOLOAD == nFlags)
            {
                iRegStatus = FLAG_SET;
            }
            else
            {
                iRegStatus = FLAG_UNSET;
            }
            key.Close();

            return iRegStatus;
        }

        /// <summary>
        /// 0 clears the no-load bit and 1 sets it; any other value writes Flags back unchanged.
        /// Flags 0x16 with 0 becomes 0x12. Always returns true.
        /// </summary>
        private bool WriteTestMonFlags(int iCmd)
        {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
            key = key.OpenSubKey(@"Services", true);
            key = key.OpenSubKey(@"TestMon", true);
            int nFlags = Convert.ToInt32(key.GetValue("Flags"));

            if(iCmd == 0)   // clear
                nFlags &= ~DEVFLAGS_NOLOAD; // clear flag value
            else if(iCmd == 1)  // set
                nFlags |= DEVFLAGS_NOLOAD; // set flag value

            // Stored as a DWORD whatever type it was read as.
            key.SetValue("Flags", nFlags, Microsoft.Win32.RegistryValueKind.DWord);

            key.Close();
            return true;
        }

        public bool StartService(string service)
        {
            bool fReturn = false;

            // A result of -1 is taken as failure; any other value counts as success.
            int hModule = ActivateService(service, 0);
            if(-1 != hModule)
                fReturn = true;
            return fReturn;
        }

        public bool StopService(string prefix)
        {
           // The bus must be deregisterd rather than the DLL being unloaded
            bool fRet=false;
            // Looks up the running instance by prefix and deregisters it; returns false when the
            // lookup gives -1.
            int hDriverAccess = GetServiceHandle(prefix, 0, 0);

            if(-1 != hDriverAccess)
                fRet = DeregisterService(hDriverAccess);
            return fRet;
        }

        public void DebugWrite(string s)
        {
            // Sends the text to the attached debugger's output.
            OutputDebugString(s);
        }

    } // class TuxClass
} // namespace ToolBoxLib
