// Hôte d'exemple : démarre MainActivity comme Android au tap sur l'icône de l'app, puis joue la page, FCM et l'utilisateur
// d'après les événements lus sur l'entrée standard, un par ligne (voir README.md).
using Android.App;
using Android.Content;
using Android.Webkit;
using CalsaVex.Application.Mobile.Navigator.Bravatra;

var host = new Context();
host.StartActivity(new Intent(host, typeof(MainActivity)));

while (Console.ReadLine() is { } line)
{
    var words = line.Split(' ', 2);
    var fields = words.Length > 1 ? words[1].Split('|') : [];
    var webView = Activity.Top!.FindViewById<WebView>(Resource.Id.webView)!;
    switch (words[0])
    {
    }
}
