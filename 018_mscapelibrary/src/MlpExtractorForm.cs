using System.Globalization;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace mscapelibrary
{
    /// <summary>
    /// Imports a language pack: a .mlp is a zip holding the player's language cab, named after its
    /// culture (e.g. fr-FR.cab), which is extracted into the folder of the player's cabs.
    /// </summary>
    public class MlpExtractorForm : WorkForm
    {
        private string _mlpPath;
        private string _cabFolder;

        public MlpExtractorForm(string mlpPath, string cabFolder) : base(Properties.Strings.InstallLanguagePack)
        {
            _mlpPath = mlpPath;
            _cabFolder = cabFolder;
        }

        /// <summary>
        /// The language of the pack extracted last, e.g. "fr-FR".
        /// </summary>
        public static string ExtractedFileName { get; private set; }

        protected override void Work()
        {
            SetStatus(Path.GetFileName(_mlpPath));
            ExtractedFileName = Extract(_mlpPath, _cabFolder);
        }

        /// <summary>
        /// Extracts a language pack into the cab folder and gives the language of its cab.
        /// </summary>
        public static string Extract(string mlpPath, string cabFolder)
        {
            string language = null;
            FastZipEvents events = new FastZipEvents();
            events.ProcessFile += delegate(object sender, ScanEventArgs e)
            {
                if (IsLanguageCab(e.Name))
                    language = Path.GetFileNameWithoutExtension(e.Name);
            };
            new FastZip(events).ExtractZip(mlpPath, cabFolder, null);
            return language;
        }

        /// <summary>
        /// A language pack's cab is named after its culture; the player's other cabs are not.
        /// </summary>
        public static bool IsLanguageCab(string path)
        {
            if (Path.GetExtension(path).ToLower() != ".cab")
                return false;
            try
            {
                CultureInfo.GetCultureInfo(Path.GetFileNameWithoutExtension(path));
                return true;
            }
            catch (CultureNotFoundException)
            {
                return false;
            }
        }
    }
}
