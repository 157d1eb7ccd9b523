/*
 * Shows a list of live items and switches between phone-style navigation and a tablet two-pane
 * layout. Tapping an item runs ItemClickedCommand: on phones or portrait tablets it pushes a
 * details page, while on landscape tablets it only sets LiveId for bindings to read. Each size
 * change recomputes the orientation flag and the column width, so the command's choice depends on
 * the last SizeChanged event.
 */
using System;
using System.Windows.Input;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.Pages.Templates;
using Xamarin.Forms;

namespace NewsExchangeCommon.Pages
{
    public partial class LiveListPage : BasePage
    {
        public static readonly BindableProperty ColumnDefinitionWidthProperty = BindableProperty.Create(
            nameof(ColumnDefinitionWidth), typeof(GridLength), typeof(NewsListPage),
            new GridLength(0, GridUnitType.Star), BindingMode.TwoWay, null, (bindable, oldValue, newValue) => { }
        );

        public static readonly BindableProperty LiveIdProperty = BindableProperty.Create(
            nameof(LiveId), typeof(string), typeof(LiveListPage),
            null, BindingMode.TwoWay, null, (bindable, oldValue, newValue) => { }
        );
        private readonly ControlTemplate _liveListTemplate = new ControlTemplate(typeof(TabletLiveListTemplate));

        public LiveListPage()
        {
            // The command parameter must be a string or null, since any other type makes the cast
            // throw.
            ItemClickedCommand = new Command(id =>
            {
               if (!ContextHelper.IsTablet || !IsLandscape)
                {
                    Navigation.PushAsync(new LiveDetailsPage((string)id));
                    return;
                }

               LiveId = (string)id;
            });
            InitializeComponent();
            // Until the first SizeChanged, IsLandscape stays false, so early taps navigate rather
            // than set LiveId.
            SizeChanged += OnSizeChanged;
        }

        public ICommand ItemClickedCommand { get; set; }

        protected override ControlTemplate GetTemplate() => _liveListTemplate;

        public GridLength ColumnDefinitionWidth
        {
            get => (GridLength) GetValue(ColumnDefinitionWidthProperty);
            set => SetValue(ColumnDefinitionWidthProperty, value);
        }

        public string LiveId
        {
            get => (string)GetValue(LiveIdProperty);
            set => SetValue(LiveIdProperty, value);
        }

        private bool IsLandscape { get; set; }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            // Equal width and height counts as portrait.
            IsLandscape = Width > Height;

            if (IsLandscape)
            {
                ColumnDefinitionWidth = new GridLength(1.5, GridUnitType.Star);
            }
            else
            {
                // The double 0 converts implicitly to an absolute GridLength of zero width.
                ColumnDefinitionWidth = 0;
            }
        }
    }
}
