using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Views
{
    /// <summary>
    /// A news row; the thumbnail converter gives a task, so the image binds to its Result.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsItemView : ContentView
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(NewsItemView));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public NewsItemView()
        {
            InitializeComponent();
        }

        private void Item_Tapped(object sender, EventArgs e)
        {
            Command.Execute(BindingContext);
        }
    }
}
