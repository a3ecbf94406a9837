/*
 * Checks both ways a Firebase token reaches the page, on request through AndroidBridge and through
 * OnNewToken. It also checks the toast and error log when there is no default FirebaseApp, and a
 * data-only push sent on to receiveData.
 */
using CalsaVex.Application.Mobile.Navigator.Bravatra;
using Firebase;
using Firebase.Messaging;

namespace Bravatra.Tests;

public class TokenTests
{
    [Fact]
    public void PageRequestGetsTheFirebaseToken()
    {
        var (_, webView, _) = App.Launch();

        webView.CallInterface("AndroidBridge", "RequestFCMToken");

        Assert.Matches("^updateAppSubscriptionOnServer\\('\\{\"token\":\"\\w+\"\\}'\\);$", webView.Scripts.Single());
    }

    [Fact]
    public void TokenFailureShowsTheToast()
    {
        var (_, webView, output) = App.Launch();
        // Cleared after the launch so that FirebaseMessaging.Instance throws inside
        // RequestFCMToken.
        FirebaseApp.Instance = null;

        webView.CallInterface("AndroidBridge", "RequestFCMToken");

        Assert.Empty(webView.Scripts);
        Assert.Contains("toast: Erreur Token WebView: ", output.ToString());
        Assert.Contains("E/FCM: Error retrieving FCM token: ", output.ToString());
    }

    [Fact]
    public void DataOnlyPushReachesThePage()
    {
        var (_, webView, _) = App.Launch();

        new MessagingService().OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["kind"] = "update", ["page"] = "home" }));

        Assert.Equal("receiveData('{\"kind\":\"update\",\"page\":\"home\"}');", webView.Scripts.Single());
    }

    // Backslashes et apostrophes échappés : le JSON reste une chaîne JavaScript valide
    [Fact]
    public void NewTokenReachesThePageEscaped()
    {
        var (_, webView, _) = App.Launch();

        new MessagingService().OnNewToken(@"a\b'c");

        // For a\b'c the expected text has the backslash doubled for JSON, then each backslash
        // doubled again and the apostrophe escaped, so the result fits inside the single-quoted
        // JavaScript string.
        Assert.Equal(@"updateAppSubscriptionOnServer('{""token"":""a\\\\b\'c""}');", webView.Scripts.Single());
    }
}
