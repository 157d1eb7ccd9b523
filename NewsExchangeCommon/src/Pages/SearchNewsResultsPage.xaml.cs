/*
 * An abstract Xamarin.Forms page that lists news search results and lets subclasses decide what
 * selection and cancel mean. The constructor builds a view model from the search filters, makes it
 * the binding context and wires an item-click command that either pushes a details page or stores
 * the clicked item in the bindable News property. Size changes track orientation and set the
 * list's column count and the news column width. Typing in the search bar reapplies the view
 * model's filter to the list's data source.
 */
using System;
using System.Windows.Input;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Models.Realm;
using NewsExchangeCommon.Pages.Templates;
using NewsExchangeCommon.ViewModels;
using NewsExchangeCommon.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class SearchNewsResultsPage : BasePage
    {
        public static readonly BindableProperty NewsColumnDefinitionWidthProperty = BindableProperty.Create(nameof(NewsColumnDefinitionWidth), typeof(GridLength), typeof(SearchNewsResultsPage), new GridLength(0, GridUnitType.Star), BindingMode.OneWay, propertyChanged: NewsColumnDefinitionWidthPropertyChanged);
        public GridLength NewsColumnDefinitionWidth
        {
            get { return (GridLength)GetValue(NewsColumnDefinitionWidthProperty); }
            set { SetValue(NewsColumnDefinitionWidthProperty, value); }
        }
        private static void NewsColumnDefinitionWidthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public ICommand ItemClickedCommand { get; set; }

        public static readonly BindableProperty NewsProperty = BindableProperty.Create(nameof(News), typeof(News), typeof(SearchNewsResultsPage), null, BindingMode.OneWay, propertyChanged: NewsPropertyChanged);
        public News News
        {
            get { return (News)GetValue(NewsProperty); }
            set { SetValue(NewsProperty, value); }
        }
        private static void NewsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public SearchNewsResultsViewModel ViewModel { get; set; }

        readonly ControlTemplate newsListTemplate = new ControlTemplate(typeof(TabletSearchNewsResultsTemplate));

        protected SearchNewsResultsPage(SearchFilters searchFilters)
        {
			// The view model and binding context are set before InitializeComponent, so bindings
			// declared in the XAML resolve against this view model.
			ViewModel = new SearchNewsResultsViewModel(searchFilters);
            BindingContext = ViewModel;

            ItemClickedCommand = new Command((obj) =>
            {
                var newsClicked = (News)obj;

                // Only a tablet in landscape keeps the item on this page by assigning News. A
                // portrait tablet or any other device pushes a new details page.
                if (ContextHelper.IsTablet)
                {
                    if (!IsLandscape)
                    {
                        Navigation.PushAsync(new NewsDetailsPage(newsClicked));
                    }
                    else
                    {
                        News = newsClicked;
                    }
                }
                else
                {
                    Navigation.PushAsync(new NewsDetailsPage(newsClicked));
                }
            });

			InitializeComponent();

            SizeChanged += OnSizeChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            NavigationPage.SetHasNavigationBar(this, false);

            // When a control template is applied, the filter is hidden.
            if (ControlTemplate != null)
            {
                ViewModel.IsFilterVisible = false;
            }
        }

        public bool IsLandscape { get; set; }
        public bool OrientationChanged { get; set; }
		NewsDetailsView DetailsView { get; set; }

        void OnSizeChanged(object sender, EventArgs e)
        {
            // A square size counts as portrait because the comparison is strict.
            var isLandscape = Width > Height;

            // True only when orientation flipped since the last size change. IsLandscape starts
            // false, so a first landscape layout reports a change.
            OrientationChanged = (isLandscape != IsLandscape);

            IsLandscape = isLandscape;

			if (Device.Idiom == TargetIdiom.Phone)
			{
				ViewModel.ListColumnCount = IsLandscape ? 2 : 1;
			}
			else
			{
				if (IsLandscape)
				{
					ViewModel.ListColumnCount = 1;
					// Landscape tablets use one list column and give the news column 1.5 star
					// width.
					NewsColumnDefinitionWidth = new GridLength(1.5, GridUnitType.Star);
				}
				else
				{
					// A portrait tablet changes layout only while DetailsView is null. The 0
					// converts implicitly to a zero absolute width.
					if (DetailsView == null)
					{
						ViewModel.ListColumnCount = 2;
						NewsColumnDefinitionWidth = 0;
					}
				}
			}
        }

		public void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
		{
			// The data source can be null before the list is populated. The filter predicate is
			// reassigned and then refreshed so the new text takes effect.
			if (newsListView.DataSource != null)
			{
				newsListView.DataSource.Filter = ViewModel.FilterResults;
				newsListView.DataSource.RefreshFilter();
			}
		}

		public void Cancel_Clicked(object sender, EventArgs e)
		{
			OnCancel();
		}

		protected override ControlTemplate GetTemplate()
        {
            // The same template instance is returned on every call.
            return newsListTemplate;
        }

		public abstract void OnNewsSelected(News news);
		public abstract void OnCancel();
    }
}
