using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.Reusable.DataList;

/// <summary>
/// Lets a data-list cell read as one paragraph while keeping the raw text
/// clean. A cell's value usually comes from the database with every newline it
/// was stored with; <c>SingleParagraph="True"</c> renders that value with each
/// line break (CR, LF, U+2028, U+2029, and any spacing around it) collapsed to
/// a single space, so a long value wraps inside its column — and up to its
/// <c>MaxLines</c> — instead of pushing the row taller line by line.
///
/// The normalization is render-only: the raw value is kept in a hidden
/// attached property, so <c>GetSourceText</c> still returns the original text
/// and multi-line tooltips keep their line breaks.
/// </summary>
public static class CellText
{
    public static readonly AttachedProperty<bool> SingleParagraphProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, bool>("SingleParagraph", typeof(CellText), false);

    private static readonly AttachedProperty<string?> SourceTextProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, string?>("SourceText", typeof(CellText));

    private static readonly AttachedProperty<bool> HasSourceProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, bool>("HasSource", typeof(CellText));

    /// <summary>
    /// Example: "Rent \r\n  May" becomes "Rent May"; runs of breaks and the spacing around them
    /// collapse to one space.
    /// </summary>
    private static readonly Regex LineBreaks = new(@"\s*[\r\n\u2028\u2029]+\s*", RegexOptions.Compiled);

    // Set while this class writes Text so the Text-changed handler ignores its
    // own write-backs.
    private static bool _writing;

    public static void SetSingleParagraph(TextBlock t, bool v) => t.SetValue(SingleParagraphProperty, v);
    public static bool GetSingleParagraph(TextBlock t) => t.GetValue(SingleParagraphProperty);

    static CellText()
    {
        SingleParagraphProperty.Changed.AddClassHandler<TextBlock>((TextBlock t, AvaloniaPropertyChangedEventArgs _) =>
        {
            Refresh(t);
        });

        TextBlock.TextProperty.Changed.AddClassHandler<TextBlock>((TextBlock t, AvaloniaPropertyChangedEventArgs _) =>
        {
            OnTextChanged(t);
        });
    }

    /// <summary>
    /// Only blocks opted into at least one of the three features count, never templated parts or
    /// the ellipsis overlay.
    /// </summary>
    private static bool IsCell(TextBlock t)
        => t.TemplatedParent == null
        && !CellEllipsis.IsDots(t)
        && (GetSingleParagraph(t) || MyanmarLineBreak.GetIsEnabled(t) || CellToolTip.GetIsEnabled(t));

    private static void OnTextChanged(TextBlock t)
    {
        if (_writing || !IsCell(t))
        {
            return;
        }

        // The Text binding replaced the content: treat the new value as the
        // raw one and render it over again from that (not from our own output).
        t.SetValue(SourceTextProperty, t.Text);
        // HasSource separates "raw value captured" from "never captured", since the captured value
        // may itself be null.
        t.SetValue(HasSourceProperty, true);

        Render(t);
    }

    /// <summary>
    /// The cell's raw text, preserving line breaks; falls back to the current
    /// Text until the cell has been rendered once.
    /// </summary>
    internal static string? GetSourceText(TextBlock t)
        => t.GetValue(HasSourceProperty) ? t.GetValue(SourceTextProperty) : t.Text;

    /// <summary>
    /// Re-renders the cell from the raw text. Called when SingleParagraph or
    /// the cell tooltip setting changes; templated text blocks are skipped.
    /// </summary>
    internal static void Refresh(TextBlock t)
    {
        if (t.TemplatedParent != null)
        {
            return;
        }

        // The source is captured only once. Later refreshes must render from it, because Text may
        // already hold rendered output.
        if (!t.GetValue(HasSourceProperty))
        {
            // First render: claim the original content as the source.
            if (!IsCell(t))
            {
                return;
            }

            t.SetValue(SourceTextProperty, t.Text);
            t.SetValue(HasSourceProperty, true);
        }

        Render(t);
    }

    private static void Render(TextBlock t)
    {
        var source = t.GetValue(SourceTextProperty);
        var text = GetSingleParagraph(t) ? JoinLines(source) : source;

        if (MyanmarLineBreak.GetIsEnabled(t))
        {
            text = MyanmarLineBreak.InsertBreaks(text);
        }

        // Skipping an equal write avoids a pointless Text change and layout pass.
        if (text != t.Text)
        {
            _writing = true;

            try
            {
                // SetCurrentValue leaves the Text binding in place, so the next bound value still
                // arrives through OnTextChanged.
                t.SetCurrentValue(TextBlock.TextProperty, text);
            }
            finally
            {
                _writing = false;
            }
        }

        // The tooltip gets the raw source so multi-line values keep their breaks.
        CellToolTip.Update(t, source);
    }

    private static string JoinLines(string? text)
        => !string.IsNullOrEmpty(text) && text.IndexOfAny(['\r', '\n', '\u2028', '\u2029']) >= 0
            ? LineBreaks.Replace(text, " ")
            : text!;
}
