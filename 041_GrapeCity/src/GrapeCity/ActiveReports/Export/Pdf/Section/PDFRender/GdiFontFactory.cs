/*
 * Implements font lookup and font data access on GDI+ for the fonts in a FontCollection, which
 * defaults to the installed fonts. Names are normalized to their en-US family names, with a table
 * of localized East Asian names as a last resort. A face is accepted only when the collection has
 * a family of that name with the requested style; otherwise lookups fall back to Microsoft Sans
 * Serif. At construction, the Windows SystemLink registry key is read into the base class's link
 * map and fallback family list. Font data adapters are created once per descriptor, cached, and
 * released together with the font collection in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Security;
using Microsoft.Win32;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
using GrapeCity.ActiveReports.Export.Pdf.Win.Tools;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender
{
    internal sealed class GdiFontFactory : FontFactory
    {
        internal const string DefaultFallbackFont = "Microsoft Sans Serif";
        /// <summary>
        /// Point size of every Font this class creates to resolve names or to back a data adapter.
        /// </summary>
        private const int InstantiatedFontSize = 10;
        private FontCollection _fontsCollection;
        /// <summary>
        /// Adapters by descriptor, including null for descriptors without data, so a failed lookup
        /// is not repeated.
        /// </summary>
        private readonly Dictionary<FontDesc, FontDataAdapter> _cachedData;

        /// <summary>
        /// Localized family names with their English names, consulted by NormalizeFontName only
        /// when GDI+ does not yield a usable English name itself.
        /// </summary>
        private static readonly IDictionary<string, string> _fontNamesMapping = new Dictionary<string, string>
        {
            { "ＭＳ ゴシック", "MS Gothic" },
            { "ＭＳ Ｐゴシック", "MS PGothic" },
            { "ＭＳ 明朝", "MS Mincho" },
            { "ＭＳ Ｐ明朝", "MS PMincho" },
            { "メイリオ", "Meiryo" },
            { "平成明朝", "Heisei Minchō" },
            { "東風明朝", "Kochi Mincho" },
            { "小塚明朝", "Kozuka Minchō" },
            { "VLゴシック", "VL Gothic" },
            { "小塚ゴシック", "Kozuka Gothic" },
            { "AR行楷連綿体Hゴシック", "Arphic Gyokailenmentai Heavy JIS" },
            { "小塚AR行楷連綿体L", "Arphic Gyokailenmentai Light JIS" },
            { "바탕", "Batang" },
            { "바탕체", "BatangChe" },
            { "궁서", "Gungsuh" },
            { "굴림체", "GulimChe" },
            { "은바탕", "UnBatang" },
            { "은궁서", "UnGungsuh" },
            { "백묵 바탕", "Baekmuk Batang" },
            { "나눔 명조", "Nanum Myeongjo" },
            { "지읍시다바탕", "Jieubsida Batang" },
            { "돋움", "Dotum" },
            { "돋움체", "DotumChe" },
            { "굴림", "Gulim" },
            { "맑은 고딕", "Malgun Gothic" },
            { "새굴림", "New Gulim" },
            { "은돋움", "UnDotum" },
            { "은신문", "UnShinmun" },
            { "백묵굴림", "Baekmuk Gulim" },
            { "나눔 고딕", "Nanum Gothic" },
            { "지읍시다돋움", "Jieubsida Dodum" },
            { "은옛글", "UnYetgul" },
            { "나눔 손글씨", "Nanum Pen" },
            { "지읍시다선문", "Jieubsida Sun-Moon" },
            { "궁서체", "GungsuhChe" },
            { "휴먼아미체", "Ami R" },
            { "HY목각파임B", "HYPMokGak-Bold" },
            { "HY얕은샘물M", "HYShortSamul-Medium " },
            { "HY엽서M", "HYPost-Medium" },
            { "휴먼둥근헤드라인", "Headline R" },
            { "휴먼편지체", "Pyunji R" },
            { "HY견고딕", "HYGothic-Extra" },
            { "HY신문명조", "HYSinMun-MyeongJo" },
            { "HY견명조", "HYMyeongJo-Extra" },
            { "HY타자M", "HYTaJa-Medium" },
            { "휴먼각진헤드라인", "Headline Sans R" },
            { "휴먼옛체", "Yet R" },
            { "中易宋体", "SimSun" },
            { "宋体", "SimSun" },
            { "宋体-18030", "SimSun-18030" },
            { "新宋体", "NSimSun" },
            { "新宋体-18030", "NSimSun-18030" },
            { "細明體", "MingLiU" },
            { "新細明體", "PMingLiU" },
            { "MS宋体", "MS Song" },
            { "华文宋体", "STSong" },
            { "华文中宋", "STZhongsong" },
            { "文泉驿点阵宋体", "WenQuanYi Bitmap Song" },
            { "微軟正黑體", "Microsoft JhengHei" },
            { "微软雅黑", "Microsoft YaHei" },
            { "MS黑体", "MS Hei" },
            { "蒙纳黑体", "MHei" },
            { "中易黑体", "SimHei" },
            { "黑体", "SimHei" },
            { "文泉驿正黑", "WenQuanYi Zen Hei" },
            { "文泉驿微米黑", "WenQuanYi Micro Hei" },
            { "標楷體", "KaiU" },
            { "中易楷体", "SimKai" },
            { "华文楷体", "STKaiti" },
            { "AR PL 中楷", "AR PL UKai" },
            { "中易隶书", "SimLi" },
            { "隶书", "LiSu" },
            { "中易仿宋", "SimFang" },
            { "仿宋", "SimFang" },
            { "华文仿宋", "STFangsong" },
            { "幼圆", "YouYuan" },
            { "仿宋_GB2312", "FangSong_GB2312" },
            { "楷体_GB2312", "KaiTi_GB2312" },
            { "华文细黑", "STXihei" },
            { "华文隶书", "STLiti" },
            { "华文行楷", "STXingkai" },
            { "华文新魏", "STXinwei" },
            { "华文琥珀", "STHupo" },
            { "华文彩云", "STCaiyun" },
            { "方正姚体简体", "FZYaoTi" },
            { "方正舒体简体", "FZShuTi" }
        };

        /// <summary>
        /// LCID of en-US, used to ask families for their English names so that comparisons do not
        /// depend on the current culture.
        /// </summary>
        private const int EnUsCultureIdentifier = 1033;

        public GdiFontFactory(FontCollection fontCollection)
        {
            _cachedData = new Dictionary<FontDesc, FontDataAdapter>();
            // A null argument means the installed fonts. Whichever collection is used is disposed
            // by Dispose, so a caller passing its own collection hands over ownership of it.
            _fontsCollection = fontCollection ?? new InstalledFontCollection();
            PopulateFontLinks();
            // Set after the links are loaded; GetFontLinks appends this font's SystemLink chain to
            // the links of every face.
            FallbackLinkFont = "MS UI Gothic";
        }

        public GdiFontFactory() : this(null)
        {
        }

        public override FontDesc LocateFont(string faceName, FontStyle style, bool eudc = false)
        {
            var name = NormalizeFontName(faceName);

            // A face is accepted when either its given name or its normalized name is in the
            // collection with the requested style. The Font is then built from the given name, and
            // GDI+ reports the family's en-US name and the style it actually applied, so a
            // localized name of an installed family resolves to its English name. Any other case,
            // including an empty name, yields Microsoft Sans Serif in the requested style.
            if (!string.IsNullOrEmpty(name) 
                && (IsKnown(new FontDesc(faceName, style, eudc)) || IsKnown(new FontDesc(name, style, eudc))))
            {
                using (var font = new Font(faceName, InstantiatedFontSize, style.ToGdi()))
                {
                    return new FontDesc(
                        font.FontFamily.GetName(EnUsCultureIdentifier),
                        font.Style.ToSection(),
                        eudc);
                }
            }

            return new FontDesc(DefaultFallbackFont, style, eudc);
        }

        protected override FontDataAdapter GetFontDataImpl(FontDesc descriptor)
        {
            // The adapter is built only on the first request for a descriptor. Every call returns
            // a new DisposeSafeFontDataAdapter around the cached adapter, or null when there is
            // none.
            if (!_cachedData.TryGetValue(descriptor, out var result))
            {
                if (descriptor.Eudc)
                {
                    // EUDC data comes from a file whose path EudcHelper reads from the registry
                    // for the face. A failed read, a missing path or a missing file gives null.
                    string filename = null;
                    try
                    {
                        filename = EudcHelper.GetFilenameFromRegistry(descriptor.FaceName);
                    }
                    catch
                    {
                        // could have no permissions
                    }

                    result = filename == null || !File.Exists(filename) ? null : new FileFontDataAdapter(new FileInfo(filename));
                }
                else if (IsKnown(descriptor))
                {
                    // With full trust and a working HDC path, the adapter reads font data through
                    // GDI; otherwise GdiSafeFontDataAdapter is used. The same test decides
                    // CanExtractGlyphs.
                    var font = new Font(descriptor.FaceName, InstantiatedFontSize, descriptor.Style.ToGdi());
                    result = SafeGraphics.IsFullTrust && SafeGraphics.GraphicsFromHDCWorks
                        ? new GdiFontDataAdapter(font) : (FontDataAdapter) new GdiSafeFontDataAdapter(font);
                }

                // A descriptor that is neither EUDC nor in the collection leaves result null, and
                // that null is cached as well.
                _cachedData.Add(descriptor, result);
            }

            return result != null ? new DisposeSafeFontDataAdapter(descriptor, result) : null;
        }

        public override bool CheckBoldSupport(FontDesc font)
        {
            var r = base.CheckBoldSupport(font);
            if (!r) // in GDI, we claim bold is available only for non-regular styled fonts
            {
                return IsKnown(new FontDesc(font.FaceName, FontStyle.Bold)) &&
                       !IsKnown(new FontDesc(font.FaceName, FontStyle.Regular));
            }

            return r;
        }

        public override bool CanExtractGlyphs => SafeGraphics.IsFullTrust && SafeGraphics.GraphicsFromHDCWorks;

        public override void Dispose()
        {
            // Cached values can be null for descriptors without data, hence the check.
            foreach (var fda in _cachedData.Values)
            {
                if (fda != null)
                {
                    fda.Dispose();
                }
            }
            _cachedData.Clear();
            if (_fontsCollection != null)
            {
                _fontsCollection.Dispose();
                _fontsCollection = null;
            }
        }

        public static string NormalizeFontName(string faceName)
        {
            // Returns the English name when GDI+ can construct the family and its en-US name
            // differs both from the input and from Microsoft Sans Serif; otherwise it uses the
            // localized-name table, and failing that the input unchanged. For example, 宋体 on a
            // system without that family throws ArgumentException, leaves name equal to the input,
            // and is mapped to SimSun.
            var name = faceName;
            try
            {
                using (var family = new FontFamily(faceName))
                {
                    name = family.GetName(EnUsCultureIdentifier);
                }
            }
            catch (ArgumentException)
            {
            }

            if (name != faceName && name != DefaultFallbackFont)
            {
                return name;
            }
            // TryGetValue overwrites name even on a miss, so the input is returned explicitly
            // below.
            if (_fontNamesMapping.TryGetValue(faceName, out name))
            {
                return name;
            }

            return faceName;
        }

        #region Private methods

        private bool IsKnown(FontDesc font)
        {
            // A linear scan over all families compares the face exactly and case-sensitively with
            // both the en-US name and the current-culture name, then checks that the requested
            // style exists.
            foreach (var family in _fontsCollection.Families)
            {
                if (family.GetName(EnUsCultureIdentifier).Equals(font.FaceName) ||
                    family.Name.Equals(font.FaceName))
                {
                    if (family.IsStyleAvailable(font.Style.ToGdi()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void PopulateFontLinks()
        {
            // Each value under this key is named after a base font and holds strings of
            // comma-separated parts, such as "file.ttc,Face"; only the face part of two-part
            // entries is used.
            const string regPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\FontLink\SystemLink";

            // _fallBackFamilies is rebuilt from scratch. When the key is absent it stays empty,
            // and Microsoft Sans Serif is not added either.
            _fallBackFamilies.Clear();
            var k = Registry.LocalMachine.OpenSubKey(regPath);
            if (k == null)
            {
                return;
            }

            // Indent and Unindent are paired around the loop so its trace lines nest.
            Tr.Indent();
            foreach (var n in k.GetValueNames())
            {
                var faceName = NormalizeFontNameRegistry(n);
                // Keys are lowercased, and the first value for a face wins; later values that
                // normalize to the same face are ignored.
                if (!_fontLinks.ContainsKey(faceName.ToLowerInvariant()))
                {
                    string[] links = null;
                    try
                    {
                        // A value that cannot be read for lack of access is skipped.
                        links = (string[]) k.GetValue(n);
                    }
                    catch (SecurityException)
                    {
                        // no access to the font
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // no access to the font
                    }
                    catch (IOException)
                    {
                        // no access to the font
                    }
                    if (links != null)
                    {
                        // Each chain begins with the base face itself, followed by its link faces
                        // in registry order without repeats.
                        var list = new List<string>(1) {faceName};
                        foreach (var link in links)
                        {
                            var items = link.Split(',');
                            // Entries with any other number of parts are skipped; for example
                            // "file.ttc,Face" contributes Face, while "file.ttc,Face,128,96"
                            // contributes nothing.
                            if (items.Length == 2)
                            {
                                var linkFontName = NormalizeFontNameRegistry(items[1]);
                                if (!list.Contains(linkFontName))
                                {
                                    list.Add(linkFontName);
                                }
                                // Every link face of every base font also joins the global
                                // fallback list once, in first-seen order.
                                if (!_fallBackFamilies.Contains(linkFontName))
                                {
                                    _fallBackFamilies.Add(linkFontName);
                                }
                            }
                        }

                        if (Tr.TraceInfo)
                        {
                            Tr.WriteLine($"FontFactory.PopulateFontLinks Add key:{faceName.ToLowerInvariant()} value: {TraceHelper.Join(list)}");
                        }
                        _fontLinks.Add(faceName.ToLowerInvariant(), list);
                    }
                }
            }

            // Microsoft Sans Serif is appended unless a link already named it.
            if (!_fallBackFamilies.Contains(DefaultFallbackFont))
            {
                _fallBackFamilies.Add(DefaultFallbackFont);
            }

            if (Tr.TraceInfo)
            {
                Tr.WriteLine($"FontFactory.PopulateFontLinks _fallBackFamilies: {TraceHelper.Join(_fallBackFamilies)}");
            }

            Tr.Unindent();
        }

        // a common version for regular system fonts. MS Sans Serif becomes Microsoft Sans Serif.
        internal static string NormalizeFontNameRegistry(string faceName)
        {
            try
            {
                // When GDI+ substitutes Microsoft Sans Serif for a face it cannot find, that
                // result is treated as no match and the registry name is kept. The lookup requests
                // bold italic.
                using (var font = new Font(faceName, InstantiatedFontSize, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))
                {
                    var name = font.FontFamily.GetName(EnUsCultureIdentifier);
                    return name == DefaultFallbackFont ? faceName : name;
                }
            }
            catch
            {
                // we could encounter the issues with some system fonts never-seen
                return faceName;
            }
        }

        private static T[] ToArray<T>(IEnumerable<T> list) => list == null ? new T[0] : new List<T>(list).ToArray();

        #endregion
    }
}
