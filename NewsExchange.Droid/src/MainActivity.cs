/*
 * Android entry activity. It starts Forms, registers the toast service, records push-notification
 * taps in ContextHelper, sets the log file path and then loads the shared App.
 */
using System.IO;
using Android.App;
using Android.OS;
using NewsExchangeCommon.Core;
using Plugin.FirebasePushNotification;
using Plugin.Toasts;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace NewsExchange.Droid
{
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);

            DependencyService.Register<IToastNotificator, ToastNotification>();

            // A tapped notification relaunches the app; MainPage and NewsListPage read these flags.
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                ContextHelper.NotificationOpened = true;
                // A payload with no id key, or with a null value, stores null rather than
                // throwing.
                ContextHelper.NotificationId = p.Data.TryGetValue("id", out var id) ? id?.ToString() : null;
            };

            // Set before LoadApplication, so the path is in place before the shared App runs.
            Logger.CurrentLogFilePath = Path.Combine(FileSystem.AppDataDirectory, "NewsExchange.log");

            LoadApplication(new App());
        }
    }
}
