using System;
using System.Windows.Forms;
using System.Threading;
using GartaFen.Core;

namespace GartaFen.EditorLib.FileManagement
{
	/// <summary>
	/// Copies files on a thread pool thread. Events are posted to the parent control's thread with
	/// BeginInvoke, so the parent must have a created handle.
	/// </summary>
	public abstract class BaseScriptCopier
	{
		#region Public Events
		public delegate void MessageEventHandler( string message, MessageType type );
		public delegate void CopiedEventHandler( string source, string destination );
		public delegate void ResultEventHandler( SyncResult result );

		public event MessageEventHandler Message ;
		public event ResultEventHandler Finished ;
		public event CopiedEventHandler FileCopied ;

		// allowable results of a copied action
		public enum SyncResult { Fail = 0, Abort, Success, Cancelled, NoAction }

		public enum MessageType { Information = 0, Important, Error, Success }
		#endregion

		#region Public Members
		public class ProjectFile
		{
			public string localPathAbsolute ;	 // full local path.
			public string remotePathAbsolute ;	 // full remote path.

			public ProjectFile( string localPath, string remotePath )
			{
				this.localPathAbsolute = localPath ;
				this.remotePathAbsolute = remotePath ;
			}
		}

		/// <summary>
		/// Puts project files into an object ready for 
		/// <see cref="BaseScriptCopier.SyncronizeFiles">BaseScriptCopier.SyncronizeFiles</see>
		/// </summary>
		public class ProjectFilesInfo
		{
			private ProjectFile[] _files ;
			private string _rootDestinationFolder ;

			/// <summary>
			/// Makes object for use with 
			/// <see cref="BaseScriptCopier.SyncronizeFiles"/>
			/// </summary>
			/// <param name="files">Array of <see cref="ProjectFile"/> objects</param>
			/// <param name="destinationDir">Root destination directory for all files</param>
			public ProjectFilesInfo( ProjectFile[] files, string destinationDir)
			{
				this._files = files ;
				this._rootDestinationFolder = destinationDir ;
			}

			public ProjectFile[] Files
			{
				get 
				{
					return _files; 
				}
			}

			public string RootDestinationDirectory 
			{
				get
				{
					return this._rootDestinationFolder ;
				}
			}

		}
		#endregion


		#region Private Members
		/// <summary>
		/// Checked before each file. Setting Stop lets the current file finish, then the run ends
		/// with Cancelled.
		/// </summary>
		protected bool _stop = false ;
		protected Control _parent ;
		private bool _isRunning = false ;
		/// <summary>
		/// Zero-based index, written by the worker thread.
		/// </summary>
		private int _currentFileIndex ;
		private int _totalNumberOfFiles ;
		public bool Stop
		{
			get { return _stop ;}
			set { _stop = value ;}
		}
		public int CurrentFileIndex
		{
			get { return _currentFileIndex ;}
		}
		public int TotalFiles
		{
			get { return _totalNumberOfFiles ;}
		}
		#endregion

		public BaseScriptCopier( Control parent )
		{
			this._parent = parent ;
		}

		/// <summary>Retrieve state of child thread</summary>
		/// <returns>True if child thread is running.</returns>
		public bool IsRunning
		{
			get
			{
				return this._isRunning ;
			}
		}

		#region Execute Delegates Safely
		private bool _hasErrors = false ;
		/// <summary>
		/// When an Error message is delivered, it also marks the run as having errors.
		/// </summary>
		protected void DoMessage( string text, MessageType type )
		{
			if ( Message != null )
			{
				// BeginInvoke queues the call without waiting, so the worker never blocks on the
				// UI thread.
				_parent.BeginInvoke( 
					new MessageEventHandler( 
					delegate ( string text2, MessageType type2 ) 
						{
							if ( type == MessageType.Error )
							{
								_hasErrors = true ;
							}
							if ( Message != null )
							{
								Message( text2, type2 ) ;
							}
						}),
					new object[] { text, type });

			}
		}

		/// <summary>
		/// Invoke the <see cref="Finished"> event</see> on the parent's thread
		/// </summary>
		/// <param name="result">
		/// <see cref="SyncResult"/>
		/// </param>
		protected void DoFinished( SyncResult result )
		{
			// Cleared before the result is posted, so IsRunning is false as soon as Finished is
			// queued.
			this._isRunning = false ;
			if ( Finished != null )
			{
				_parent.BeginInvoke( 
					Finished, 
					new object[]{ result });
			}
		}
		#endregion


		#region SyncronizeFiles

         /// <summary>
		/// Sets up a thread to copy a list of files to remote device.  <br/>
		/// Copied files can be monitored with the <see cref="FileCopied"/> event. <br/>
		/// Notifications sent to registered objects through the <see cref="Message"/> event.  <br/>
		/// When done copying, presents a result using <see cref="Finished"/>.
		/// </summary>
		/// <param name="files">
		/// <see cref="ProjectFilesInfo"/> <br/>
		/// Each file holds the local full path and the remote full path.
		/// </param>
		public virtual void SyncronizeFiles( ProjectFilesInfo files )
		{
			// Reset before queuing, so a cancel from an earlier run doesn't stop this one.
			this._stop = false ;
			this._isRunning = true ;
			ThreadPool.QueueUserWorkItem( new WaitCallback( Thread_Sync ), files ) ;
		}


		/// <summary>
		/// Sets up a thread to copy a list of files to remote device.  <br/>
		/// Copied files can be monitored with the <see cref="FileCopied"/> event. <br/>
		/// Notifications sent to registered objects through the <see cref="Message"/> event.  <br/>
		/// When done copying, presents a result using <see cref="Finished"/>.
		/// </summary>
		/// <param name="objects">Object<c>[][]</c>.  List of objects, providing source
		/// filename, asset id, and asset type.</param>
		public virtual void SyncronizeObjects(object[] objects )
		{
			// Each object is { source filename, asset id, asset type }: the file keeps its name,
			// relative to the destination.
			ProjectFile[] files = new ProjectFile[objects.Length] ;
			for ( int i=0 ; i<objects.Length ; i++)
			{
				string source = (string)((object[])objects[i])[0] ;
				files[i] = new ProjectFile( source, System.IO.Path.GetFileName( source ) ) ;
			}
			SyncronizeFiles( new ProjectFilesInfo( files, string.Empty ) ) ;
		}


		private void Thread_Sync(object state)
		{
			if ( Thread.CurrentThread.Name == null )
				Thread.CurrentThread.Name = "Copying" ;
			this._hasErrors = false ;

			try
			{
				ProjectFilesInfo files = state as ProjectFilesInfo ;
				if ( files != null )
				{
					this._totalNumberOfFiles = files.Files.Length ;
					for ( int i=0 ; i<files.Files.Length ; i++)
					{
						this._currentFileIndex = i ;

						ProjectFile fileInfo = files.Files[i] ;

						// Cancel is checked before every file, including the first.
						if ( this._stop )
						{
							DoFinished( SyncResult.Cancelled ) ;
							return ;
						}

						// Ask devices to sync
						SyncResult result ;
						// An exception from one file counts as Fail for that file, and the batch
						// carries on.
						try
						{
							result = Thread_SynchronizeFile( fileInfo.localPathAbsolute, fileInfo.remotePathAbsolute ) ;
						}
						catch ( Exception )
						{
							result = SyncResult.Fail ;
						}

						// notify result
						if ( this.FileCopied != null )
						{
							// Raised for every file attempted, whether or not it copied.
							_parent.BeginInvoke( FileCopied, new object[] { 
												   fileInfo.localPathAbsolute,  fileInfo.remotePathAbsolute  }) ;
						}

						// evaluate final result
						switch( result )
						{
							case SyncResult.Cancelled:
								DoFinished( SyncResult.Cancelled ) ;
								return ;
							case SyncResult.Abort :
								DoFinished( SyncResult.Fail ) ;
								return ;
							case SyncResult.Fail :
								_hasErrors = true ;
								break ;
							default :
								break ;
						}
					} // end for
					// One failed file makes the overall result Fail, but every file is still
					// attempted.
					if ( _hasErrors ) 
					{
						this.DoFinished ( SyncResult.Fail ) ;
					}
					else
					{
						this.DoFinished( SyncResult.Success ) ;
					}
				}
				else
				{
					// Any state other than ProjectFilesInfo finishes with Fail.
					this.DoFinished( SyncResult.Fail ) ;
				}
			}
			catch ( Exception e )
			{
				Tracer.Error( string.Format("BaseScriptCopier.Thread_Sync exited with {0}. {1}", e.GetType().Name, e.Message ) ) ;
				DoFinished( SyncResult.Fail ) ;
			}
		}


		/// <summary>
		/// The default copies nothing and reports Success. Subclasses supply the real transfer.
		/// </summary>
		public virtual SyncResult Thread_SynchronizeFile(string srcPath, string destPath)
		{
			return SyncResult.Success ;
		}
		#endregion	
	}
}
