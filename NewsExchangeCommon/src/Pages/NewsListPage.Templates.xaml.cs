/*
 * Declares the page's bindable properties and builds the item templates it uses. Each property
 * change goes to its static callback. The news template hooks every item view's command to
 * ItemClickedCommand on newsListPage. The type template shows each item as a centred,
 * theme-coloured label. Colours come from GetResource, which checks page resources before
 * application ones.
 */
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Models.Realm;
using NewsExchangeCommon.ViewModels;
using NewsExchangeCommon.Views;
using Realms;
using Syncfusion.DataSource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages
{
    public abstract partial class NewsListPage : BasePage
    {
        /// <summary>
        /// The default is a star width of zero; the callback runs only when the value actually
        /// changes.
        /// </summary>
        public static readonly BindableProperty NewsColumnDefinitionWidthProperty = BindableProperty.Create(nameof(NewsColumnDefinitionWidth), typeof(GridLength), typeof(NewsListPage), new GridLength(0, GridUnitType.Star), BindingMode.OneWay, propertyChanged: NewsColumnDefinitionWidthPropertyChanged);

        public static readonly BindableProperty NewsProperty = BindableProperty.Create(nameof(News), typeof(News), typeof(NewsListPage), null, BindingMode.OneWay, propertyChanged: NewsPropertyChanged);

        public static readonly BindableProperty PlayVideoProperty = BindableProperty.Create(nameof(PlayVideo), typeof(bool), typeof(NewsListPage), false, BindingMode.OneWay, propertyChanged: PlayVideoPropertyChanged);

        public static readonly BindableProperty ShouldDisplayDownloadButtonProperty = BindableProperty.Create(nameof(ShouldDisplayDownloadButton), typeof(bool), typeof(NewsListPage), false, BindingMode.OneWay, propertyChanged: ShouldDisplayDownloadButtonPropertyChanged);

        private DataTemplate CreateNewsItemTemplate()
        {
            // The factory runs once per item view the list creates, so each item gets its own view
            // and binding.
            return new DataTemplate(() =>
            {
                var newsItemView = new NewsItemView();
                newsItemView.SetBinding(NewsItemView.CommandProperty, new Binding("ItemClickedCommand", source: newsListPage));
                // The 2-unit right margin leaves a gap on the right of each item.
                newsItemView.Margin = new Thickness(0, 0, 2, 0);
                return newsItemView;
            });
        }

        private DataTemplate CreateTypeItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The "." path binds to the item itself, so the label shows the item's text form.
                label.SetBinding(Label.TextProperty, ".");
                // The light and dark colours are resolved each time a label is built, and the
                // label switches between them as the app theme changes.
                label.SetOnAppTheme(Label.TextColorProperty, GetResource("LightSecondaryColor"), GetResource("DarkSecondaryColor"));
                return label;
            });
        }

        private object GetResource(string key)
        {
            // Page resources take precedence over application resources under the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
