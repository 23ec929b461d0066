using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Configuration
{
    /// <summary>
    /// Built only inside this assembly. All members are stored as given, with no copy or null
    /// check, so any of them may be null.
    /// </summary>
    public sealed class FontsConfiguration
    {
        /// <summary>
        /// Gets system fonts folders.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public readonly IEnumerable<string> Folders;

        /// <summary>
        /// Gets connected fonts. key is font name, value is font files.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public readonly IDictionary<string, IEnumerable<string>> FontLinks;

        /// <summary>
        /// Gets substitutes of fonts. key is substitution source, value is substitution destination.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public readonly IDictionary<string, string> Substitutes;

        /// <summary>
        /// Gets fallback fonts.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public readonly IEnumerable<string> FallbackFonts;

        /// <summary>
        /// Gets default EUDC font names.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public readonly IEnumerable<string> DefaultEudcFonts;

        /// <summary>
        /// Gets EUDC fonts. key is registry entry, value is EUDC file path.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public readonly IDictionary<string, string> EudcFonts;

        internal FontsConfiguration(
            IEnumerable<string> folders,
            IDictionary<string, IEnumerable<string>> fontLinks,
            IDictionary<string, string> substitutes,
            IEnumerable<string> fallbackFonts,
            IEnumerable<string> defaultEudcFonts,
            IDictionary<string, string> eudcFonts
        )
        {
            // The collections are shared by reference, so changing them outside is visible to
            // every holder.
            Folders = folders;
            FontLinks = fontLinks;
            Substitutes = substitutes;
            FallbackFonts = fallbackFonts;
            DefaultEudcFonts = defaultEudcFonts;
            EudcFonts = eudcFonts;
        }
    }
}
