/*
 * Tablet grid layout for a SearchNewsResultsPage. It mirrors the page's column width and selected
 * news into its own controls and forwards its cancel button and search bar events to the page's
 * public handlers.
 */
using System;
using NewsExchangeCommon.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages.Templates
{
    public partial class TabletSearchNewsResultsTemplate : Grid
    {
        public TabletSearchNewsResultsTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parent must be a SearchNewsResultsPage; otherwise the as-cast gives null and the
        /// subscription throws.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            (Parent as SearchNewsResultsPage).PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) =>
            {
                if (SearchNewsResultsPage.NewsColumnDefinitionWidthProperty.PropertyName.Equals(e.PropertyName))
                {
                    contentColumn.Width = (Parent as SearchNewsResultsPage).NewsColumnDefinitionWidth;
                }
                else if (SearchNewsResultsPage.NewsProperty.PropertyName.Equals(e.PropertyName))
                {
                    ((NewsDetailsViewModel)newsDetailsView.BindingContext).NewsItem = (Parent as SearchNewsResultsPage).News;
                    // The details view and the background image swap visibility on whether News is
                    // null. The cast above needs a NewsDetailsViewModel as the BindingContext.
                    newsDetailsView.IsVisible = (Parent as SearchNewsResultsPage).News != null;
                    imgBackground.IsVisible = (Parent as SearchNewsResultsPage).News == null;
                }
            };
        }

        private void Cancel_Clicked(object sender, EventArgs e) 
        {
            (Parent as SearchNewsResultsPage).Cancel_Clicked(sender, e);
        }

        /// <summary>
        /// FilterText is set first, so the page's handler already finds the new search text in its
        /// view model.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e) 
        {
            (Parent as SearchNewsResultsPage).ViewModel.FilterText = e.NewTextValue;
            (Parent as SearchNewsResultsPage).SearchBar_TextChanged(sender, e);
        }
    }
}
