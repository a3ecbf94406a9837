/*
 * Checks what starting MainActivity sets up. On the default SDK 34 that is the portal URL, the
 * AndroidBridge interface, Firebase and the notification permission request, with no toast. On SDK
 * 25 it is the system UI flags and the autofill toast instead of the permission request.
 */
using Android.Views;
using CalsaVex.Application.Mobile.Navigator.Bravatra;
using Firebase;

namespace Bravatra.Tests;

public class LaunchTests
{
    [Fact]
    public void LaunchLoadsThePortalInTheWebViewWithItsBridge()
    {
        // Cleared first because the stub keeps the default FirebaseApp across tests. This lets the
        // NotNull check show that the launch itself initializes it.
        FirebaseApp.Instance = null;
        var (activity, webView, output) = App.Launch();

        Assert.True(webView.Settings.JavaScriptEnabled);
        Assert.IsType<MainActivity.JsBridge>(webView.JavascriptInterfaces["AndroidBridge"]);
        Assert.Equal("https://portal.example/", webView.Url);
        Assert.NotNull(FirebaseApp.Instance);
        Assert.Equal((int)WindowInsetsControllerBehavior.ShowTransientBarsBySwipe, activity.Window!.InsetsController!.SystemBarsBehavior);
        Assert.Contains("permission asked: android.permission.POST_NOTIFICATIONS", output.ToString());
        Assert.DoesNotContain("toast", output.ToString());
    }

    [Fact]
    public void OlderDevicesGetSystemUiFlagsAndTheAutofillToast()
    {
        // 25 is below every version code the stub defines, the lowest of which is O at 26.
        var (activity, _, output) = App.Launch(25);

        Assert.Equal(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutFullscreen
            | SystemUiFlags.HideNavigation | SystemUiFlags.Fullscreen | SystemUiFlags.ImmersiveSticky, activity.Window!.DecorView!.SystemUiFlags);
        Assert.Equal(0, activity.Window.InsetsController!.SystemBarsBehavior);
        Assert.Contains("toast: Autofill non disponible sur cette version.", output.ToString());
        Assert.DoesNotContain("permission asked", output.ToString());
    }
}
