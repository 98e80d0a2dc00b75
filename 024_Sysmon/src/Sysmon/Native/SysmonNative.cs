/*
 * Runs as a helper process that connects to a UWP app service, registers itself, and answers
 * commands sent over that connection by dispatching them to lazily built handler objects. Given
 * any arguments, it instead runs one command (writing a startup app id to the registry, or killing
 * its other copies) and exits. Otherwise it holds a named mutex to stay single-instance and may
 * attach a listener that forwards Trace output to a LoggingChannel. Main then loops: ConnectThread
 * opens and registers the connection in the background and sets connectedEvent, ServiceClosed sets
 * disconnectedEvent, and Main reconnects until exitEvent is set. These three events and the static
 * connection are the state shared between Main, the connect thread and the event handlers.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.AppService;
using Windows.Foundation.Collections;
using Windows.Foundation.Diagnostics;
using ValueSetExtensions;
using System.Diagnostics;

namespace Sysmon.Native
{
    internal partial class SysmonNative
    {
        /// <summary>
        /// Each of these four properties reads a Lazy field, so a handler object is built on the
        /// first request that needs it; Lazy's default mode is thread-safe, so requests arriving at
        /// the same time share one instance.
        /// </summary>
        private static IEventLogAccess EventLogInstance
        {
            get
            {
                return eventLogAccess.Value;
            }
        }

        private static IPcdAccess PcdAccessInstance
        {
            get
            {
                return pcdAccess.Value;
            }
        }

        private static IPlatformInfo PlatformInfoInstance
        {
            get
            {
                return platformInfo.Value;
            }
        }

        private static ISmbiosAccess SmbiosAccessInstance
        {
            get
            {
                return smbiosAccess.Value;
            }
        }
        // Don't allow more than one instance of "Sysmon.Native.exe" to run.
        static Mutex singleInstanceMutex = new Mutex(true, "Sysmon.Native.{B83CBDAB-19DE-4E51-81A0-985446D1C14B}");
        /// <summary>
        /// Replaced on every attempt in ConnectThread, which calls DisposeConnection before
        /// CreateConnection.
        /// </summary>
        static AppServiceConnection connection = null; // We create it when we need it.

        private static LoggingChannel sysmonLoggingChannel;
        /// <summary>
        /// Added to Trace.Listeners only when the monitor's trace mutex exists; otherwise Trace
        /// output goes to the default listeners only.
        /// </summary>
        private static SysmonTraceListener traceLog;

        /// <summary>
        /// Both retry delays are waits on exitEvent, so a shutdown request cuts them short.
        /// </summary>
        private const int ConnectRetryDelayMs = 5000; // 5-second delay before retrying connection
        private const int RegisterRetryDelayMs = 2000; // 2-second delay before retrying registration
        /// <summary>
        /// Auto-reset: a Set stays pending until one wait consumes it, so a close that arrives
        /// before Main starts waiting is not lost, and it clears itself for the next round.
        /// </summary>
        private static AutoResetEvent connectedEvent;
        private static AutoResetEvent disconnectedEvent;
        /// <summary>
        /// Manual-reset: once set it stays set, so every later wait in Main and ConnectThread sees
        /// it.
        /// </summary>
        private static ManualResetEvent exitEvent;

        /// <summary>
        /// Enforced by CancellationTokenSource timers on OpenAsync and SendMessageAsync.
        /// </summary>
        const int OpenTimeoutMs = 3000;
        const int SendTimeoutMs = 3000;

        static int Main(string[] args)
        {
            Mutex traceListenerMutex = null;

            // Any argument selects command mode; the values are read under the names Command and
            // Parameters, and KillSysmonNative starts a child with Command=Stop.
            if (args.Length > 0)
            {
                Console.WriteLine("Running Sysmon.Navice in command line mode.");

                try
                {
                    var reader = new Utility.CommandLineParametersReader(args, false);
                    var command = reader.Get("Command", "");
                    var commandParms = reader.Get("Parameters", "");

                    Console.WriteLine("Executing Command=" + command + " Parameters=" + commandParms);

                    switch (command)
                    {
                        case "SetStartupUWPApp":
                            {
                                Console.WriteLine("Executing Command SetStartupUWPApp to [" + commandParms + "]...");

                                // Opened writable; if the key does not exist OpenSubKey returns
                                // null and the command writes nothing.
                                var regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"software\microsoft\windows nt\currentversion\winlogon\iotshellextension", true);

                                if (regKey != null)
                                {
                                    regKey.SetValue("AppId", commandParms, Microsoft.Win32.RegistryValueKind.String);
                                    regKey.Close();
                                }
                            }
                            break;

                        case "Stop":
                            {
                                var numKilled = 0;

                                Console.WriteLine("Executing Command [" + command + "]...");

                                // Matches by process name, so every other process with this
                                // executable's name is a target while the running one is skipped
                                // by Id.
                                var currentProcess = System.Diagnostics.Process.GetCurrentProcess();

                                Console.WriteLine(string.Format("Current process ID: {0}", currentProcess.Id));

                                var allProcess = System.Diagnostics.Process.GetProcesses();
                                Console.WriteLine(string.Format("Searching {0} processes for [{1}]...", allProcess.Length, currentProcess.ProcessName));

                                foreach (var proc in allProcess)
                                {
                                    if (proc.Id == currentProcess.Id)
                                    {
                                        Console.WriteLine(string.Format("Skipping the current running instance of Name: {0} ID: {1}", proc.ProcessName, proc.Id));
                                    } 
                                    else if (proc.ProcessName == currentProcess.ProcessName)
                                    {
                                        Console.WriteLine(string.Format("Killing process Named: {0} ID: {1}", proc.ProcessName, proc.Id));
                                        // If Kill throws, the loop stops at that process and the
                                        // catch below prints the message; later processes are not
                                        // visited.
                                        proc.Kill();
                                        numKilled++;
                                    }
                                    else
                                    {
                                        Console.WriteLine(string.Format("Skipping process Named: {0} ID: {1}", proc.ProcessName, proc.Id));
                                    }
                                }

                                Console.WriteLine(string.Format("DONE: Killed {0} instances of {1}", numKilled, currentProcess.ProcessName));
                            }
                            break;

                        default:
                            {
                                Console.WriteLine("SYNTAX ERROR: unknown command!");
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("EXCEPTION: " + ex.Message);
                }

                // Command mode returns 0 on every path, including unknown commands and exceptions.
                return 0;
            }

            // The mutex was created initially owned, so in the first process this zero-timeout
            // check succeeds at once; in a second copy the name already exists, ownership was not
            // granted, and the check fails, so it exits with 1.
            if (!singleInstanceMutex.WaitOne(TimeSpan.Zero, true))
            {
                return 1;
            }

            sysmonLoggingChannel = new LoggingChannel("SysmonNativeProvider", null, Guid.Parse("{54435116-93B7-4324-8BEC-A1BAC4E6FA66}"));

            traceLog = new SysmonTraceListener(sysmonLoggingChannel);

            // The monitor service creates this Mutex when it wants trace events.
            // If we find it (because it exists) we add our TraceListener to the Trace system.
            try
            {
                // Only whether the name exists matters; the opened mutex is never waited on.
                traceListenerMutex = Mutex.OpenExisting("Sysmon.Native.TraceListener.{B83CBDAB-19DE-4E51-81A0-985446D1C14B}");
                // Expecting 'System.Threading.WaitHandleCannotBeOpenedException' if mutex doesn't exist.
            }
            catch { }

            if (traceListenerMutex != null)
            {
                Trace.Listeners.Add(traceLog);
                var releaseMutexToGeneratTraceEvents = new Mutex(false, "Sysmon.Native.TraceListener.{B83CBDAB-19DE-4E51-81A0-985446D1C14B}");
            }

            Trace.WriteLine("Initializing SYSMON native services...");

            // Process exit sets exitEvent so both the wait loop and ConnectThread stop.
            AppDomain.CurrentDomain.ProcessExit += (sender, eventArgs) =>
            {
                exitEvent.Set();
            };

            exitEvent = new ManualResetEvent(false);
            connectedEvent = new AutoResetEvent(false);
            disconnectedEvent = new AutoResetEvent(false);

            var connectedOrExitEvents = new WaitHandle[] { connectedEvent, exitEvent };
            var disconnectedOrExitEvents = new WaitHandle[] { disconnectedEvent, exitEvent };

            // Trace of the loop: Connect starts the thread; the first WaitAny returns 0 for
            // connectedEvent or 1 for exitEvent; the second returns 0 for disconnectedEvent or 1
            // for exitEvent. Only connected-then-closed (0, 0) reconnects; exit at either stage
            // ends the loop.
            do
            {
                Connect();
            }
            while (WaitHandle.WaitAny(connectedOrExitEvents) == 0 && WaitHandle.WaitAny(disconnectedOrExitEvents) == 0);

            // Reached after exitEvent fires, whether from process exit or a ShutdownSysmonNative
            // request.
            DisposeConnection();

            return 0;
        }

        /// <summary>
        /// Handlers are attached to each new object, so requests and close notifications always
        /// come from the current connection.
        /// </summary>
        private static void CreateConnection()
        {
            // Setup the connection
            connection = new AppServiceConnection
            {
                AppServiceName = "com.ab.sysmon",
                PackageFamilyName = "SysmonServiceApp-uwp_atzjsz9qesb3m"
            };

            connection.RequestReceived += Connection_RequestReceived;
            connection.ServiceClosed += Connection_ServiceClosed;
        }

        /// <summary>
        /// Returns at once; the result is reported only through connectedEvent, and IsBackground
        /// keeps the thread from holding the process open.
        /// </summary>
        private static void Connect()
        {
            // Ready the connection asynchronously, because if the service is 
            // not responding, this action could take a long time to timeout.
            var thread = new Thread(ConnectThread)
            {
                IsBackground = true,
                Name = "ConnectThread"
            };
            thread.Start();
        }

        private static void ConnectThread()
        {
            // Each pass opens the connection and then registers over it; any failure loops back,
            // and exitEvent is checked at the top without waiting.
            while (!exitEvent.WaitOne(0))
            {
                // The token cancels after OpenTimeoutMs, which makes the awaited task throw a
                // cancellation exception handled below.
                using (var cts = new CancellationTokenSource(OpenTimeoutMs))
                {
                    try
                    {
                        Trace.WriteLine("SYSMONNATIVE: Attempting connection to SysmonAppService...");

                        DisposeConnection();
                        CreateConnection();

                        // GetAwaiter().GetResult() blocks this thread and rethrows the task's own
                        // exception rather than an AggregateException.
                        AppServiceConnectionStatus connectionStatus = connection.OpenAsync().AsTask(cts.Token).GetAwaiter().GetResult();

                        if (connectionStatus != AppServiceConnectionStatus.Success)
                        {
                            // A true result means exit was requested during the 5-second delay, so
                            // the thread ends without setting connectedEvent.
                            if (exitEvent.WaitOne(ConnectRetryDelayMs))
                            {
                                break;
                            }
                            Trace.WriteLine("SYSMONNATIVE: Killing Sysmon.Native...");
                            // Starts a child with Command=Stop, which stops every copy of this exe
                            // except the child, this process included.
                            KillSysmonNative();
                            Trace.WriteLine("SYSMONNATIVE: retrying connection to SysmonAppService...");
                            continue;
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        Trace.WriteLine("ConnectThread: TaskCanceledException on open");
                        continue;
                    }
                    catch (OperationCanceledException)
                    {
                        Trace.WriteLine("ConnectThread: OperationCanceledException on open");
                        continue;
                    }
                }

                using (var cts = new CancellationTokenSource(SendTimeoutMs))
                {
                    try
                    {
                        // Sends a message with the command SetNativeConnection; only a Success
                        // response status lets the thread go on to set connectedEvent.
                        var request = new ValueSet();

                        request.SetCommand("SetNativeConnection");
                        AppServiceResponse response = connection.SendMessageAsync(request).AsTask(cts.Token).GetAwaiter().GetResult();

                        if (response.Status != AppServiceResponseStatus.Success)
                        {
                            // As after a failed open, but with the 2-second delay and no kill
                            // step.
                            if (exitEvent.WaitOne(RegisterRetryDelayMs))
                            {
                                break;
                            }
                            continue;
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        Trace.WriteLine("ConnectThread: TaskCanceledException on send");
                        continue;
                    }
                    catch (OperationCanceledException)
                    {
                        Trace.WriteLine("ConnectThread: OperationCanceledException on send");
                        continue;
                    }
                }

                // Set only after both the open and the registration succeeded; the thread then
                // ends, and Main moves on to wait for the close.
                connectedEvent.Set();
                return;
            }
        }

        /// <summary>
        /// The signal wakes Main's second wait with index 0, which starts a new connect round.
        /// </summary>
        private static void Connection_ServiceClosed(AppServiceConnection sender, AppServiceClosedEventArgs args)
        {
            disconnectedEvent.Set();
        }

        /// <summary>
        /// Setting exitEvent ends Main's wait loop; the success status still goes back to the
        /// caller through Connection_RequestReceived.
        /// </summary>
        private static void ShutdownSysmonNative(ValueSet response)
        {
            exitEvent.Set();
            response.SetStatus(StatusCode.ERROR_SUCCESS);
        }

        /// <summary>
        /// The deferral keeps the request open across the await; every path reaches
        /// SendResponseAsync, and the finally completes the deferral even if sending throws.
        /// </summary>
        private static async void Connection_RequestReceived(AppServiceConnection sender, AppServiceRequestReceivedEventArgs args)
        {
            AppServiceDeferral requestDeferral = args.GetDeferral();
            ValueSet request = args.Request.Message;
            ValueSet response = new ValueSet();

            Trace.WriteLine("SYSMONNATIVE: RequestReceived Command = [" + request.GetCommand() + "]");

            try
            {
                // The cases that call a handler object pass it the response ValueSet to fill; only
                // the inline cases set the status here.
                switch (request.GetCommand())
                {
                    case "GetSysmonNativeVersionString":
                        response.SetValue("Assembly", System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                        response.SetStatus(StatusCode.ERROR_SUCCESS);
                        break;

                    case "NativePing":
                        var pingText = request.GetValue("PingText", "<none>");
                        response.SetValue("PongText", pingText);
                        response.SetStatus(StatusCode.ERROR_SUCCESS);
                        break;

                    case "ReadEventLogFirst":
                        EventLogInstance.ReadEventLogFirst(request, response);
                        break;

                    case "ReadEventLogNext":
                        EventLogInstance.ReadEventLogNext(request, response);
                        break;

                    case "GetEventLogs":
                        EventLogInstance.GetEventLogs(response);
                        break;

                    case "ClearEventLog":
                        EventLogInstance.ClearEventLog(request, response);
                        break;

                    case "ReadPcdValue":
                        PcdAccessInstance.ReadPcdValue(request, response);
                        break;

                    case "WritePcdValue":
                        PcdAccessInstance.WritePcdValue(request, response);
                        break;

                    case "GetPlatformType":
                        PlatformInfoInstance.GetPlatformType(request, response);
                        break;

                    case "GetPlatformVersion":
                        PlatformInfoInstance.GetPlatformVersion(request, response);
                        break;

                    case "GetOemInfo":
                        PlatformInfoInstance.GetOemInfo(request, response);
                        break;

                    case "ReadSmbiosValue":
                        SmbiosAccessInstance.ReadSmbiosValue(request, response);
                        break;

                    case "ShutdownSysmonNative":
                        ShutdownSysmonNative(response);
                        break;

                    default:
                        Trace.WriteLine("SYSMONNATIVE: ERROR_UNKNOWN_COMMAND");
                        response.SetStatus(StatusCode.ERROR_UNKNOWN_COMMAND);
                        break;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("SYSMONNATIVE: ERROR_EXCEPTION");
                response.SetStatus(StatusCode.ERROR_EXCEPTION);
                response.SetStatusText(e.Message);
            }

            try
            {
                await args.Request.SendResponseAsync(response);
            }
            finally
            {
                requestDeferral.Complete();
            }
        }

        // Launch a new instance of Sysmon.Native.exe to stop the other running instances
        private static void KillSysmonNative()
        {
            // Failure to start the child, such as a missing file at this fixed path, is only
            // traced, and ConnectThread carries on with its retry.
            try
            {
                var killExe = new Process()
                {
                    StartInfo =
                    {
                        FileName = @"C:\Program Files\Sysmon.Native\Sysmon.Native.exe",
                        Arguments = @"Command=Stop",
                        ErrorDialog = false,
                        WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
                    }
                };
                killExe.Start();
                killExe.WaitForExit();
            }
            catch (UnauthorizedAccessException unae)
            {
                Trace.WriteLine("UnauthorizedAccessException thrown: " + unae.Message);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// These initializers run during type initialization, but the handler objects are only
        /// created when the properties read Value.
        /// </summary>
        static readonly Lazy<IEventLogAccess> eventLogAccess
        = new Lazy<IEventLogAccess>(() => new EventLogAccess());
        static readonly Lazy<IPcdAccess> pcdAccess
            = new Lazy<IPcdAccess>(() => new PcdAccess());
        static readonly Lazy<IPlatformInfo> platformInfo
            = new Lazy<IPlatformInfo>(() => new PlatformInfo());
        static readonly Lazy<ISmbiosAccess> smbiosAccess
            = new Lazy<ISmbiosAccess>(() => new SmbiosAccess());
    }

    /// <summary>
    /// A TraceListener for forwarding traces from the Sysmon.Native
    /// process to a logging channel.
    /// </summary>
    class SysmonTraceListener : TraceListener
    {
        private readonly LoggingChannel channel;
        /// <summary>
        /// Uses the default case-sensitive comparer, so "error" does not match "Error".
        /// </summary>
        private static readonly Dictionary<string, LoggingLevel> LoggingLevelLookup = new Dictionary<string, LoggingLevel>
        {
            { "Critical",    LoggingLevel.Critical },
            { "Error",       LoggingLevel.Error },
            { "Warning",     LoggingLevel.Warning },
            { "Information", LoggingLevel.Information },
            { "Verbose",     LoggingLevel.Verbose},
        };

        public SysmonTraceListener(LoggingChannel channel)
        {
            this.channel = channel;
		}

        /// <summary>
        /// A Write without a newline is logged as a full message, so text split across several
        /// Write calls ends up in separate log entries.
        /// </summary>
        public override void Write(string msg)
        {
            WriteLine(msg);
        }

        public override void Write(string msg, string category)
        {
            WriteLine(msg, category);
        }

        public override void WriteLine(string msg)
        {
            channel.LogMessage(msg, LoggingLevel.Information);
        }

        public override void WriteLine(string msg, string category)
        {
            // A category not in the table, e.g. "Debug", falls back to Information.
            if (LoggingLevelLookup.ContainsKey(category))
            {
                channel.LogMessage(msg, LoggingLevelLookup[category]);
            }
            else
            {
                channel.LogMessage(msg, LoggingLevel.Information);
            }
        }
    }
}
