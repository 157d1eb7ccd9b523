/*
 * Turns a submitted search into navigation by pushing a results page that is given the chosen
 * filters.
 */
using Xamarin.Forms;
using NewsExchangeCommon.Pages;
using NewsExchange.Pages;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Models.Realm;

namespace NewsExchange.Pages
{
    public class MobileSearchNewsPage : SearchNewsPage
    {
        public override void OnSearchNews(SearchFilters searchFilters)
        {
            Navigation.PushAsync(new MobileSearchNewsResultsPage(searchFilters));
        }
    }
}
