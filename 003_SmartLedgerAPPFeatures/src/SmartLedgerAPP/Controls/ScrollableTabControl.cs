/*
 * Adds left and right scroll buttons to a tab strip. The control template must supply a
 * ScrollViewer and two buttons under the PART_ names looked up in OnApplyTemplate. Clicks move the
 * horizontal offset by a fixed step, clamped to the scrollable range. Whenever the viewer's
 * offset, extent or viewport changes, the buttons are shown only if the tabs overflow and enabled
 * only if there is room to scroll that way.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace SmartLedgerAPP.Controls;

public class ScrollableTabControl : TabControl
{
    private const double ScrollStep = 120;

    private ScrollViewer? _scrollViewer;
    private Button? _leftButton;
    private Button? _rightButton;

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // Unhooks handlers from the previous template's parts, so a re-applied template does not
        // leave old controls wired to this one.
        if (_leftButton is not null)
        {
            _leftButton.Click -= OnScrollLeftClick;
        }

        if (_rightButton is not null)
        {
            _rightButton.Click -= OnScrollRightClick;
        }

        if (_scrollViewer is not null)
        {
            _scrollViewer.PropertyChanged -= OnScrollViewerPropertyChanged;
        }

        _scrollViewer = e.NameScope.Find<ScrollViewer>("PART_TabScrollViewer");
        _leftButton = e.NameScope.Find<Button>("PART_ScrollLeftButton");
        _rightButton = e.NameScope.Find<Button>("PART_ScrollRightButton");

        if (_leftButton is not null)
        {
            _leftButton.Click += OnScrollLeftClick;
        }

        if (_rightButton is not null)
        {
            _rightButton.Click += OnScrollRightClick;
        }

        if (_scrollViewer is not null)
        {
            _scrollViewer.PropertyChanged += OnScrollViewerPropertyChanged;
        }

        UpdateScrollButtons();
    }

    private void OnScrollLeftClick(object? sender, RoutedEventArgs e)
    {
        if (_scrollViewer is null)
        {
            return;
        }

        // Clamped at zero; for example, an offset of 50 minus the 120 step gives 0.
        var offsetX = Math.Max(0, _scrollViewer.Offset.X - ScrollStep);
        _scrollViewer.Offset = new Vector(offsetX, _scrollViewer.Offset.Y);
    }

    private void OnScrollRightClick(object? sender, RoutedEventArgs e)
    {
        if (_scrollViewer is null)
        {
            return;
        }

        // For example, extent 800 and viewport 500 give a maximum of 300, so offset 250 plus 120
        // is capped at 300.
        var maxOffsetX = Math.Max(0, _scrollViewer.Extent.Width - _scrollViewer.Viewport.Width);
        var offsetX = Math.Min(maxOffsetX, _scrollViewer.Offset.X + ScrollStep);
        _scrollViewer.Offset = new Vector(offsetX, _scrollViewer.Offset.Y);
    }

    private void OnScrollViewerPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (e.Property == ScrollViewer.OffsetProperty ||
            e.Property == ScrollViewer.ExtentProperty ||
            e.Property == ScrollViewer.ViewportProperty)
        {
            UpdateScrollButtons();
        }
    }

    private void UpdateScrollButtons()
    {
        if (_scrollViewer is null)
        {
            return;
        }

        // The 0.5 tolerance keeps sub-pixel layout rounding from showing the buttons, or from
        // leaving one enabled at either end.
        var canScroll = _scrollViewer.Extent.Width > _scrollViewer.Viewport.Width + 0.5;
        var offsetX = _scrollViewer.Offset.X;
        var maxOffsetX = Math.Max(0, _scrollViewer.Extent.Width - _scrollViewer.Viewport.Width);

        if (_leftButton is not null)
        {
            _leftButton.IsVisible = canScroll;
            _leftButton.IsEnabled = offsetX > 0.5;
        }

        if (_rightButton is not null)
        {
            _rightButton.IsVisible = canScroll;
            _rightButton.IsEnabled = offsetX < (maxOffsetX - 0.5);
        }
    }
}
