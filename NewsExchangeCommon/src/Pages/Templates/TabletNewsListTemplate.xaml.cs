/*
 * Tablet grid layout for a NewsListPage. Once attached, it reacts to the page's PropertyChanged:
 * it copies the column width, pushes the selected news into the details view's view model and
 * forwards the video play state.
 */
using System;
using NewsExchangeCommon.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages.Templates
{
    public partial class TabletNewsListTemplate : Grid
    {
        public TabletNewsListTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parent must be a NewsListPage; otherwise the as-cast gives null and the subscription
        /// throws NullReferenceException.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            (Parent as NewsListPage).PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) =>
            {
                if (NewsListPage.NewsColumnDefinitionWidthProperty.PropertyName.Equals(e.PropertyName))
                {
                    contentColumn.Width = (Parent as NewsListPage).NewsColumnDefinitionWidth;
                }
                else if (NewsListPage.NewsProperty.PropertyName.Equals(e.PropertyName))
                {
                    ((NewsDetailsViewModel)newsDetailsView.BindingContext).NewsItem = (Parent as NewsListPage)?.News;
                    // The details view shows only for a non-null News and the background image
                    // otherwise. The cast above requires the details view's BindingContext to be a
                    // NewsDetailsViewModel.
                    newsDetailsView.IsVisible = (Parent as NewsListPage).News != null;
                    imgBackground.IsVisible = (Parent as NewsListPage).News == null;

                }
                else if (NewsListPage.PlayVideoProperty.PropertyName.Equals(e.PropertyName))
                {
                    // PlayVideo changes pass straight to the details view.
                    newsDetailsView.ChangeVideoPlayState((Parent as NewsListPage).PlayVideo);
                }
            };
        }
    }
}
