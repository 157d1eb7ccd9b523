/*
 * Backs a search results list. Pages of NewsDTO that match SearchFilters are fetched from
 * NewsWrapper, converted to News, sorted newest first within each page, and appended to Results
 * and FullResults. LoadMoreItemsCommand drives the paging: it skips a call while IsRefreshing is
 * set and can run only while the list is not empty and no FilterText is set. FilterResults is a
 * view predicate that keeps items whose Slug contains FilterText, ignoring case.
 */
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Models.Exceptions;
using NewsExchangeCommon.Models.Realm;
using NewsExchangeCommon.Wrappers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace NewsExchangeCommon.ViewModels
{
    public class SearchNewsResultsViewModel : BaseViewModel
    {
        public NewsWrapper Wrapper { get; set; }
        public SearchFilters SearchFilters { get; set; }
        public string FilterText { get; set; }
        public ObservableCollection<News> Results { get; set; } = new ObservableCollection<News>();
        private List<News> FullResults { get; set; } = new List<News>();

        public SearchNewsResultsViewModel(SearchFilters searchFilters)
        {
            Wrapper = new NewsWrapper();
            SearchFilters = searchFilters;
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
        }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                NotifyPropertyChanged();
            }
        }

        private int listColumnCount = 1;
        public int ListColumnCount
        {
            get => listColumnCount;
            set
            {
                listColumnCount = value;
                NotifyPropertyChanged();
            }
        }
        
        private bool _isListEmpty;
        public bool IsListEmpty
        {
            get => _isListEmpty;
            set
            {
                _isListEmpty = value;
                NotifyPropertyChanged();
            }
        }
        
        private bool _isFilterVisible = true;
        public bool IsFilterVisible
        {
            get => _isFilterVisible;
            set
            {
                _isFilterVisible = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Starts at -1 because LoadMore increments before it requests, so the first request asks
        /// for page 0.
        /// </summary>
        private int _page = -1;
        public Command<object> LoadMoreItemsCommand { get; set; }
        
        private async void LoadMoreItems(object obj)
        {
            // A trigger that arrives during a load is dropped, so repeated scroll events don't
            // start overlapping loads.
            if (IsRefreshing )
            {
                return;
            }
            IsRefreshing = true;

            await LoadMore();
            
            IsRefreshing = false;
            // This is also set after the first load, so an empty first page makes CanLoadMoreItems
            // return false.
            IsListEmpty = Results.Count == 0;
        }

        public async Task LoadMore()
        {
            try
            {
                // The page is advanced before the request, and moved back when it times out, so
                // the next load requests it again.
                _page++;
                // Sorting applies within this page only, and the page is appended after the items
                // already shown.
                var list = (await Wrapper.GetNews(SearchFilters, _page)).Select(dto => new News(dto))
                    .OrderByDescending(news => news.ScheduledStart).ToList();

                list.ForEach(FullResults.Add);
                list.ForEach(Results.Add);
                NotifyPropertyChanged(nameof(Results));
            }
            catch (AppTimeoutException)
            {
                _page--;
                // Resetting IsRefreshing here also covers callers that use LoadMore outside the
                // command.
                IsRefreshing = false;
            }
        }
        
        private bool CanLoadMoreItems(object obj)
        {
            return !IsListEmpty && string.IsNullOrEmpty(FilterText);
        }
        
        public bool FilterResults(object obj)
        {
            if (string.IsNullOrEmpty( FilterText))
            {
                return true;
            }

            // This is a case-insensitive substring match on Slug, and objects that are not News
            // are rejected. For example, FilterText "rome" keeps the slug "ROME-FLOODS".
            return obj is News news && (news.Slug.ToLower().Contains(FilterText.ToLower()) || news.Slug.ToLower().Contains(FilterText.ToLower()));
        }
    }
}
