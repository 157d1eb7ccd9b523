/*
 * Backs the news feed. It fetches pages of NewsDTO from NewsWrapper for the selected date filter
 * and transmission types, converts them to News, and keeps them in the bound News collection
 * ordered newest ScheduledStart first. Pages fetched under the default filter are also written to
 * Realm, and LoadExistingNews shows those stored items before the first network load. LoadNews
 * either merges a page into the list, skipping CdnIds it already holds, or replaces the list when
 * the filter or type selection has changed since the last replacement.
 */
using NewsExchangeCommon.Extensions;
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Models.Exceptions;
using NewsExchangeCommon.Models.Realm;
using NewsExchangeCommon.Repositories;
using NewsExchangeCommon.Wrappers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace NewsExchangeCommon.ViewModels
{

    public class NewsListViewModel : BaseViewModel
    {
        public NewsWrapper Wrapper { get; set; }

        private readonly NewsRepository newsRepository;

        private int filterSelected;
        public int FilterSelected
        {
            get => filterSelected;
            set
            {
                // The old value is recorded even when the same value is set again, and in that
                // case LoadNews merges rather than replaces.
                PreviousFilterSelected = filterSelected;
                filterSelected = value;
                NotifyPropertyChanged();
            }
        }

        public int PreviousFilterSelected { get; set; }

        public ObservableCollection<News> News { get; set; } = new ObservableCollection<News>();

        /// <summary>
        /// Index 1 maps to the day count "1" in LoadNews, 2 to "7" and 3 to "30". Index 0, and any
        /// other value, requests with no day count.
        /// </summary>
        public string[] FilterValues { get; set; } = {
            "TODAY'S FEED (NO UPCOMING)", "1 DAY UPCOMING", "7 DAYS UPCOMING", "30 DAYS UPCOMING"
        };
        
        public List<string> TransmissionTypes { get; set; } = new List<string>
        {
            "ALL",
            "NEWS",
            "SPORT",
            "SOCIAL",
            "BREAKING",
            "LIVE"
        };
        
        public List<string> TransmissionTypesSelected { get; set; } = new List<string>();
        /// <summary>
        /// A copy of TransmissionTypesSelected taken at the last replacement. LoadNews compares the
        /// two lists element by element, in order.
        /// </summary>
        public List<string> PreviousTypesSelected { get; set; } = new List<string>();
        
        private bool _isPullRefreshing;
        public bool IsPullRefreshing
        {
            get => _isPullRefreshing;
            set
            {
                _isPullRefreshing = value;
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

        private bool? _isPushRefreshing;
        public bool? IsPushRefreshing
        {
            get => _isPushRefreshing;
            set
            {
                _isPushRefreshing = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The page index sent to the wrapper. Every call without loadMore resets it to 0, and each
        /// load-more call increments it before its request.
        /// </summary>
        private int _page;

        public Command<object> LoadMoreItemsCommand { get; set; }

        public NewsListViewModel()
        {
            Wrapper = new NewsWrapper();
            newsRepository = new NewsRepository();
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems);
        }

        /// <summary>
        /// When the list is empty, the ten latest stored items are shown first. The network load
        /// that follows is not a load-more call, so it replaces those items if the filter or types
        /// changed and merges into them otherwise.
        /// </summary>
        public async void LoadExistingNews(Action onFinish)
        {
            if (News.Count == 0)
            {
                UpdateNews(newsRepository.LoadFirstNews().ToList());
            }

            await LoadNews();
            onFinish?.Invoke();
        }
        
        private async void LoadMoreItems(object obj)
        {
            // Nothing is paged in until a first load has filled the list.
            if (News.Count == 0)
            {
                return;
            }
            
            // The command parameter is used as the Syncfusion list view, and its busy indicator
            // stays on while the page loads.
            var sfList = obj as Syncfusion.ListView.XForms.SfListView;
            sfList.IsBusy = true;
            await LoadNews(true, false);
            sfList.IsBusy = false;
        }

        private bool _eltatia;

        public bool Eltatia
        {
            get => _eltatia;
            set
            {
                _eltatia = value;
                NotifyPropertyChanged();
            }
        }

        private bool _evf;

        public bool Evf
        {
            get => _evf;
            set
            {
                _evf = value;
                NotifyPropertyChanged();
            }
        }

        private bool _isSettingsBarVisible;

        public bool IsSettingsBarVisible
        {
            get => _isSettingsBarVisible;
            set
            {
                _isSettingsBarVisible = value;
                NotifyPropertyChanged();
            }
        }

        private bool _isSettingsBarEnabled = true;
        public bool IsSettingsBarEnabled
        {
            get => _isSettingsBarEnabled;
            set
            {
                _isSettingsBarEnabled = value;
                NotifyPropertyChanged();
                // IsWarningVisible is computed from this field, so its change notification is
                // raised here too.
                NotifyPropertyChanged(nameof(IsWarningVisible));
            }
        }

        public bool IsWarningVisible => !_isSettingsBarEnabled;
        
        public async Task LoadNews(bool loadMore = false, bool refresh = false, Action onTimeOut = null)
        {
            // For example, a plain load followed by two load-more calls requests pages 0, 1 and 2.
            if (loadMore)
            {
                _page++;
            }
            else
                _page = 0;

            try
            {
                List<NewsDTO> list;
                switch (FilterSelected)
                {
                    case 1:
                        list = await Wrapper.GetNews(_page, "1", TransmissionTypesSelected);
                        break;

                    case 2:
                        list = await Wrapper.GetNews(_page, "7", TransmissionTypesSelected);
                        break;

                    case 3:
                        list = await Wrapper.GetNews(_page, "30", TransmissionTypesSelected);
                        break;

                    default:
                        list = await Wrapper.GetNews(_page, null, TransmissionTypesSelected);
                        // Only the default filter stores its pages, load-more pages included.
                        newsRepository.SaveAll(list.Select(dto => new News(dto)).ToList());
                        break;
                }

                // A plain load still merges when neither the filter nor the types changed, so a
                // pull-to-refresh adds new items instead of rebuilding the list. For example,
                // previous 2 and current 2 with the same types merges, while previous 0 and
                // current 2 replaces.
                loadMore |= PreviousFilterSelected == FilterSelected && PreviousTypesSelected.SequenceEqual(TransmissionTypesSelected);
                if (loadMore)
                {
                    UpdateNews(list);
                    if (refresh)
                    { 
                        // On refresh, each item that is already shown re-raises its date change so
                        // that date bindings update.
                        foreach (News news in News)
                        {                           
                            news.NotifyDateChanged();
                        }
                    }
                    
                }
                else
                {
                    // Replacing assigns a new collection, so the notification names News itself.
                    // The current selection then becomes the baseline for the next comparison.
                    News = new ObservableCollection<News>(list.Select(n => new News(n)).OrderByDescending(n => n.ScheduledStart));
                    NotifyPropertyChanged(nameof(News));
                    PreviousFilterSelected = FilterSelected;
                    // The elements are copied rather than the reference, so later edits to
                    // TransmissionTypesSelected can still be detected as a change.
                    PreviousTypesSelected.Clear();
                    PreviousTypesSelected.AddRange(TransmissionTypesSelected);
                }
            }
            catch (AppTimeoutException)
            {
                // On timeout the list is left unchanged and only onTimeOut runs.
                onTimeOut?.Invoke();
            }
        }

        private void UpdateNews(List<News> list)
        {
            // Each item is inserted at its sorted position, and a single News notification follows
            // only if at least one item was added.
            bool added = false;
            foreach (News n in list)
            {
                int index = GetIndexToInsert(News, n);

                if (index >= 0)
                {
                    News.Insert(index, n);
                    added = true;
                }
            }

            if (added)
            {
                NotifyPropertyChanged(nameof(News));
            }
        }

        private void UpdateNews(List<NewsDTO> list)
        {
            UpdateNews(list.Select(n => new News(n)).ToList());
        }
        
        /// <summary>
        /// Returns -1 if an item with the same CdnId is already present. Otherwise it returns the
        /// index of the first item scheduled strictly earlier than the new one, or Count to append.
        /// For example, with [10:00, 09:00, 08:00] and a new 09:00 item, the result is 2, after the
        /// existing 09:00 item.
        /// </summary>
        private static int GetIndexToInsert(ObservableCollection<News> listToUpdate, News news)
        {
            int index = 0;
            bool found = false;

            if (listToUpdate.Count == 0)
            {
                return 0;
            }

            if(listToUpdate.Any(n => n.CdnId.Equals(news.CdnId)))
            {
                return -1;
            }

            do 
            { 
                if (listToUpdate[index].ScheduledStart.CompareTo(news.ScheduledStart) < 0)
                {
                    found = true;
                }
                else
                {
                    index++;
                }
            } while (index < listToUpdate.Count && !found);

            return index;
        }

        /// <summary>
        /// Each read of this property builds a new Command. A refresh is a plain load, so it merges
        /// or replaces by the rule in LoadNews.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
            IsPullRefreshing = true;

            await LoadNews();

            IsPullRefreshing = false;
        });

        /// <summary>
        /// Removes every stored News object from Realm and leaves the on-screen collection as it
        /// is.
        /// </summary>
        public void ClearStoredNews()
        {
            newsRepository.DeleteAll();
        }
    }
}
