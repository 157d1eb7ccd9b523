/*
 * Sign-in page whose button handler opens a fixed SSO URL in the external browser through the
 * Xamarin.Essentials Launcher.
 */
using System;
using NewsExchangeCommon.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignInPage : ContentPage
    {
        private const string SSO_URL = "https://sso.newsportal.example/auth/XUI/#/new-user/";

        public SignInPage()
        {
            InitializeComponent();
        }

        private void OpenInBrowser_Clicked(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns before the browser opens.
            Launcher.OpenAsync(SSO_URL);
        }
    }
}
