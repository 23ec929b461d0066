/*
 * Carries the font settings built by the two font section handlers: font folders, per-font link
 * lists, font substitutions, fallback fonts, and EUDC font files, both as a default list and keyed
 * by font. The fields are set once by the internal constructor and hidden from editor completion
 * lists.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Configuration
{
    /// <summary>
    /// Font settings read from the configuration.
    /// </summary>
    public sealed class FontsConfiguration
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public readonly IEnumerable<string> Folders;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public readonly IDictionary<string, IEnumerable<string>> FontLinks;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public readonly IDictionary<string, string> Substitutes;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public readonly IEnumerable<string> FallbackFonts;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public readonly IEnumerable<string> DefaultEudcFonts;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public readonly IDictionary<string, string> EudcFonts;

        /// <summary>
        /// Stores the given collections as they are; both handlers in this program pass newly built
        /// collections, possibly empty but not null.
        /// </summary>
        internal FontsConfiguration(IEnumerable<string> folders, IDictionary<string, IEnumerable<string>> fontLinks, IDictionary<string, string> substitutes,
            IEnumerable<string> fallbackFonts, IEnumerable<string> defaultEudcFonts, IDictionary<string, string> eudcFonts)
        {
            Folders = folders;
            FontLinks = fontLinks;
            Substitutes = substitutes;
            FallbackFonts = fallbackFonts;
            DefaultEudcFonts = defaultEudcFonts;
            EudcFonts = eudcFonts;
        }
    }
}
