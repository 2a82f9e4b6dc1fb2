// Stands in for Xamarin.Essentials.Permissions and PermissionStatus of the Xamarin.Essentials
// package. This device grants every permission.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }

    public static class Permissions
    {
        /// <summary>
        /// Both calls give Granted without prompting, unlike Xamarin.Essentials, which asks the
        /// platform and can return Denied.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }
    }
}
