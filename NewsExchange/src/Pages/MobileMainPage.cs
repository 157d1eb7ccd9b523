/*
 * Adapts the shared main page for phones by supplying the mobile news list and rebuilding the
 * login flow on logout.
 */
using Xamarin.Forms;
using NewsExchangeCommon.Pages;
using NewsExchange.Pages;
using NewsExchangeCommon.Core;

namespace NewsExchange.Pages
{
    public class MobileMainPage : MainPage
    {
        public override NewsListPage GetNewsListPage()
        {
            return new MobileNewsListPage();
        }
        public override void OnLogout()
        {
            // go back to login page
            (Application.Current as App).MainPage = new NavigationPage(new MobileLoginPage()) { BarBackgroundColor = CoreDesign.VELVERIX_BlueColor, BarTextColor = Color.White };
        }
    }
}
