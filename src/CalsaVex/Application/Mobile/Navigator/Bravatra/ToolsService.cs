/*
 * Static helper that stores one Context and uses it to post notifications and push JSON into the
 * page's JavaScript. MainActivity sets the context through Initialize, and JsBridge and
 * MessagingService then call in, often from background threads. ShowNotification builds a
 * notification whose tap reopens MainActivity with the data in a "notification_action" bundle.
 * CallJsFunctionWithJson serializes a value, escapes it into a single-quoted string literal and
 * evaluates functionName('json') on the UI thread. GetFCMTokenAsync and UpdateData use it to
 * deliver the FCM token and data messages.
 */
using Android.Gms.Tasks;
using Android.Webkit;
using Android.OS;
using Android.Util;
using Android.Widget;
#pragma warning disable CA1416

namespace CalsaVex.Application.Mobile.Navigator.Bravatra
{

    public static class ToolsService
    {
        /// <summary>
        /// Shared by every method; JavaScript calls need it to be an Activity, and each Initialize
        /// call replaces it.
        /// </summary>
        private static Context? _context;

        // Initialise le service avec le contexte (obligatoire avant utilisation)
        public static void Initialize(Context context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        // Fonction pour afficher une notification
        public static void ShowNotification(string message, string title, Dictionary<string, string>? data)
        {

            // Initialize must have run first; this is the only method here that throws when it has
            // not.
            if (_context == null)
                throw new InvalidOperationException("ToolsService n'a pas été initialisé.");

            var notificationManager = (NotificationManager?)_context.GetSystemService(Context.NotificationService);

            if (notificationManager == null)
                throw new InvalidOperationException("NotificationManager is null.");

            // Création du canal si Android 8+
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channel = notificationManager.GetNotificationChannel("mon_channel_id");
                // The channel is created on the first call and found on later ones.
                if (channel == null)
                {
                    channel = new NotificationChannel("mon_channel_id", "Notifications", NotificationImportance.Default)
                    {
                        Description = "Notifications de l'application"
                    };
                    notificationManager.CreateNotificationChannel(channel);
                }
            }

            // Ajoute le flag FLAG_IMMUTABLE
            data ??= new Dictionary<string, string>();
            var bundle = new Bundle();
            // Each entry becomes a string extra that HandleNotificationIntent reads back, for
            // example TYPE=starter.
            foreach (var item in data) bundle.PutString(item.Key, item.Value);

            var intent = new Intent(_context, typeof(MainActivity));
            // NewTask lets the intent start from a non-activity context such as the messaging
            // service.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            intent.PutExtra("notification_action", bundle);

            // Request code 0 with UpdateCurrent makes every notification share one PendingIntent
            // whose extras are replaced, so tapping an older notification delivers the newest
            // data. Immutable is required from API 31.
            PendingIntent pendingIntent = PendingIntent.GetActivity(_context, 0, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable)
                ?? throw new InvalidOperationException("PendingIntent.GetActivity returned null.");

            string safeTitle = title ?? string.Empty;
            string safeMessage = message ?? string.Empty;

            var notificationBuilder = new NotificationCompat.Builder(_context, "mon_channel_id")?
                .SetContentTitle(safeTitle)?
                .SetContentText(safeMessage)?
                .SetSmallIcon(Android.Resource.Drawable.IcDialogInfo)?
                .SetPriority(NotificationCompat.PriorityDefault)?
                .SetAutoCancel(true)?
                .SetContentIntent(pendingIntent);

            // The cast keeps the low 32 bits of the millisecond clock, so ids may be negative;
            // each notification gets its own id unless two are posted in the same millisecond,
            // when the second replaces the first.
            var notificationId = (int)Java.Lang.JavaSystem.CurrentTimeMillis();
            if (notificationManager != null)
            {
                notificationManager.Notify(notificationId, notificationBuilder?.Build());
            }
            else
            {
                Android.Util.Log.Error("NotificationManager", "NotificationManager est null. Impossible d'envoyer la notification.");
            }
        }

        /// <summary>
        /// Runs only when the stored context is an Activity; otherwise it returns without calling
        /// the page.
        /// </summary>
        public static void CallJsFunctionWithJson(WebView webView, string functionName, object obj)
        {
            if (_context is Activity activity)
            {
                string json;
                try
                {
                    // Sérialiser l'objet en JSON
                    // 1) Si obj est un Dictionary<string,string>, on peut direct JsonConvert.SerializeObject(dico)
                    //    -> Ça donne { "TYPE":"starter", "UPDATE_ONEWEBSITE":"true", ... }
                    if (obj is Dictionary<string, string> dict)
                    {
                        // A dictionary serializes as a flat JSON object; both branches use the
                        // same serializer.
                        json = JsonConvert.SerializeObject(dict);
                    }
                    else
                    {
                        // 2) Sinon, pour un objet anonyme { token = "..." }
                        json = JsonConvert.SerializeObject(obj);
                    }
                }
                catch (Exception ex)
                {
                    // On a serialization failure the page is not called; a toast and a log entry
                    // report it.
                    activity.RunOnUiThread(() =>
                    {
                        Toast.MakeText(activity, "Erreur Token WebView: " + ex.Message, ToastLength.Long)?.Show();
                    });

                    Log.Error("JsonSerializer", $"Erreur de sérialisation JSON : {ex.Message}");
                    return;
                }

                // Échapper les apostrophes et les backslashes pour éviter les soucis de syntaxe JS
                // Ex. {"token":"abc'tata'def"} => {"token":"abc\'tata\'def"}
                var escaped = json.Replace("\\", "\\\\").Replace("'", "\\'");

                // Construire la fonction JS
                // Ex. updateToken('{"type":"starter","updateData":"true",...}');
                var script = $"{functionName}('{escaped}');";

                // Exécuter côté UI Thread
                activity.RunOnUiThread(() =>
                {
                    // EvaluateJavascript must run on the UI thread, which lets callers on
                    // background threads use this method. The page receives a string: a newline in
                    // a value is \n in JSON, becomes \\n after escaping, and reads back as \n
                    // inside the literal, so JSON.parse restores it.
                    webView.EvaluateJavascript(script, null);
                });
            }
        }

        /// <summary>
        /// Finds the WebView through the stored activity and does nothing if either is missing.
        /// </summary>
        public static void CallJsFunctionWithJson(string functionName, object obj)
        {
            if (_context is Activity activity)
            {
                // On cherche le WebView dans le layout
                var webView = activity.FindViewById<WebView>(Resource.Id.webView);
                if (webView is not null)
                {
                    CallJsFunctionWithJson(webView, functionName, obj);
                }
            }
        }



        // Fonction pour récupérer le FCM token
        public static async System.Threading.Tasks.Task GetFCMTokenAsync(WebView webView)
        {
            try
            {
                // GetToken returns a Java task that AsAsync awaits, and its failure lands in the
                // catch. The page receives {"token":"..."}, or {"token":null} if no token came
                // back.
                var token = await FirebaseMessaging.Instance.GetToken().AsAsync<Java.Lang.String>();

                // Envoyer le token à la WebView via JSON
                CallJsFunctionWithJson(webView, "updateAppSubscriptionOnServer", new { token = token?.ToString() });
            }
            catch (Exception ex)
            {
                // The toast needs an Activity context; the log entry below is written either way.
                if (_context is Activity activity)
                {
                    activity.RunOnUiThread(() =>
                    {
                        Toast.MakeText(activity, "Erreur Token WebView: " + ex.Message, ToastLength.Long)?.Show();
                    });
                }

                Android.Util.Log.Error("FCM", "Error retrieving FCM token: " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards data-only messages to the page's receiveData function; serialization errors are
        /// already handled inside CallJsFunctionWithJson.
        /// </summary>
        public static void UpdateData(Dictionary<string, string> data)
        {
            try
            {
                // Envoyer les données à la WebView via JSON
                CallJsFunctionWithJson("receiveData", data);
            }
            catch (Exception ex)
            {
                if (_context is Activity activity)
                {
                    activity.RunOnUiThread(() =>
                    {
                        Toast.MakeText(activity, "Erreur Token WebView: " + ex.Message, ToastLength.Long)?.Show();
                    });
                }

                Android.Util.Log.Error("FCM", "Error retrieving FCM token: " + ex.Message);
            }
        }
    }
}
#pragma warning restore CA1416 // Validate platform compatibility
