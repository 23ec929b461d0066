/*
 * Builds one process-wide font factory on first use. The Fonts getter reads the reporting
 * configuration's font settings once, under a lock, and passes them to CreateConfigFactory. If
 * that throws or returns null, a default FontsFactory is stored instead. CreateConfigFactory loads
 * font files from the configured folders into a single FontCollection, then applies font links, a
 * default EUDC font, per-family EUDC fonts and fallback families in that order, and wraps the
 * result in ConfigFontsFactory. ConfigFontsFactory resolves each FontInfo to a small collection
 * (one font plus fallbacks and EUDC fonts) and caches it per FontInfo instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports
{
    /// <summary>
    /// Accesses the global shared set of fonts.
    /// </summary>
	[CLSCompliant(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class GlobalFonts
    {
        /// <summary>
        /// Guards the first creation of _fonts, so callers that race on the first read build only
        /// one factory.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Stays null until the first read of Fonts and is assigned only inside the lock in that
        /// getter.
        /// </summary>
        private static IFontsFactory _fonts;
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public static IFontsFactory Fonts
        {
            // Double-checked locking: the unlocked check serves every later call, and the second
            // check inside the lock covers a thread that built the factory while this one waited.
            get
            {
                if (_fonts != null)
                {
                    return _fonts;
                }

                lock (_lock)
                {
                    if (_fonts != null)
                    {
                        return _fonts;
                    }

                    IFontsFactory fonts = null;
                    // Any exception from reading the configuration or loading fonts is swallowed
                    // here, so a bad font setup yields the default factory rather than a failing
                    // getter.
                    try
                    {
                        var configuration = new ReportingConfiguration(new DefaultConfigurationProvider());
                        fonts = CreateConfigFactory(configuration.FontFactory);
                    }
                    catch
                    {
                        // ignored
                    }

                    // Reached when there is no font section or folder list, no font file could be
                    // loaded, or building threw.
                    _fonts = fonts ?? new FontsFactory(true, null, null, true);
                }

                return _fonts;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IFontsFactory CreateConfigFactory(FontsConfiguration fontsConfiguration)
        {
            // A null result tells the Fonts getter to fall back to the default factory.
            if (fontsConfiguration == null || fontsConfiguration.Folders == null)
                return null;

            // Sets a static switch that turns system fonts off whenever the app domain is not
            // fully trusted.
            SystemFontCollection.NoSystemFonts = !AppDomain.CurrentDomain.IsFullyTrusted;
            var allFonts = new FontCollection();
            // Scratch list reused by every later step; each use clears it first.
            var tempFonts = new List<Font>();
            foreach (var folder in fontsConfiguration.Folders)
            {
                // Only the folder's top level is listed. A folder that does not exist throws here,
                // outside the per-file try, which aborts the whole build; through Fonts that ends
                // in the default factory.
                foreach (var fileInfo in new DirectoryInfo(folder).EnumerateFiles())
                {
                    var extension = fileInfo.Extension;
                    // The extension test ignores case, so "Arial.TTF" and "arial.ttf" both pass;
                    // files with any other extension are skipped.
                    if (string.Compare(extension, ".TTF", StringComparison.OrdinalIgnoreCase) == 0
                        || string.Compare(extension, ".TTC", StringComparison.OrdinalIgnoreCase) == 0
                        || string.Compare(extension, ".OTF", StringComparison.OrdinalIgnoreCase) == 0
                        || string.Compare(extension, ".TTE", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        try
                        {
                            tempFonts.Clear();
                            // A collection file can yield several fonts, and all of them are
                            // appended. Files that fail to parse are skipped silently.
                            if (Font.CollectionFromFile(fileInfo.FullName, tempFonts, loadData: true) > 0)
                                allFonts.AppendFonts(tempFonts, false);
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }
                }
            }

            // With no usable fonts the configuration is treated as absent.
            if (allFonts.Count == 0)
            {
                return null;
            }

            // Each key is a full font name and each value a list of family names. Existing links
            // on the matched fonts are cleared first, so the configured list replaces them in the
            // order given. Names that are not found are skipped.
            if (fontsConfiguration.FontLinks != null)
            {
                foreach (var linkedPair in fontsConfiguration.FontLinks)
                {
                    tempFonts.Clear();
                    allFonts.SelectByFullName(linkedPair.Key, tempFonts);
                    if (tempFonts.Count == 0)
                    {
                        continue;
                    }

                    tempFonts.ForEach(f => f.ClearLinkedFonts());
                    foreach (var linkedName in linkedPair.Value)
                    {
                        // Looks up the regular face: the two flags match the bold and italic
                        // arguments passed in GetFonts.
                        Font linkedFont = allFonts.FindFamilyName(linkedName, false, false);
                        if (linkedFont != null)
                        {
                            tempFonts.ForEach(f => f.AddLinkedFont(linkedFont, null));
                        }
                    }

                }
            }

            // The first entry that resolves to an existing file wins. Rooted paths are checked
            // directly, and relative names are tried in each folder in turn. For example, with
            // folders F1 and F2 where only F2 holds "x.tte", the font is taken from F2 and the
            // search stops.
            Font defaultEudcFont = null;
            if (fontsConfiguration.DefaultEudcFonts != null)
            {
                foreach (var font in fontsConfiguration.DefaultEudcFonts)
                {
                    if (Path.IsPathRooted(font))
                    {
                        if (File.Exists(font))
                        {
                            try
                            {
                                defaultEudcFont = Font.FromFile(font, true);
                            }
                            catch
                            {
                                // ignored
                            }

                            // Stops even when loading threw, so later entries are not tried and no
                            // default EUDC font is set.
                            break;
                        }

                        // A rooted path that does not exist moves on to the next entry.
                        continue;
                    }

                    bool found = false;
                    foreach (var folder in fontsConfiguration.Folders)
                    {
                        var filePah = Path.Combine(folder, font);
                        if (File.Exists(filePah))
                        {
                            try
                            {
                                defaultEudcFont = Font.FromFile(filePah, true);
                            }
                            catch
                            {
                                // ignored
                            }

                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }
            }

            // Registers the default EUDC font with the collection and attaches it to every loaded
            // font.
            if (defaultEudcFont != null)
            {
                allFonts.AppendEudcFonts(defaultEudcFont);
                foreach (var font in allFonts)
                {
                    font.AddEudcFont(defaultEudcFont);
                }
            }

            // Keys are family names and values are file paths. A relative path is tried against
            // each folder; if none exists, it stays combined with the last folder, fails the
            // File.Exists check and is skipped. The folder list is non-empty here, because fonts
            // were loaded from it.
            if (fontsConfiguration.EudcFonts != null)
            {
                foreach (var pair in fontsConfiguration.EudcFonts)
                {
                    var file = pair.Value;
                    if (!Path.IsPathRooted(file))
                    {
                        foreach (var folder in fontsConfiguration.Folders)
                        {
                            file = Path.Combine(folder, pair.Value);
                            if (File.Exists(file))
                            {
                                break;
                            }
                        }
                    }

                    if (File.Exists(file))
                    {
                        tempFonts.Clear();
                        allFonts.SelectByFamilyName(pair.Key, tempFonts);
                        if (tempFonts.Count > 0)
                        {
                            // If the collection already holds an EUDC font found for this path, it
                            // is reused rather than loaded again.
                            var eudcFont = allFonts.FindEudcByFontPath(file);
                            if (eudcFont == null)
                            {
                                try
                                {
                                    eudcFont = Font.FromFile(file, true);
                                }
                                catch
                                {
                                    // ignored
                                }
                                // A file that fails to load skips only this entry.
                                if(eudcFont==null)
                                {
                                    continue;
                                }
                            }

                            allFonts.AppendEudcFonts(eudcFont);
                            tempFonts.ForEach(f => f.AddEudcFont(eudcFont));
                        }
                    }
                }
            }

            // Families are looked up as regular faces, and missing ones are dropped while order is
            // kept. For example, ["A","Missing","B"] gives [A, B], and A becomes the first choice
            // in GetFonts.
            var fallbackFonts = new List<Font>();
            if (fontsConfiguration.FallbackFonts != null)
            {
                foreach (var fb in fontsConfiguration.FallbackFonts)
                {
                    Font fontFallback = allFonts.FindFamilyName(fb, false, false);
                    if (fontFallback != null)
                    {
                        fallbackFonts.Add(fontFallback);
                    }
                }
            }
            allFonts.AppendFallbackFonts(fallbackFonts.ToArray());
            // A null substitutes map becomes an empty dictionary in the constructor.
            return new ConfigFontsFactory(allFonts, fontsConfiguration.Substitutes);
        }

        /// <summary>
        /// Serves font lookups from the fixed collection built by CreateConfigFactory and also
        /// exposes that whole collection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private sealed class ConfigFontsFactory : IFontsFactory, IFontScope, IGlobalFontsProvider
        {
            private readonly FontCollection _fonts;
            private readonly IDictionary<string, string> _substitutes;
            /// <summary>
            /// Snapshot taken from the collection at construction and appended to every non-empty
            /// lookup result.
            /// </summary>
            private readonly Font[] _fallbackFonts;
            private readonly Font[] _eudcFonts;
            /// <summary>
            /// Keys compare by reference and entries go away once the FontInfo is collected, so two
            /// equal but distinct FontInfo objects are resolved separately.
            /// </summary>
            private readonly System.Runtime.CompilerServices.ConditionalWeakTable<FontInfo, FontCollection> _cache = new System.Runtime.CompilerServices.ConditionalWeakTable<FontInfo, FontCollection>();

            [EditorBrowsable(EditorBrowsableState.Never)]
            public ConfigFontsFactory(FontCollection fonts, IDictionary<string, string> substitutes = null)
            {
                _fonts = fonts;
                _fallbackFonts = _fonts.GetFallbackFonts();
                _eudcFonts = _fonts.GetEudcFonts();
                _substitutes = substitutes ?? new Dictionary<string, string>();
            }

            FontCollection IFontsFactory.GetFonts(FontInfo fontInfo)
            {
                return _cache.GetValue(fontInfo, fi =>
                {
                    // Resolution order: exact family, then its substitute, then the first fallback
                    // font, then the first font in the collection. Bold is requested for any
                    // weight at or above BOLD, and italic only for the ITALIC style. For example,
                    // if "Foo" is not loaded and substitutes map "Foo" to "Bar", "Bar" is looked
                    // up with the same flags.
                    var font = _fonts.FindFamilyName(fi.Family, fi.Weight >= FontWeight.BOLD, fi.Style == FontStyle.ITALIC);
                    if (font == null && _substitutes.ContainsKey(fi.Family))
                    {
                        font = _fonts.FindFamilyName(_substitutes[fi.Family], fi.Weight >= FontWeight.BOLD, fi.Style == FontStyle.ITALIC);
                    }

                    if (font == null && _fallbackFonts.Length > 0)
                    {
                        font = _fallbackFonts[0];
                    }
                    else if (font == null && _fonts.Count > 0)
                    {
                        font = _fonts[0];
                    }

                    // Make fonts collection empty if not found, so that any hope that further can be found fall back family is zeroed.
                    SystemFontCollection.NoSystemFonts = !AppDomain.CurrentDomain.IsFullyTrusted;
                    var res = new FontCollection();
                    if (font != null)
                    {
                        res.Add(font);
                        // Fallbacks and EUDC fonts are attached only when a primary font was
                        // found.
                        res.AppendFallbackFonts(_fallbackFonts);
                        res.AppendEudcFonts(_eudcFonts);
                    }

                    return res;
                });
            }

            FontFallbackScope IFontScope.FontFallbackScope => FontFallbackScope.LocalLast;
            bool IFontScope.WithEudc => true;
            FontCollection IGlobalFontsProvider.GetFonts()
            {
                // Returns the stored collection itself, the same instance that is shared with all
                // cached lookups.
                return _fonts;
            }
        }
    }
}
