using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.EditorLib;
using GartaFen.EditorLib.Win32;
using OpenNETCF.Desktop.Communication;

namespace mscapelibrary
{
    /// <summary>
    /// The language packs window: the language cabs to install on the device, or the packs that
    /// can be downloaded, in a LanguageTable. Once they are copied, the cabs are looked up again.
    /// </summary>
    public class LanguageForm : GradientForm
    {
        private LanguageTable _uiLanguageTable;
        private ArrayList _languages = new ArrayList();
        private ArrayList _cabPaths = new ArrayList();

        public LanguageForm(RAPI rapi)
        {
            _uiLanguageTable = new LanguageTable(rapi);
            _uiLanguageTable.AutoSize = false;
            _uiLanguageTable.Dock = DockStyle.Fill;
            _uiLanguageTable.OnComplete += delegate { GetLanguageCabs(); Close(); };
            Controls.Add(_uiLanguageTable);
            ClientSize = new Size(260, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// The languages of the cabs in the cab folder.
        /// </summary>
        public ArrayList LanguagesToDisplay
        {
            get { return _languages; }
        }

        public void GetLanguageCabs()
        {
            _languages.Clear();
            _cabPaths.Clear();
            string cabFolder = Path.Combine(MscapeRegistry.InstallDirectory, "cabs");
            if (!Directory.Exists(cabFolder))
                return;
            foreach (string cab in Directory.GetFiles(cabFolder, "*.cab"))
            {
                if (MlpExtractorForm.IsLanguageCab(cab))
                {
                    _languages.Add(Path.GetFileNameWithoutExtension(cab));
                    _cabPaths.Add(cab);
                }
            }
        }

        /// <summary>
        /// Shows the language cabs, to install on the device.
        /// </summary>
        public void Install()
        {
            GetLanguageCabs();
            Text = Properties.Strings.InstallLanguagePack;
            Show(true, null, _languages, _cabPaths);
        }

        /// <summary>
        /// Shows the language packs of the list, to download.
        /// </summary>
        public void Download()
        {
            ArrayList names = new ArrayList();
            ArrayList urls = new ArrayList();
            foreach (Language language in CopyForm.Languages)
            {
                names.Add(language.Culture.Name);
                urls.Add(language.DownloadPage.Url);
            }
            Text = Properties.Strings.DownloadLanguagePack;
            Show(false, CopyForm.LanguagesXmlPath, names, urls);
        }

        private void Show(bool install, string url, ArrayList names, ArrayList paths)
        {
            _uiLanguageTable.InstallFlag = install;
            _uiLanguageTable.UpdateTable(url);
            _uiLanguageTable.ClearLangs();
            _uiLanguageTable.AddLangs(names, (string[])paths.ToArray(typeof(string)));
        }
    }
}
