/*
 * Reusable view with a bindable title and body text. InitializeComponent loads its markup, which
 * supplies bodyLabel, and Title_Tapped toggles that label's visibility on each tap.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Views
{
    /// <summary>
    /// A bold title; tapping it shows or hides the body text below.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpandableLabel : ContentView
    {
        /// <summary>
        /// Bindable, so NewsDetailsView can set a fixed title and bind the body to a news item
        /// property.
        /// </summary>
        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText), typeof(string), typeof(ExpandableLabel));

        public static readonly BindableProperty BodyTextProperty = BindableProperty.Create(nameof(BodyText), typeof(string), typeof(ExpandableLabel));

        public string TitleText
        {
            get => (string)GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        public string BodyText
        {
            get => (string)GetValue(BodyTextProperty);
            set => SetValue(BodyTextProperty, value);
        }

        public ExpandableLabel()
        {
            InitializeComponent();
        }

        private void Title_Tapped(object sender, EventArgs e)
        {
            // Flips the current state, so the starting visibility comes from the markup.
            bodyLabel.IsVisible = !bodyLabel.IsVisible;
        }
    }
}
