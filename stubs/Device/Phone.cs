// Stand-in for the phone: launches MainActivity as Android would, runs the person's commands on the UI thread and reads the screen as text.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using NewsExchange.Droid;
using NewsExchangeCommon.Core;
using Plugin.FirebasePushNotification;
using Plugin.Toasts;
using Syncfusion.Licensing;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace NewsExchangeDevice
{
    public class Phone : IDisposable
    {
        readonly List<string> _messages = new List<string>();

        static MainThread UI => MainThread.Instance;

        /// <summary>Reads the environment (NEWSEXCHANGE_BACKEND, NEWSEXCHANGE_IDIOM, NEWSEXCHANGE_DATA), launches the app and returns its first screen.</summary>
        public string Start()
        {
            FileSystem.AppDataDirectory = Path.GetFullPath(Environment.GetEnvironmentVariable("NEWSEXCHANGE_DATA") ?? "device-data");
            Directory.CreateDirectory(FileSystem.AppDataDirectory);
            // ContextHelper reads the idiom once, when first touched, so the hardware comes first.
            Screen.Configure(Environment.GetEnvironmentVariable("NEWSEXCHANGE_IDIOM") == "tablet");
            var backend = Environment.GetEnvironmentVariable("NEWSEXCHANGE_BACKEND");
            if (!string.IsNullOrEmpty(backend))
            {
                ContextHelper.BASE_URL = backend;
            }
            Launcher.Shown += Show;
            Clipboard.Shown += Show;
            ToastNotification.Shown += Show;
            SyncfusionLicenseProvider.Shown += Show;
            Android.App.Activity.Shown += Show;
            MainThread.Crashed += Crash;
            Work.Start();
            return Settled(() =>
            {
                UI.Invoke(() => Android.App.Activity.Launch<MainActivity>());
                return null;
            });
        }

        /// <summary>Closes the app (its pages disappear), then stops showing what it raises.</summary>
        public void Dispose()
        {
            UI.Invoke(() => Screen.Activity?.Finish());
            Settle();
            Launcher.Shown -= Show;
            Clipboard.Shown -= Show;
            ToastNotification.Shown -= Show;
            SyncfusionLicenseProvider.Shown -= Show;
            Android.App.Activity.Shown -= Show;
            MainThread.Crashed -= Crash;
        }

        void Show(string message)
        {
            lock (_messages)
            {
                _messages.Add(message);
            }
        }

        void Crash(Exception e)
        {
            e = e is System.Reflection.TargetInvocationException ? e.GetBaseException() : e;
            Show("Crash: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
        }

        /// <summary>Runs one command, lets the app settle, and returns the screen.</summary>
        public string Run(string command)
        {
            var parts = command.Trim().Split(new[] { ' ' }, 2);
            var verb = parts[0].ToLowerInvariant();
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            if (verb == "wait")
            {
                return Settled(() =>
                {
                    if (!double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                    {
                        return "wait needs a number of seconds";
                    }
                    Wait(TimeSpan.FromSeconds(seconds));
                    return null;
                });
            }
            return Settled(() =>
            {
                string error = null;
                UI.Invoke(() => error = Execute(verb, arg));
                return error;
            });
        }

        /// <summary>Does the action, lets the app settle, and returns the screen with the action's error and the messages shown meanwhile.</summary>
        string Settled(Func<string> action)
        {
            string error = null;
            try
            {
                error = action();
            }
            catch (Exception e)
            {
                Crash(e);
            }
            Settle();
            string screen = null;
            UI.Invoke(() => screen = new ScreenReader().Text);
            lock (_messages)
            {
                screen += (error == null ? "" : "! " + error + "\n") + string.Concat(_messages.Select(m => "* " + m + "\n"));
                _messages.Clear();
            }
            return screen;
        }

        string Execute(string verb, string arg)
        {
            var screen = new ScreenReader();
            var (left, right) = Split(arg);
            switch (verb)
            {
                case "":
                    return null;
                case "answer":
                    return Screen.Answer(arg) ? null : "no button \"" + arg + "\" on a dialog";
                case "back":
                    Screen.Activity.OnBackPressed();
                    return null;
                case "rotate":
                    Screen.Rotate();
                    return null;
                case "notify":
                    ((FirebasePushNotificationManager)CrossFirebasePushNotification.Current).OpenNotification(
                        arg == "" ? new Dictionary<string, object>() : new Dictionary<string, object> { ["id"] = arg });
                    Android.App.Activity.Launch<MainActivity>();
                    return null;
                case "notifications":
                    // The app's notification setting in the device's settings, which DeviceUtils reads.
                    if (arg != "on" && arg != "off")
                    {
                        return "notifications needs on or off";
                    }
                    Android.App.NotificationManager.Enabled = arg == "on";
                    return null;
            }
            if (Screen.Dialogs.Count > 0)
            {
                return "a dialog is open: answer it or go back";
            }
            switch (verb)
            {
                case "tap":
                case "doubletap":
                    return Act(verb == "tap" ? screen.Taps : screen.DoubleTaps, verb, arg);
                case "type":
                    var input = Find(screen.Inputs, left, i => i.Placeholder);
                    if (input == null)
                    {
                        return "no entry \"" + left + "\"";
                    }
                    if (screen.Disabled.Contains(input))
                    {
                        return "entry \"" + left + "\" is disabled";
                    }
                    // Typing replaces the whole text in one assignment, so TextChanged fires once
                    // with the final value. On Android a person's keyboard changes the text one
                    // key at a time. An entry's existing text is overwritten, not appended to.
                    input.Text = right;
                    return null;
                case "pick":
                    var picker = Find(screen.Pickers, left, p => p.Title) ?? Find(screen.Pickers, left, p => p.SelectedIndex < 0 ? null : p.Items[p.SelectedIndex]);
                    if (picker == null)
                    {
                        return "no picker \"" + left + "\"";
                    }
                    if (screen.Disabled.Contains(picker))
                    {
                        return "picker \"" + left + "\" is disabled";
                    }
                    var item = right == "" ? null : Find(picker.Items.ToList(), right, i => i);
                    if (item == null)
                    {
                        return "no item \"" + right + "\" in: " + string.Join(", ", picker.Items);
                    }
                    // The item is chosen by setting SelectedIndex directly. On Android the person
                    // would first open the picker's dialog and then tap an item in it.
                    picker.SelectedIndex = picker.Items.IndexOf(item);
                    return null;
                case "date":
                    var date = Nth(screen.Dates, left);
                    if (date == null || !DateTime.TryParseExact(right, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                    {
                        return "no date picker " + left + " or no yyyy-mm-dd date";
                    }
                    if (screen.Disabled.Contains(date))
                    {
                        return "date picker " + left + " is disabled";
                    }
                    // The date is set straight from the yyyy-MM-dd text. No calendar dialog opens,
                    // unlike Android's date picker, where the person picks the day on a calendar.
                    date.Date = day;
                    return null;
                case "toggle":
                    var toggle = Nth(screen.Switches, arg);
                    if (toggle == null)
                    {
                        return "no switch " + arg;
                    }
                    if (screen.Disabled.Contains(toggle))
                    {
                        return "switch " + arg + " is disabled";
                    }
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                case "menu":
                    if (screen.Flyout == null || ((IFlyoutPageController)screen.Flyout).ShouldShowSplitMode)
                    {
                        return "no menu button on this screen";
                    }
                    screen.Flyout.IsPresented = !screen.Flyout.IsPresented;
                    return null;
                case "pull":
                    if (screen.Pullables.Count == 0)
                    {
                        return "nothing to pull";
                    }
                    screen.Pullables[0].Pull();
                    return null;
                case "more":
                    var list = screen.Lists.FirstOrDefault(l => l.LoadMoreOption != Syncfusion.ListView.XForms.LoadMoreOption.None);
                    if (list == null)
                    {
                        return "no list that loads more";
                    }
                    list.LoadMore();
                    return null;
            }
            return "unknown command: " + verb;
        }

        static (string, string) Split(string arg)
        {
            var i = arg.IndexOf('=');
            return i < 0 ? (arg, "") : (arg.Substring(0, i).Trim(), arg.Substring(i + 1).Trim());
        }

        /// <summary>The first whose text is the given one, else the first that contains it (ignoring case).</summary>
        static T Find<T>(IList<T> items, string text, Func<T, string> textOf) where T : class =>
            items.FirstOrDefault(i => string.Equals(textOf(i), text, StringComparison.OrdinalIgnoreCase))
            ?? items.FirstOrDefault(i => textOf(i)?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
            ?? (int.TryParse(text, out _) ? Nth(items, text) : null);

        static T Nth<T>(IList<T> items, string number) where T : class =>
            int.TryParse(number, out var n) && n >= 1 && n <= items.Count ? items[n - 1] : null;

        /// <summary>Taps the target with the text; the error if there is none or it is disabled.</summary>
        static string Act(IList<(string Text, Action Act)> targets, string verb, string text)
        {
            var target = targets.FirstOrDefault(t => string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase));
            if (target.Act == null)
            {
                target = targets.FirstOrDefault(t => t.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            if (target.Act == null || target.Act == ScreenReader.Refused)
            {
                return target.Act == null ? "nothing to " + verb + ": " + text : target.Text + " is disabled";
            }
            target.Act();
            return null;
        }

        /// <summary>Moves the device's clock on, letting each timer due on the way fire and its work settle.</summary>
        void Wait(TimeSpan time)
        {
            // This wait never sleeps for the given time. It stops at each timer that falls due
            // before the end, settles, and then moves the clock the rest of the way. For example,
            // waiting 5 s with timers due in 1 s and 3 s moves 1 s, settles, moves 2 s, settles,
            // then moves the last 2 s.
            var end = UI.Now + time;
            while (UI.NextTimer is TimeSpan due && due <= end)
            {
                UI.Skip(due > UI.Now ? due - UI.Now : TimeSpan.Zero);
                Settle();
            }
            if (end > UI.Now)
            {
                UI.Skip(end - UI.Now);
            }
        }

        /// <summary>Waits until the app's work is done for a short while (at most 30 s).</summary>
        static void Settle()
        {
            // A real phone keeps running while the person acts. Here every command instead waits
            // until the UI thread, HTTP requests, marked threads and the thread pool have all been
            // quiet for 200 ms in a row. It gives up after 30 s even if work is still going.
            var total = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (quiet.ElapsedMilliseconds < 200 && total.Elapsed.TotalSeconds < 30)
            {
                if (!Work.Idle)
                {
                    quiet.Restart();
                }
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// The app's work off the UI thread: HTTP requests in flight (HttpClient's diagnostic events), threads running
        /// work that the UI thread started (an AsyncLocal mark flows with it into tasks, continuations and timers),
        /// and work queued for the thread pool.
        /// </summary>
        class Work : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            static readonly AsyncLocal<object> Mark = new AsyncLocal<object>(OnSwitch);
            [ThreadStatic] static bool _running;
            static int _requests, _threads;
            static IDisposable _subscription;

            public static bool Idle => UI.IsIdle && Volatile.Read(ref _requests) == 0 && Volatile.Read(ref _threads) == 0 && ThreadPool.PendingWorkItemCount == 0;

            public static void Start()
            {
                _subscription = _subscription ?? DiagnosticListener.AllListeners.Subscribe(new Work());
                UI.Invoke(() => Mark.Value = Mark);
            }

            static void OnSwitch(AsyncLocalValueChangedArgs<object> e)
            {
                if (e.ThreadContextChanged && !UI.IsCurrent && (e.CurrentValue != null) != _running)
                {
                    _running = !_running;
                    Interlocked.Add(ref _threads, _running ? 1 : -1);
                }
            }

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this);
                }
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                {
                    Interlocked.Increment(ref _requests);
                }
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Interlocked.Decrement(ref _requests);
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }
}
