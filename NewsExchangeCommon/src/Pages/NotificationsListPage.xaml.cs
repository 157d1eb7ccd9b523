/*
 * Shows the alerts list and a settings bar for choosing which of two notification topics to
 * receive. Each time the page appears, it reads the current topic subscription and turns it into
 * two view-model flags. It then reads whether the device allows notifications and fetches alerts,
 * showing a timeout label if the fetch calls back. Toggling a switch turns the two flags back into
 * a single subscription call, keeping flags and topic in step.
 */
using NewsExchangeCommon.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static NewsExchangeCommon.Core.FirebaseNotificationManager;

namespace NewsExchangeCommon.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsListPage : BasePage
    {
        public NotificationsListViewModel ViewModel { get; set; }
        public NotificationsListPage()
        {
            // The view model is created and bound before InitializeComponent, so XAML bindings
            // resolve against it as the elements are built.
            ViewModel = new NotificationsListViewModel();
            BindingContext = ViewModel;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Getting notification topic
            Topics topic = await GetCurrentTopic();

            // Each topic maps to a pair of flags. For example, All sets both true, and any topic
            // not listed falls to default, which clears both.
            switch(topic)
            {
                case Topics.None:
                    ViewModel.Eltatia = false;
                    ViewModel.Evf = false;
                    break;
                case Topics.All:
                    ViewModel.Eltatia = true;
                    ViewModel.Evf = true;
                    break;
                case Topics.Eltatia:
                    ViewModel.Eltatia = true;
                    ViewModel.Evf = false;
                    break;
                case Topics.Evf:
                    ViewModel.Eltatia = false;
                    ViewModel.Evf = true;
                    break;
                default:
                    ViewModel.Eltatia = false;
                    ViewModel.Evf = false;
                    break;
            }

            // Getting notification status
            ViewModel.IsSettingsBarEnabled = await DependencyService.Get<Interfaces.IDeviceUtils>().AreNotificationsEnabled();

            // Getting notifications
            await ViewModel.GetELTATIAAlerts(() => TimeOutLabel.IsVisible = true);
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection stops the tapped row from staying selected; nothing else is
            // done with the tap.
            if (e == null) return;
            ((ListView)sender).SelectedItem = null;
        }

        private void Settings_Icon_Clicked(object sender, EventArgs e)
        {
            ViewModel.IsSettingsBarVisible = !ViewModel.IsSettingsBarVisible;
        }

        private void Switch_OnToggled(object sender, ToggledEventArgs e)
        {
            // This reverses the mapping in OnAppearing: both flags give All, a single flag gives
            // its own topic, and neither removes every subscription.
            if (ViewModel.Eltatia && ViewModel.Evf)
                SubscribeTo(Topics.All);
            else if (ViewModel.Eltatia)
                SubscribeTo(Topics.Eltatia);
            else if (ViewModel.Evf)
                SubscribeTo(Topics.Evf);
            else UnsubscribeAll();
        }

        /// <summary>
        /// Only the timeout callback passed in OnAppearing shows this label again.
        /// </summary>
        private void TimeOutLabel_Tapped(object sender, EventArgs e) => TimeOutLabel.IsVisible = false;


    }

}
