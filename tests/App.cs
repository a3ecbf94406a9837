using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using CalsaVex.Application.Mobile.Navigator.Bravatra;

// Les tests partagent l'état statique du stand-in (activité au premier plan, notifications, Firebase) : un à la fois
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bravatra.Tests;

public static class App
{
    // Démarre MainActivity comme le lanceur d'Android, sur la version d'Android donnée, la console captée
    public static (MainActivity Activity, WebView WebView, StringWriter Output) Launch(int sdk = 34)
    {
        Build.VERSION.SdkInt = (BuildVersionCodes)sdk;
        var output = new StringWriter();
        Console.SetOut(output);
        var host = new Context();
        host.StartActivity(new Intent(host, typeof(MainActivity)));
        var activity = (MainActivity)Activity.Top!;
        return (activity, activity.FindViewById<WebView>(Resource.Id.webView)!, output);
    }
}
