// Stand-in for Syncfusion's SfListView control (no Syncfusion package is served here): one row view per item from ItemTemplate, laid out in a Grid.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    /// <summary>
    /// Syncfusion's LoadMoreOption also has Auto and AutoOnScroll. This stub knows only None and
    /// Manual.
    /// </summary>
    public enum LoadMoreOption { None, Manual }
    public enum AutoFitMode { None, Height }
    /// <summary>
    /// Syncfusion's SelectionMode also has None and SingleDeselect. This stub knows only Single and
    /// Multiple.
    /// </summary>
    public enum SelectionMode { Single, Multiple }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object itemData) { ItemData = itemData; }
        public object ItemData { get; }
    }

    public class GridLayout : BindableObject
    {
        public static readonly BindableProperty SpanCountProperty = BindableProperty.Create(nameof(SpanCount), typeof(int), typeof(GridLayout), 1,
            propertyChanged: (b, o, n) => ((GridLayout)b).Owner?.Arrange());
        public int SpanCount { get => (int)GetValue(SpanCountProperty); set => SetValue(SpanCountProperty, value); }
        internal SfListView Owner;
    }

    public class SfListView : ContentView
    {
        static BindableProperty Create<T>(string name, T value = default, BindableProperty.BindingPropertyChangedDelegate changed = null) =>
            BindableProperty.Create(name, typeof(T), typeof(SfListView), value, propertyChanged: changed ?? ((b, o, n) => ((SfListView)b).Arrange()));

        public static readonly BindableProperty ItemsSourceProperty = Create<IEnumerable>(nameof(ItemsSource), null, (b, o, n) =>
        {
            var list = (SfListView)b;
            if (o is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= list.OnItemsChanged;
            if (n is INotifyCollectionChanged newItems) newItems.CollectionChanged += list.OnItemsChanged;
            list.Rebuild();
        });
        public static readonly BindableProperty ItemTemplateProperty = Create<DataTemplate>(nameof(ItemTemplate), null, (b, o, n) => ((SfListView)b).Rebuild());
        public static readonly BindableProperty LoadMoreCommandProperty = Create<ICommand>(nameof(LoadMoreCommand), null, (b, o, n) => { });
        public static readonly BindableProperty LoadMoreCommandParameterProperty = Create<object>(nameof(LoadMoreCommandParameter), null, (b, o, n) => { });
        /// <summary>
        /// Setting IsBusy changes nothing on screen here, whereas Syncfusion's list shows its
        /// load-more busy indicator while it is true.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty = Create(nameof(IsBusy), false, (b, o, n) => { });
        public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), 40d);
        public static readonly BindableProperty ItemSpacingProperty = Create(nameof(ItemSpacing), new Thickness(0));
        public static readonly BindableProperty AutoFitModeProperty = Create(nameof(AutoFitMode), AutoFitMode.None);
        public static readonly BindableProperty SelectionBackgroundColorProperty = Create(nameof(SelectionBackgroundColor), Color.Default);
        public static readonly BindableProperty LayoutManagerProperty = Create<GridLayout>(nameof(LayoutManager), null, (b, o, n) =>
        {
            var list = (SfListView)b;
            if (n is GridLayout layout)
            {
                layout.Owner = list;
                SetInheritedBindingContext(layout, list.BindingContext);
            }
            list.Arrange();
        });

        readonly Grid panel = new Grid { RowSpacing = 0, ColumnSpacing = 0 };

        public SfListView()
        {
            SyncfusionLicenseProvider.ControlCreated();
            SelectedItems.CollectionChanged += (s, e) => Arrange();
            DataSource = new DataSource.DataSource(Arrange);
            Content = panel;
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ICommand LoadMoreCommand { get => (ICommand)GetValue(LoadMoreCommandProperty); set => SetValue(LoadMoreCommandProperty, value); }
        public object LoadMoreCommandParameter { get => GetValue(LoadMoreCommandParameterProperty); set => SetValue(LoadMoreCommandParameterProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public GridLayout LayoutManager { get => (GridLayout)GetValue(LayoutManagerProperty); set => SetValue(LayoutManagerProperty, value); }
        /// <summary>
        /// LoadMoreOption and SelectionMode are plain properties here, so they cannot take a
        /// binding, unlike Syncfusion's bindable ones.
        /// </summary>
        public LoadMoreOption LoadMoreOption { get; set; }
        public SelectionMode SelectionMode { get; set; }
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
        public DataSource.DataSource DataSource { get; }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        /// <summary>
        /// The person taps the row of item: ItemTapped is raised, then the item is selected (toggled in Multiple mode).
        /// </summary>
        public void TapItem(object item)
        {
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
            if (SelectionMode == SelectionMode.Multiple && SelectedItems.Contains(item))
            {
                SelectedItems.Remove(item);
                return;
            }
            if (SelectionMode == SelectionMode.Single)
                SelectedItems.Clear();
            SelectedItems.Add(item);
        }

        /// <summary>
        /// The person asks for more at the end of the list.
        /// </summary>
        public void LoadMore()
        {
            if (LoadMoreOption != LoadMoreOption.None && LoadMoreCommand?.CanExecute(LoadMoreCommandParameter) == true)
                LoadMoreCommand.Execute(LoadMoreCommandParameter);
        }

        bool loaded;

        /// <summary>
        /// As Syncfusion's does in Manual and Auto modes, the load-more command runs when the list is first laid out empty.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (loaded || width < 0)
                return;
            loaded = true;
            if (ItemsSource == null || !ItemsSource.Cast<object>().Any())
                LoadMore();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (LayoutManager != null)
                SetInheritedBindingContext(LayoutManager, BindingContext);
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ItemTemplate == null)
                return;
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                    panel.Children.Insert(e.NewStartingIndex + i, CreateRow(e.NewItems[i]));
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                    panel.Children.RemoveAt(e.OldStartingIndex);
            }
            else
            {
                Rebuild();
                return;
            }
            Arrange();
        }

        /// <summary>
        /// Builds a view for every item at once, with no UI virtualization or row reuse such as
        /// Syncfusion's list has.
        /// </summary>
        void Rebuild()
        {
            panel.Children.Clear();
            if (ItemsSource != null && ItemTemplate != null)
                foreach (var item in ItemsSource.Cast<object>().ToList())
                    panel.Children.Add(CreateRow(item));
            Arrange();
        }

        View CreateRow(object item)
        {
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var content = template.CreateContent();
            return new ContentView { Content = content as View ?? ((ViewCell)content).View, BindingContext = item };
        }

        /// <summary>
        /// Places the rows the filter keeps in SpanCount columns, hides the others, and colours the selected ones.
        /// </summary>
        internal void Arrange()
        {
            // With no LayoutManager set, this gives one column. Syncfusion's list defaults to a
            // LinearLayout.
            int span = Math.Max(1, LayoutManager?.SpanCount ?? 1), shown = 0;
            panel.ColumnDefinitions.Clear();
            for (int i = 0; i < span; i++)
                panel.ColumnDefinitions.Add(new ColumnDefinition());
            foreach (var row in panel.Children)
            {
                row.IsVisible = DataSource.Filter?.Invoke(row.BindingContext) ?? true;
                row.BackgroundColor = SelectedItems.Contains(row.BindingContext) ? SelectionBackgroundColor : Color.Default;
                row.Margin = ItemSpacing;
                row.HeightRequest = AutoFitMode == AutoFitMode.Height ? -1 : ItemSize;
                if (!row.IsVisible)
                    continue;
                Grid.SetRow(row, shown / span);
                Grid.SetColumn(row, shown++ % span);
            }
            panel.RowDefinitions.Clear();
            for (int i = 0; i < (shown + span - 1) / span; i++)
                panel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        }
    }
}

namespace Syncfusion.DataSource
{
    public class DataSource
    {
        readonly Action refresh;

        internal DataSource(Action refresh) { this.refresh = refresh; }

        public Predicate<object> Filter { get; set; }

        public void RefreshFilter() => refresh();
    }
}
