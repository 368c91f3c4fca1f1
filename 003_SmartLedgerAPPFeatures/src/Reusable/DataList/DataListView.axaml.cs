/*
 * Code-behind for the shared list frame: it declares the styled properties pages bind and wires
 * two behaviours beyond the markup. Page-size changes are forwarded to GridContext's
 * ChangePageSizeCommand, looked up by reflection because GridContext is typed object. The list
 * area's MinHeight tracks the window height times HeightRatio and is recomputed on attach, on
 * window resize and on ratio change. The window is captured on attach and released on detach.
 */
using System;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Metadata;

namespace SmartLedgerAPP.Features.Reusable.DataList
{
    /// <summary>
    /// The frame every list page puts its table in: title, search box, add button, the list
    /// (ListContent, which keeps the page's DataContext), the empty/loading state and the pager.
    /// GridContext is the page's DataListViewModel&lt;T&gt;; rows reach RowClickCommand through
    /// $parent[DataListView].
    /// </summary>
    public partial class DataListView : UserControl
    {
        public static readonly StyledProperty<string> HeaderTitleProperty =
            AvaloniaProperty.Register<DataListView, string>(nameof(HeaderTitle), string.Empty);

        /// <summary>
        /// The default button and placeholder texts apply when a page leaves these properties
        /// unset.
        /// </summary>
        public static readonly StyledProperty<string> AddButtonTextProperty =
            AvaloniaProperty.Register<DataListView, string>(nameof(AddButtonText), "အသစ်ထည့်သွင်းရန်");

        public static readonly StyledProperty<string> SearchPlaceholderProperty =
            AvaloniaProperty.Register<DataListView, string>(nameof(SearchPlaceholder), "ရှာဖွေရန်");

        /// <summary>
        /// Typed object so one control serves grids of any item type; this code reaches it only by
        /// reflection.
        /// </summary>
        public static readonly StyledProperty<object?> GridContextProperty =
            AvaloniaProperty.Register<DataListView, object?>(nameof(GridContext));

        public static readonly StyledProperty<ICommand?> AddNewCommandProperty =
            AvaloniaProperty.Register<DataListView, ICommand?>(nameof(AddNewCommand));

        public static readonly StyledProperty<ICommand?> RowClickCommandProperty =
            AvaloniaProperty.Register<DataListView, ICommand?>(nameof(RowClickCommand));

        public static readonly StyledProperty<bool> ShowCreateButtonProperty =
            AvaloniaProperty.Register<DataListView, bool>(nameof(ShowCreateButton), true);

        /// <summary>Share of the window height the list area keeps at least; 0 sets no minimum.</summary>
        public static readonly StyledProperty<double> HeightRatioProperty =
            AvaloniaProperty.Register<DataListView, double>(nameof(HeightRatio));

        public static readonly StyledProperty<object?> ListContentProperty =
            AvaloniaProperty.Register<DataListView, object?>(nameof(ListContent));

        public string HeaderTitle { get => GetValue(HeaderTitleProperty); set => SetValue(HeaderTitleProperty, value); }
        public string AddButtonText { get => GetValue(AddButtonTextProperty); set => SetValue(AddButtonTextProperty, value); }
        public string SearchPlaceholder { get => GetValue(SearchPlaceholderProperty); set => SetValue(SearchPlaceholderProperty, value); }
        public object? GridContext { get => GetValue(GridContextProperty); set => SetValue(GridContextProperty, value); }
        public ICommand? AddNewCommand { get => GetValue(AddNewCommandProperty); set => SetValue(AddNewCommandProperty, value); }
        public ICommand? RowClickCommand { get => GetValue(RowClickCommandProperty); set => SetValue(RowClickCommandProperty, value); }
        public bool ShowCreateButton { get => GetValue(ShowCreateButtonProperty); set => SetValue(ShowCreateButtonProperty, value); }
        public double HeightRatio { get => GetValue(HeightRatioProperty); set => SetValue(HeightRatioProperty, value); }

        /// <summary>
        /// [Content] makes child elements written inside a DataListView tag in XAML become
        /// ListContent.
        /// </summary>
        [Content]
        public object? ListContent { get => GetValue(ListContentProperty); set => SetValue(ListContentProperty, value); }

        /// <summary>
        /// Window this control is attached to, held so the SizeChanged handler can be removed from
        /// the same instance on detach.
        /// </summary>
        private TopLevel? _topLevel;

        public DataListView()
        {
            InitializeComponent();
            // Enter in the search box runs the same command as the search button beside it.
            SearchBox.KeyDown += (_, e) =>
            {
                // If the command is absent or refuses, the key is left unhandled and travels on as
                // usual.
                if (e.Key == Key.Enter && SearchButton.Command?.CanExecute(null) == true)
                {
                    SearchButton.Command.Execute(null);
                    e.Handled = true;
                }
            };
            PageSizeBox.SelectionChanged += OnPageSizeSelectionChanged;
        }

        /// <summary>
        /// The box shows PageSize one way; only a change from one size to another (not the first
        /// selection made by the binding) asks the grid to reload with the new size.
        /// </summary>
        private void OnPageSizeSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // An empty RemovedItems marks the first selection made by the binding; a selected item
            // that is not an int is ignored too.
            if (e.RemovedItems.Count == 0 || PageSizeBox.SelectedItem is not int size)
                return;
            // If GridContext is null or has no ICommand named ChangePageSizeCommand, nothing
            // happens. Example: switching the box from 10 to 50 executes the command with 50,
            // provided CanExecute(50) is true.
            if (GridContext?.GetType().GetProperty("ChangePageSizeCommand")?.GetValue(GridContext) is ICommand command
                && command.CanExecute(size))
            {
                command.Execute(size);
            }
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            // The top level is only known once the control is attached, so it is resolved here
            // rather than in the constructor.
            _topLevel = TopLevel.GetTopLevel(this);
            if (_topLevel != null)
                _topLevel.SizeChanged += OnTopLevelSizeChanged;
            // Applied at once so MinHeight is right before the first resize.
            ApplyHeightRatio();
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            // Unsubscribing keeps the window's event from holding this control after it leaves the
            // tree.
            if (_topLevel != null)
                _topLevel.SizeChanged -= OnTopLevelSizeChanged;
            _topLevel = null;
            base.OnDetachedFromVisualTree(e);
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == HeightRatioProperty)
                ApplyHeightRatio();
        }

        private void OnTopLevelSizeChanged(object? sender, SizeChangedEventArgs e) => ApplyHeightRatio();

        private void ApplyHeightRatio()
        {
            // Does nothing if the named ListArea part is not yet available.
            if (ListArea == null)
                return;
            // Example: window height 700 and HeightRatio 0.6 give MinHeight 420; a ratio of 0 or
            // below, or no window, gives 0.
            ListArea.MinHeight = HeightRatio > 0 && _topLevel != null
                ? _topLevel.Bounds.Height * HeightRatio
                : 0;
        }
    }
}
