/*
 * Shows a live stream for an id set through a bindable property. Changing the id copies it into
 * the view model and reloads. Loading asks the view model asynchronously for a stream source. A
 * source is wrapped in an HTML page with a full-size iframe and shown in the web view; no source
 * shows the failure label instead.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using NewsExchangeCommon.ViewModels;

namespace NewsExchangeCommon.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveDetailsView : ContentView
    {
        private readonly LiveDetailsViewModel _viewModel;

        public static readonly BindableProperty LiveIdProperty =
            BindableProperty.Create(nameof(LiveId), typeof(string), typeof(LiveDetailsView), null, propertyChanged: LiveIdPropertyChanged);
        public string LiveId
        {
            get => (string)GetValue(LiveIdProperty);
            set => SetValue(LiveIdProperty, value);
        }

        /// <summary>
        /// Runs when the bound value changes. The view model id is set before reloading because
        /// LoadLiveStreaming reads the id from there.
        /// </summary>
        private static void LiveIdPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (LiveDetailsView)bindable;
            view._viewModel.Id = newValue as string;
            view.LoadLiveStreaming();
        }

        public LiveDetailsView()
        {
            _viewModel = new LiveDetailsViewModel();
            BindingContext = _viewModel;

            InitializeComponent();
            // At construction the id is still null, so this call only hides the web view.
            LoadLiveStreaming();
        }

        private async void LoadLiveStreaming()
        {
            // A null id hides the player but leaves the failure label as it was.
            if (_viewModel.Id == null)
            {
                WebView.Source = null;
                WebView.IsVisible = false;
                return;
            }

            // The id is kept from before the await so it can be compared with the id current when
            // the result arrives.
            var id = _viewModel.Id;
            var source = await _viewModel.GetLiveStreamingSourceAsync();
            // A load for an id that has changed meanwhile leaves the view to the newer one.
            if (id != _viewModel.Id)
            {
                return;
            }
            if (source != null)
            {
                WebView.Source = new HtmlWebViewSource { Html = BuildEmbedUrl(source) };
                WebView.IsVisible = true;
                FailedLabel.IsVisible = false;
            }
            else
            {
                WebView.IsVisible = false;
                FailedLabel.IsVisible = true;
            }
        }

        // https://developer.vimeo.com/api/playback
        // Required elements, iframe may change depend of streaming host
        //  <!DOCTYPE html><html style="height:100%;">
        //  <head>
        //      <meta charset="UTF-8">
        //      <meta name="viewport" content="target-densitydpi=high-dpi"/>
        //  </head>
        //  <body style="height:100%;background-color:black;">
        //      <iframe ... />  // is in fact the video player but this element may change depend of host and wanted options
        //  </body>
        //  </html>
        //
        private string BuildEmbedUrl(string videoSource)
        {
            // For a source "S" this builds an iframe with src="S", no border, 100% width and
            // height, no scrolling and fullscreen allowed.
            var playerElement = "";
            playerElement += $"<iframe src=\"{videoSource}\" frameborder=\"0\" ";
            playerElement += "width=\"100%\" height=\"100%\" scrolling=\"no\" allowfullscreen></iframe>";

            // Setting html and body to full height lets the iframe's 100% height fill the web
            // view.
            var html = "<!DOCTYPE html><html style=\"height:100%;\">";
            html += "<head><meta charset=\"UTF-8\">";
            html += "<meta name=\"viewport\" content=\"target-densitydpi=high-dpi\"/></head>";
            html += "<body style=\"height:100%;background-color:black;\">";
            html += playerElement;
            html += "</body></html>";

            return html;
        }
    }
}
