/*
 * Wraps a MediaElement in a grid with two translucent overlay buttons, one for full screen at the
 * top left and one for download at the top right, and lets the host swap that grid for a
 * placeholder image. Tapping the grid shows the buttons, and a one-shot Device timer hides them
 * again; a counter makes sure only the newest timer counts. The full screen button moves the same
 * grid into a modal ContentPage and carries the playback position across. The page's Disappearing
 * handler moves the grid back. The host supplies DownloadAction, which the download tap invokes,
 * and sets Source to start playback.
 */
using System;
using System.Collections.Generic;
using InTheHand.Forms;
using Xamarin.Forms;

namespace NewsExchangeCommon.Views
{
    public partial class FullScreenMediaElement : ContentView
    {
        /// <summary>
        /// Captured when going full screen and written back to the player when the modal page
        /// appears.
        /// </summary>
        public TimeSpan LastPosition { get; set; }
        public MediaElement mediaElement { get; set; }
        /// <summary>
        /// Besides storing the flag, the setter shows or hides the download frame at once, so
        /// setting it to true while the overlay is hidden makes the download button appear on its
        /// own. The flag also decides whether later taps show that button.
        /// </summary>
        public bool IsDownloadButtonVisible
        {
            get
            {
                return _isDownloadButtonVisible;
            }
            set
            {
                _isDownloadButtonVisible = value;
                frameDownload.IsVisible = _isDownloadButtonVisible;
            }
        }
        public Action DownloadAction { get; set; }
        public string Source
        {
            set
            {
                // Write-only, and the string must be an absolute URI, since the Uri constructor
                // throws on null or on a relative path.
                mediaElement.Source = new Uri(value);
            }
        }
        public bool IsFullScreen { get; set; }
        public IDictionary<string, string> HttpHeaders
        {
            get
            {
                return mediaElement.HttpHeaders;
            }
        }
        private bool _isDownloadButtonVisible = true;
        private bool shouldContinueTimer = true;
        /// <summary>
        /// Counts overlay taps. Each tap's hide timer compares the number it captured against this
        /// field to tell whether a newer tap has superseded it.
        /// </summary>
        private int timerCount;

        private Frame frameFullScreen;
        private Frame frameDownload;
        private Grid grid;

        private Image noVideoImage;
        private ContentPage contentPage;

        public FullScreenMediaElement()
        {
            mediaElement = new MediaElement
            { 
                AutoPlay = true, 
                BackgroundColor = Color.Black, 
                KeepScreenOn = true,
                ShowsPlaybackControls = true
            };

            // Two rows (a 50 px button strip over a star row) and three columns (50 px, star, 50
            // px), so the buttons sit in the top corners while the player spans the whole grid.
            grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(50) },
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(50) },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(50) }
                }
            };

            frameFullScreen = new Frame
            {
                BackgroundColor = Color.FromHex("#88000000"),
                Padding = 5,
                Content = new Image
                {
                    Source = "fullscreen_white"
                }
            };

            frameFullScreen.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command((o) => ButtonFullScreen_Clicked()),
                });

            frameDownload = new Frame
            {
                BackgroundColor = Color.FromHex("#88000000"),
                Padding = 5,
                Content = new Image
                {
                    Source = "download_white"
                }
            };

            frameDownload.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command((o) => DownloadAction.Invoke()),
                });

            // Grid.Children.Add(view, left, top) takes the column before the row, so the download
            // frame at (2, 0) lands in the top right cell. The frames are added after the player,
            // so they draw above it.
            grid.Children.Add(mediaElement, 0, 0);
            Grid.SetRowSpan(mediaElement, 3);
            Grid.SetColumnSpan(mediaElement, 3);
            grid.Children.Add(frameFullScreen, 0, 0);
            grid.Children.Add(frameDownload, 2, 0);

            grid.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command((o) =>
                    {
                        // Shows the overlay buttons. The timer started below hides them again, unless
                        // a later tap started a newer one. The download button appears only while it
                        // is enabled.
                        shouldContinueTimer = false;
                        frameFullScreen.IsVisible = true;
                        if (_isDownloadButtonVisible)
                        {
                            frameDownload.IsVisible = true;
                        }
                        // Example: tap A sets timerCount to 1, and tap B a second later sets it to
                        // 2. When A's timer fires, 1 != 2, so it returns false without hiding
                        // anything, and B's timer hides the buttons three seconds after B.
                        var timer = ++timerCount;
                        Device.StartTimer(TimeSpan.FromSeconds(3), () => timer == timerCount && TimerFunc());
                        shouldContinueTimer = true;
                    })
                });

            noVideoImage = new Image
            {
                Source = "video_default_preview",
                Aspect = Aspect.AspectFill
            };

            Content = grid;

            InitializeComponent();

            // The buttons start out visible and are hidden after five seconds, unless tapped first.
            Device.StartTimer(TimeSpan.FromSeconds(5), () => timerCount == 0 && TimerFunc());
        }

        /// <summary>
        /// Returning false ends the Device timer, so every timer started in this class fires once.
        /// The hide step is skipped while shouldContinueTimer is false.
        /// </summary>
        private bool TimerFunc()
        {
            if(shouldContinueTimer)
            {
                frameFullScreen.IsVisible = false;
                frameDownload.IsVisible = false;
            }

            return false;
        }

        private void ButtonFullScreen_Clicked()
        {
            if (!IsFullScreen)
            {
                StartFullScreen();
                // Cleared when the page disappears, whether this button or back closed it.
                IsFullScreen = true;
            }
            else
            {
                // In full screen this same button sits on the modal page, so tapping it pops that
                // page, and the page's Disappearing handler restores the inline layout.
                Navigation.PopModalAsync();
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
        }

        public void StartVideo()
        {
            // The null check matters because mediaElement has a public setter and can be replaced
            // from outside.
            if (mediaElement != null)
            {
                mediaElement.Play();
            }
        }

        public void PauseVideo()
        {
            if (mediaElement != null)
            {
                mediaElement.Pause();
            }
        }

        public void StopVideo()
        {
            if (mediaElement != null)
            {
                mediaElement.Stop();
            }
        }

        public void StartFullScreen()
        {
            // Detaches the grid from this view first so it can become the modal page's content,
            // since a Xamarin.Forms view has only one parent.
            Content = null;

            // Saved before pausing so the Appearing handler can seek the player back to this
            // point.
            LastPosition = mediaElement.Position;
            PauseVideo();

            contentPage = new ContentPage
            {
                Content = grid
            };

            contentPage.Appearing += (sender, e) =>
            {
                mediaElement.Position = LastPosition;
            };

            contentPage.Disappearing += (sender, e) =>
            {
                // Empties the page before reattaching the grid here, so the grid again has a
                // single parent.
                contentPage.Content = null;
                Content = grid;
                IsFullScreen = false;
            };

            Navigation.PushModalAsync(contentPage);
        }

        public void ResetContent()
        {
            // Shows the placeholder image in place of the player grid without stopping or pausing
            // playback. InitContent puts the grid back.
            Content = noVideoImage;
        }

        public void InitContent()
        {
            Content = grid;
        }
    }
}
