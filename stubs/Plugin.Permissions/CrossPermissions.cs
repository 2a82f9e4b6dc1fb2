// Stands in for Plugin.Permissions.CrossPermissions of the Plugin.Permissions package.
// This device grants every permission the app asks for.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        static readonly IPermissions current = new GrantingPermissions();

        public static IPermissions Current
        {
            get { return current; }
        }

        /// <summary>
        /// Never prompts and never answers Denied or Unknown, unlike Plugin.Permissions, which
        /// reports and requests the device's real permission state.
        /// </summary>
        sealed class GrantingPermissions : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
            {
                return Task.FromResult(PermissionStatus.Granted);
            }

            public Task<PermissionStatus> RequestPermissionAsync(Permission permission)
            {
                return Task.FromResult(PermissionStatus.Granted);
            }

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            {
                var results = new Dictionary<Permission, PermissionStatus>();
                foreach (Permission permission in permissions)
                {
                    results[permission] = PermissionStatus.Granted;
                }
                return Task.FromResult(results);
            }
        }
    }
}
