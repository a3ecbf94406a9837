/*
 * Hosts the portal in a full-screen WebView and connects it to Android notifications and Firebase
 * Cloud Messaging. OnCreate asks for the notification permission, starts Firebase and hides the
 * system bars. It then configures the WebView, initializes ToolsService with this activity and
 * exposes JsBridge to page script as AndroidBridge before loading the portal. DebugWebViewClient
 * opens links to other hosts outside the app and, after each page load, passes any
 * "notification_action" bundle from the launching intent to the page's manageNotificationAction.
 * OnNewIntent forwards a later intent's bundle right away.
 */
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;

namespace CalsaVex.Application.Mobile.Navigator.Bravatra
{
    [Activity(Label = "@string/app_name", MainLauncher = true)]

    public class MainActivity : Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_main);

            // RequestPermissions does not block, so the setup below continues whether or not the
            // user grants the permission.
            RequestNotificationPermission();
            // Initialiser Firebase dynamiquement
            try
            {
                // Vous pouvez également passer un AppId spécifique en paramètre si nécessaire
                FirebaseApp.InitializeApp(this);
                Log.Info("Firebase", "Firebase initialized successfully with custom options.");
            }
            catch (Exception ex)
            {
                // A failure is only logged and the activity still loads; a later token request may
                // then fail and be reported by GetFCMTokenAsync's catch.
                Log.Error("Firebase", "Error initializing Firebase: " + ex.Message);
            }

            if (this.ActionBar != null)
                this.ActionBar.Hide();

            if (this.Window?.DecorView != null)
            {
                // API 30 and later use WindowInsetsController; older versions fall back to
                // SystemUiFlags on the decor view.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
                {
                    // À utiliser sur Android 11 (API 30) et supérieur
                    var controller = this.Window.InsetsController;
                    if (controller is not null)
                    {
                        controller.Hide(WindowInsets.Type.StatusBars() | WindowInsets.Type.NavigationBars());
                        controller.SystemBarsBehavior = (int)WindowInsetsControllerBehavior.ShowTransientBarsBySwipe;
                    }
                }
                else
                {
                    // Pour Android 10 (API 29) et antérieur
                    if (this.Window?.DecorView is not null)
                    {
                        // The Layout flags lay content out as if the bars were absent, so it does
                        // not resize when they appear; ImmersiveSticky hides them again after a
                        // swipe.
                        var flags = SystemUiFlags.LayoutStable |
                            SystemUiFlags.LayoutHideNavigation |
                            SystemUiFlags.LayoutFullscreen |
                            SystemUiFlags.HideNavigation |
                            SystemUiFlags.Fullscreen |
                            SystemUiFlags.ImmersiveSticky;
                        this.Window.DecorView.SystemUiFlags = flags;
                    }
                }
            }

            // Récupérer le WebView depuis le layout
            var webView = FindViewById<WebView>(Resource.Id.webView);
            // Without this view in the layout, none of the setup below runs and no page is loaded.
            if (webView is not null)
            {
                webView.SetWebViewClient(new DebugWebViewClient(this));
                webView.SetWebChromeClient(new WebChromeClient());
                // Passing true also clears disk files, so each launch starts without cached
                // resources; CacheElseNetwork below only reuses what was cached after this call.
                webView.ClearCache(true);

                // On initialise le service des outils
                ToolsService.Initialize(this);
                // ToolsService must be initialized first: without its context Notify throws and
                // the token reply is skipped. The interface reaches only pages loaded after this
                // call, so it has to come before LoadUrl.
                webView.AddJavascriptInterface(new JsBridge(webView), "AndroidBridge");

                // Activer JavaScript
                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
                webView.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;
                webView.Settings.DomStorageEnabled = true;
                webView.Settings.CacheMode = CacheModes.CacheElseNetwork;
                webView.Settings.SetSupportZoom(false);
                webView.Settings.BuiltInZoomControls = false;
                webView.Settings.DisplayZoomControls = false;
                webView.Settings.LoadWithOverviewMode = true;
                webView.Settings.UseWideViewPort = true;

                // Configurer les Service Workers s’ils sont disponibles
                if (ServiceWorkerController.Instance is not null)
                {
                    var swSettings = ServiceWorkerController.Instance.ServiceWorkerWebSettings;
                    swSettings.AllowContentAccess = true;
                    swSettings.AllowFileAccess = true;
                    swSettings.BlockNetworkLoads = false;
                }

                // Charger votre URL
                webView.LoadUrl("https://portal.example/");

                // Activer explicitement l’autofill sur le WebView
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    var autofillManager = (Android.Views.Autofill.AutofillManager?)GetSystemService(Java.Lang.Class.FromType(typeof(Android.Views.Autofill.AutofillManager)));
                    autofillManager?.RequestAutofill(webView);
                }
                else
                {
                    // Sur les versions antérieures, afficher un message
                    Toast.MakeText(this, "Autofill non disponible sur cette version.", ToastLength.Short)?.Show();
                }
            }
        }

        /// <summary>
        /// Runs when an intent reaches this already-running activity; Intent is not replaced here,
        /// so the new bundle is forwarded directly instead of through OnPageFinished.
        /// </summary>
        protected override void OnNewIntent(Intent? intent)
        {
            base.OnNewIntent(intent);
            HandleNotificationIntent(intent);
        }

        private void HandleNotificationIntent(Intent? intent)
        {
            if (intent == null) return;

            var bundle = intent.GetBundleExtra("notification_action");
            // A missing bundle sends nothing, but an empty one still calls the page with {}.
            // Example: a bundle holding TYPE=starter becomes
            // manageNotificationAction('{"TYPE":"starter"}').
            if (bundle?.KeySet() != null)
            {
                var data = new Dictionary<string, string>();

                foreach (var key in bundle.KeySet())
                {
                    // GetString yields null for values that are not strings, so those keys are
                    // dropped along with empty keys.
                    var value = bundle.GetString(key);
                    if (!string.IsNullOrEmpty(key) && value != null)
                    {
                        data[key] = value;
                    }
                }

                var webView = FindViewById<WebView>(Resource.Id.webView);
                if (webView is not null)
                {
                    // Serialization and the UI-thread call happen in ToolsService, which does
                    // nothing unless it was initialized with an activity.
                    ToolsService.CallJsFunctionWithJson(webView, "manageNotificationAction", data);
                }
            }
        }

        private void RequestNotificationPermission()
        {
            // Only API 33 and later need the runtime POST_NOTIFICATIONS grant; earlier versions
            // allow notifications without asking.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                if (this.CheckSelfPermission("android.permission.POST_NOTIFICATIONS") != Android.Content.PM.Permission.Granted)
                {
                    RequestPermissions(["android.permission.POST_NOTIFICATIONS"], 1001);
                }
            }
        }


        // Classe interne pour charger des sites externes
        public class DebugWebViewClient : WebViewClient
        {
            private readonly Activity _activity;

            public DebugWebViewClient(Activity activity) => _activity = activity;

            // Appelée avant le chargement de l’URL
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                var url = request?.Url?.ToString() ?? string.Empty;
                Log.Info("WebViewDebug", "URL chargée: " + url);

                // Un lien hors du portail s'ouvre dans le navigateur : la page étrangère n'atteint pas AndroidBridge
                if (request?.Url is { } uri && uri.Host != "portal.example")
                {
                    // The host must equal the portal host exactly, so subdomains also leave;
                    // returning true stops the WebView from loading the URL itself.
                    _activity.StartActivity(new Intent(Intent.ActionView, uri));
                    return true;
                }

                // Portal URLs fall through to the base, which returns false so the WebView loads
                // them.
                return base.ShouldOverrideUrlLoading(view, request);
            }

            /// <summary>
            /// This overload reports errors for every resource, not only the main page, so a failed
            /// subresource also shows a toast.
            /// </summary>
            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);

                // Sur Android, il faut exécuter le Toast sur le thread UI
                _activity.RunOnUiThread(() =>
                {
                    Toast.MakeText(_activity, "Erreur WebView: " + error?.Description, ToastLength.Long)?.Show();
                });
            }

            /// <summary>
            /// Runs after every finished load, including each navigation inside the portal, so both
            /// steps below repeat per page.
            /// </summary>
            public override void OnPageFinished(WebView view, string? url)
            {
                base.OnPageFinished(view, url);

                // Exemple : Si l’URL contient "logins", on remplit les champs
                if (url is not null && url.Contains("logins"))
                {
                    // Credentials come from string resources and are filled only when the URL
                    // contains "logins" anywhere, query included.
                    string username = _activity.GetString(Resource.String.login_username);
                    string password = _activity.GetString(Resource.String.login_password);

                    // Script JS pour remplir user/pass
                    string script = $@"
                        (function() {{
                            var userField = document.querySelector('input[type=""text""], input[name*=""user""], input[name*=""login""]');
                            var passField = document.querySelector('input[type=""password""]');
                            if(userField) userField.value = '{username}';
                            if(passField) passField.value = '{password}';
                        }})();
                    ";
                    // The script fills the first matching text or user/login input and the first
                    // password input, skipping any that are absent.
                    view?.EvaluateJavascript(script, null);
                }

                // Début du code permettant de gérer quand l'application apparait comme "closed" tout en étant en Background :
                // l'action de la notification qui a ouvert l'activité attend la page chargée, et n'est remise qu'une fois
                (_activity as MainActivity)?.HandleNotificationIntent(_activity.Intent);
                // Removing the extra leaves later page loads with no bundle, so a notification
                // that launched the activity reaches the page once, after its first load.
                _activity.Intent?.RemoveExtra("notification_action");
            }
        }

        // Classe interne (JsBridge) pour la communication avec le JavaScript dans le WebView

        public class JsBridge : Java.Lang.Object
        {
            private WebView _webView;

            // Constructeur
            public JsBridge(WebView webView)
            {
                _webView = webView ?? throw new ArgumentNullException(nameof(webView));
            }

            [RequiresUnreferencedCode("Notify uses dynamic features and may break functionality when trimming application code.")]
            [JavascriptInterface]
            [Export("Notify")]
            public void Notify(string message, string title, string? tag)
            {
                // Bridge methods run on a WebView background thread. Null data means a tap on this
                // notification carries an empty bundle, which reaches the page as
                // manageNotificationAction('{}').
                ToolsService.ShowNotification(message, title, null);
            }

            [RequiresUnreferencedCode("RequestFCMToken uses dynamic features and may break functionality when trimming application code.")]
            [JavascriptInterface]
            [Export("RequestFCMToken")]
            public async void RequestFCMToken()
            {
                // Envoyer le token à la WebView
                await ToolsService.GetFCMTokenAsync(_webView);
            }
        }

    }
}
