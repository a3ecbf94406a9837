// Stand-in du binding AndroidX.Core : NotificationCompat.Builder remplit une Notification du stand-in Android.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int PriorityDefault = 0;

        public class Builder(Context context, string channelId)
        {
            readonly Notification notification = new() { ChannelId = channelId };

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }

            public Builder SetContentText(string text) { notification.Text = text; return this; }

            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }

            /// <summary>
            /// Ignores the priority in this stub, unlike AndroidX, which sets it on the
            /// notification.
            /// </summary>
            public Builder SetPriority(int priority) => this;

            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }

            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }

            public Notification Build() => notification;
        }
    }
}
