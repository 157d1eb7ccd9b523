/*
 * Sets up the app at startup: it registers the Syncfusion license, loads the XAML, sends
 * FFImageLoading's image downloads through an authenticated HTTP handler, and opens a navigation
 * stack on the login page.
 */
using FFImageLoading;
using FFImageLoading.Config;
using NewsExchange.Pages;
using NewsExchangeCommon.Core;
using System.Net.Http;
using System.Net.Security;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchange
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App ()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            InitializeComponent();

            var httpHandler = new AuthenticatedHttpImageClientHandler();
            // The callback accepts a server certificate only when TLS validation reported no
            // policy errors; any error rejects the connection.
            httpHandler.ServerCertificateCustomValidationCallback += (sender, cert, chain, sslPolicyError) =>
            {
                return sslPolicyError == SslPolicyErrors.None;
            };

            Configuration config = new Configuration();
            config.HttpClient = new HttpClient(httpHandler);
            // The image service is initialized before any page is created, so every image that
            // pages load uses this handler.
            ImageService.Instance.Initialize(config);

            // The login page is the root of the navigation stack, so later pages can be pushed on
            // top of it.
            MainPage = new NavigationPage(new MobileLoginPage()) { BarBackgroundColor = CoreDesign.VELVERIX_BlueColor, BarTextColor = Color.White };
        }

        protected override void OnStart ()
        {
        }

        protected override void OnSleep ()
        {
        }

        protected override void OnResume ()
        {
        }
    }
}
