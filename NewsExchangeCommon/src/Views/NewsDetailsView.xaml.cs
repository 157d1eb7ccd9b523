/*
 * Shows one news item's details, either in a video player or in a web view that embeds the item's
 * video page. Setting the bindable NewsItem passes the value to this view's own
 * NewsDetailsViewModel. The view model then raises PropertyChanged for "NewsItem", and the handler
 * subscribed in the constructor redraws the display. It sets the download button, resets the
 * player, checks that a video exists and fetches its URL. Social news then goes into an HTML
 * iframe page, and other news goes straight into the player. Downloads start from the player's
 * DownloadAction and run through the view model's DownloadTask.
 */
using System;
using System.Net;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.Models.Realm;
using NewsExchangeCommon.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsDetailsView : ContentView
    {
        /// <summary>
        /// Also the BindingContext. The constructor subscribes to this instance's PropertyChanged,
        /// so assigning a different view model later would leave the display handler on the old
        /// one.
        /// </summary>
        public NewsDetailsViewModel ViewModel { get; set; }

        /// <summary>
        /// One-way binding with a null default, and every change runs NewsItemPropertyChanged.
        /// </summary>
        public static readonly BindableProperty NewsItemProperty = BindableProperty.Create(nameof(NewsItem), typeof(News), typeof(NewsDetailsView), null, BindingMode.OneWay, propertyChanged: NewsItemPropertyChanged);

        public News NewsItem
        {
            get => (News)GetValue(NewsItemProperty);
            set => SetValue(NewsItemProperty, value);
        }

        /// <summary>
        /// The "as" cast turns null, or any value that is not a News, into a null NewsItem on the
        /// view model.
        /// </summary>
        private static void NewsItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((NewsDetailsView)bindable).ViewModel.NewsItem = newValue as News;
        }

        /// <summary>
        /// Does nothing while the inner player has no source, so calling it before a video is
        /// loaded is harmless.
        /// </summary>
        public void ChangeVideoPlayState(bool state)
        {
            if (mediaElement.mediaElement.Source == null)
            {
                return;
            }
            if (state)
            {
                mediaElement.StartVideo();
            }
            else
            {
                mediaElement.StopVideo();
            }
        }

        /// <summary>
        /// Hides the button for the three listed creator values and shows it for any other value,
        /// including null.
        /// </summary>
        public void ShouldShowDownloadButton()
        {
            string agency = ViewModel.NewsItem.Creator;
            if (agency == "GBRTV" || agency == "GBAPTN" || agency == "FRAFP")
            {
                mediaElement.IsDownloadButtonVisible = false;
            }
            else
            {
                mediaElement.IsDownloadButtonVisible = true;
            }
        }

        /// <summary>
        /// Assigned to the player's DownloadAction. The storage permission is checked before any
        /// download work. DownloadTask receives three callbacks: an overwrite prompt that returns
        /// the user's Yes/No answer, one that hides the button and one that shows it. Both
        /// visibility callbacks go through BeginInvokeOnMainThread, so the change runs on the UI
        /// thread wherever DownloadTask calls them.
        /// </summary>
        private async void DownloadVideo()
        {
            if (await ContextHelper.CheckStoragePermission())
            {
                await ViewModel.DownloadTask(async () =>
                {
                    return await Application.Current.MainPage.DisplayAlert("Warning",
                            "Video already downloaded. Do you want to overwrite ?",
                            "Yes", "No");

                }, () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        mediaElement.IsDownloadButtonVisible = false;
                    });
                }, () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        mediaElement.IsDownloadButtonVisible = true;
                    });
                });
            } else
            {
                await Application.Current.MainPage.DisplayAlert("Permission Denied", "Can not continue, try again.", "OK");
            }
        }

        public NewsDetailsView()
        {
            // The view model is created before InitializeComponent, because
            // NewsItemPropertyChanged dereferences ViewModel as soon as NewsItem is assigned.
            ViewModel = new NewsDetailsViewModel();
            BindingContext = ViewModel;

            InitializeComponent();
            webView.IsVisible = false;
            mediaElement.DownloadAction = DownloadVideo;
            // The handler is async void, so several NewsItem changes can overlap; one whose item
            // has changed meanwhile stops after its lookups, leaving the player to the current item.
            ViewModel.PropertyChanged += async (sender, e) =>
            {
                if ("NewsItem".Equals(e.PropertyName))
                {
                    ShouldShowDownloadButton();
                    // Reset before the existence check so a previous item's video or embed never
                    // stays loaded when the new item has none.
                    mediaElement.ResetContent();
                    mediaElement.IsVisible = true;
                    webView.IsVisible = false;
                    // Captured before the awaits so the check below can tell whether NewsItem
                    // changed while they ran.
                    var item = ViewModel.NewsItem;
                    if (await ViewModel.CheckVideoExists())
                    {
                        string url = await ViewModel.GetVideoUrl();
                        if (item != ViewModel.NewsItem)
                        {
                            return;
                        }
                        // If a social item has a null URL, both the player and the web view end up
                        // hidden, so nothing is shown.
                        if (ViewModel.isSocialNews())
                        {
                            mediaElement.IsVisible = false;
                            webView.IsVisible = true;
                            if(url != null)
                            {
                                webView.Source = new HtmlWebViewSource
                                {
                                    Html = BuildEmbedUrl(url)
                                };
                                webView.Reload();
                            } else 
                            {
                                webView.IsVisible = false;
                            }
                        } else
                        {
                            // In the player path, the source is set first, then playback starts
                            // and the content is initialised.
                            mediaElement.Source = url;
                            ChangeVideoPlayState(true);
                            mediaElement.InitContent();
                            webView.IsVisible = false;
                        }
                    }
                }
            };
        }
        /// <summary>
        /// Copies the text of a double-tapped label to the clipboard and ignores any sender that is
        /// not a Label.
        /// </summary>
        private void Label_DoubleTapped(object sender, EventArgs e)
        {
            Label label = sender as Label;
            if (label != null)
            {
                ContextHelper.CopyToClipboard("Text", label.Text);
            }
        }

        /// <summary>
        /// Builds a whole HTML page, not a URL. The source is HTML-encoded so a quote in it cannot
        /// end the src attribute; for example, "a&amp;b" is written as "a&amp;amp;b", which the
        /// browser decodes back. Full height on html and body lets the iframe fill the view on
        /// black.
        /// </summary>
        private string BuildEmbedUrl(string videoSource)
        {
            string embedStr = $"<iframe src=\"{WebUtility.HtmlEncode(videoSource)}\" frameborder=\"0\" width=\"100%\" height=\"100%\" scrolling=\"yes\" allowfullscreen></iframe>";
            string htmlStr = "<!DOCTYPE html>"
            + "<html style=\"height:100%;\">"
            + "<head>"
            + "<meta charset=\"UTF-8\">"
            + "<meta name=\"viewport\" content=\"target-densitydpi=high-dpi\"/>"
            + "</head>"
            + "<body style=\"height:100%;background-color:black;\">"
            + embedStr
            + "</body>"
            + "</html>";
            return htmlStr;
        }
    }
}
