// Stand-in for GrapeCity.Documents.Text.FontCollection (the maker's document library is not served): a list of font
// faces, registered from font files or folders, found by family name and style.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GrapeCity.Documents.Text
{
    public class FontCollection : IEnumerable<Font>
    {
        private readonly List<Font> _fonts = new List<Font>();
        private readonly List<Font> _fallbackFonts = new List<Font>();
        private readonly List<Font> _eudcFonts = new List<Font>();
        private readonly List<string> _fallbackFamilies = new List<string>();
        private static FontCollection _systemFonts;

        /// <summary>The fonts installed on this machine (the usual font folders and their subfolders), read on first use.</summary>
        public static FontCollection SystemFonts
        {
            get
            {
                if (_systemFonts == null)
                {
                    var fonts = new FontCollection();
                    if (!SystemFontCollection.NoSystemFonts)
                    {
                        var home = Environment.GetEnvironmentVariable("HOME");
                        var windir = Environment.GetEnvironmentVariable("SystemRoot");
                        foreach (var dir in new[] { "/usr/share/fonts", "/usr/local/share/fonts", home == null ? null : Path.Combine(home, ".fonts"), windir == null ? null : Path.Combine(windir, "Fonts") })
                            if (dir != null && Directory.Exists(dir))
                                foreach (var sub in new[] { dir }.Concat(Directory.GetDirectories(dir, "*", SearchOption.AllDirectories)))
                                    fonts.RegisterDirectory(sub);
                        fonts.DefaultFont = fonts.FindFamilyName("DejaVu Sans") ?? fonts.FindFamilyName("Arial") ?? fonts._fonts.FirstOrDefault();
                    }
                    _systemFonts = fonts;
                }
                return _systemFonts;
            }
        }

        public Font DefaultFont { get; set; }
        public int Count => _fonts.Count;
        public Font this[int index] => _fonts[index];

        /// <summary>Adds a face unless the collection holds it already (the same object, or the same face of the same file).</summary>
        public void Add(Font font)
        {
            if (font != null && !_fonts.Any(f => f == font || f.FilePath == font.FilePath && f.FullFontName == font.FullFontName))
                _fonts.Add(font);
        }
        public void Clear() => _fonts.Clear();
        public bool Contains(Font font) => _fonts.Contains(font);

        public void AppendFonts(IEnumerable<Font> fonts) { foreach (var f in fonts) Add(f); }
        public void AppendFonts(IEnumerable<Font> fonts, bool checkDuplicates) => AppendFonts(fonts);
        public void AppendFallbackFonts(params Font[] fonts) => _fallbackFonts.AddRange(fonts.Where(f => f != null));
        public Font[] GetFallbackFonts() => _fallbackFonts.ToArray();
        public void AppendEudcFonts(params Font[] fonts) => _eudcFonts.AddRange(fonts.Where(f => f != null));
        public Font[] GetEudcFonts() => _eudcFonts.ToArray();
        public void ClearEudcFonts() => _eudcFonts.Clear();
        public void AppendFallbackFontFamilies(params string[] families) => _fallbackFamilies.AddRange(families);
        public string[] GetFallbackFontFamilies() => _fallbackFamilies.ToArray();

        /// <summary>Registers every .ttf/.otf/.ttc file of a folder (not its subfolders); unreadable files are skipped.</summary>
        public void RegisterDirectory(string path)
        {
            foreach (var file in Directory.GetFiles(path))
                RegisterFont(file);
        }

        /// <summary>As above; with recursive, the files of its subfolders too.</summary>
        public void RegisterDirectory(string path, bool recursive)
        {
            foreach (var file in Directory.GetFiles(path, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                RegisterFont(file);
        }

        public bool RegisterFont(string path)
        {
            var ext = Path.GetExtension(path).ToLowerInvariant();
            if (ext != ".ttf" && ext != ".otf")
                return false;
            try
            {
                Add(Font.FromFile(path));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Font FindFamilyName(string familyName) => FindFamilyName(familyName, false, false);

        /// <summary>The face of the family with the asked style, else the family's closest face, else null.</summary>
        public Font FindFamilyName(string familyName, bool isBold, bool isItalic)
        {
            if (string.IsNullOrEmpty(familyName))
                return null;
            var family = _fonts.Where(f => string.Equals(f.FontFamilyName, familyName, StringComparison.OrdinalIgnoreCase)).ToList();
            if (family.Count == 0)
                return null;
            return family.FirstOrDefault(f => f.FontBold == isBold && f.FontItalic == isItalic)
                ?? family.FirstOrDefault(f => f.FontBold == isBold)
                ?? family.FirstOrDefault(f => !f.FontBold && !f.FontItalic)
                ?? family[0];
        }

        public Font FindFullName(string fullName) =>
            _fonts.FirstOrDefault(f => string.Equals(f.FullFontName, fullName, StringComparison.OrdinalIgnoreCase));

        /// <summary>The face of that full name, preferring the one read from the given file name.</summary>
        public Font FindFullName(string fullName, string fileName) =>
            _fonts.FirstOrDefault(f => string.Equals(f.FullFontName, fullName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Path.GetFileName(f.FilePath), fileName, StringComparison.OrdinalIgnoreCase))
            ?? FindFullName(fullName);

        public Font FindFileName(string fileName) =>
            _fonts.FirstOrDefault(f => string.Equals(Path.GetFileName(f.FilePath), fileName, StringComparison.OrdinalIgnoreCase));

        public Font FindEudcByFontPath(string path) =>
            _eudcFonts.FirstOrDefault(f => string.Equals(Path.GetFullPath(f.FilePath), Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase));

        public void SelectByFullName(string fullName, List<Font> result) =>
            result.AddRange(_fonts.Where(f => string.Equals(f.FullFontName, fullName, StringComparison.OrdinalIgnoreCase)));

        public void SelectByFamilyName(string familyName, List<Font> result) =>
            result.AddRange(_fonts.Where(f => string.Equals(f.FontFamilyName, familyName, StringComparison.OrdinalIgnoreCase)));

        public IEnumerator<Font> GetEnumerator() => _fonts.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Stand-in: only the switch that keeps the system fonts from being read.</summary>
    public static class SystemFontCollection
    {
        public static bool NoSystemFonts { get; set; }
    }
}
