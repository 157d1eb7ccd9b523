/*
 * Supplies SearchNewsPage's InitializeComponent. It loads the page's XAML and copies each named
 * element into its field by name. It also declares the filter label constants.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlResourceId("NewsExchangeCommon.src.Pages.SearchNewsPage.xaml", "src/Pages/SearchNewsPage.xaml", typeof(NewsExchangeCommon.Pages.SearchNewsPage))]

namespace NewsExchangeCommon.Pages
{
    /// <summary>
    /// SearchNewsPage.cs declares the named fields, so the build skips XamlG for this page (see the
    /// csproj) and this is the InitializeComponent it would generate; XamlC compiles it.
    /// </summary>
    public abstract partial class SearchNewsPage
    {
        private const string CATEGORIES_FILTER_LABEL = "CATEGORIES";
        private const string TYPES_FILTER_LABEL = "TYPES";
        private const string SOURCE_FILTER_LABEL = "SOURCE";
        private const string DATE_FILTER_LABEL = "DATES";

        /// <summary>
        /// The named fields stay null until this has run.
        /// </summary>
        private void InitializeComponent()
        {
            this.LoadFromXaml(typeof(SearchNewsPage));
            FilterGrid = this.FindByName<Grid>(nameof(FilterGrid));
            CategoriesFilterLabel = this.FindByName<Label>(nameof(CategoriesFilterLabel));
            TypesFilterLabel = this.FindByName<Label>(nameof(TypesFilterLabel));
            SourceFilterLabel = this.FindByName<Label>(nameof(SourceFilterLabel));
            DatesFilterLabel = this.FindByName<Label>(nameof(DatesFilterLabel));
            CategoriesLabel = this.FindByName<Label>(nameof(CategoriesLabel));
            CategoriesBloc = this.FindByName<ScrollView>(nameof(CategoriesBloc));
            CategoriesGrid = this.FindByName<Grid>(nameof(CategoriesGrid));
            CategTypesBox = this.FindByName<BoxView>(nameof(CategTypesBox));
            TypesLabel = this.FindByName<Label>(nameof(TypesLabel));
            TypesBloc = this.FindByName<ScrollView>(nameof(TypesBloc));
            TransmissionTypesGrid = this.FindByName<Grid>(nameof(TransmissionTypesGrid));
            TypeSourceBox = this.FindByName<BoxView>(nameof(TypeSourceBox));
            SourceBloc = this.FindByName<StackLayout>(nameof(SourceBloc));
            SourceDatesBox = this.FindByName<BoxView>(nameof(SourceDatesBox));
            DatesLabel = this.FindByName<Label>(nameof(DatesLabel));
            DatesBloc = this.FindByName<Grid>(nameof(DatesBloc));
            searchButton = this.FindByName<Button>(nameof(searchButton));
        }
    }
}
