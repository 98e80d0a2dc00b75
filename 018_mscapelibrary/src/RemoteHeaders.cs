/*
 * Mirrors the .msl scripts in a folder on a device reached over RAPI into a local temporary folder
 * and reports their headers one at a time. Update queues Thread_UpdateRemoteHeaders on the thread
 * pool. That method clears the list on the UI thread and lists the device's mediascapes. For each
 * one, it copies the script and its _icon.jpg when the local copy is out of date, loads the header
 * from the local copy and raises NewHeader synchronously on the UI thread. Every call on _rapi is
 * made inside lock(_rapiLock). While a scan runs, SetRemoteFolder and Update set _stopThread and
 * queue their work in _actionList, which runs on the UI thread after the scan's finally block.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using OpenNETCF.Desktop.Communication;
using System.IO;
using mscapelibrary.Utilities;
using System.Threading;
using GartaFen.EditorLib.ActiveSync;
using System.ComponentModel.Design;
using System.ComponentModel;
using GartaFen.Core;
using System.Diagnostics.CodeAnalysis;
using EaselEditor.Editor;
using static GartaFen.Core.Mediascape;
using System.Windows.Forms;
using GartaFen.Core.Utils;
using mscapelibrary.Properties;

namespace mscapelibrary
{
    [DesignTimeVisible(false)]
    internal class RemoteHeaders
    {
        #region Constructors
        /// <summary>
        /// Any null argument throws ArgumentException. _baseTemporaryFolder is already set by its
        /// field initializer when TemporaryFolder is built from it here.
        /// </summary>
        public RemoteHeaders(RAPI rapi, object rapiLock, Form mainForm)
        {
            if (rapi == null || rapiLock == null || mainForm == null)
            {
                throw new ArgumentException("Ensure all arguments are not null please");
            }
            _mainForm = mainForm;
            _rapi = rapi;
            _rapiLock = rapiLock;
            _temporaryFolderObject = new TemporaryFolder(_baseTemporaryFolder);
        }
        #endregion
        #region Members

        private Dictionary<string, MscapeInfo> _headers = new Dictionary<string, MscapeInfo>();
        private const string _iconFilename = "_icon.jpg";
        private RAPI _rapi;
        /// <summary>
        /// Supplied by the caller and held around each device access, so other users of the same
        /// RAPI connection who lock it do not interleave with this class.
        /// </summary>
        private object _rapiLock;
        private bool _running;
        private ActionList _actionList = new ActionList();
        private string _remoteFolder = ""; //  \\Storage Card\\My Documents   or  \\My Documents
        /// <summary>
        /// The local mirror of the current device folder. It stays null until SetRemoteFolder runs;
        /// a scan started before then fails to create it and returns.
        /// </summary>
        private string _temporaryFolder;
        private string _baseTemporaryFolder = Path.Combine(FileUtils.TemporaryFolder, "RemoteHeaders");
        private Form _mainForm;
        private bool _stopThread;
        private TemporaryFolder _temporaryFolderObject;
        #endregion
        #region Events

        public event NewHeaderEventHandler NewHeader;
        public delegate void NewHeaderEventHandler(string path, MscapeInfo header);
        public event EventHandler HeadersCleared;
        public event EventHandler Finished;
        #endregion
        #region Methods

        /// <summary>
        /// During a scan the change is deferred: _stopThread ends the scan at its next check, and
        /// the action runs from _actionList when the scan's finally callback executes.
        /// </summary>
        public void SetRemoteFolder(string path)
        {
            if (!_running)
            {
                SetRemoteFolderAction(path);
            }
            else
            {
                _stopThread = true;
                _actionList.Add(SetRemoteFolderAction, path);
            }
        }

        /// <summary>
        /// Removing backslashes gives one subfolder name, so \Storage Card\My Documents becomes
        /// Storage CardMy Documents under _baseTemporaryFolder. HeadersCleared is raised on the
        /// caller's thread. No scan is started.
        /// </summary>
        private void SetRemoteFolderAction(object path)
        {
            _remoteFolder = (string)path;
            _stopThread = true;
            _headers = new Dictionary<string, MscapeInfo>();
            _temporaryFolder = Path.Combine( _baseTemporaryFolder, _remoteFolder.Replace("\\","") );
            if (HeadersCleared != null)
            {
                this.HeadersCleared.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Headers are reported one by one through NewHeader rather than as one finished
        /// dictionary, so the UI fills in while files are still being copied.
        /// </summary>
        private void Thread_UpdateRemoteHeaders(object state)
        {
            try
            {
                _running = true;
                
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = "Updating Remote Headers";
                }

                Tracer.Information("RemoteHeaders.Thread_UpdateLocalHeaders. Clearing list.. (start)");

                // Invoke blocks until listeners have handled the clear, so it is processed before
                // any NewHeader from this scan.
                _mainForm.Invoke( new MethodInvoker(
                                            delegate {
                                                        _headers = new Dictionary<string,MscapeInfo>();
                                                        if (HeadersCleared != null)
                                                        {
                                                            this.HeadersCleared.Invoke(this, EventArgs.Empty);
                                                        }
                                                        Tracer.Information("RemoteHeaders.Thread_UpdateLocalHeaders. Clearing list.. (end)");
                                                    }
                                      ) 
                                );

                List<string> mediascapeNames = null;
                lock (_rapiLock)
                {
                    mediascapeNames =
                        ActiveSyncUtils.FindRemoteMediascapes(_rapi, _remoteFolder);
                }

                // A failure ends the scan with a warning. The return still goes through finally,
                // so queued actions run and Finished is raised.
                if (!Directory.Exists(_temporaryFolder))
                {
                    try { Directory.CreateDirectory(_temporaryFolder); }
                    catch (Exception ex)
                    {
                        MessageBox.Show(Strings.CannotCreateFolderError + string.Format("\r\n{0}\r\n{1}", _temporaryFolder, ex.Message),
                            Strings.CriticalError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        return;
                    }
                }

                foreach (string mediascapeName in mediascapeNames)
                {
                    // Keeps the default value when the device file no longer exists. That case
                    // copies nothing and loads whatever local copy an earlier scan left.
                    DateTime time = new DateTime();

                    string mslFile = Path.GetFileName(mediascapeName);
                    string localMslPath = System.IO.Path.Combine(_temporaryFolder, mslFile);

                    //
                    // Read device file information
                    //
                    lock (_rapiLock)
                    {
                        //
                        // Save time value so we can later compare 
                        // with new values
                        //
                        if (_rapi.DeviceFileExists(mediascapeName ))
                        {
                            time = ToActiveSyncCopier.CeGetFileTimeCorrected.GetDeviceFileTime(mediascapeName,
                                                                            RAPI.RAPIFileTime.LastWriteTime);

                            //
                            // Copy file (if the date has changed)
                            //
                            if (FromActiveSyncCopier.IsLocalFileOutOfDate(localMslPath, mediascapeName))
                            {
                                try
                                {
                                    if (File.Exists(localMslPath))
                                    {
                                        File.Delete(localMslPath);
                                    }

                                    _rapi.CopyFileFromDevice(localMslPath, mediascapeName);
                                    FromActiveSyncCopier.SetLocalDateToRemoteDate(localMslPath, mediascapeName);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(Strings.CopyFileFromDeviceError + string.Format("\r\n{0}  ->  {1}\r\n{2}", mediascapeName, localMslPath, ex.Message),
                                            Strings.CriticalError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                    // The old local copy is deleted before the copy is attempted,
                                    // so a failed copy can leave no local file. This skips the
                                    // mediascape, so no NewHeader is raised for it.
                                    continue;
                                }
                            }
                        }
                    }

                    // The header is always read from the local copy. A null result warns and skips
                    // the file.
                    ScriptHeader scriptHeader = LoadScriptHeader(localMslPath);
                    if (scriptHeader == null)
                    {
                        MessageBox.Show(Strings.LoadHeaderError + string.Format("\r\n{0}", localMslPath),
                            Strings.CriticalError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                    else
                    {
                        //
                        // If fileheader has not title, use app file name (without extension)
                        //
                        if (scriptHeader.Title == "")
                        {
                            scriptHeader.Title = Path.GetFileNameWithoutExtension(localMslPath);
                        }

                        //
                        // Create local icon path
                        string remoteIconPath = Path.Combine(
                                                    Path.GetDirectoryName(mediascapeName),
                                                    Path.Combine(
                                                        scriptHeader.ContentFolder,
                                                        _iconFilename)
                                                );

                        // The icon lives in the script's content folder beside the .msl and is
                        // mirrored to the same relative place locally. For example, \My
                        // Documents\walk.msl with ContentFolder walk copies \My
                        // Documents\walk\_icon.jpg to <_temporaryFolder>\walk\_icon.jpg.
                        string localIconFolder = Path.Combine(
                                                            _temporaryFolder,
                                                            scriptHeader.ContentFolder);

                        string localIconPath = Path.Combine(localIconFolder, _iconFilename);

                        //
                        // Copy local icon
                        //
                        lock (_rapiLock)
                        {
                            // ContentFolder comes from the script header. A value with ..
                            // segments, or a rooted one (which replaces the earlier parts in
                            // Path.Combine), could aim outside the mirror. IsInsideFolder then
                            // skips the icon, but the header is still reported.
                            if (IsInsideFolder(localIconPath, _temporaryFolder) && _rapi.DeviceFileExists(remoteIconPath))
                            {
                                //
                                // Copy file (if the date has changed)
                                //
                                if (FromActiveSyncCopier.IsLocalFileOutOfDate(localIconPath, remoteIconPath))
                                {
                                    if (!Directory.Exists(localIconFolder))
                                    {
                                        try { Directory.CreateDirectory(localIconFolder); }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(Strings.CannotCreateFolderError + string.Format("\r\n{0}\r\n{1}", localIconFolder, ex.Message),
                                                Strings.CriticalError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                            // Unlike a failed icon copy, which only warns, failing
                                            // to create the icon folder skips the whole
                                            // mediascape, so no NewHeader is raised.
                                            continue;
                                        }

                                    }
                                    try
                                    {
                                        if (File.Exists(localIconPath))
                                        {
                                            File.Delete(localIconPath);
                                        }

                                        _rapi.CopyFileFromDevice(localIconPath, remoteIconPath);
                                        FromActiveSyncCopier.SetLocalDateToRemoteDate(localIconPath, remoteIconPath);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(Strings.CopyFileFromDeviceError + string.Format("\r\n{0}  ->  {1}\r\n{2}", remoteIconPath, localIconPath, ex.Message),
                                                Strings.CriticalError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                    }

                                }
                            }
                        }

                        //
                        // -- Update list
                        //
                        MscapeInfo item = new MscapeInfo(mediascapeName, "", scriptHeader, false, time);

                        // The outer check avoids a blocking cross-thread call when nobody listens.
                        // The inner check repeats it on the UI thread, because a handler may be
                        // removed in between. Invoke waits for the handler, so headers arrive in
                        // device order and the next file is copied only afterwards.
                        if ( NewHeader != null)
                        {
                            Tracer.Information("RemoteHeaders.Thread_UpdateLocalHeaders. NewHeader (start sync)");
                            _mainForm.Invoke(new NewHeaderEventHandler(
                                                    delegate(string newpath, MscapeInfo myInfo)
                                                    {
                                                        Tracer.Information("RemoteHeaders.Thread_UpdateLocalHeaders. NewHeader (end sync)"); 
                                                        if (NewHeader != null)
                                                        {
                                                            this.NewHeader(newpath, myInfo);
                                                        }
                                                    }
                                            ),
                                    new object[] { localMslPath, item } );
                        }

                        // Checked only after a header is reported, so a stop waits for the current
                        // file's copies. Files skipped by continue or by a null header never reach
                        // this check.
                        if (_stopThread)
                        {
                            return;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are only traced here, with no message box.
                Tracer.Error(string.Format("RemoteHeaders.Thread_UpdateRemoteHeaders exited with {0}. {1}", ex.GetType().Name, ex.Message));
            }
            finally
            {
                            Tracer.Information("RemoteHeaders.Thread_UpdateLocalHeaders. Finished (start aync)");
                            _mainForm.BeginInvoke(
                                    new MethodInvoker(
                                        delegate
                                        {
                                            // Cleared on the UI thread just before the queued actions run.
                                            _running = false;
                                            // Queued actions run before Finished. A queued
                                            // UpdateAction sets _running again, so Finished
                                            // handlers may already see a new scan running.
                                            _actionList.Execute();
                                            Tracer.Information("RemoteHeaders.Thread_UpdateLocalHeaders. Finished (end aync)");
                                            if (Finished != null)
                                            {
                                                this.Finished(this, EventArgs.Empty);
                                            }
                                        })
                                 );

            }
        }

        public void Update()
        {
            if (!_running)
            {
                // Reset only when no scan is running; queued updates run through UpdateAction,
                // which resets the flag when the new scan starts.
                _stopThread = false;
                UpdateAction(null);
            }
            else
            {
                _stopThread = true;
                _actionList.Add(UpdateAction, null);
            }
        }

        private void UpdateAction(object state)
        {
            // Set on the calling thread before the work item starts, so an Update arriving before
            // the worker runs is queued instead of starting a second scan.
            _running = true;
            _stopThread = false;
            ThreadPool.QueueUserWorkItem(Thread_UpdateRemoteHeaders);
        }

        /// <summary>
        /// Both paths go through GetFullPath, which resolves .. segments, and one separator is
        /// appended to the folder so that a sibling with a longer name fails. With folder C:\T\A,
        /// C:\T\AB\x is rejected while C:\T\A\x passes. Case is ignored.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                                + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }


        #endregion
        #region Properties
        /// <summary>
        /// Where the scripts and icons copied from the device are stored; null until a remote
        /// folder is set.
        /// </summary>
        public string LocalFolder { get { return _temporaryFolder; } }
        #endregion
    }
}
