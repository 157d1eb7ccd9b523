using NewsExchangeCommon.Models.Realm;
using NewsExchangeCommon.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveDetailsPage : BasePage
    {
        public string LiveId
        {
            get; set;
        }

        public LiveDetailsPage(string id)
        {
            InitializeComponent();
            liveDetailsView.LiveId = LiveId = id;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the message sent on disappearing, so landscape is allowed only while
            // this page is visible.
            MessagingCenter.Send(this, "AllowLandscape");
            // Gives the view back the id cleared on disappearing, so a page shown again reloads.
            liveDetailsView.LiveId = LiveId;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Send(this, "PreventLandscape");
            // Clears the view's live id once the page leaves the screen; the page keeps its own.
            liveDetailsView.LiveId = null;
        }
    }
}
