namespace Sysmon.Native
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using ValueSetExtensions;
    using Windows.Foundation.Collections;

    /// <summary>
    /// Reads the machine's event logs, oldest entry first. A request names its log by "LogName";
    /// ReadEventLogNext goes on from the entry after the last one read in that log.
    /// </summary>
    internal class EventLogAccess : IEventLogAccess
    {
        private readonly Dictionary<string, int> nextEntries = new Dictionary<string, int>();

        public void GetEventLogs(ValueSet response)
        {
            response.SetValue("EventLogs", Array.ConvertAll(EventLog.GetEventLogs(), log => log.Log));
            response.SetStatus(StatusCode.ERROR_SUCCESS);
        }

        public void ReadEventLogFirst(ValueSet request, ValueSet response)
        {
            ReadEntry(request, response, true);
        }

        public void ReadEventLogNext(ValueSet request, ValueSet response)
        {
            ReadEntry(request, response, false);
        }

        public void ClearEventLog(ValueSet request, ValueSet response)
        {
            var logName = request.GetValue<string>("LogName", null);

            if (logName == null || !EventLog.Exists(logName))
            {
                response.SetStatus(StatusCode.ERROR_INVALID_ARGS);
                return;
            }

            using (var log = new EventLog(logName))
            {
                log.Clear();
            }
            lock (nextEntries)
            {
                nextEntries.Remove(logName);
            }
            response.SetStatus(StatusCode.ERROR_SUCCESS);
        }

        private void ReadEntry(ValueSet request, ValueSet response, bool first)
        {
            var logName = request.GetValue<string>("LogName", null);

            if (logName == null || !EventLog.Exists(logName))
            {
                response.SetStatus(StatusCode.ERROR_INVALID_ARGS);
                return;
            }

            using (var log = new EventLog(logName))
            {
                lock (nextEntries)
                {
                    int index = 0;
                    if (!first)
                    {
                        nextEntries.TryGetValue(logName, out index);
                    }

                    if (index >= log.Entries.Count)
                    {
                        response.SetStatus(StatusCode.ERROR_NO_ITEMS);
                        return;
                    }

                    var entry = log.Entries[index];
                    nextEntries[logName] = index + 1;

                    response.SetValue("Index", entry.Index);
                    response.SetValue("EntryType", entry.EntryType.ToString());
                    response.SetValue("Source", entry.Source);
                    response.SetValue("Message", entry.Message);
                    response.SetValue("TimeGenerated", entry.TimeGenerated.ToString("o"));
                    response.SetStatus(StatusCode.ERROR_SUCCESS);
                }
            }
        }

        public void Dispose()
        {
            lock (nextEntries)
            {
                nextEntries.Clear();
            }
        }
    }
}
