// Plain stand-in for SHDocVw, the Internet Explorer WebBrowser's COM types: the old
// DWebBrowserEvents sink interface and the ExecWB command enums, as GartaFen calls them.
using System.Runtime.InteropServices;

namespace SHDocVw
{
	[Guid("EAB22AC2-30C1-11CF-A7EB-0000C05BAE0B")]
	public interface DWebBrowserEvents
	{
		void BeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel);
		void NavigateComplete(string URL);
		void StatusTextChange(string Text);
		void ProgressChange(int Progress, int ProgressMax);
		void DownloadComplete();
		void CommandStateChange(int Command, bool Enable);
		void DownloadBegin();
		void NewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed);
		void TitleChange(string Text);
		void FrameBeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel);
		void FrameNavigateComplete(string URL);
		void FrameNewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed);
		void Quit(ref bool Cancel);
		void WindowMove();
		void WindowResize();
		void WindowActivate();
		void PropertyChange(string Property);
	}

	/// <summary>
	/// Only the members used here are defined; the real OLECMDID and OLECMDEXECOPT enums list many
	/// more values.
	/// </summary>
	public enum OLECMDID
	{
		OLECMDID_ZOOM = 19
	}

	public enum OLECMDEXECOPT
	{
		OLECMDEXECOPT_DONTPROMPTUSER = 2
	}
}
