/*
 * Turns report item styles into CSS declaration strings for HTML page export, and gives each
 * distinct string a numbered class name per page so WriteStyles can emit a stylesheet for that
 * page. BuildStyle puts together shape corner rounding, the memoized font, text and background
 * part from the static GetStyle, background images from the context's image manager, padding
 * (widened for check boxes), borders, margins and line height. GetStyleForTableCell builds a
 * separate string for table cells. Callers pass a built string to GetStyleName to get its class
 * name, and that name is stored in the per-page map that WriteStyles reads, so names must be
 * requested before that page's styles are written.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Elements;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.I
{
    using HtmlStyleHelper = GrapeCity.ActiveReports.Core.Export.Html.Page.HtmlFormatter;
    /// <summary>
    /// One instance keeps the class-name maps for every page it has seen, keyed by page number, and
    /// the prefix applied to names made from then on.
    /// </summary>
    internal sealed class HtmlStyleWriter : BaseStyleRenderer
    {
        /// <summary>
        /// Selects optional groups of declarations in the static GetStyle. Flags are combined
        /// bitwise, so a text item that keeps its background passes WordWrap | Background.
        /// </summary>
        [Flags]
        private enum StyleFlags
        {
            None = 0,
            WordWrap = 1,
            Background = 1 << 1
        }

        /// <summary>
        /// A point is twenty twips, so an image size of 1440 twips is written as 72pt.
        /// </summary>
        private const float TwipsPerPoint = 20f;

        #region Class methods

        /// <summary>
        /// Collects "name:value;" pairs in one StringBuilder. The resulting string becomes a
        /// dictionary key in GetStyleName, and WriteStyles later splits it back on ';'.
        /// </summary>
        private class StyleBuilder
        {
            /// <summary>
            /// Produces entries with no spaces, for example "color:#ff0000;".
            /// </summary>
            private const string _styleEntry = "{0}:{1};";
            private readonly StringBuilder _builder = new StringBuilder();

            public override string ToString()
            {
                return _builder.ToString();
            }

            public void AddStyleEntry(string styleName, string styleValue)
            {
                _builder.AppendFormat(_styleEntry, styleName, styleValue);
            }

            /// <summary>
            /// Quotes a value unless it is made only of letters, then appends extraValues after it.
            /// For example, "Arial" with ", serif" gives "font-family:Arial, serif;", while "Times
            /// New Roman" gives "font-family: \"Times New Roman\", serif;".
            /// </summary>
            public void AddQuotedStyleEntry(string styleName, string styleValue, string extraValues)
            {
                // All returns true for an empty string, so an empty value is written unquoted.
                if (!styleValue.All(char.IsLetter))
                {
                    _builder.AppendFormat(_styleEntry, styleName, $" \"{styleValue}\"{extraValues}");
                }
                else
                {
                    _builder.AppendFormat(_styleEntry, styleName, $"{styleValue}{extraValues}");
                }
            }

            /// <summary>
            /// Adds text exactly as given, with no separator. The caller's text must therefore
            /// carry its own ';' endings, or WriteStyles will not split it into separate lines
            /// correctly.
            /// </summary>
            public void Append(string styles)
            {
                _builder.Append(styles);
            }
        }

        #endregion

        // key represents page number
        private readonly ConcurrentDictionary<int, Dictionary<string, string>> _pagesStyles = new ConcurrentDictionary<int, Dictionary<string, string>>();

        // this char sequence is used in GetStyleName function,
        // so if this char sequence used in css then need use different name
        private const string _styleNamePattern = "{0}style{1}_{2}{3}";

        /// <summary>
        /// Starts empty. AddStylesPrefix puts new text in front of it, and every name made by
        /// GetStyleName afterwards begins with it.
        /// </summary>
        private string _stylesPrefix = string.Empty;

        public HtmlStyleWriter()
        {
            // Wraps the static GetStyle with Memoize. The predicate given to Memoize only accepts
            // styles that are IStyleExtended with IsStatic set.
            _styleBuilderMemo = ((Func<IStyle, StyleFlags, Func<string, string>, string>)GetStyle).Memoize(true, (x, _, __) => x is IStyleExtended { IsStatic: true });
            // GetBorders is wrapped the same way, with no equality comparer and the same IsStatic
            // test on the style.
            GetBorders = ((Func<IStyle, HtmlStyleHelper.HtmlBorders>)HtmlStyleHelper.GetBorders).Memoize(true, (IEqualityComparer<IStyle>)null, x => x is IStyleExtended { IsStatic: true });
        }

        private Func<IStyle, StyleFlags, Func<string, string>, string> _styleBuilderMemo;

        /// <summary>
        /// Builds the font, text and, depending on the flags, background part of a style in a fixed
        /// order. The output depends only on the style, the flags and the font resolver, which is
        /// why it can be wrapped by the memoizing delegate.
        /// </summary>
        private static string GetStyle(IStyle x, StyleFlags flags, Func<string, string> ffunc)
        {
            var builder = new StyleBuilder();

            if (!string.IsNullOrEmpty(x.Color))
            {
                builder.AddStyleEntry("color", x.Color.Color());
            }

            if (!string.IsNullOrEmpty(x.Direction))
            {
                builder.AddStyleEntry("direction", x.Direction.ToLower(CultureInfo.InvariantCulture));
            }

            // When a resolver is given, its result replaces the style's font family.
            string resolvedFontFamily = null;
            if (ffunc != null)
            {
                resolvedFontFamily = ffunc(x.FontFamily);
            }

            // A resolved family is written as it is, while the raw family gets ", serif" appended
            // as a fallback. For example, "Segoe UI" becomes font-family: "Segoe UI", serif.
            if (!string.IsNullOrEmpty(resolvedFontFamily))
            {
                builder.AddQuotedStyleEntry("font-family", resolvedFontFamily.CssEncode(), "");
            }
            else if (!string.IsNullOrEmpty(x.FontFamily))
            {
                builder.AddQuotedStyleEntry("font-family", x.FontFamily.CssEncode(), ", serif");
            }
            // The size is written only when it is valid and strictly positive, so a zero or
            // invalid size leaves the browser default in place.
            var fSize = x.FontSize;
            if (fSize.IsValid && fSize.ToPoints() > 0f)
            {
                builder.AddStyleEntry("font-size", fSize.ToString());
            }

            if (!string.IsNullOrEmpty(x.FontStyle))
            {
                builder.AddStyleEntry("font-style", x.FontStyle.FontStyle());
            }

            if (!string.IsNullOrEmpty(x.FontWeight))
            {
                builder.AddStyleEntry("font-weight", x.FontWeight.FontWeight());
            }

            // Only the tb-rl mode, matched case-insensitively, is mapped to CSS vertical-rl. Any
            // other mode produces no writing-mode entry.
            if (string.Equals(x.WritingMode, "tb-rl", StringComparison.InvariantCultureIgnoreCase))
            {
                builder.AddStyleEntry("writing-mode", "vertical-rl");
            }

            if (string.Equals(x.Direction, "rtl", StringComparison.InvariantCultureIgnoreCase))
            {
                builder.AddStyleEntry("direction", "rtl");
            }

            // A zero spacing is skipped. The value uses the invariant culture so decimals are
            // written with a dot.
            if (x.CharacterSpacing.ToPoints() != 0f)
            {
                builder.AddStyleEntry("letter-spacing",
                    x.CharacterSpacing.ToString(CultureInfo.InvariantCulture));
            }

            // Wrap declarations are added only for text items. "wordwrap" breaks inside long words
            // only when needed, "charwrap" allows a break between any characters, and any other
            // value adds nothing.
            if (flags.HasFlag(StyleFlags.WordWrap))
            {
                if (string.Equals("wordwrap", x.WrapMode, StringComparison.OrdinalIgnoreCase))
                {
                    builder.AddStyleEntry("overflow-wrap", "break-word");
                    builder.AddStyleEntry("word-wrap", "break-word");
                }
                else if (string.Equals("charwrap", x.WrapMode, StringComparison.OrdinalIgnoreCase))
                {
                    builder.AddStyleEntry("word-break", "break-all");
                    builder.AddStyleEntry("line-break", "loose");
                }
            }

            if (flags.HasFlag(StyleFlags.Background))
            {
                // RepeatType is reached only after this null-or-empty check, because it lowercases
                // its argument.
                if (!string.IsNullOrEmpty(x.BackgroundRepeat))
                {
                    builder.AddStyleEntry("background-repeat", RepeatType(x.BackgroundRepeat));
                }
                // The gradient type picks a CSS gradient from the background colour to the end
                // colour. 0.25turn points right, 0.375turn to the bottom right, 0.625turn to the
                // bottom left, and no angle means top to bottom. The two "Center" line variants
                // repeat the start colour so the end colour sits in the middle. Center uses a
                // radial gradient, and any other value, including an empty one, writes a plain
                // background-color.
                switch (x.BackgroundGradientType)
                {
                    case "LeftRight":
                        builder.AddStyleEntry("background",
                            $"linear-gradient(0.25turn,{x.BackgroundColor.Color()},{x.BackgroundGradientEndColor.Color()})");
                        break;
                    case "TopBottom":
                        builder.AddStyleEntry("background",
                            $"linear-gradient({x.BackgroundColor.Color()},{x.BackgroundGradientEndColor.Color()})");
                        break;
                    case "Center":
                        builder.AddStyleEntry("background",
                            $"radial-gradient({x.BackgroundColor.Color()},{x.BackgroundGradientEndColor.Color()})");
                        break;
                    case "DiagonalLeft":
                        builder.AddStyleEntry("background",
                            $"linear-gradient(0.375turn,{x.BackgroundColor.Color()},{x.BackgroundGradientEndColor.Color()})");
                        break;
                    case "DiagonalRight":
                        builder.AddStyleEntry("background",
                            $"linear-gradient(0.625turn,{x.BackgroundColor.Color()},{
                                x.BackgroundGradientEndColor.Color()})");
                        break;
                    case "HorizontalCenter":
                        builder.AddStyleEntry("background",
                            $"linear-gradient({x.BackgroundColor.Color()},{x.BackgroundGradientEndColor.Color()},{x.BackgroundColor.Color()})");
                        break;
                    case "VerticalCenter":
                        builder.AddStyleEntry("background",
                            $"linear-gradient(0.25turn,{x.BackgroundColor.Color()},{
                                x.BackgroundGradientEndColor.Color()},{
                                x.BackgroundColor.Color()})");
                        break;
                    default:
                        builder.AddStyleEntry("background-color",
                            x.BackgroundColor.Color());
                        break;
                }
            }
            return builder.ToString();
        }

        public void WriteStyles(IReport report, HtmlWriter writer, RenderContext context)
        {
            writer.Write("\r\n");

            writer.Write(".ar-bookmarklink{\r\n\ttext-decoration:none;\r\n}\r\n");

            var settings = context.MainContext.HtmlSettings;
            var reportUnit = context.MainContext.Units;

            // The @page rule is written only for paginated output without streaming preview. Its
            // size and margins come from the first visible report section, or from section 0 when
            // none is visible.
            if (settings != null && settings.Mode == RenderMode.Paginated && !settings.PreviewSettings.StreamingEnabled)
            {
                var reportSection = ((ReportBase)report).VisibleReportSections.FirstOrDefault() ?? ((ReportBase)report).ReportSections[0];
                var page = reportSection.Page;
                var pageWidth = page.PageWidth.ToTwips();
                var pageHeight = page.PageHeight.ToTwips();
                var topMargin = page.TopMargin.ToTwips();
                var rightMargin = page.RightMargin.ToTwips();
                var bottomMargin = page.BottomMargin.ToTwips();
                var leftMargin = page.LeftMargin.ToTwips();

                // Page lengths are converted from twips into the report unit. When
                // IncludePageMargins is set, all four margins are written as 0, for example
                // "margin:0 0 0 0;".
                writer.Write("@page{" +
                             string.Format(CultureInfo.InvariantCulture,
                                 "\r\n\tsize:{0} {1};\r\n\tmargin:{2} {3} {4} {5};\r\n",
                                 HtmlStyleHelper.GetTranslatedLength(pageWidth, reportUnit), HtmlStyleHelper.GetTranslatedLength(pageHeight, reportUnit), settings.IncludePageMargins ? "0" : HtmlStyleHelper.GetTranslatedLength(topMargin, reportUnit),
                                 settings.IncludePageMargins ? "0" : HtmlStyleHelper.GetTranslatedLength(rightMargin, reportUnit), settings.IncludePageMargins ? "0" : HtmlStyleHelper.GetTranslatedLength(bottomMargin, reportUnit),
                                 settings.IncludePageMargins ? "0" : HtmlStyleHelper.GetTranslatedLength(leftMargin, reportUnit)) +
                             "}\r\n");
            }

            // A page that has no registered styles gets only the rules above.
            if (_pagesStyles.TryGetValue(context.PageNumber, out var styles))
            {
                foreach (string style in styles.Keys)
                {
                    string styleName = styles[style];
                    writer.Write("." + styleName);
                    writer.Write("{\r\n");
                    bool base64 = false;
                    // A data URL such as url('data:image/png;base64,...') contains its own ';', so
                    // splitting on ';' cuts it in two. The flag writes the first piece followed by
                    // a bare ';' and the next piece without a tab, so the URL is joined back on
                    // one line.
                    foreach (string s in style.Split(StyleSeparator, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!base64)
                        {
                            writer.Write("\t");
                        }

                        base64 = false;
                        writer.Write(s);
                        if (s.StartsWith("background-image:url('data:"))
                        {
                            base64 = true;
                            writer.Write(";");
                        }
                        else
                        {
                            writer.Write(";\r\n");
                        }
                    }
                    writer.Write("}\r\n");
                }
            }
        }

        /// <summary>
        /// Returns the full declaration string for an item. It does not register the string;
        /// GetStyleName does that.
        /// </summary>
        public string GetStyle(IStyle style, ILayoutArea layoutArea, RenderContext context, RenderOptions renderFlags)
        {
#pragma warning disable CA1062 // Validate arguments of public methods
            return BuildStyle(style, layoutArea, context, renderFlags).ToString();
#pragma warning restore CA1062 // Validate arguments of public methods
        }

        public string GetStyleName(string preformattedStyle, int pageNumber)
        {
            return GetStyleName(preformattedStyle, pageNumber, string.Empty);
        }

        /// <summary>
        /// Looks up or creates the class name for a declaration string on a page. An empty string
        /// gets an empty name and is never stored.
        /// </summary>
        public string GetStyleName(string preformattedStyle, int pageNumber, string styleSuffix)
        {
            if (string.IsNullOrEmpty(preformattedStyle))
            {
                return string.Empty;
            }
            // Each page's map is created when that page is first used. It compares keys with
            // OrdinalIgnoreCase, so strings that differ only in letter case share one class.
            if (!_pagesStyles.TryGetValue(pageNumber, out var pageStyles))
            {
                pageStyles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                _pagesStyles[pageNumber] = pageStyles;
            }
            if (pageStyles.TryGetValue(preformattedStyle, out var styleName))
            {
                return styleName;
            }

            // The index is the number of styles already on the page. With prefix "ar", page 3 and
            // no suffix, the first new style is "arstyle3_0" and the second is "arstyle3_1".
            styleName = string.Format(CultureInfo.InvariantCulture, _styleNamePattern, _stylesPrefix, pageNumber,
                    pageStyles.Count, styleSuffix);
            pageStyles[preformattedStyle] = styleName;
            return styleName;
        }

        /// <summary>
        /// Rebuilds the declaration string and reports whether it is already registered for the
        /// context's page. An empty string is reported as false.
        /// </summary>
        public bool HasStyle(IStyle style, ILayoutArea layoutArea, RenderContext context, RenderOptions renderFlags)
        {
#pragma warning disable CA1062 // Validate arguments of public methods
            var styleStr = BuildStyle(style, layoutArea, context, renderFlags).ToString();
#pragma warning restore CA1062 // Validate arguments of public methods
            if (string.IsNullOrEmpty(styleStr))
            {
                return false;
            }

            return _pagesStyles.TryGetValue(context.PageNumber, out var pageStyles) &&
                   pageStyles.ContainsKey(styleStr);
        }

        /// <summary>
        /// The trimmed prefix goes in front of the current one: adding "b" and then "a" gives "ab".
        /// Names already handed out keep the prefix they had.
        /// </summary>
        public void AddStylesPrefix(string prefix)
        {
            _stylesPrefix = prefix.Trim() + _stylesPrefix;
        }

        public string GetStylesPrefix()
        {
            return _stylesPrefix;
        }

        /// <summary>
        /// Builds the cell-level style for a table cell: borders and margins, border-box sizing,
        /// background colour and image, repeat, and vertical alignment. It returns null for a
        /// missing or hidden item, and hasBorders tells whether any border or margin text came
        /// back.
        /// </summary>
        public string GetStyleForTableCell(ILayoutArea area, RenderContext context, bool isNestedTable, HtmlStyleHelper.HtmlBorders border,
            out bool hasBorders)
        {
            hasBorders = false;

            if (area?.ReportItem == null || area.ReportItem.Hidden)
                return null;

            var style = area.GetStyle();

            // A border passed in by the caller is used as given. Only an empty one is computed
            // from the area's style through GetBorders.
            if (border.IsEmpty)
            {
                border = GetBorders(style);
            }

            // Cells of a nested table also get NoMargins, so their margins are left out.
            var borders = HtmlStyleHelper.GetBorderAndMarginStyleString(area, context.MainContext.Units,
                isNestedTable ? RenderOptions.RemoveRoundings | RenderOptions.NoMargins : RenderOptions.RemoveRoundings, border);
            hasBorders = !string.IsNullOrEmpty(borders);
            var builder = new StyleBuilder();
            builder.Append(borders);
            builder.Append("box-sizing:border-box;");
            if (!area.IsBackgroundTransparent())
            {
                // An explicit colour wins. In galley mode with frozen panes, an ancestor's colour
                // is used instead; failing that, white is used only in mail mode or when no
                // ancestor has a background image, so that such an image is not covered.
                if (!string.IsNullOrEmpty(style.BackgroundColor))
                {
                    builder.AddStyleEntry("background-color", style.BackgroundColor.Color());
                }

                else if (context.MainContext.HtmlSettings != null &&
                         context.MainContext.HtmlSettings.Mode == RenderMode.Galley &&
                         context.MainContext.HtmlSettings.PreviewSettings.FrozenEnabled)
                {
                    var colorValue = GetRootElementBackground(area);
                    if (!string.IsNullOrEmpty(colorValue))
                    {
                        // report with frozen panes
                        builder.AddStyleEntry("background-color", colorValue.Color());
                    }
                    else if (context.MainContext.IsMailMessageMode || !HasParentWithBackgroundImage(area))
                    {
                        // need rendered white background only for mail, in other cases we don't need to
                        // override parents background
                        builder.AddStyleEntry("background-color", "#ffffff".Color());
                    }
                }

                // Background images are never emitted in mail message mode.
                if (!(context.MainContext.IsMailMessageMode) && style.BackgroundImageValue != null)
                {
                    // A non-string image value always counts, while a string value counts only
                    // when it is non-empty.
                    if (!(style.BackgroundImageValue is string bgImageStr) ||
                        !string.IsNullOrEmpty(bgImageStr))
                    {
                        // The image manager gives a key for the area's background image, and
                        // GetImageSrc turns that key into the text placed inside url('...'). An
                        // empty key skips every image declaration.
                        var imgSrc = context.MainContext.ImageManager.GetBackgroundImageKey(style.BackgroundImageMimeType, area, context);
                        if (!string.IsNullOrEmpty(imgSrc))
                        {
                            var imgKey = context.MainContext.ImageManager.GetImageSrc(imgSrc);
                            builder.AddStyleEntry("background-image", $"url('{imgKey}')");

                            var imgSize = context.MainContext.ImageManager.GetImageSize(imgSrc);
                            // A size is written only when both sides are positive, converted from
                            // twips to points and rounded to two decimals.
                            if (imgSize.Width > 0 && imgSize.Height > 0)
                            {
                                builder.AddStyleEntry("background-size",
                                    string.Format(CultureInfo.InvariantCulture, "{0}pt {1}pt",
                                        Math.Round(imgSize.Width / TwipsPerPoint, 2),
                                        Math.Round(imgSize.Height / TwipsPerPoint, 2)));
                            }

                            // With border-box, the image starts at the outer border edge instead
                            // of the padding edge.
                            builder.AddStyleEntry("background-origin", "border-box");

                            PlaceBackgroundImage(builder, style);
                        }
                    }
                }
                // The repeat setting is written whenever it is set and the background is not
                // transparent, even when there is no image.
                if (!string.IsNullOrEmpty(style.BackgroundRepeat))
                {
                    builder.AddStyleEntry("background-repeat", RepeatType(style.BackgroundRepeat));
                }
            }

            if (!string.IsNullOrEmpty(style.VerticalAlign))
            {
                builder.AddStyleEntry("vertical-align", style.VerticalAlign.ToLower(CultureInfo.InvariantCulture));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Builds the full style for an area in this order: shape rounding, the memoized base
        /// style, background image, padding, borders and margins, then line height. renderFlags can
        /// turn off padding and background and select DivFullSize handling of padding.
        /// </summary>
        private StyleBuilder BuildStyle(IStyle x, ILayoutArea area, RenderContext context, RenderOptions renderFlags)
        {
            var builder = new StyleBuilder();

            bool noPadding = (renderFlags & RenderOptions.NoPadding) != 0;
            bool noBackground = (renderFlags & RenderOptions.NoBackground) != 0;
            var divFullSize = (renderFlags & RenderOptions.DivFullSize) != 0;

            // An ellipse shape is drawn by rounding the box completely.
            if (area.ReportItem is IShape { ShapeStyle: ShapeStyle.Ellipse })
            {
                builder.AddStyleEntry("border-radius", "50%");
            }
            else if (area.ReportItem is IShape shape)
            {
                // A corner with no value of its own falls back to the default radius.
                var defaultRounding = shape.RoundingRadius.Default.ToPoints();

                var bottomLeftRounding = shape.RoundingRadius.BottomLeft.IsUndefined
                    ? defaultRounding
                    : shape.RoundingRadius.BottomLeft.ToPoints();
                var bottomRightRounding = shape.RoundingRadius.BottomRight.IsUndefined
                    ? defaultRounding
                    : shape.RoundingRadius.BottomRight.ToPoints();
                var topLeftRounding = shape.RoundingRadius.TopLeft.IsUndefined
                    ? defaultRounding
                    : shape.RoundingRadius.TopLeft.ToPoints();
                var topRightRounding = shape.RoundingRadius.TopRight.IsUndefined
                    ? defaultRounding
                    : shape.RoundingRadius.TopRight.ToPoints();

                var roundingSum = bottomLeftRounding + bottomRightRounding + topLeftRounding + topRightRounding;
                if (roundingSum > 0)
                {
                    // Radii are limited to half the shape's shorter side. When the shape reports
                    // zero width and height, the area's size in twips is used instead.
                    var pointsPerOneHorizontal = shape.Width.ToPoints() / 2;
                    var pointPerOneVertical = shape.Height.ToPoints() / 2;

                    if (pointsPerOneHorizontal == 0 && pointPerOneVertical == 0)
                    {
                        pointsPerOneHorizontal =
                            Length.FromTwips(area.Width, context.MainContext.Units).ToPoints() / 2;
                        pointPerOneVertical =
                            Length.FromTwips(area.Height, context.MainContext.Units).ToPoints() / 2;
                    }

                    // For example, a 100pt by 40pt shape gives a limit of min(50, 20) = 20pt, so a
                    // 30pt corner is written as 20pt.
                    var maxRadius =
                        (pointsPerOneHorizontal > pointPerOneVertical) ? pointPerOneVertical : pointsPerOneHorizontal;

                    if (bottomLeftRounding > maxRadius)
                    {
                        bottomLeftRounding = maxRadius;
                    }
                    if (bottomRightRounding > maxRadius)
                    {
                        bottomRightRounding = maxRadius;
                    }
                    if (topLeftRounding > maxRadius)
                    {
                        topLeftRounding = maxRadius;
                    }
                    if (topRightRounding > maxRadius)
                    {
                        topRightRounding = maxRadius;
                    }


                    // CSS reads four radii in the order top-left, top-right, bottom-right,
                    // bottom-left.
                    builder.AddStyleEntry("border-radius",
                        string.Format(CultureInfo.InvariantCulture, "{0}pt {1}pt {2}pt {3}pt",
                            topLeftRounding, topRightRounding, bottomRightRounding, bottomLeftRounding));

                    // Content is clipped so that it does not spill past the rounded corners.
                    builder.AddStyleEntry("text-overflow", "clip");
                    builder.AddStyleEntry("overflow", "hidden");
                }
            }
            // A null style still returns the shape rounding built above.
            if (x == null)
            {
                return builder;
            }
            // The font resolver is used only when the metrics provider also implements
            // IFontNameResolver; otherwise the style's own family is written with a serif
            // fallback.
            var ffunc = context.MainContext.MetricsProvider as IFontNameResolver;
            Func<string, string> func = ((ffunc == null) ? null : new Func<string, string>(ffunc.GetFontFamily));
            // Text items get wrap declarations, and the background group is left out only when
            // NoBackground is set.
            builder.Append(_styleBuilderMemo(x, (area.ReportItem is ITextItem ? StyleFlags.WordWrap : StyleFlags.None) | (noBackground ? StyleFlags.None : StyleFlags.Background), func));

            // Same background-image steps as GetStyleForTableCell, here skipped by NoBackground as
            // well as by mail message mode.
            if (!noBackground && !(context.MainContext.IsMailMessageMode) && x.BackgroundImageValue != null)
            {
                bool flag = !(x.BackgroundImageValue is string bgImageStr) || !string.IsNullOrEmpty(bgImageStr);
                if (flag)
                {
                    string bgImageKey = context.MainContext.ImageManager.GetBackgroundImageKey(x.BackgroundImageMimeType, area, context);
                    if (!string.IsNullOrEmpty(bgImageKey))
                    {
                        string imgKey = context.MainContext.ImageManager.GetImageSrc(bgImageKey);
                        builder.AddStyleEntry("background-image", "url('" + imgKey + "')");
                        SizeF imgSize = context.MainContext.ImageManager.GetImageSize(bgImageKey);
                        if (imgSize.Width > 0f && imgSize.Height > 0f)
                        {
                            builder.AddStyleEntry("background-size", string.Format(CultureInfo.InvariantCulture, "{0}pt {1}pt", Math.Round(imgSize.Width / TwipsPerPoint, 2), Math.Round(imgSize.Height / TwipsPerPoint, 2)));
                        }
                        builder.AddStyleEntry("background-origin", "border-box");
                        PlaceBackgroundImage(builder, x);
                    }
                }
            }
            HtmlStyleHelper.HtmlBorders border = GetBorders(x);
            // With NoPadding, every side starts from a zero length in the report unit.
            var flagUnit = Length.FromTwips(0f, context.MainContext.Units);
            Length length = (noPadding ? flagUnit : x.PaddingBottom);
            Length length2 = (noPadding ? flagUnit : x.PaddingLeft);
            Length length3 = (noPadding ? flagUnit : x.PaddingRight);
            Length length4 = (noPadding ? flagUnit : x.PaddingTop);
            // Each side's padding is passed through ApplyDivFullSize together with that side's
            // border width. The last argument is true for bottom and right and false for left and
            // top.
            length = length.ApplyDivFullSize(border.Widths.Bottom, divFullSize, context.MainContext.Units, true);
            length2 = length2.ApplyDivFullSize(border.Widths.Left, divFullSize, context.MainContext.Units, false);
            length3 = length3.ApplyDivFullSize(border.Widths.Right, divFullSize, context.MainContext.Units, true);
            length4 = length4.ApplyDivFullSize(border.Widths.Top, divFullSize, context.MainContext.Units, false);
            // Outside mail message mode, a check box gets extra padding on the sides of its check
            // mark.
            ICheckBox checkBox = area.ReportItem as ICheckBox;
            if (checkBox != null && !context.MainContext.IsMailMessageMode)
            {
                AdjustCheckBoxPadding(context.MainContext.Units, checkBox, border.Styles, ref length2, ref length4, ref length3, ref length);
            }
            // Only valid, non-zero padding is written, and none at all with NoPadding.
            if (!noPadding)
            {
                if (length.IsValid && !length.IsZero)
                {
                    builder.AddStyleEntry("padding-bottom", length.ToString(CultureInfo.InvariantCulture));
                }
                if (length2.IsValid && !length2.IsZero)
                {
                    builder.AddStyleEntry("padding-left", length2.ToString(CultureInfo.InvariantCulture));
                }
                if (length3.IsValid && !length3.IsZero)
                {
                    builder.AddStyleEntry("padding-right", length3.ToString(CultureInfo.InvariantCulture));
                }
                if (length4.IsValid && !length4.IsZero)
                {
                    builder.AddStyleEntry("padding-top", length4.ToString(CultureInfo.InvariantCulture));
                }
            }
            // The same renderFlags decide how borders and margins are written.
            string borderAndMarginStyleString = HtmlStyleHelper.GetBorderAndMarginStyleString(area, context.MainContext.Units, renderFlags, border);
            builder.Append(borderAndMarginStyleString);
            // Line height is added only for a positive font size and never in mail message mode;
            // an empty result from the formatter writes nothing.
            if (x.FontSize.ToPoints() > 0f && !(context.MainContext.IsMailMessageMode))
            {
                string lineHeight = HtmlStyleHelper.GetLineHeight(x, context.MainContext);
                if (!string.IsNullOrEmpty(lineHeight))
                {
                    builder.AddStyleEntry("line-height", lineHeight);
                }
            }
            return builder;
        }

        /// <summary>
        /// Widens padding on the sides where the check mark sits by 180 + 36 = 216 twips (10.8pt)
        /// plus that side's actual border width. For example, TopLeft widens both left and top
        /// padding.
        /// </summary>
        private static void AdjustCheckBoxPadding(Length.Unit unit, ICheckBox cb, HtmlStyleHelper.Border<HtmlStyleHelper.BorderHtmlStyle> borders, ref Length paddingLeft, ref Length paddingTop, ref Length paddingRight, ref Length paddingBottom)
        {
            Length x = Length.FromTwips(180f, unit);
            Length y = Length.FromTwips(36f, unit);
            Length len = x + y;
            var alignment = cb.CheckAlignment;
            IStyle style = cb.Style;
            var num = style.DefaultBorderWidth.ToTwips();
            // Left and right alignments widen horizontal padding, while Center alignments leave it
            // unchanged.
            switch (alignment)
            {
                case CheckAlignment.TopLeft:
                case CheckAlignment.MiddleLeft:
                case CheckAlignment.BottomLeft:
                    paddingLeft += Length.FromTwips(HtmlStyleHelper.GetActualBorderWidth(borders.Left, style.LeftBorderWidth, num), unit) + len;
                    break;
                case CheckAlignment.TopRight:
                case CheckAlignment.MiddleRight:
                case CheckAlignment.BottomRight:
                    paddingRight += Length.FromTwips(HtmlStyleHelper.GetActualBorderWidth(borders.Right, style.RightBorderWidth, num),
                        unit) + len;
                    break;
            }
            // Top and bottom alignments widen vertical padding, while Middle alignments leave it
            // unchanged, so MiddleCenter gets no extra padding.
            switch (alignment)
            {
                case CheckAlignment.TopCenter:
                case CheckAlignment.TopRight:
                case CheckAlignment.TopLeft:
                    paddingTop += Length.FromTwips(HtmlStyleHelper.GetActualBorderWidth(borders.Top, style.TopBorderWidth, num), unit) + len;
                    break;
                case CheckAlignment.BottomCenter:
                case CheckAlignment.BottomRight:
                case CheckAlignment.BottomLeft:
                    paddingBottom += Length.FromTwips(HtmlStyleHelper.GetActualBorderWidth(borders.Bottom, style.BottomBorderWidth, num), unit) + len;
                    break;
            }
        }

        /// <summary>
        /// Walks up from the area's parent and returns the first non-empty BackgroundColor it
        /// finds, or null if no ancestor has one.
        /// </summary>
        private static string GetRootElementBackground(ILayoutArea area)
        {
            var parent = area;
            do
            {
                parent = parent.Parent;
                var color = parent.GetStyle()?.BackgroundColor;
                if (!string.IsNullOrEmpty(color))
                {
                    return color;
                }
            } while (parent != null);

            return null;
        }

        /// <summary>
        /// Walks up the ancestors in the same way and reports whether any of them has a non-empty
        /// string background image value. Non-string image values are not counted.
        /// </summary>
        private static bool HasParentWithBackgroundImage(ILayoutArea area)
        {
            var parent = area;

            do
            {
                parent = parent.Parent;
                var imgVal = parent.GetStyle()?.BackgroundImageValue as string;
                if (imgVal != null && !string.IsNullOrEmpty(imgVal))
                {
                    return true;
                }
            } while (parent != null);

            return false;
        }

        /// <summary>
        /// Adds background-position entries only for a non-repeating image on an item that is not a
        /// data visualizer.
        /// </summary>
        private static void PlaceBackgroundImage(StyleBuilder styleBuilder, IStyle style)
        {
            // skip if it's a data visualizer
            if (DataVisualizerRenderer.IsDataVisualizer(style))
            {
                return;
            }

            if (!string.Equals(style.BackgroundRepeat, "NoRepeat", StringComparison.OrdinalIgnoreCase))
            {
                // position does not apply if on=="repeat" or on=="repeat-x" or on=="repeat-y"
                return;
            }

            var imagePositionStyle = style as IBackgroundImagePositionStyle;
            var backgroundPosition = imagePositionStyle?.BackgroundImagePosition;

            // The positions come from extension methods on a possibly null position value.
            var backgroundPosX = backgroundPosition.BackgroundPositionX();
            var backgroundPosY = backgroundPosition.BackgroundPositionY();

            // Left-top is the CSS default, so no entries are written for it.
            if (backgroundPosX == "left" && backgroundPosY == "top")
            {
                // if the positioning values are default, no values should be written
                return;
            }

            styleBuilder.AddStyleEntry("background-position-x", backgroundPosX);
            styleBuilder.AddStyleEntry("background-position-y", backgroundPosY);
        }

        /// <summary>
        /// Maps repeat names case-insensitively, for example "RepeatX" to "repeat-x". Any unknown
        /// value becomes "no-repeat", and the argument must not be null.
        /// </summary>
        private static string RepeatType(string str)
        {
            switch (str.ToLower(CultureInfo.InvariantCulture))
            {
                case "repeatx":
                    return "repeat-x";
                case "repeaty":
                    return "repeat-y";
                case "repeat":
                    return "repeat";
                case "norepeat":
                default:
                    return "no-repeat";
            }
        }

        /// <summary>
        /// Set in the constructor to the memoized HtmlStyleHelper.GetBorders. Both BuildStyle and
        /// GetStyleForTableCell use it.
        /// </summary>
        public Func<IStyle, HtmlStyleHelper.HtmlBorders> GetBorders;

        /// <summary>
        /// Used by WriteStyles to split a stored declaration string back into separate entries.
        /// </summary>
        private static readonly char[] StyleSeparator = { ';' };
    }
}
