using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using OpenNETCF.Desktop.Communication;
using GartaFen.Core;
using GartaFen.EditorLib.FileManagement;

namespace GartaFen.EditorLib.ActiveSync
{
	/// <summary>
	/// Copies over ActiveSync with RAPI, staging each file in a temporary folder before sending it.
	/// </summary>
	public class ToActiveSyncCopier : GartaFen.EditorLib.FileManagement.BaseScriptCopier
	{
		/// <summary>
		/// Caller-supplied connection. _rapi is the one actually used, and only a connection
		/// created here is closed at finish.
		/// </summary>
		private RAPI _rapiIn;
		private RAPI _rapi ;
		private TemporaryFolder _temporaryFolder ;
		public RAPI Rapi
		{
			get { return _rapiIn ;}
			set { _rapiIn = value ; }
		}
		private BaseScriptCopier.ProjectFilesInfo _files ;
		/// <summary>
		/// 512 * 1024 = 524288 bytes. Files at or above this size get an extra message before their
		/// copy starts.
		/// </summary>
		private int _largeFile = 1024 * 512 ; // 512kb

		public ToActiveSyncCopier( Control parent ) : base ( parent )
		{
			// Subscribed here so cleanup runs after every run, whatever its result.
			this._temporaryFolder = new TemporaryFolder( Path.Combine( GartaFen.Core.Utils.FileUtils.TemporaryFolder, "ActiveSyncCopierTemp" ) ) ;
			this.Finished += new ResultEventHandler( Syncer_Finished ) ;
		}


		// clean up temp folder, rapi.
		private void Syncer_Finished(SyncResult result)
		{
			// Runs on the parent thread after success, failure or cancel alike.
			this._temporaryFolder.Dispose() ;

			try
			{
				if ( _rapiIn == null ) // if our rapi.  Don't close, if user supplied.
				{
					_rapi.Disconnect() ;
					_rapi.Dispose() ;
					_rapi = null ;
				}
			}
			catch ( System.Exception e )
			{
				Tracer.Error("ToActiveSyncCopier: Cannot disconnect and dispose rapi. " + e.Message ) ;
			}
		}

		#region SyncronizeFiles
		/// <summary>
		/// Sets up a thread to copy a list of files to remote device via ActiveSync.  <br/>
		/// Copied files can be monitored with the <see cref="FileCopied"/> event. <br/>
		/// Notifications sent to registered objects through the <see cref="Message"/> event.  <br/>
		/// Provide an open RAPI before calling, or else a new connetion is made, and closed when done. <br/>
		/// When done copying, presents a result using <see cref="Finished"/>.
		/// </summary>
		/// <param name="files">
		/// <see cref="BaseScriptCopier.ProjectFilesInfo"/> <br/>
		/// Each file holds the local full path and the remote full path.
		/// </param>
		public override void SyncronizeFiles( ProjectFilesInfo files )
		{
			this._files = files ;

			// If RAPI can't be constructed, the caller gets an exception with the localized
			// message, and Finished is never raised.
			if ( _rapiIn == null ) // then make connection
			{
				try
				{
					_rapi = new RAPI() ;
				}
				catch ( Exception ) // no ActiveSync installed
				{
					throw new Exception( GartaFen.EditorLib.Properties.Strings.ErrorNoActiveSync ) ; 
				}
				ConnectingForm testForm = new ConnectingForm() ;
				testForm.Rapi = _rapi ;
				// A failed connection dialog is only traced. The root-directory check that follows
				// then fails, and the run finishes with Abort.
				if ( testForm.ShowDialog() != DialogResult.OK )
				{
					Tracer.Information( GartaFen.EditorLib.Properties.Strings.ErrorCantConnectToActiveSync ) ;
				}
				testForm.Dispose() ;
			}
			else // use provided connection
			{
				_rapi = this._rapiIn ;
			}
			// Checked on the calling thread before the worker is queued. A missing root reaches
			// Finished as Abort, whereas an Abort inside the batch becomes Fail.
			if (CheckRootDirExists())
				base.SyncronizeFiles( files ) ;
			else
				DoFinished( SyncResult.Abort );
		}

		private bool CheckRootDirExists()
		{
			try
			{
				// DeviceFileExists is also used for directories here.
				if ( _rapi.DeviceFileExists(this._files.RootDestinationDirectory) )
				{
					return true ;
				}
				else
				{
					DoMessage( string.Format(GartaFen.EditorLib.Properties.Strings.ErrorRemotePathNotFound1, _files.RootDestinationDirectory ), MessageType.Error );
					return false ;
				}
			}
			catch ( Exception e )
			{
				Tracer.Error( "ToActiveSyncCopier.CheckRootDirExists failed. " + e.Message ) ;
				return false ;
			}
		}

		private bool CheckConnected()
		{
			if ( !_rapi.Connected )
			{
				DoMessage( GartaFen.EditorLib.Properties.Strings.PleaseConnectToActiveSync, MessageType.Error );
				return false ;
			}else
			{
				return true;
			}
		}
		
		/// <summary>
		/// Syncronize a file or directory
		/// </summary>
		/// <param name="srcPath">Full path to source file or directory</param>
		/// <param name="destPath">Full path to desintaion file or directory on <c>remote</c> host</param>
		/// <returns><see cref="SyncResult"/></returns>
		public override SyncResult Thread_SynchronizeFile(string srcPath,  string destPath )
		{
			try
			{
				// Abort from these checks ends the whole batch. Later failures return Fail and
				// only skip this file.
				if (!this.CheckConnected() )
				{
					return SyncResult.Abort; 
				}
				if (!this.CheckRootDirExists() )
				{
					return SyncResult.Abort ;
				}

				// make sure path exists remotely
				CreateRemoteDirectory( Path.GetDirectoryName(destPath)) ;

				if ( !File.Exists(srcPath))
				{
					DoMessage(string.Format(GartaFen.EditorLib.Properties.Strings.ErrorLocalFileNotFound,srcPath), MessageType.Error);
					return SyncResult.Fail;
				}
						
				// Both times are compared in UTC.
				DateTime sourceDate = System.IO.File.GetLastWriteTime( srcPath ).ToUniversalTime();
				try
				{
					bool needsCopying = true;
					if (_rapi.DeviceFileExists(destPath))
					{
						// Mscapelaunch does not function correctly when the remote date
						// is reported by CeGetFileTime instead of CeGetFileTimeCorrected.
						DateTime remoteTime = ToActiveSyncCopier.CeGetFileTimeCorrected.GetDeviceFileTime( 
							destPath, 
							RAPI.RAPIFileTime.LastWriteTime).ToUniversalTime();

						Tracer.Debug("Remote date of file: " + remoteTime.ToLongDateString() + "," + remoteTime.ToLongTimeString());
						Tracer.Debug("Local date of file: " + sourceDate.ToLongDateString() +"," + sourceDate.ToLongTimeString());

						TimeSpan difference = sourceDate - remoteTime;
						Double secondDifference = difference.TotalSeconds;
						// If source date is newer, then update
						// If dates are approximately equal (within 2 seconds), then 
						// do not update
						// If remote is newer, update as well.
						Tracer.Debug( "localTime is {0} seconds newer", secondDifference );

						// Differences under 2 seconds in either direction count as equal. Local
						// 10:00:05 vs remote 10:00:04 gives 1 s, so no copy. Remote newer by 5 s
						// gives -5, so the file is copied.
						if ( Math.Abs(secondDifference) < 2 )
						{
							needsCopying = false ;
						}else
						{
							if ( secondDifference < 2 )
							{
								needsCopying = true ;
							}
						}
					}
					if (needsCopying)
					{
						//Write file to temp location
						string fakePath = Path.Combine(this._temporaryFolder.FolderPath, destPath.TrimStart('\\', '/'));
						string dirpart = Path.GetDirectoryName( fakePath );
						if ( !Directory.Exists( dirpart ) )
						{
							Directory.CreateDirectory( dirpart ) ;
						}
						// Avoids copying a file onto itself.
						if ( fakePath != srcPath )
						{
							File.Copy(srcPath, fakePath, true);
						}
						// copy the temp file across
						FileInfo fileInfo = new FileInfo( srcPath ) ;
                        if (fileInfo.Length >= _largeFile)
						{
							DoMessage( String.Format( GartaFen.EditorLib.Properties.Strings.CopyingFile, Path.GetFileName(destPath)), MessageType.Information );
						}
                        _rapi.CopyFileToDevice(fakePath, destPath, true);
						
						// clean up the temp file
						try
						{
							// Failure to delete is ignored, since the temporary folder is disposed
							// when the run finishes.
							File.Delete(fakePath);
						}
						catch (IOException)
						{
							// Not worth freaking out over...
						}
						catch (UnauthorizedAccessException)
						{
							// Not worth freaking out over...
						}
                        // Stamps the remote file with the local write time, so the next run finds
                        // the two within 2 seconds and skips it.
                        _rapi.SetDeviceFileTime(destPath, RAPI.RAPIFileTime.LastWriteTime,sourceDate) ;
                        DoMessage( string.Format( GartaFen.EditorLib.Properties.Strings.CopiedFile,Path.GetFileName(srcPath)), MessageType.Information );
					}
					else
					{
						DoMessage( string.Format( GartaFen.EditorLib.Properties.Strings.FileUpToDate,Path.GetFileName(destPath)), MessageType.Information );
					}

					return SyncResult.Success ;
				}
				catch( OpenNETCF.Desktop.Communication.RAPIException ra )
				{
					// RAPI and IO errors become Error messages. Other exceptions are only traced.
					// All of them return Fail.
					DoMessage( string.Format("{0}: {1}",Path.GetFileName(destPath),ra.Message ), MessageType.Error );
				}
				catch( System.IO.IOException io )
				{
					DoMessage( string.Format("{0}. {1}",Path.GetFileName(destPath),io.Message ), MessageType.Error );
				}
			}
			catch( Exception e )
			{
				Tracer.Error( string.Format("ToActiveSyncCopier.Thread_SyncronizeFile exited with {0}. {1}", e.GetType().Name, e.Message ) ) ;
			}
			return SyncResult.Fail ;
		}

		/// <summary>
		/// Recursive function that creates the full remote path.
		/// </summary>
		/// <param name="dir">full remote path (<c>a\b\c</c>)</param>
		private bool CreateRemoteDirectory( string dir )
		{
			// base case
			if ( dir == string.Empty || dir == null )
			{
				// Null or empty ends the recursion above the root.
				return true ;
			}

			try
			{
				if( _rapi.DeviceFileExists(dir))
				{
					return true;
				}
			}
			catch ( RAPIException e )
			{
				Tracer.Warning( "Can't determine device connection status. Failed to create remote directory. {0}", e.Message ) ;
				// If the existence check fails, the directory is treated as existing and no
				// creation is attempted.
				return true ;
			}
				
			// Parents are created first, so directories are made from the top down.
			if ( CreateRemoteDirectory( Path.GetDirectoryName(dir) ) )
			{
				// create directory
				try
				{
					_rapi.CreateDeviceDirectory(dir);
					DoMessage( string.Format( GartaFen.EditorLib.Properties.Strings.FileCreatedRemoteDirectory, dir), MessageType.Information ) ;
				}
				catch( RAPIException e )
				{
					DoMessage( string.Format( GartaFen.EditorLib.Properties.Strings.ErrorCantCreateDirectory, dir, e.Message),MessageType.Error );
				}
			}
			// Always returns true. Creation errors are reported only as messages.
			return true ;
		}
		#endregion

		#region CeGetLastWriteTime (Safe copy)
		/// <summary>
		/// Corrected version of <see cref="OpenNETCF.Desktop.Communication.RAPI"/> GetDeviceFileTime <br></br>
		/// Current RAPI version has buggy <c>DateTime</c> dependencies.
		/// </summary>
		/// <example>
		/// <br></br>
		/// Imports the members of both the <c>System</c> namespace and the
		/// <see cref="EditorLib.ActiveSync"/> namespace:
		/// <code>
		///    DateTime sourceDate = 
		/// System.IO.File.GetLastWriteTime( srcPath ).ToUniversalTime() ;
		/// DateTime remoteTime = 
		/// CeGetFileTimeCorrected.GetDeviceFileTime( 
		/// destPath, 
		/// OpenNETCF.Desktop.Communication.RAPI.RAPIFileTime.LastWriteTime).ToUniversalTime() ;
		/// if (sourceDate.CompareTo(remoteTime) > 0)
		/// {
	    ///    System.IO.File.SetLastWriteTime( srcPath, remoteTime) ;
		///	}
		/// </code>
		/// </example>
        public class CeGetFileTimeCorrected
        {

            #region Imports
            const uint GENERIC_READ = 0x80000000;
            const int FILE_SHARE_READ = 0x00000001;
            const short OPEN_EXISTING = 3;
            const short INVALID_HANDLE_VALUE = -1;
            [DllImport("rapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern IntPtr
            CeCreateFile(
                string lpFileName,
                uint dwDesiredAccess,
                int dwShareMode,
                int lpSecurityAttributes,
                int dwCreationDisposition,
                int dwFlagsAndAttributes,
                int hTemplateFile
                );

            [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
            internal static extern
                int CeCloseHandle(
                IntPtr hObject
                );

            [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
            internal static extern
                int CeGetFileTime(
                    IntPtr hFile,
                    ref long lpCreationTime,
                    ref long lpLastAccessTime,
                    ref long lpLastWriteTime
                    );

            #endregion

            /// <summary>
            /// Opens the device file read-only with the native RAPI calls, closing the handle on
            /// every path.
            /// </summary>
            public static DateTime GetDeviceFileTime(string FileName, RAPI.RAPIFileTime DesiredTime)
            {
                IntPtr handle = new IntPtr();
                long creationTime = 0;
                long lastAccessTime = 0;
                long lastWriteTime = 0;

                handle = CeCreateFile(
                    FileName,
                    GENERIC_READ,
                    FILE_SHARE_READ,
                    0,
                    OPEN_EXISTING,
                    0,
                    0
                    );


                // The handle is compared against -1 after casting to int.
                if (((int)handle) == INVALID_HANDLE_VALUE)
                {
                    throw (new RAPIException("Could not open remote file"));
                }

                // A zero return means the call failed.
                if (!System.Convert.ToBoolean(CeGetFileTime(
                    handle,
                    ref creationTime,
                    ref lastAccessTime,
                    ref lastWriteTime
                    )))
                {
                    // Closed before throwing so the handle isn't leaked.
                    CeCloseHandle(handle);
                    throw (new RAPIException("Could not get file time"));
                }

                CeCloseHandle(handle);

                switch (DesiredTime)
                {
                    case RAPI.RAPIFileTime.CreationTime:
                        // FromFileTime returns local time, which is why callers convert the result
                        // to UTC.
                        return DateTime.FromFileTime(creationTime);
                    case RAPI.RAPIFileTime.LastWriteTime:
                        return DateTime.FromFileTime(lastWriteTime);

                    case RAPI.RAPIFileTime.LastAccessTime:
                        return DateTime.FromFileTime(lastAccessTime);
                }

                // Reached only for a DesiredTime outside the three handled values.
                throw (new RAPIException("Invalid DesiredTime parameter"));
            }
        }

		#endregion

	}
}
