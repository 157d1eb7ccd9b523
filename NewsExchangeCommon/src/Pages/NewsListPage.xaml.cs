/*
 * Code-behind for an abstract news list page that shows news in a Syncfusion list view. It reloads
 * news on a 60-second timer, on pull-to-refresh, and when scrolling reaches the last item. It also
 * manages a transmission-type filter popup and Firebase notification topics. OnAppearing restores
 * the type selection from SecureStorage, and OnDisappearing writes it back. OnSizeChanged sets the
 * column layout and tablet split view, and the item command reads that layout to choose between
 * navigating and showing news inline. The page and its XAML bindings share the NewsListViewModel
 * as their state.
 */
using NewsExchangeCommon.Models.Realm;
using System;
using System.Linq;
using NewsExchangeCommon.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NewsExchangeCommon.ViewModels;
using NewsExchangeCommon.Views;
using NewsExchangeCommon.Pages.Templates;
using Syncfusion.SfPullToRefresh.XForms;
using NewsExchangeCommon.Interfaces;
using System.Windows.Input;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace NewsExchangeCommon.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class NewsListPage : BasePage
    {
        /// <summary>
        /// Width of the news detail column, backed by a bindable property. OnSizeChanged sets it to
        /// 1.5 star on tablet landscape and to 0 on tablet portrait, which hides the column.
        /// </summary>
        public GridLength NewsColumnDefinitionWidth
        {
            get => (GridLength)GetValue(NewsColumnDefinitionWidthProperty);
            set => SetValue(NewsColumnDefinitionWidthProperty, value);
        }

        private static void NewsColumnDefinitionWidthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

        }

        public ICommand ItemClickedCommand { get; set; }

        /// <summary>
        /// News shown inline on tablets in landscape; ItemClickedCommand sets it there instead of
        /// pushing a details page.
        /// </summary>
        public News News
        {
            get => (News)GetValue(NewsProperty);
            set => SetValue(NewsProperty, value);
        }

        private static void NewsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

        }

        public bool PlayVideo
        {
            get => (bool)GetValue(PlayVideoProperty);
            set => SetValue(PlayVideoProperty, value);
        }

        private static void PlayVideoPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

        }

        /// <summary>
        /// Read by TimerFunc on each tick. OnDisappearing clears it so the polling timer stops at
        /// its next tick.
        /// </summary>
        private bool shouldContinueTimer = true;
        /// <summary>
        /// Generation counter for polling timers. Each OnAppearing increments it, and only the
        /// timer holding the current value keeps running.
        /// </summary>
        private int timerCount;
        /// <summary>
        /// One template instance per page. GetTemplate returns it whatever the device idiom.
        /// </summary>
        private readonly ControlTemplate _newsListTemplate = new ControlTemplate(typeof(TabletNewsListTemplate));

        public bool ShouldDisplayDownloadButton
        {
            get => (bool)GetValue(ShouldDisplayDownloadButtonProperty);
            set => SetValue(ShouldDisplayDownloadButtonProperty, value);
        }

        private static void ShouldDisplayDownloadButtonPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

        }

        public NewsListViewModel ViewModel { get; set; }

        public Syncfusion.ListView.XForms.SfListView ListView
        {
            get { return newsListView; }
        }

        protected NewsListPage()
        {
            ViewModel = new NewsListViewModel();
            BindingContext = ViewModel;
            // The cast throws if the command parameter is not a News. IsLandscape comes from
            // OnSizeChanged, so until the first size change it is false and tablets navigate too.
            ItemClickedCommand = new Command((obj) =>
            {
                var selectedNews = (News)obj;

                if (ContextHelper.IsTablet)
                {
                    if (!IsLandscape)
                        Navigation.PushAsync(new NewsDetailsPage(selectedNews));
                    else
                        News = selectedNews;
                }
                else
                    Navigation.PushAsync(new NewsDetailsPage(selectedNews));
            });

            InitializeComponent();
            // The handler is attached after InitializeComponent, so named XAML elements exist
            // before layout code runs.
            SizeChanged += OnSizeChanged;
        }

        public abstract void OnNewsSelected(News news);
        public abstract void OnSearchClicked();

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            shouldContinueTimer = true;
            // Polls for news every 60 seconds while the page is visible. Only the newest timer
            // runs on, so a timer from an earlier appearance stops at its next tick.
            var timer = ++timerCount;
            // Example: the first appearance gets timer 1 and the second gets timer 2. At its next
            // tick the first timer sees 1 != 2 and returns false without calling TimerFunc, so
            // only timer 2 keeps polling.
            Device.StartTimer(TimeSpan.FromSeconds(60), () => timer == timerCount && TimerFunc());

            // Removing before adding keeps one subscription across repeated appearances. Removing
            // a handler that was never attached does nothing.
            pullToRefresh.Refreshing -= PullToRefresh_Refreshing;
            pullToRefresh.Refreshing += PullToRefresh_Refreshing;

            PlayVideo = true;

            ManageNotificationIconAndBar();

            // A pending notification opens its details page once. The id is cleared so the next
            // appearance does not open it again.
            if (ContextHelper.NotificationId != null)
            {
                Navigation.PushAsync(new NewsDetailsPage(ContextHelper.NotificationId));
                ContextHelper.NotificationId = null;
            }

            // All three selections are emptied before restoring, so repeated appearances don't
            // pile up duplicate entries.
            ViewModel.TransmissionTypesSelected.Clear();
            ViewModel.PreviousTypesSelected.Clear();
            typeListView.SelectedItems.Clear();

            // The value is the comma-joined list saved by OnDisappearing; for example "A,B" splits
            // back into "A" and "B".
            var storedTypes = await SecureStorage.GetAsync("TransmissionTypes");
            if (!string.IsNullOrEmpty(storedTypes))
            {
                ViewModel.TransmissionTypesSelected.AddRange(storedTypes.Split(',').ToList());
                ViewModel.PreviousTypesSelected.AddRange(ViewModel.TransmissionTypesSelected);
                ViewModel.TransmissionTypesSelected.ForEach(tt => typeListView.SelectedItems.Add(tt));
            }
            else
            {
                // With nothing stored, the view model takes the first transmission type, while the
                // list view marks "ALL". First throws if TransmissionTypes is empty.
                ViewModel.TransmissionTypesSelected.Add(ViewModel.TransmissionTypes.First());
                ViewModel.PreviousTypesSelected.AddRange(ViewModel.TransmissionTypesSelected);
                typeListView.SelectedItems.Add("ALL");
            }

            ListView.IsBusy = true;
            // The busy indicator is turned off by the callback LoadExistingNews receives.
            ViewModel.LoadExistingNews(new Action(() => { ListView.IsBusy = false; }));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            PlayVideo = false;
            shouldContinueTimer = false;

            // The save is started but not awaited, and it persists the selection for the next
            // OnAppearing.
            SecureStorage.SetAsync("TransmissionTypes", string.Join(",", ViewModel.TransmissionTypesSelected));
        }

        /// <summary>
        /// Device.StartTimer repeats while the callback returns true, so returning the flag ends
        /// polling once the page has disappeared.
        /// </summary>
        private bool TimerFunc()
        {
            if (shouldContinueTimer)

            {
                ViewModel.LoadNews(false, true, null);
            }

            return shouldContinueTimer;
        }

        public bool IsLandscape { get; set; }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            IsLandscape = Width > Height;

            // Phones use two list columns in landscape and one in portrait. Tablets in landscape
            // show a single list column beside the detail column, with the download button
            // visible.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                ViewModel.ListColumnCount = IsLandscape ? 2 : 1;
            }
            else
            {
                if (IsLandscape)
                {
                    ViewModel.ListColumnCount = 1;
                    NewsColumnDefinitionWidth = new GridLength(1.5, GridUnitType.Star);
                    ShouldDisplayDownloadButton = true;
                }
                else
                {
                    // In tablet portrait, the layout changes only while DetailsView is null.
                    // Otherwise the previous column count, width and button state stay.
                    if (DetailsView == null)
                    {
                        ViewModel.ListColumnCount = 2;
                        NewsColumnDefinitionWidth = new GridLength(0);
                        ShouldDisplayDownloadButton = false;
                    }
                }
            }
        }

        void Search_Icon_Clicked(object sender, EventArgs e)
        {
            OnSearchClicked();
        }

        /// <summary>
        /// Toggles the settings bar. If the device has notifications turned off, it drops all topic
        /// subscriptions and opens the system settings. The icon is then refreshed on the main
        /// thread.
        /// </summary>
        async void Notification_Icon_Clicked(object sender, EventArgs e)
        {
            ViewModel.IsSettingsBarVisible = !ViewModel.IsSettingsBarVisible;

            var notificationsEnabled = await DependencyService.Get<IDeviceUtils>().AreNotificationsEnabled();

            if (notificationsEnabled)
            {
                ViewModel.IsSettingsBarEnabled = true;
            }
            else
            {
                ViewModel.IsSettingsBarEnabled = false;
                FirebaseNotificationManager.UnsubscribeAll();
                DependencyService.Get<IDeviceUtils>().OpenNotificationSettings();
            }

            Device.BeginInvokeOnMainThread(ManageNotificationIconAndBar);
        }

        private async void ManageNotificationIconAndBar()
        {
            // Follows the device's setting, so notifications allowed while the page was away
            // enable the bar again.
            ViewModel.IsSettingsBarEnabled = await DependencyService.Get<IDeviceUtils>().AreNotificationsEnabled();

            var status = await FirebaseNotificationManager.GetCurrentTopic();
            string imageFile;
            // Maps the current topic to an icon and the two switch flags. Any status other than
            // the three named topics shows the "off" icon with both flags false.
            switch (status)
            {
                case FirebaseNotificationManager.Topics.All:
                    imageFile = "notification_on";
                    ViewModel.Eltatia = true;
                    ViewModel.Evf = true;
                    break;
                case FirebaseNotificationManager.Topics.Eltatia:
                    imageFile = "notification_eltatia";
                    ViewModel.Eltatia = true;
                    ViewModel.Evf = false;
                    break;
                case FirebaseNotificationManager.Topics.Evf:
                    imageFile = "notification_evf";
                    ViewModel.Eltatia = false;
                    ViewModel.Evf = true;
                    break;
                default:
                    imageFile = "notification_off";
                    ViewModel.Eltatia = false;
                    ViewModel.Evf = false;
                    break;
            }

            notificationToolbarItem.IconImageSource = ImageSource.FromFile(imageFile);
        }

        private async void FilterPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Filter changes reload only when some news is already listed.
            if (ViewModel.News.Count > 0)
                await ViewModel.LoadNews(false, false, ShowTimeOutLabel);
        }

        /// <summary>
        /// Loads the next page when the last item in the list scrolls into view. The first LoadNews
        /// argument is true only here.
        /// </summary>
        private async void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (ViewModel.News.Count == 0)
                return;

            var item = e.Item as News;
            if (ViewModel.News.Last() == item)
            {
                ViewModel.IsPushRefreshing = true;
                timeOutLabel.IsVisible = false;

                await ViewModel.LoadNews(true, false, ShowTimeOutLabel);

                // Reset to null rather than false once loading finishes.
                ViewModel.IsPushRefreshing = null;
            }
        }

        private void FilterPickerLayout_Tapped(object sender, EventArgs e)
        {
            filterPicker.Focus();
        }

        private void TypePickerLayout_Tapped(object sender, EventArgs e)
        {
            popupTypeView.IsVisible = true;
        }

        public async void PullToRefresh_Refreshing(object sender, EventArgs args)
        {
            // The refresh indicator is set on at the start and cleared after LoadNews completes.
            // The timeout label is hidden first so a stale message does not stay visible.
            pullToRefresh.IsRefreshing = true;

            timeOutLabel.IsVisible = false;

            await ViewModel.LoadNews(false, true, ShowTimeOutLabel);

            pullToRefresh.IsRefreshing = false;
        }

        private NewsDetailsView DetailsView { get; set; }

        protected override ControlTemplate GetTemplate()
        {
            return _newsListTemplate;
        }

        private void TimeOutLabel_Tapped(object sender, EventArgs e)
        {
            timeOutLabel.IsVisible = false;
        }

        /// <summary>
        /// Passed to LoadNews as its callback, which shows the timeout label.
        /// </summary>
        private void ShowTimeOutLabel()
        {
            timeOutLabel.IsVisible = true;
            // Start a 5 second timer to hide the label again.
            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                timeOutLabel.IsVisible = false;
                // Returning false makes the timer fire only once.
                return false;
            });
        }

        /// <summary>
        /// Uses the same mapping as ManageNotificationIconAndBar, in reverse: both flags give All,
        /// one flag gives that topic, and neither unsubscribes from every topic.
        /// </summary>
        private void Switch_OnToggled(object sender, ToggledEventArgs e)
        {
            if (ViewModel.Eltatia && ViewModel.Evf)
            {
                FirebaseNotificationManager.SubscribeTo(FirebaseNotificationManager.Topics.All);
            }
            else if (ViewModel.Eltatia)
            {
                FirebaseNotificationManager.SubscribeTo(FirebaseNotificationManager.Topics.Eltatia);
            }
            else if (ViewModel.Evf)
            {
                FirebaseNotificationManager.SubscribeTo(FirebaseNotificationManager.Topics.Evf);
            }
            else
            {
                FirebaseNotificationManager.UnsubscribeAll();
            }
        }

        /// <summary>
        /// Replaces stored news and the type selection with the list view's selection, then
        /// reloads. typeStackLayout stays hidden while loading, and PopupCancel_Tapped checks it.
        /// </summary>
        private async void PopupOk_Clicked(object sender, EventArgs e)
        {
            ViewModel.ClearStoredNews();
            ViewModel.TransmissionTypesSelected.Clear();

            // The selection is copied with ToList before iterating; any item that isn't a string
            // is added as null.
            foreach (var item in typeListView.SelectedItems.ToList())
            {
                ViewModel.TransmissionTypesSelected.Add(item as string);
            }

            typeStackLayout.IsVisible = false;

            await ViewModel.LoadNews(false, false, ShowTimeOutLabel);

            popupTypeView.IsVisible = false;
            typeStackLayout.IsVisible = true;
        }

        private void PopupCancel_Tapped(object sender, EventArgs e)
        {
            popupTypeView.IsVisible = false;

            // While an OK reload is running, the stack layout is hidden, so cancel only closes the
            // popup and leaves the new selection in place.
            if (!typeStackLayout.IsVisible)
                return;

            ViewModel.TransmissionTypesSelected.Clear();
            // Restores the selection taken in OnAppearing.
            ViewModel.TransmissionTypesSelected.AddRange(ViewModel.PreviousTypesSelected);
        }

        private void TypeListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Tapping "ALL" clears the list view's selected items. Tapping any other type removes
            // "ALL" from them.
            if (e.ItemData as string == "ALL")
            {
                typeListView.SelectedItems.Clear();
                return;
            }

            typeListView.SelectedItems.Remove("ALL");
            return;
        }
    }
}
