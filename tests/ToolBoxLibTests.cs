/*
 * Tests ToolBoxLib's event log, checksum, process list, CPU load and TestMon classes directly. The
 * event log file path is taken from the PV_EVENTLOG environment variable, which is process-wide,
 * so the class sits in the "EventLog" collection and does not run in parallel with other tests in
 * it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ToolBoxLib;
using Xunit;

namespace Tests
{
    /// <summary>ToolBoxLib over the device stand-ins; the event log goes to a file of its own.</summary>
    [Collection("EventLog")]
    public class ToolBoxLibTests
    {
        public ToolBoxLibTests()
        {
            // xUnit builds a new instance per test, so each test writes to its own log file.
            Environment.SetEnvironmentVariable("PV_EVENTLOG", Path.Combine(Path.GetTempPath(), "pv-" + Guid.NewGuid().ToString("N") + ".xml"));
        }

        [Fact]
        public void EventLogReportsReadsBackAcrossReadsAndClears()
        {
            var log = new EventLogClass();
            // Type 2 reads back as "Warning"; the < > & characters check that messages survive the
            // XML log file.
            for (int i = 0; i < 30; i++)
                Assert.True(log.ReportEvent(2, 3, (uint)i, IntPtr.Zero, 2, 0, new[] { "disk <" + i + ">", "& more text to fill the log" }, IntPtr.Zero));
            // EventCount reflects the file only after Update, here and after Clear.
            log.Update();
            Assert.Equal(30, log.EventCount);
            EventData last = log.getItem(29);
            // The two message strings read back joined by one space.
            Assert.Equal(new[] { "Warning", "3", "29", "disk <29> & more text to fill the log" }, new[] { last.Type, last.Category, last.MsgID, last.Message });
            log.Clear();
            log.Update();
            Assert.Equal(0, log.EventCount);
        }

        [Fact]
        public void CheckSumDependsOnlyOnTheBytes()
        {
            var whole = new CheckSum();
            whole.Add(new byte[] { 1, 2, 255, 7 });
            var parts = new CheckSum();
            parts.Add(new byte[] { 1, 2 });
            parts.Add(new byte[] { 255, 7 });
            // The same value must come out whether the bytes are added at once or in parts.
            Assert.Equal(0x110A, whole.Value);
            Assert.Equal(whole.Value, parts.Value);
        }

        [Fact]
        public void ProcessListAndCpuLoadSeeThisMachine()
        {
            var list = new ProcessListClass();
            list.Update();
            int pid = Process.GetCurrentProcess().Id;
            // Item is used as a selector over indexes 0 to Count - 1; Single requires exactly one
            // entry with this process's id.
            IProcess me = Enumerable.Range(0, list.Count).Select(list.Item).Single(p => p.Pid == pid);
            Assert.True(me.ThreadCount > 1 && me.VirtualMemory > 0 && me.Name.Length > 0);
            var cpu = new CpuLoadClass();
            // Starts at -1 so InRange fails if no measurement arrived during the 2.5 second wait.
            int load = -1;
            cpu.Measurement += l => load = l;
            cpu.Start();
            Thread.Sleep(2500);
            cpu.Stop();
            Assert.InRange(load, 0, 100);
        }

        [Fact]
        public void TuxStartsTestMonRunsTestAndStops()
        {
            // Creates the TestMon service key under HKLM before Connect; the test never removes
            // it.
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Services\TestMon").Close();
            var tux = new TuxClass();
            Assert.True(tux.Connect());
            Assert.True(tux.TestMonActive());
            Assert.True(tux.TestMonEnabled());
            var comments = new System.Text.StringBuilder();
            // ExecuteTest returns this text and reports the test as not passed.
            Assert.Equal("no Tux engine in the TestMon stand-in", tux.ExecuteTest("kato.dll", 4, "", out bool passed, comments));
            Assert.False(passed);
            Assert.True(tux.Reset());
            tux.Disconnect();
            // Reads the private thread field so the test can check that Disconnect ends the worker
            // thread within two seconds.
            Assert.True(((Thread)typeof(TuxClass).GetField("thread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(tux)).Join(2000));
            Assert.True(tux.StopTestMon());
            // After StopTestMon, TestMon is reported as neither active nor enabled.
            Assert.False(tux.TestMonActive());
            Assert.False(tux.TestMonEnabled());
        }
    }
}
