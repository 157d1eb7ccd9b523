/*
 * Phone results page for a search, built from the filters handed over by the search page.
 */
using Xamarin.Forms;
using NewsExchangeCommon.Pages;
using NewsExchange.Pages;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Models.Realm;

namespace NewsExchange.Pages
{
    public class MobileSearchNewsResultsPage : SearchNewsResultsPage
    {
        public MobileSearchNewsResultsPage(SearchFilters searchFilter) : base(searchFilter)
        {
        }
        public override void OnCancel()
        {
            // Pops to the stack's root, discarding every page pushed above it, including this
            // results page and the search page.
            Navigation.PopToRootAsync();
        }
        public override void OnNewsSelected(News news)
        {
            Navigation.PushAsync(new NewsDetailsPage(news));
        }
    }
}
