using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace SmartLedgerAPP.Features.Reusable.DataList;

/// <summary>
/// Shows a trailing "…" after the last visible line of a bounded, wrapping
/// cell when its text is cut off without an ellipsis of its own. It measures
/// the rendered layout and overlays the ellipsis in an adorner.
/// </summary>
public static class CellEllipsis
{
    public static readonly AttachedProperty<bool> IsEnabledProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, bool>("IsEnabled", typeof(CellEllipsis), false);

    private static readonly AttachedProperty<Canvas> OverlayProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, Canvas>("Overlay", typeof(CellEllipsis));

    /// <summary>
    /// Marks the overlay's own ellipsis block, so this class and CellText skip it when its
    /// properties change.
    /// </summary>
    private static readonly AttachedProperty<bool> IsDotsProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, bool>("IsDots", typeof(CellEllipsis));

    /// <summary>
    /// The handler is stored so it can be detached. Without that, re-enabling would stack
    /// LayoutUpdated subscriptions.
    /// </summary>
    private static readonly AttachedProperty<EventHandler?> HandlerProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, EventHandler?>("Handler", typeof(CellEllipsis));

    public static void SetIsEnabled(TextBlock t, bool v) => t.SetValue(IsEnabledProperty, v);

    public static bool GetIsEnabled(TextBlock t) => t.GetValue(IsEnabledProperty);

    internal static bool IsDots(TextBlock t) => t.GetValue(IsDotsProperty);

    static CellEllipsis()
    {
        IsEnabledProperty.Changed.AddClassHandler<TextBlock>((TextBlock t, AvaloniaPropertyChangedEventArgs _) =>
        {
            OnEnabledChanged(t);
        });
    }

    private static void OnEnabledChanged(TextBlock t)
    {
        // Skip templated text blocks and the overlay's own dots.
        if (t.TemplatedParent != null || IsDots(t))
        {
            return;
        }

        var previous = t.GetValue(HandlerProperty);

        if (previous != null)
        {
            t.LayoutUpdated -= previous;
        }

        if (GetIsEnabled(t))
        {
            // Re-checked on every layout pass, because whether text is cut depends on the current
            // width.
            EventHandler handler = (_, _) => Update(t);
            t.SetValue(HandlerProperty, handler);
            t.LayoutUpdated += handler;
        }
        else
        {
            t.SetValue(HandlerProperty, null);
            // Update with the setting off hides any overlay already shown.
            Update(t);
        }
    }

    /// <summary>
    /// Shows the ellipsis only while enabled and the layout is cut without an
    /// ellipsis of its own; otherwise hides it.
    /// </summary>
    private static void Update(TextBlock t)
    {
        var overlay = t.GetValue(OverlayProperty);

        if (!GetIsEnabled(t) || !IsCutWithoutEllipsis(t))
        {
            if (overlay != null)
            {
                overlay.IsVisible = false;
            }

            return;
        }

        if (overlay == null)
        {
            // Not hit-testable, so presses, including right-click copy, reach the cell underneath.
            overlay = new Canvas { IsHitTestVisible = false };

            var ellipsis = new TextBlock { Text = "…" };
            ellipsis.SetValue(IsDotsProperty, true);
            overlay.Children.Add(ellipsis);

            // An adorner draws over the cell without changing the cell's measured size.
            AdornerLayer.SetAdorner(t, overlay);
            t.SetValue(OverlayProperty, overlay);
        }

        var dots = (TextBlock)overlay.Children[0];

        // Copied on every update so the ellipsis follows the cell's current font and colour.
        dots.FontFamily = t.FontFamily;
        dots.FontSize = t.FontSize;
        dots.FontWeight = t.FontWeight;
        dots.FontStyle = t.FontStyle;
        dots.Foreground = t.Foreground;

        // Right after the last visible line's text, before any padding.
        var lines = t.TextLayout.TextLines;
        // Safe to index: IsCutWithoutEllipsis has already required at least one line.
        var last = lines[lines.Count - 1];

        // Sums the heights of the lines above the last one; three lines of 18 give a top of 36 for
        // the last.
        double blockTop = 0;

        for (int i = 0; i < lines.Count - 1; i++)
        {
            blockTop += lines[i].Height;
        }

        var dotsBaseline = dots.TextLayout.TextLines[0].Baseline;

        Canvas.SetLeft(dots, t.Padding.Left + last.Start + last.Width);
        // Aligns the two baselines, not the tops, so different font ascents don't shift the dots
        // vertically.
        Canvas.SetTop(dots, t.Padding.Top + blockTop + last.Baseline - dotsBaseline);

        overlay.IsVisible = true;
    }

    private static bool IsCutWithoutEllipsis(TextBlock t)
    {
        // Only bounded cells that ask for trimming qualify. MaxLines of zero or less means
        // unbounded.
        if (t.TemplatedParent != null || t.MaxLines <= 0 || t.TextTrimming == TextTrimming.None)
        {
            return false;
        }

        var text = t.Text;
        var lines = t.TextLayout.TextLines;

        // HasCollapsed means the layout already drew its own ellipsis.
        if (string.IsNullOrEmpty(text) || lines.Count == 0 || lines[lines.Count - 1].HasCollapsed)
        {
            return false;
        }

        // Index of the first character that did not fit.
        var last = lines[lines.Count - 1];
        // Example: a last line starting at 40 with length 20 gives 60; text of 60 characters or
        // fewer was fully shown.
        int cut = last.FirstTextSourceIndex + last.Length;

        if (cut >= text.Length)
        {
            return false;
        }

        // Cut only if something other than blanks or ZWSP was left out.
        for (int i = cut; i < text.Length; i++)
        {
            // Trailing whitespace or zero-width spaces that were left out are invisible, so they
            // don't count as cut.
            if (!char.IsWhiteSpace(text[i]) && text[i] != '\u200B')
            {
                return true;
            }
        }

        return false;
    }
}
