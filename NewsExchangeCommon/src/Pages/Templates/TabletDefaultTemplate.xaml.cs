/*
 * Grid template whose only code loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages.Templates
{
    public partial class TabletDefaultTemplate : Grid
    {
        public TabletDefaultTemplate()
        {
            InitializeComponent();
        }
    }
}
