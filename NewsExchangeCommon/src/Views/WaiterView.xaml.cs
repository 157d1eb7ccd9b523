/*
 * A content view whose layout comes from its compiled XAML, loaded by InitializeComponent on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaiterView : ContentView
    {
        public WaiterView()
        {
            InitializeComponent();
        }
    }
}
