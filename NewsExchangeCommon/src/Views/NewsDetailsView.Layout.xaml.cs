/*
 * Lays out a news item's detail view in code. A media player and web view sit on top, then rows of
 * themed labels bound to NewsItem properties (slug, type, dateline, source, location, date and
 * expandable text blocks), separated by thin bars and wrapped in a vertical scroll view. Small
 * static factories keep the rows, labels and separators styled alike, and every colour comes from
 * application resources for the light and dark themes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Views
{
    public partial class NewsDetailsView : ContentView
    {
        private FullScreenMediaElement mediaElement;
        private WebView webView;

        /// <summary>
        /// Builds the whole detail tree in code; fields mediaElement and webView are assigned here,
        /// so other members of the partial class see them only after this runs.
        /// </summary>
        private void InitializeComponent()
        {
            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Spacing = 0
            };
            SetThemeColor(layout, VisualElement.BackgroundColorProperty, "LightPrimaryColor", "DarkPrimaryColor");

            mediaElement = new FullScreenMediaElement
            {
                HeightRequest = new OnIdiom<double> { Phone = 170, Tablet = 340, Desktop = 340, TV = 340 }
            };
            layout.Children.Add(mediaElement);

            webView = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 210
            };
            layout.Children.Add(webView);

            var slugRow = CreateRow();
            var slugLabel = CreateSecondaryLabel(LayoutOptions.StartAndExpand);
            slugLabel.SetBinding(Label.TextProperty, "NewsItem.Slug");
            slugLabel.VerticalOptions = LayoutOptions.Center;
            AddDoubleTap(slugLabel);
            slugRow.Children.Add(slugLabel);

            var transmissionLabel = new Label
            {
                TextColor = Color.White,
                BackgroundColor = Color.Green,
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.NoWrap
            };
            transmissionLabel.SetBinding(Label.TextProperty, "NewsItem.TransmissionType");
            var transmissionFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Green,
                HasShadow = false,
                Padding = new Thickness(20, 5),
                MinimumWidthRequest = 25,
                Content = transmissionLabel
            };
            slugRow.Children.Add(transmissionFrame);
            layout.Children.Add(slugRow);

            layout.Children.Add(CreateSeparator());

            var leadTitle = CreateTitleLabel("LEAD", LayoutOptions.Start);
            leadTitle.Margin = new Thickness(5);
            layout.Children.Add(leadTitle);

            var datelineLabel = CreateSecondaryLabel(LayoutOptions.Start);
            datelineLabel.SetBinding(Label.TextProperty, "NewsItem.Dateline");
            datelineLabel.Margin = new Thickness(5);
            AddDoubleTap(datelineLabel);
            layout.Children.Add(datelineLabel);

            layout.Children.Add(CreateSeparator());

            var sourceRow = CreateRow();
            sourceRow.Children.Add(CreateTitleLabel("SOURCE", LayoutOptions.StartAndExpand));
            var creatorLabel = CreateSecondaryLabel(LayoutOptions.End);
            creatorLabel.SetBinding(Label.TextProperty, "NewsItem.Creator");
            AddDoubleTap(creatorLabel);
            sourceRow.Children.Add(creatorLabel);
            layout.Children.Add(sourceRow);

            var creatorNameLabel = CreateSecondaryLabel(LayoutOptions.EndAndExpand);
            creatorNameLabel.SetBinding(Label.TextProperty, "NewsItem.CreatorName");
            creatorNameLabel.Margin = new Thickness(5);
            layout.Children.Add(creatorNameLabel);

            layout.Children.Add(CreateSeparator());

            layout.Children.Add(CreateExpandableLabel("RESTRICTIONS", "NewsItem.Restrictions"));

            layout.Children.Add(CreateSeparator());

            var locationTitle = CreateTitleLabel("LOCATION", LayoutOptions.Start);
            locationTitle.Margin = new Thickness(5);
            layout.Children.Add(locationTitle);

            var locationLabel = CreateSecondaryLabel(LayoutOptions.Start);
            locationLabel.SetBinding(Label.TextProperty, "NewsItem.Location");
            locationLabel.Margin = new Thickness(5);
            layout.Children.Add(locationLabel);

            layout.Children.Add(CreateSeparator());

            var dateRow = CreateRow();
            dateRow.Children.Add(CreateTitleLabel("DATE SHOT", LayoutOptions.StartAndExpand));
            var dateLabel = CreateSecondaryLabel(LayoutOptions.End);
            dateLabel.SetBinding(Label.TextProperty, "NewsItem.PrettyDate");
            dateRow.Children.Add(dateLabel);
            layout.Children.Add(dateRow);

            layout.Children.Add(CreateSeparator());

            layout.Children.Add(CreateExpandableLabel("DOPESHEET", "NewsItem.Dopesheet"));

            layout.Children.Add(CreateSeparator());

            layout.Children.Add(CreateExpandableLabel("SHOTLIST", "NewsItem.Shotlist"));

            Content = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Content = layout
            };
        }

        /// <summary>
        /// A horizontal row with a 5-unit margin, shared by the title and value pairs.
        /// </summary>
        private static StackLayout CreateRow()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5)
            };
        }

        private static Label CreateSecondaryLabel(LayoutOptions horizontalOptions)
        {
            var label = new Label { HorizontalOptions = horizontalOptions };
            // Theme colours are looked up at creation, so a key missing from application resources
            // throws here.
            SetThemeColor(label, Label.TextColorProperty, "LightSecondaryColor", "DarkSecondaryColor");
            return label;
        }

        private static Label CreateTitleLabel(string text, LayoutOptions horizontalOptions)
        {
            // Starts from the secondary label so titles share the themed text colour and only add
            // bold.
            var label = CreateSecondaryLabel(horizontalOptions);
            label.Text = text;
            label.FontAttributes = FontAttributes.Bold;
            return label;
        }

        /// <summary>
        /// Two units tall and stretched across the width, coloured from the tertiary theme keys.
        /// </summary>
        private static BoxView CreateSeparator()
        {
            var separator = new BoxView
            {
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            SetThemeColor(separator, BoxView.ColorProperty, "LightTertiaryColor", "DarkTertiaryColor");
            return separator;
        }

        /// <summary>
        /// The title is a fixed value while the body stays bound, so it follows NewsItem changes.
        /// </summary>
        private static ExpandableLabel CreateExpandableLabel(string title, string bodyPath)
        {
            var label = new ExpandableLabel();
            label.SetValue(ExpandableLabel.TitleTextProperty, title);
            label.SetBinding(ExpandableLabel.BodyTextProperty, bodyPath);
            return label;
        }

        /// <summary>
        /// Each call adds its own recognizer, so every wrapped label raises Label_DoubleTapped with
        /// itself as sender.
        /// </summary>
        private void AddDoubleTap(View view)
        {
            // Requires two taps, so a single tap does not raise Label_DoubleTapped.
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            tap.Tapped += Label_DoubleTapped;
            view.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Looks up both colours once, so the keys must already exist in
        /// Application.Current.Resources as Color values or the indexer or cast throws.
        /// </summary>
        private static void SetThemeColor(BindableObject target, BindableProperty property, string lightKey, string darkKey)
        {
            var resources = Application.Current.Resources;
            // SetAppThemeColor applies the light or dark colour according to the current app theme
            // and switches when the theme changes.
            target.SetAppThemeColor(property, (Color)resources[lightKey], (Color)resources[darkKey]);
        }
    }
}
