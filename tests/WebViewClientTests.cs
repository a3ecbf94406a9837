/*
 * Checks the app's WebViewClient through Navigate. Only the logins page gets the credential fill
 * script, a foreign host is handed to the browser and leaves Url unchanged, and a load error shows
 * the error toast.
 */
using Android.Webkit;

namespace Bravatra.Tests;

public class WebViewClientTests
{
    [Fact]
    public void OnlyALoginsPageGetsTheFillScript()
    {
        var (_, webView, _) = App.Launch();

        // Outside OnCreate, a load finishes at once, so Scripts can be checked right after each
        // Navigate.
        webView.Navigate("https://portal.example/news");
        Assert.Empty(webView.Scripts);

        webView.Navigate("https://portal.example/logins");
        var script = Assert.Single(webView.Scripts);
        Assert.Contains("userField.value = 'utilisateur'", script);
        Assert.Contains("passField.value = 'motdepasse'", script);
    }

    [Fact]
    public void NavigationsAreLoggedForeignLinksOpenInTheBrowserAndLoadErrorsShowTheToast()
    {
        var (_, webView, output) = App.Launch();

        webView.Navigate("https://portal.example/news");
        // The client overrides this load, so Url stays on the news page, and the intent with no
        // Component makes Launch print "browser opens".
        webView.Navigate("https://foreign.example/");
        webView.Client!.OnReceivedError(webView, new WebResourceRequest(webView.Url!), new WebResourceError("net::ERR_NAME_NOT_RESOLVED"));

        Assert.Equal("https://portal.example/news", webView.Url);
        Assert.Contains("I/WebViewDebug: URL chargée: https://portal.example/news", output.ToString());
        Assert.Contains("toast: Erreur WebView: net::ERR_NAME_NOT_RESOLVED", output.ToString());
        Assert.Contains("browser opens https://foreign.example/", output.ToString());
    }
}
