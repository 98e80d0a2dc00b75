/*
 * Checks a remote list of installers against the version read from the registry and offers the
 * user a download page for each newer installer. CheckForUpdates loads the list with
 * Persistence.Load from a URL held in the resources, using the system proxy. It logs through
 * Tracer and returns early when the registry gives no version, when the URL is empty, or when
 * loading throws. For each named installer whose version compares greater than the current one, it
 * asks a yes/no question. The dialog runs on the main form's thread when the caller is on another
 * thread, and a language pack notice follows it. OpenDownloadPage launches only absolute http or
 * https addresses.
 */
using System;
using GartaFen.EditorLib;
using GartaFen.Core;
using System.Net;
using System.Windows.Forms;
using System.Diagnostics;
using mscapelibrary.Forms;
using MessageBox = mscapelibrary.Forms.MessageBox;

namespace mscapelibrary
{
    class AutoUpdate
    {
        private Form _mainForm;

        public AutoUpdate(Form mainForm)
        {
            _mainForm = mainForm;
        }
        public void CheckForUpdates()
        {
            MScape mscapeInstallers;
            VersionType currentVersion = VersionChecking.GetMscapeVersionFromRegistry();
            // The cast to object makes this a plain reference null check, so no == operator that
            // VersionType may define is called.
            if ((object)currentVersion == null)
                return;
            string url = Properties.Resources.MScapeInstallersXmlPath;
            try
            {
                if (url != null && url.Length > 0)
                {
                    // This sets the process-wide default proxy, so the download follows the user's
                    // system proxy settings.
                    WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
                    mscapeInstallers = Persistence.Load(url, typeof(MScape)) as MScape;
                }
                else
                {
                    Tracer.Error("Path for MScapeInstallers.xml is null or empty ");
                    return;
                }
            }
            catch (WebException)
            {
                Tracer.Error("The operation has timed out");
                return;
            }
            catch (Exception ex)
            {
                Tracer.Error("Error while loading MScapeInstallers.xml : {0}", ex.Message);
                return;
            }

            foreach (Installer installer in mscapeInstallers.Items)
            {
                if (installer.Name != null && installer.Version.CompareTo(currentVersion) > 0)
                {
                    string toolkitUpdateTitle = Properties.Strings.UpdateToolkit;
                    string toolkitUpdateText = Properties.Strings.ToolkitUpdatedVersion;
                    string languageUpdateTitle = Properties.Strings.LanguagePackUpdate;
                    string languageUpdateText = Properties.Strings.LanguagePacksUpdatedVersion;
                    // Invoke blocks until the dialog closes on the form's thread and returns its
                    // result as object, hence the cast to DialogResult.
                    if (_mainForm.InvokeRequired)
                    {
                        DialogResult result = (DialogResult)_mainForm.Invoke(new MessgeShowDelegate(MessageBox.Show), toolkitUpdateText, toolkitUpdateTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result == DialogResult.Yes)
                        {
                            OpenDownloadPage(installer.DownloadPage.Url);
                        }
                    }
                    else
                    {
                        if (MessageBox.Show(toolkitUpdateText, toolkitUpdateTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            OpenDownloadPage(installer.DownloadPage.Url);
                        }
                    }
                    MessageBox.Show(languageUpdateText, languageUpdateTitle);
                }
            }
        }

        private static void OpenDownloadPage(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(uri.AbsoluteUri);
            }
            else
            {
                Tracer.Error("Download page is not an http or https address : {0}", url);
            }
        }

        /// <summary>
        /// Its signature matches the MessageBox.Show overload passed to Invoke, so that call can be
        /// marshalled onto the form's thread.
        /// </summary>
        private delegate DialogResult MessgeShowDelegate(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon);
    }


}
