/*
 * Packs a directory tree into a zip file with SharpZipLib's FastZip, passing each per-file scan
 * notification on to FileProcessed subscribers.
 */
namespace EaselEditor.Utils {
    using System;
    using ICSharpCode.SharpZipLib.Core;
    using ICSharpCode.SharpZipLib.Zip;

    public class FolderZipper {

        public event EventHandler FileProcessed;

        public void Zip(string sourceDir, string destinationFile) {
            FastZipEvents evt = new FastZipEvents();
            evt.ProcessFile += new ProcessFileHandler(Zip_ProcessFile);

            FastZip zip = new FastZip(evt);
            // true recurses into subfolders; the ".*" filter is a regular expression matching
            // every file name.
            zip.CreateZip(destinationFile, sourceDir, true, @".*");
        }

        private void Zip_ProcessFile(object sender, ScanEventArgs e) {
            // Skips raising when no handler is subscribed.
            if (FileProcessed != null) {
                FileProcessed(sender, e);
            }
        }

    }
}
