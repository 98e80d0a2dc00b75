using System.Collections;
using System.IO;
using System.Net;
using GartaFen.Core;
using GartaFen.Core.Utils;
using GartaFen.EditorLib.ActiveSync;
using GartaFen.EditorLib.Win32;
using OpenNETCF.Desktop.Communication;

namespace mscapelibrary
{
    /// <summary>
    /// Moves language packs: fetches the list of packs that can be downloaded, downloads chosen
    /// packs (.mlp) into the cab folder, or installs chosen language cabs on the device.
    /// </summary>
    public class CopyForm : WorkForm
    {
        private bool _getList;
        private bool _install;
        private ArrayList _files;
        private RAPI _rapi;

        /// <summary>
        /// The list of language packs, beside the installers list.
        /// </summary>
        public static string LanguagesXmlPath
        {
            get { return Path.Combine(Path.GetDirectoryName(Properties.Resources.MScapeInstallersXmlPath), "MscapeLanguages.xml"); }
        }

        /// <summary>
        /// True once the list of language packs has been read and holds some.
        /// </summary>
        public static bool LangPacksAvailable { get; private set; }

        public static ArrayList Languages { get; private set; }

        /// <summary>
        /// Reads the list of language packs.
        /// </summary>
        public CopyForm(bool getList) : base(Properties.Strings.DownloadLanguagePack)
        {
            _getList = getList;
        }

        /// <summary>
        /// Installs the given language cabs on the device, or downloads the packs at the given
        /// addresses.
        /// </summary>
        public CopyForm(bool install, ArrayList files, string downloadUrl, RAPI rapi)
            : base(install ? Properties.Strings.InstallLanguagePack : Properties.Strings.DownloadLanguagePack)
        {
            _install = install;
            _files = files;
            _rapi = rapi;
        }

        protected override void Work()
        {
            if (_getList)
            {
                SetStatus(LanguagesXmlPath);
                MscapeLanguages list = (MscapeLanguages)Persistence.Load(LanguagesXmlPath, typeof(MscapeLanguages));
                Languages = list.Items ?? new ArrayList();
                LangPacksAvailable = Languages.Count > 0;
            }
            else if (_install)
            {
                string[] remotePaths = new string[_files.Count];
                lock (MscapeLibraryForm.RapiLock)
                {
                    for (int i = 0; i < _files.Count; i++)
                    {
                        string cab = (string)_files[i];
                        SetStatus(Path.GetFileName(cab));
                        remotePaths[i] = "\\" + Path.GetFileName(cab);
                        _rapi.CopyFileToDevice(cab, remotePaths[i], true);
                    }
                    if (!MscapeRapi.InstallCABS(_rapi, remotePaths))
                        throw new IOException(Properties.Strings.InstallLanguagePack + ": " + string.Join(", ", remotePaths));
                }
            }
            else
            {
                string cabFolder = Path.Combine(MscapeRegistry.InstallDirectory, "cabs");
                foreach (string url in _files)
                {
                    SetStatus(url);
                    string mlp = Path.Combine(FileUtils.TemporaryFolder, Path.GetFileName(url));
                    using (WebClient client = new WebClient())
                        client.DownloadFile(url, mlp);
                    MlpExtractorForm.Extract(mlp, cabFolder);
                    File.Delete(mlp);
                }
            }
        }
    }
}
