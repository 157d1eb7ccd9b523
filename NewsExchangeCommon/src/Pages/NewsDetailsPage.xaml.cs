/*
 * Shows one news item, either from an item already in hand or from an id passed to the view
 * model's LoadNews; each constructor runs InitializeComponent first so newsDetailsView exists.
 */
using NewsExchangeCommon.Models.Realm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsDetailsPage : BasePage
    {
        public NewsDetailsPage(News selectedItem)
        {
            InitializeComponent();
            newsDetailsView.ViewModel.NewsItem = selectedItem;
            // The page title comes from the given item's category name.
            this.Title = newsDetailsView.ViewModel.NewsItem.CategoryName;
        }

        public NewsDetailsPage(string cdnId)
        {
            InitializeComponent();
            newsDetailsView.ViewModel.LoadNews(cdnId);
            // This path sets a fixed title instead of reading a category name.
            this.Title = "News";
        }
    }
}
