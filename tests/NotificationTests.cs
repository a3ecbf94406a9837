/*
 * Drives the notification paths: a page call to AndroidBridge.Notify, a push that carries a
 * notification, a tap on the posted notification that opens a new MainActivity, and ToolsService
 * used before its context is set. The tests read Posted[^1] because the process-wide
 * NotificationManager keeps every notification across launches.
 */
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Webkit;
using CalsaVex.Application.Mobile.Navigator.Bravatra;
using Firebase.Messaging;

namespace Bravatra.Tests;

public class NotificationTests
{
    static NotificationManager Manager(Context context) => (NotificationManager)context.GetSystemService(Context.NotificationService)!;

    /// <summary>
    /// Each pair is split on '=', and every push carries the notification "Promo" / "Moins 20
    /// euros", so the tests change only its data.
    /// </summary>
    static void Push(params string[] data)
        => new MessagingService().OnMessageReceived(new RemoteMessage(data.ToDictionary(p => p.Split('=')[0], p => p.Split('=')[1]), new("Promo", "Moins 20 euros")));

    [Fact]
    public void PageNotifyPostsOnTheAppChannel()
    {
        var (activity, webView, _) = App.Launch();

        webView.CallInterface("AndroidBridge", "Notify", "Votre colis est arrivé", "Livraison", null);

        var notification = Manager(activity).Posted[^1];
        Assert.Equal(("mon_channel_id", "Livraison", "Votre colis est arrivé"), (notification.ChannelId, notification.Title, notification.Text));
        Assert.Equal(Android.Resource.Drawable.IcDialogInfo, notification.SmallIcon);
        Assert.True(notification.AutoCancel);
        Assert.NotNull(Manager(activity).GetNotificationChannel("mon_channel_id"));
    }

    [Fact]
    public void PushWithANotificationPostsIt()
    {
        var (activity, _, _) = App.Launch();

        Push("type=promo");

        var notification = Manager(activity).Posted[^1];
        Assert.Equal(("Promo", "Moins 20 euros"), (notification.Title, notification.Text));
    }

    [Fact]
    public void TapOpensMainActivityThatHandsThePushDataToTheLoadedPageOnce()
    {
        var (activity, _, _) = App.Launch();
        Push("type=promo", "id=42");

        // Send goes through Context.StartActivity to Activity.Launch, which puts a new
        // MainActivity in Activity.Top. That is why the test checks NotSame.
        Manager(activity).Posted[^1].ContentIntent!.Send();

        var opened = Assert.IsType<MainActivity>(Activity.Top);
        Assert.NotSame(activity, opened);
        var webView = opened.FindViewById<WebView>(Resource.Id.webView)!;
        // Outside OnCreate, Post runs its action at once, so Navigate finishes the load before the
        // assertion. Single checks that the push data reached the page exactly once.
        webView.Navigate("https://portal.example/news");
        Assert.Equal("manageNotificationAction('{\"type\":\"promo\",\"id\":\"42\"}');", webView.Scripts.Single());
    }

    [Fact]
    public void NotificationBeforeInitializeThrows()
    {
        // Sets the private static _context field to null by reflection to reach the state before
        // initialization.
        typeof(ToolsService).GetField("_context", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);

        var error = Assert.Throws<InvalidOperationException>(() => ToolsService.ShowNotification("message", "titre", null));
        Assert.Equal("ToolsService n'a pas été initialisé.", error.Message);
    }
}
