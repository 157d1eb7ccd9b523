/*
 * Android implementation of the shared device interface, registered with the Forms dependency
 * service so shared code can resolve it. It reports whether this app may post notifications, opens
 * the app's details and notification settings screens, and keeps album copies and the videos
 * folder under the app data directory.
 */
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Provider;
using NewsExchange.Droid;
using NewsExchangeCommon.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(DeviceUtils))]
namespace NewsExchange.Droid
{
    public class DeviceUtils : IDeviceUtils
    {
        /// <summary>
        /// Resolved from the application context on each access, so no activity reference is held.
        /// </summary>
        Context Context => Android.App.Application.Context;

        public Task<bool> AreNotificationsEnabled()
        {
            return Task.FromResult(NotificationManager.FromContext(Context).AreNotificationsEnabled());
        }

        public void OpenApplicationSettings()
        {
            Context.StartActivity(new Intent(Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + Context.PackageName)));
        }

        public void OpenNotificationSettings()
        {
            Context.StartActivity(new Intent(Settings.ActionAppNotificationSettings).PutExtra(Settings.ExtraAppPackage, Context.PackageName));
        }

        /// <summary>
        /// The album is a folder of the device's data folder.
        /// </summary>
        public void SaveToAlbum(string folder, string file)
        {
            var album = Path.Combine(FileSystem.AppDataDirectory, "Album", folder);
            Directory.CreateDirectory(album);
            // An existing file of the same name is overwritten. For example, file /tmp/a.mp4 with
            // folder X becomes AppData/Album/X/a.mp4.
            File.Copy(file, Path.Combine(album, Path.GetFileName(file)), true);
        }

        public string VideosPath()
        {
            return Path.Combine(FileSystem.AppDataDirectory, "Videos");
        }
    }
}
