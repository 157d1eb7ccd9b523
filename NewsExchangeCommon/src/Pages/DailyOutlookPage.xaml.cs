/*
 * Shows a daily outlook document in a web view, fetched through a view model that also serves as
 * the page's binding context. LoadOutlook asks the view model for a source, then shows either the
 * web view or a failure label, and hides the date range controls. Appearing, a type change, a
 * non-custom filter choice and Search all reload through it.
 */
using NewsExchangeCommon.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DailyOutlookPage : BasePage
    {
        public DailyOutlookViewModel ViewModel { get; set; }
        
        public DailyOutlookPage()
        {
            // The view model is bound before InitializeComponent, so bindings set up by the XAML
            // find it already in place.
            ViewModel = new DailyOutlookViewModel();
            BindingContext = ViewModel;

            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing fires on each return to the page, so the outlook reloads each time with
            // the current filters.
            await LoadOutlook();
        }

        private async Task LoadOutlook()
        {
            var pdfViewSource = await ViewModel.GetDailyOutlookSource();

            // A null source counts as a failed load.
            if(pdfViewSource != null)
            {
                WebView.IsVisible = true;
                FailedLabel.IsVisible = false;
                WebView.Source = pdfViewSource;
            }
            else
            {
                WebView.IsVisible = false;
                FailedLabel.IsVisible = true;
            }

            // This runs after every load, including one started by Search, so the date controls
            // close again after a custom search.
            dateLabel.IsVisible = false;
            dateFilterGrid.IsVisible = false;
            startDatePicker.IsVisible = false;
            endDatePicker.IsVisible = false;
            searchButton.IsVisible = false;
        }

        private async void FilterPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 4 opens the date inputs and waits for Search. Any other index clears both
            // dates first, so an earlier range no longer limits the load.
            if(filterPicker.SelectedIndex == 4)
            {
                dateLabel.IsVisible = true;
                dateFilterGrid.IsVisible = true;
                startDatePicker.IsVisible = true;
                endDatePicker.IsVisible = true;
                searchButton.IsVisible = true;
            }
            else
            {
                dateLabel.IsVisible = false;
                dateFilterGrid.IsVisible = false;
                startDatePicker.IsVisible = false;
                endDatePicker.IsVisible = false;
                searchButton.IsVisible = false;

                ViewModel.OutlookFilters.FromDate = null;
                ViewModel.OutlookFilters.ToDate = null;

                await LoadOutlook();
            }
            

        }

        private void FilterPickerLayout_Tapped(object sender, EventArgs e)
        {
            filterPicker.Focus();
        }

        private async void TypePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            await LoadOutlook();
        }

        private void TypePickerLayout_Tapped(object sender, EventArgs e)
        {
            typePicker.Focus();
        }

        private async void Search_Clicked(object sender, EventArgs e)
        {
            // The picked dates reach the filters only here, so changing a picker does nothing
            // until Search is pressed.
            ViewModel.OutlookFilters.FromDate = startDatePicker.Date;
            ViewModel.OutlookFilters.ToDate = endDatePicker.Date;
            await LoadOutlook();
        }
    }
}
