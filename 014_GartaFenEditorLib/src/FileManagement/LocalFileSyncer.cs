namespace GartaFen.EditorLib.FileManagement
{
    using System;
    using System.Windows.Forms;
    using OpenNETCF.Desktop.Communication;
    using System.IO;
    using GartaFen.Core;
    using GartaFen.EditorLib.Properties;

    /// <summary>
    /// LocalFileSyncher class
    /// </summary>
    public class LocalFileSyncer : BaseScriptCopier
    {
        private string _destinationDir;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public LocalFileSyncer(Control parent) : base(parent)
        {
        }

        /// <summary>
        /// Destination Directory for the Synced files
        /// 
        /// If it's empty, it will sync to the source files location
        /// </summary>
        public string DestinationDirectory
        {
            get { return _destinationDir; }
            set { _destinationDir = value; }
        }

        /// <summary>
        /// Copies srcPath to the destination only when it is missing or the source is newer.
        /// Returns Abort if the folder can't be created, Fail on an IOException while comparing or
        /// copying, and Success otherwise.
        /// </summary>
        public override SyncResult Thread_SynchronizeFile(string srcPath, string destPath)
        {
            // When DestinationDirectory is set, destPath is treated as relative to it, so "C:\out"
            // and "scripts\a.txt" give the folder "C:\out\scripts". Otherwise destPath is used as
            // given.
            string destDir = (_destinationDir != null && _destinationDir != string.Empty ?
                    _destinationDir + Path.DirectorySeparatorChar : string.Empty) +
                    Path.GetDirectoryName(destPath);

            if (!Directory.Exists(destDir))
            {
                try
                {
                    Directory.CreateDirectory(destDir);
                }
                catch (IOException)
                {
                    // Only IOException is caught here; any other exception from CreateDirectory
                    // reaches the caller.
                    DoMessage(string.Format(Strings.ErrorCantCreateDirectory, destDir, string.Empty), MessageType.Error);
                    return SyncResult.Abort;
                }
            }

            string destPath2 = (_destinationDir != null && _destinationDir != string.Empty ?
                _destinationDir + Path.DirectorySeparatorChar : string.Empty) +
                destPath;

            bool needsCopy;
            long destModifiedFileTime;
            long srcModifiedFileTime;
            long diff;

            try
            {
                needsCopy = true;
                if (File.Exists(destPath2))
                {
                    srcModifiedFileTime = File.GetLastWriteTime(srcPath).ToFileTime();
                    destModifiedFileTime = File.GetLastWriteTime(destPath2).ToFileTime();
                    diff = destModifiedFileTime - srcModifiedFileTime;
                    // ToFileTime counts 100 ns ticks, so 40000000 is 4 seconds. Write times closer
                    // than that count as the same, which absorbs coarse file system timestamps.
                    if (Math.Abs(diff) < 40000000)
                    {
                        DoMessage(string.Format(Strings.FileUpToDate, Path.GetFileName(destPath)), MessageType.Information);
                        needsCopy = false;
                    }
                    else if (diff > 40000000)// dest is newer
                    {
                        DoMessage(string.Format(Strings.FileDestinationNewer, Path.GetFileName(destPath), DateTime.FromFileTime(srcModifiedFileTime), DateTime.FromFileTime(destModifiedFileTime)), MessageType.Information);
                        needsCopy = false;
                    }
                    else // src is newer
                    {
                        DoMessage(string.Format(Strings.FileCopyingNewer, Path.GetFileName(destPath), DateTime.FromFileTime(srcModifiedFileTime)), MessageType.Information);
                        needsCopy = true;
                    }
                }

                if (needsCopy)
                {
                    // Overwrite is true so an older destination file is replaced.
                    File.Copy(srcPath, destPath2, true);
                    DoMessage(string.Format(Strings.CopiedFile, destPath), MessageType.Information);
                }
            }
            catch (IOException e)
            {
                DoMessage(string.Format("{0}. {1}", Path.GetFileName(srcPath), e.Message), MessageType.Error);
                return SyncResult.Fail;
            }

            // sets the last write time on the local file
            File.SetLastWriteTime(destPath2, File.GetLastWriteTime(srcPath));
            // The write time set above is always copied from the source, even when no copy was
            // made, so the next comparison sees both files as equal.
            return SyncResult.Success;
        }

        #endregion
    }
}
