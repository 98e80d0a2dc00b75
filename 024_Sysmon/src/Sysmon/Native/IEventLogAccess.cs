using System;
using Windows.Foundation.Collections;

namespace Sysmon.Native
{
    /// <summary>
    /// Every method reports through the response set rather than a return value, and GetEventLogs
    /// takes no request. Callers dispose the implementation when finished.
    /// </summary>
    internal interface IEventLogAccess : IDisposable
    {
        /// <summary>
        /// Returns the names of all the event logs.
        /// </summary>
        void GetEventLogs(ValueSet response);

        /// <summary>
        /// Reads the first entry in the specified event log.
        /// </summary>
        void ReadEventLogFirst(ValueSet request, ValueSet response);

        /// <summary>
        /// Reads the next entry in the specified event log.
        /// </summary>
        void ReadEventLogNext(ValueSet request, ValueSet response);

        /// <summary>
        ///  Clears the specified event log.
        /// </summary>
        void ClearEventLog(ValueSet request, ValueSet response);
    }
}
