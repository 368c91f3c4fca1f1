using Avalonia;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.Reusable.DataList
{
    /// <summary>
    /// The inside of a data area — a grid or list — reporting its own state.
    ///
    /// The VIEW binds its own query state; this control never guesses it:
    /// IsLoading shows one thin indeterminate progress line at the bottom of the area;
    /// IsEmpty (with the view's Message) shows the placeholder while not loading.
    /// The view owns that Message — ListStateMessages.NoRecords for plain,
    /// ListStateMessages.NoSearchResults while searching, LoadFailed when the fetch
    /// failed — because only the View knows its own search value.
    /// </summary>
    public partial class ListStateView : UserControl
    {
        public static readonly StyledProperty<bool> IsLoadingProperty =
            AvaloniaProperty.Register<ListStateView, bool>(nameof(IsLoading), defaultValue: false);

        public static readonly StyledProperty<bool> IsEmptyProperty =
            AvaloniaProperty.Register<ListStateView, bool>(nameof(IsEmpty), defaultValue: false);

        /// <summary>
        /// This defaults to NoRecords, so a view that binds only IsEmpty still gets the plain
        /// no-data line.
        /// </summary>
        public static readonly StyledProperty<string> MessageProperty =
            AvaloniaProperty.Register<ListStateView, string>(nameof(Message), defaultValue: ListStateMessages.NoRecords);

        public static readonly StyledProperty<double> EmptyTopMarginProperty =
            AvaloniaProperty.Register<ListStateView, double>(nameof(EmptyTopMargin), defaultValue: 48.0);

        public bool IsLoading
        {
            get => GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        /// <summary>True shows the placeholder; false shows whatever the grid underneath has.</summary>
        public bool IsEmpty
        {
            get => GetValue(IsEmptyProperty);
            set => SetValue(IsEmptyProperty, value);
        }

        public string Message
        {
            get => GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        /// <summary>
        /// The placeholder's downward offset from the top of the area.
        /// Ignored when VerticalContentAlignment is Center: the placeholder is then
        /// centered in the area without any offset.
        /// </summary>
        public double EmptyTopMargin
        {
            get => GetValue(EmptyTopMarginProperty);
            set => SetValue(EmptyTopMarginProperty, value);
        }

        /// <summary>
        /// The root is not hit-testable (set in its markup), so this overlay never takes clicks
        /// meant for the grid beneath.
        /// </summary>
        public ListStateView()
        {
            InitializeComponent();
            // Top by default: the placeholder sits EmptyTopMargin below the top of the area.
            // A caller that sets Center gets it centered instead (see Apply()).
            VerticalContentAlignment = Avalonia.Layout.VerticalAlignment.Top;
            // Setting an unchanged alignment raises no change, and the initial property values
            // must still reach the named parts.
            Apply();
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            // VerticalContentAlignment is watched too, so a caller that sets Center after
            // construction moves the placeholder.
            if (change.Property == IsLoadingProperty || change.Property == IsEmptyProperty
                || change.Property == MessageProperty || change.Property == EmptyTopMarginProperty
                || change.Property == VerticalContentAlignmentProperty)
            {
                Apply();
            }
        }

        private void Apply()
        {
            if (EmptyPanel == null)
            {
                return; // pre-InitializeComponent; OnPropertyChanged can fire during InitializeComponent's own XAML load
            }

            // Center+0 centers the placeholder in the area; any other alignment pins it
            // to the top with EmptyTopMargin as its offset.
            var centered = VerticalContentAlignment == Avalonia.Layout.VerticalAlignment.Center;
            // Loading hides the placeholder, so a stale empty message never shows beside the
            // progress bar.
            EmptyPanel.IsVisible = IsEmpty && !IsLoading;
            EmptyPanel.VerticalAlignment = centered
                ? Avalonia.Layout.VerticalAlignment.Center
                : Avalonia.Layout.VerticalAlignment.Top;
            // The default is a zero Thickness. Otherwise the default EmptyTopMargin of 48 gives
            // Thickness(0, 48, 0, 0).
            EmptyPanel.Margin = centered ? default : new Thickness(0, EmptyTopMargin, 0, 0);
            MessageText.Text = Message;
            // The bar shows regardless of IsEmpty, including over rows that are still displayed.
            LoadingBar.IsVisible = IsLoading;
        }
    }
}
