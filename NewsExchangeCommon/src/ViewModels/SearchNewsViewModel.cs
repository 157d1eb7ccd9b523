/*
 * Backs the search form. The constructor loads the category, transmission type and source names
 * offered as choices from their Realm repositories, filtered and ordered by extension methods.
 * SearchFilters holds the user's picks. ManageSearchEnabled recomputes the counters and flags from
 * those picks and enables search when any single filter is set. These are plain auto-properties,
 * so each one raises its own change notification.
 */
using NewsExchangeCommon.Extensions;
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace NewsExchangeCommon.ViewModels
{
    public class SearchNewsViewModel : BaseViewModel
    {
        private readonly CategoryRepository categoryRepository;
        private readonly SourceRepository sourceRepository;
        private readonly TransmissionTypeRepository transmissionTypeRepository;

        public string Search { get; set; }
        public SearchFilters SearchFilters { get; set; }
        public int CountCategoriesSelected { get; set; }
        public int CountTypesSelected { get; set; }
        public bool IsSourceSelected { get; set; }
        public bool IsDatesSelected { get; set; }
        public List<string> Sources { get; set; } = new List<string>();
        public List<string> Categories { get; set; } = new List<string>();
        public List<string> TransmissionTypes { get; set; } = new List<string>();
        public bool IsSearchEnabled { get; set; }
        
        public SearchNewsViewModel()
        {
            categoryRepository = new CategoryRepository();
            sourceRepository = new SourceRepository();
            transmissionTypeRepository = new TransmissionTypeRepository();
            
            SearchFilters = new SearchFilters();
            
            LoadCategories();
            LoadTransmissionTypes();
            LoadSources();
        }

        public void LoadCategories()
        {
            Categories = categoryRepository.GetAll().DisplayedCategories().Select(c => c.DisplayedCategoryName()).OrderCategories().ToList();
            NotifyPropertyChanged(nameof(Categories));
        }

        public void LoadSources()
        {
            // Sources are ordered by Qcode before they become names, so the list follows code
            // order rather than name order.
            Sources = sourceRepository.GetAll().DisplayedSources().OrderBy(c => c.Qcode).Select(c => c.DisplayedSourceName()).ToList();
            NotifyPropertyChanged(nameof(Sources));
        }

        public void LoadTransmissionTypes()
        {
            // As with categories, the ordering is applied to the name strings.
            TransmissionTypes = transmissionTypeRepository.GetAll().DisplayedTransmissionTypes()
                .Select(c => c.DisplayedTransmissionTypeName()).OrderTransmissionTypes().ToList();
            NotifyPropertyChanged(nameof(TransmissionTypes));
        }

        /// <summary>
        /// The text is read from SearchFilters.Search, not from this class's Search property. For
        /// example, setting only a FromDate enables search, while no text, categories, types,
        /// source or dates disables it.
        /// </summary>
        public bool ManageSearchEnabled()
        {
            // ManageSearchFilters must run first, because the condition below reads the counters
            // and flags it refreshes.
            ManageSearchFilters();
            IsSearchEnabled = !string.IsNullOrEmpty(SearchFilters.Search) || CountCategoriesSelected > 0 ||
                              CountTypesSelected > 0 || IsSourceSelected || IsDatesSelected;
            NotifyPropertyChanged(nameof(IsSearchEnabled));
            return IsSearchEnabled;
        }

        private void ManageSearchFilters()
        {
            CountCategoriesSelected = SearchFilters.SelectedCategories.Count;
            NotifyPropertyChanged(nameof(CountCategoriesSelected));
            CountTypesSelected = SearchFilters.SelectedTransmissionTypes.Count;
            NotifyPropertyChanged(nameof(CountTypesSelected));
            // An empty source string counts as no source.
            IsSourceSelected = !string.IsNullOrEmpty(SearchFilters.SelectedSource);
            NotifyPropertyChanged(nameof(IsSourceSelected));
            IsDatesSelected = SearchFilters.FromDate.HasValue || SearchFilters.ToDate.HasValue;
            NotifyPropertyChanged(nameof(IsDatesSelected));
        }
    }
}
