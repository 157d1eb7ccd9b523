// Stand-in for the Android platform's part of Xamarin.Forms, headless: screen size and idiom, page layout,
// Appearing/Disappearing, the exported page renderers, and the dialogs the person at the device answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Screen
    {
        static readonly object Subscriber = new object();
        static readonly List<object> _dialogs = new List<object>();
        static readonly Dictionary<Page, PageRenderer> _renderers = new Dictionary<Page, PageRenderer>();
        static readonly HashSet<Page> _roots = new HashSet<Page>();
        static readonly HashSet<FlyoutPage> _split = new HashSet<FlyoutPage>();
        static List<Page> _shown = new List<Page>();
        static Application _application;
        static bool _configured;

        static Screen()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, "Xamarin.SendAlert", (page, args) => AddDialog(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, "Xamarin.SendActionSheet", (page, args) => AddDialog(args));
            MainThread.AfterEach = Update;
        }

        /// <summary>The screen in device-independent pixels.</summary>
        public static Size Size { get; private set; }

        public static FormsAppCompatActivity Activity { get; private set; }

        /// <summary>The pages on screen (shown, pushed, the flyout and its detail, the top modal), outermost first.</summary>
        public static IReadOnlyList<Page> Pages => _shown;

        /// <summary>Open alerts and action sheets (AlertArguments, ActionSheetArguments), the last one on top.</summary>
        public static IReadOnlyList<object> Dialogs
        {
            get
            {
                lock (_dialogs)
                {
                    return _dialogs.ToList();
                }
            }
        }

        /// <summary>The hardware: a phone (360x640) or a tablet (800x1280), in portrait.</summary>
        public static void Configure(bool tablet)
        {
            Size = tablet ? new Size(800, 1280) : new Size(360, 640);
            Device.SetIdiom(tablet ? TargetIdiom.Tablet : TargetIdiom.Phone);
            Device.Info = new Info();
            _configured = true;
        }

        internal static void Init()
        {
            if (!_configured)
            {
                Configure(false);
            }
        }

        /// <summary>Swaps width and height; the pages on screen are laid out again.</summary>
        public static void Rotate()
        {
            Size = new Size(Size.Height, Size.Width);
            Device.Info.CurrentOrientation = Size.Width > Size.Height ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            Update();
        }

        internal static void Load(FormsAppCompatActivity activity, Application application)
        {
            Unload();
            Activity = activity;
            _application = application;
            application.SendStart();
            Update();
        }

        /// <summary>The activity's pages leave the screen, as when it stops.</summary>
        internal static void Unload()
        {
            foreach (var page in Enumerable.Reverse(_shown))
            {
                page.SendDisappearing();
            }
            _shown = new List<Page>();
            _application = null;
            lock (_dialogs)
            {
                _dialogs.Clear();
            }
        }

        static void AddDialog(object args)
        {
            lock (_dialogs)
            {
                _dialogs.Add(args);
            }
        }

        /// <summary>Presses a button of the dialog on top; false when it has no such button.</summary>
        public static bool Answer(string button)
        {
            var top = Dialogs.LastOrDefault();
            bool Is(string text) => text != null && string.Equals(text, button, StringComparison.OrdinalIgnoreCase);
            switch (top)
            {
                case AlertArguments alert when Is(alert.Accept) || Is(alert.Cancel):
                    Close(top);
                    alert.SetResult(Is(alert.Accept));
                    return true;
                case ActionSheetArguments sheet when Is(sheet.Cancel) || Is(sheet.Destruction) || sheet.Buttons.Any(Is):
                    Close(top);
                    sheet.SetResult(new[] { sheet.Cancel, sheet.Destruction }.Concat(sheet.Buttons).First(Is));
                    return true;
            }
            return false;
        }

        internal static bool CancelDialog()
        {
            var top = Dialogs.LastOrDefault();
            if (top == null)
            {
                return false;
            }
            Close(top);
            if (top is AlertArguments alert)
            {
                alert.SetResult(false);
            }
            else
            {
                ((ActionSheetArguments)top).SetResult(null);
            }
            return true;
        }

        static void Close(object dialog)
        {
            lock (_dialogs)
            {
                _dialogs.Remove(dialog);
            }
        }

        static IReadOnlyList<Page> Roots => new[] { _application.MainPage }.Concat(_application.NavigationProxy.ModalStack).ToList();

        internal static bool SendBackButtonPressed() => _application?.MainPage != null && Roots.Last().SendBackButtonPressed();

        /// <summary>What the renderers do after each piece of UI work: enable and lay out new pages, send Appearing and Disappearing.</summary>
        static void Update()
        {
            // Appearing and Disappearing are settled here in up to ten passes after each piece of
            // main-thread work, rerunning while the shown pages keep changing. On Android,
            // renderers send them as native views attach and detach.
            for (var i = 0; i < 10 && _application?.MainPage != null && Step(); i++)
            {
            }
        }

        static bool Step()
        {
            var roots = Roots;
            foreach (var root in roots)
            {
                if (_roots.Add(root))
                {
                    Enable(root);
                    root.DescendantAdded += (sender, e) => Enable(e.Element);
                }
                Layout(root);
            }
            var shown = new List<Page>();
            Collect(roots.Last(), shown);
            if (shown.SequenceEqual(_shown))
            {
                return false;
            }
            var old = _shown;
            _shown = shown;
            foreach (var page in Enumerable.Reverse(old).Except(shown))
            {
                page.SendDisappearing();
            }
            var added = shown.Except(old).ToList();
            foreach (var page in added.Where(p => !_renderers.ContainsKey(p)))
            {
                if (Registrar.Registered.GetHandlerTypeForObject(page) is Type type && typeof(PageRenderer).IsAssignableFrom(type))
                {
                    var renderer = (PageRenderer)Activator.CreateInstance(type, Activity);
                    _renderers[page] = renderer;
                    renderer.SetElement(page);
                }
            }
            foreach (var page in added)
            {
                page.SendAppearing();
            }
            return true;
        }

        static void Enable(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Enable(child);
            }
        }

        static void Collect(Page page, List<Page> shown)
        {
            if (page == null)
            {
                return;
            }
            shown.Add(page);
            if (page is FlyoutPage flyout)
            {
                Collect(flyout.Flyout, shown);
                Collect(flyout.Detail, shown);
            }
            else if (page is IPageContainer<Page> container)
            {
                Collect(container.CurrentPage, shown);
            }
        }

        static void Layout(Page page)
        {
            var bounds = new Rectangle(Point.Zero, Size);
            if (page is FlyoutPage flyout)
            {
                IFlyoutPageController controller = flyout;
                var split = controller.ShouldShowSplitMode;
                if (split != _split.Contains(flyout))
                {
                    // As the drawer does: locked open while split, closed when it becomes a popover.
                    controller.CanChangeIsPresented = true;
                    flyout.IsPresented = split;
                    controller.CanChangeIsPresented = !split;
                    if (!_split.Add(flyout))
                    {
                        _split.Remove(flyout);
                    }
                }
                var width = Math.Min(320, Size.Width - 56);
                controller.FlyoutBounds = new Rectangle(0, 0, width, Size.Height);
                controller.DetailBounds = split ? new Rectangle(width, 0, Size.Width - width, Size.Height) : bounds;
            }
            if (page.Bounds != bounds)
            {
                page.Layout(bounds);
            }
        }

        class Info : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(Size.Width * ScalingFactor, Size.Height * ScalingFactor);
            public override Size ScaledScreenSize => Size;
            /// <summary>
            /// The scaling factor is fixed at 2 in this stub, whereas Android takes it from the
            /// display density. So on a phone, PixelScreenSize is always 720x1280.
            /// </summary>
            public override double ScalingFactor => 2;
        }
    }

    class PlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !MainThread.Instance.IsCurrent;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// This is always Light, whereas Android reports the system's dark or light mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Instance.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => MainThread.Instance.StartTimer(interval, callback);

        public Ticker CreateTicker() => new UiTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body:
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new Store();

        /// <summary>
        /// No browser or app is opened here; the URI only goes to Activity.Shown, whereas Android
        /// starts an activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => global::Android.App.Activity.RaiseShown("Opened " + uri);

        public void QuitApplication() => throw new NotSupportedException();

        /// <summary>A native view's size: text at 8 by 20 per character and line, fixed sizes for the rest.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double Width(double natural) => Math.Min(natural, widthConstraint);
            switch (view)
            {
                case Label label:
                    var length = (label.FormattedText?.ToString() ?? label.Text ?? "").Length * 8.0;
                    var width = Width(Math.Max(length, 1));
                    return new SizeRequest(new Size(width, 20 * Math.Max(1, Math.Ceiling(length / width))));
                case Button button:
                    return new SizeRequest(new Size(Width((button.Text ?? "").Length * 8 + 32), 48));
                case Entry _:
                case Editor _:
                case Picker _:
                case DatePicker _:
                case SearchBar _:
                    return new SizeRequest(new Size(Width(200), 48));
                case Switch _:
                    return new SizeRequest(new Size(52, 32));
                case WebView _:
                    return new SizeRequest(new Size(Width(300), Math.Min(300, heightConstraint)));
                default:
                    return new SizeRequest(new Size(Width(40), Math.Min(40, heightConstraint)));
            }
        }

        /// <summary>The app's private files, in .NET's isolated storage as on Android.</summary>
        class Store : IIsolatedStorageFile
        {
            readonly IsolatedStorageFile _store = IsolatedStorageFile.GetUserStoreForApplication();

            public Task CreateDirectoryAsync(string path) => Task.Run(() => _store.CreateDirectory(path));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(_store.DirectoryExists(path));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(_store.FileExists(path));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(_store.GetLastWriteTime(path));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(_store.OpenFile(path, mode, access, share));
        }

        class UiTicker : Ticker
        {
            Timer _timer;

            /// <summary>
            /// The ticker runs on a 16 ms thread-pool timer that posts its signals to MainThread,
            /// whereas Android drives animation ticks from the display's frame callbacks.
            /// </summary>
            protected override void EnableTimer() => _timer = new Timer(_ => MainThread.Instance.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => _timer?.Dispose();
        }
    }
}
