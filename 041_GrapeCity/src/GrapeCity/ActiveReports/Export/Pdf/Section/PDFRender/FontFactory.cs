/*
 * Resolves requested font faces and styles to fonts that can be used, and hands out data adapters
 * for their font files, leaving lookup and data access to subclasses through LocateFont and
 * GetFontDataImpl. Each GetFontData overload first turns its arguments into a FontDesc, either
 * through LocateFont or directly from a given descriptor, and then calls GetFontDataImpl.
 * GetFontLinks builds an ordered fallback chain for a face. It draws on the _fontLinks map and the
 * _fallBackFamilies list, which subclasses fill, plus the FallbackLinkFont and FallbackFonts
 * properties. CheckBoldSupport reads font data and needs CanExtractGlyphs to be true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender
{
    internal abstract class FontFactory : IDisposable
    {
        public static TraceHelper Tr = TraceHelper.PdfFonts;

        /// <summary>
        /// Keyed by lowercased face name; each value lists the link faces for that font.
        /// GetFontLinks looks keys up in lowercase, so subclasses must store them that way.
        /// </summary>
        protected readonly IDictionary<string, IList<string>> _fontLinks = new Dictionary<string, IList<string>>();
        
        /// <summary>
        /// Faces appended at the end of every link chain built by GetFontLinks; subclasses fill it.
        /// </summary>
        protected readonly IList<string> _fallBackFamilies = new List<string>();

        protected FontFactory()
        {
            FallbackFonts = new List<string>();
        }

        /// <summary>
        ///  Gets descriptor for a font that is the closest to the given one among the available fonts.
        /// </summary>
        public abstract FontDesc LocateFont(string faceName, FontStyle style, bool eudc = false);

        public abstract bool CanExtractGlyphs { get; }

        public abstract void Dispose();

        /// <summary>
        /// Creates a data adapter for the font file corresponding the specified font descriptor.
        /// </summary>
        protected abstract FontDataAdapter GetFontDataImpl(FontDesc font);

        #region Public methods

        public FontDataAdapter GetFontData(string faceName, bool eudc)
        {
            var fallback = LocateFont(faceName, FontStyle.Regular, eudc);
            return GetFontDataImpl(fallback);
        }

        public FontDataAdapter GetFontData(string faceName, FontStyle style, bool eudc)
        {
            var fallback = LocateFont(faceName, style, eudc);
            return GetFontDataImpl(fallback);
        }

        public FontDataAdapter GetFontData(FontDesc descriptor, bool eudc)
        {
            // For an EUDC request, the EUDC data is tried first, and the plain font data is used
            // when GetFontDataImpl returns null for it. A non-EUDC request never looks for EUDC
            // data.
            if (eudc)
            {
                return GetFontDataImpl(new FontDesc(descriptor.FaceName, descriptor.Style, true)) ??
                       GetFontDataImpl(new FontDesc(descriptor.FaceName, descriptor.Style, false));
            }

            return GetFontDataImpl(new FontDesc(descriptor.FaceName, descriptor.Style, false));
        }

        public string FallbackLinkFont { get; set; }

        public IList<string> FallbackFonts { get; set; }

        /// <summary>
        /// Gets a links for the composite font for the specified face name.
        /// </summary>
        /// <remarks>
        /// Links are font names used to full-fill lack of characters in the specified font.
        /// </remarks>
        public virtual IList<string> GetFontLinks(string fontName, FontStyle style)
        {
            // The result is ordered: the resolved face first, then its own links, then the
            // FallbackLinkFont links, FallbackFonts and _fallBackFamilies, with repeats dropped.
            // An empty descriptor yields an empty list.
            var list = new List<string>();
            var descriptor = LocateFont(fontName, style);
            if (descriptor.IsEmpty)
            {
                return list.AsReadOnly();
            }

            // Keys of _fontLinks are lowercase, so the resolved name is lowercased for the lookup,
            // while the list keeps the original casing.
            fontName = descriptor.FaceName.ToLowerInvariant();
            list.Add(descriptor.FaceName);

            if (_fontLinks.TryGetValue(fontName, out var links))
            {
                if (Tr.TraceInfo)
                {
                    Tr.WriteLine($"FontFactory.GetFontLinks({fontName}) -> {TraceHelper.Join(links)}");
                }

                AddLinks(list, links, style);
            }

            // The links of FallbackLinkFont are added for every face, so characters missing from
            // the face and its own links can still come from that font's chain.
            if (!string.IsNullOrEmpty(FallbackLinkFont) && 
                _fontLinks.TryGetValue(FallbackLinkFont.ToLowerInvariant(), out var fallbackLinks))
            {
                if (Tr.TraceInfo)
                {
                    Tr.WriteLine($"FontFactory.GetFontLinks({fontName}) -> {TraceHelper.Join(fallbackLinks)}");
                }

                AddLinks(list, fallbackLinks, style);
            }

            if (Tr.TraceInfo)
            {
                if (FallbackFonts.Count > 0)
                {
                    Tr.WriteLine($"FontFactory.GetFontLinks({fontName}) -> Fallbacks {TraceHelper.Join(FallbackFonts)}");
                }

                if (_fallBackFamilies.Count > 0)
                {
                    Tr.WriteLine($"FontFactory.GetFontLinks({fontName}) -> Families {TraceHelper.Join(_fallBackFamilies)}");
                }
            }

            // FallbackFonts is read without a null check here and in the trace above, so it must
            // not be set to null.
            AddLinks(list, FallbackFonts, style);

            AddLinks(list, _fallBackFamilies, style);

            return list.AsReadOnly();
        }

        /// <summary>
        /// Each name is resolved with LocateFont in the requested style. It is added only if the
        /// result is non-empty and its face is not already listed; the check is case-sensitive, so
        /// several names resolving to the same face add it once.
        /// </summary>
        private void AddLinks(ICollection<string> linkFontNames, IEnumerable<string> fallBackFamilies, FontStyle style)
        {
            foreach (var link in fallBackFamilies)
            {
                var linkDescriptor = LocateFont(link, style);
                if (!linkDescriptor.IsEmpty && !linkFontNames.Contains(linkDescriptor.FaceName))
                {
                    linkFontNames.Add(linkDescriptor.FaceName);
                }
            }
        }

        public virtual bool CheckBoldSupport(FontDesc font)
        {
            if (!CanExtractGlyphs)
            {
                throw new InvalidOperationException();
            }
            // Scans the subfamily name strings of the font's name table and reports bold when any
            // contains "bold" in any case; for example "Bold Italic" gives true and "Regular"
            // gives false.
            using (var dataReader = GetFontData(font, false).CreateReader())
            {
                return TtfDataImpl.GetFontInfo(dataReader, TtfDataImpl.FontStringId.SubfamilyName)
                    .Any(piece => piece.Value.IndexOf("bold", StringComparison.InvariantCultureIgnoreCase) >= 0);
            }
        }
        #endregion
    }
}
