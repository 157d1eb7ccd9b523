/*
 * Builds the news list page in code. It has a notification settings bar with two switches, a
 * quick-filter bar with a picker and a type opener, a time-out notice, a pull-to-refresh grid list
 * bound to News, and a hidden type-selection popup. Controls bind by property name to the page's
 * binding context, and their events go to handlers defined elsewhere in the partial class.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages
{
    public abstract partial class NewsListPage : BasePage
    {
        private NewsListPage newsListPage;
        private ToolbarItem notificationToolbarItem;
        private StackLayout quickFilters;
        private Picker filterPicker;
        private Label timeOutLabel;
        private SfPullToRefresh pullToRefresh;
        private SfListView newsListView;
        /// <summary>
        /// Its span count is bound to ListColumnCount, so the number of grid columns follows the
        /// binding context.
        /// </summary>
        private GridLayout gridLayoutManager;
        private ContentView popupTypeView;
        private StackLayout typeStackLayout;
        private SfListView typeListView;

        /// <summary>
        /// Order matters: popupTypeView is added to absoluteLayout after mainLayout, so when
        /// visible it draws over the whole page and catches taps.
        /// </summary>
        private void InitializeComponent()
        {
            newsListPage = this;
            Title = "News";

            notificationToolbarItem = new ToolbarItem { IconImageSource = "notification_off" };
            notificationToolbarItem.Clicked += Notification_Icon_Clicked;
            ToolbarItems.Add(notificationToolbarItem);

            var searchToolbarItem = new ToolbarItem { IconImageSource = "search" };
            searchToolbarItem.Clicked += Search_Icon_Clicked;
            ToolbarItems.Add(searchToolbarItem);

            var absoluteLayout = new AbsoluteLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            // Notification settings bar
            var settingsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10)
            };
            settingsGrid.SetBinding(VisualElement.IsVisibleProperty, "IsSettingsBarVisible");
            settingsGrid.SetBinding(VisualElement.IsEnabledProperty, "IsSettingsBarEnabled");
            settingsGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetResourceColor("LightTertiaryColor"), GetResourceColor("DarkTertiaryColor"));
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            settingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            settingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var eltatiaLabel = new Label
            {
                Text = "ELTATIA Notifications (Alerts)",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            eltatiaLabel.SetAppThemeColor(Label.TextColorProperty, GetResourceColor("LightSecondaryColor"), GetResourceColor("DarkSecondaryColor"));
            settingsGrid.Children.Add(eltatiaLabel, 0, 0);

            var eltatiaSwitch = new Xamarin.Forms.Switch
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            eltatiaSwitch.SetBinding(Xamarin.Forms.Switch.IsToggledProperty, "Eltatia");
            eltatiaSwitch.Toggled += Switch_OnToggled;
            settingsGrid.Children.Add(eltatiaSwitch, 1, 0);

            var evfLabel = new Label
            {
                Text = "EVF Notifications (Videos)",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            evfLabel.SetAppThemeColor(Label.TextColorProperty, GetResourceColor("LightSecondaryColor"), GetResourceColor("DarkSecondaryColor"));
            settingsGrid.Children.Add(evfLabel, 0, 1);

            var evfSwitch = new Xamarin.Forms.Switch
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            evfSwitch.SetBinding(Xamarin.Forms.Switch.IsToggledProperty, "Evf");
            evfSwitch.Toggled += Switch_OnToggled;
            settingsGrid.Children.Add(evfSwitch, 1, 1);

            var warningLabel = new Label
            {
                Text = "Notifications are not allowed on your device",
                TextColor = Color.Red,
                HorizontalTextAlignment = TextAlignment.Center
            };
            warningLabel.SetBinding(VisualElement.IsVisibleProperty, "IsWarningVisible");
            settingsGrid.Children.Add(warningLabel, 0, 2, 2, 3);

            mainLayout.Children.Add(settingsGrid);

            // Quick filters bar
            quickFilters = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5)
            };
            quickFilters.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetResourceColor("LightPrimaryColor"), GetResourceColor("DarkPrimaryColor"));

            var filterImage = new Image
            {
                Source = "filter",
                HorizontalOptions = LayoutOptions.Start
            };
            var filterImageTap = new TapGestureRecognizer();
            filterImageTap.Tapped += FilterPickerLayout_Tapped;
            filterImage.GestureRecognizers.Add(filterImageTap);
            quickFilters.Children.Add(filterImage);

            filterPicker = new Picker();
            filterPicker.SetBinding(Picker.ItemsSourceProperty, "FilterValues");
            filterPicker.SetBinding(Picker.SelectedIndexProperty, "FilterSelected");
            filterPicker.SelectedIndexChanged += FilterPicker_SelectedIndexChanged;
            filterPicker.HorizontalOptions = LayoutOptions.StartAndExpand;
            filterPicker.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker));
            filterPicker.SetAppThemeColor(Picker.TextColorProperty, GetResourceColor("LightSecondaryColor"), GetResourceColor("DarkSecondaryColor"));
            quickFilters.Children.Add(filterPicker);

            var typeLabel = new Label
            {
                Text = "TYPE",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            typeLabel.SetAppThemeColor(Label.TextColorProperty, GetResourceColor("LightSecondaryColor"), GetResourceColor("DarkSecondaryColor"));
            var typeLabelTap = new TapGestureRecognizer();
            typeLabelTap.Tapped += TypePickerLayout_Tapped;
            typeLabel.GestureRecognizers.Add(typeLabelTap);
            quickFilters.Children.Add(typeLabel);

            var typeImage = new Image
            {
                Source = "filter",
                HorizontalOptions = LayoutOptions.End
            };
            var typeImageTap = new TapGestureRecognizer();
            typeImageTap.Tapped += TypePickerLayout_Tapped;
            typeImage.GestureRecognizers.Add(typeImageTap);
            quickFilters.Children.Add(typeImage);

            mainLayout.Children.Add(quickFilters);

            // Time out notice
            timeOutLabel = new Label
            {
                Text = "Connection time out! Please try again.",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Red,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 0, 5, 5),
                IsVisible = false
            };
            var timeOutTap = new TapGestureRecognizer();
            timeOutTap.Tapped += TimeOutLabel_Tapped;
            timeOutLabel.GestureRecognizers.Add(timeOutTap);
            mainLayout.Children.Add(timeOutLabel);

            // News list
            pullToRefresh = new SfPullToRefresh
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ProgressBackgroundColor = GetResourceColor("MainColor"),
                RefreshContentHeight = 40,
                Margin = new Thickness(0, 0, -2, 0),
                RefreshContentWidth = 40,
                TransitionMode = TransitionType.SlideOnTop,
                IsRefreshing = false
            };

            newsListView = new SfListView
            {
                BackgroundColor = Color.Silver
            };
            newsListView.SetBinding(SfListView.ItemsSourceProperty, "News");
            newsListView.LoadMoreOption = LoadMoreOption.Manual;
            newsListView.SetBinding(SfListView.LoadMoreCommandProperty, "LoadMoreItemsCommand");
            newsListView.VerticalOptions = LayoutOptions.FillAndExpand;
            newsListView.HorizontalOptions = LayoutOptions.FillAndExpand;
            newsListView.SetBinding(SfListView.LoadMoreCommandParameterProperty, new Binding(".", source: newsListView));
            newsListView.ItemSize = 200;
            newsListView.AutoFitMode = AutoFitMode.Height;
            newsListView.SelectionBackgroundColor = Color.Gray;

            gridLayoutManager = new GridLayout();
            gridLayoutManager.SetBinding(GridLayout.SpanCountProperty, "ListColumnCount");
            newsListView.LayoutManager = gridLayoutManager;

            newsListView.ItemTemplate = CreateNewsItemTemplate();

            pullToRefresh.PullableContent = newsListView;
            mainLayout.Children.Add(pullToRefresh);

            absoluteLayout.Children.Add(mainLayout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            // Type selection popup
            popupTypeView = new ContentView
            {
                Padding = new Thickness(10, 0),
                IsVisible = false,
                BackgroundColor = Color.FromHex("#88000000")
            };
            var popupCancelTap = new TapGestureRecognizer();
            popupCancelTap.Tapped += PopupCancel_Tapped;
            popupTypeView.GestureRecognizers.Add(popupCancelTap);

            var popupLayout = new RelativeLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsRunning = true
            };
            activityIndicator.SetAppThemeColor(ActivityIndicator.ColorProperty, GetResourceColor("LightSecondaryColor"), GetResourceColor("DarkSecondaryColor"));
            popupLayout.Children.Add(activityIndicator,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            typeStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                HeightRequest = 200
            };
            typeStackLayout.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetResourceColor("LightPrimaryColor"), GetResourceColor("DarkPrimaryColor"));

            typeListView = new SfListView
            {
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple
            };
            typeListView.SetBinding(SfListView.ItemsSourceProperty, "TransmissionTypes");
            typeListView.SelectionBackgroundColor = GetResourceColor("SecondColor");
            typeListView.Margin = new Thickness(5, 5, 5, 0);
            typeListView.ItemTapped += TypeListView_ItemTapped;

            typeListView.ItemTemplate = CreateTypeItemTemplate();
            typeStackLayout.Children.Add(typeListView);

            var okButton = new Button
            {
                Text = "Ok",
                TextColor = Color.White,
                BackgroundColor = GetResourceColor("MainColor"),
                CornerRadius = 0
            };
            okButton.Clicked += PopupOk_Clicked;
            typeStackLayout.Children.Add(okButton);

            popupLayout.Children.Add(typeStackLayout,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            popupTypeView.Content = popupLayout;
            absoluteLayout.Children.Add(popupTypeView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            Content = absoluteLayout;
        }

        private Color GetResourceColor(string key)
        {
            // Page-level resources take precedence; otherwise falls back to application resources,
            // where a missing key throws.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
    }
}
