/*
 * Formats a wizard button hint by putting the link's display name in place of the {0} placeholder,
 * and records where that name starts and how long it is. The name is linkText, or the link when
 * linkText is blank, or null when there is no link.
 */
#nullable enable

using System;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal readonly struct WizardButtonHint
    {
        public readonly string? Hint;
        public readonly string? Link;
        public readonly string? LinkText;
        public readonly int StartOfLinkName;
        public readonly int LengthOfLinkName;

        public WizardButtonHint(string? hint, string? link, string? linkText)
        {
            var name = string.IsNullOrEmpty(link) 
                ? null 
                : string.IsNullOrWhiteSpace(linkText) 
                    ? link 
                    : linkText;
            Hint = string.IsNullOrWhiteSpace(hint) ? hint! : string.Format(hint!, name);
            Link = link;
            LinkText = linkText;
            // Example: hint "See {0}", link "u" and text "docs" give "See docs", start 4 and
            // length 4. A null hint gives start 0.
            StartOfLinkName = hint?.IndexOf("{0}") ?? 0;
            LengthOfLinkName = name?.Length ?? 0;
        }
    }
}
