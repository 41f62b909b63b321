// Stand-in for Plugin.Permissions and Plugin.CurrentActivity: permissions are asked of the phone through the
// current activity, whose OnRequestPermissionsResult hands the answer back (PermissionsImplementation).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown = 0,
        Camera = 2,
        Location = 3,
        Photos = 8,
        Storage = 13,
    }

    public enum PermissionStatus
    {
        Denied = 0,
        Disabled = 1,
        Granted = 2,
        Restricted = 3,
        Unknown = 4,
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
        private const int RequestCode = 25;
        private TaskCompletionSource<Dictionary<Permission, PermissionStatus>> pending;
        private Permission[] asked;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        private static string[] AndroidNames(Permission permission)
        {
            switch (permission)
            {
                case Permission.Storage:
                    return new[] { "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE" };
                case Permission.Camera:
                    return new[] { "android.permission.CAMERA" };
                case Permission.Location:
                    return new[] { "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION" };
                default:
                    return new string[0];
            }
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            var granted = activity != null && AndroidNames(permission).All(name => activity.CheckSelfPermission(name) == Android.Content.PM.Permission.Granted);
            return Task.FromResult(granted ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            if (activity == null)
                return Task.FromResult(permissions.ToDictionary(p => p, p => PermissionStatus.Unknown));
            lock (this)
            {
                if (pending != null && !pending.Task.IsCompleted)
                    return pending.Task;
                pending = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>();
                asked = permissions;
            }
            var task = pending.Task;
            activity.RequestPermissions(permissions.SelectMany(AndroidNames).ToArray(), RequestCode);
            return task;
        }

        /// <summary>The activity hands the phone's answer back here.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode != RequestCode)
                return;
            var answers = permissions.Zip(grantResults, (name, result) => (name, result)).ToList();
            var results = asked.ToDictionary(p => p, p => AndroidNames(p).All(name => answers.Any(a => a.name == name && a.result == Android.Content.PM.Permission.Granted))
                ? PermissionStatus.Granted
                : PermissionStatus.Denied);
            pending?.TrySetResult(results);
        }

        /// <summary>Opens the app's page of the phone's settings.</summary>
        public bool OpenAppSettings()
        {
            Phone.Show("settings", "App info: GarviRo");
            return true;
        }
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        /// <summary>The activity on top, as the phone's activity manager reports it.</summary>
        public Android.App.Activity Activity => Phone.CurrentActivity;

        /// <summary>
        /// This does nothing here. The plugin registers activity lifecycle callbacks to track the
        /// top activity, while this stub reads it from Phone.CurrentActivity on each access.
        /// </summary>
        public void Init(Android.App.Application application)
        {
        }
    }
}
