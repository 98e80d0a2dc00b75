using System;
using System.IO;
using System.Collections;

namespace GartaFen.Core
{
	/// <summary>
	/// Tracer for Windows, Windows CE
	/// Methods are static to make it easy to use
	/// Log files are not locked, so they can be read while the application is running
	/// </summary>
	public class Tracer
	{
		/// <summary>
		/// Defines the traces that should be output 
		/// </summary>
		public enum Levels
		{
			Off =0,			// No traces will be output
			User =1,			// User logging
			CriticalError =2,		// Critical Errors
			Error =3,				// Errors
			Warning =4,			// Warnings
			Information =5,
			Debug =6,				// Debugging
			VerboseDebug =7		// Lots and Lots of Debugging
		};

		public enum LogFlushType
		{
			AutoClose,	// Automatically close the file after each tracer call (default)
			AutoFlush,	// Automatically flush the buffer after each tracer call
			Manual,		// Manual Flush and Close
			AutoBuffer	// automatically flush the buffer every n lines
		}

		private const string _defaultPrefix = "mscape";

		/// <summary>
		/// Clock used for trace timestamps; on Windows CE the time is derived from the tick count
		/// since boot, offset from the DateTime captured at type load.
		/// </summary>
		public class HiResDateTime
		{
			static DateTime _referenceDateTime = DateTime.Now;
			public enum Platform { Unknown, Win32, CompactFramework };
			static Platform _platform = Platform.Unknown;
			static int _referenceMillis = MillisSinceBoot;
			static OperatingSystem _osInfo = Environment.OSVersion;

			private HiResDateTime()
			{
			}

			public static void loadDLL()
			{
			}
			
			public static DateTime Now 
			{
				get 
				{
					switch (_platform)
					{
						// The platform is detected once on the first call, then the property
						// recurses one level and takes the Win32 or CE branch from then on.
						case Platform.Unknown:
							// okay, take this one time hit
							if (_osInfo.Platform == PlatformID.WinCE)
							{
								_platform = Platform.CompactFramework;
							}
							else {
								_platform = Platform.Win32;
							}
							return Now;
						case Platform.Win32:
							return DateTime.Now;
						case Platform.CompactFramework:
							// Example: reference time 10:00:00.000 with 5000 ms ticks at load and
							// 7500 ms now gives 10:00:02.500. TickCount wraps after about 24.9
							// days, which also wraps this result.
							return _referenceDateTime.AddMilliseconds(MillisSinceBoot - _referenceMillis);
					}
					return DateTime.Now;
				} // get
			} // Now

			private static int MillisSinceBoot
			{
				get
				{
					return Environment.TickCount;
				}
			}
		}

		public class TraceObject
		{
			private Levels _level;
			private string _line;

			public TraceObject(Levels level, string line)
			{
				_level = level;
				_line = line;
			}

			public Levels Level
			{
				get
				{
					return _level;
				}
				set
				{
					_level = value;
				}
			}

			public string Line
			{
				get
				{
					return _line;
				}
				set
				{
					_line = value;
				}
			}
		}

		// Private fields
		private const int _traceMessageQueueMaxLength = 100;

		private static bool _enabled = true;
		private static Levels _level;
		private static bool _traceToFile = true;
		private static bool _logToFile = true;

		/// <summary>
		/// Used only in AutoBuffer mode: the writer is flushed after every 5 lines.
		/// </summary>
		private static int _maxBufferLines = 5;
		private static DateTime _today = DateTime.Today;
		private static LogFlushType _flushType = LogFlushType.AutoFlush;
		private static string _prefix;
		private static string _logDir;

		private static StreamWriter _logWriter = null;
		private static int _logBufferLines = 0;
		private static StreamWriter _traceWriter = null;
		private static int _traceBufferLines = 0;
		private static Queue _traceMessageQueue = new Queue();


		/// <summary>
		/// If the temp path cannot be read, falls back to a root Temp folder, and if that does not
		/// exist, to an empty prefix so files land in the current directory.
		/// </summary>
		static Tracer()
		{
			_level = Levels.Information;

			try
			{
				Prefix = _defaultPrefix;
				_logDir = Path.GetTempPath();
			}
			catch(Exception)
			{
				_logDir = "\\Temp\\";
				if(!Directory.Exists (_logDir))
				{
					_logDir = "";
				}
			}
		}

		private Tracer()
		{
		}

		/// <summary>
		/// Returns true if there are any trace messages in the queue
		/// For use by console applications looking for messages
		/// </summary>
		public static bool HasTraces 
		{
			get 
			{
				return _traceMessageQueue.Count>0;
			}
		}

		/// <summary>
		/// Set or Get Trace to file status
		/// Set to false to prevent Trace files being generated
		/// </summary>
		public static bool TraceToFile
		{
			get 
			{
				return _traceToFile;
			}

			set 
			{
                // The message is logged after enabling, so it can reach the file, and before
                // disabling, so the last entry is written before the writers close.
                if (value && !_traceToFile)
                {
                    _traceToFile = true;
                    Log("Trace to file enabled");
                }
                else if (!value && _traceToFile)
                {
                    Log("Trace to file disabled");
                    Tracer.Flush();
                    Tracer.Close();
                    _traceToFile = false;
                }
			}
		}
		
		/// <summary>
		/// Set or get logging to file
		/// log will not be generated if set to false
		/// </summary>
		public static bool LogToFile
		{
			get 
			{
				return _logToFile;
			}

			set 
			{

				if(value && !_logToFile)
				{
					_logToFile = true;
                    Log("Log to file enabled");
				}
				else if(!value && _logToFile)
				{
					Log("Log to file disabled");
					Tracer.Flush();
					Tracer.Close();
					_logToFile = false;
				}
			}
		}
		
		/// <summary>
		/// Set or get the level of tracing you want
		/// Tracer written and will be displayed if the messsage is
		/// equal to or less than the level set
		/// </summary>
		public static Levels Level
		{
			get 
			{
				return _level;
			}

			set 
			{
				// Logged before the change, so it only appears if Information passes the old
				// level.
				Tracer.Information("Setting trace level to {0}", value);
				_level = value;
			}
		}
				
		/// <summary>
		/// Set or get tracer on/off
		/// If false then no trace messages are output regardless of trace level
		/// </summary>
		public static bool Enabled
		{
			get 
			{
				return _enabled;
			}

			set 
			{
				if(value && !_enabled)
				{
					_enabled = true;
					Tracer.Information("Turning trace and log on");
				}
				else if(!value && _enabled)
				{
					Tracer.Information("Turning trace and log off");
					Tracer.Flush();
					Tracer.Close();
					_enabled = false;
				}
			}
		}

		
		/// <summary>
		/// Set or get the prefix
		/// Default prefix is "mscape"
		/// </summary>
		public static string Prefix
		{
			get 
			{
				return _prefix;
			}

			set 
			{
				// A new prefix means new file names, so the open writers are closed and reopen
				// under the new name on the next write.
				if(_prefix != value)
				{
					Close ();
				}
				_prefix = value;
			}
		}

		/// <summary>
		/// Gets the trace file path.
		/// </summary>
		public static string TraceFilePath
		{
			get 
			{
				// File name example: prefix "mscape" on 2 March 2024 gives
				// "mscape-240302-trace.txt" in the log directory; a new file starts each day.
				return _logDir + Prefix + "-" + System.DateTime.Now.ToString("yyMMdd") + "-trace.txt";
			}
		}
		
		/// <summary>
		/// Returns the log file path
		/// </summary>
		public static string LogFilePath
		{
			get 
			{
				return _logDir + Prefix + "-" + System.DateTime.Now.ToString("yyMMdd") + "-log.txt";
			}
		}
		

		/// <summary>
		/// Flush option
		/// AutoClose - Auto closes the trace/log file after each call.  Best option for 
		/// coding on a PC so you don't have to worry about closing the files.
		/// Slower performance.
		/// AutoFlush - Auto flushes the buffers after each call
		/// Manual - Leaves the buffer flushing/closing alone.
		/// Best option for coding on a CE device becuase you have to flush the tracer before
		/// closing your app
		/// </summary>
		public static LogFlushType FlushType
		{
			get 
			{
				return _flushType;
			}

			// Pending lines are flushed before the mode changes so nothing buffered under the old
			// mode is lost.
			set 
			{
				Flush();
				_flushType = value;
			}
		}

		private static int LogBufferLines
		{
			get 
			{
				return _logBufferLines;
			}

			// Setting this to 5 or more flushes the log writer and resets the count to 0, so the
			// ++ in Log flushes every 5 lines.
			set 
			{
				_logBufferLines = value;

				if(_logBufferLines >= _maxBufferLines)
				{
					if(_logWriter != null)
					{
						_logWriter.Flush();
					}
					_logBufferLines = 0;
				}
			}
		}		

		private static int TraceBufferLines
		{
			get 
			{
				return _traceBufferLines;
			}

			set 
			{
				_traceBufferLines = value;

				if(_traceBufferLines >= _maxBufferLines)
				{
					if(_traceWriter != null)
					{
						_traceWriter.Flush();
					}
					_traceBufferLines = 0;
				}
			}
		}
		
		/// <summary>
		/// Flush the read write buffers
		/// </summary>
		public static void Flush()
		{
			// Flush and Close do nothing while disabled; Enabled's setter calls them before it
			// clears the flag for that reason.
			if(!Enabled)
			{
				return;
			}

			if(_logWriter != null)
			{
				_logWriter.Flush();
				if(_flushType == LogFlushType.AutoBuffer)
				{
					_logBufferLines = 0;
				}
			}
				
			if(_traceWriter != null)
			{
				_traceWriter.Flush();
				if(_flushType == LogFlushType.AutoBuffer)
				{
					_traceBufferLines = 0;
				}
			}			
		}

		/// <summary>
		/// Close the tracer
		/// </summary>
		public static void Close()
		{
			if(!Enabled)
			{
				return ;
			}

			if(_logWriter != null)
			{
				_logWriter.Close();
				_logWriter = null;
			}

			if(_traceWriter != null)
			{
				_traceWriter.Close();
				_traceWriter = null;			
			}
		}
		
		/// <summary>
		/// Writes out a log message to the log file
		/// Log messages are trace message with Levels.User set
		/// </summary>
		/// <param name="format">format string for messages</param>
		/// <param name="arg">arguments</param>
		public static void Log(string format, params object [] arg)
		{
			if(!Enabled || format == null)
			{
				return;
			}

			// Every log line is also a User-level trace, so it lands in the trace file and queue
			// as well unless Level is Off.
			Trace (Levels.User, "LOG: " + format, arg);

			if(!_logToFile)
			{
				return;
			}

			try
			{
				DateTime now = Tracer.HiResDateTime.Now;
				// On a date change both writers close so the next open picks up the new day's file
				// name.
				if ((_today.Date != now.Date))
				{
					// New day, new files
					Flush();
					Close();
					_today = DateTime.Today;
				}

				OpenLog();
				string line = string.Format ("{0:HH:mm:ss.ff} ", (now));
				// With no arguments the format is written as is, so braces in a plain message do
				// not throw.
				if(arg.Length == 0)
				{
					line += format;
				}
				else
				{
					line += string.Format (format, arg);
				}
			
				_logWriter.WriteLine(line);

				switch(_flushType)
				{
					case LogFlushType.AutoClose:
					{
						_logWriter.Close();
						_logWriter = null;
						break;
					}
					case LogFlushType.AutoBuffer:
					{
						LogBufferLines++;
						break;
					}
					case LogFlushType.AutoFlush:
					{
						_logWriter.Flush();
						break;
					}
				}		
			}
			catch (Exception)
			{
				// Any write failure drops the writer; the next call reopens the file.
				if (_logWriter != null)
				{
					_logWriter.Close();
					_logWriter = null;
				}
			}
		} // Log()
		
		/// <summary>
		/// Outputs a critical error message
		/// </summary>
		/// <param name="format">format string for messages</param>
		/// <param name="arg">arguments</param>
		public static void CriticalError(string format, params object [] arg)
		{
			Trace (Levels.CriticalError, format, arg);
		} // CriticalError()
		
		/// <summary>
		/// Outputs an error message
		/// </summary>
		/// <param name="format">format string for messages</param>
		/// <param name="arg">arguments</param>
		public static void Error(string format, params object [] arg)
		{
			Trace (Levels.Error, format, arg);
		} // Error()
		
		/// <summary>
		/// Outputs a warning message
		/// </summary>
		/// <param name="format">format string for messages</param>
		/// <param name="arg">arguments</param>
		public static void Warning(string format, params object [] arg)
		{
			Trace (Levels.Warning, format, arg);
		} // Warning()
		
		/// <summary>
		/// Outputs an informational message
		/// </summary>
		/// <param name="format">format string for messages</param>
		/// <param name="arg">arguments</param>
		public static void Information(string format, params object [] arg)
		{
			Trace (Levels.Information, format, arg);
		} // Information()
		
		/// <summary>
		/// Outputs a debug message
		/// </summary>
		/// <param name="format">format string for messages</param>
		/// <param name="arg">arguments</param>
		public static void Debug(string format, params object [] arg)
		{
			Trace (Levels.Debug, format, arg);
		} // Debug()
		
		/// <summary>
		/// Outputs a highly verbose debug message
		/// </summary>
		/// <param name="format">format string for messages</param>
		/// <param name="arg">arguments</param>
		public static void VerboseDebug(string format, params object [] arg)
		{
			Trace (Levels.VerboseDebug, format, arg);
		} // VerboseDebug()
		

		/// <summary>
		/// Writes out a trace message to the output and log files - private method
		/// </summary>
		/// <param name="level">the trace level of the message - Error, warning etc</param>
		/// <param name="format">format string for messages</param>
		/// <param name="arg">arguments</param>
		private static void Trace(Levels level, string format, params object [] arg)
		{
			// Lower enum values are more important; a message passes when its level is at or below
			// Level, so Off lets nothing through.
			if(Level < level)
			{
				return;
			}
			
			if(!Enabled)
			{
				return ;
			}
			
			// One thread at a time: the player's threads trace at once, and the file's writer is shared.
			lock(_traceMessageQueue.SyncRoot)
			try
			{
				DateTime now = Tracer.HiResDateTime.Now;
				
				if ((_today.Date != now.Date))
				{
					// New day, new files
					Flush();
					Close();
					_today = DateTime.Today;
				}
				
				// Line layout is "HH:mm:ss.ff,level,message", e.g. "14:05:09.37,4,Disk low" for a
				// Warning.
				string line = string.Format("{0:HH:mm:ss.ff},{1},",(now),(int)level);
				try { 
					if(arg.Length == 0) { 
						line += format; 
					} else { 
						line += string.Format(format, arg); 
					}
				} catch (Exception) { 
					line = line + "Trace Error: String Format Exception - probably wrong number of arguments in trace statement (" + format + ") "; 
				}
				// The queue is shared with GetTraces, which may run on another thread, so both
				// lock SyncRoot.
				lock(_traceMessageQueue.SyncRoot)
				{
					if(_traceMessageQueue.Count == _traceMessageQueueMaxLength)
					{
						_traceMessageQueue.Dequeue();
					}
					_traceMessageQueue.Enqueue(new Tracer.TraceObject(level, line));
				}				
				
				if(_traceToFile)
				{
					OpenTrace();
					// OpenTrace leaves the writer null and turns file tracing off when the file
					// cannot be opened.
					if (_traceWriter != null)
					{      
						_traceWriter.WriteLine (line);

						switch(_flushType)
						{
							case LogFlushType.AutoClose:
							{
								_traceWriter.Close();
								_traceWriter = null;
								break;
							}
							case LogFlushType.AutoBuffer:
							{
								TraceBufferLines++;
								break;
							}
							case LogFlushType.AutoFlush:
							{
								_traceWriter.Flush();
								break;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				if (_traceWriter != null)
				{
					try { 
						// The writer may already be disposed after a failed write; that exception
						// is swallowed so the cleanup itself never throws.
						_traceWriter.Close();	
					} catch (ObjectDisposedException) {
					}
					_traceWriter = null;
				}
			}
		} // Trace()

		/// <summary>
		/// Returns queued traces oldest first and empties the queue, so each message is handed out
		/// only once.
		/// </summary>
		public static Tracer.TraceObject[] GetTraces()
		{
			Tracer.TraceObject[] ret;
			object[] tempArray;

			lock(_traceMessageQueue.SyncRoot)
			{
				tempArray = _traceMessageQueue.ToArray ();
				ret = new Tracer.TraceObject[tempArray.Length];
				tempArray.CopyTo (ret, 0);
				_traceMessageQueue.Clear();
			}

			return ret;
		}

		/// <summary>
		/// Private open utility
		/// </summary>
		private static void OpenLog ()
		{
			if(!Enabled)
			{
				return;
			}

			if (_logWriter == null)
			{    
				try
				{
					// Opened in append mode so restarts on the same day keep adding to the same
					// file; open errors are swallowed and the writer stays null.
					_logWriter = new StreamWriter (LogFilePath, true);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Private open utility
		/// </summary>
		private static void OpenTrace ()
		{
			if(!Enabled)
			{
				return ;
			}
			

			if (_traceWriter == null)
			{    
				try
				{
					_traceWriter = new StreamWriter (TraceFilePath, true);
				}
				catch (Exception)
				{
					_traceToFile = false;
				}
			}
		}
	}
}
