// Stand-in for Windows.Foundation.Diagnostics (UWP): the logging channel that Sysmon.Native's
// trace listener writes to. There is no ETW here, so each message goes to standard error.
namespace Windows.Foundation.Diagnostics
{
    using System;

    public enum LoggingLevel
    {
        Verbose = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        Critical = 4,
    }

    public sealed class LoggingChannel
    {
        public LoggingChannel(string name, object options, Guid id)
        {
            Name = name;
        }

        public string Name { get; }

        public void LogMessage(string eventString, LoggingLevel level)
        {
            Console.Error.WriteLine(Name + " " + level + ": " + eventString);
        }
    }
}
