using System.Diagnostics;

namespace BrilaVoBridge
{
    public static class BrowserHelper
    {
        public static void OpenUrlWithDefaultBrowser(string url)
        {
            // A URL started through the shell opens in the user's default browser.
            Process.Start(url);
        }
    }
}
