/*
 * Shows a menu list that passes each selected MasterPageItem to the app's main page, which is cast
 * to Pages.MainPage.
 */
using NewsExchangeCommon.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuView : ContentView
    {
        public MenuView()
        {
            InitializeComponent();
        }

        void Menu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is MasterPageItem item)
            {
                ((Pages.MainPage)Application.Current.MainPage).MasterPageActionFor(item);
                // Clearing the selection lets the same item fire again when tapped.
                listView.SelectedItem = null;
            }
        }
    }
}
