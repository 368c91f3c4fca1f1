using Avalonia;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.Reusable.DataList;

/// <summary>
/// Gives a data-list cell its own value as an always-on tooltip. Attach via
/// <c>CellToolTip.IsEnabled="True"</c> on the cell's <see cref="TextBlock"/>: while the
/// cell has a real value (not the null-placeholder dash) it carries that value
/// as its own tooltip.
/// </summary>
public static class CellToolTip
{
    public static readonly AttachedProperty<bool> IsEnabledProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, bool>("IsEnabled", typeof(CellToolTip), false);

    // The tip currently set on the cell belongs to us and may be updated or
    // cleared; a foreign tip (another control's setter) is left untouched.
    private static readonly AttachedProperty<bool> OwnsTipProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, bool>("OwnsTip", typeof(CellToolTip));

    public static void SetIsEnabled(TextBlock t, bool v) => t.SetValue(IsEnabledProperty, v);
    public static bool GetIsEnabled(TextBlock t) => t.GetValue(IsEnabledProperty);

    static CellToolTip()
    {
        // Re-render the cell so its tip follows the setting.
        IsEnabledProperty.Changed.AddClassHandler<TextBlock>((TextBlock t, AvaloniaPropertyChangedEventArgs _) =>
        {
            // The tip is applied during rendering, so toggling re-renders. Refresh skips blocks
            // that never captured a source and aren't cells.
            CellText.Refresh(t);
        });
    }

    /// <summary>
    /// Applies the tip for a freshly rendered cell; called by CellText.Render.
    /// A tip set by someone else is left as it is; only our own tip is
    /// removed when the cell no longer has one.
    /// </summary>
    internal static void Update(TextBlock textBlock, string? source)
    {
        var owns = textBlock.GetValue(OwnsTipProperty);

        // A tip set elsewhere and not recorded as ours is never replaced or cleared.
        if (textBlock.IsSet(ToolTip.TipProperty) && !owns)
        {
            return;
        }

        // Trimmed only for the check; the tip itself shows the untrimmed source.
        var text = source?.Trim();
        var hasTip = GetIsEnabled(textBlock)
            && !string.IsNullOrEmpty(text)
            && text != "-";

        if (hasTip)
        {
            // Otherwise a wrapping cell tooltip is one unbroken string.
            var tip = MyanmarLineBreak.GetIsEnabled(textBlock) ? MyanmarLineBreak.InsertBreaks(source) : source;

            ToolTip.SetTip(textBlock, tip);
        }
        else if (owns)
        {
            textBlock.ClearValue(ToolTip.TipProperty);
        }

        // Recorded after every update, so a tip set here is later recognised as ours and one
        // cleared here is no longer claimed.
        textBlock.SetValue(OwnsTipProperty, hasTip);
    }
}
