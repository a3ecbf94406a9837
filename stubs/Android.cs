// Stand-in de l'appareil et du système Android (Mono.Android), pour ce que l'app appelle, dans ce processus :
// une activité démarre aussitôt, le thread UI est celui de l'appelant, logcat, toasts et notifications s'affichent sur la console.
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android
{
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDialogInfo = 0x0108009b;
        }
    }
}

namespace Android.App
{
    public class ActivityAttribute : Attribute
    {
        public string? Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    public class IntentFilterAttribute(string[] actions) : Attribute
    {
    }

    public class Activity : Context
    {
        readonly List<View> views = new();

        // L'activité au premier plan, celle que l'hôte fait jouer
        public static Activity? Top { get; private set; }

        public Intent? Intent { get; set; }
        public ActionBar? ActionBar { get; } = new();
        public Window? Window { get; } = new();

        // Un lancement, ou un tap avec NewTask|ClearTop sur une activité standard : une nouvelle instance
        internal static void Launch(Intent intent)
        {
            // Sans activité nommée, ACTION_VIEW : le système remet l'adresse au navigateur
            if (intent.Component is null)
            {
                Console.WriteLine("browser opens " + intent.Data);
                return;
            }
            Console.WriteLine("start " + intent.Component.Name);
            Top = (Activity)Activator.CreateInstance(intent.Component)!;
            Top.Intent = intent;
            posted = new();
            Top.OnCreate(null);
            var queue = posted;
            posted = null;
            queue.ForEach(action => action());
        }

        static List<Action>? posted;

        // Le thread UI fait ce qu'on lui poste une fois rendu OnCreate, aussitôt hors de lui
        internal static void Post(Action action)
        {
            if (posted is null)
                action();
            else
                posted.Add(action);
        }

        protected virtual void OnCreate(Bundle? savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent? intent)
        {
        }

        // Lit Resources/layout/<nom>.xml : une vue par élément, son type par le nom de l'élément, son id par R
        public void SetContentView(int layoutResID)
        {
            var name = ResourceName("Layout", layoutResID);
            foreach (var element in XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml")).Descendants())
            {
                var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetTypes().First(t => t.Name == element.Name.LocalName))!;
                var id = (string?)element.Attribute(XName.Get("id", "http://schemas.android.com/apk/res/android"));
                if (id is not null)
                    view.Id = (int)R("Id").GetField(id.Split('/')[1])!.GetValue(null)!;
                views.Add(view);
                Console.WriteLine($"layout {name}: {element.Name.LocalName} {id}");
            }
        }

        Type R(string kind) => GetType().Assembly.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant+" + kind)!;

        string ResourceName(string kind, int id) => R(kind).GetFields().First(f => (int)f.GetValue(null)! == id).Name;

        // Lit dans Resources/values/strings.xml la chaîne dont R donne l'id
        public string GetString(int resId)
        {
            var name = ResourceName("String", resId);
            return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml")).Descendants("string").First(s => (string?)s.Attribute("name") == name).Value;
        }

        public T? FindViewById<T>(int id) where T : View => views.OfType<T>().FirstOrDefault(v => v.Id == id);

        /// <summary>
        /// Always gives Denied in this stub, whatever the permission, unlike Android, which reports
        /// whether the permission was granted.
        /// </summary>
        public Permission CheckSelfPermission(string permission) => Permission.Denied;

        /// <summary>
        /// Only prints the permissions in this stub, while Android shows the request to the user
        /// and later reports the result to the activity.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) => Console.WriteLine("permission asked: " + string.Join(", ", permissions));

        public void RunOnUiThread(Action action) => action();
    }

    public class ActionBar
    {
        public void Hide()
        {
        }
    }

    public enum NotificationImportance { Default = 3 }

    public class NotificationChannel(string id, string name, NotificationImportance importance)
    {
        public string Id => id;
        public string? Description { get; set; }
    }

    public class Notification
    {
        public string? ChannelId { get; set; }
        public string? Title { get; set; }
        public string? Text { get; set; }
        public int SmallIcon { get; set; }
        public bool AutoCancel { get; set; }
        public PendingIntent? ContentIntent { get; set; }
    }

    public class NotificationManager
    {
        readonly Dictionary<string, NotificationChannel> channels = new();

        public List<Notification> Posted { get; } = new();

        public NotificationChannel? GetNotificationChannel(string channelId) => channels.GetValueOrDefault(channelId);

        public void CreateNotificationChannel(NotificationChannel channel) => channels[channel.Id] = channel;

        /// <summary>
        /// Adds every notification to Posted in this stub, even one with a repeated id, whereas
        /// Android replaces a notification already posted under the same id.
        /// </summary>
        public void Notify(int id, Notification? notification)
        {
            Posted.Add(notification!);
            Console.WriteLine($"notification {id} [{notification!.ChannelId}] {notification.Title}: {notification.Text}");
        }
    }

    [Flags]
    public enum PendingIntentFlags { Immutable = 0x04000000, UpdateCurrent = 0x08000000 }

    public class PendingIntent(Context context, Intent intent)
    {
        /// <summary>
        /// Ignores the request code and flags in this stub and gives a new PendingIntent on each
        /// call, whereas Android gives back one PendingIntent for matching intents and request
        /// codes.
        /// </summary>
        public static PendingIntent? GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(context, intent);

        // Ce que fait le tap sur la notification
        public void Send() => context.StartActivity(intent);
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";

        // Un seul NotificationManager par processus
        static readonly NotificationManager notificationManager = new();

        public object? GetSystemService(string name) => name == NotificationService ? notificationManager : null;

        public object? GetSystemService(Java.Lang.Class serviceClass) => Activator.CreateInstance(serviceClass.Type);

        public void StartActivity(Intent intent) => Activity.Launch(intent);
    }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x04000000, NewTask = 0x10000000 }

    public class Intent(Context? context, Type? type, Uri? data = null)
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Dictionary<string, Bundle> extras = new();

        public Intent(string action, Uri? uri) : this(null, null, uri)
        {
        }

        public Type? Component => type;

        public Uri? Data => data;

        /// <summary>
        /// Ignores the flags in this stub, unlike Android, which stores them on the intent.
        /// </summary>
        public Intent SetFlags(ActivityFlags flags) => this;

        public Intent PutExtra(string name, Bundle value) { extras[name] = value; return this; }

        public Bundle? GetBundleExtra(string name) => extras.GetValueOrDefault(name);

        public void RemoveExtra(string name) => extras.Remove(name);
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new();

        public void PutString(string key, string value) => values[key] = value;

        public string? GetString(string key) => values.GetValueOrDefault(key);

        public ICollection<string> KeySet() => values.Keys;
    }

    public enum BuildVersionCodes { O = 26, R = 30, Tiramisu = 33, UpsideDownCake = 34 }

    public static class Build
    {
        public static class VERSION
        {
            // Android 14, sauf si un test le change
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.UpsideDownCake;
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static void Info(string tag, string msg) => Console.WriteLine($"I/{tag}: {msg}");

        public static void Error(string tag, string msg) => Console.WriteLine($"E/{tag}: {msg}");
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    public class Toast(string text)
    {
        public static Toast? MakeText(Context context, string text, ToastLength duration) => new(text);

        public void Show() => Console.WriteLine("toast: " + text);
    }
}

namespace Android.Views
{
    public class View
    {
        public int Id { get; set; }
        public SystemUiFlags SystemUiFlags { get; set; }
    }

    [Flags]
    public enum SystemUiFlags { HideNavigation = 2, Fullscreen = 4, LayoutStable = 0x100, LayoutHideNavigation = 0x200, LayoutFullscreen = 0x400, ImmersiveSticky = 0x1000 }

    public enum WindowInsetsControllerBehavior { ShowTransientBarsBySwipe = 2 }

    public class Window
    {
        public View? DecorView { get; } = new();
        public WindowInsetsController? InsetsController { get; } = new();
    }

    public class WindowInsetsController
    {
        public int SystemBarsBehavior { get; set; }

        public void Hide(int types)
        {
        }
    }

    public class WindowInsets
    {
        public static class Type
        {
            public static int StatusBars() => 1;

            public static int NavigationBars() => 2;
        }
    }
}

namespace Android.Views.Autofill
{
    public class AutofillManager
    {
        public void RequestAutofill(View view)
        {
        }
    }
}
