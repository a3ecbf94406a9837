// Stand-in du SDK Firebase Cloud Messaging et des tâches des services Play : pas de serveur FCM,
// l'hôte remet lui-même au MessagingService de l'app ses messages et ses nouveaux tokens.
using Android.Content;

namespace Firebase
{
    public class FirebaseApp
    {
        // L'app par défaut du processus ; un test peut l'effacer
        public static FirebaseApp? Instance { get; set; }

        public static FirebaseApp? InitializeApp(Context context) => Instance ??= new();
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        // Un token par processus, tiré au hasard
        static readonly Java.Lang.String token = new(Guid.NewGuid().ToString("N"));

        public static FirebaseMessaging Instance => FirebaseApp.Instance is null
            ? throw new InvalidOperationException("FirebaseApp par défaut absent : FirebaseApp.InitializeApp n'a pas été appelé.")
            : new();

        public Android.Gms.Tasks.Task GetToken() => new(token);
    }

    public class FirebaseMessagingService
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }

    public class RemoteMessage(IDictionary<string, string> data, RemoteMessage.Notification? notification = null)
    {
        public IDictionary<string, string> Data => data;

        public Notification? GetNotification() => notification;

        public record Notification(string Title, string Body);
    }
}

namespace Android.Gms.Tasks
{
    // Une tâche déjà terminée
    public class Task(Java.Lang.Object result)
    {
        public Java.Lang.Object Result => result;
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static System.Threading.Tasks.Task<T> AsAsync<T>(this Android.Gms.Tasks.Task task) where T : class
            => System.Threading.Tasks.Task.FromResult((T)(object)task.Result);
    }
}
