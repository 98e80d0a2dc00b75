/*
 * Shows the monitor form over two reported events, pumps its message loop so its timers run, then
 * checks the process and event grids, the memory monitor row and a CSV export, reaching private
 * members by reflection. The log path is passed through a process-wide environment variable.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PVHardwareMonitor;
using Xunit;

namespace Tests
{
    /// <summary>The monitor window shown under Xvfb, over this machine through the device stand-ins.</summary>
    [Collection("EventLog")]
    public class PVHardwareMonitorTests
    {
        static object Field(Form1 form, string name) =>
            typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        [Fact]
        public void TabsFillAndEventsExport()
        {
            string log = Path.Combine(Path.GetTempPath(), "pv-" + Guid.NewGuid().ToString("N") + ".xml");
            // A fresh path per run, set before the event log object is made, so the two reports
            // and the form use the same new log.
            Environment.SetEnvironmentVariable("PV_EVENTLOG", log);
            var events = new ToolBoxLib.EventLogClass();
            events.ReportEvent(4, 1, 100, IntPtr.Zero, 1, 0, new[] { "first" }, IntPtr.Zero);
            events.ReportEvent(1, 2, 200, IntPtr.Zero, 1, 0, new[] { "second, later" }, IntPtr.Zero);
            using (var form = new Form1())
            {
                form.Show();
                var watch = Stopwatch.StartNew();
                // Timers tick only while this thread dispatches messages, so the loop pumps for
                // 2.6 seconds instead of sleeping.
                while (watch.ElapsedMilliseconds < 2600)
                    Application.DoEvents();
                // Processes: filled by the auto-refresh timer, this process among them.
                var processes = (DataTable) form.dataGrid1.DataSource;
                // Ids appear as eight upper-case hex digits: process 4660 would read 00001234.
                Assert.Contains(processes.Select(), r => (string) r["ProcessId"] == Process.GetCurrentProcess().Id.ToString("X8"));
                // Event log: newest first.
                var rows = ((DataTable) form.dataGrid2.DataSource).Rows;
                // The second report, of type 1, must come first and read Error.
                Assert.Equal(new object[] { "Error", "second, later" }, new[] { rows[0]["EventType"], rows[0]["EventMessage"] });
                // Monitors: the updater has written the memory row.
                var tasks = (TaskListControl) Field(form, "m_taskList");
                TaskListItem memory = tasks.GetItem((int) Field(form, "nMemLoadItem") - 1);
                // A Progress of 37 must show as 37% in AssignedTo.
                Assert.Equal(memory.Progress + "%", memory.AssignedTo);
                string csv = Path.Combine(Path.GetTempPath(), "pv-" + Guid.NewGuid().ToString("N") + ".csv");
                Assert.True((bool) typeof(Form1).GetMethod("ExportSystemEvents", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { csv }));
                // Error plus its comma is 6 characters and MM/dd/yyyy is 10, so 16 take in the
                // type and today's date of the third line.
                Assert.Equal("Error," + DateTime.Now.ToString("MM/dd/yyyy"), File.ReadAllLines(csv)[2].Substring(0, 16));
                form.Close();
            }
        }
    }
}
