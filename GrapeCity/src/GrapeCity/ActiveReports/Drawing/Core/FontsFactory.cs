/*
 * Builds one shared collection of system fonts in the static constructor and uses it to resolve
 * font requests. On Windows it copies the library's system fonts and updates font links. On macOS
 * and Linux it registers known font directories, plus fontconfig `<dir>` entries, WSL Windows font
 * folders and all their subdirectories on Linux, then picks a default fallback family from a scan
 * order. Each instance turns a FontInfo into a small FontCollection through a memoized
 * BuildFontCollection: the requested family first, then configured and default fallbacks, all
 * passed through a filter predicate. Every build first calls LoadWindowsFonts, which fills the
 * shared collection from Windows font folders only while it is still empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Text;
using GrapeCity.ActiveReports.Core.Drawing.Gc.Internal;

namespace GrapeCity.ActiveReports.Drawing.Core
{
    /// <summary>
    /// Incapsulates logic of work with fonts.
    /// </summary>
    public sealed partial class FontsFactory : IFontsFactory, IFontScope, IGlobalFontsProvider
    {
        /// <summary>
        /// Shared by every instance; assigned in the static constructor and filled later by
        /// LoadWindowsFonts only if it is still empty.
        /// </summary>
        private static readonly FontCollection SystemFonts;
        /// <summary>
        /// Holds three names on Windows; elsewhere it holds the first scan-order name found in the
        /// collection, or is empty when none is found.
        /// </summary>
        private static readonly string[] DefaultFallbackFonts;
        private readonly ConcurrentDictionary<Font, FontTables> _fontTableCache = new ConcurrentDictionary<Font, FontTables>();
        /// <summary>
        /// BuildFontCollection wrapped by Memoize in the constructor; GetFonts goes only through
        /// this delegate.
        /// </summary>
        private readonly Func<FontInfo, FontCollection> _getFontsFn;
        private readonly bool _withEudc;
        private readonly bool _enableFontCaching;
        private readonly IEnumerable<string> _fallbackFonts;
        /// <summary>
        /// Applied to the requested font and to every fallback candidate alike.
        /// </summary>
        private readonly Func<Font, bool> _allowFont;

        /// <summary>
        /// Singleton instance of <see cref="FontsFactory"/>.
        /// </summary>
        public static readonly FontsFactory Instance = new FontsFactory(true, null, null);

        #region static code

        static FontsFactory ()
        {
            // Any failure here is swallowed so that type initialization never throws. SystemFonts
            // then keeps whatever fonts were collected before the failure.
            FontCollection fonts = null;
            try
            {
                // Set before FontCollection.SystemFonts is first read below, so the library sees
                // the trust level when it builds its system collection.
                SystemFontCollection.NoSystemFonts = !AppDomain.CurrentDomain.IsFullyTrusted;
                fonts = new FontCollection();
                fonts.AppendFonts(FontCollection.SystemFonts);
                fonts.AppendFallbackFonts(FontCollection.SystemFonts.GetFallbackFonts());
                fonts.AppendEudcFonts(FontCollection.SystemFonts.GetEudcFonts());
                fonts.AppendFallbackFontFamilies(FontCollection.SystemFonts.GetFallbackFontFamilies());
                fonts.DefaultFont = FontCollection.SystemFonts.DefaultFont;
                if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    // Links are updated only when fonts were found; an empty collection is filled
                    // later by LoadWindowsFonts, which updates links itself.
                    if (fonts.Count > 0)
                    {
                        try
                        {
                            FontLinkUpdater.UpdateFontLinks(fonts, true);
                        }
                        catch
                        {
                        }
                    }

                    SystemFonts = fonts;
                    DefaultFallbackFonts = new[] { "Microsoft Sans Serif", "MS UI Gothic", "Arial" };
                }
                else
                {
                    // Starts empty and stays empty if no name in the scan order below exists in
                    // the collection.
                    DefaultFallbackFonts = new string[0];
                    // Names are tried in this order and the first one present wins; the
                    // platform-specific names appended in each branch are tried only after all of
                    // these.
                    var fontScanOrder = new[]
                    {
                        "Microsoft Sans Serif",
                        FontCollection.SystemFonts.DefaultFont?.FontFamilyName,
                        "Arial",
                        "Helvetica",
                        "Tahoma",
                        "Segoe UI",
                        "Geneva",
                        "Nimbus Sans L",
                        "Liberation Sans",
                        "DejaVu Sans",
                        "FreeSans",
                        "Verdana",
                        "Lato",
                        "Open Sans",
                    };
                    // HOME may be unset; Path.Combine then throws ArgumentNullException. On macOS
                    // that happens after the system directories are registered, and the outer
                    // catch still keeps those fonts.
                    string homePath = System.Environment.GetEnvironmentVariable("HOME");

                    if (System.Environment.OSVersion.Platform == PlatformID.MacOSX)
                    {
                        if (Directory.Exists("/System/Library/Fonts/"))
                            fonts.RegisterDirectory("/System/Library/Fonts/");
                        if (Directory.Exists("/Library/Fonts/"))
                            fonts.RegisterDirectory("/Library/Fonts/");
                        if (Directory.Exists("/Network/Library/Fonts/"))
                            fonts.RegisterDirectory("/Network/Library/Fonts/");
                        if (Directory.Exists(Path.Combine(homePath, "Library/Fonts/")))
                            fonts.RegisterDirectory(Path.Combine(homePath, "Library/Fonts/"));

                        SystemFonts = fonts;

                        foreach (var name in fontScanOrder.Concat(new[] { "San Francisco", "Helvetica Neue", "Lucida Grande" }))
                        {
                            if (fonts.FindFamilyName(name) != null)
                            {
                                DefaultFallbackFonts = new[] { name };
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A set, so a directory reached from several sources (a fixed path and a
                        // fonts.conf entry) is registered once.
                        var linuxFontDirs = new HashSet<string>();

                        if (Directory.Exists("/usr/share/fonts"))
                            linuxFontDirs.Add("/usr/share/fonts");
                        if (Directory.Exists("/usr/local/share/fonts"))
                            linuxFontDirs.Add("/usr/local/share/fonts");
                        if (Directory.Exists(Path.Combine(homePath, ".fonts")))
                            linuxFontDirs.Add(Path.Combine(homePath, ".fonts"));
                        if (Directory.Exists(Path.Combine(homePath, ".local/share/fonts")))
                            linuxFontDirs.Add(Path.Combine(homePath, ".local/share/fonts"));

                        // Only `<dir>` elements that open and close on one line are found. Every ~
                        // in the captured path becomes HOME, e.g. ~/.fonts becomes /home/u/.fonts,
                        // and only existing directories are kept.
                        var confRegex = new Regex("<dir>(?<fontDir>.*)</dir>", RegexOptions.IgnoreCase);
                        Action<string> parseFontConf = config =>
                        {
                            var fontConfig = File.ReadAllLines(config);
                            var matches = fontConfig.Select(line => confRegex.Match(line)).Where(m => m.Success);
                            foreach (var match in matches)
                            {
                                var fontPath = match.Groups["fontDir"].Value.Replace("~", homePath);
                                if (Directory.Exists(fontPath))
                                    linuxFontDirs.Add(fontPath);
                            }
                        };

                        if (File.Exists("/etc/fonts/fonts.conf"))
                            parseFontConf("/etc/fonts/fonts.conf");
                        if (File.Exists("/etc/fonts/local.conf"))
                            parseFontConf("/etc/fonts/local.conf");

                        if (Directory.Exists("/mnt/c/Windows/Fonts")) // WSL
                            linuxFontDirs.Add("/mnt/c/Windows/Fonts");
                        if (Directory.Exists("/mnt/c/Users"))
                        {
                            // GetDirectories returns full paths, and Path.Combine returns a rooted
                            // second argument unchanged, so userFontDir is that user's own
                            // directory plus the Fonts suffix.
                            foreach (var user in Directory.GetDirectories("/mnt/c/Users"))
                            {
                                var userFontDir = Path.Combine("/mnt/c/Users", user, "AppData/Local/Microsoft/Windows/Fonts");
                                if (Directory.Exists(userFontDir))
                                    linuxFontDirs.Add(userFontDir);
                            }
                        }

                        // Iterates a copy because adding to the set while enumerating it would
                        // throw. An unreadable directory here throws to the outer catch, which
                        // keeps the fonts collected so far.
                        foreach (var path in new List<string>(linuxFontDirs))
                        {
                            foreach (var subDir in Directory.GetDirectories(path, "*", SearchOption.AllDirectories))
                                linuxFontDirs.Add(subDir);
                        }

                        // Each directory is tried separately so one failing registration does not
                        // stop the rest.
                        foreach (var dir in linuxFontDirs)
                        {
                            try
                            {
                                fonts.RegisterDirectory(dir);
                            }
                            catch
                            {
                            }
                        }

                        SystemFonts = fonts;

                        foreach (var name in fontScanOrder.Concat(new[] { "Ubuntu", "Cantarell", "Oxygen", "Noto Sans", "Roboto" }))
                        {
                            if (fonts.FindFamilyName(name) != null)
                            {
                                DefaultFallbackFonts = new[] { name };
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Only fields still unset are assigned, so a value stored before the failure is
                // kept; if creating the collection itself failed, an empty one is used.
                if (SystemFonts == null)
                    SystemFonts = fonts ?? new FontCollection();
                if (DefaultFallbackFonts == null)
                    DefaultFallbackFonts = new string[0];
            }
        }

        /// <summary>
        /// Runs on every build on any platform but does nothing once the collection holds a font.
        /// The check is repeated inside the lock so concurrent callers load the folders only once.
        /// </summary>
        private static void LoadWindowsFonts(FontCollection fonts)
        {
            if (fonts.Count > 0)
                return;

            lock (fonts)
            {
                if (fonts.Count > 0)
                    return;

                // Append system fonts
                LoadFontsFromFolder(GetSystemFontLocation(), fonts);

                // Append user fonts
                LoadFontsFromFolder(GetUserFontLocation(), fonts);

                // A failure here leaves the already registered fonts in place.
                try
                {
                    FontLinkUpdater.UpdateFontLinks(fonts, true);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Skips null or empty paths such as a missing LOCALAPPDATA; registers only when the read
        /// permission could be asserted and the folder exists.
        /// </summary>
        private static void LoadFontsFromFolder(string folder, FontCollection fonts)
        {
            if (string.IsNullOrEmpty(folder))
                return;

            ExecuteWithAssert(
                new FileIOPermission(FileIOPermissionAccess.Read, AccessControlActions.View, folder),
                access =>
                {
                    if (!access || !Directory.Exists(folder))
                        return;

                    fonts.RegisterDirectory(folder);
                });
        }

        /// <summary>
        /// Returns SystemRoot\Fonts, or C:\Windows\Fonts when SystemRoot is unset or the permission
        /// could not be asserted.
        /// </summary>
        private static string GetSystemFontLocation()
        {
            string systemFontLocation = null;
            ExecuteWithAssert(
                new EnvironmentPermission(PermissionState.Unrestricted),
                access =>
                {
                    if (!access)
                        return;

                    var systemRoot = Environment.GetEnvironmentVariable("SystemRoot");
                    if (!string.IsNullOrEmpty(systemRoot))
                        systemFontLocation = Path.Combine(systemRoot, "Fonts");
                });

            return systemFontLocation ?? @"C:\Windows\Fonts";
        }

        /// <summary>
        /// Returns null when LOCALAPPDATA is unset or access is denied; LoadFontsFromFolder then
        /// skips it.
        /// </summary>
        private static string GetUserFontLocation()
        {
            string userFontLocation = null;
            ExecuteWithAssert(
                new EnvironmentPermission(PermissionState.Unrestricted),
                access =>
                {
                    if (!access)
                        return;

                    var localAppData = Environment.GetEnvironmentVariable("LOCALAPPDATA");
                    if (!string.IsNullOrEmpty(localAppData))
                        userFontLocation = Path.Combine(localAppData, @"Microsoft\Windows\Fonts");
                });

            return userFontLocation;
        }

        /// <summary>
        /// Executes the action while the specified permission is asserted.
        /// </summary>
        /// <param name="permission">The CodeAccessPermission object that specifies the permission to be asserted.</param>
        /// <param name="action">The action to execute. The action should get a parameter indicating the valid
        /// assertion of the specified permission object. If the assertion is invalid the action should execute
        /// the logic without the assertion of the permission.</param>
        [System.Security.SecuritySafeCritical]
        private static void ExecuteWithAssert(CodeAccessPermission permission, Action<bool> action)
        {
            if (permission == null)
                throw new ArgumentNullException(nameof(permission));
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            // Both flags become true only after Assert returns, so the finally block and the
            // InvalidOperationException handler can tell a failed Assert from a failure inside the
            // action.
            bool asserted = false;
            bool correctlyAsserted = false;
            try
            {
                permission.Assert();
                asserted = true;
                correctlyAsserted = true;

                // A SecurityException thrown by the action itself is also caught below, and the
                // action then runs again with false.
                action(true);
            }
            catch (System.Security.SecurityException)
            {
                var _ = AppDomain.CurrentDomain.IsFullyTrusted;

                action(false);
            }
            catch (System.InvalidOperationException)
            {
                var _ = AppDomain.CurrentDomain.IsFullyTrusted;

                // An InvalidOperationException from the action after a successful assert is
                // rethrown; one from Assert itself falls back to running without the permission.
                if (correctlyAsserted)
                    throw;

                action(false);
            }
            finally
            {
                // RevertAssert is called only when Assert succeeded.
                if (asserted)
                    CodeAccessPermission.RevertAssert();
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the FontsFactory class.
        /// </summary>
        /// <param name="withEudc">Providing End-User Defined Characters.</param>
        /// <param name="fallbackFonts">Collection of fallback fonts.</param>
        /// <param name="allowFont">Predicate for filtering matching fonts.</param>
        /// <param name="enableFontCaching">Flag that indicates wether to cache entries in Font Table.</param>
        public FontsFactory(bool withEudc = false, IEnumerable<string> fallbackFonts = null, Func<Font, bool> allowFont = null, bool enableFontCaching = false)
        {
            _withEudc = withEudc;
            // A null list means no extra fallbacks; only DefaultFallbackFonts then apply.
            _fallbackFonts = fallbackFonts ?? Enumerable.Empty<string>();
            // A null predicate accepts every font.
            _allowFont = allowFont ?? (_ => true);
            _getFontsFn = ((Func<FontInfo, FontCollection>)BuildFontCollection).Memoize(true);
            _enableFontCaching = enableFontCaching;
        }

        /// <summary>
        /// Returns a font by name, trying to locates a font family and then trying to find a match by name.
        /// </summary>
        /// <param name="fontInfo">Font info with the name of the font (font family plus style).</param>
        /// <returns>Matching font.</returns>
        public FontCollection GetFonts(FontInfo fontInfo)
        {
            // Repeated requests with an equal FontInfo go through the Memoize wrapper instead of
            // rebuilding.
            return _getFontsFn(fontInfo);
        }

        private FontCollection BuildFontCollection(FontInfo fontInfo)
        {
            // Fills the shared collection on first use if the static constructor left it empty.
            LoadWindowsFonts(SystemFonts);

            // Keeps insertion order so the requested font stays at index 0, and rejects the same
            // Font twice.
            var matched = new OrderedDictionary();

            // Weight 600 or more counts as bold: 600 is bold, 500 is not.
            bool bold = (short)fontInfo.Weight >= 600;
            bool italic = fontInfo.Style == FontStyle.Italic;
            var font = SystemFonts.FindFamilyName(fontInfo.Family, bold, italic);
            if (font != null && _allowFont(font))
            {
                matched.Add(font, font);
                if (_enableFontCaching)
                {
                    AddFontToTable(font);
                }
            }

            // Union lists configured names first, then defaults, dropping repeated names. For
            // example, Arial unioned with Microsoft Sans Serif, MS UI Gothic and Arial gives
            // Arial, Microsoft Sans Serif, MS UI Gothic.
            foreach (var fallback in _fallbackFonts.Union(DefaultFallbackFonts))
            {
                font = SystemFonts.FindFamilyName(fallback, bold, italic);
                // Different names can resolve to the same Font; Contains keeps it from being added
                // twice.
                if (font != null && !matched.Contains(font) && _allowFont(font))
                {
                    matched.Add(font, font);
                    if (_enableFontCaching)
                    {
                        AddFontToTable(font);
                    }
                }
            }

            var result = new FontCollection();
            // The first match becomes the primary font and the rest become fallbacks in order. If
            // the requested family is missing or filtered out, the first available fallback is
            // primary; with no match the collection stays empty.
            if (matched.Count > 0)
            {
                result.Add((Font)matched[0]);
                result.AppendFallbackFonts(matched.Values.Cast<Font>().Skip(1).ToArray());
            }

            if (_withEudc)
            {
                // Runs only when the factory was built with EUDC enabled, after the primary and
                // fallbacks are set.
                EudcFontLinker.UpdateEudcLinks(result);
            }

            return result;
        }

        FontFallbackScope IFontScope.FontFallbackScope => default(FontFallbackScope);

        bool IFontScope.WithEudc => _withEudc;

        /// <summary>
        /// Returns the shared static collection, not a per-request one.
        /// </summary>
        FontCollection IGlobalFontsProvider.GetFonts() => SystemFonts;
    }
}
