/*
 * Runs Sysmon.Native as a separate process with its own temporary registry and event log folders,
 * with the test acting as the app-service host it connects to. Start launches it with those
 * folders set in its environment, Accept takes its connection and answers every request it sends,
 * and Ask sends one request built from key/value pairs and returns the reply. WithNative creates
 * the listener before starting the process so the connection is caught, and always kills and reaps
 * the process afterwards. The tests cover one-shot command-line mode, the single-instance rule,
 * reconnecting, normal requests, error statuses and shutdown.
 */
using System;
using System.Diagnostics;
using System.IO;
using ValueSetExtensions;
using Windows.ApplicationModel.AppService;
using Windows.Foundation.Collections;
using Xunit;

// Sysmon.Native (024) run as its own process, with the test playing the UWP app it answers.
public class SysmonTests
{
    /// <summary>
    /// Resolved from the test output folder, three levels up into the helper's debug build.
    /// </summary>
    static readonly string Exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../024_Sysmon/bin/Debug/Sysmon.Native.exe"));

    static Process Start(string args = "", string registry = null, string eventLog = null)
    {
        // The program started is Exe without its extension, with Exe's quoted path as its first
        // argument; UseShellExecute must be false for EnvironmentVariables to apply.
        var info = new ProcessStartInfo(Path.ChangeExtension(Exe, null), "\"" + Exe + "\" " + args) { UseShellExecute = false };
        // ReadSmbiosValue with Id 7 is later expected to return exactly this text.
        info.EnvironmentVariables["SMBIOS_7"] = "HW-0815";
        // Each start gets a fresh registry folder unless one is passed, so runs share no registry
        // state.
        info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry ?? Temp();
        info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + (eventLog ?? Temp());
        return Process.Start(info);
    }

    /// <summary>
    /// Each call creates a new empty folder and returns its full path; nothing deletes it.
    /// </summary>
    static string Temp() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    // Accepts Sysmon.Native's connection and answers its SetNativeConnection request.
    static AppServiceConnection Accept(AppServiceListener listener)
    {
        var accept = listener.AcceptAsync();
        Assert.True(accept.Wait(15000), "Sysmon.Native did not connect");
        // The handler is attached before OpenAsync so the helper's first request cannot arrive
        // unanswered; it replies success to every request, whatever the command.
        accept.Result.RequestReceived += (sender, e) =>
        {
            var reply = new ValueSet();
            reply.SetStatus(StatusCode.ERROR_SUCCESS);
            e.Request.SendResponseAsync(reply);
        };
        accept.Result.OpenAsync().AsTask().Wait();
        return accept.Result;
    }

    /// <summary>
    /// Pairs alternate key then value, so an odd count throws at pairs[i + 1] and a non-string key
    /// fails the cast. Only the transport status is asserted here, because command errors come back
    /// as a status inside the message.
    /// </summary>
    static ValueSet Ask(AppServiceConnection connection, params object[] pairs)
    {
        var request = new ValueSet();
        for (int i = 0; i < pairs.Length; i += 2)
            request.Add((string)pairs[i], pairs[i + 1]);
        var response = connection.SendMessageAsync(request).AsTask().Result;
        Assert.Equal(AppServiceResponseStatus.Success, response.Status);
        return response.Message;
    }

    static void WithNative(Action<AppServiceConnection, AppServiceListener, Process> job, string eventLog = null)
    {
        using (var listener = new AppServiceListener("SysmonServiceApp-uwp_atzjsz9qesb3m", "com.ab.sysmon"))
        using (var native = Start(eventLog: eventLog))
        {
            try
            {
                job(Accept(listener), listener, native);
            }
            finally
            {
                // Tests that stop the helper themselves skip the kill; WaitForExit makes sure it
                // has ended before the process object is disposed.
                if (!native.HasExited)
                    native.Kill();
                native.WaitForExit();
            }
        }
    }

    [Fact]
    public void SetStartupUWPAppWritesTheStartupApp()
    {
        var registry = Temp();
        // Pre-creates the folder for the lower-cased key path inside the temporary registry, so
        // the written value lands in values.xml there.
        var key = Directory.CreateDirectory(Path.Combine(registry, "LocalMachine/software/microsoft/windows nt/currentversion/winlogon/iotshellextension")).FullName;
        using (var process = Start("Command=SetStartupUWPApp Parameters=Sysmon_x!App", registry))
        {
            process.WaitForExit();
            // A Command argument on the command line runs that one command and exits with code 0.
            Assert.Equal(0, process.ExitCode);
        }
        var values = File.ReadAllText(Path.Combine(key, "values.xml"));
        Assert.Contains("name=\"AppId\"", values);
        Assert.Contains(">Sysmon_x!App<", values);
    }

    [Fact]
    public void ServiceRunsAloneReconnectsWhenTheAppServiceClosesAndStopEndsIt()
    {
        WithNative((connection, listener, native) =>
        {
            using (var second = Start())
            {
                // A second instance started while the first is connected exits by itself with code
                // 1.
                Assert.True(second.WaitForExit(15000));
                Assert.Equal(1, second.ExitCode);
            }
            // Closing the connection makes the running helper connect again, and the new
            // connection must answer a ping.
            connection.Dispose();
            Assert.Equal("again", Ask(Accept(listener), "Command", "NativePing", "PingText", "again")["PongText"]);
            // A separate process started with Command=Stop must end the running helper.
            using (var stop = Start("Command=Stop"))
                Assert.True(stop.WaitForExit(15000));
            Assert.True(native.WaitForExit(15000));
        });
    }

    [Fact]
    public void RequestsAreAnswered()
    {
        var eventLog = Temp();
        var previous = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
        // Points the event log at the folder handed to the helper only for this one write, then
        // restores the previous value.
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
        EventLog.WriteEntry("SysmonTests", "disk full", EventLogEntryType.Error);
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previous);

        WithNative((c, listener, native) =>
        {
            Assert.True(Version.TryParse((string)Ask(c, "Command", "GetSysmonNativeVersionString")["Assembly"], out _));
            Assert.Equal("hi", Ask(c, "Command", "NativePing", "PingText", "hi")["PongText"]);

            // Writes and reads back a string value and then an unsigned one; Type chooses how the
            // read interprets the stored value.
            Assert.Equal(StatusCode.ERROR_SUCCESS, Ask(c, "Command", "WritePcdValue", "Section", 1, "Id", 16, "Value", "CIP-0042").GetStatus());
            Assert.Equal("CIP-0042", Ask(c, "Command", "ReadPcdValue", "Section", 1, "Id", 16, "Type", "String")["Value"]);
            Ask(c, "Command", "WritePcdValue", "Section", 1, "Id", 44, "Value", 7u);
            Assert.Equal(7u, Ask(c, "Command", "ReadPcdValue", "Section", 1, "Id", 44, "Type", "UInt32")["Value"]);

            Assert.Equal(Environment.OSVersion.Platform.ToString(), Ask(c, "Command", "GetPlatformType")["PlatformType"]);
            Assert.Equal(Environment.OSVersion.Version.ToString(), Ask(c, "Command", "GetPlatformVersion")["PlatformVersion"]);
            Assert.Equal("HW-0815", Ask(c, "Command", "ReadSmbiosValue", "Id", 7, "Type", "String")["Value"]);

            Assert.Contains("Application", (string[])Ask(c, "Command", "GetEventLogs")["EventLogs"]);
            // Reads the single entry written above, so the next read has no items; after
            // ClearEventLog even the first read has none.
            Assert.Equal("disk full", Ask(c, "Command", "ReadEventLogFirst", "LogName", "Application")["Message"]);
            Assert.Equal(StatusCode.ERROR_NO_ITEMS, Ask(c, "Command", "ReadEventLogNext", "LogName", "Application").GetStatus());
            Assert.Equal(StatusCode.ERROR_SUCCESS, Ask(c, "Command", "ClearEventLog", "LogName", "Application").GetStatus());
            Assert.Equal(StatusCode.ERROR_NO_ITEMS, Ask(c, "Command", "ReadEventLogFirst", "LogName", "Application").GetStatus());
        }, eventLog);
    }

    [Fact]
    public void FaultyRequestsGetTheirStatusAndShutdownEndsTheService()
    {
        WithNative((c, listener, native) =>
        {
            Assert.Equal(StatusCode.ERROR_UNKNOWN_COMMAND, Ask(c, "Command", "Reboot").GetStatus());
            // ReadPcdValue without Id and a log name that does not exist are both reported as
            // invalid arguments.
            Assert.Equal(StatusCode.ERROR_INVALID_ARGS, Ask(c, "Command", "ReadPcdValue", "Section", 1).GetStatus());
            Assert.Equal(StatusCode.ERROR_INVALID_ARGS, Ask(c, "Command", "ReadEventLogFirst", "LogName", "NoSuchLog").GetStatus());

            // An array value makes the write throw, which comes back as ERROR_EXCEPTION with
            // non-empty status text.
            var failed = Ask(c, "Command", "WritePcdValue", "Section", 1, "Id", 16, "Value", new[] { "a", "b" });
            Assert.Equal(StatusCode.ERROR_EXCEPTION, failed.GetStatus());
            Assert.NotEmpty(failed.GetStatusText());

            // Shutdown is answered with success before the helper exits with code 0.
            Assert.Equal(StatusCode.ERROR_SUCCESS, Ask(c, "Command", "ShutdownSysmonNative").GetStatus());
            Assert.True(native.WaitForExit(15000));
            Assert.Equal(0, native.ExitCode);
        });
    }
}
