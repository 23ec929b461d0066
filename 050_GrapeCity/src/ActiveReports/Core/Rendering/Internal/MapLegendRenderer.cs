/*
 * Lays out and draws a map legend: an optional caption box with a separator line, above a set of
 * rows that each pair a marker with a wrapped label. Rows are built lazily from the legend items
 * and handed to a layout chosen by the legend's layout setting. That layout is optionally wrapped
 * in a loop that shrinks the font 1pt at a time until the rows fit. Measure and Render both run
 * the same two-pass fitting step, so Render recomputes the title height itself instead of relying
 * on an earlier Measure call. One LegendDrawingStyle instance is shared by every row, and that is
 * how font shrinking reaches all labels at once.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
    using GrapeCity.ActiveReports.Drawing;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rendering.Components.Map;
    using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
    using GrapeCity.ActiveReports.Rendering.Tools;
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Length = GrapeCity.ActiveReports.PageReportModel.Length;

    internal sealed class MapLegendRenderer : IMapComponent
    {
        /// <summary>
        /// Area threshold, in the same units as the render bounds, for the padded row rectangle.
        /// Below it, Render neither arranges nor draws rows and shows the shaded tiles instead.
        /// </summary>
        private const int MinLayoutArea = 518400;

        private readonly IMapLegend _legend;
        private readonly TitleRenderer _titleBox;
        /// <summary>
        /// Inner padding around the rows, derived from the legend font size when first used.
        /// </summary>
        private readonly Lazy<MapPadding> _padding;
        private readonly Lazy<IFitMeasurable> _legendLayout;
        private readonly Lazy<IItemCollection<LegendRow>> _legendRows;
        private readonly LegendDrawingStyle _drawingStyle;

        public MapLegendRenderer(IMapLegend legend)
        {
            if (legend == null)
            {
                throw new ArgumentNullException(nameof(legend));
            }

            _legend = legend;
            _titleBox = new TitleRenderer(_legend);
            // Example: a 10pt legend font is 200 twips, giving 80, 160, 120 and 160 in
            // MapPadding's argument order. It reads _legend.Style rather than the shared drawing
            // style, so it is fixed from the configured size and does not shrink with auto-fit.
            _padding = new Lazy<MapPadding>(() =>
            {
                var baseSize = _legend.Style.FontSize.ToTwips();
                return new MapPadding(baseSize * 0.4f, baseSize * 0.8f, baseSize * 0.6f, baseSize * 0.8f);
            });
            // First access builds the layout, which in turn forces LegendRows to be created,
            // because every layout is given that collection.
            _legendLayout = new Lazy<IFitMeasurable>(() => CreateLegendLayout(_legend.LegendLayout));
            // Rows are created once per renderer and reused by every Measure and Render call, so
            // layout state set on them during Arrange survives into Render.
            _legendRows = new Lazy<IItemCollection<LegendRow>>(
                () => _legend.LegendItems
                    .Select(CreateRowItem)
                    .ToItemCollection());
            _drawingStyle = new LegendDrawingStyle(_legend.Style);
        }

        public IItemCollection<LegendRow> LegendRows
        {
            get => _legendRows.Value;
        }

        #region composition content

        /// <summary>
        /// Builds one row as a padded marker cell followed by a padded label cell, both drawn with
        /// the renderer-wide drawing style.
        /// </summary>
        private LegendRow CreateRowItem(IMapLegendItem legendItem)
        {
            // A missing item size stays null so the marker can use its own default; otherwise the
            // twips value is truncated to an int.
            var size = (legendItem.Size == null)
                ? (int?)null
                : (int)legendItem.Size.ToTwips();

            // The same instance goes to every row and to AutoFitLayout, so changing its FontSize
            // resizes all labels together.
            LegendDrawingStyle drawingStyle = _drawingStyle;
            return new LegendRow(
                new PaddedCell(new LegendMarkerItem(legendItem.MarkerStyle, size, legendItem.Style, drawingStyle)
                {
                    MarkerImage = legendItem.MarkerImage
                }),
                new PaddedCell(new LegendLabel(WrapLabelText(legendItem.Label), drawingStyle)));
        }

        /// <summary>
        /// Inserts line breaks only after whitespace, once at least wrapThreshold characters have
        /// accumulated on the current line, so words are never split. Example with threshold 5 and
        /// "ab cdefg hi": the space after "ab" is at count 3 and does not break, the space after
        /// "cdefg" is at count 9 and adds a newline, and "hi" starts the next line.
        /// </summary>
        private string WrapLabelText(string label)
        {
            var wrapThreshold = _legend.TextWrapThreshold;
            // A threshold of zero or less turns wrapping off. The label is returned as is, and its
            // Length is not read in that case.
            if (wrapThreshold <= 0 || label.Length <= wrapThreshold)
            {
                return label;
            }

            var builder = new StringBuilder(label.Length);
            int charCounter = 0;
            foreach (var ch in label)
            {
                // Drops whitespace at the start of a wrapped or explicitly broken line, but keeps
                // leading whitespace at the very start of the label, where the builder is still
                // empty.
                if (char.IsWhiteSpace(ch) && charCounter == 0 && builder.Length > 0)
                {
                    continue;
                }

                _ = builder.Append(ch);
                ++charCounter;

                // An explicit newline in the label starts a fresh line count. Because the count is
                // then 0, the break check below cannot fire on it.
                if (ch == '\n')
                {
                    charCounter = 0;
                }

                // The whitespace character is appended before the break, so each wrapped line
                // keeps its trailing space.
                if (char.IsWhiteSpace(ch) && charCounter >= wrapThreshold)
                {
                    charCounter = 0;
                    _ = builder.AppendLine();
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Maps the configured layout setting to a concrete layout class. Any value not listed,
        /// including unknown ones, falls back to StackedLegendLayout.
        /// </summary>
        private IFitMeasurable CreateLegendLayout(MapLegendLayout layout)
        {
            IFitMeasurable legendLayout;
            switch (layout)
            {
                case MapLegendLayout.Row:
                    legendLayout = new ColumnLegendLayout(_legend, LegendRows);
                    break;

                case MapLegendLayout.WideTable:
                    legendLayout = new MapLegendColumnLayout(_legend, LegendRows);
                    break;

                case MapLegendLayout.TallTable:
                    legendLayout = new MultiColumnLegendLayout(_legend, LegendRows);
                    break;

                case MapLegendLayout.AutoTable:
                    legendLayout = new LegendLayout2(_legend, LegendRows);
                    break;

                default:
                    legendLayout = new StackedLegendLayout(_legend, LegendRows);
                    break;
            }

            // With auto-fit on, the chosen layout is wrapped so measuring and arranging retry with
            // smaller fonts.
            if (_legend.AutoFitText)
            {
                return new AutoFitLayout(_legend, legendLayout, _drawingStyle);
            }

            return legendLayout;
        }

        /// <summary>
        /// Decorator that repeatedly calls the inner layout while lowering the shared drawing
        /// style's FontSize in Step increments, stopping at the first size that fits or when the
        /// next size would drop below MinFontSize.
        /// </summary>
        private sealed class AutoFitLayout : IFitMeasurable
        {
            private static readonly Length Step = new Length("1pt");

            private readonly IMapLegend _legend;
            private readonly IFitMeasurable _innerLayout;
            private readonly LegendDrawingStyle _drawingStyle;

            public AutoFitLayout(IMapLegend legend, IFitMeasurable layout, LegendDrawingStyle drawingStyle)
            {
                _legend = legend;
                _innerLayout = layout;
                _drawingStyle = drawingStyle;
            }

            public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints, out bool isFit)
            {
                var drawingStyle = _drawingStyle;
                // Each call restarts from the configured font size, so an earlier shrink left in
                // the shared style does not carry over.
                Length fontSize = drawingStyle.FontSize = _legend.Style.FontSize;
                SizeF size;
                // Example: 10pt with MinFontSize 8pt tries 10, 9 and 8. After the 8pt attempt the
                // candidate becomes 7pt, the loop condition fails, and the 8pt result is returned
                // even if it still does not fit.
                do
                {
                    drawingStyle.FontSize = fontSize;
                    size = _innerLayout.Measure(tm, canvas, constraints, out isFit);
                    // Decrementing before the fit test means the loop condition always checks the
                    // next candidate, not the one just measured.
                    fontSize -= Step;
                    if (isFit)
                    {
                        break;
                    }

                    // AutoFitText is read on each pass, so a legend reporting false ends the
                    // search after one attempt.
                    if (!_legend.AutoFitText)
                    {
                        break;
                    }
                }
                while (fontSize >= _legend.MinFontSize);

                // The shared style keeps the last tried font size, which is what rows use until
                // Arrange resets it.
                return size;
            }

            /// <summary>
            /// Repeats the same shrinking search against the final bounds, because Render calls
            /// Arrange independently of Measure and the search restarts from the configured size.
            /// </summary>
            public void Arrange(ITextMetricsProvider tm, IDrawingCanvas canvas, RectangleF bounds, out bool isFit)
            {
                var drawingStyle = _drawingStyle;
                Length fontSize = drawingStyle.FontSize = _legend.Style.FontSize;
                do
                {
                    drawingStyle.FontSize = fontSize;
                    _innerLayout.Arrange(tm, canvas, bounds, out isFit);
                    fontSize -= Step;
                    if (isFit)
                    {
                        break;
                    }

                    if (!_legend.AutoFitText)
                    {
                        break;
                    }
                }
                while (fontSize >= _legend.MinFontSize);
            }
        }

        /// <summary>
        /// Measures the title and the rows in up to two passes. The first pass lets the title use
        /// the full height. If the rows then do not fit, the second pass caps the title at 30% of
        /// the height, for example 900 out of 3000, and gives the rows what remains.
        /// </summary>
        private void Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints, out SizeF titleSize, out SizeF rowsSize)
        {
            // The loop test "iterationCount++ == 0" is true only on its first evaluation, so the
            // body runs at most twice.
            var iterationCount = 0;
            do
            {
                titleSize = _titleBox.Measure(tm, new SizeF(constraints.Width, iterationCount == 0 ? constraints.Height : constraints.Height * 0.3f));
                // Rows get the constraints minus the title height and the row padding, so the
                // results are in the unpadded row area.
                rowsSize = _legendLayout.Value.Measure(tm, canvas, new SizeF(constraints.Width - _padding.Value.Width, constraints.Height - titleSize.Height - _padding.Value.Height), out bool isFit);
                if (isFit)
                {
                    break;
                }
            }
            while (iterationCount++ == 0);
        }

        #endregion

        #region IMapComponent implementation

        /// <summary>
        /// Reports the size the legend wants within constraints. It is the wider of the title and
        /// the padded rows, by the title plus padded rows in height, with each side capped at the
        /// constraint.
        /// </summary>
        public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints)
        {
            // A legend without items takes no space at all, even if it has a caption.
            if (LegendRows.Count == 0)
            {
                return SizeF.Empty;
            }

            Measure(tm, canvas, constraints, out SizeF titleSize, out SizeF rowsSize);
            return new SizeF(
                Math.Min(Math.Max(titleSize.Width, rowsSize.Width + _padding.Value.Width), constraints.Width),
                Math.Min(titleSize.Height + rowsSize.Height + _padding.Value.Height, constraints.Height));
        }

        /// <summary>
        /// Draws the legend into bounds. Layout is recomputed here from the actual bounds, then the
        /// frame, title, rows, optional shading and border are painted in that order, so later
        /// items draw over earlier ones.
        /// </summary>
        public void Render(IMapRenderDevice device, RectangleF bounds)
        {
            if (LegendRows.Count == 0)
            {
                return;
            }

            var textMetricsProvider = device.TextMetricsProvider;
            var canvas = device.Canvas;
            float x = bounds.X, y = bounds.Y, width = bounds.Width, height = bounds.Height;

            // Measuring again here fixes the title height for these exact bounds and leaves the
            // shared drawing style at the size chosen for them.
            Measure(textMetricsProvider, canvas, new SizeF(width, height), out SizeF titleSize, out SizeF rowsSize);

            // The title box spans the full legend width at the top. Row padding applies only to
            // the area below it.
            RectangleF titleBoxBounds = new RectangleF(x, y, width, titleSize.Height);

            y += titleSize.Height;
            height -= titleSize.Height;

            x += _padding.Value.Left;
            y += _padding.Value.Top;
            width -= _padding.Value.Width;
            height -= _padding.Value.Height;

            // For very small row areas, arranging is skipped entirely, and the shaded tiles signal
            // that content was left out.
            bool skipRows = width * height < MinLayoutArea;
            bool legendBoundsNarrowed;
            if (!skipRows)
            {
                // Arrange must run before the rows are drawn below, using the same padded
                // rectangle that was measured.
                _legendLayout.Value.Arrange(textMetricsProvider, canvas, new RectangleF(x, y, width, height), out legendBoundsNarrowed);
            }

            // The whole legend bounds are registered as one interactive area. The flag passed in
            // tells whether the legend's resolved action is empty.
            using (device.TrackInteractiveArea(_legend, _legend.ResolveElementAction().IsActionEmpty(), bounds))
            {
                // Shadow and backdrop go first so the title, rows and border paint on top of them.
                canvas.RenderShadow(_drawingStyle, bounds, _legend.ShadowIntensity);

                canvas.RenderBackdrop(_drawingStyle, bounds);

                _titleBox.Render(canvas, titleBoxBounds);

                bool needShadeTiles = false;
                if (!skipRows)
                {
                    // Rows the layout marked hidden are not drawn, but any one of them turns on
                    // the shading indicator.
                    foreach (var row in LegendRows)
                    {
                        if (!row.IsHidden)
                        {
                            row.Render(device);
                        }

                        needShadeTiles |= row.IsHidden;
                    }
                }

                // The result is the same as || here, since both operands are plain bools with no
                // side effects.
                if (needShadeTiles | skipRows)
                {
                    ShadeIncompleteTiles(canvas, bounds);
                }

                canvas.RenderBorder(_drawingStyle, bounds);
            }
        }

        /// <summary>
        /// Draws three 45-unit squares in the legend's text color, centred horizontally and
        /// vertically centred in the bottom padding band. The starting x is centre minus 157.5, and
        /// each step of 135 leaves a 90 gap, so the squares cover centre -157.5 to +157.5, which is
        /// 3×45 + 2×90 = 315 wide.
        /// </summary>
        private void ShadeIncompleteTiles(IDrawingCanvas canvas, RectangleF bounds)
        {
            using (var brush = canvas.CreateSolidBrush(_drawingStyle.Color.ToColor()))
            {
                float x = bounds.X + bounds.Width / 2;
                float y = bounds.Y + bounds.Height - _padding.Value.Bottom / 2;
                x -= 157.5f;
                y -= 22.5f;

                // Pre-decrementing from 3 runs the body for i = 2, 1 and 0, so exactly three
                // squares are drawn.
                int i = 3;
                while (--i >= 0)
                {
                    canvas.FillRectangle(brush, new RectangleF(x, y, 45f, 45f));
                    x += 135f;
                }
            }
        }

        #endregion
        #region Nested type: TitleRenderer

        /// <summary>
        /// Measures and draws the caption box. A null or empty caption makes it take no space and
        /// draw nothing.
        /// </summary>
        private sealed class TitleRenderer
        {
            private readonly IMapLegend _legend;
            private const int ThinLine = 15;
            private const int ThickLine = 30;
            private readonly Lazy<MapPadding> _padding;

            public TitleRenderer(IMapLegend legend)
            {
                _legend = legend;
                _padding = new Lazy<MapPadding>(CreatePadding);
            }

            private bool IsEmpty
            {
                get => string.IsNullOrEmpty(_legend.Caption);
            }

            private MapPadding Padding
            {
                get => _padding.Value;
            }

            /// <summary>
            /// Height reserved under the caption for the separator: 15 for thin lines, 30 for thick
            /// ones, 45 for the double line and 0 for any other value, including none.
            /// </summary>
            private float TitleSeparatorWidth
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
                            return ThinLine * 3;
                    }

                    return 0;
                }
            }

            /// <summary>
            /// Text is measured inside the constraints minus padding. The result adds back the
            /// padding and, in height only, the separator, with both sides capped by the
            /// constraints.
            /// </summary>
            public SizeF Measure(ITextMetricsProvider tm, SizeF constraints)
            {
                if (IsEmpty)
                {
                    return SizeF.Empty;
                }

                float textMaxWidth = constraints.Width - Padding.Width;
                float textMaxHeight = constraints.Height - Padding.Height;
                SizeF textMeasure = TextMeasurementExtensions.MeasureString(_legend.TitleStyle, tm, _legend.Caption, textMaxWidth, textMaxHeight);
                return new SizeF(
                    Math.Min(textMeasure.Width + Padding.Width, constraints.Width),
                    Math.Min(textMeasure.Height + Padding.Height + TitleSeparatorWidth, constraints.Height));
            }

            /// <summary>
            /// Draws the title backdrop over the full bounds, then the caption in the padded area
            /// above the separator, then the separator in the bottom strip of the bounds.
            /// </summary>
            public void Render(IDrawingCanvas canvas, RectangleF bounds)
            {
                if (IsEmpty)
                {
                    return;
                }

                canvas.RenderBackdrop(_legend.TitleStyle, bounds);
                RenderText(canvas, new RectangleF(
                    bounds.X + Padding.Left,
                    bounds.Y + Padding.Top,
                    bounds.Width - Padding.Width,
                    bounds.Height - Padding.Height - TitleSeparatorWidth));

                // The separator strip is the bottom TitleSeparatorWidth of the title bounds, so it
                // sits directly above the rows area.
                RenderTitleSeparator(canvas, new RectangleF(bounds.X, bounds.Y + bounds.Height - TitleSeparatorWidth, bounds.Width, TitleSeparatorWidth));
            }

            private void RenderText(IDrawingCanvas canvas, RectangleF bounds)
            {
                using (var textBrush = canvas.CreateSolidBrush(_legend.TitleStyle.Color.ToColor()))
                {
                    var format = new StringFormatEx
                    {
                        Alignment = HorizontalAlignmentFromString(_legend.TitleStyle.TextAlign),
                        LineAlignment = StringLineAlignmentEx.Center,
                        WrapMode = Converters.WrapModeFromString(_legend.TitleStyle.WrapMode)
                    };
                    var font = TextMeasurementExtensions.CreateFontInfo(_legend.TitleStyle);
                    canvas.DrawString(_legend.Caption, font, textBrush, bounds, format);
                }
            }

            /// <summary>
            /// Case-insensitive. Null, "Center" and any value other than "left" or "right" centre
            /// the caption.
            /// </summary>
            private static StringAlignmentEx HorizontalAlignmentFromString(string align)
            {
                switch ((align ?? "").ToLowerInvariant())
                {
                    case "left":
                        return StringAlignmentEx.Near;
                    case "right":
                        return StringAlignmentEx.Far;
                    default:
                        return StringAlignmentEx.Center;
                }
            }

            /// <summary>
            /// Draws the separator starting at the top edge of the strip it is given. Solid, thick,
            /// dashed and dotted lines share one pen whose width is the reserved height; only the
            /// dash style differs.
            /// </summary>
            private void RenderTitleSeparator(IDrawingCanvas canvas, RectangleF bounds)
            {
                var left = bounds.X;
                var right = bounds.X + bounds.Width;
                var top = bounds.Y;
                Color penColor = _legend.TitleSeparatorColor.ToColor();
                float penWidth = TitleSeparatorWidth;
                switch (_legend.TitleSeparator)
                {
                    case MapLegendTitleSeparator.Line:
                    case MapLegendTitleSeparator.ThickLine:
                    case MapLegendTitleSeparator.DashLine:
                    case MapLegendTitleSeparator.DotLine:
                        using (var pen = canvas.CreatePen(penColor, penWidth))
                        {
                            if (_legend.TitleSeparator == MapLegendTitleSeparator.DashLine)
                            {
                                pen.DashStyle = PenStyleEx.Dash;
                            }

                            if (_legend.TitleSeparator == MapLegendTitleSeparator.DotLine)
                            {
                                pen.DashStyle = PenStyleEx.Dot;
                            }

                            canvas.DrawLine(pen, new PointF(left, top), new PointF(right, top));
                        }

                        break;
                    // Two 15-wide lines are drawn 15 above and 15 below the strip's top edge, 30
                    // apart centre to centre.
                    case MapLegendTitleSeparator.DoubleLine:
                        using (var pen = canvas.CreatePen(penColor, ThinLine))
                        {
                            canvas.DrawLine(pen, new PointF(left, top - ThinLine), new PointF(right, top - ThinLine));
                            canvas.DrawLine(pen, new PointF(left, top + ThinLine), new PointF(right, top + ThinLine));
                        }

                        break;

                    // The fill fades from the title background color at both ends to the separator
                    // color at the middle, following blend factors 0, 1, 0 at positions 0, 0.5 and
                    // 1. The filled band is penWidth high, starting at the strip's top.
                    case MapLegendTitleSeparator.GradientLine:
                    case MapLegendTitleSeparator.ThickGradientLine:
                        Color backgroundColor = _legend.TitleStyle.BackgroundColor.ToColor();
                        using (var brush = canvas.CreateLinearGradientBrush(
                            new PointF(left, top),
                            new PointF(right, top),
                            backgroundColor,
                            penColor,
                            new BlendEx
                            {
                                Factors = new float[] { 0, 1, 0 },
                                Positions = new float[] { 0, .5f, 1 }
                            }))
                        {
                            canvas.FillRectangle(brush, new RectangleF(left, top, right - left, penWidth));
                        }

                        break;
                }
            }

            /// <summary>
            /// Padding comes from the title font size in twips: a quarter of it and all of it, in
            /// MapPadding's two-argument order. For example, 12pt is 240 twips, giving 60 and 240.
            /// </summary>
            private MapPadding CreatePadding()
            {
                float baseSize = _legend.TitleStyle.FontSize.ToTwips();
                return new MapPadding(baseSize / 4, baseSize);
            }
        }

        #endregion

        /// <summary>
        /// Style wrapper that passes every property through to the legend style except FontSize,
        /// which it stores itself so auto-fit can change it without changing the report model.
        /// UprightInVerticalText is also fixed here.
        /// </summary>
        private sealed class LegendDrawingStyle : IStyleExtended, IUprightTextStyle
        {
            private readonly IStyle _innerStyle;
            private Length _fontSize;

            public LegendDrawingStyle(IStyle style)
            {
                if (style == null)
                {
                    throw new ArgumentNullException(nameof(style));
                }

                _innerStyle = style;
                FontSize = style.FontSize;
            }

            /// <summary>
            /// Mutable and shared by all rows; it starts at the wrapped style's size.
            /// </summary>
            public Length FontSize
            {
                get => _fontSize;
                set => _fontSize = value;
            }

            public bool IsStatic => (_innerStyle as IStyleExtended)?.IsStatic ?? false;

            StringFormatEx IStyleExtended.GetStringFormat(float height) => (_innerStyle as IStyleExtended)?.GetStringFormat(height);

            /// <summary>
            /// Returns the inner style's cached FontInfo only while the font size is unchanged.
            /// Once auto-fit shrinks it, a new FontInfo is built from the inner family, style,
            /// weight and decoration at the current size in points.
            /// </summary>
            public FontInfo FontInfo
            {
                get
                {
                    var extended = _innerStyle as IStyleExtended;
                    return extended != null && FontSize.Equals(_innerStyle.FontSize)
                        ? extended.FontInfo
                        : new FontInfo(FontFamily, FontSize.ToPoints(), FontStyle, FontWeight, TextDecoration);
                }
            }

            public BorderDrawingStyle DefaultBorderStyleValue
            {
                // If the inner style is not extended, the default border style is parsed from the
                // top border setting.
                get => (_innerStyle as IStyleExtended)?.DefaultBorderStyleValue ?? StyleParsers.ParseBorderStyle(_innerStyle.TopBorderStyle);
            }

            public BorderDrawingStyle? LeftBorderStyleValue
            {
                get
                {
                    var extended = _innerStyle as IStyleExtended;
                    return extended != null ? extended.LeftBorderStyleValue : StyleParsers.ParseBorderStyle(_innerStyle.LeftBorderStyle);
                }
            }

            public BorderDrawingStyle? TopBorderStyleValue
            {
                get
                {
                    var extended = _innerStyle as IStyleExtended;
                    return extended != null ? extended.TopBorderStyleValue : StyleParsers.ParseBorderStyle(_innerStyle.TopBorderStyle);
                }
            }

            public BorderDrawingStyle? RightBorderStyleValue
            {
                get
                {
                    var extended = _innerStyle as IStyleExtended;
                    return extended != null ? extended.RightBorderStyleValue : StyleParsers.ParseBorderStyle(_innerStyle.RightBorderStyle);
                }
            }

            public BorderDrawingStyle? BottomBorderStyleValue
            {
                get
                {
                    var extended = _innerStyle as IStyleExtended;
                    return extended != null ? extended.BottomBorderStyleValue : StyleParsers.ParseBorderStyle(_innerStyle.BottomBorderStyle);
                }
            }

            public bool NeedsFormatting
            {
                get => (_innerStyle as IStyleExtended)?.NeedsFormatting ?? false;
            }

            /// <summary>
            /// If the inner style is not extended, the current thread culture is used.
            /// </summary>
            public System.Globalization.CultureInfo Culture
            {
                get
                {
                    var extended = _innerStyle as IStyleExtended;
                    return extended != null ? extended.Culture : System.Globalization.CultureInfo.CurrentCulture;
                }
            }

            /// <summary>
            /// This and the remaining properties read straight through to the wrapped style.
            /// </summary>
            public Length DefaultBorderWidth => _innerStyle.DefaultBorderWidth;

            public Length LeftBorderWidth => _innerStyle.LeftBorderWidth;

            public Length TopBorderWidth => _innerStyle.TopBorderWidth;

            public Length RightBorderWidth => _innerStyle.RightBorderWidth;

            public Length BottomBorderWidth => _innerStyle.BottomBorderWidth;

            public string DefaultBorderStyle => _innerStyle.DefaultBorderStyle;

            public string LeftBorderStyle => _innerStyle.LeftBorderStyle;

            public string TopBorderStyle => _innerStyle.TopBorderStyle;

            public string RightBorderStyle => _innerStyle.RightBorderStyle;

            public string BottomBorderStyle => _innerStyle.BottomBorderStyle;

            public string BackgroundColor => _innerStyle.BackgroundColor;

            public string DefaultBorderColor => _innerStyle.DefaultBorderColor;

            public string LeftBorderColor => _innerStyle.LeftBorderColor;

            public string TopBorderColor => _innerStyle.TopBorderColor;

            public string RightBorderColor => _innerStyle.RightBorderColor;

            public string BottomBorderColor => _innerStyle.BottomBorderColor;

            public object BackgroundImageValue => _innerStyle.BackgroundImageValue;

            public ImageSource BackgroundImageSource => _innerStyle.BackgroundImageSource;

            public string BackgroundImageMimeType => _innerStyle.BackgroundImageMimeType;

            public string BackgroundRepeat => _innerStyle.BackgroundRepeat;

            public Stream BackgroundImage => _innerStyle.BackgroundImage;

            public Length PaddingLeft => _innerStyle.PaddingLeft;

            public Length PaddingTop => _innerStyle.PaddingTop;

            public Length PaddingRight => _innerStyle.PaddingRight;

            public Length PaddingBottom => _innerStyle.PaddingBottom;

            public string WritingMode => _innerStyle.WritingMode;

            /// <summary>
            /// Fixed to "None" whatever the wrapped style says.
            /// </summary>
            public string UprightInVerticalText => "None";

            public string FontFamily => _innerStyle.FontFamily;

            public string FontStyle => _innerStyle.FontStyle;

            public string TextDecoration => _innerStyle.TextDecoration;

            public string FontWeight => _innerStyle.FontWeight;

            public string Direction => _innerStyle.Direction;

            public string WrapMode => _innerStyle.WrapMode;

            public string Color => _innerStyle.Color;

            public string TextAlign => _innerStyle.TextAlign;

            public string TextJustify => _innerStyle.TextJustify;

            public string VerticalAlign => _innerStyle.VerticalAlign;

            public string Format => _innerStyle.Format;

            public Length LineHeight => _innerStyle.LineHeight;

            public string Language => _innerStyle.Language;

            public string BackgroundGradientType => _innerStyle.BackgroundGradientType;

            public string BackgroundGradientEndColor => _innerStyle.BackgroundGradientEndColor;

            public string Calendar => _innerStyle.Calendar;

            public string NumeralLanguage => _innerStyle.NumeralLanguage;

            public int NumeralVariant => _innerStyle.NumeralVariant;

            public Length LineSpacing => _innerStyle.LineSpacing;

            public Length CharacterSpacing => _innerStyle.CharacterSpacing;

            public Length ShadowOffset => _innerStyle.ShadowOffset;

            public bool ShrinkToFit => _innerStyle.ShrinkToFit;

            public int MinCondenseRate => _innerStyle.MinCondenseRate;

            public float Angle => _innerStyle.Angle;

            public int HeadingLevel => _innerStyle.HeadingLevel;

            public int MaxLevel => _innerStyle.MaxLevel;

            public string LeadingChar => _innerStyle.LeadingChar;

            public string LabelExpression => _innerStyle.LabelExpression;

            public bool DisplayPageNumber => _innerStyle.DisplayPageNumber;

            public Length TextIndent => _innerStyle.TextIndent;
        }
    }
}
