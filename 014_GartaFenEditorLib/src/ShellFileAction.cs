using System;
using System.IO;
using System.Collections;
using GartaFen.Core;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// summary description for ShellFileAction:
	/// This class wrappers the shell file operations
	/// </summary>
	public class ShellFileAction
	{
        /// <summary>
        /// Window handle given to the shell as the owner of its progress and confirmation dialogs.
        /// </summary>
        private IntPtr _hWnd;

        public ShellFileAction(IntPtr hWnd)
		{
			this._hWnd = hWnd;
		}

        /// <summary>
        /// Copy/Move/Delete/Rename file:
        /// these commands will copy/move/delete/rename a file
        /// </summary>
        public SHFileOperationWrapper.Result CopyMoveDeleteFile(string source, string destination, bool confirmOverwrite, SHFileOperationWrapper.FO_Func action)
        {
            // The destination folder is created first so the shell does not have to. Only
            // IOException is swallowed here, so an access or argument error still reaches the
            // caller.
            try
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destination));
            }
            catch (System.IO.IOException)
            {
            }

            SHFileOperationWrapper shFile = new SHFileOperationWrapper();
            SHFileOperationWrapper.Result result;

            switch(action)
            {
                case SHFileOperationWrapper.FO_Func.FO_COPY:
                    shFile.lpszProgressTitle = "Copying Files";
                    break;
                case SHFileOperationWrapper.FO_Func.FO_DELETE:
                    shFile.lpszProgressTitle = "Deleting Files";
                    break;
                case SHFileOperationWrapper.FO_Func.FO_MOVE:
                    shFile.lpszProgressTitle = "Moving Files";
                    break;
                case SHFileOperationWrapper.FO_Func.FO_RENAME:
                    shFile.lpszProgressTitle = "Renaming Files";
                    break;
            }

            shFile.wFunc = action;
            
            // With undo off, a delete removes the file outright rather than sending it to the
            // Recycle Bin. Rollback for copies and moves is done through FileActionSuccess
            // instead.
            shFile.fFlags.FOF_ALLOWUNDO = false;
            shFile.fFlags.FOF_CONFIRMMOUSE = false;
            shFile.fFlags.FOF_NOCONFIRMATION = !confirmOverwrite; // if true this does not confirm delete;
            shFile.fFlags.FOF_RENAMEONCOLLISION = false;
            shFile.fFlags.FOF_WANTMAPPINGHANDLE = true;
            shFile.fFlags.FOF_NOCONFIRMMKDIR = true;
            // The shell shows no error dialogs, so failures come back only through the returned
            // Result.
            shFile.fFlags.FOF_NOERRORUI = true;

            shFile.hwnd = _hWnd;

            shFile.pFrom = source;
            shFile.pTo = destination;

            result = shFile.Execute();

            // The aborted flag overrides whatever Execute returned, so a user abort is always
            // reported as Cancelled.
            if (shFile.fAnyOperationsAborted)
            {
                result = SHFileOperationWrapper.Result.Cancelled;
            }

            return result;
        }

        /// <summary>
        /// Applies the action to every file under sourceFolder, mirroring the tree under
        /// destinationFolder. An IOException anywhere stops the walk and triggers rollback, and the
        /// results are returned either way. Other exception types propagate without rollback.
        /// </summary>
        public FolderActionResult CopyDeleteMoveFolder(string sourceFolder, string destinationFolder, SHFileOperationWrapper.FO_Func action, bool throwOnError)
        {
            FolderActionResult results = new FolderActionResult();

            try
            {
                FileActionRecurse(sourceFolder, destinationFolder, results, action, throwOnError);
            }
            catch (System.IO.IOException ex)
            {
                Tracer.Warning("CopyDeleteMoveFolder: {0} -> {1} {2}", sourceFolder, destinationFolder, ex.Message);
                // This only reverses when an error was recorded. A cancel with no earlier failure
                // leaves the completed files in place.
                results.UndoFailedAction();
            }
            return results;
        }

        /// <summary>
        /// Apply the file action recursively from one root path to another.
        /// </summary>
        private void FileActionRecurse(string sourceRoot,
                            string destinationRoot, FolderActionResult results, SHFileOperationWrapper.FO_Func action, bool throwOnError)
        {
            {
                // Files in this folder are handled before its subfolders. Only files are passed to
                // the shell; folders are never passed themselves.
                string[] fileNames = System.IO.Directory.GetFiles(sourceRoot);

                foreach (string sourceFileName in fileNames)
                {
                    string fileNameOnly = System.IO.Path.GetFileName(sourceFileName);
                    string destinationPath = System.IO.Path.Combine(destinationRoot, fileNameOnly);

                    // Overwrite confirmation stays on during folder walks, so the shell may ask
                    // about each file.
                    SHFileOperationWrapper.Result result = CopyMoveDeleteFile(sourceFileName, destinationPath, true, action);

                    switch (result)
                    {
                        // Skipped files are neither recorded for rollback nor counted as errors.
                        case SHFileOperationWrapper.Result.Skipped:
                            break;
                        case SHFileOperationWrapper.Result.Success:
                            results.AddFileSuccess(new FileActionSuccess(this, sourceFileName, destinationPath, action));
                            break;
                        case SHFileOperationWrapper.Result.Cancelled:
                            throw new IOException("The user cancelled the action");
                        case SHFileOperationWrapper.Result.Failure:
                            {
                                // The error is recorded before any throw, so UndoFailedAction sees
                                // it and rolls back.
                                results.AddError(String.Format("Copying file {0} failed", sourceFileName));
                                if (throwOnError == true)
                                {
                                    throw new IOException(String.Format("Copying file {0} failed", sourceFileName));
                                }
                            }
                            break;
                    }
                }
            }

            // Now find all the subdirectories under this directory.
            {
                string[] subdirectoryEntries = System.IO.Directory.GetDirectories(sourceRoot);

                // Copy them an recurse.
                foreach (string subdirectory in subdirectoryEntries)
                {
                    string subdirectoryName = System.IO.Path.GetFileName(subdirectory);
                    FileActionRecurse(subdirectory, System.IO.Path.Combine(destinationRoot, subdirectoryName), results, action, throwOnError);
                }
            }
        }


        /// <summary>
        /// Collects successful file actions in the order they happened, plus error texts. Both
        /// array properties return new arrays.
        /// </summary>
        public class FolderActionResult
        {
            ArrayList _fileSuccesses = new ArrayList();
            ArrayList _errorMessages = new ArrayList();

            public FileActionSuccess[] FileSuccesses
            {
                get { return (FileActionSuccess[])_fileSuccesses.ToArray(typeof(FileActionSuccess)); }
            }

            public string[] ErrorMessages
            {
                get { return (string[])_errorMessages.ToArray(typeof(string)); }
            }

            public void AddError(string error)
            {
                _errorMessages.Add(error);
            }

            public void AddFileSuccess(FileActionSuccess actionSuccess)
            {
                _fileSuccesses.Add(actionSuccess);
            }

            /// <summary>
            /// Reversal runs in success order. A single failed reversal does not stop the rest.
            /// </summary>
            public void UndoFailedAction()
            {
                if (_errorMessages.Count > 0)
                {
                    foreach (FileActionSuccess actionSuccess in _fileSuccesses)
                    {
                        actionSuccess.Reverse();
                    }
                }
            }
        }



        /// <summary>
        /// One completed file action, kept so it can be reversed.
        /// </summary>
        public class FileActionSuccess
        {
            private ShellFileAction _shellFileAction;
            private string _srcPath;
            private string _destPath;
            private SHFileOperationWrapper.FO_Func _action;

            public FileActionSuccess(ShellFileAction shellFileAction, string srcPath, string destPath, SHFileOperationWrapper.FO_Func action)
            {
                _shellFileAction = shellFileAction;
                _srcPath = srcPath;
                _destPath = destPath;
                _action = action;
            }

            public string SrcPath { get { return _srcPath; } }
            public string DestPath { get { return _destPath; } }
            public SHFileOperationWrapper.FO_Func Action { get { return _action; } }

            /// <summary>
            /// A copy is reversed by deleting the destination. A move or rename is reversed by
            /// running the same action from destination back to source, without confirmation.
            /// </summary>
            public bool Reverse()
            {
                switch (_action)
                {
                    case SHFileOperationWrapper.FO_Func.FO_COPY:
                        if (File.Exists(_destPath))
                        {
                            try
                            {
                                File.Delete(_destPath);
                            }
                            catch (System.IO.IOException iex)
                            {
                                Tracer.Warning("SHFileOperationWrapper.Reverse: Can't delete {0}. {1}", _destPath, iex.Message);
                                return false;
                            }
                            catch (System.UnauthorizedAccessException uae)
                            {
                                Tracer.Warning("SHFileOperationWrapper.Reverse: Can't delete {0}. {1}", _destPath, uae.Message);
                                return false;
                            }
                        }
                        break;
                    case SHFileOperationWrapper.FO_Func.FO_DELETE:
                        // The file was deleted outright (no undo), so it can't be brought back.
                        Tracer.Warning("SHFileOperationWrapper.Reverse: Can't undo the delete of {0}", _srcPath);
                        return false;
                    case SHFileOperationWrapper.FO_Func.FO_MOVE:
                    case SHFileOperationWrapper.FO_Func.FO_RENAME:
                        SHFileOperationWrapper.Result result = _shellFileAction.CopyMoveDeleteFile(_destPath, _srcPath, false, _action);
                        if (result == SHFileOperationWrapper.Result.Success)
                        {
                            return true;
                        }
                        break;
                }
                return false;
            }
        }

        public class OperationCancelledException : System.Exception
        {
            public OperationCancelledException(string message) : base(message)
            {
            }
        }
	}
}
