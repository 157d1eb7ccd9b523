/*
 * Code-behind for a XAML page, compiled ahead of time, derived from BasePage.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPage : BasePage
	{
		public AboutPage ()
		{
			// Builds the XAML layout; named elements are unset before this runs.
			InitializeComponent ();
		}
	}
}
