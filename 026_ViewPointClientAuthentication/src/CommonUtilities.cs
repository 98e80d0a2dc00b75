using System.Windows.Browser;

namespace ViewPoint.Util
{
  /// <summary>
  /// Helpers shared by the ViewPoint client pages.
  /// </summary>
  public static class CommonUtilities
  {
    /// <summary>
    /// True when the hosting browser accepts cookies, which the log-on needs.
    /// </summary>
    public static bool CookiesEnabled()
    {
      return HtmlPage.BrowserInformation.CookiesEnabled;
    }
  }
}
