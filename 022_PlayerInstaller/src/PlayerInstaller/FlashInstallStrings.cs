namespace PlayerInstaller
{
	/// <summary>
	/// The texts of the Flash download wizard (FlashInstallerForm); the download page's address is
	/// not known, so it names a placeholder host.
	/// </summary>
	internal static class FlashInstallStrings
	{
		public const string AppName = "Adobe Flash Player Download";
		public const string IntroText = "This wizard walks you through the process of downloading Adobe Flash Player for Windows Mobile, so that it can be installed to your mobile device";
		public const string IntroText2 = "Some mediascapes require the use of Adobe Flash Player";
		public const string NextToStart = "Click Next to start";
		public const string Instructions1 = "1) Click the link below to open the download page in your default browser";
		public const string Instructions2 = "2) Save the downloaded file (fp7_ppc_en.cab) on this computer, then click Next to locate it";
		public const string DownloadLink = "Adobe Flash Player 7 for Pocket PC download page";
		public const string FlashPlayerDownloadLocation = "http://www.flashplayer-download.example/";
		public const string CannotOpenWebsite = "The download page could not be opened. Please open it in your web browser.";
		public const string ClickBrowse = "Click 'Browse' below, navigate to the downloaded file (fp7_ppc_en.cab), and select it";
		public const string Browse = "Browse";
		public const string FileCopyFailed = "The file could not be copied: {0}";
		public const string Completed = "Completed.  Click 'Finish' to close this wizard";
	}
}
