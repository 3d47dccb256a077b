// Stands in for Plugin.Permissions (CrossPermissions, IPermissions, Permission, PermissionStatus).
// Every permission asked for is granted.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        static readonly IPermissions current = new PermissionsStandIn();

        public static IPermissions Current => current;

        class PermissionsStandIn : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
                => Task.FromResult(PermissionStatus.Granted);

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            {
                var results = new Dictionary<Permission, PermissionStatus>();
                foreach (var permission in permissions)
                    results[permission] = PermissionStatus.Granted;
                return Task.FromResult(results);
            }
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Storage
    }

    /// <summary>
    /// Only Granted exists here, while Plugin.Permissions also has Denied, Disabled, Restricted and
    /// Unknown.
    /// </summary>
    public enum PermissionStatus
    {
        Granted
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}
