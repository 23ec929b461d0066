/*
 * Measures and draws a map legend: an optional caption with a separator line, then one row per
 * legend item holding a marker cell and a label cell, laid out by a panel chosen from the legend's
 * layout setting. Measure and Render both go through MeasureParts, which sizes the title first and
 * gives the row panel what is left after padding, retrying once with the title capped if the rows
 * do not fit. When text auto-fit is on, the panel is wrapped so it steps the font down one point
 * at a time; this works because every row cell holds the same LegendStyle instance, whose FontSize
 * the wrapper rewrites. Render then arranges the rows and paints shadow, backdrop, title, visible
 * rows, a three-dot indicator for anything left out, and the border last.
 */
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Converters = GrapeCity.ActiveReports.Rendering.Tools.Converters;
    sealed internal class MapLegendComponent : IMapMeasurableElement
    {
        /// <summary>
        /// Content areas smaller than this, measured as width times height in the units of the area
        /// passed to Render, are not arranged at all; e.g. 600 by 800 gives 480000, below 518400,
        /// so only the title and the more-indicator are drawn.
        /// </summary>
        private const int MinLayoutArea = 720 * 720;
        private readonly IMapLegend _legend;
        private readonly LegendTitle2 _title;
        private readonly Lazy<IMeasurableArrangeable> _layout;
        /// <summary>
        /// Derived from the legend font size in twips, so a 10pt font (200 twips) gives insets of
        /// 80, 160, 120 and 160 in the constructor's order.
        /// </summary>
        private readonly Lazy<EdgeInsets> _padding;
        private readonly Lazy<IItemCollection<LayoutItem>> _legendRows;
        /// <summary>
        /// One style instance shared by every legend row and by AutoFitLayout; changing its
        /// FontSize resizes all row text at once.
        /// </summary>
        private readonly LegendStyle _style;

        public MapLegendComponent(IMapLegend legend)
        {
            // A null legend is rejected here, before any lazy factory can capture it.
            legend = legend ?? throw new ArgumentNullException("legend");
            _legend = legend;
            _title = new LegendTitle2(legend);
            _padding = new Lazy<EdgeInsets>(() =>
            {
                var size = _legend.Style.FontSize.ToTwips();
                return new EdgeInsets(size * 0.4f, size * 0.8f, size * 0.6f, size * 0.8f);
            });
            // The layout and rows are built on first use rather than here, so a legend that is
            // never measured or rendered creates no rows.
            _layout = new Lazy<IMeasurableArrangeable>(() => CreateLayout(legend.LegendLayout));
            _legendRows = new Lazy<IItemCollection<LayoutItem>>(() => _legend.LegendItems.Select(a => CreateLegendItem(a)).ToItemCollection());
            _style = new LegendStyle(_legend.Style);
        }

        public IItemCollection<LayoutItem> LegendRows
        {
            get { return _legendRows.Value; }
        }

        private LegendTitle2 Title
        {
            get { return _title; }
        }

        private EdgeInsets Padding
        {
            get { return _padding.Value; }
        }

        private IMeasurableArrangeable Layout
        {
            get { return _layout.Value; }
        }

        private LegendStyle Style
        {
            get { return _style; }
        }

        /// <summary>
        /// Builds one row of a marker cell and a label cell. A null item size stays null; otherwise
        /// it is converted to twips and truncated to an int. Both cells get the shared Style
        /// instance, so font changes made by auto-fit reach them.
        /// </summary>
        private LayoutItem CreateLegendItem(IMapLegendItem item)
        {
            int? size = item.Size == null ? (int?)null : (int)item.Size.ToTwips();
            var itemStyle = Style;
            return new LayoutItem(new[] {
                new LayoutCell(new MarkerContent(item.MarkerStyle, size, item.Style, itemStyle) { MarkerImage = item.MarkerImage }),
                new LayoutCell(new LabelContent(WrapText(item.Label), itemStyle))
            });
        }

        /// <summary>
        /// Returns the input untouched when the threshold is zero or negative or the text is no
        /// longer than it. Otherwise it counts characters per line and breaks only after a
        /// whitespace character once the count has reached the threshold, so words are never split
        /// and a line can run past the limit. Example with threshold 5: "aaa bbbbbb cc" becomes
        /// "aaa bbbbbb " plus a newline plus "cc", since the first space comes at count 4 and the
        /// second at 11.
        /// </summary>
        private string WrapText(string input)
        {
            int wrap = _legend.TextWrapThreshold;
            if (wrap > 0 && input.Length > wrap)
            {
                // Custom intelligent wordwrapper. Breaks on whitespace and word boundaries,
                // but does not insert regular hyphens if they are not existing in the source string.
                var sb = new System.Text.StringBuilder(input.Length);
                int length = 0;
                foreach (var ch in input)
                {
                    // optimization to not put leading whitespaces on new lines
                    if (char.IsWhiteSpace(ch) && length == 0 && sb.Length > 0)
                        continue;

                    sb.Append(ch);
                    length++;

                    // A newline already in the source starts a fresh count, so whitespace right
                    // after it is also dropped as leading.
                    if (ch == '\n')
                        length = 0;

                    if (char.IsWhiteSpace(ch) && length >= wrap)
                    {
                        length = 0;
                        // AppendLine adds Environment.NewLine after the whitespace character,
                        // which stays at the end of the line.
                        sb.AppendLine();
                    }
                }
                return sb.ToString();
            }
            return input;
        }

        /// <summary>
        /// Maps each layout setting to its panel class; any value not listed falls back to
        /// RowLegendLayout. All panels share the same LegendRows collection, so reading it here
        /// also creates the rows.
        /// </summary>
        private IMeasurableArrangeable CreateLayout(MapLegendLayout layout)
        {
            IMeasurableArrangeable panel;
            switch (layout)
            {
                case MapLegendLayout.Row:
                    panel = new ColumnLegendLayout(_legend, LegendRows);
                    break;
                case MapLegendLayout.WideTable:
                    panel = new ColumnsLayout(_legend, LegendRows);
                    break;
                case MapLegendLayout.TallTable:
                    panel = new FlowLegendLayout(_legend, LegendRows);
                    break;
                case MapLegendLayout.AutoTable:
                    panel = new DockedLegendLayout(_legend, LegendRows);
                    break;
                default:
                    panel = new RowLegendLayout(_legend, LegendRows);
                    break;
            }

            // Auto-fit wraps the chosen panel rather than replacing it, and gets the shared style
            // so it can shrink the rows' font.
            if (_legend.AutoFitText)
                panel = new AutoFitLayout(_legend, panel, Style);

            return panel;
        }

        /// <summary>
        /// Runs at most two passes. The first lets the title use the full available height; if the
        /// row panel then reports it does not fit, the second caps the title at 30 percent of the
        /// height, e.g. 2160 of 7200, leaving more room for rows. The content is measured against
        /// what remains after the title height and the legend padding, and both outputs hold the
        /// last pass whether it fit or not.
        /// </summary>
        private void MeasureParts(ITextMetricsProvider textMetricsProvider, IDrawingCanvas canvasProvider, SizeF availableSize,
            out SizeF legendSize, out SizeF legendContentSize)
        {
            int iteration = 0;
            do
            {
                legendSize = _title.Measure(textMetricsProvider,
                    new SizeF(availableSize.Width, iteration == 0 ? availableSize.Height : availableSize.Height * 0.3f));

                bool fits;
                legendContentSize = Layout.Measure(textMetricsProvider, canvasProvider,
                    new SizeF(availableSize.Width - Padding.Width, availableSize.Height - legendSize.Height - Padding.Height),
                    out fits);
                if (fits)
                    break;
            } while (iteration++ == 0);
        }

        /// <summary>
        /// Returns an empty size when there are no rows, so no space is reserved. Width is the
        /// wider of the title and the padded content and height is title plus padded content, each
        /// clamped to the available size; e.g. a title 1000 wide and content 1500 wide with 320 of
        /// horizontal padding give 1820 unless the area is narrower.
        /// </summary>
        public SizeF Measure(ITextMetricsProvider textMetricsProvider, IDrawingCanvas canvasProvider,
            SizeF availableSize)
        {
            if (LegendRows.Count == 0)
                return SizeF.Empty;
            SizeF legendSize;
            SizeF legendContentSize;
            MeasureParts(textMetricsProvider, canvasProvider, availableSize, out legendSize, out legendContentSize);

            return new SizeF(
                Math.Min(Math.Max(legendSize.Width, legendContentSize.Width + Padding.Width), availableSize.Width),
                Math.Min(legendSize.Height + legendContentSize.Height + Padding.Height, availableSize.Height)
            );
        }

        /// <summary>
        /// Repeats the same measuring against the given area so the title height used for placement
        /// matches the space given to Arrange.
        /// </summary>
        public void Render(IMapRenderDevice renderDevice, RectangleF area)
        {
            if (LegendRows.Count == 0)
                return;

            var textMetricsProvider = renderDevice.TextMetricsProvider;
            var canvas = renderDevice.Canvas;

            float left = area.X;
            float top = area.Y;
            float width = area.Width;
            float height = area.Height;

            SizeF legendSize;
            SizeF legendContentSize;
            MeasureParts(textMetricsProvider, canvas, new SizeF(width, height), out legendSize, out legendContentSize);

            // The title band spans the whole area width at the top; rows are laid out in what
            // remains below it, inset by the legend padding.
            var legendRect = new RectangleF(left, top, width, legendSize.Height);

            top += legendSize.Height;
            height -= legendSize.Height;

            left += Padding.Left;
            top += Padding.Top;
            width -= Padding.Width;
            height -= Padding.Height;

            var isAreaTooSmall = (width * height) < MinLayoutArea;

            if (!isAreaTooSmall)
            {
                bool shouldStop;
                // Arranging decides which rows are hidden, so it must run before the row loop
                // below reads IsHidden. Its stop flag is not used.
                Layout.Arrange(textMetricsProvider, canvas, new RectangleF(left, top, width, height), out shouldStop);
            }

            // Draw order matters: shadow and backdrop first, then title and rows over them, and
            // the border last so nothing covers it.
            using (renderDevice.TrackInteractiveArea(_legend, GrapeCity.ActiveReports.Rendering.Components.Map.Map.ResolveElementAction(_legend).IsActionEmpty(), area))
            {
                canvas.RenderShadow(Style, area, _legend.ShadowIntensity);
                canvas.RenderBackdrop(Style, area);
                Title.Render(canvas, legendRect);
                bool shouldShowIndicator = false;
                if (!isAreaTooSmall)
                    foreach (var row in LegendRows)
                    {
                        if (!row.IsHidden)
                            row.Render(renderDevice);
                        // Any hidden row, or a skipped arrange, brings up the three-dot indicator.
                        shouldShowIndicator |= row.IsHidden;
                    }
                if (shouldShowIndicator || isAreaTooSmall)
                    RenderMoreIndicator(canvas, area);
                canvas.RenderBorder(Style, area);
            }
        }

        /// <summary>
        /// Renders three dots at the bottom of the legend to show that not all rows are visible
        /// </summary>
        void RenderMoreIndicator(IDrawingCanvas canvas, RectangleF area)
        {
            const int totalDots = 3;
            const float dotSize = 45f;
            const float spaceBetweenDots = 45 * 2f;
            using (var brush = canvas.CreateSolidBrush(Style.Color.ToColor()))
            {
                // Dots are centred horizontally: three 45-unit dots and two 90-unit gaps total
                // 315, so the first starts 157.5 left of centre and each next one 135 further
                // right. Vertically they are centred on a point half the legend's bottom padding
                // above the area's bottom edge.
                float dotX = area.X + area.Width / 2;
                float dotY = area.Y + area.Height - Padding.Bottom / 2;
                dotX -= (dotSize * totalDots + spaceBetweenDots * (totalDots - 1)) / 2;
                dotY -= dotSize / 2;
                int dotsLeft = totalDots;
                // Pre-decrementing from 3 runs the body exactly three times.
                while (--dotsLeft >= 0)
                {
                    canvas.FillRectangle(brush, new RectangleF(dotX, dotY, dotSize, dotSize));
                    dotX += spaceBetweenDots + dotSize;
                }
            }
        }

        /// <summary>
        /// Searches for a font size at which the wrapped panel fits, starting from the legend font
        /// size and going down one point per try. It writes each size into the shared LegendStyle
        /// that the row cells read, and leaves it at the last size tried.
        /// </summary>
        private class AutoFitLayout : IMeasurableArrangeable
        {
            static readonly Length Step = new Length("1pt");
            private readonly IMapLegend _legend;
            private readonly IMeasurableArrangeable _inner;
            private readonly LegendStyle _style;

            public AutoFitLayout(IMapLegend legend, IMeasurableArrangeable panel, LegendStyle newStyle)
            {
                _legend = legend;
                _inner = panel;
                _style = newStyle;
            }

            public SizeF Measure(ITextMetricsProvider textMetricsProvider, IDrawingCanvas canvasProvider,
                SizeF availableSize, out bool fits)
            {
                var style = _style;
                // Resets the shared style to the legend's own size first, so each call restarts
                // the search instead of continuing from an earlier shrink.
                var presize = style.FontSize = _legend.Style.FontSize;

                SizeF size;
                while (true)
                {
                    style.FontSize = presize;
                    size = _inner.Measure(textMetricsProvider, canvasProvider, availableSize, out fits);
                    // Decremented before the checks, so on a fit the style still holds the size
                    // that fit. The loop also stops once the next size would fall under
                    // MinFontSize, and the last result is returned with fits still false.
                    presize = presize - Step;
                    if (fits)
                        break;
                    if (!_legend.AutoFitText || presize < _legend.MinFontSize)
                        break;
                }
                return size;
            }

            public void Arrange(ITextMetricsProvider textMetricsProvider, IDrawingCanvas canvasProvider, RectangleF area,
                out bool fits)
            {
                var style = _style;
                var presize = style.FontSize = _legend.Style.FontSize;

                // Same search as Measure but arranging; the do-while tries the starting size once
                // even when it is already below MinFontSize.
                do
                {
                    style.FontSize = presize;
                    _inner.Arrange(textMetricsProvider, canvasProvider, area, out fits);
                    presize = presize - Step;
                    if (fits || !_legend.AutoFitText)
                        break;
                } while (presize >= _legend.MinFontSize);
            }
        }

        /// <summary>
        /// Wraps a report style and passes its members through except FontSize, which is a settable
        /// copy taken at construction and lowered by AutoFitLayout. Extended members fall back to
        /// defaults or to parsing the raw strings when the wrapped style is not IStyleExtended.
        /// </summary>
        private class LegendStyle : IStyleExtended, IUprightTextStyle
        {
            private readonly IStyle _style;
            private Length _fontSize;

            public LegendStyle(IStyle style)
            {
                if(style == null)
                    throw new ArgumentNullException("style");

                _style = style;
                FontSize = style.FontSize;
            }

            #region IStyle members
            public Length FontSize
            {
                get { return _fontSize; }
                set { _fontSize = value; }
            }
            #endregion

            public bool IsStatic
            {
                get
                {
                    var extended = _style as IStyleExtended;
                    return extended != null && extended.IsStatic;
                }
            }

            StringFormatEx IStyleExtended.GetStringFormat(float zoom)
            {
                var extended = _style as IStyleExtended;
                return extended == null ? null : extended.GetStringFormat(zoom);
            }

            public FontInfo FontInfo
            {
                get
                {
                    var extended = _style as IStyleExtended;
                    // The wrapped style's own FontInfo is reused only while the size is unchanged;
                    // after a shrink a new FontInfo is built at the current size in points from
                    // the wrapped family, style, weight and decoration.
                    return extended != null && FontSize == _style.FontSize ? extended.FontInfo : new FontInfo(FontFamily, FontSize.ToPoints(), FontStyle, FontWeight, TextDecoration);
                }
            }

            #region IStyleExtended members - Borders
            public BorderDrawingStyle DefaultBorderStyleValue
            {
                get
                {
                    var extended = _style as IStyleExtended;
                    // Without extended style info the default is parsed from the top border
                    // string.
                    return extended == null ? StyleParser.ParseBorderStyle(_style.TopBorderStyle) : extended.DefaultBorderStyleValue;
                }
            }

            public BorderDrawingStyle? LeftBorderStyleValue
            {
                get
                {
                    var extended = _style as IStyleExtended;
                    return extended == null ? StyleParser.ParseBorderStyle(_style.LeftBorderStyle) : extended.LeftBorderStyleValue;
                }
            }

            public BorderDrawingStyle? TopBorderStyleValue
            {
                get
                {
                    var extended = _style as IStyleExtended;
                    return extended == null ? StyleParser.ParseBorderStyle(_style.TopBorderStyle) : extended.TopBorderStyleValue;
                }
            }

            public BorderDrawingStyle? RightBorderStyleValue
            {
                get
                {
                    var extended = _style as IStyleExtended;
                    return extended == null ? StyleParser.ParseBorderStyle(_style.RightBorderStyle) : extended.RightBorderStyleValue;
                }
            }

            public BorderDrawingStyle? BottomBorderStyleValue
            {
                get
                {
                    var extended = _style as IStyleExtended;
                    return extended == null ? StyleParser.ParseBorderStyle(_style.BottomBorderStyle) : extended.BottomBorderStyleValue;
                }
            }
            #endregion

            #region IStyleExtended members - property accessors
            public bool NeedsFormatting
            {
                get
                {
                    var extended = _style as IStyleExtended;
                    return extended != null && extended.NeedsFormatting;
                }
            }
            public System.Globalization.CultureInfo Culture
            {
                get
                {
                    var extended = _style as IStyleExtended;
                    // Falls back to the current thread culture when no extended style is
                    // available.
                    return extended == null ? System.Globalization.CultureInfo.CurrentCulture : extended.Culture;
                }
            }

            #endregion

            #region IStyle members
            public Length DefaultBorderWidth => _style.DefaultBorderWidth;
            public Length LeftBorderWidth => _style.LeftBorderWidth;
            public Length TopBorderWidth => _style.TopBorderWidth;
            public Length RightBorderWidth => _style.RightBorderWidth;
            public Length BottomBorderWidth => _style.BottomBorderWidth;
            public string DefaultBorderStyle => _style.DefaultBorderStyle;
            public string LeftBorderStyle => _style.LeftBorderStyle;
            public string TopBorderStyle => _style.TopBorderStyle;
            public string RightBorderStyle => _style.RightBorderStyle;
            public string BottomBorderStyle => _style.BottomBorderStyle;
            public string BackgroundColor => _style.BackgroundColor;
            public string DefaultBorderColor => _style.DefaultBorderColor;
            public string LeftBorderColor => _style.LeftBorderColor;
            public string TopBorderColor => _style.TopBorderColor;
            public string RightBorderColor => _style.RightBorderColor;
            public string BottomBorderColor => _style.BottomBorderColor;
            public object BackgroundImageValue => _style.BackgroundImageValue;
            public ImageSource BackgroundImageSource => _style.BackgroundImageSource;
            public string BackgroundImageMimeType => _style.BackgroundImageMimeType;
            public string BackgroundRepeat => _style.BackgroundRepeat;
            public System.IO.Stream BackgroundImage => _style.BackgroundImage;
            public Length PaddingLeft => _style.PaddingLeft;
            public Length PaddingTop => _style.PaddingTop;
            public Length PaddingRight => _style.PaddingRight;
            public Length PaddingBottom => _style.PaddingBottom;
            public string WritingMode => _style.WritingMode;

            /// <summary>
            /// Always reports "None", whatever the wrapped style holds.
            /// </summary>
            public string UprightInVerticalText { get { return "None"; } }

            public string FontFamily => _style.FontFamily;
            public string FontStyle => _style.FontStyle;
            public string TextDecoration => _style.TextDecoration;
            public string FontWeight => _style.FontWeight;
            public string Direction => _style.Direction;
            public string WrapMode => _style.WrapMode;
            public string Color => _style.Color;
            public string TextAlign => _style.TextAlign;
            public string TextJustify => _style.TextJustify;
            public string VerticalAlign => _style.VerticalAlign;
            public string Format => _style.Format;
            public Length LineHeight => _style.LineHeight;
            public string Language => _style.Language;
            public string BackgroundGradientType => _style.BackgroundGradientType;
            public string BackgroundGradientEndColor => _style.BackgroundGradientEndColor;
            public string Calendar => _style.Calendar;
            public string NumeralLanguage => _style.NumeralLanguage;
            public int NumeralVariant => _style.NumeralVariant;
            public Length LineSpacing => _style.LineSpacing;
            public Length CharacterSpacing => _style.CharacterSpacing;
            public Length ShadowOffset => _style.ShadowOffset;
            public bool ShrinkToFit => _style.ShrinkToFit;
            public int MinCondenseRate => _style.MinCondenseRate;
            public float Angle => _style.Angle;
            public int HeadingLevel => _style.HeadingLevel;
            public int MaxLevel => _style.MaxLevel;
            public string LeadingChar => _style.LeadingChar;
            public string LabelExpression => _style.LabelExpression;
            public bool DisplayPageNumber => _style.DisplayPageNumber;
            public Length TextIndent => _style.TextIndent;
            #endregion
        }

        /// <summary>
        /// Measures and draws the legend caption with its separator line below it; a null or empty
        /// caption takes no space and draws nothing.
        /// </summary>
        private sealed class LegendTitle2
        {
            private readonly IMapLegend _legend;
            private const int ThinLine = 15;
            private const int ThickLine = 30;
            private readonly Lazy<EdgeInsets> _padding;

            public LegendTitle2(IMapLegend legend)
            {
                _legend = legend;
                _padding = new Lazy<EdgeInsets>(CreatePadding);
            }

            private bool IsEmpty
            {
                get { return string.IsNullOrEmpty(_legend.Caption); }
            }

            private EdgeInsets Padding
            {
                get { return _padding.Value; }
            }

            /// <summary>
            /// Separator thickness reserved under the caption: 15 for the thin lines, 30 for the
            /// thick ones, 45 for the double line and 0 for any other setting.
            /// </summary>
            private float SeparatorSize
            {
                get
                {
                    switch (_legend.TitleSeparator)
                    {
                        case MapLegendTitleSeparator.Line:
                        case MapLegendTitleSeparator.DashLine:
                        case MapLegendTitleSeparator.DotLine:
                        case MapLegendTitleSeparator.GradientLine:
                            return ThinLine;

                        case MapLegendTitleSeparator.ThickLine:
                        case MapLegendTitleSeparator.ThickGradientLine:
                            return ThickLine;

                        case MapLegendTitleSeparator.DoubleLine:
                            return ThickLine + ThinLine;

                        default:
                            return 0;
                    }
                }
            }

            /// <summary>
            /// The caption is measured in the space left after padding; the separator thickness is
            /// added to the height, and both sides are clamped to the available size.
            /// </summary>
            public SizeF Measure(ITextMetricsProvider textMetricsProvider, SizeF availableSize)
            {
                if (IsEmpty)
                    return SizeF.Empty;

                var width = availableSize.Width - Padding.Width;
                var height = availableSize.Height - Padding.Height;

                var titleSize = StyleTextExtensions.MeasureString(_legend.TitleStyle, textMetricsProvider, _legend.Caption, width, height);
                return new SizeF(
                    Math.Min(titleSize.Width + Padding.Width, availableSize.Width),
                    Math.Min(titleSize.Height + Padding.Height + SeparatorSize, availableSize.Height)
                );
            }

            public void Render(IDrawingCanvas canvas, RectangleF area)
            {
                if (IsEmpty)
                    return;

                canvas.RenderBackdrop(_legend.TitleStyle, area);

                // The caption area excludes the padding and the separator strip, which goes along
                // the bottom of the given area.
                RenderCaption(canvas, new RectangleF(
                    area.X + Padding.Left,
                    area.Y + Padding.Top,
                    area.Width - Padding.Width,
                    area.Height - Padding.Height - SeparatorSize));

                RenderSeparator(canvas, new RectangleF(
                    area.X,
                    area.Y + area.Height - SeparatorSize,
                    area.Width,
                    SeparatorSize));
            }

            private void RenderCaption(IDrawingCanvas canvas, RectangleF reservedArea)
            {
                using (var brush = canvas.CreateSolidBrush(_legend.TitleStyle.Color.ToColor()))
                {
                    // Text is vertically centred; horizontal alignment and wrapping come from the
                    // title style.
                    var strFormat = new StringFormatEx
                    {
                        Alignment = GetAlignment(_legend.TitleStyle.TextAlign),
                        LineAlignment = StringLineAlignmentEx.Center,
                        WrapMode = Converters.WrapModeFromString(_legend.TitleStyle.WrapMode)
                    };
                    var fontInfo = StyleTextExtensions.CreateFontInfo(_legend.TitleStyle);
                    canvas.DrawString(_legend.Caption, fontInfo, brush, reservedArea, strFormat);
                }
            }

            /// <summary>
            /// Case-insensitive; null, empty or anything other than left or right centres the text.
            /// </summary>
            private static StringAlignmentEx GetAlignment(string textAlign)
            {
                switch ((textAlign ?? "").ToLowerInvariant())
                {
                    case "left":
                        return StringAlignmentEx.Near;
                    case "right":
                        return StringAlignmentEx.Far;
                    default:
                        return StringAlignmentEx.Center;
                }
            }

            private void RenderSeparator(IDrawingCanvas canvas, RectangleF reservedArea)
            {
                // y1 and y2 hold the strip's left and right edges and y its top, so each line runs
                // horizontally across the full strip width.
                var y1 = reservedArea.X;
                var y2 = reservedArea.X + reservedArea.Width;
                var y = reservedArea.Y;
                var color = _legend.TitleSeparatorColor.ToColor();
                var size = SeparatorSize;
                switch (_legend.TitleSeparator)
                {
                    case MapLegendTitleSeparator.Line:
                    case MapLegendTitleSeparator.ThickLine:
                    case MapLegendTitleSeparator.DashLine:
                    case MapLegendTitleSeparator.DotLine:
                        using (var pen = canvas.CreatePen(color, size))
                        {
                            if (_legend.TitleSeparator == MapLegendTitleSeparator.DashLine)
                                pen.DashStyle = PenStyleEx.Dash;
                            if (_legend.TitleSeparator == MapLegendTitleSeparator.DotLine)
                                pen.DashStyle = PenStyleEx.Dot;
                            canvas.DrawLine(pen, new PointF(y1, y), new PointF(y2, y));
                        }
                        break;

                    case MapLegendTitleSeparator.DoubleLine:
                        // The double line is drawn with two thin pens, 15 above and 15 below the
                        // strip's top edge.
                        using (var pen = canvas.CreatePen(color, ThinLine))
                        {
                            canvas.DrawLine(pen, new PointF(y1, y - ThinLine), new PointF(y2, y - ThinLine));
                            canvas.DrawLine(pen, new PointF(y1, y + ThinLine), new PointF(y2, y + ThinLine));
                        }
                        break;

                    case MapLegendTitleSeparator.GradientLine:
                    case MapLegendTitleSeparator.ThickGradientLine:
                        var backgroundColor = _legend.TitleStyle.BackgroundColor.ToColor();
                        // Factors 0, 1, 0 at positions 0, 0.5, 1 make the gradient the title
                        // background colour at both ends and the separator colour in the middle.
                        var blend = new BlendEx();
                        blend.Factors = new[] { 0f, 1f, 0f };
                        blend.Positions = new[] { 0f, 0.5f, 1f };
                        using (var brush = canvas.CreateLinearGradientBrush(new PointF(y1, y), new PointF(y2, y), backgroundColor, color, blend))
                            canvas.FillRectangle(brush, new RectangleF(y1, y, y2 - y1, size));
                        break;
                }
            }

            /// <summary>
            /// Uses the title font size in twips: a 12pt title (240 twips) passes 60 and 240 to the
            /// two-value EdgeInsets constructor.
            /// </summary>
            private EdgeInsets CreatePadding()
            {
                var size = _legend.TitleStyle.FontSize.ToTwips();
                return new EdgeInsets(size / 4, size);
            }
        }
    }
}
