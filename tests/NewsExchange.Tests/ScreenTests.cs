/*
 * Drives the app screen by screen through text commands and checks the screen text each command
 * returns. Most tests open a Phone from the shared AppFixture, send commands such as type, tap,
 * answer, pick and back through Run, and assert on the returned text, often in sequence through
 * InOrder. Device instead starts Device.dll as a process of its own and splits its output into one
 * screen per command. Passing the same data folder to a later start lets it see the stored token,
 * news and log file, and each FakeServer lambda maps a request path to a status and body.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NewsExchangeCommon.Core;
using NewsExchangeDevice;
using Plugin.FirebasePushNotification;
using Xunit;

namespace NewsExchange.Tests
{
    /// <summary>What a person does on each screen, driven from the device against the backend stand-in.</summary>
    [Collection("app")]
    public class ScreenTests
    {
        /// <summary>
        /// Text the tests expect where a FakeServer lambda answers a request with status 0.
        /// </summary>
        const string TimeOut = "Connection time out! Please try again.";
        /// <summary>
        /// Login body that FakeServer lambdas return so the app gets past login against their
        /// server.
        /// </summary>
        const string Token = @"{""username"":""demo"",""token"":""t""}";
        /// <summary>
        /// xUnit passes this in for the "app" collection, and every test here shares the one
        /// instance; test classes in one collection don't run in parallel with each other.
        /// </summary>
        readonly AppFixture app;

        public ScreenTests(AppFixture app) => this.app = app;

        /// <summary>
        /// Opens the app with the optional data folder and backend URL, logs in as demo and answers
        /// Ok to the disclaimer that LOG IN brings up, so screen is the news list. The caller owns
        /// the returned Phone and must dispose it.
        /// </summary>
        Phone LogIn(out string screen, string data = null, string backend = null)
        {
            var phone = app.Open(out _, data, backend);
            phone.Run("type USERNAME = demo");
            phone.Run("type PASSWORD = demo123");
            phone.Run("tap LOG IN");
            screen = phone.Run("answer Ok");
            return phone;
        }

        /// <summary>Asserts that each text shows, each after the one before.</summary>
        static void InOrder(string screen, params string[] texts)
        {
            // Each search starts just past the end of the previous match, so the texts must appear
            // in this order without overlapping; after "Log in" is found at 0, the next search
            // starts at 6. Ordinal comparison keeps it case-sensitive and independent of culture.
            var at = 0;
            foreach (var text in texts)
            {
                var found = screen.IndexOf(text, at, StringComparison.Ordinal);
                Assert.True(found >= 0, $"\"{text}\" not found after position {at} of:\n{screen}");
                at = found + text.Length;
            }
        }

        /// <summary>Runs the device as a process of its own, as README starts it: its first screen, then the screen after each command.</summary>
        static string[] Device(string backend, string idiom, string data, params string[] commands)
        {
            // Uses the dotnet host named by DOTNET_HOST_PATH when it is set and falls back to
            // dotnet on the path; the quotes keep a Device.dll path with spaces as one argument.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Device.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // These variables carry the backend URL, the idiom (phone or tablet in these tests)
            // and the data folder to the device.
            start.Environment["NEWSEXCHANGE_BACKEND"] = backend;
            start.Environment["NEWSEXCHANGE_IDIOM"] = idiom;
            start.Environment["NEWSEXCHANGE_DATA"] = data;
            using var device = Process.Start(start);
            // All commands go in at once, one per line, ending with quit; closing the input lets
            // the process finish so ReadToEnd returns.
            device.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            device.StandardInput.Close();
            // Output is read to the end before WaitForExit, since waiting first could block once
            // the output pipe fills.
            var output = device.StandardOutput.ReadToEnd();
            device.WaitForExit();
            // Splitting at each new prompt gives element 0 for the first screen and element i for
            // the screen after command i; with commands pull and wait 6, element 1 is the screen
            // after pull.
            return output.Split("\n$ ");
        }

        /// <summary>
        /// Counts log lines naming the path; escaping keeps the ? in "/news?" literal, and because
        /// . stops at a line end, a line counts once even if the path appears twice in it.
        /// </summary>
        static int Calls(string data, string path) => Regex.Matches(File.ReadAllText(Path.Combine(data, "NewsExchange.log")), "Calling .*" + Regex.Escape(path)).Count;

        [Fact]
        public void StartShowsTheLoginScreenWithTheAppVersion()
        {
            using var phone = app.Open(out var screen);
            InOrder(screen, "Log in", "entry \"USERNAME\"", "entry \"PASSWORD\"", "[LOG IN]", "[SIGN UP]", "v" + ContextHelper.APP_VERSION);
        }

        [Fact]
        public void LogInNeedsTheRightPasswordAndTheDisclaimer()
        {
            using var phone = app.Open(out _);
            phone.Run("type USERNAME = demo");
            phone.Run("type PASSWORD = wrong");
            phone.Run("tap LOG IN");
            // The disclaimer comes first and is answered Ok; only then is the wrong password
            // refused in the error dialog, which OK closes.
            InOrder(phone.Run("answer Ok"), "-- Error --", "Credentials Error");
            phone.Run("answer OK");
            phone.Run("type PASSWORD = demo123");
            // With the right password the disclaimer shows again, so it comes on every tap of LOG
            // IN.
            Assert.Contains("-- Disclaimer --", phone.Run("tap LOG IN"));
            var screen = phone.Run("answer Cancel");
            Assert.Contains("[LOG IN]", screen);
            // Dialogs show as "--" lines, so after Cancel none may be left.
            Assert.DoesNotContain("--", screen);
            phone.Run("tap LOG IN");
            InOrder(phone.Run("answer Ok"), "== News ==", "EU-LEADERS-AGREE-ON-JOINT-EN");
        }

        [Fact]
        public void AStoredTokenSignsInAtStart()
        {
            var data = AppFixture.NewFolder();
            // Logging in once stores the token in this folder; the Phone is disposed straight
            // away.
            LogIn(out _, data).Dispose();
            // A token login that the server fails keeps the token for the next start.
            using (var server = new FakeServer(p => (500, "")))
            using (app.Open(out var failed, data, server.Url))
            {
                Assert.Contains("[LOG IN]", failed);
            }
            // Nothing is typed here, so the news list on the first screen shows that the token
            // survived the failed start.
            using var phone = app.Open(out var screen, data);
            InOrder(screen, "== News ==", "EU-LEADERS-AGREE-ON-JOINT-EN");
        }

        [Fact]
        public void TheEyeShowsAndHidesThePassword()
        {
            using var phone = app.Open(out _);
            // The password shows as asterisks until ic_eye_hide reveals it, and ic_eye masks it
            // again.
            Assert.Contains("entry \"PASSWORD\": ******", phone.Run("type PASSWORD = secret"));
            Assert.Contains("entry \"PASSWORD\": secret", phone.Run("tap icon ic_eye_hide"));
            Assert.Contains("entry \"PASSWORD\": ******", phone.Run("tap icon ic_eye"));
        }

        [Fact]
        public void SignUpShowsTheSignInPageAndOpensItInTheBrowser()
        {
            using var phone = app.Open(out _);
            // SIGN UP opens the Sign In page with the sign-up address in a web view;
            // open_in_browser hands the same address to the browser.
            InOrder(phone.Run("tap SIGN UP"), "== Sign In ==", "web https://sso.newsportal.example/auth/XUI/#/new-user/");
            Assert.Contains("* Opened https://sso.newsportal.example/auth/XUI/#/new-user/", phone.Run("tap open_in_browser"));
        }

        [Fact]
        public void NewsListFiltersPagesRefreshesAndPolls()
        {
            var data = AppFixture.NewFolder();
            using (LogIn(out var screen, data))
            {
                // The first page runs from NX1001 to DESIGN-WEEK, each with a relative time, and
                // AID-CONVOY, which "more" brings later, is not on it.
                InOrder(screen, "~/thumbnail/NX1001/0", "EU-LEADERS-AGREE-ON-JOINT-EN", "m ago", "~/thumbnail/NX1010/0", "DESIGN-WEEK");
                // A thumbnail of at least one byte shows the image was loaded, not left empty.
                Assert.Matches(@"NX1001/0 \([1-9]\d* bytes\)", screen);
                Assert.DoesNotContain("AID-CONVOY", screen);
            }
            // Another device process on the same folder opens with the news that the first one stored.
            var (calls, token) = (0, @"{""token"":""" + ContextHelper.AccessToken().Result + @"""}");
            using (var server = new FakeServer(p => p.Contains("/login") ? (200, token) : p.Contains("/news") ? (calls++ == 0 ? 500 : 0, "") : (404, "")))
            {
                // screens[0] is the start, where the stored news stays despite the 500; screens[1]
                // follows pull, the second request, and shows the time-out; screens[2] follows
                // wait 6 and no longer does.
                var screens = Device(server.Url, "phone", data, "pull", "wait 6");
                Assert.Contains("EU-LEADERS-AGREE-ON-JOINT-EN", screens[0]);
                Assert.Contains(TimeOut, screens[1]);
                Assert.DoesNotContain(TimeOut, screens[2]);
            }
            using (var phone = app.Open(out _, data))
            {
                // "more" appends the next page after DESIGN-WEEK, the last item of the first page.
                InOrder(phone.Run("more"), "DESIGN-WEEK", "AID-CONVOY-REACHES-NORTHERN-");
                var before = Calls(data, "/news?");
                phone.Run("pull");
                Assert.Equal(before + 1, Calls(data, "/news?"));
                // Shown again within the minute, the list still polls once a minute.
                phone.Run("tap DESIGN-WEEK");
                phone.Run("back");
                before = Calls(data, "/news?");
                phone.Run("wait 61");
                // One request, not two, shows that showing the list again started no second poll.
                Assert.Equal(before + 1, Calls(data, "/news?"));
                // A pick names the picker by the value it shows, here TODAY; the upcoming period
                // puts DERBY and SUMMIT before EU-LEADERS.
                InOrder(phone.Run("pick TODAY = 1 DAY UPCOMING"), "DERBY-MATCH-HIGHLIGHTS-FEED", "SUMMIT-CLOSING-STATEMENTS", "EU-LEADERS");
                phone.Run("tap TYPE");
                // The newline after ALL checks that ALL is no longer marked selected once SPORT
                // is.
                InOrder(phone.Run("tap SPORT"), "- ALL\n", "- SPORT (selected)");
                var screen = phone.Run("tap outside");
                // Tapping outside closes the list without applying it: no Ok button is left and
                // the unfiltered news still shows.
                Assert.DoesNotContain("[Ok]", screen);
                Assert.Contains("EU-LEADERS", screen);
                phone.Run("tap TYPE");
                // SPORT is not tapped again, so the choice made before tapping outside was kept,
                // and Ok applies it.
                screen = phone.Run("tap Ok");
                InOrder(screen, "CUP-FINAL-ENDS-IN-DRAMATIC-P", "TEENAGER-REACHES-FIRST-TENNI");
                Assert.DoesNotContain("EU-LEADERS", screen);
                phone.Run("tap search");
                Assert.Contains("[MIDDLE-EAST]", phone.Run("tap CATEGORIES"));
            }
        }

        [Fact]
        public void NewsDetailsShowTheItemItsVideoAndDownloadIt()
        {
            using var phone = LogIn(out _);
            var screen = phone.Run("tap EU-LEADERS");
            // The details open titled EUROPE with the video already playing, followed by the
            // item's texts and the DOPESHEET button, whose text stays hidden until tapped.
            InOrder(screen, "== EUROPE ==", "[media ~/video/NX1001/mp4 (Playing)]", "EU-LEADERS-AGREE-ON-JOINT-EN", "ELTATIA", "Brussels, NEXA", "Nexa News", "[DOPESHEET]");
            Assert.DoesNotContain("Pictures filmed", screen);
            // The first fullscreen tap hides LEAD and the second brings it back; back also leaves
            // fullscreen, which the next tap enters again.
            Assert.DoesNotContain("LEAD", phone.Run("tap fullscreen"));
            Assert.Contains("LEAD", phone.Run("tap fullscreen"));
            phone.Run("tap fullscreen");
            Assert.Contains("LEAD", phone.Run("back"));
            Assert.DoesNotContain("LEAD", phone.Run("tap fullscreen"));
            phone.Run("back");
            Assert.Contains("filmed in Brussels.Sound: natural", phone.Run("tap DOPESHEET"));
            // A double tap copies the text to the clipboard and shows a toast.
            InOrder(phone.Run("doubletap Brussels, NEXA"), "* Toast: Clipboard: Text successfully copied", "* Clipboard: Brussels, NEXA");
            phone.Run("tap media");
            // The first download asks for storage access and starts only after two answers of
            // Allow.
            Assert.Contains("Allow the app to access your storage?", phone.Run("tap download"));
            phone.Run("answer Allow");
            InOrder(phone.Run("answer Allow"), "* Toast: Download started", "* Toast: Download finished for file NX1001.mp4");
            phone.Run("tap media");
            // Downloading the same file again asks before overwriting, and Yes downloads it anew.
            Assert.Contains("Video already downloaded. Do you want to overwrite ?", phone.Run("tap download"));
            Assert.Contains("* Toast: Download finished for file NX1001.mp4", phone.Run("answer Yes"));
            phone.Run("back");
            // This item's video shows as a web embed of its player, not as media.
            Assert.Contains("web embeds https://social.news-exchange.example/player/EYE4410", phone.Run("tap SOCIAL-VIDEO-SHOWS"));
        }

        [Fact]
        public void SearchFindsPagesFiltersAndOpensResults()
        {
            // A results page that timed out is asked for again by the next load.
            var pages = 0;
            // Login gets Token, anything but a text search gets 404, the first page gets two items
            // named first, and offset=10 gets status 0 once and one item named late after that.
            using (var server = new FakeServer(p => p.Contains("/login") ? (200, Token) : !p.Contains("text=") ? (404, "")
                : !p.Contains("offset=10") ? (200, FakeServer.News(("first", 2))) : (pages++ == 0 ? 0 : 200, FakeServer.News(("late", 1)))))
            using (var slow = LogIn(out _, null, server.Url))
            {
                slow.Run("tap search");
                slow.Run("type Full Text Search = x");
                Assert.Contains("thumbnail/first/0", slow.Run("tap Search"));
                // The first "more" gets status 0 and adds nothing; the second asks for the same
                // page again and shows late.
                Assert.DoesNotContain("thumbnail/late/0", slow.Run("more"));
                Assert.Contains("thumbnail/late/0", slow.Run("more"));
            }
            using var phone = LogIn(out _);
            phone.Run("tap search");
            phone.Run("tap CATEGORIES");
            phone.Run("tap EUROPE");
            var screen = phone.Run("tap Search");
            // The EUROPE results come in this order, leave out CUP-FINAL, and hold AFTERMATH back
            // for the next page.
            InOrder(screen, "== Results ==", "EU-LEADERS", "AVALANCHE", "FOREIGN-MINISTERS-PRESS-CONF", "LAST-SHEPHERDS");
            Assert.DoesNotContain("CUP-FINAL", screen);
            Assert.DoesNotContain("AFTERMATH", screen);
            Assert.Contains("AFTERMATH-OF-HARBOUR-WAREHOU", phone.Run("more"));
            // Typing text searches again at once, narrowing the EUROPE results to the border item.
            screen = phone.Run("type Full Text Search = border");
            Assert.Contains("BORDER-CROSSING-REOPENS-AFTE", screen);
            Assert.DoesNotContain("EU-LEADERS", screen);
            InOrder(phone.Run("tap BORDER-CROSSING"), "BORDER-CROSSING-REOPENS-AFTE", "LEAD", "Sarajevo, BALKANTV");
            phone.Run("back");
            // Two backs lead from the details through the results to the search page, where the
            // categories change to MIDDLE-EAST.
            phone.Run("back");
            phone.Run("tap EUROPE");
            phone.Run("tap MIDDLE-EAST");
            Assert.Contains("AID-CONVOY-REACHES-NORTHERN-", phone.Run("tap Search"));
            Assert.Contains("== News ==", phone.Run("tap Cancel"));
            phone.Run("tap search");
            phone.Run("type Full Text Search = rail line");
            phone.Run("tap TYPES");
            phone.Run("tap EVF");
            phone.Run("tap SOURCE");
            phone.Run("pick Source = ALPINA");
            phone.Run("tap DATES");
            // Date entries take yyyy-MM-dd; yesterday to tomorrow keeps the avalanche item while
            // the earthquake and tennis items are filtered out.
            phone.Run("date 1 = " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            phone.Run("date 2 = " + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
            screen = phone.Run("tap Search");
            Assert.Contains("AVALANCHE-BLOCKS-MAIN-ALPINE", screen);
            Assert.DoesNotContain("STRONG-EARTHQUAKE", screen);
            Assert.DoesNotContain("TEENAGER", screen);
        }

        [Fact]
        public void LiveShowsTheFourChannelsAndTheirStreams()
        {
            var data = AppFixture.NewFolder();
            using (var phone = LogIn(out _, data))
            {
                phone.Run("menu");
                InOrder(phone.Run("tap LIVE"), "== Live ==", "VELVERIX 1", "VELVERIX 2", "VELVERIX 3", "BRIDAREL");
                // Each channel opens its stream as a web embed of its own playlist address.
                Assert.Contains("web embeds https://live.news-exchange.example/channel3/index.m3u8", phone.Run("tap VELVERIX 3"));
                phone.Run("back");
                Assert.Contains("web embeds https://live.news-exchange.example/channel4/index.m3u8", phone.Run("tap BRIDAREL"));
            }
            // Against a server that answers 404 to everything but login and news, tapping a
            // channel shows the stream loading error.
            using var server = new FakeServer(p => p.Contains("/login") ? (200, Token) : p.Contains("/news") ? (200, "[]") : (404, ""));
            using (var phone = app.Open(out _, data, server.Url))
            {
                phone.Run("menu");
                phone.Run("tap LIVE");
                Assert.Contains("Impossible to load streaming video", phone.Run("tap VELVERIX 1"));
            }
        }

        [Fact]
        public void OutlooksFollowThePeriodTheTypeAndCustomDates()
        {
            // Outlook headings show dates as dd/MM/yyyy while the date command takes yyyy-MM-dd.
            string Day(int days) => DateTime.Today.AddDays(days).ToString("dd/MM/yyyy");
            using var phone = LogIn(out _);
            phone.Run("menu");
            InOrder(phone.Run("tap OUTLOOKS"), "== Outlooks ==", $"web Outlook / Outlook ALL {Day(0)} - {Day(0)}", "EU summit, second day");
            // NEXT 7 DAYS counts today, so it ends six days on: from the 1st it runs to the 7th.
            Assert.Contains($"Outlook ALL {Day(0)} - {Day(6)}", phone.Run("pick TODAY = NEXT 7 DAYS"));
            var screen = phone.Run("pick ALL = SPORT");
            InOrder(screen, $"Outlook SPORT {Day(0)} - {Day(6)}", "Cup semi-final", "Cycling tour");
            Assert.DoesNotContain("EU summit", screen);
            // The picker is now named NEXT after the last pick; the custom dates take effect
            // through Search.
            phone.Run("pick NEXT = CUSTOM DATES");
            phone.Run("date 1 = " + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
            phone.Run("date 2 = " + DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"));
            screen = phone.Run("tap Search");
            InOrder(screen, $"Outlook SPORT {Day(1)} - {Day(2)}", "Cycling tour, mountain stage");
            Assert.DoesNotContain("Cup semi-final", screen);
            Assert.Contains("Impossible to load outlook", phone.Run("pick CUSTOM = TOMORROW"));
        }

        [Fact]
        public void NotificationsListTheAlertsAndSetTheTopics()
        {
            var data = AppFixture.NewFolder();
            using (var phone = LogIn(out _, data))
            {
                phone.Run("menu");
                var screen = phone.Run("tap NOTIFICATIONS");
                InOrder(screen, "== Notifications ==", "- ELTATIA: avalanche blocks main Alpine rail line", "- EVF: earthquake coverage", "- ELTATIA: weekend rota published");
                Assert.DoesNotContain("switch", screen);
                InOrder(phone.Run("tap ic_settings_white"), "ELTATIA Notifications (Alerts)", "switch 1: off", "EVF Notifications (Videos)", "switch 2: off");
                phone.Run("toggle 2");
                // Toggling the second switch subscribes to evf alone; with both on, the current
                // topic is Topics.All.
                Assert.Equal(new[] { "evf" }, CrossFirebasePushNotification.Current.SubscribedTopics);
                phone.Run("toggle 1");
                Assert.Equal(FirebaseNotificationManager.Topics.All, FirebaseNotificationManager.GetCurrentTopic().Result);
            }
            var alerts = 0;
            // Alerts get status 0 on the first request and 401 on the next.
            using var server = new FakeServer(p => p.Contains("/login") ? (200, Token) : p.Contains("/news") ? (200, "[]")
                : (p.Contains("/eltatiaAlerts") ? (alerts++ == 0 ? 0 : 401) : 404, ""));
            using (var phone = app.Open(out _, data, server.Url))
            {
                phone.Run("menu");
                // The first visit gets status 0 and shows the time-out message.
                Assert.Contains(TimeOut, phone.Run("tap NOTIFICATIONS"));
                // A fetch that fails otherwise ends the loading too.
                phone.Run("menu");
                Assert.DoesNotContain("Loading...", phone.Run("tap NOTIFICATIONS"));
            }
        }

        [Fact]
        public void TheBellSetsTheTopicsAndChecksTheDevice()
        {
            using var phone = LogIn(out var screen);
            Assert.Contains("toolbar: [notification_off] [search]", screen);
            InOrder(phone.Run("tap notification_off"), "ELTATIA Notifications (Alerts)", "switch 1: off", "switch 2: off");
            phone.Run("toggle 1");
            phone.Run("toggle 2");
            // With both on, the subscribed topics are eltatia and evf, in that order.
            Assert.Equal(new[] { "eltatia", "evf" }, CrossFirebasePushNotification.Current.SubscribedTopics);
            screen = phone.Run("tap notification_off");
            // Tapping the bell again hides the switches, and its icon becomes notification_on with
            // both topics and notification_evf with only evf.
            Assert.Contains("[notification_on]", screen);
            Assert.DoesNotContain("switch", screen);
            phone.Run("tap notification_on");
            phone.Run("toggle 1");
            Assert.Contains("[notification_evf]", phone.Run("tap notification_on"));
            // Blocks notifications on the device, so the next bell tap finds them not allowed.
            phone.Run("notifications off");
            try
            {
                // With notifications blocked, the bell turns off, says so, opens the app's
                // notification settings and drops every topic.
                InOrder(phone.Run("tap notification_evf"), "[notification_off]", "Notifications are not allowed on your device",
                    "* Started android.settings.APP_NOTIFICATION_SETTINGS");
                Assert.Empty(CrossFirebasePushNotification.Current.SubscribedTopics);
                // Allowed again in the settings, the list enables the bar when it shows again.
                phone.Run("notifications on");
                phone.Run("tap EU-LEADERS");
                screen = phone.Run("back");
                Assert.Contains("switch 1: off\n", screen);
                Assert.DoesNotContain("not allowed", screen);
            }
            finally
            {
                // Allows notifications again even when an assertion above fails.
                phone.Run("notifications on");
            }
        }

        [Fact]
        public void PreferencesOpenTheAppSettings()
        {
            using var phone = LogIn(out _);
            InOrder(phone.Run("menu"), "-- menu --", "demo", "NEWS", "LIVE", "OUTLOOKS", "NOTIFICATIONS", "PREFERENCES", "ABOUT", "LOGOUT");
            // PREFERENCES opens the system details settings for the app's package.
            Assert.Contains("* Started android.settings.APPLICATION_DETAILS_SETTINGS package:com.newsexchange.app", phone.Run("tap PREFERENCES"));
        }

        [Fact]
        public void AboutShowsTheUsageAgreement()
        {
            using var phone = LogIn(out _);
            phone.Run("menu");
            InOrder(phone.Run("tap ABOUT"), "== About ==", "Usage Agreement", "News Exchange App", "Thanks to all the projects");
        }

        [Fact]
        public void MenuContactsOpenPhoneAndEmail()
        {
            using var phone = LogIn(out _);
            phone.Run("menu");
            // The shown number loses its spaces in the tel: address.
            Assert.Contains("* Opened tel:+15550100", phone.Run("tap PHONE: +1 555 0100"));
            Assert.Contains("* Opened mailto:newsdesk@contact.example", phone.Run("tap EMAIL: newsdesk@contact.example"));
        }

        [Fact]
        public void LogoutClearsTokenUserAndTopics()
        {
            var data = AppFixture.NewFolder();
            using (var phone = LogIn(out _, data))
            {
                phone.Run("tap notification_off");
                phone.Run("toggle 1");
                phone.Run("menu");
                var screen = phone.Run("tap LOGOUT");
                // Logout returns to login with an empty username and, though a topic was on,
                // leaves no topics subscribed.
                InOrder(screen, "Log in", "entry \"USERNAME\": \n", "[LOG IN]");
                Assert.Empty(CrossFirebasePushNotification.Current.SubscribedTopics);
            }
            using (app.Open(out var screen, data))
            {
                // The same folder starts at login again, so logout also removed the stored token.
                InOrder(screen, "Log in", "entry \"USERNAME\": \n", "[LOG IN]");
            }
        }

        [Fact]
        public void APushNotificationOpensItsNewsOrTheAlerts()
        {
            using var phone = LogIn(out _);
            // A notification with an id opens that item's details, and back returns to the list
            // starting at NX1001; one without an id opens the notifications.
            InOrder(phone.Run("notify NX1005"), "RESEARCHERS-MAP-MELTING-GLAC", "EVNX", "Oslo, NORDTV");
            Assert.Contains("- image ~/thumbnail/NX1001/0", phone.Run("back"));
            InOrder(phone.Run("notify"), "== Notifications ==", "- ELTATIA: avalanche blocks main Alpine rail line");
        }

        [Fact]
        public void ATabletShowsListAndDetailsSideBySideInLandscape()
        {
            // screens[0] is the first screen, so screens[5] follows tap LIVE, screens[8] the first
            // tap EU-LEADERS after rotate, and screens[12] tap PARLIAMENT.
            var screens = Device(app.Url, "tablet", AppFixture.NewFolder(), "type USERNAME = demo", "type PASSWORD = demo123", "tap LOG IN", "answer Ok",
                "tap LIVE", "tap NEWS", "rotate", "tap EU-LEADERS", "tap SOCIAL-VIDEO", "tap EU-LEADERS", "tap SOCIAL-VIDEO", "tap PARLIAMENT");
            // In portrait the menu stands docked beside the page.
            InOrder(screens[5], "== Live ==", "-- menu --", "VELVERIX 1");
            Assert.DoesNotContain("Crash", screens[5]);
            Assert.Contains("== News ==", screens[6]);
            // In landscape the list and the chosen item's details show together.
            InOrder(screens[8], "== News ==", "AVALANCHE-BLOCKS-MAIN-ALPINE", "[media ~/video/NX1001/mp4 (Playing)]", "Brussels, NEXA");
            Assert.Contains("web embeds https://social.news-exchange.example/player/EYE4410", screens[9]);
            Assert.Contains("[media ~/video/NX1001/mp4 (Playing)]", screens[10]);
            // Choosing PARLIAMENT after the social video leaves no web embed behind.
            Assert.DoesNotContain("web embeds", screens[12]);
        }

        [Fact]
        public void TheActionBarShowsTheLastTitledPage()
        {
            using var phone = app.Open(out var screen);
            Assert.StartsWith("== ==", screen);
            Assert.StartsWith("== Sign In ==", phone.Run("tap SIGN UP"));
            var back = phone.Run("back");
            // Back on login, the bar keeps Sign In, the last page that had a title.
            Assert.StartsWith("== Sign In ==", back);
            Assert.Contains("[LOG IN]", back);
            phone.Run("type USERNAME = demo");
            phone.Run("type PASSWORD = demo123");
            phone.Run("tap LOG IN");
            Assert.StartsWith("== News ==", phone.Run("answer Ok"));
            Assert.StartsWith("== EUROPE ==", phone.Run("tap EU-LEADERS"));
            Assert.StartsWith("== News ==", phone.Run("back"));
        }

        [Fact]
        public void LogsAndHandledErrorsGoToTheLogFile()
        {
            var data = AppFixture.NewFolder();
            using var phone = app.Open(out _, data);
            phone.Run("type USERNAME = demo");
            // No password is typed, so the login call fails with 401 and is logged as an ERROR.
            phone.Run("tap LOG IN");
            phone.Run("answer Ok");
            var log = File.ReadAllText(Path.Combine(data, "NewsExchange.log"));
            Assert.Contains("| LogLevel : ERROR\t| Class : ExceptionHandling\t| Call failed with status code 401 (Unauthorized): GET " + app.Url + "login", log);
            phone.Run("answer OK");
            phone.Run("type PASSWORD = demo123");
            phone.Run("tap LOG IN");
            phone.Run("answer Ok");
            log = File.ReadAllText(Path.Combine(data, "NewsExchange.log"));
            // A successful login logs each call at INFO, here the first news page with limit=10.
            Assert.Contains("| LogLevel : INFO\t| Class : Calling \t| " + app.Url + "news?limit=10", log);
        }
    }
}
