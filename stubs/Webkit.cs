// Stand-in d'Android.Webkit : une WebView sans réseau ni moteur JavaScript. Elle garde ses réglages, ses clients,
// ses ponts et les scripts exécutés dans la page ; l'hôte joue la page à travers elle.
using Android.App;
using Android.Views;

namespace Android.Webkit
{
    public class JavascriptInterfaceAttribute : Attribute
    {
    }

    public enum MixedContentHandling { CompatibilityMode = 2 }

    public enum CacheModes { CacheElseNetwork = 1 }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
        public bool DomStorageEnabled { get; set; }
        public CacheModes CacheMode { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }

        public void SetSupportZoom(bool support)
        {
        }
    }

    public class ServiceWorkerWebSettings
    {
        public bool AllowContentAccess { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool BlockNetworkLoads { get; set; }
    }

    public class ServiceWorkerController
    {
        public static ServiceWorkerController? Instance { get; } = new();

        public ServiceWorkerWebSettings ServiceWorkerWebSettings { get; } = new();
    }

    public interface IWebResourceRequest
    {
        Uri? Url { get; }
    }

    public class WebResourceRequest(string url) : IWebResourceRequest
    {
        public Uri? Url { get; } = new(url);
    }

    public class WebResourceError(string description)
    {
        public string Description => description;
    }

    public class WebChromeClient
    {
    }

    public class WebViewClient
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
        }

        public virtual void OnPageFinished(WebView view, string? url)
        {
        }
    }

    public class WebView : View
    {
        public WebSettings Settings { get; } = new();
        public WebViewClient? Client { get; private set; }
        public Dictionary<string, object> JavascriptInterfaces { get; } = new();
        public string? Url { get; private set; }
        public List<string> Scripts { get; } = new();
        bool loading;

        public void SetWebViewClient(WebViewClient client) => Client = client;

        public void SetWebChromeClient(WebChromeClient client)
        {
        }

        public void ClearCache(bool includeDiskFiles)
        {
        }

        public void AddJavascriptInterface(object obj, string name)
        {
            JavascriptInterfaces[name] = obj;
            Console.WriteLine("javascript interface: " + name);
        }

        // Pas de réseau : la page est chargée dès que le thread UI est libre
        public void LoadUrl(string url)
        {
            Url = url;
            loading = true;
            Console.WriteLine("load " + url);
            Activity.Post(() =>
            {
                loading = false;
                Client?.OnPageFinished(this, url);
            });
        }

        // Avant la fin du chargement, la page n'a pas encore ses fonctions : le script est perdu
        public void EvaluateJavascript(string script, object? resultCallback)
        {
            if (loading)
            {
                Console.WriteLine("script lost, page still loading: " + script.Trim());
                return;
            }
            Scripts.Add(script);
            Console.WriteLine("page runs: " + script.Trim());
        }

        // Ce que fait un script de la page : appeler par son nom une méthode [JavascriptInterface] d'un pont
        public object? CallInterface(string name, string method, params object?[] args)
        {
            var bridge = JavascriptInterfaces[name];
            return bridge.GetType().GetMethods().Single(m => m.Name == method && m.IsDefined(typeof(JavascriptInterfaceAttribute), false)).Invoke(bridge, args);
        }

        // La page suit un lien
        public void Navigate(string url)
        {
            if (Client?.ShouldOverrideUrlLoading(this, new WebResourceRequest(url)) != true)
                LoadUrl(url);
        }
    }
}
