using System.Globalization;
using System.Resources;

namespace mscapelibrary.Properties
{
    /// <summary>
    /// The program's texts, kept in Strings.resx.
    /// </summary>
    internal class Strings
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("mscapelibrary.Properties.Strings", typeof(Strings).Assembly);
                return _resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string ActiveSyncNotFound { get { return ResourceManager.GetString("ActiveSyncNotFound", Culture); } }
        internal static string ActiveSyncToActiveSyncNotSupported { get { return ResourceManager.GetString("ActiveSyncToActiveSyncNotSupported", Culture); } }
        internal static string AppName { get { return ResourceManager.GetString("AppName", Culture); } }
        internal static string Cancel { get { return ResourceManager.GetString("Cancel", Culture); } }
        internal static string Cancelling { get { return ResourceManager.GetString("Cancelling", Culture); } }
        internal static string CannotCreateFolderError { get { return ResourceManager.GetString("CannotCreateFolderError", Culture); } }
        internal static string CannotCreateLibraryFolder { get { return ResourceManager.GetString("CannotCreateLibraryFolder", Culture); } }
        internal static string Close { get { return ResourceManager.GetString("Close", Culture); } }
        internal static string Copied { get { return ResourceManager.GetString("Copied", Culture); } }
        internal static string CopyComplete { get { return ResourceManager.GetString("CopyComplete", Culture); } }
        internal static string CopyErrors { get { return ResourceManager.GetString("CopyErrors", Culture); } }
        internal static string CopyFileFromDeviceError { get { return ResourceManager.GetString("CopyFileFromDeviceError", Culture); } }
        internal static string CopyTo { get { return ResourceManager.GetString("CopyTo", Culture); } }
        internal static string CreateNewMediascape { get { return ResourceManager.GetString("CreateNewMediascape", Culture); } }
        internal static string CreatedBy { get { return ResourceManager.GetString("CreatedBy", Culture); } }
        internal static string CriticalError { get { return ResourceManager.GetString("CriticalError", Culture); } }
        internal static string DeleteComplete { get { return ResourceManager.GetString("DeleteComplete", Culture); } }
        internal static string DeleteDeviceDirectoryFailed { get { return ResourceManager.GetString("DeleteDeviceDirectoryFailed", Culture); } }
        internal static string DeleteMslFileFailed { get { return ResourceManager.GetString("DeleteMslFileFailed", Culture); } }
        internal static string DeleteSelected { get { return ResourceManager.GetString("DeleteSelected", Culture); } }
        internal static string DeletingMediascape { get { return ResourceManager.GetString("DeletingMediascape", Culture); } }
        internal static string DeletingNMediascapes { get { return ResourceManager.GetString("DeletingNMediascapes", Culture); } }
        internal static string Device { get { return ResourceManager.GetString("Device", Culture); } }
        internal static string DeviceDriveTooltip { get { return ResourceManager.GetString("DeviceDriveTooltip", Culture); } }
        internal static string DeviceNotConnected { get { return ResourceManager.GetString("DeviceNotConnected", Culture); } }
        internal static string Download { get { return ResourceManager.GetString("Download", Culture); } }
        internal static string DownloadLanguage { get { return ResourceManager.GetString("DownloadLanguage", Culture); } }
        internal static string DownloadLanguagePack { get { return ResourceManager.GetString("DownloadLanguagePack", Culture); } }
        internal static string EditButton { get { return ResourceManager.GetString("EditButton", Culture); } }
        internal static string EditMediascapeFailed { get { return ResourceManager.GetString("EditMediascapeFailed", Culture); } }
        internal static string EditTooltip { get { return ResourceManager.GetString("EditTooltip", Culture); } }
        internal static string ErrorCannotReadMediascapesFromDrive { get { return ResourceManager.GetString("ErrorCannotReadMediascapesFromDrive", Culture); } }
        internal static string ErrorCantStartMscapeMaker { get { return ResourceManager.GetString("ErrorCantStartMscapeMaker", Culture); } }
        internal static string ExportButton { get { return ResourceManager.GetString("ExportButton", Culture); } }
        internal static string ExportTooltip { get { return ResourceManager.GetString("ExportTooltip", Culture); } }
        internal static string GetMoreMediascapes { get { return ResourceManager.GetString("GetMoreMediascapes", Culture); } }
        internal static string HelpMenu { get { return ResourceManager.GetString("HelpMenu", Culture); } }
        internal static string IconColumn { get { return ResourceManager.GetString("IconColumn", Culture); } }
        internal static string ImportOldScapesButton { get { return ResourceManager.GetString("ImportOldScapesButton", Culture); } }
        internal static string ImportOldScapesText { get { return ResourceManager.GetString("ImportOldScapesText", Culture); } }
        internal static string Install { get { return ResourceManager.GetString("Install", Culture); } }
        internal static string InstallLanguage { get { return ResourceManager.GetString("InstallLanguage", Culture); } }
        internal static string InstallLanguagePack { get { return ResourceManager.GetString("InstallLanguagePack", Culture); } }
        internal static string InstallMscape { get { return ResourceManager.GetString("InstallMscape", Culture); } }
        internal static string InstallMscapePlayer { get { return ResourceManager.GetString("InstallMscapePlayer", Culture); } }
        internal static string InstallPlayer { get { return ResourceManager.GetString("InstallPlayer", Culture); } }
        internal static string LanguagePackUpdate { get { return ResourceManager.GetString("LanguagePackUpdate", Culture); } }
        internal static string LanguagePacksUpdatedVersion { get { return ResourceManager.GetString("LanguagePacksUpdatedVersion", Culture); } }
        internal static string Library { get { return ResourceManager.GetString("Library", Culture); } }
        internal static string LibraryTooltip { get { return ResourceManager.GetString("LibraryTooltip", Culture); } }
        internal static string LoadHeaderError { get { return ResourceManager.GetString("LoadHeaderError", Culture); } }
        internal static string MBFree { get { return ResourceManager.GetString("MBFree", Culture); } }
        internal static string MenuAbout { get { return ResourceManager.GetString("MenuAbout", Culture); } }
        internal static string MenuExit { get { return ResourceManager.GetString("MenuExit", Culture); } }
        internal static string MenuFile { get { return ResourceManager.GetString("MenuFile", Culture); } }
        internal static string MenuGettingStarted { get { return ResourceManager.GetString("MenuGettingStarted", Culture); } }
        internal static string MenuHelpContents { get { return ResourceManager.GetString("MenuHelpContents", Culture); } }
        internal static string MenuImport { get { return ResourceManager.GetString("MenuImport", Culture); } }
        internal static string MenuRefresh { get { return ResourceManager.GetString("MenuRefresh", Culture); } }
        internal static string MoreInfo { get { return ResourceManager.GetString("MoreInfo", Culture); } }
        internal static string MyComputer { get { return ResourceManager.GetString("MyComputer", Culture); } }
        internal static string NameColumn { get { return ResourceManager.GetString("NameColumn", Culture); } }
        internal static string No { get { return ResourceManager.GetString("No", Culture); } }
        internal static string NoMediascapes { get { return ResourceManager.GetString("NoMediascapes", Culture); } }
        internal static string NotConnected { get { return ResourceManager.GetString("NotConnected", Culture); } }
        internal static string NotConnectedTooltip { get { return ResourceManager.GetString("NotConnectedTooltip", Culture); } }
        internal static string PathColumn { get { return ResourceManager.GetString("PathColumn", Culture); } }
        internal static string PlayerNotInstalled { get { return ResourceManager.GetString("PlayerNotInstalled", Culture); } }
        internal static string PlayerOutOfDatePanelText { get { return ResourceManager.GetString("PlayerOutOfDatePanelText", Culture); } }
        internal static string PlayerOutOfDatePanelUpdateText { get { return ResourceManager.GetString("PlayerOutOfDatePanelUpdateText", Culture); } }
        internal static string PleaseConnect { get { return ResourceManager.GetString("PleaseConnect", Culture); } }
        internal static string RemovableDiskTooltip { get { return ResourceManager.GetString("RemovableDiskTooltip", Culture); } }
        internal static string Select { get { return ResourceManager.GetString("Select", Culture); } }
        internal static string SelectAll { get { return ResourceManager.GetString("SelectAll", Culture); } }
        internal static string SelectLanguage { get { return ResourceManager.GetString("SelectLanguage", Culture); } }
        internal static string SelectNone { get { return ResourceManager.GetString("SelectNone", Culture); } }
        internal static string SelectionColumn { get { return ResourceManager.GetString("SelectionColumn", Culture); } }
        internal static string SizeColumn { get { return ResourceManager.GetString("SizeColumn", Culture); } }
        internal static string SureYouWantToDelete { get { return ResourceManager.GetString("SureYouWantToDelete", Culture); } }
        internal static string TestButton { get { return ResourceManager.GetString("TestButton", Culture); } }
        internal static string TestMediascapeFailed { get { return ResourceManager.GetString("TestMediascapeFailed", Culture); } }
        internal static string TestTooltip { get { return ResourceManager.GetString("TestTooltip", Culture); } }
        internal static string ToolkitUpdatedVersion { get { return ResourceManager.GetString("ToolkitUpdatedVersion", Culture); } }
        internal static string Tools { get { return ResourceManager.GetString("Tools", Culture); } }
        internal static string UpdateToolkit { get { return ResourceManager.GetString("UpdateToolkit", Culture); } }
        internal static string VersionColumn { get { return ResourceManager.GetString("VersionColumn", Culture); } }
        internal static string Yes { get { return ResourceManager.GetString("Yes", Culture); } }
    }
}
