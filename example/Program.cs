// Hôte d'exemple : démarre MainActivity comme Android au tap sur l'icône de l'app, puis joue la page, FCM et l'utilisateur
// d'après les événements lus sur l'entrée standard, un par ligne (voir README.md).
using Android.App;
using Android.Content;
using Android.Webkit;
using Firebase.Messaging;
using CalsaVex.Application.Mobile.Navigator.Bravatra;

var host = new Context();
host.StartActivity(new Intent(host, typeof(MainActivity)));
var service = new MessagingService();

while (Console.ReadLine() is { } line)
{
    // The first word is the event and the rest of the line is its argument. For "push Promo|Moins
    // 20 euros|type=promo" the fields are "Promo", "Moins 20 euros" and "type=promo".
    var words = line.Split(' ', 2);
    var fields = words.Length > 1 ? words[1].Split('|') : [];
    // Looked up again for each line because a tap starts a new MainActivity, and Activity.Top then
    // refers to that new one.
    var webView = Activity.Top!.FindViewById<WebView>(Resource.Id.webView)!;
    switch (words[0])
    {
        case "notify":
            webView.CallInterface("AndroidBridge", "Notify", fields[0], fields[1], null);
            break;
        case "push":
            // The first two fields are the notification title and body, and the remaining fields
            // are key=value data.
            service.OnMessageReceived(new RemoteMessage(Data(fields[2..]), new(fields[0], fields[1])));
            break;
        case "token":
            webView.CallInterface("AndroidBridge", "RequestFCMToken");
            break;
        case "data":
            service.OnMessageReceived(new RemoteMessage(Data(fields)));
            break;
        case "newtoken":
            service.OnNewToken(words[1]);
            break;
        case "tap":
            ((NotificationManager)host.GetSystemService(Context.NotificationService)!).Posted[^1].ContentIntent!.Send();
            break;
        case "open":
            webView.Navigate(words[1]);
            break;
        case "fail":
            webView.Client!.OnReceivedError(webView, new WebResourceRequest(webView.Url!), new WebResourceError(words[1]));
            break;
    }
}

// Each pair is split at its first '=', so a value may contain '='. A repeated key makes
// ToDictionary throw.
static Dictionary<string, string> Data(IEnumerable<string> pairs) => pairs.Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);
