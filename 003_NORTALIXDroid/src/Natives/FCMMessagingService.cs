/*
 * Turns each incoming Firebase message into a local notification. OnMessageReceived reads the
 * notification title and body, which may be null, and passes them with the message's data map to
 * SendNotification. That method copies the data into an intent for MainActivity, wraps it in a
 * pending intent and posts the notification on MainActivity's channel.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Content;
using System.Collections.Generic;
using System.Net.Http;

using AndroidX.Core.App;

using Firebase.Messaging;

namespace NORTALIX.Droid.Natives
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FCMMessagingService : FirebaseMessagingService
    {
        private static readonly string TAG = "FCMMessagingService";

        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "From: " + message.From);
            // A data-only message has no notification payload: no title or body, only its data.
            var title = message.GetNotification()?.Title;
            var notificationBody = message.GetNotification()?.Body;

            Log.Debug(TAG, "Notification Message Body: " + notificationBody);
            SendNotification(title, notificationBody, message.Data);
        }

        void SendNotification(string messageTitle, string messageBody, IDictionary<string, string> data)
        {
            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop makes a tap return to an existing MainActivity, dropping activities above
            // it rather than stacking a new copy.
            intent.AddFlags(ActivityFlags.ClearTop);
            // Each data entry becomes a string extra, so MainActivity can read the payload when
            // the notification is tapped.
            foreach (var key in data.Keys)
            {
                intent.PutExtra(key, data[key]);
            }

            // From Android 12 (S) a pending intent must declare its mutability; UpdateCurrent
            // replaces the extras of a matching pending intent with this message's data.
            var pendingIntentFlags =
                Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent : PendingIntentFlags.UpdateCurrent;
            // The same NOTIFICATION_ID is the request code here and the notification id below, so
            // each new message replaces the previous notification.
            var pendingIntent = PendingIntent.GetActivity(this, MainActivity.NOTIFICATION_ID, intent, pendingIntentFlags);

            var notificationBuilder = new NotificationCompat.Builder(this, MainActivity.CHANNEL_ID)
                .SetSmallIcon(2131165282)
                .SetContentTitle(messageTitle)
                .SetContentText(messageBody)
                .SetAutoCancel(true)
                .SetPriority(NotificationCompat.PriorityMax)
                .SetDefaults((int)NotificationDefaults.All)
                .SetContentIntent(pendingIntent);

            var notificationManager = NotificationManagerCompat.From(this);
            notificationManager.Notify(MainActivity.NOTIFICATION_ID, notificationBuilder.Build());
        }
    }
}
