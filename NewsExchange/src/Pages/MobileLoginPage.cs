/*
 * Supplies the phone navigation for the shared login screen's success and sign-in hooks.
 */
using Xamarin.Forms;
using NewsExchangeCommon.Pages;
using NewsExchange.Pages;
using NewsExchangeCommon.Core;

namespace NewsExchange.Pages
{
    public class MobileLoginPage : LoginPage
    {
        public override void OnLoginSuccess()
        {
            (Application.Current as App).MainPage = new MobileMainPage();
        }
        public override void OnSignInClicked()
        {
            Navigation.PushAsync(new SignInPage());
        }
    }
}
