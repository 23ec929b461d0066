using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Documents.Text;
using FontStyle = GrapeCity.ActiveReports.Drawing.FontStyle;

namespace GrapeCity.ActiveReports
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class GlobalFonts
    {
        private static readonly object _lock = new object();
        private static IFontsFactory _fonts;

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public static IFontsFactory Fonts
        {
            get
            {
                // Fast path without taking the lock; the lock below makes sure the factory is
                // built only once even when several threads read this first.
                if (_fonts != null)
                    return _fonts;

                lock (_lock)
                {
                    // Checked again inside the lock because another thread may have built the
                    // factory while this one was waiting.
                    if (_fonts != null)
                        return _fonts;

                    var configuration = new ReportingConfiguration(new DefaultConfigurationProvider());
                    // A null result (no configuration, no folders or no usable font files) falls
                    // back to the default factory.
                    _fonts = CreateConfigFactory(configuration.FontFactory) ?? new FontsFactory(true, null, null, true);
                }
                return _fonts;
            }
        }

        /// <summary> 
        /// Creates a font factory based on @fontsConfiguration 
        /// </summary>
        /// <param name="fontsConfiguration">FontsConfiguration</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IFontsFactory CreateConfigFactory(GrapeCity.ActiveReports.Configuration.FontsConfiguration fontsConfiguration)
        {
            // Null tells the caller to use the default factory instead.
            if (fontsConfiguration == null || fontsConfiguration.Folders == null)
            {
                return null;
            }

            // SystemFontCollection is available, but cannot be accessed from partial trusted environment(validation server.)
            SystemFontCollection.NoSystemFonts = !AppDomain.CurrentDomain.IsFullyTrusted; // when IsFullyTrusted, trial watermarks mixed with regular part(Defect867137)
            
            // Build font collection
            var fonts = new FontCollection();

            // One list is reused as a scratch buffer by every step below, so each use clears it
            // first.
            var fontsInFile = new List<Font>();
            foreach (var path in fontsConfiguration.Folders)
            {
                // A folder that does not exist is skipped; only the per-file loading below is
                // guarded.
                if (!Directory.Exists(path))
                    continue;
                var enumerator = new DirectoryInfo(path).EnumerateFiles();
                foreach (var fileName in enumerator)
                {
                    var extension = fileName.Extension;
                    if (string.Compare(extension, ".TTF", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(extension, ".TTC", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(extension, ".OTF", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Create Font collection from a font file
                        try
                        {
                            fontsInFile.Clear();
                            // Files that fail to load are skipped silently, so one broken file
                            // does not stop the rest from loading.
                            if (Font.CollectionFromFile(fileName.FullName, fontsInFile, true) > 0)
                                fonts.AppendFonts(fontsInFile, false);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            // With no fonts loaded, links, EUDC and fallbacks have nothing to attach to, so the
            // caller gets the default factory.
            if (fonts.Count == 0)
            {
                return null; // HACK create default Fonts Factory when no fonts is found.
            }

            // Default GdiPlus default font links to Mincho and Gothic fonts but there are no such fonts in the bundled font package
            // Those font links are necessary only for using of the GdiPlus measurer instead of GDocs's one
            if (fontsConfiguration.FontLinks != null)
            {
                foreach (KeyValuePair<string, IEnumerable<string>> fontLink in fontsConfiguration.FontLinks)
                {
                    fontsInFile.Clear();
                    fonts.SelectByFullName(fontLink.Key, fontsInFile);
                    if (fontsInFile.Count > 0)
                    {
                        // Existing links are cleared first, so the configured list replaces them
                        // rather than adding to them.
                        fontsInFile.ForEach(a => a.ClearLinkedFonts());

                        foreach (var link in fontLink.Value)
                        {
                            // Link targets missing from the collection are skipped, so a font may
                            // end up with no links at all.
                            var linkedFont = fonts.FindFamilyName(link, isBold: false, isItalic: false);
                            if (linkedFont != null)
                            {
                                fontsInFile.ForEach(a => a.AddLinkedFont(linkedFont));
                            }
                        }
                    }
                }
            }

            // EUDC fonts
            Font eudcFont = null;
            if (fontsConfiguration.DefaultEudcFonts != null)
            {
                // The first entry that resolves to an existing file wins, even if loading it fails
                // and eudcFont stays null.
                foreach (var font in fontsConfiguration.DefaultEudcFonts)
                {
                    // With a bare file name, the folders are searched in configuration order and
                    // the first match is used.
                    if (!Path.IsPathRooted(font)) // only file name is specified → walk through all font paths
                    {
                        bool found = false;

                        foreach (var folder in fontsConfiguration.Folders)
                        {
                            var fontPath = Path.Combine(folder, font);
                            if (File.Exists(fontPath))
                            {
                                try
                                {
                                    eudcFont = Font.FromFile(fontPath, true);
                                }
                                catch { /* Suppress all exceptions caused by invalid default EUDC font */}
                                found = true;
                                break;
                            }
                        }

                        // Not found in any folder, so the next configured entry is tried.
                        if (!found)
                            continue;

                        break;
                    }
                    else // exact font path is specified
                    {
                        if (File.Exists(font))
                        {
                            try
                            {
                                eudcFont = Font.FromFile(font, true);
                            }
                            catch { /* Suppress all exceptions caused by invalid default EUDC font */}
                            break;
                        }
                    }
                }
            }

            // Global EUDC font settings
            if (eudcFont != null)
            {
                fonts.AppendEudcFonts(eudcFont);
                // The default EUDC font goes on every loaded font; the per-family entries below
                // add theirs as well.
                foreach (var font in fonts)
                    font.AddEudcFont(eudcFont);
            }

            if (fontsConfiguration.EudcFonts != null)
            {
                foreach (KeyValuePair<string, string> fontOnEudc in fontsConfiguration.EudcFonts)
                {
                    var fontPath = fontOnEudc.Value;
                    // With no folder match, fontPath is left as the last combined path, so the
                    // File.Exists check below fails and the entry is skipped.
                    if (!Path.IsPathRooted(fontPath)) // only file name is specified → walk through all font paths
                    {
                        foreach (var folder in fontsConfiguration.Folders)
                        {
                            fontPath = Path.Combine(folder, fontOnEudc.Value);
                            if (File.Exists(fontPath))
                                break;
                        }
                    }

                    if (File.Exists(fontPath))
                    {
                        fontsInFile.Clear();
                        fonts.SelectByFamilyName(fontOnEudc.Key, fontsInFile);
                        if (fontsInFile.Count > 0)
                        {
                            // Reuses a file already loaded as EUDC, so the same path is not loaded
                            // twice.
                            var eudcFontFile = fonts.FindEudcByFontPath(fontPath);
                            if (eudcFontFile == null)
                            {
                                try
                                {
                                    eudcFontFile = Font.FromFile(fontPath, true);
                                }
                                catch { /* Suppress all exceptions caused by invalid EUDC font to prevent including trial watermarks inside the report */ }
                                // A file that fails to load skips only this family mapping.
                                if (eudcFontFile == null)
                                    continue;
                            }

                            fonts.AppendEudcFonts(eudcFontFile);
                            fontsInFile.ForEach(a => a.AddEudcFont(eudcFontFile));
                        }
                    }
                }
            }

            List<Font> fallbackFonts = new List<Font>();
            if (fontsConfiguration.FallbackFonts != null)
            {
                foreach (var link in fontsConfiguration.FallbackFonts)
                {
                    // Fallback names not found in the collection are dropped; their order is kept,
                    // and the first one is used for unknown families.
                    var fallbackFont = fonts.FindFamilyName(link, isBold: false, isItalic: false);
                    if (fallbackFont != null)
                    {
                        fallbackFonts.Add(fallbackFont);
                    }
                }
            }
            fonts.AppendFallbackFonts(fallbackFonts.ToArray());

            return new ConfiguredFontsFactory(fonts, fontsConfiguration.Substitutes);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private sealed class ConfiguredFontsFactory : IFontsFactory, IFontScope, IGlobalFontsProvider
        {
            /// <summary>
            /// Keyed weakly by FontInfo, so each FontInfo builds its collection once and the entry
            /// is released together with the key.
            /// </summary>
            private readonly ConditionalWeakTable<FontInfo, FontCollection> _cache = new ConditionalWeakTable<FontInfo, FontCollection>();

            private readonly FontCollection _fonts;

            private readonly Font[] _fallbackFonts;
            private readonly Font[] _eudcFonts;

            // This is temporary solution to Substitutes feature
            // Font substitution works only in extended features library in correct mode when using GDI measurer
            // GdiPlusFontCollection takes substitutes to take into account but GDOCS is unable to work with them, so we implemented this
            private readonly IDictionary<string, string> _substitutes;

            [EditorBrowsable(EditorBrowsableState.Never)]
            public ConfiguredFontsFactory(FontCollection collection, IDictionary<string, string> substitutes = null)
            {
                _fonts = collection;
                // Taken once here, so fallback or EUDC fonts added to the collection later are not
                // seen.
                _fallbackFonts = _fonts.GetFallbackFonts();
                _eudcFonts = _fonts.GetEudcFonts();
                _substitutes = substitutes ?? new Dictionary<string, string>();
            }

            FontCollection IFontsFactory.GetFonts(FontInfo fontInfo)
            {
                return _cache.GetValue(fontInfo, t =>
                {
                    // Weight 700 or more counts as bold; only Italic counts as italic, so any
                    // other style is looked up as upright.
                    var font = _fonts.FindFamilyName(t.Family, (((short)t.Weight >= 700)), (t.Style == FontStyle.Italic));
                    // A substitute is tried only when the requested family itself is missing.
                    if (font == null && _substitutes.ContainsKey(t.Family))
                    {
                        font = _fonts.FindFamilyName(_substitutes[t.Family], (((short)t.Weight >= 700)), (t.Style == FontStyle.Italic));
                    }

                    // Last resort order is the first fallback font, then the first loaded font;
                    // null only for an empty collection.
                    if (font == null && _fallbackFonts.Length > 0)
                        font = _fallbackFonts[0];
                    else if (font == null && _fonts.Count > 0)
                        font = _fonts[0];

                    // SystemFontCollection is available, but cannot be accessed from partial trusted environment(validation server.)
                    SystemFontCollection.NoSystemFonts = !AppDomain.CurrentDomain.IsFullyTrusted; // when IsFullyTrusted, trial watermarks mixed with regular part(Defect867137)

                    var fontCollection = new FontCollection();
                    // When no font is found the collection comes back empty, with no fallback or
                    // EUDC fonts.
                    if (font != null)
                    {
                        fontCollection.Add(font);
                        fontCollection.AppendFallbackFonts(_fallbackFonts);
                        fontCollection.AppendEudcFonts(_eudcFonts);
                    }

                    return fontCollection;
                });
            }

            /// <summary>
            /// Limits fallback to the configured collection, consistent with system fonts being
            /// switched off above.
            /// </summary>
            FontFallbackScope IFontScope.FontFallbackScope => FontFallbackScope.FontCollectionOnly;
            bool IFontScope.WithEudc => true;

            FontCollection IGlobalFontsProvider.GetFonts()
            {
                return _fonts;
            }
        }
    }
}
