/*
 * Responds to Firebase instance ID token changes by logging the new token, subscribing the device
 * to the "news" topic and passing the token to SendRegistrationToServer.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Content;
using System.Net.Http;

using Firebase.Iid;
using Firebase.Messaging;

namespace NORTALIX.Droid.Natives
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FCMInstanceIdService : FirebaseInstanceIdService
    {
        const string TAG = "FCMInstanceIdService";

        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "Refreshed token: " + refreshedToken);
            // The subscription is repeated on each refresh, so the device stays on the topic under
            // its new token.
            FirebaseMessaging.Instance.SubscribeToTopic("news");
            SendRegistrationToServer(refreshedToken);
        }

        void SendRegistrationToServer(string token)
        {
        }
    }
}
