// Example: plays the UWP app whose service "com.ab.sysmon" Sysmon.Native (024) answers. It opens
// the service, starts Sysmon.Native, accepts its registration, sends a few requests, prints the
// answers and shuts it down. Run from the root after the build (see README).
using System.Diagnostics;
using Windows.ApplicationModel.AppService;
using Windows.Foundation.Collections;
using ValueSetExtensions;

var listener = new AppServiceListener("SysmonServiceApp-uwp_atzjsz9qesb3m", "com.ab.sysmon");
var native = Process.Start(new ProcessStartInfo("024_Sysmon/bin/Debug/Sysmon.Native", "024_Sysmon/bin/Debug/Sysmon.Native.exe") { UseShellExecute = false });
var connection = listener.AcceptAsync().Result;
connection.RequestReceived += (sender, args) =>
{
    var reply = new ValueSet();
    reply.SetStatus(args.Request.Message.GetCommand() == "SetNativeConnection" ? StatusCode.ERROR_SUCCESS : StatusCode.ERROR_UNKNOWN_COMMAND);
    args.Request.SendResponseAsync(reply);
};
connection.OpenAsync().AsTask().Wait();

Action<ValueSet> ask = request =>
{
    var response = connection.SendMessageAsync(request).AsTask().Result;
    Console.Write(request.GetCommand() + ": " + response.Status);
    foreach (var pair in response.Message)
        Console.Write("  " + pair.Key + "=" + (pair.Value is Array ? string.Join(",", ((Array)pair.Value).Cast<object>()) : pair.Value));
    Console.WriteLine();
};

ask(new ValueSet { { "Command", "GetSysmonNativeVersionString" } });
ask(new ValueSet { { "Command", "NativePing" }, { "PingText", "hello" } });
ask(new ValueSet { { "Command", "WritePcdValue" }, { "Section", 1 }, { "Id", 16 }, { "Value", "CIP-0042" } });
ask(new ValueSet { { "Command", "ReadPcdValue" }, { "Section", 1 }, { "Id", 16 }, { "Type", "String" }, { "Size", 32 } });
ask(new ValueSet { { "Command", "GetPlatformType" } });
ask(new ValueSet { { "Command", "GetPlatformVersion" } });
ask(new ValueSet { { "Command", "GetOemInfo" } });
ask(new ValueSet { { "Command", "ReadSmbiosValue" }, { "Id", 1 }, { "Type", "String" }, { "Size", 32 } });
ask(new ValueSet { { "Command", "GetEventLogs" } });
ask(new ValueSet { { "Command", "ShutdownSysmonNative" } });
native.WaitForExit();
Console.WriteLine("Sysmon.Native exited with " + native.ExitCode);
listener.Dispose();
