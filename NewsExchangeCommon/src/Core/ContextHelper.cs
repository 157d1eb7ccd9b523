/*
 * Holds app-wide static settings and session state: backend and Slack endpoint constants, device
 * idiom flags, notification flags, and the login and Slack tokens kept in SecureStorage. The login
 * token is read once into an in-memory TokenDTO cache. Token(value) updates the cache and storage
 * together, while AccessToken(value) touches storage only. The class also wraps the storage and
 * photos permission prompts and a clipboard copy with a toast confirmation.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NewsExchangeCommon.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Toasts;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace NewsExchangeCommon.Core
{
    public static class ContextHelper
    {
        /// <summary>BASE_URL url</summary>
        public static string BASE_URL { get; set; } = "https://news-mobile.example/mobilebackend/mobile/";

        /// <summary>URL_LOGIN url</summary>
        public const string URL_LOGIN = "login";
        /// <summary>URL_NEWS url</summary>
        public const string URL_NEWS = "news";
        /// <summary>URL_EVNALERTS url</summary>
        public const string URL_EVNALERTS = "eltatiaAlerts";
        /// <summary>URL_OUTLOOK url</summary>
        public const string URL_OUTLOOK = "outlook";
        /// <summary>URL_THUMBNAIL url</summary>
        public const string URL_THUMBNAIL = "thumbnail";
        /// <summary>URL_VIDEO url</summary>
        public const string URL_VIDEO = "video";
        /// <summary>URL_VIDEO_EXISTS url</summary>
        public const string URL_VIDEO_EXISTS = "videoExists";
        /// <summary>URL_VIDEO_DOWNLOAD url</summary>
        public const string URL_VIDEO_DOWNLOAD = "videoDownload";
        /// <summary>URL_VIDEO_TYPE url</summary>
        public const string URL_VIDEO_TYPE = "mp4";
        /// <summary>URL_VIDEO_PREVIEW url</summary>
        public const string URL_VIDEO_PREVIEW = "preview";
        /// <summary>URL_CATEGORIES url</summary>
        public const string URL_CATEGORIES = "categories";
        /// <summary>URL_SOURCES url</summary>
        public const string URL_SOURCES = "sources";
        /// <summary>URL_TRANSMISSION_TYPES url</summary>
        public const string URL_TRANSMISSION_TYPES = "transmissionTypes";
        /// <summary>URL_LIVE url</summary>
        public const string URL_LIVE = "live";

        /// <summary>SLACK_TOKEN_KEY url</summary>
        public const string SLACK_TOKEN_KEY = "slack_token";
        /// <summary>SLACK_REDIRECT_URI url</summary>
        public const string SLACK_REDIRECT_URI = "http://localhost";
        /// <summary>SLACK_API_BASE_URL url</summary>
        public const string SLACK_API_BASE_URL = "https://slack.com/api/";
        /// <summary>SLACK_BASE_URL url</summary>
        public const string SLACK_BASE_URL = "https://slack.com/oauth/";
        /// <summary>SLACK_CLIENT_ID id</summary>
        public const string SLACK_CLIENT_ID = "YOUR_SLACK_CLIENT_ID";
        /// <summary>SLACK_SCOPE scope</summary>
        public const string SLACK_SCOPE = "channels:read chat:write:user files:write:user";
        /// <summary>SLACK_CLIENT_SECRET secret</summary>
        public const string SLACK_CLIENT_SECRET = "YOUR_SLACK_CLIENT_SECRET";
        /// <summary>SLACK_TEAM team</summary>
        public const string SLACK_TEAM = "workspace.example";

        public static string APP_VERSION { get; set; } = "3.0.0";

        /// <summary>IsPhone value</summary>
        public static readonly bool IsPhone = Device.Idiom == TargetIdiom.Phone;

        /// <summary>IsTablet value</summary>
        public static readonly bool IsTablet = Device.Idiom == TargetIdiom.Tablet;

        /// <summary>
        /// In-memory cache filled by Token() and replaced only by Token(value).
        /// </summary>
        private static TokenDTO _Token;

        public const string TokenKey = "TokenKey";

        /// <summary>Token token</summary>
        public static async Task<TokenDTO> Token()
        {
            // Once cached, the token is not re-read from storage, even if AccessToken(value)
            // changes storage later.
            if (_Token != null)
                return _Token;

            // An empty or missing stored token still yields a non-null TokenDTO whose token is
            // null, and that object stays cached.
            _Token = new TokenDTO() { token = await AccessToken() };
            return _Token;
        }
        /// <summary>Token token</summary>
        public static async Task Token(TokenDTO value) {
            _Token = value;
            // A null DTO and a DTO with a null token both reach the default branch of
            // AccessToken(value), which stores an empty string.
            if (_Token != null)
            {
                await AccessToken(_Token.token);
            }
            else {
                await AccessToken(null);
            }
        }

        /// <summary>AccessToken accessToken</summary>
        public static async Task<string> AccessToken() {
            string token = await SecureStorage.GetAsync(TokenKey);

            // Turns the empty string written on logout back into null, so callers only test for
            // null.
            return !string.IsNullOrEmpty(token) ? token : null;
        }
        /// <summary>AccessToken value</summary>
        public static async Task AccessToken(string value) {
            try {
                switch (value)
                {
                    // A value containing a space, such as "Bearer abc123", is stored as its second
                    // word, "abc123". If there are more spaces, only that second word is kept.
                    case string _ when value.Contains(" "):
                        value = value.Split(' ')[1];
                        await SecureStorage.SetAsync(TokenKey, value);
                        break;
                    case string _:
                        await SecureStorage.SetAsync(TokenKey, value);
                        break;
                    // Reached only for null, because the type pattern string _ does not match
                    // null.
                    default:
                        await SecureStorage.SetAsync(TokenKey, string.Empty);
                        break;
                }
            } catch (Exception e) {
                // Storage failures are logged and swallowed, so callers cannot tell whether the
                // write succeeded.
                ExceptionHandling.Handle(e);
            }
        }

        /// <summary>slackAccessToken accessToken</summary>
        public static async Task<string> SlackAccessToken() {
            // Unlike AccessToken(), an empty stored value is returned as the empty string, not
            // null.
            return await SecureStorage.GetAsync(SLACK_TOKEN_KEY);
        }

        /// <summary>slackAccessToken value</summary>
        public static async Task SlackAccessToken(string value)
        {
            try
            {
                switch (value)
                {
                    case string _:
                        await SecureStorage.SetAsync(SLACK_TOKEN_KEY, value);
                        break;
                    default:
                        await SecureStorage.SetAsync(SLACK_TOKEN_KEY, string.Empty);
                        break;
                }
            }
            catch (Exception e) {
                ExceptionHandling.Handle(e);
            }
        }

        /// <summary>NotificationId value</summary>
        public static string NotificationId { get; set; }

        /// <summary>NotificationOpened value</summary>
        public static bool NotificationOpened { get; set; }

        public static async Task<bool> CheckStoragePermission() {
            var storage = PermissionStatus.Unknown;
            var library = PermissionStatus.Unknown;
            try {
                // Storage is checked, and requested if needed, before photos, so the user may see
                // two prompts in turn. Any exception leaves the status being worked on as not
                // granted, so the method then returns false.
                storage = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();

                if (storage != PermissionStatus.Granted)
                {
                    var newStatus = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();

                    if (newStatus == PermissionStatus.Granted)
                        storage = newStatus;
                }
                library = await CrossPermissions.Current.CheckPermissionStatusAsync<PhotosPermission>();
                if (library != PermissionStatus.Granted)
                {
                    var newStatus = await CrossPermissions.Current.RequestPermissionAsync<PhotosPermission>();

                    if (newStatus == PermissionStatus.Granted)
                        library = newStatus;
                }
            }
            catch (Exception) {
                Logger.Instance.LogDebug(nameof(ContextHelper) + "." + nameof(CheckStoragePermission), "Permission denied");
            }
            // Returns true only when both permissions end up granted; a denial of either gives
            // false.
            return storage == PermissionStatus.Granted && library == PermissionStatus.Granted;
        }

        public static void CopyToClipboard(string property, string text)
        {
            // The toast appears before the clipboard write. The write is started without being
            // awaited, so it may finish after this method returns.
            DependencyService.Get<IToastNotificator>().Notify(new NotificationOptions
            {
                Title       = "Clipboard",
                Description = property + " successfully copied"
            });
            Clipboard.SetTextAsync(text);
        }
    }
}
