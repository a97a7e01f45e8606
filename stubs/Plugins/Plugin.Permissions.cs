// Stand-in for the Plugin.Permissions and Plugin.Permissions.Abstractions packages: the permissions of
// a stand-in device. Its user answers each request with UserAnswer (granted unless a test says
// otherwise), and a test may set a permission's status in Statuses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    // Kept out of namespace Plugin.Permissions: there it would clash with Android.Content.PM.Permission.
    public enum Permission
    {
        Camera
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation
    {
        private const string AndroidPrefix = "android.permission.";

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>The device's status of each permission; one not listed is denied.</summary>
        public static Dictionary<Permission, PermissionStatus> Statuses { get; } = new Dictionary<Permission, PermissionStatus>();

        /// <summary>How the device's user answers a permission request.</summary>
        public static PermissionStatus UserAnswer { get; set; } = PermissionStatus.Granted;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (Statuses)
            {
                return Task.FromResult(Statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Denied);
            }
        }

        /// <summary>Asks the user, as Android does by its permission dialog, and gives the answers.</summary>
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var names = permissions.Select(p => AndroidPrefix + p.ToString().ToUpperInvariant()).ToArray();
            var answer = UserAnswer == PermissionStatus.Granted ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
            Console.WriteLine("[permissions] " + string.Join(", ", names) + ": " + answer);
            return Task.FromResult(Record(names, names.Select(n => answer).ToArray()));
        }

        /// <summary>Takes in the answers the activity received from the permission dialog.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            Record(permissions, grantResults);
        }

        private static Dictionary<Permission, PermissionStatus> Record(string[] names, Android.Content.PM.Permission[] grantResults)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            lock (Statuses)
            {
                for (var i = 0; i < names.Length; i++)
                {
                    if (names[i].StartsWith(AndroidPrefix) && Enum.TryParse(names[i].Substring(AndroidPrefix.Length), true, out Permission permission))
                    {
                        var status = grantResults[i] == Android.Content.PM.Permission.Granted ? PermissionStatus.Granted : PermissionStatus.Denied;
                        Statuses[permission] = status;
                        results[permission] = status;
                    }
                }
            }

            return results;
        }
    }
}
