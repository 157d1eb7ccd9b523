/*
 * Page code-behind whose click handler asks the platform's IDeviceUtils implementation, resolved
 * via DependencyService, to open the application's settings.
 */
using NewsExchangeCommon.Interfaces;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreferencesPage : BasePage
    {

        public PreferencesPage()
        {
            InitializeComponent();
        }

        void OpenSettings_Clicked(object sender, EventArgs e)
        {
            // The service is looked up on each click, not cached; an unregistered implementation
            // yields null here.
            DependencyService.Get<IDeviceUtils>().OpenApplicationSettings();
        }


    }
}
