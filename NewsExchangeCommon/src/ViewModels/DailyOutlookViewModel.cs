using Flurl;
using Flurl.Http;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.Extensions;
using NewsExchangeCommon.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace NewsExchangeCommon.ViewModels
{
    /// <summary>
    /// Outlook screen: FilterSelected picks the period (index 4 is the custom range of
    /// OutlookFilters) and TypeSelected the type sent to the backend.
    /// </summary>
    public class DailyOutlookViewModel : BaseViewModel
    {
        public string[] FilterValues { get; set; } = { "TODAY", "TOMORROW", "NEXT 7 DAYS", "NEXT 30 DAYS", "CUSTOM DATES" };

        public int FilterSelected { get; set; }

        public string[] TypeValues { get; set; } = { "ALL", "NEWS", "SPORT", "LIVE" };

        public int TypeSelected { get; set; }

        public OutlookFilters OutlookFilters { get; set; } = new OutlookFilters();

        /// <summary>
        /// First and last day of each period before the custom one, counted from today.
        /// </summary>
        private static readonly int[][] Periods = { new[] { 0, 0 }, new[] { 1, 1 }, new[] { 0, 6 }, new[] { 0, 29 } };

        /// <summary>
        /// The outlook HTML of the chosen period and type, from the start of its first day to the
        /// end of its last; null when the backend has none or fails.
        /// </summary>
        public async Task<WebViewSource> GetDailyOutlookSource()
        {
            DateTime? from = OutlookFilters.FromDate, to = OutlookFilters.ToDate;
            if (FilterSelected != 4)
            {
                from = DateTime.Today.AddDays(Periods[FilterSelected][0]);
                to = DateTime.Today.AddDays(Periods[FilterSelected][1]);
            }

            IsLoading = true;
            try
            {
                var html = await ContextHelper.BASE_URL.AppendPathSegment(ContextHelper.URL_OUTLOOK)
                    .WithOAuthBearerToken(await ContextHelper.AccessToken())
                    .WithTimeout(20)
                    .WithSearchFilters(new SearchFilters { FromDate = from?.Date, ToDate = to?.Date.AddDays(1).AddSeconds(-1), Limit = 0 })
                    .SetQueryParam("type", TypeValues[TypeSelected])
                    .GetStringAsync();
                return new HtmlWebViewSource { Html = html };
            }
            catch (FlurlHttpException fex)
            {
                ExceptionHandling.Handle(fex);
                return null;
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
