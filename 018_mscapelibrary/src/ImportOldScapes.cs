/*
 * Finds mediascape files left in a shared application-data library folder and moves that folder's
 * whole tree into the current library folder. CopyOldScapes pairs each file under the old root
 * with the same relative path under MscapeRegistry.LibraryFolder. It then runs a LocalFileSyncer
 * inside a modal CopyingForm and deletes the old folder only when the syncer reports success.
 * Callers can check OldMediascapesExist first to decide whether to offer the import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaFen.Core;
using GartaFen.Core.Utils;
using static GartaFen.Core.Mediascape;
using System.Windows.Forms;
using GartaFen.EditorLib;
using GartaFen.EditorLib.Win32;
using GartaFen.EditorLib.FileManagement;
using System.IO;

namespace mscapelibrary
{
    internal class ImportOldScapes
    {
        //C:\ProgramData\mscape\library

        public static string OldMscapeLibraryFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.Combine("mscape","library"));
            }
        }

        /// <summary>
        /// True only when the old folder exists and holds at least one .msl file at its top level.
        /// GetFiles without a search option does not look into subfolders, although CopyOldScapes
        /// copies them all.
        /// </summary>
        public static bool OldMediascapesExist
        {
            get
            {
                string root = OldMscapeLibraryFolder;
                if (Directory.Exists(root))
                {
                    string[] files = Directory.GetFiles(root, "*.msl");
                    if (files.Length > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public static void CopyOldScapes(Form ownerForm)
        {
            string libroot = MscapeRegistry.LibraryFolder;
            string oldroot = OldMscapeLibraryFolder;
            string[] relativePaths = FileUtils.GetFilesRecursiveRelative(oldroot);
            List<BaseScriptCopier.ProjectFile> projfiles = new List<BaseScriptCopier.ProjectFile>();

            foreach (string rel in relativePaths)
            {
                // The subfolder layout is kept: a relative path such as sub\a.msl maps from the
                // old root to sub\a.msl under the library root.
                BaseScriptCopier.ProjectFile projfile = new BaseScriptCopier.ProjectFile(Path.Combine(oldroot, rel), Path.Combine(libroot, rel));
                projfiles.Add(projfile);
            }


            BaseScriptCopier.ProjectFilesInfo projfilesinfo = new BaseScriptCopier.ProjectFilesInfo(projfiles.ToArray(), libroot);

            LocalFileSyncer lfs = new LocalFileSyncer(ownerForm);
            // On any result other than Success the old files stay where they are.
            lfs.Finished += (BaseScriptCopier.SyncResult result) =>
                {
                    if (result == BaseScriptCopier.SyncResult.Success)
                    {
                        try
                        {
                            // Deletes the entire old tree, not only the .msl files. A failure here
                            // only shows a message box.
                            Directory.Delete(OldMscapeLibraryFolder, true);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show("*Couldn't delete old directory. " + e.Message);
                        }
                    }
                };
            CopyingForm copyform = new CopyingForm(lfs, projfilesinfo)
            {
                Owner = ownerForm
            };
            // Blocks until the copying dialog closes.
            copyform.ShowDialog();
        }
    }


}
