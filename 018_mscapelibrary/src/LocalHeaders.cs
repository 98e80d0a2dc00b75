/*
 * Keeps the script headers read from the .msl files in one local folder and hands them to the UI
 * as a single dictionary. Update queues Thread_UpdateLocalHeaders on the thread pool. That method
 * reuses headers already held for the same path and loads the rest. It then posts the new
 * dictionary and the Finished event to the main form's thread. While a scan runs, SetLocalFolder
 * and Update set _stopThread and queue their work in _actionList, which is executed on the UI
 * thread when the scan ends.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using static GartaFen.Core.Mediascape;
using mscapelibrary.Utilities;
using GartaFen.Core;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using XPTable.Models;
using GartaFen.Core.Utils;
using GartaFen.EditorLib.ActiveSync;
using System.Runtime.CompilerServices;
using OpenNETCF.Desktop.Communication;
using mscapelibrary.Properties;
using MscapeMessageBox = mscapelibrary.Forms.MessageBox;

namespace mscapelibrary
{
    [DesignTimeVisible(false)]
    internal class LocalHeaders:IMediascapes
    {
        #region Constructors
        /// <summary>
        /// mainForm is used for BeginInvoke, so worker results reach handlers on that form's
        /// thread; BeginInvoke needs the form's handle to exist.
        /// </summary>
        public LocalHeaders(Form mainForm)
        {
            _mainForm = mainForm;
        }
        #endregion
        #region Members
        /// <summary>
        /// Keyed by full .msl path; it is also the cache that the next scan copies entries from. It
        /// is replaced as a whole and never modified in place.
        /// </summary>
        private Dictionary<string, MscapeInfo> _localHeaders = new Dictionary<string,MscapeInfo>();
        private string _localFolder;
        private bool _running;
        /// <summary>
        /// Polled by the worker after each newly loaded header; when set, the scan returns without
        /// publishing what it found.
        /// </summary>
        private bool _stopThread;
        private ActionList _actionList = new ActionList();
        private Form _mainForm;
        #endregion
        #region Events

        public event EventHandler Finished;
        public event HeadersUpdatedEventHandler HeadersUpdated;
        public delegate void HeadersUpdatedEventHandler(Dictionary<string, MscapeInfo> headers);
      
        #endregion
        #region Methods

        /// <summary>
        /// If a scan is running, the change is not applied now: _stopThread ends the scan without
        /// publishing, and the action runs from _actionList once the scan's finally callback
        /// executes.
        /// </summary>
        public void SetLocalFolder(string path, bool isLibrary)
        {
            LocalFolderActionParams param =
                        new LocalFolderActionParams(path, isLibrary);

            if (!_running)
            {
                SetLocalFolderAction(param);
            }
            else
            {
                _stopThread = true;
                _actionList.Add(SetLocalFolderAction, param);
            }
        }

        /// <summary>
        /// Empties the list and tells listeners at once. Because _localHeaders is new, the next
        /// scan reloads every file. It does not start a scan; Update must be called, and Update
        /// resets _stopThread.
        /// </summary>
        public void SetLocalFolderAction(object p)
        {
            LocalFolderActionParams param =
                         (LocalFolderActionParams)p;

            _localFolder = param.Path;
            _stopThread = true;
            _localHeaders = new Dictionary<string, MscapeInfo>();

            Tracer.Information("LocalHeaders.SetLocalFolderAction. Clearing list");
            if (HeadersUpdated != null)
            {
                this.HeadersUpdated(_localHeaders);
            }

            //
            // Create folder if this is the library
            //
            if (param.IsLibrary && !Directory.Exists(_localFolder))
            {
                // Only a library folder is created. A missing non-library folder makes the later
                // scan's GetFiles throw, which is reported through that method's message box.
                try { Directory.CreateDirectory(_localFolder); }
                catch(Exception ex)
                {
                    MscapeMessageBox.Show(Strings.CannotCreateLibraryFolder + ex.Message, Strings.CriticalError, 
                                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        public string LocalFolder { get { return _localFolder; } }

        private void Thread_UpdateLocalHeaders(object state)
        {
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "Updating Local Headers";

            _running = true;
            try
            {
                // A null or missing _localFolder throws here. The catch shows a message, and the
                // finally block still raises Finished.
                string[] scriptPaths = Directory.GetFiles(_localFolder, "*.msl");
                Dictionary<string, MscapeInfo> headers =
                    new Dictionary<string, MscapeInfo>();

                for (int i = 0; i < scriptPaths.Length; i++)
                {
                    string scriptPath = scriptPaths[i];

                    // Entries are reused by path without rereading the file, so a header edited on
                    // disk since it was loaded keeps its old data until the folder is set again.
                    if (_localHeaders.ContainsKey(scriptPath))
                    {
                        //
                        // No need to reload this header
                        //
                        headers.Add(scriptPath, _localHeaders[scriptPath]);
                        continue;
                    }

                    ScriptHeader scriptHeader = GartaFen.Core.Mediascape.LoadScriptHeader( scriptPath );
                    
                    if (scriptHeader != null)
                    {
                        //
                        // If Mediascape has not title, use app file name (without extension)
                        //
                        if (scriptHeader.Title == string.Empty)
                        {
                            scriptHeader.Title = System.IO.Path.GetFileNameWithoutExtension(scriptPath);
                        }

                        DateTime time = new DateTime();
                        try { time = File.GetLastWriteTime(scriptPath); }
                        catch (Exception ex)
                        {
                            Tracer.Error("Can't get last modified time for " + scriptPath + ". " + ex.Message);
                        }
                        MscapeInfo item = new MscapeInfo(string.Empty, scriptPath, scriptHeader, true, time);

                        headers.Add(scriptPath,
                                        item);

                        Tracer.Information("Found mediascape {0}", scriptHeader.Title);
                     
                        // This is checked only after a fresh load, not after cached or unreadable
                        // files. Returning skips posting the partial list, but the finally block
                        // below still runs.
                        if (_stopThread)
                        {
                            return;
                        }
                    }
                }

                //
                // UI Events must be invoked -- from the main thread
                //
                Tracer.Information("LocalHeaders.Thread_UpdateLocalHeaders. Updating list (start async)");
                // _localHeaders is replaced on the UI thread. Once the scan reaches this point, a
                // later stop request no longer prevents publishing.
                _mainForm.BeginInvoke(
                        new HeadersUpdatedEventHandler(
                            delegate(Dictionary<string, MscapeInfo> headers2)
                            {
                                _localHeaders = headers2;
                                Tracer.Information("LocalHeaders.Thread_UpdateLocalHeaders. Updating list (end async)");
                                if (HeadersUpdated != null)
                                {
                                    this.HeadersUpdated(headers2);
                                }
                            }
                        ),
                    new object[] { headers } 
                );
            }
            catch (Exception ex) { MscapeMessageBox.Show(ex.Message, Strings.ErrorCannotReadMediascapesFromDrive); }
            finally
            {
                // Cleared on the worker thread before the posted Finished callback runs, so an
                // Update in that gap starts a new scan directly rather than queuing one.
                _running = false;
                Tracer.Information("LocalHeaders.Thread_UpdateLocalHeaders. Firing Finished (start async)");
                _mainForm.BeginInvoke(
                    new MethodInvoker(
                        delegate
                        {
                            Tracer.Information("LocalHeaders.Thread_UpdateLocalHeaders. Firing Finished (end async)");
                            if (Finished != null)
                            {
                                this.Finished(this, EventArgs.Empty);
                            }
                            // This runs after the HeadersUpdated callback posted above, since both
                            // go through the same form's message queue in order.
                            _actionList.Execute();
                        }
                    )
                );
            }
        }

        public void Update()
        {
            if (!_running)
            {
                _stopThread = false;
                // Set before queuing rather than when the worker starts, so a second call made
                // before the thread runs takes the queuing branch.
                _running = true;
                ThreadPool.QueueUserWorkItem(Thread_UpdateLocalHeaders);
            }
            else
            {
                _stopThread = true;
                _actionList.Add(
                    delegate (object x)
                    {
                        _running = true;
                        _stopThread = false;
                        ThreadPool.QueueUserWorkItem(Thread_UpdateLocalHeaders);
                    }, null);
            }
        }
        #endregion

        /// <summary>
        /// Bundles both arguments so SetLocalFolderAction fits the single object parameter that
        /// _actionList entries take.
        /// </summary>
        internal class LocalFolderActionParams
        {
            public LocalFolderActionParams(string path, bool isLibrary)
            {
                _path = path;
                _isLibrary = isLibrary;
            }

            public string Path { get { return _path; } }
            public bool IsLibrary { get { return _isLibrary; } }

            private string _path;
            private bool _isLibrary;
        }

    }
}
