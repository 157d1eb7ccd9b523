using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using NewsExchangeCommon.Models;

namespace NewsExchangeCommon.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage
    {
        /// <summary>
        /// Keep these targets matching the contact label text in the XAML.
        /// </summary>
        private const string PHONE_URI = "tel:+15550100";
        private const string EMAIL_URI = "mailto:newsdesk@contact.example";

        public ListView ListView { get { return listView; } }

        public MasterPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Read on every appearance so the name tracks the current sign-in; GetAsync yields
            // null when no "user" entry exists, and logout leaves an empty one.
            var userName = await SecureStorage.GetAsync("user");
            loginUserName.Text = string.IsNullOrEmpty(userName) ? "-no user-" : userName;
        }

        private void Phone_Tapped(object sender, EventArgs e)
        {
            Launcher.OpenAsync(PHONE_URI);
        }

        private void Email_Tapped(object sender, EventArgs e)
        {
            Launcher.OpenAsync(EMAIL_URI);
        }
    }
    
}
