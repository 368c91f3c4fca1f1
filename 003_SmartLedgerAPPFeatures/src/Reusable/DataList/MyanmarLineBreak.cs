using Avalonia;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.Reusable.DataList;

/// <summary>
/// Inserts a zero-width break after complete Myanmar syllables so a too-narrow column
/// wraps between syllables instead of mid-syllable.
/// </summary>
public static class MyanmarLineBreak
{
    private const char ZeroWidthSpace = '\u200B';

    private const char Virama = '\u1039';
    private const char Asat = '\u103A';
    private const char DotBelow = '\u1037';
    private const char ConsonantKa = '\u1000';
    private const char ConsonantA = '\u1021';
    private const char IndependentVowelI = '\u1023';
    private const char IndependentVowelAu = '\u102A';
    private const char GreatSa = '\u103F';
    private const char LittleSection = '\u104A';
    private const char Section = '\u104B';

    public static readonly AttachedProperty<bool> IsEnabledProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, bool>("IsEnabled", typeof(MyanmarLineBreak), false);

    static MyanmarLineBreak()
    {
        IsEnabledProperty.Changed.AddClassHandler<TextBlock>((t, _) => CellText.Refresh(t));
    }

    public static void SetIsEnabled(TextBlock t, bool v) => t.SetValue(IsEnabledProperty, v);
    public static bool GetIsEnabled(TextBlock t) => t.GetValue(IsEnabledProperty);

    /// <summary>Returns the text with zero-width breaks inserted at syllable boundaries, or
    /// the text unchanged when there is nothing to break. Pure function, no Avalonia types.</summary>
    public static string? InsertBreaks(string? text)
    {
        // Text without Myanmar characters is returned as the same instance, including any
        // zero-width spaces it contains.
        if (string.IsNullOrEmpty(text) || !HasMyanmar(text))
        {
            return text;
        }

        // Drop ZWSPs already present so repeated calls cannot stack breaks.
        var s = text.Replace(ZeroWidthSpace.ToString(), "");
        // Capacity leaves room for one break per two characters; 10 characters reserve 15.
        var sb = new System.Text.StringBuilder(s.Length + s.Length / 2);
        for (var i = 0; i < s.Length; i++)
        {
            // i > 0 keeps a break off the start and keeps s[i - 1] valid in StartsSyllable. No
            // break follows non-Myanmar text or the section marks, which IsMyanmar rejects.
            if (i > 0 && StartsSyllable(s, i) && IsMyanmar(s[i - 1]))
            {
                sb.Append(ZeroWidthSpace);
            }

            sb.Append(s[i]);
        }

        return sb.ToString();
    }

    // A syllable starts at a base character that is not stacked under the previous one
    // (the preceding char is not virama) and that is not itself killed or stacked: after an
    // optional dot below, the next char must not be asat or virama.
    private static bool StartsSyllable(string s, int i)
    {
        if (!IsSyllableBase(s[i]) || s[i - 1] == Virama)
        {
            return false;
        }

        var j = i + 1;
        if (j < s.Length && s[j] == DotBelow)
        {
            j++;
        }

        // A base at the end of the string, or followed only by dot below, still starts a syllable.
        return j >= s.Length || (s[j] != Asat && s[j] != Virama);
    }

    private static bool IsSyllableBase(char c) =>
        (c >= ConsonantKa && c <= ConsonantA) ||  // ka .. a
        (c >= IndependentVowelI && c <= IndependentVowelAu) ||  // independent vowels
        c == GreatSa;

    private static bool IsMyanmar(char c) => c >= '\u1000' && c <= '\u109F' && c != LittleSection && !(c == Section);

    private static bool HasMyanmar(string s)
    {
        foreach (var c in s)
        {
            // Unlike IsMyanmar, this accepts the section marks, so text of only those marks is
            // still copied with its zero-width spaces removed.
            if (c >= '\u1000' && c <= '\u109F')
            {
                return true;
            }
        }

        return false;
    }
}
