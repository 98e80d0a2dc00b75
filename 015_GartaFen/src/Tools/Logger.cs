using System;
using System.IO;
using System.Text;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;

using System.Drawing.Design;

using GartaFen.Core;
using GartaFen.Core.Utils;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Hardware;
using GartaFen.Editor;
using GartaFen.Transactions;
using GartaFen.Attributes.Type;

/// Allows your script to incorporate a logger feature to permit you to check its behaviour
namespace GartaFen.Tools
{
    /// <summary>It is useful to have a record of everything that has happened once your project is exhibited for a while. 
    /// This Autologger lets you record certain parts of your scripting to a log file. 
    /// You can configure which objects and actions are logged by going to the designer, 
    /// selecting the Autologger instance, 
    /// right clicking and selecting "Configure Logger". 
    /// By default the log file is log.txt in the _Logger folder of the mediascape's content folder
    /// </summary>
    [GartaFen.Attributes.Type.ProjectIcon("logger.gif", "logger32.gif")]
    [Description("Allows certain objects to automatically output information to a specially formatted log file.")]
    public class Logger : BaseScriptObject, ITools, IScriptObject, INeedsDisposing, IEditorCommands
    {
        // Fields
        private StreamWriter _logStream;
        private Hashtable _logList;
        private ArrayList _logListSerializableForm;
        private string _filename = "log";
        private bool _disposed;
        private System.Reflection.MethodInfo _speechMethod;
        private IScriptObject _speech;

        /// <summary>Creates the logger and hooks it to handler and method invocations.</summary>
        public Logger()
        {
            // Both subscriptions are to static events, so they keep this logger alive and logging
            // until Dispose removes them; each new instance adds its own pair.
            Handler.BeforeInvoke += new EventHandler(Handler_Invoked);
            MediascapeManager.OnMethodInvoked += new MethodInvoked(Method_Invoked);
            _logList = new Hashtable();
            _logListSerializableForm = new ArrayList();
        }



        /// <summary>Called by MediascapeManager in response to Disposing the Mediascape</summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;

                // Removing a newly built delegate works because delegate equality compares target
                // and method, so this matches the one added in the constructor.
                Handler.BeforeInvoke -= new EventHandler(Handler_Invoked);
                MediascapeManager.OnMethodInvoked -= new MethodInvoked(Method_Invoked);

                // After Dispose these are null, so LogList, LoggedEvents and the event handlers
                // would throw if still reached; the flag above makes a second Dispose a no-op.
                _logList = null;
                _logListSerializableForm = null;

                if (_logStream != null)
                {
                    _logStream.Close();
                    _logStream = null;
                }
            }
        }

        /// <summary>Writes a line to the log window.</summary>
        /// <remarks>This message will NOT be written to the log file. For that you must call LogToFile instead
        /// </remarks>
        [Description("Outputs a message to the log window only. The message will NOT be written to the log file - use LogToFile for this.")]
        public void Log([Description("The message to output")]string message)
        {
            if (message == null)
            {
                Tracer.Log("Can't log nothing.");
            }
            else
            {
                Tracer.Log(message);
            }
        }

        /// <summary>Writes the message to the log window and to the log file.</summary>
        [Description("Writes message to the log file. Will also output to the log window")]
        public void LogToFile([Description("The message to output")]string message)
        {
            if (message == null)
            {
                Tracer.Log("Can't log nothing.");
            }
            else
            {
                Tracer.Log(message);
                // The leading comma makes the line read time,message once WriteToFile puts the
                // timestamp in front.
                WriteToFile("," + message);
            }
        }

        /// <summary>Deprecated - use LogToFile instead.</summary>
        [Browsable(false)]
        [Description("Use WriteToFile instead")]
        [Depreciated]
        public void WriteHeader(params object[] parameters)
        {
            // The line becomes ",HEADER,p1,p2..." and after the timestamp reads e.g.
            // "14:03:22,HEADER,Door,3".
            StringBuilder newLine = new StringBuilder();
            newLine.Append(",HEADER");
            ParametersToString(parameters, newLine);
            string line = newLine.ToString();

            Tracer.Log(line);            
            WriteToFile(line);
        }

        /// <summary>Deprecated - use LogToFile instead.</summary>
        [Depreciated]
        [Description("Use LogToFile instead")]
        [Browsable(false)]
        public void WriteFooter(params object[] parameters)
        {
            StringBuilder newLine = new StringBuilder();
            newLine.Append(",FOOTER");
            ParametersToString(parameters, newLine);
            string line = newLine.ToString();

            Tracer.Log(line);
            WriteToFile(line);
        }

        private void WriteToFile(string data)
        {
            // make sure we are in the right thread!
            if (Thread.CurrentThread != MainThreadControl.Instance.MainThread)
            {
                // The error is only reported; execution carries on and the line is still written
                // even off the main thread.
                Tracer.Error("Error: can't log this line as we are in the wrong thread: " + data);
            }

            // only works in the Editor or the Emulator!
            if (MediascapeManager.EaselMode != ToolkitMode.Editor && MediascapeManager.EaselMode != ToolkitMode.Emulator)
                return;

            // The file is opened lazily on the first write and kept open; changing Filename closes
            // it so the next write opens the new name.
            if (_logStream == null)
            {
                string t = "";
                try
                {
                    // The path is ProjectDirectory, then the content folder, then _Logger, then
                    // Filename plus ".txt", e.g. Filename "log" gives ...\_Logger\log.txt.
                    t = Path.Combine(Path.Combine(Path.Combine(MediascapeManager.ProjectDirectory, MediascapeManager.Mediascape.Header.ContentFolder), "_Logger"), Filename + ".txt");
                    string directory = Path.GetDirectoryName(t);
                    if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
                    // true appends, so earlier runs are kept in the same file.
                    _logStream = new StreamWriter(t, true);
                    _logStream.AutoFlush = true;

                }
                catch (Exception e)
                {
                    // If opening fails the stream stays null, so this line is dropped and the open
                    // is tried again on every later write.
                    Tracer.CriticalError("Error: Can't open log file: '{0}'. {1}", t, e.ToString());
                }
            }
            if (_logStream != null)
            {
                // Only the time of day is stamped, so lines from different days in the appended
                // file cannot be told apart by this field.
                string build = DateTime.Now.ToString("HH:mm:ss") + data;
                _logStream.WriteLine(build);
                // flush not really needed as we autoflush, but it doesnt't seem to be doing that
                _logStream.BaseStream.Flush();
            }


        }

        private void Handler_Invoked(object sender, EventArgs e)
        {
            Handler handler = sender as Handler;
            Handler.HandlerInvokedEventArgs args = e as Handler.HandlerInvokedEventArgs;
            if (handler == null || args == null)
                return;

            // Keys are the owner's full type name plus "." plus the handler name, the same form
            // LogList is rebuilt into.
            Type type = args.Owner.GetType();

            if (LogList.ContainsKey(type.FullName + "." + handler.Name))
            {
                StringBuilder newLine = new StringBuilder();
                newLine.Append(",");
                // E marks a handler (event) line; Method_Invoked writes A for actions. Format:
                // time,TypeName,ObjectName,E,HandlerName,params...
                newLine.AppendFormat("{0},{1},E,{2}", type.Name, args.Owner.Name, handler.Name);
                ParametersToString(args.ParameterValues, newLine);
                WriteToFile(newLine.ToString());
            }
        }

        /// <summary>To help us log any method invoked of any ScriptObjectAsset</summary>
        /// <param name="sender">Sender of the method</param>
        /// <param name="method">The MethodInfo object</param>
        /// <param name="parameters">The parameter to the method</param>
        private void Method_Invoked(object sender, System.Reflection.MethodInfo method, params Object[] parameters)
        {
            if (sender == null) return;
            Type senderType = sender.GetType();


            IScriptObject senderIScript = sender as IScriptObject;
            if (senderIScript == null) return;

            // Only senders that are script objects and whose type and method are ticked in LogList
            // are written.
            if (LogList.ContainsKey(senderType.FullName + "." + method.Name))
            {
                StringBuilder newLine = new StringBuilder();
                newLine.Append(",");

                newLine.AppendFormat("{0},{1},A,{2}", senderType.Name, senderIScript.Name, method.Name);

                ParametersToString(parameters, newLine);

                WriteToFile(newLine.ToString());
            }

        }

        private void ParametersToString(object[] parameters, StringBuilder newLine)
        {
            // A null parameters array throws here; a null element is formatted as an empty field.
            foreach (Object parameter in parameters)
            {
                if (parameter is IScriptObject)
                {
                    // Script objects are logged by their Name rather than by ToString, so the line
                    // shows which instance was passed.
                    newLine.Append(string.Format(",{0}", ((IScriptObject)(parameter)).Name));
                }
                else
                {
                    newLine.Append(string.Format(",{0}", parameter));
                }
            }

        }

        /// <summary>The Filename of the log file. Do not include the path, i.e. YourLogFile - Defaults to "log"</summary>
        [Category("Settings"), Description("The filename of the log file, excluding the extension")]
        [XmlAttribute]
        public string Filename
        {
            get { return _filename; }
            set
            {
                // Validation happens before any change, so a rejected name leaves the current file
                // open and the name unchanged.
                Security.CheckFilename(value);
                if (_filename != value)
                {
                    if (_logStream != null)
                    {
                        // Closing here makes the next WriteToFile reopen under the new name;
                        // setting the same name keeps the stream.
                        _logStream.Flush();
                        _logStream.Close();
                        _logStream = null;
                    }
                    _filename = value;
                }
            }
        }

        /// <summary>The list of objects and the specific actions you want to log </summary>
        /// <remarks>This does not need to be set by the Mediascape script</remarks>
        [XmlIgnore, Browsable(false),]       
        public Hashtable LogList
        {
            get
            {
                // if we temporarily have an empty deserialised list, reconstruct it
                if (_logList.Count == 0)
                {
                    foreach (LoggedEvent loggedEvent in _logListSerializableForm)
                    {
                        // Entries store only the short type name; types whose short name no longer
                        // resolves are dropped silently, and only the first match is used.
                        Type[] types = TypeUtils.GetScriptObjectTypesFromShortName(loggedEvent.ScriptObject, true);
                        if (types != null && types.Length > 0)
                            _logList.Add(types[0].FullName + "." + loggedEvent.Action, true);
                    }
                }
                return _logList;
            }
            set { _logList = value; }
        }

        /// <summary>Used to transfer the information about which actions are logged between the authoring PC and the Studio</summary>
        [Browsable(false)]
        public ArrayList LoggedEvents
        {
            get
            {
                // Reading this property rebuilds the serialized list from LogList, so it always
                // reflects the current table.
                _logListSerializableForm = new ArrayList();
                // take existing Hashtable and paste its entries into our serializable list
                string loggedEvent;
                string[] s;
                foreach (DictionaryEntry de in LogList)
                {
                    loggedEvent = (string)de.Key;
                    // Keys are split on every dot; the last two parts give the short type name and
                    // the action, e.g. "A.B.Door.Open" gives Door and Open.
                    s = loggedEvent.Split('.');
                    if (s.Length > 1)
                    {
                        LoggedEvent logged = new LoggedEvent();
                        logged.ScriptObject = s[s.Length - 2];
                        logged.Action = s[s.Length - 1];
                        _logListSerializableForm.Add(logged);
                    }

                }
                return _logListSerializableForm;
            }
            set
            {
                _logListSerializableForm = value;
                // Clearing the table makes the next LogList read rebuild it from the list just
                // assigned.
                _logList.Clear();
            }
        }

        private void Command_ConfigureLogger(object sender, EventArgs e)
        {
            if (this != null)
            {
                ConfigureAutoLoggerFrom cal = new ConfigureAutoLoggerFrom();
                if (LogList == null) cal.CheckedList = new Hashtable();
                else cal.CheckedList = LogList.Clone() as Hashtable;
                if (cal.ShowDialog() == DialogResult.OK)
                {
                    Transaction transaction = new Transaction("Configure AutoLogger");
                    // The new table goes through a transaction instead of a direct assignment, so
                    // the change is handled like other designer edits.
                    transaction.AddEdit(new PropertyEdit(this, "LogList", cal.CheckedList));

                    transaction.Send();

                }

            }
        }

        /// <summary>Access the menu commands for this object</summary>
        /// <remarks>This doesn't need to be called by Mediascape script</remarks>
        [Browsable(false)]
        public GartaFen.Editor.CommandEntry[] Commands
        {
            get
            {
                return new CommandEntry[] 
            {
                new CommandEntry("Configure Logger", Command_ConfigureLogger, "Allows you to select which parts of the script get logged by this Autologger." , "folder.gif", this)
            };
            }
        }

        /// <summary>Double clicking a logger will open configure logger window</summary>
        /// <remarks>This doesn't need to be called by Mediascape script</remarks>
        [Browsable(false)]
        public void DoubleClick()
        {
            this.Command_ConfigureLogger(this, EventArgs.Empty);
        }
    }

    /// <summary>Type converter that returns the names of all AutoLogger objects in the mediascape</summary>
    internal class AutoLoggerConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return (true);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return (true);
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList al = new ArrayList();
            al.Add("Not Logged");
            Mediascape mediascape = MediascapeManager.Mediascape;
            if (mediascape != null)
            {
                // Only objects of this type name are listed; "Not Logged" is always the first
                // choice.
                IScriptObject[] logger = mediascape.GetScriptObjectsOfType(typeof(Logger).FullName);

                foreach (IScriptObject i in logger)
                {
                    al.Add(i.Name);
                }
            }
            return new TypeConverter.StandardValuesCollection(al);
        }
    }

}
