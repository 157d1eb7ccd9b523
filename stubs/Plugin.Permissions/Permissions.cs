// Stand-in for Plugin.Permissions (not served here): a request is asked as an alert; a granted permission stays granted for the run.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission
    {
    }

    public class StoragePermission : BasePermission
    {
    }

    public class PhotosPermission : BasePermission
    {
    }

    public class CrossPermissions
    {
        readonly Dictionary<Type, PermissionStatus> statuses = new Dictionary<Type, PermissionStatus>();

        public static CrossPermissions Current { get; } = new CrossPermissions();

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
        {
            // Before any request this gives Unknown, and a denial is asked again on each request,
            // unlike the plugin, which reads the status from the operating system.
            lock (statuses)
                return Task.FromResult(statuses.TryGetValue(typeof(T), out var status) ? status : PermissionStatus.Unknown);
        }

        public async Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            if (await CheckPermissionStatusAsync<T>() == PermissionStatus.Granted)
                return PermissionStatus.Granted;
            var name = typeof(T).Name.Replace("Permission", "").ToLowerInvariant();
            var allowed = await Application.Current.MainPage.DisplayAlert("Permission", $"Allow the app to access your {name}?", "Allow", "Deny");
            var result = allowed ? PermissionStatus.Granted : PermissionStatus.Denied;
            lock (statuses)
                statuses[typeof(T)] = result;
            return result;
        }
    }
}
