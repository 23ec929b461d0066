/*
 * Formats a hint with its link name and records where that name sits, so a caller can render that
 * span as a link.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

/// <summary>
/// A hint text with an embedded link name in place of its "{0}" placeholder.
/// </summary>
internal readonly struct HintLink
{
    public readonly string Hint;
    public readonly string Link;
    public readonly string LinkText;
    public readonly int StartOfLinkName;
    public readonly int LengthOfLinkName;

    public HintLink(string hint, string link, string linkText)
    {
        string? linkName = string.IsNullOrEmpty(link) ? null
            : string.IsNullOrWhiteSpace(linkText) ? link : linkText;
        Hint = string.IsNullOrWhiteSpace(hint) ? hint : string.Format(hint, (object?)linkName);
        Link = link;
        LinkText = linkText;
        // The position is measured in the unformatted hint. For example, "Set {0} now" with link
        // text "keys" gives Hint "Set keys now", start 4 and length 4; a hint with no placeholder
        // gives -1.
        StartOfLinkName = hint?.IndexOf("{0}") ?? 0;
        LengthOfLinkName = linkName?.Length ?? 0;
    }
}
