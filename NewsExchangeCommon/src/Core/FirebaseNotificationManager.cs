/*
 * Manages Firebase push topic subscriptions and saves the chosen Topics value in SecureStorage
 * under its enum name. InitSubscriptions restores the stored choice when device notifications are
 * enabled and otherwise clears everything. SwitchPushNotificationState steps through the choices,
 * and SubscribeTo does the actual unsubscribe, subscribe and save. The methods are async void, so
 * callers cannot await them and the save may complete after they return.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NewsExchangeCommon.Interfaces;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NewsExchangeCommon.Core
{
    public static class FirebaseNotificationManager
    {
        public const string PushNotificationKey = "PushNotificationKey";
        
        public static string EltatiaTopic => "eltatia";
        public static string EvfTopic => "evf";

        public static async void InitSubscriptions()
        {
            var deviceUtils = DependencyService.Get<IDeviceUtils>();
            if (await deviceUtils.AreNotificationsEnabled())
            {
                SubscribeTo(await GetCurrentTopic());
            }
            else {
                UnsubscribeAll();
            }
        }

        public static async Task<Topics> GetCurrentTopic() {
            // A missing or unparseable stored value leaves topic at default(Topics), which is
            // None, so a first run starts unsubscribed.
            Enum.TryParse(await SecureStorage.GetAsync(PushNotificationKey), out Topics topic);
            return topic;
        }
        
        /// <summary>
        /// Each call moves to the next state in the cycle None, All, Eltatia, Evf, then back to None.
        /// </summary>
        public static async void SwitchPushNotificationState() {
            switch (await GetCurrentTopic()) {
                case Topics.None:
                    SubscribeTo(Topics.All);
                    break;
                case Topics.All:
                    SubscribeTo(Topics.Eltatia);
                    break;
                case Topics.Eltatia:
                    SubscribeTo(Topics.Evf);
                    break;
                case Topics.Evf:
                    SubscribeTo(Topics.None);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static async void SubscribeTo(Topics topic) {
            // Clearing first means each call leaves exactly the topics of the chosen state. For
            // example, moving from All to Evf drops the eltatia topic.
            CrossFirebasePushNotification.Current.UnsubscribeAll();
            switch (topic) {
                case Topics.All:
                    CrossFirebasePushNotification.Current.Subscribe(EltatiaTopic);
                    CrossFirebasePushNotification.Current.Subscribe(EvfTopic);
                    // Each subscribing case jumps to the shared save step, which stores the
                    // argument itself, so All, Eltatia and Evf are saved under their own names.
                    goto case Topics.None;
                case Topics.Eltatia:
                    CrossFirebasePushNotification.Current.Subscribe(EltatiaTopic);
                    goto case Topics.None;
                case Topics.Evf:
                    CrossFirebasePushNotification.Current.Subscribe(EvfTopic);
                    goto case Topics.None;
                case Topics.None:
                    await SecureStorage.SetAsync(PushNotificationKey, topic.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static async void UnsubscribeAll() {
            CrossFirebasePushNotification.Current.UnsubscribeAll();
            await SecureStorage.SetAsync(PushNotificationKey, Topics.None.ToString());
        }

        /// <summary>
        /// Values are stored by name, so renaming a member makes an old stored value unparseable,
        /// and GetCurrentTopic then turns it into None.
        /// </summary>
        public enum Topics {
            None,
            All,
            Eltatia,
            Evf
        }
    }
}
