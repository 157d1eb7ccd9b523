namespace NewsExchangeCommon.Pages {
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages/SearchNewsPage.xaml")]
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public abstract partial class SearchNewsPage : NewsExchangeCommon.Pages.BasePage {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Grid FilterGrid;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label CategoriesFilterLabel;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label TypesFilterLabel;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label SourceFilterLabel;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label DatesFilterLabel;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label CategoriesLabel;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.ScrollView CategoriesBloc;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Grid CategoriesGrid;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.BoxView CategTypesBox;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label TypesLabel;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.ScrollView TypesBloc;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Grid TransmissionTypesGrid;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.BoxView TypeSourceBox;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.StackLayout SourceBloc;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.BoxView SourceDatesBox;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label DatesLabel;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Grid DatesBloc;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Button searchButton;

        public abstract void OnSearchNews(NewsExchangeCommon.Models.SearchFilters searchFilters);

        public NewsExchangeCommon.ViewModels.SearchNewsViewModel ViewModel { get; set; }

        protected SearchNewsPage() {
            ViewModel = new NewsExchangeCommon.ViewModels.SearchNewsViewModel();
            BindingContext = ViewModel;
            InitializeComponent();
            GenerateCategoriesGrid();
            GenerateTransmissionTypesGrid();
            HideAll();
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        private void HideAll() {
            CategoriesLabel.IsVisible = false;
            CategoriesBloc.IsVisible = false;
            CategTypesBox.IsVisible = false;
            TypesLabel.IsVisible = false;
            TypesBloc.IsVisible = false;
            TypeSourceBox.IsVisible = false;
            SourceBloc.IsVisible = false;
            SourceDatesBox.IsVisible = false;
            DatesLabel.IsVisible = false;
            DatesBloc.IsVisible = false;
            searchButton.IsVisible = false;
        }

        private void GenerateCategoriesGrid() {
            int row = 0;
            int col = 0;
            int count = 0;
            ViewModel.Categories.ForEach(category => {
                var button = new Xamarin.Forms.Button { Text = category };
                Xamarin.Forms.BindableObjectExtensions.SetAppThemeColor(button, Xamarin.Forms.Button.TextColorProperty, NewsExchangeCommon.Core.CoreDesign.LightSecondaryColor, NewsExchangeCommon.Core.CoreDesign.DarkSecondaryColor);
                Xamarin.Forms.BindableObjectExtensions.SetAppThemeColor(button, Xamarin.Forms.VisualElement.BackgroundColorProperty, NewsExchangeCommon.Core.CoreDesign.LightTertiaryColor, NewsExchangeCommon.Core.CoreDesign.DarkTertiaryColor);
                button.Clicked += Category_Clicked;
                CategoriesGrid.Children.Add(button, col, row);
                count++;
                row = row == 0 ? 1 : 0;
                if (count % 2 == 0) {
                    col++;
                }
            });
        }

        private void GenerateTransmissionTypesGrid() {
            int col = 0;
            ViewModel.TransmissionTypes.ForEach(transmissionType => {
                var button = new Xamarin.Forms.Button { Text = transmissionType };
                Xamarin.Forms.BindableObjectExtensions.SetAppThemeColor(button, Xamarin.Forms.Button.TextColorProperty, NewsExchangeCommon.Core.CoreDesign.LightSecondaryColor, NewsExchangeCommon.Core.CoreDesign.DarkSecondaryColor);
                Xamarin.Forms.BindableObjectExtensions.SetAppThemeColor(button, Xamarin.Forms.VisualElement.BackgroundColorProperty, NewsExchangeCommon.Core.CoreDesign.LightTertiaryColor, NewsExchangeCommon.Core.CoreDesign.DarkTertiaryColor);
                button.Clicked += TransmissionType_Clicked;
                TransmissionTypesGrid.Children.Add(button, col, 0);
                col++;
            });
        }

        private void Category_Clicked(object sender, System.EventArgs e) {
            var button = sender as Xamarin.Forms.Button;
            if (!ViewModel.SearchFilters.SelectedCategories.Contains(button.Text)) {
                ViewModel.SearchFilters.SelectedCategories.Add(button.Text);
                button.BackgroundColor = NewsExchangeCommon.Core.CoreDesign.VELVERIX_BlueColor;
            } else {
                ViewModel.SearchFilters.SelectedCategories.Remove(button.Text);
                Xamarin.Forms.BindableObjectExtensions.SetAppThemeColor(button, Xamarin.Forms.VisualElement.BackgroundColorProperty, NewsExchangeCommon.Core.CoreDesign.LightTertiaryColor, NewsExchangeCommon.Core.CoreDesign.DarkTertiaryColor);
            }
            ManageSearchButton();
            ManageSearchFilter();
        }

        private void TransmissionType_Clicked(object sender, System.EventArgs e) {
            var button = sender as Xamarin.Forms.Button;
            if (!ViewModel.SearchFilters.SelectedTransmissionTypes.Contains(button.Text)) {
                ViewModel.SearchFilters.SelectedTransmissionTypes.Add(button.Text);
                button.BackgroundColor = NewsExchangeCommon.Core.CoreDesign.VELVERIX_GreenColor;
            } else {
                ViewModel.SearchFilters.SelectedTransmissionTypes.Remove(button.Text);
                Xamarin.Forms.BindableObjectExtensions.SetAppThemeColor(button, Xamarin.Forms.VisualElement.BackgroundColorProperty, NewsExchangeCommon.Core.CoreDesign.LightTertiaryColor, NewsExchangeCommon.Core.CoreDesign.DarkTertiaryColor);
            }
            ManageSearchButton();
            ManageSearchFilter();
        }

        private void Search_Clicked(object sender, System.EventArgs e) {
            OnSearchNews(ViewModel.SearchFilters);
        }

        private void Any_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            ManageSearchButton();
            ManageSearchFilter();
        }

        private void ManageSearchButton() {
            searchButton.BackgroundColor = ViewModel.ManageSearchEnabled() ? NewsExchangeCommon.Core.CoreDesign.VELVERIX_BlueColor : Xamarin.Forms.Color.LightGray;
            searchButton.IsVisible = ViewModel.ManageSearchEnabled();
        }

        private void Cancel_Clicked(object sender, System.EventArgs e) {
            Navigation.PopToRootAsync();
        }

        private void ManageSearchFilter() {
            if (CategoriesFilterLabel.Text == null) {
                return;
            }
            UpdateFilterLabel(CategoriesFilterLabel, CATEGORIES_FILTER_LABEL, ViewModel.CountCategoriesSelected);
            UpdateFilterLabel(TypesFilterLabel, TYPES_FILTER_LABEL, ViewModel.CountTypesSelected);
            UpdateFilterLabel(SourceFilterLabel, SOURCE_FILTER_LABEL, ViewModel.IsSourceSelected ? 1 : 0);
            UpdateFilterLabel(DatesFilterLabel, DATE_FILTER_LABEL, ViewModel.IsDatesSelected ? 1 : 0);
        }

        private void UpdateFilterLabel(Xamarin.Forms.Label filterLabel, string labelText, int itemCount) {
            string arrow = filterLabel.Text.Contains("▼") ? "▼" : "▲";
            string countText = itemCount > 0 ? string.Format("({0})", itemCount) : "";
            filterLabel.Text = labelText + countText + " " + arrow;
            filterLabel.FontAttributes = itemCount > 0 ? Xamarin.Forms.FontAttributes.Bold : Xamarin.Forms.FontAttributes.None;
        }

        private bool ToggleFilterLabel(Xamarin.Forms.Label filterLabel) {
            bool isCollapsed = filterLabel.Text.Contains("▼");
            filterLabel.Text = filterLabel.Text.Replace("▲", "▼");
            if (isCollapsed) {
                filterLabel.Text = filterLabel.Text.Replace("▼", "▲");
            }
            return isCollapsed;
        }

        private void Categories_Tapped(object sender, System.EventArgs e) {
            bool isVisible = ToggleFilterLabel(CategoriesFilterLabel);
            CategoriesLabel.IsVisible = isVisible;
            CategoriesBloc.IsVisible = isVisible;
            CategTypesBox.IsVisible = isVisible && TypesBloc.IsVisible;
        }

        private void Types_Tapped(object sender, System.EventArgs e) {
            bool isVisible = ToggleFilterLabel(TypesFilterLabel);
            TypesLabel.IsVisible = isVisible;
            TypesBloc.IsVisible = isVisible;
            CategTypesBox.IsVisible = isVisible && CategoriesBloc.IsVisible;
            TypeSourceBox.IsVisible = isVisible && SourceBloc.IsVisible;
        }

        private void Sources_Tapped(object sender, System.EventArgs e) {
            bool isVisible = ToggleFilterLabel(SourceFilterLabel);
            SourceBloc.IsVisible = isVisible;
            TypeSourceBox.IsVisible = isVisible && TypesBloc.IsVisible;
            SourceDatesBox.IsVisible = isVisible && DatesBloc.IsVisible;
        }

        private void Dates_Tapped(object sender, System.EventArgs e) {
            bool isVisible = ToggleFilterLabel(DatesFilterLabel);
            DatesLabel.IsVisible = isVisible;
            DatesBloc.IsVisible = isVisible;
            SourceDatesBox.IsVisible = isVisible && SourceBloc.IsVisible;
        }
    }
}
