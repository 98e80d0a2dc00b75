using System;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using PaxScript.Net;
using System.Xml;


namespace CSSCRIPT
{
    /// <summary>
    /// Runs one script file through a PaxScripter, exposes the helper objects to it, and can cache
    /// the compiled module beside the script.
    /// </summary>
    class ScriptRunner
    {
        private string sFilePath;
        
        private PaxScripter scripter = new PaxScripter();

        private ToolBoxLib.SystemClass system = new ToolBoxLib.SystemClass();
        private PcdDataConverter pcddataconverter = new PcdDataConverter();
        private ToolBoxLib.TuxClass tux = new ToolBoxLib.TuxClass();

        public bool ShowErrors = true;
        public bool ShowWarnings = false;
        public bool Silent = false;

        public string Name { get { return sFilePath; } set { sFilePath = value; } }

        /// <summary>
        /// Params and LogFile live on the system object, so a script reading TorderiaSystem sees the
        /// same values the host uses.
        /// </summary>
        public string Params { get { return system.CommandLine; } set { system.CommandLine = value; } }
        public string LogFile { get { return system.LogFile; } set { system.LogFile = value; } }

        /// <summary>
        /// Opens and closes the file for every message, appending when it already exists. The path
        /// is relative to the current directory and must not be empty, because StreamWriter rejects
        /// an empty path.
        /// </summary>
        public void Log(string logMessage)
        {
            string text = string.Empty;
            string path = LogFile;
            text = $"{DateTime.Now}: {logMessage}";

            // check if file exists
            StreamWriter writer;

            if (!File.Exists(path))
            {
                writer = new StreamWriter(path);
            }
            else
            {
                writer = File.AppendText(path);
            }

            // write the text into our file and close it
            writer.WriteLine(text);
            writer.Close();
        }


        /// <summary>
        /// Scans comments for directives such as "//css_reference Foo.dll;" or "//css_compiled
        /// true;". The text is split on single spaces and only the first two tokens are used, so a
        /// directive without an argument is ignored. This runs before compiling, so referenced
        /// assemblies are registered in time.
        /// </summary>
        private void ParseCsScript(PaxScripter scripter, string path, ref bool fCompile)
        {
            using (StreamReader sr = new StreamReader(path, System.Text.Encoding.UTF8))
            {
                Regex commentPattern = new Regex(@"(\/\*([^*]|[\r\n]|(\*+([^*\/]|[\r\n])))*\*+\/)|(\/\/.*)");
                Regex referencePattern;


                string s = sr.ReadToEnd();
                foreach (Match matchlongcomment in commentPattern.Matches(s))
                {
                    referencePattern = new Regex(@"\/\/css_(.*);");
                    foreach (Match r in referencePattern.Matches(matchlongcomment.Value))
                    {
                        string[] toks = r.Groups[1].ToString().Split(' ');
                        if (toks.Length > 1)
                        {
                            switch (toks[0].ToLower())
                            {
                                case "reference":
                                    try
                                    {
                                        // A name ending in .dll is loaded as a file, and anything
                                        // else is resolved by partial assembly name. Only
                                        // IOException is caught here.
                                        if (toks[1].EndsWith(".dll"))
                                        {
                                            scripter.RegisterAssembly(toks[1]);
                                        }
                                        else
                                        {
                                            scripter.RegisterAssemblyWithPartialName(toks[1]);
                                        }
                                    }
                                    catch (IOException)
                                    {
                                        Console.WriteLine("FAILED: Assembly Not Found!");
                                    }
                                    break;
                                case "compiled":
                                    // Can only switch caching on. The check is case-insensitive,
                                    // and "false" leaves the flag as it was.
                                    if ("true" == toks[1].ToLower())
                                    {
                                        fCompile = true;
                                    }
                                    Console.WriteLine("css_compiled = " + fCompile.ToString());
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the 16-byte MD5 of the file, which heads the .bin cache file.
        /// </summary>
        private byte[] CreateMD5FromFile(string file)
        {
            byte[] retVal = new byte[1];
            using (MD5 md5 = MD5.Create())
            {
                using (FileStream stream = File.OpenRead(file))
                {
                    retVal = md5.ComputeHash(stream);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Main Entry Point...
        /// </summary>
        public void Execute()
        {
            // fUseCompiled comes from the //css_compiled directive. fStoreCompiled stays true
            // unless a cache with a matching hash is loaded.
            bool fUseCompiled = false;
            bool fStoreCompiled = false;
            byte[] MD5Cs = null;

            scripter.Reset();

            // References to external library
            scripter.RegisterAssembly(typeof(XmlDocument).Assembly);
            scripter.RegisterAssembly(typeof(System.IO.MemoryStream).Assembly);
            scripter.RegisterAssembly(typeof(System.Threading.Thread).Assembly);
            scripter.RegisterAssembly(typeof(System.Net.IPAddress).Assembly);
            scripter.RegisterAssembly(typeof(Microsoft.Win32.Registry).Assembly);
            scripter.RegisterAssembly(typeof(EventArgs).Assembly);
            scripter.RegisterAssembly(typeof(EventHandler).Assembly);
            scripter.RegisterAssembly(typeof(System.Runtime.InteropServices.GCHandle).Assembly);
            scripter.RegisterAssembly(typeof(System.Diagnostics.Process).Assembly);
            scripter.RegisterAssemblyWithPartialName("System");
            scripter.RegisterAssemblyWithPartialName("System.Windows.Forms");
            scripter.RegisterAssemblyWithPartialName("System.Drawing");

            // Use this object to grant script access to the main forms events
            scripter.RegisterEventHandler(typeof(System.EventHandler), "Tick", (Delegate)new EventHandler(OnTimerTick));
            scripter.RegisterEventHandler(typeof(EventHandler), "Load", (Delegate)new EventHandler(OnFormLoad));
            scripter.RegisterEventHandler(typeof(EventHandler), "Closed", (Delegate)new EventHandler(OnFormClosed));
            scripter.RegisterEventHandler(typeof(EventHandler), "GotFocus", (Delegate)new EventHandler(OnGotFocus));
            scripter.RegisterEventHandler(typeof(EventHandler), "LostFocus", (Delegate)new EventHandler(OnLostFocus));
            scripter.RegisterEventHandler(typeof(KeyEventHandler), "KeyUp", (Delegate)new KeyEventHandler(OnKeyUp));
            scripter.RegisterEventHandler(typeof(KeyEventHandler), "KeyDown", (Delegate)new KeyEventHandler(OnKeyDown));
            scripter.RegisterEventHandler(typeof(KeyPressEventHandler), "KeyPress", (Delegate)new KeyPressEventHandler(OnKeyPress));
            // Scripts reach the host helpers through these names.
            scripter.RegisterInstance("TorderiaSystem", system);
            scripter.RegisterInstance("TorderiaTux", tux);
            scripter.RegisterInstance("PcdDataConverter", pcddataconverter);

            ParseCsScript(this.scripter, Name, ref fUseCompiled);

            scripter.AddModule("main");
            scripter.AddCodeFromFile("main", this.Name);

            // The cache file sits next to the script, so my.cs gives my.cs.bin. It holds the
            // 16-byte MD5 of the source, then the saved module.
            string sBinaryFile = Name + ".bin";

            if (fUseCompiled)
            {
                fStoreCompiled = true;
                MD5Cs = CreateMD5FromFile(Name);

                if (File.Exists(sBinaryFile))
                {
                    using (FileStream fs = new FileStream(sBinaryFile, FileMode.Open, FileAccess.Read))
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        byte[] MD5Bin = reader.ReadBytes(16);

                        string MD5CsAsText = BitConverter.ToString(MD5Cs, 0, 16);
                        string MD5BinAsText = BitConverter.ToString(MD5Bin, 0, 16);

                        // Both hashes are written as hex, so only equal bytes give equal
                        // text. Any edit to the script changes the hash and forces a
                        // recompile.
                        if (MD5CsAsText == MD5BinAsText)
                        {
                            Console.WriteLine("Loading compiled module from file [" + sBinaryFile + "]");
                            // The reader has already consumed the 16-byte hash, so loading starts
                            // at the module data.
                            scripter.LoadCompiledModule("main", reader.BaseStream);
                            fStoreCompiled = false;
                        }
                    }
                }
            }
            // Reached when caching is on and the cache is missing or stale. FileMode.Create
            // truncates the old file. The hash is written first so the layout matches what the
            // reader above expects.
            if (fStoreCompiled)
            {
                using (FileStream fs = new FileStream(sBinaryFile, FileMode.Create, FileAccess.Write))
                using (BinaryWriter writer = new BinaryWriter(fs))
                {
                    writer.Write(MD5Cs);
                    Console.WriteLine("Compiling...");
                    scripter.Compile();

                    Console.WriteLine("Saving compiled module to file [" + sBinaryFile + "]");
                    scripter.SaveCompiledModule("main", writer.BaseStream);
                }
            }

            // Run it...
            try
            {
                // Exceptions are only printed, so the error and warning reports below still run.
                scripter.Run(RunMode.Run);
            }
            catch (Exception e)
            {
                Console.WriteLine("" + e);
            }

            // show runtime warnings or error in dialogs
            if (scripter.HasErrors && ShowErrors)
            {
                ShowErrorText();
            }
            
            if (scripter.HasWarnings && ShowWarnings)
            {
                ShowWarningText();
            }
        }

        /// <summary>
        /// When Silent is set, the text goes to csscript_errors.txt in the current directory,
        /// replacing it each run. Otherwise a modal dialog blocks until it is closed.
        /// </summary>
        private void ShowErrorText()
        {
            string sErrors = this.BuildErrorText(scripter);
            InformationForm frm;
            if (!Silent)
            {
                frm = new InformationForm();
                frm.Text = "CSScript runtime exceptions found!";
                frm.labelText.Text = "Exception errors:";
                frm.textboxError.Text = sErrors;
                frm.ShowDialog();
                return;
            }
            StreamWriter sw = new StreamWriter("csscript_errors.txt");
            sw.Write(sErrors);
            sw.Close();
        }
        /// <summary>
        /// Same as ShowErrorText, but writes csscript_warnings.txt when Silent is set.
        /// </summary>
        private void ShowWarningText()
        {
            string sWarnings = this.BuildWarningText(scripter);
            InformationForm frm;
            if (!Silent)
            {
                frm = new InformationForm();
                frm.Text = "CSScript build warnings found!";
                frm.labelText.Text = "Warnings:";
                frm.textboxError.Text = sWarnings;
                frm.ShowDialog();
                return;
            }
            StreamWriter sw = new StreamWriter("csscript_warnings.txt");
            sw.Write(sWarnings);
            sw.Close();
        }

        // *************************************************************************
        // 
        //
        //  Following routines are only here to give the script futher access
        //  to the enclosing app. Basically - adding another
        //
        //
        // *************************************************************************

        private void OnKeyUp(object sender, KeyEventArgs x)
        {
            // Forwards a host event to the script handler registered under "KeyUp". The handlers
            // below do the same for their own names.
            scripter.ApplyDelegate("KeyUp", new object[] { sender, x });
        }

        private  void OnKeyDown(object sender, KeyEventArgs x)
        {
            scripter.ApplyDelegate("KeyDown", new object[] { sender, x });
        }

        private  void OnKeyPress(object sender, KeyPressEventArgs x)
        {
            scripter.ApplyDelegate("KeyPress", new object[] { sender, x });
        }

        private   void OnFormLoad(object sender, EventArgs x)
        {
            scripter.ApplyDelegate("Load", new object[] { sender, x });
        }

        private  void OnFormClosed(object sender, EventArgs x)
        {
            scripter.ApplyDelegate("Closed", new object[] { sender, x });
        }

        private  void OnTimerTick(object sender, EventArgs x)
        {
            scripter.ApplyDelegate("Tick", new object[] { sender, x });
        }

        private  void OnLostFocus(object sender, EventArgs x)
        {
            scripter.ApplyDelegate("LostFocus", new object[] { sender, x });
        }

        private  void OnGotFocus(object sender, EventArgs x)
        {
            scripter.ApplyDelegate("GotFocus", new object[] { sender, x });
        }

        /// <summary>
        /// Warnings are numbered from 1, and each block ends with a blank line.
        /// </summary>
        private string BuildWarningText(PaxScripter scripter)
        {
            string sWarnings = "";
            int iWarning = 1;
            foreach (ScriptError err in scripter.Warning_List)
            {
                sWarnings = sWarnings + "Warning #" + iWarning + ": \r\n";
                sWarnings = sWarnings + "Message: " + err.Message + "\r\n";
                sWarnings = sWarnings + "Module: " + err.ModuleName + "\r\n";
                sWarnings = sWarnings + "Line: " + err.Line + "\r\n";
                sWarnings = sWarnings + "Line #: " + err.LineNumber + "\r\n\r\n";
                iWarning++;
            }
            return sWarnings;
        }

        /// <summary>
        /// Each error entry repeats the script file name. The call stack is added when present, and
        /// each CallView read is guarded so one bad record adds a note instead of losing the whole
        /// text.
        /// </summary>
        private string BuildErrorText(PaxScripter scripter)
        {
            string sErrors = "";
            int iError = 1;
            foreach (ScriptError err in scripter.Error_List)
            {
                sErrors = sErrors + "File Name: " + Name + "\r\n";
                sErrors = sErrors + "Error #: " + iError + ": \r\n";
                sErrors = sErrors + "Message: " + err.Message + "\r\n";
                sErrors = sErrors + "Module: " + err.ModuleName + "\r\n";
                sErrors = sErrors + "Line: " + err.Line + "\r\n";
                sErrors = sErrors + "Line #: " + err.LineNumber + "\r\n\r\n";
                sErrors = sErrors + "\r\n";
                iError++;
            }
            if (scripter.Call_Stack.Count > 0)
            {
                sErrors = sErrors + "CallStack:\r\n";
                foreach (CallStackRec rec in scripter.Call_Stack)
                {
                    try
                    {
                        sErrors = sErrors + rec.CallView + "\r\n";
                    }
                    catch (Exception e1)
                    {
                        sErrors = sErrors + "CallStack not available [" + e1.Message + "]\r\n\r\n";
                    }
                }
            }
            return sErrors;
        }

        /// <summary>
        /// ShowHelp...
        /// </summary>
        public void ShowHelp(string sShowText)
        {
            // Modal, so it blocks until the user presses OK.
            MessageBox.Show(sShowText, "CSSCRIPT Help", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        }
    }
}
