using Firebase.Iid;
using NORTALIX.Crosses;

[assembly: Xamarin.Forms.Dependency(typeof(NORTALIX.Droid.Natives.PushNotification))]
namespace NORTALIX.Droid.Natives
{
    /// <summary>
    /// Gives the device's push token, which login sends so the server can reach the driver.
    /// </summary>
    public class PushNotification : INotification
    {
        public string GetDeviceToken()
        {
            return FirebaseInstanceId.Instance.Token;
        }
    }
}
