// Stand-in for Mono.Android (no Android runtime here): the few Android types the Droid head calls.
using System;

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Net
{
    public class Uri
    {
        string _text;

        public static Uri Parse(string text) => new Uri { _text = text };

        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionAppNotificationSettings = "android.settings.APP_NOTIFICATION_SETTINGS";
        public const string ExtraAppPackage = "android.provider.extra.APP_PACKAGE";
    }
}

namespace Android.Content
{
    public class Context
    {
        /// <summary>
        /// PackageName is a fixed string in this stub, whereas Android returns the installed app's
        /// package name from its manifest.
        /// </summary>
        public string PackageName => "com.newsexchange.app";

        /// <summary>The device shows what the intent opens.</summary>
        public void StartActivity(Intent intent) => Android.App.Activity.RaiseShown("Started " + intent);
    }

    public class Intent
    {
        readonly string _action;
        readonly Android.Net.Uri _data;
        string _extras = "";

        public Intent(string action, Android.Net.Uri data = null)
        {
            _action = action;
            _data = data;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras += " " + name + "=" + value;
            return this;
        }

        public override string ToString() => _action + (_data == null ? "" : " " + _data) + _extras;
    }
}

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        CenterVertical = 16
    }

    public class View
    {
        public View(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Android.Content.Context context) : base(context)
        {
        }

        public class LayoutParams
        {
            public const int MatchParent = -1;

            /// <summary>
            /// The width and height are dropped in this stub, whereas Android keeps them in the
            /// width and height fields.
            /// </summary>
            public LayoutParams(int width, int height)
            {
            }
        }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Android.Content.Context context) : base(context)
        {
        }

        public string Text { get; set; }
        public Android.Views.GravityFlags Gravity { get; set; }
        public int MaxLines { get; private set; }

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
    }
}

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
        /// <summary>Screens the app starts (settings, intents), for the device to show.</summary>
        public static event Action<string> Shown;

        internal static void RaiseShown(string text) => Shown?.Invoke(text);

        public ActionBar ActionBar { get; } = new ActionBar();

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        /// <summary>At the root, Android moves the task to the background.</summary>
        public virtual void OnBackPressed() => RaiseShown("Home screen (the app is in the background)");

        /// <summary>What Android does when it launches an activity: creates it and calls OnCreate.</summary>
        public static T Launch<T>(Android.OS.Bundle savedInstanceState = null) where T : Activity, new()
        {
            var activity = new T();
            activity.OnCreate(savedInstanceState);
            return activity;
        }
    }

    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; } = new Application();
    }

    public class ActionBar
    {
        public Android.Views.View CustomView { get; private set; }
        public bool DisplayShowCustomEnabled { get; private set; }

        public void SetDisplayShowCustomEnabled(bool enabled) => DisplayShowCustomEnabled = enabled;

        /// <summary>
        /// The layout parameters are ignored here, whereas Android applies them to the custom view.
        /// </summary>
        public void SetCustomView(Android.Views.View view, LayoutParams layoutParams) => CustomView = view;

        public class LayoutParams : Android.Views.ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class NotificationManager
    {
        /// <summary>The device's setting "notifications allowed" for this app; on by default.</summary>
        public static bool Enabled { get; set; } = true;

        public static NotificationManager FromContext(Android.Content.Context context) => new NotificationManager();

        /// <summary>
        /// This reads a settable static flag, whereas Android reads the system's per-app
        /// notification setting.
        /// </summary>
        public bool AreNotificationsEnabled() => Enabled;
    }
}
