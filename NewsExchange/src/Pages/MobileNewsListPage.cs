/*
 * Phone version of the news list: choosing an article or search pushes the next page onto the
 * current navigation stack.
 */
using Xamarin.Forms;
using NewsExchangeCommon.Pages;
using NewsExchange.Pages;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.Models.Realm;

namespace NewsExchange.Pages
{
    public class MobileNewsListPage : NewsListPage
    {
        public override void OnNewsSelected(News news)
        {
            Navigation.PushAsync(new NewsDetailsPage(news));
        }
        public override void OnSearchClicked()
        {
            Navigation.PushAsync(new MobileSearchNewsPage());
        }
    }
}
