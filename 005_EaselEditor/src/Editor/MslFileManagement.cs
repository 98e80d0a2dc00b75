using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using GartaFen.EditorLib;
using System.IO;
using EaselEditor.Forms;
using GartaFen.Core;
using EaselEditor.Code;
using ICSharpCode.SharpZipLib.Zip;
using GartaFen.EditorLib.Win32;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using static GartaFen.Core.Mediascape;
using GartaFen.Core.Utils;

namespace EaselEditor.Editor
{
    /// <summary>
    /// Coordinates opening, converting, extracting and saving scripts and templates for the main
    /// form, and forwards the loaded script's modified notifications through ScriptNeedsSaving.
    /// </summary>
    public class MslFileManagement
    {
        private Form _mainForm;
        private MediascapeManager _scriptManager;
        private string _defaultTemplate;
        private string _temporaryFolder;
        private TemplateManager _templateManager;
        private string _templateFolder;

        /// <summary>
        /// Templates are read during construction, so a bad template folder reports an error here
        /// rather than on first use.
        /// </summary>
        public MslFileManagement(string templateFolder, string defaultTemplate, string temporaryFolder, MediascapeManager mediascapeManager, Form mainForm)
        {
            _scriptManager = mediascapeManager;
            _mainForm = mainForm;
            _defaultTemplate = defaultTemplate;
            _temporaryFolder = temporaryFolder;
            _templateFolder = templateFolder;
            InitializeTemplates();
        }

        public event Mediascape.ModifiedEventHandler ScriptNeedsSaving;
        public event EventHandler ScriptSaved;

        /// <summary>
        /// Relays the script's Modified event to this class's subscribers; nothing is raised when
        /// no handler is attached.
        /// </summary>
        private void Script_ScriptNeedsSaving(bool modifiedState)
        {
            if (ScriptNeedsSaving != null)
            {
                ScriptNeedsSaving(modifiedState);
            }
        }

        /// <summary>
        /// Set the script version header to the version in the header
        /// </summary>
        private void SetScriptVersion()
        {
            // Stamps the header with this assembly's version and platform type, so every load and
            // save records the editor that last touched the script.
            Assembly assembly = Assembly.GetExecutingAssembly();
            MediascapeManager.Header.PlatformVersion = TypeUtils.GetAssemblyVersion(assembly, true);
            MediascapeManager.Header.PlatformType = TypeUtils.GetAssemblyPlatformType(assembly);
        }

        private void InitializeTemplates()
        {
            _templateManager = new TemplateManager();
            // Only ArgumentException is caught, and _templateManager stays non-null after a
            // failure, so the check in SelectFromTemplates still passes with an empty template
            // list.
            try
            {
                _templateManager.TemplateFolder = _templateFolder;
            }
            // absorb any errors in reading templates.
            catch (System.ArgumentException e)
            {
                MessageBoxEx.Show("Reading templates failed", e.Message, MessageBoxEx.Images.Cross, this._mainForm);
            }
        }

        /// <summary>
        /// Returns true when a project was opened, and also when an older-format conversion failed
        /// and the default template was loaded instead. Returns false when the dialog is cancelled
        /// or a load fails and falls back to the template.
        /// </summary>
        public bool Open()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Mediascape Script Files (*.msl;*.esl;*.msz)|*.msl;*.esl;*.msz";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                //give the application a chance to close the file dialog otherwise the screen will be locked until loading the mediascape is complete
                Application.DoEvents();

                //The easel 1.0 file extension is no longer supported so if we detect it the user is given the option to convert the mediascape to the new format
                string fileExtension = Path.GetExtension(ofd.FileName);

                // The comparison is case-sensitive, so a file named with ".ESL" skips conversion
                // and goes straight to LoadProject.
                if (fileExtension == ".esl")
                {
                    if (MessageBoxQuestion.Show("The selected mediascape is in an older format and must be converted to continue.",
            "Continue", "Cancel", GuiUtils.MainForm) == MessageBoxQuestion.ButtonPressed.Button1)
                    {
                        ScriptConverterForm scf = new ScriptConverterForm();
                        scf.ScriptFile = ofd.FileName;
                        if (scf.ShowDialog() == DialogResult.OK && scf.Success)
                        {
                            // A converted script sits beside the original with the same name and a
                            // .msl extension; the load below relies on that naming.
                            ofd.FileName = Path.Combine(Path.GetDirectoryName(ofd.FileName), Path.GetFileNameWithoutExtension(ofd.FileName) + ".msl");
                        }
                        else
                        {
                            //Easel 1.0 script has failed to convert so open the default template 
                            LoadTemplate(_defaultTemplate);
                            // Returns true even though the chosen file was not opened, because the
                            // default template is now the open script.
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                //If we are reloading easel 1.0 script in Easel 2 the file extension will have been changed to .msl
                if (!LoadProject(ofd.FileName, false))
                {
                    // A failure here falls back to the default template.
                    LoadTemplate(_defaultTemplate);
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same flow as Open, except the dialog starts in the shared library folder.
        /// </summary>
        public bool OpenFromLibrary()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Mediascape Script Files (*.msl;*.esl;*.msz)|*.msl;*.esl;*.msz";
            ofd.InitialDirectory = MscapeRegistry.LibraryFolder;

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                //give the application a chance to close the file dialog otherwise the screen will be locked until loading the mediascape is complete
                Application.DoEvents();

                //The easel 1.0 file extension is no longer supported so if we detect it the user is given the option to convert the mediascape to the new format
                string fileExtension = Path.GetExtension(ofd.FileName);

                if (fileExtension == ".esl")
                {
                    if (MessageBoxQuestion.Show("The selected mediascape is in an older format and must be converted to continue.",
            "Continue", "Cancel", GuiUtils.MainForm) == MessageBoxQuestion.ButtonPressed.Button1)
                    {
                        ScriptConverterForm scf = new ScriptConverterForm();
                        scf.ScriptFile = ofd.FileName;
                        if (scf.ShowDialog() == DialogResult.OK && scf.Success)
                        {
                            ofd.FileName = Path.Combine(Path.GetDirectoryName(ofd.FileName), Path.GetFileNameWithoutExtension(ofd.FileName) + ".msl");
                        }
                        else
                        {
                            //Easel 1.0 script has failed to convert so open the default template 
                            LoadTemplate(_defaultTemplate);
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                //If we are reloading easel 1.0 script in Easel 2 the file extension will have been changed to .msl
                if (!LoadProject(ofd.FileName, false))
                {
                    LoadTemplate(_defaultTemplate);
                }
                else
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Returns false when the file is missing, extraction fails, or the load produces no
        /// script. Returns true when the user cancels unloading the current script, so callers
        /// cannot tell that case from a successful load.
        /// </summary>
        public bool LoadProject(string name, bool isTemplate)
        {
            if (!File.Exists(name))
            {
                MessageBoxEx.Show("Can't Load Project", String.Format("The file {0} could not be found\r\n It may have been deleted, moved, or renamed. ", name), MessageBoxEx.Images.Cross, _mainForm);
                return false;
            }

            // Lets pending UI messages run before the save prompt and the busy form appear.
            Application.DoEvents();
            if (!Unload())
                return true;

            // An .msz archive is unpacked to the temporary folder and always opened as a template.
            // This forces Save As later, so nothing is written back into the temporary copy.
            if (Path.GetExtension(name) == ".msz")
            {
                name = ExtractMsz(name);

                // ExtractMsz returns an empty string on failure, and File.Exists("") is false, so
                // that case stops here.
                if (!File.Exists(name))
                {
                    MessageBox.Show("Cannot find the extracted msl file. The msz file may not contain a valid mediascape");
                    return false;
                }
                isTemplate = true;
            }

            BusyForm _busyForm = new BusyForm();
            _busyForm.Owner = _mainForm;
            _busyForm.Text = "Loading Project..";
            _busyForm.Show();
            try
            {
                // The manager may leave Mediascape null instead of throwing for an invalid script,
                // so that is checked separately below.
                _scriptManager.Load(name, isTemplate);

                //Check that a valid script was loaded
                if (MediascapeManager.Mediascape == null)
                {
                    return false;
                }

                // Events are wired only after a successful load; a failed load leaves nothing
                // subscribed.
                MediascapeManager.Mediascape.Modified += Script_ScriptNeedsSaving;
                MediascapeManager.Mediascape.SetEvents();
                //Store the version of this assembly on the header
                SetScriptVersion();
            }
            catch (FileNotFoundException)
            {
                MessageBoxEx.Show("Mediascape could not be loaded", "The file does not exist", MessageBoxEx.Images.Cross, _mainForm);
                return false;
            }
            catch (System.IO.IOException)
            {
                MessageBoxEx.Show("Mediascape could not be loaded", "There were problems reading the file", MessageBoxEx.Images.Cross, _mainForm);
                return false;
            }
            finally
            {
                // The busy form is closed on every path, including the early return false inside
                // the try block.
                _busyForm.Hide();
                _busyForm.Dispose();
            }


            return true;
        }

        /// <summary>
        /// Saves in place only when the script already has a filename and did not come from a
        /// template; otherwise the user is asked for a location through Save As.
        /// </summary>
        public void SaveProject()
        {
            //If the script defines path to the save folder then save
            if (MediascapeManager.ScriptFilename != "" && !MediascapeManager.ScriptIsTemplate)
            {
                if (!CheckDriveStillExists())
                {
                   
                        MessageBoxEx.Show("Error Saving Mediascape", "Cannot save the mediascape as the drive no longer exists. \r\nHas your mediascape been saved to a missing removable drive?", MessageBoxEx.Images.Cross, _mainForm);
                        return;
                  
                }


                //Store the version of this assembly on the header
                SetScriptVersion();

                // The save writes to a fixed path. If it throws, ScriptSaved is not raised.
                MediascapeManager.Mediascape.Save(MediascapeManager.ScriptFilename);

                if (ScriptSaved != null)
                    ScriptSaved(this, EventArgs.Empty);
            }
            //otherwise prompt the user to save the script
            else
            {
                SaveProjectAs();
            }
        }

        /// <summary>
        /// Asks for the description first, then a target file, then copies the content folder to
        /// "&lt;name&gt;_Content" beside the new file and repoints the script at it. Cancelling the
        /// file dialog still keeps any header edits already made.
        /// </summary>
        public void SaveProjectAs()
        {
            // need to call modal form 'changes mediascape description' before saving or it will have no description.
            EditMediascapeDescription();

            if (!CheckDriveStillExists())
            {

                MessageBoxEx.Show("Error Saving Mediascape", "Cannot save the mediascape as the drive no longer exists. \r\nHas your mediascape been saved to a missing removable drive?", MessageBoxEx.Images.Cross, _mainForm);
                return;

            }

            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Mediascape Script Files (*.msl)|*.msl";

            // Removes the characters Windows forbids in file names, so a title such as "A/B:
            // Tour?" suggests "AB Tour.msl".
            StringBuilder fileName = new StringBuilder(MediascapeManager.Header.Title);
            fileName.Replace("\\", "");
            fileName.Replace("/", "");
            fileName.Replace(":", "");
            fileName.Replace("*", "");
            fileName.Replace("?", "");
            fileName.Replace("\"", "");
            fileName.Replace("<", "");
            fileName.Replace(">", "");
            fileName.Replace("|", "");
            sfd.FileName = string.Format("{0}.msl", fileName);

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                string saveFilename = sfd.FileName;

                string originalScriptFilename = MediascapeManager.ScriptFilename;

                string oldContentsFolderPath = MediascapeManager.Mediascape.Header.ContentFolder;

                string newContentsFolderPath = saveFilename;
                // For "C:\Walks\Tour.msl" the new content folder is named "Tour_Content".
                string contentFoldeName = Path.GetFileNameWithoutExtension(newContentsFolderPath) + "_Content";

                BusyForm _busyForm = new BusyForm();
                _busyForm.Owner = _mainForm;
                _busyForm.Text = "Saving the project..";
                _busyForm.Show();


                //Store the version of this assembly on the header
                SetScriptVersion();

                //copy the contents of the mediascape folder to a new folder with a different name. The old folder will ramian unmodified
                ScriptFilesManager.CopyTo(MediascapeManager.Mediascape, contentFoldeName, oldContentsFolderPath, Path.GetFileName(saveFilename), Path.GetDirectoryName(originalScriptFilename), Path.GetDirectoryName(saveFilename), _mainForm.Handle, true, true);

                MediascapeManager.ScriptFilename = saveFilename;
                MediascapeManager.ScriptIsTemplate = false;

                //point the contents folder at the new location so that the first file will have the correct directory and wont be copied again
                MediascapeManager.Header.ContentFolder = contentFoldeName;

                _busyForm.Hide();

                if (ScriptSaved != null)
                    ScriptSaved(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Same steps as SaveProjectAs, but the dialog starts in the library folder. Any exception
        /// is reported rather than propagated, and it hides the busy form.
        /// </summary>
        public void SaveToLibrary()
        {
            BusyForm _busyForm = new BusyForm();

            try
            {
                String initialPath = MscapeRegistry.LibraryFolder;

                EditMediascapeDescription();


                if (!CheckDriveStillExists())
                {

                    MessageBoxEx.Show("Error Saving Mediascape", "Cannot save the mediascape as the drive no longer exists. \r\nHas your mediascape been saved to a missing removable drive?", MessageBoxEx.Images.Cross, _mainForm);
                    return;

                }

                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "Mediascape Script Files (*.msl)|*.msl";

                StringBuilder fileName = new StringBuilder(MediascapeManager.Header.Title);
                fileName.Replace("\\", "");
                fileName.Replace("/", "");
                fileName.Replace(":", "");
                fileName.Replace("*", "");
                fileName.Replace("?", "");
                fileName.Replace("\"", "");
                fileName.Replace("<", "");
                fileName.Replace(">", "");
                fileName.Replace("|", "");
                sfd.FileName = string.Format("{0}.msl", fileName);
                sfd.InitialDirectory = initialPath;
                sfd.Title = "Save To Library";

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    String saveFilename = sfd.FileName;

                    String originalScriptFilename = MediascapeManager.ScriptFilename;

                    string oldContentsFolderPath = MediascapeManager.Mediascape.Header.ContentFolder;

                    string newContentsFolderPath = saveFilename;
                    string contentFoldeName = Path.GetFileNameWithoutExtension(newContentsFolderPath) + "_Content";

                    _busyForm.Owner = _mainForm;
                    _busyForm.Text = "Saving the project to library..";
                    _busyForm.Show();


                    //Store the version of this assembly on the header
                    SetScriptVersion();

                    //copy the contents of the mediascape folder to a new folder with a different name. The old folder will ramian unmodified
                    ScriptFilesManager.CopyTo(MediascapeManager.Mediascape, contentFoldeName, oldContentsFolderPath, Path.GetFileName(saveFilename), Path.GetDirectoryName(originalScriptFilename), Path.GetDirectoryName(saveFilename), _mainForm.Handle, true, true);

                    MediascapeManager.ScriptFilename = saveFilename;
                    MediascapeManager.ScriptIsTemplate = false;

                    //point the contents folder at the new location so that the first file will have the correct directory and wont be copied again
                    MediascapeManager.Header.ContentFolder = contentFoldeName;

                    _busyForm.Hide();

                    if (ScriptSaved != null)
                        ScriptSaved(this, EventArgs.Empty);

                }
            }
            catch (Exception ex)
            {
                _busyForm.Hide();
                MessageBoxEx.Show("Error Saving To Library", ex.Message, MessageBoxEx.Images.Info, _mainForm);
            }

        }

        /// <summary>
        /// Only the root of the project directory is checked, so this detects a removed drive but
        /// not a deleted folder.
        /// </summary>
        private static bool CheckDriveStillExists()
        {
            string drive = Path.GetPathRoot(MediascapeManager.ProjectDirectory);
            if (!Directory.Exists(drive))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false when the user cancels the save prompt, or chooses Save and the script is
        /// not saved (the Save As dialog was cancelled).
        /// </summary>
        public bool Unload()
        {

            if (MediascapeManager.Mediascape != null)
            {
                if (MediascapeManager.Mediascape.IsModified)
                {
                    MessageBoxQuestion.ButtonPressed response = MessageBoxQuestion.Show("Mediascape has been modified\r\nWould you like to save before closing?", "Save", "Don't Save", "Cancel", _mainForm);
                    switch (response)
                    {
                        case MessageBoxQuestion.ButtonPressed.Button1:
                            SaveProject();
                            if (MediascapeManager.Mediascape.IsModified)
                                return false;
                            break;
                        case MessageBoxQuestion.ButtonPressed.Button3:
                            return false;
                    }
                }

                Application.DoEvents();

                _scriptManager.Unload();
            }
            return true;
        }

        /// <summary>
        /// If the template is missing, empty or unreadable, a blank script is created in the
        /// temporary folder, so a script is always loaded after this unless the user cancels the
        /// unload.
        /// </summary>
        public void LoadTemplate(string templatePath)
        {
            if (!Unload())
                return;

            bool result = true;
            string failMessage = "";
            string failDetails = "";

            //check to see if the template is specified
            if (templatePath == null || templatePath == "")
            {
                failMessage = "Can't Load Default Template";
                failDetails = "No default template has been specified";
                result = false;
            }
                // if the file is specified, check to see if it exists
            else if (!File.Exists(templatePath))
            {
                failMessage = "Template file " + Path.GetFileName(templatePath) + " not found";
                failDetails = "The file " + templatePath + " cannot be found";
                result = false;
            }
            else
            {
                //move the template to the temporary directory
                string templateCopyTo;
                // The template is loaded from a temporary copy so that saving never modifies the
                // original template file.
                if (TemplateManager.CopyTemplate(templatePath, _temporaryFolder, _mainForm.Handle, out templateCopyTo))
                {
                    result = LoadProject(templateCopyTo, true);
                    if (!result)
                    {
                        failMessage = "Couldn't Load Template" + Path.GetFileName(templatePath);
                        failDetails = "There was a problem reading the template file";
                    }
                }
                else
                {
                    failMessage = "Couldn't Load Template " + Path.GetFileName(templatePath);
                    failDetails = "Copying the Template to the Temporary Directory failed";
                    result = false;
                }
            }

            // A template starts without identity, so authorship, description and title are cleared
            // after a successful load.
            if (result == true)
            {
                //always clear the author, description and title fields.
                MediascapeManager.Mediascape.Header.Authors = "";
                MediascapeManager.Mediascape.Header.Description = "";
                MediascapeManager.Mediascape.Header.Title = "";

                Tracer.Information("Loaded template script");
                return;
            }

            //if we got to here then load template failed
            Tracer.Warning("Can't load template. \r\nMessage: ");
            MessageBoxEx.Show(failMessage, failDetails + "\r\nA default template has been created", MessageBoxEx.Images.Cross, _mainForm);
            // The blank script needs the same event wiring as LoadProject performs, or
            // modifications would not raise ScriptNeedsSaving.
            _scriptManager.CreateBlankScript(_temporaryFolder);
            MediascapeManager.Mediascape.Modified += Script_ScriptNeedsSaving;
            MediascapeManager.Mediascape.SetEvents();
        }

        // extract an msz file into its own folder and return path to resulting msl file.
        public string ExtractMsz(string mszPath)
        {
            string parentFolder = Path.GetFileNameWithoutExtension(mszPath);

            string destinationFolder = Path.Combine(this._temporaryFolder, parentFolder);
            try
            {
                Directory.CreateDirectory(destinationFolder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Can't create temporary folder for extracting the msz. {0}", ex.Message));
                return "";
            }

            MszExtractorForm mszf = new MszExtractorForm(mszPath, destinationFolder);
            mszf.ShowDialog();

            // When several .msl files are present, the first one returned by the directory listing
            // is opened.
            string[] mslFiles = Directory.GetFiles(destinationFolder, "*.msl");
            if (mslFiles.Length > 0)
            {
                return mslFiles[0];
            }
            MessageBox.Show("Can't find any msl files in that msz file");
            return "";
        }

        /// <summary>
        /// Displays forms for selecting a template file and copying the template to a temporary directory
        /// </summary>
        /// <param name="templateDirectory">The path to the template file</param>
        public void SelectFromTemplates(string templateDirectory)
        {
            // Throws ArgumentException if InitializeTemplates has not run, although the
            // constructor always runs it.
            if (_templateManager == null)
            {
                throw new System.ArgumentException("Call InitializeTemplate before using this method");
            }
            else
            {
                NewFromTemplateForm newForm = new NewFromTemplateForm(_templateManager);

                if (newForm.ShowDialog() == DialogResult.OK)
                {
                    LoadTemplate(newForm.SelectedTemplatePath);
                }
            }
        }

        /// <summary>
        /// Opens the mediascape description form allowing the user to edit the script's properties
        /// </summary>
        public void EditMediascapeDescription()
        {
            //get the path of the script icon if one is present
            string iconPath = Path.Combine(Path.Combine(MediascapeManager.ProjectDirectory, MediascapeManager.Header.ContentFolder), "_icon.jpg");

            ScriptHeaderForm scriptHeaderForm = new ScriptHeaderForm();
            Mediascape.ScriptHeader header = MediascapeManager.Mediascape.Header;
            scriptHeaderForm.Title = header.Title;
            scriptHeaderForm.Description = header.Description;
            scriptHeaderForm.Author = header.Authors;
            scriptHeaderForm.SetPortableAnchored(header.Portable, header.Geocode.Label);
            // Only a "major.minor" value such as "2.5" is shown; anything else leaves the form's
            // default version.
            string[] versionParts = MediascapeManager.Header.MediascapeVersion.Split('.');
            if (versionParts.Length == 2)
            {
                try
                {
                    scriptHeaderForm.MajorVersion = int.Parse(versionParts[0]);
                    scriptHeaderForm.MinorVersion = int.Parse(versionParts[1]);
                }
                catch (Exception)
                {
                    // there may be no version stored in the script so we absorb the exception and use the default value
                }
            }
            scriptHeaderForm.Tags = header.Tags;
            scriptHeaderForm.IconFilename = iconPath;
            scriptHeaderForm.ScreenOrientation = header.ScreenOrientation;
            scriptHeaderForm.AllowDebugging = header.AllowDebugging;


            if (scriptHeaderForm.ShowDialog() == DialogResult.OK)
            {
                header.Title = scriptHeaderForm.Title;
                header.Authors = scriptHeaderForm.Author;
                header.Description = scriptHeaderForm.Description;
                header.Tags = scriptHeaderForm.Tags;

                //combine versions
                header.MediascapeVersion = scriptHeaderForm.MajorVersion + "." + scriptHeaderForm.MinorVersion;
                header.ScreenOrientation = scriptHeaderForm.ScreenOrientation;

                header.AllowDebugging = scriptHeaderForm.AllowDebugging;
                
                //we want a 35 x 35 icon resize if its been changed to save space
                try
                {
                    //only do this if the filename has changed
                    if (File.Exists(scriptHeaderForm.IconFilename) && scriptHeaderForm.IconFilename != iconPath)
                    {
                        using (Image image1 = Image.FromFile(scriptHeaderForm.IconFilename))
                        {
                            Bitmap newbitmap = new Bitmap(image1, new Size(35, 35));
                            Graphics g = Graphics.FromImage(newbitmap);
                            g.DrawImage(image1, new Rectangle(new Point(0, 0), new Size(35, 35)));

                            //create the contents folder if it doesnt exist
                            string contentsFolder = Path.GetDirectoryName(iconPath);
                            if (!Directory.Exists(contentsFolder))
                            {
                                Directory.CreateDirectory(contentsFolder);
                            }

                            // The old icon is deleted first so that Save writes a new file in its
                            // place.
                            if (File.Exists(iconPath))
                                File.Delete(iconPath);

                            newbitmap.Save(iconPath, System.Drawing.Imaging.ImageFormat.Jpeg);
                            g.Dispose();
                            newbitmap.Dispose();
                        }
                    }
                }
                catch (Exception e)
                {
                    Tracer.Error("Can't import icon image. Message: {0}", e.Message);
                }

                if (scriptHeaderForm.Portable)
                {
                    header.Geocode = new Mediascape.GeoCode();
                }
                else
                {
                    header.Geocode = GeoCodeUtils.GetGeoCodeFromScriptObject(scriptHeaderForm.StartPointObjectName);
                }
                header.Portable = scriptHeaderForm.Portable;

                // Marked modified on any OK, even when no values actually changed.
                MediascapeManager.Mediascape.SetModified(true); // don't know the scope of the modification.
            }
        }

        /// <summary>
        /// Imports a mediascape in the Mobile Bristol format
        /// </summary>
        public bool ConvertMB()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Mobile Bristol Mediascape (*.mbw)|*.mbw";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                //give the application a chance to close the file dialog otherwise the screen will be locked until loading the mediascape is complete
                Application.DoEvents();

                string fileExtension = Path.GetExtension(ofd.FileName);

                if (fileExtension == ".mbw")
                {
                    if (MessageBoxQuestion.Show("Mediascapes in the Mobile Bristol format will be converted and the original files saved in an archive folder. Some manual recoding of event handlers may be necessary. See Help for further details. ",
            "Continue", "Cancel", GuiUtils.MainForm) == MessageBoxQuestion.ButtonPressed.Button1)
                    {
                        ScriptConverterForm scf = new ScriptConverterForm();
                        scf.ScriptFile = ofd.FileName;
                        if (scf.ShowDialog() == DialogResult.OK && scf.Success)
                        {
                            ofd.FileName = Path.Combine(Path.GetDirectoryName(ofd.FileName), Path.GetFileNameWithoutExtension(ofd.FileName) + ".msl");

                            if (LoadProject(ofd.FileName, false))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

         /// <summary>
         /// Opens the content folder in the shell; failures such as a missing folder are shown to
         /// the user rather than thrown.
         /// </summary>
         public void ExploreContentFolder()
         {
             try
             {
                 Process.Start(Path.Combine(MediascapeManager.ProjectDirectory, MediascapeManager.Mediascape.Header.ContentFolder));
             }
             catch (Exception e)
             {
                 MessageBoxEx.Show("Can't open content folder", e.Message, MessageBoxEx.Images.Cross, _mainForm);
             }
            
        }

    }
}
