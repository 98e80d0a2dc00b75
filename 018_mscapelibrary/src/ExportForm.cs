using System.IO;
using EaselEditor.Utils;
using GartaFen.Core.Utils;
using GartaFen.EditorLib.ActiveSync;
using ICSharpCode.SharpZipLib.Core;

namespace mscapelibrary
{
    /// <summary>
    /// Exports a mediascape to a .msz: its .msl file and its content folder, zipped side by side
    /// as the library holds them.
    /// </summary>
    public class ExportForm : WorkForm
    {
        private string _mslPath;
        private string _contentFolder;
        private string _mszPath;

        public ExportForm(string mslPath, string contentFolder, string mszPath) : base(Properties.Strings.ExportButton)
        {
            _mslPath = mslPath;
            _contentFolder = contentFolder;
            _mszPath = mszPath;
        }

        protected override void Work()
        {
            using (TemporaryFolder stage = new TemporaryFolder(Path.Combine(FileUtils.TemporaryFolder, "Export")))
            {
                File.Copy(_mslPath, Path.Combine(stage.FolderPath, Path.GetFileName(_mslPath)));
                // A mediascape without a content folder (null) is its .msl alone.
                if (_contentFolder != null)
                {
                    string content = Path.Combine(stage.FolderPath, Path.GetFileName(_contentFolder));
                    foreach (string file in FileUtils.GetFilesRecursiveRelative(_contentFolder))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(content, file)));
                        File.Copy(Path.Combine(_contentFolder, file), Path.Combine(content, file));
                    }
                }
                FolderZipper zipper = new FolderZipper();
                zipper.FileProcessed += delegate(object sender, System.EventArgs e) { SetStatus(((ScanEventArgs)e).Name); };
                zipper.Zip(stage.FolderPath, _mszPath);
            }
        }
    }
}
