/*
 * Builds the app's flyout shell and swaps the detail page as the user picks menu entries. The
 * constructor wires up notification subscriptions and chooses the first detail page from the
 * notification flags in ContextHelper. Menu selections flow from OnItemSelected into
 * MasterPageActionFor, which either logs out, opens device settings or shows a new page.
 * Subclasses supply the news list page and the logout behaviour.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NewsExchangeCommon.Core;
using System;
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Interfaces;

namespace NewsExchangeCommon.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class MainPage : FlyoutPage
    {
        protected MainPage()
        {
            InitializeComponent();

            FirebaseNotificationManager.InitSubscriptions();

            // An app opened from a notification without a specific id starts on the notification
            // list, and every other launch starts on the news list.
            if (ContextHelper.NotificationOpened && ContextHelper.NotificationId == null)
            {
                Detail = new NavigationPage(new NotificationsListPage()) { BarBackgroundColor = CoreDesign.VELVERIX_BlueColor, BarTextColor = Color.White };
            }
            else
            {
                Detail = new NavigationPage(GetNewsListPage()) { BarBackgroundColor = CoreDesign.VELVERIX_BlueColor, BarTextColor = Color.White };
            }

            // Reset here so that a MainPage built later in the same run starts on the news list.
            ContextHelper.NotificationOpened = false;

            masterPage.ListView.ItemSelected += OnItemSelected;
            
            FlyoutLayoutBehavior = FlyoutLayoutBehavior.SplitOnPortrait;
        }

        public abstract NewsListPage GetNewsListPage();

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
            if (item == null)
                return;
            
            MasterPageActionFor(item);

            // Closes the flyout unless it is docked beside the page, and clears the selection so
            // choosing the same item again raises ItemSelected again.
            if (!((IFlyoutPageController)this).ShouldShowSplitMode)
                IsPresented = false;
            masterPage.ListView.SelectedItem = null;
        }

        /// <summary>
        /// Target types are matched by exact equality, so a subclass of one of these pages falls
        /// through to the reflection branch.
        /// </summary>
        public async void MasterPageActionFor(MasterPageItem item)
        {
            if (typeof(LoginPage) == item.TargetType)
            {
                // The token reset and the emptied "user" entry are awaited in order before the
                // topic unsubscribe and the subclass's OnLogout run.
                await ContextHelper.AccessToken(null);
                await SecureStorage.SetAsync("user", string.Empty);
                FirebaseNotificationManager.UnsubscribeAll();
                OnLogout();
            }
            else if (typeof(PreferencesPage) == item.TargetType)
            {
                DependencyService.Get<IDeviceUtils>().OpenApplicationSettings();
            }
            else if (typeof(NewsListPage) == item.TargetType)
            {
                Detail = new NavigationPage(GetNewsListPage()) { BarBackgroundColor = CoreDesign.VELVERIX_BlueColor, BarTextColor = Color.White };
            }
            else
            {
                try
                {
                    // If creation throws, the exception goes to ExceptionHandling and the current
                    // Detail page stays in place.
                    var page = GetPageFromTargetType(item);

                    Detail = new NavigationPage(page) { BarBackgroundColor = CoreDesign.VELVERIX_BlueColor, BarTextColor = Color.White };
                }
                catch (Exception ex)
                {
                    ExceptionHandling.Handle(ex);
                }
            }
        }

        static Page GetPageFromTargetType(MasterPageItem item)
        {
            // CreateInstance needs a public parameterless constructor, and the cast throws if the
            // created type is not a Page.
            return (Page)Activator.CreateInstance(item.TargetType);
        }

        public abstract void OnLogout();
    }
}
