/*
 * Tablet grid layout for a LiveListPage. Once the parent is set, it listens to the page's
 * PropertyChanged and mirrors the column width and the selected live id into its own controls.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages.Templates
{
    public partial class TabletLiveListTemplate : Grid
    {
        public TabletLiveListTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parent must be a LiveListPage; otherwise the as-cast gives null and the subscription
        /// throws.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            (Parent as LiveListPage).PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) =>
            {
                if (LiveListPage.ColumnDefinitionWidthProperty.PropertyName.Equals(e.PropertyName))
                {
                    contentColumn.Width = (Parent as LiveListPage).ColumnDefinitionWidth;
                }
                else if (LiveListPage.LiveIdProperty.PropertyName.Equals(e.PropertyName))
                {
                    liveDetailsView.LiveId = (Parent as LiveListPage)?.LiveId;
                    // Exactly one of the two is visible: the details view when LiveId is set, the
                    // background image when it is null.
                    liveDetailsView.IsVisible = (Parent as LiveListPage).LiveId != null;
                    imgBackground.IsVisible = (Parent as LiveListPage).LiveId == null;

                }
            };
        }
    }
}
