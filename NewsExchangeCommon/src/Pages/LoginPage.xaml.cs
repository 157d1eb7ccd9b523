/*
 * Drives a login screen whose navigation is left to subclasses through the two abstract hooks. On
 * appearing, it restores the last username from secure storage and, if ContextHelper returns a
 * non-empty access token, tries a token login. The login button saves the username, requires
 * acceptance of a disclaimer, then logs in with credentials. A non-null user from either path
 * loads the view model's initial state before calling OnLoginSuccess, and NotAuthorizedException
 * shows an alert on the main thread.
 */
using System;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.ViewModels;
using NewsExchangeCommon.Models.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace NewsExchangeCommon.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public abstract partial class LoginPage : ContentPage
	{

		public abstract void OnLoginSuccess();
		public abstract void OnSignInClicked();

		public LoginViewModel ViewModel { get; set; }

		private const string DISCLAIMER = "News Exchange App \n\nBy accepting to use this application and downloading the content provided you agree to abide by all editorial restrictions outlined in the dopesheet and by the rules of the Dortedor News Exchange. This content is for your company’s use only, no third party use permitted. Content can only be used online on your company’s editorially controlled platforms. ELTATIA items are watermarked.\n\nContact Geneva:\n+00 00 000 0000 \nnewsdesk@contact.example";

        protected LoginPage()
		{
            // The view model is created and assigned as binding context before
            // InitializeComponent, so bindings declared in the XAML attach to it.
            ViewModel = new LoginViewModel();
            BindingContext = ViewModel;
		    InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            string userName = null;
            try
            {
                userName = await SecureStorage.GetAsync("user");
            }
            catch (ArgumentNullException) {}
            finally 
            {
                // Runs whether or not a value was found, so Username becomes an empty string
                // rather than null when nothing is stored.
                ViewModel.Username = !string.IsNullOrEmpty(userName) ? userName : "";
            }

            // Without a token the page stays put and waits for a manual login.
            if (string.IsNullOrEmpty(await ContextHelper.AccessToken()))
            {
                return;
            }

            try
            {
                var me = await ViewModel.LoginWithToken();
                if (me != null)
                {
                    ViewModel.LoadInitialState();
                    OnLoginSuccess();
                }
            }
            catch (NotAuthorizedException)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Error", "Credentials Error", "OK");
                });
            }
        }

        async void Handle_Login_Clicked(object sender, System.EventArgs e)
        {
            // Saved before the disclaimer, so the username is remembered even if the user cancels.
            await SecureStorage.SetAsync("user", ViewModel.Username);

            // DisplayAlert yields true only for "Ok"; choosing "Cancel" ends the handler without
            // logging in.
            if (!await DisplayAlert("Disclaimer", DISCLAIMER, "Ok", "Cancel"))
            {
                return;
            }

            try
            {
                var me = await ViewModel.Login();
				if (me != null)
                {
					ViewModel.LoadInitialState();
                    OnLoginSuccess();
                }
            }
            catch (NotAuthorizedException)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Error", "Credentials Error", "OK");
                });
            }
        }

        void Handle_Sign_Up_Tapped(object sender, System.EventArgs e)
        {
            OnSignInClicked();
        }

        void Handle_Tapped_CloseWaiter(object sender, System.EventArgs e)
        {
            // Sets IsLogin to false when the waiter element is tapped.
            ViewModel.IsLogin = false;
        }

    }
}
