/*
 * Provides static file-system helpers for the application. It sets file times through kernel32,
 * lists files recursively with either full or root-relative paths, and finds the temp, per-user
 * config and program folders. It also extracts embedded resources, deletes a tree after clearing
 * read-only flags, and tests whether files are held open. The recursive listing is shared:
 * DeleteDirectory and IsFolderLocked both walk its result. TemporaryFolder caches its path in a
 * static field, while the other folder properties recompute theirs on each read.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GartaFen.Core.Utils
{
    public class FileUtils
    {
        #region DLLImports
        /// <summary>
        /// Mirrors the Win32 FILETIME layout as a single 64-bit count, so a value such as
        /// DateTime.ToFileTime can be passed straight in.
        /// </summary>
        struct FILETIME
        {
            public long time;
        }

        private const short FILE_ATTRIBUTE_NORMAL = 0x80;
        private const short INVALID_HANDLE_VALUE = -1;
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint CREATE_NEW = 1;
        private const uint CREATE_ALWAYS = 2;
        private const uint OPEN_EXISTING = 3;

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes,
          uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetFileTime(
              IntPtr hFile,
              [In] ref FILETIME lpCreationTime,
              [In] ref FILETIME lpLastAccessTime,
              [In] ref FILETIME lpLastWriteTime);

        /// <summary>
        /// Opens the existing file for writing with share mode 0, giving exclusive access. It then
        /// gives the creation, last-access and last-write times the same value and closes the
        /// handle on every path. The call fails with an IOException if the file is missing or in
        /// use.
        /// </summary>
        public static void SetFileTime(string filename, long fileTime)
        {

            IntPtr pFile = CreateFile(filename, GENERIC_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            if (pFile.ToInt32() == INVALID_HANDLE_VALUE)
            {
                CloseHandle(pFile);
                throw new IOException("Can't open file " + filename + " to write date");
            }

            //create a file time
            FILETIME myFILETIME;
            myFILETIME.time = fileTime;

            //set the creation, access and write times for the file
            if (SetFileTime(pFile, ref myFILETIME, ref myFILETIME, ref myFILETIME) == false)
            {
                CloseHandle(pFile);
                throw new IOException("Setting FileTime failed");
            }
            CloseHandle(pFile);
        }
        #endregion

        /// <summary>
        /// Returns every file under the directory, or an empty array if it does not exist. Paths
        /// keep the prefix of the directory given.
        /// </summary>
        public static string[] GetFilesRecursive(string directory)
        {
            ArrayList fileArray = new ArrayList();
            BuildRecursive(fileArray, directory);
            return (string[])fileArray.ToArray(typeof(string));
        }
        /// <summary>
        /// Works depth-first: a folder's own files are added before those of its subfolders, in the
        /// order Directory returns them.
        /// </summary>
        private static void BuildRecursive(ArrayList fileArray, string path)
        {
            if (Directory.Exists(path))
            {
                fileArray.AddRange(Directory.GetFiles(path));

                string[] dirArray = Directory.GetDirectories(path);
                foreach (string dir in dirArray)
                {
                    BuildRecursive(fileArray, dir);
                }
            }
        }

        /// <summary>
        /// Returns paths relative to the given root. For example, a root holding x.txt and
        /// sub\y.txt yields "x.txt" and "sub\y.txt".
        /// </summary>
        public static string[] GetFilesRecursiveRelative(string directory)
        {
            ArrayList fileArray = new ArrayList();
            BuildRecursiveRelative(fileArray, "", directory);
            return (string[])fileArray.ToArray(typeof(string));
        }
        /// <summary>
        /// Here path is the relative part built so far, starting as "". Combining the root with ""
        /// gives the root itself.
        /// </summary>
        private static void BuildRecursiveRelative(ArrayList fileArray, string path, string rootPath)
        {
            string fullpath = Path.Combine(rootPath, path);
            if (Directory.Exists(fullpath))
            {
                string[] fileList = Directory.GetFiles(fullpath);
                foreach (string file in fileList)
                {
                    // Only the file name is kept from the full path and joined onto the relative
                    // prefix.
                    fileArray.Add(Path.Combine(path, Path.GetFileName(file)));
                }

                string[] dirArray = Directory.GetDirectories(fullpath);
                foreach (string dir in dirArray)
                {
                    string dirName = Path.GetFileName(dir);
                    string newPath = Path.Combine(path, dirName);

                    // Recursion goes ahead only when the combined relative path differs from the
                    // current one.
                    if (newPath != path)
                        BuildRecursiveRelative(fileArray, newPath, rootPath);
                }
            }
        }
        static string _tempFilePath = null;
        /// <summary>
        /// Built and created once per process on the first read, then served from _tempFilePath.
        /// With process id 4242 it becomes %TEMP%\mscape\mscape_4242, so concurrent processes get
        /// separate folders. If the folder is removed later, it is not recreated.
        /// </summary>
        public static string TemporaryFolder
        {
            get
            {
                if (_tempFilePath == null)
                {
                    string basepath = System.IO.Path.Combine(Path.GetTempPath(), "mscape");
                    string pid = String.Format("mscape_{0}", System.Diagnostics.Process.GetCurrentProcess().Id);

                    _tempFilePath = System.IO.Path.Combine(basepath, pid);

                    if (!Directory.Exists(_tempFilePath))
                    {
                        Directory.CreateDirectory(_tempFilePath);
                    }
                }
                return _tempFilePath;
            }
        }

        /// <summary>
        /// Recomputed on every read. If creating the folder fails, a message box reports the error
        /// and the path is still returned.
        /// </summary>
        public static string EaselApplicationDataPath
        {
            get
            {
                string result = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Velvito-Calmelix\Easel");
                if (!Directory.Exists(result))
                {
                    try
                    {
                        Directory.CreateDirectory(result);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Couldn't create the config path: " + result + " " + ex.Message);
                    }
                }

                return result;
            }

        }


        public static string ProgramDirectory
        {
            get
            {
                return Application.StartupPath;
            }
        }
        /// <summary>
        /// Attributes to filter on when locating a storage card
        /// </summary>
        const FileAttributes attrStorageCard = FileAttributes.Directory | FileAttributes.Temporary;

        public static string[] GetStorageCardNames()
        {
            return new string[0];
        }
        /// <summary>
        /// Returns the first card name that does not contain the fixed marker text, or "" when no
        /// name qualifies.
        /// </summary>
        public static string GetStorageCardName()
        {
            string[] cardNames = GetStorageCardNames();

            foreach (string str in cardNames)
            {
                if (str.IndexOf("iPAQ File Store") == -1)
                    return str;
            }
            return "";
        }
        /// <summary>
        /// Copies a resource from the assembly holding this class to the file, in 1024-byte chunks.
        /// The file is created or overwritten. Any exception returns false after both streams are
        /// closed. This includes the one raised when the resource name is not found, since
        /// GetManifestResourceStream then returns null.
        /// </summary>
        public bool SaveEmbeddedResourceToFile(string resourceName, string filename)
        {
            FileStream fs = null;
            Stream inStream = null;
            try
            {
                inStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                fs = new FileStream(filename, FileMode.Create, FileAccess.Write);

                // 1k buffers
                int BUFFER_SIZE = 1024;
                byte[] buffer = new byte[BUFFER_SIZE];
                int Read = 0;
                do
                {
                    // The final read of 0 bytes writes nothing and ends the loop.
                    Read = inStream.Read(buffer, 0, BUFFER_SIZE);
                    fs.Write(buffer, 0, Read);
                }
                while (Read > 0);
                fs.Close();
                inStream.Close();

                return true;
            }
            catch (Exception)
            {
                if (fs != null) fs.Close();
                if (inStream != null) inStream.Close();
                return false;
            }
        }

        /// <summary>
        /// Returns the functional folder of the given assembly. For example, if you have loaded the application from C://Windows/MyApp/myapp.exe,
        /// then GetAssemblyLocation(Assembly.GetExecutingAssembly()) will return C://Windows/MyApp/
        /// </summary>
        /// <param name="assembly">The assembly of which to determine the location of. For example, Assembly.GetExecutingAssembly()</param>
        /// <returns>The location of the assembly</returns>
        public static string GetAssemblyLocation(Assembly assembly)
        {
            try
            {
                // The path of the first module gives the folder. Any failure is logged through
                // Tracer and yields "".
                return System.IO.Path.GetDirectoryName(assembly.GetModules()[0].FullyQualifiedName);
            }
            catch (Exception e)
            {
                Core.Tracer.Error(e.Message);
                return "";
            }
        }

        /// <summary>
        /// Clears read-only flags first, because a recursive Directory.Delete stops on read-only
        /// files. Files whose flags cannot be changed are logged and skipped. Delete errors are
        /// rethrown as IOException with the path added, and the original exception is not attached.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            //clear out the file attributes, just to make sure they are gone
            string[] fileList = GetFilesRecursive(path);
            foreach (string filename in fileList)
            {
                try
                {
                    FileInfo fi = new FileInfo(filename);
                    if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        fi.Attributes &= ~System.IO.FileAttributes.ReadOnly;
                }
                catch (Exception ex)
                {
                    Core.Tracer.Information("Can't change read-only status of {0}. {1}", filename, ex.Message);
                }
            }

            try
            {
                Directory.Delete(path, true);
            }
            catch (IOException ex)
            {
                throw new IOException(string.Format("Can't delete the folder {0}. {1}", path, ex.Message));
            }

            catch (UnauthorizedAccessException ex)
            {
                throw new IOException(string.Format("Can't delete the folder {0}. {1}", path, ex.Message));
            }
        }

        /// <summary>
        /// Determine if a specified is currently open. (This is only local to the 
        /// current machine. Not very good at locating network open file).
        /// </summary>
        /// <param name="fileName">Name of the file to check</param>
        /// <returns>True/False to indicate open/not opened</returns>
        public static bool IsFileOpen(string fileName)
        {

            // Opening for write does not truncate the file. An IOException such as a sharing
            // violation counts as open, while missing access rights count as not open.
            if (File.Exists(fileName) == false) return false;
            bool isOpen = false;
            try
            {
                using (FileStream fileStream = File.OpenWrite(fileName))
                {
                    fileStream.Close();
                }
            }
            catch (IOException)
            {
                isOpen = true;
            }
            catch (UnauthorizedAccessException)
            {
                isOpen = false;
            }
            return isOpen;
        }
        /// <summary>
        /// Stops at the first file under the folder that IsFileOpen reports as open. A missing
        /// folder is reported as not locked.
        /// </summary>
        public static bool IsFolderLocked(string folderName)
        {

            if (Directory.Exists(folderName) == false) return false;
            string[] fileList = GetFilesRecursive(folderName);
            foreach (string filename in fileList)
            {
                if (IsFileOpen(filename)) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns root names such as "E:\" for drives reported as removable, in the order
        /// DriveInfo lists them.
        /// </summary>
        public static string[] GetRemovableDrivesDesktop()
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();

            DriveInfo[] allDrives = DriveInfo.GetDrives();
            foreach (DriveInfo d in allDrives)
            {
                if (d.DriveType == DriveType.Removable)
                {
                    list.Add(d.Name);
                }
            }

            return list.ToArray();
        }
    }
}
