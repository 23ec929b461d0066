/*
 * Measures report text and answers font queries through one text layout builder that works in
 * twips, at 1440 per inch. MeasureString and DrawStringAsPath follow the same steps. Each copies
 * the format through ToMeasurementFormat, builds a layout from the builder and runs the layout.
 * Each then reads results and hands the layout back with Release, so every built layout must be
 * released after use. Measurement counts only the lines that fit the bound along the direction in
 * which lines stack. It then turns the glyph position after the last fitted line into a character
 * count. Path output goes through a private graphics device that gathers drawn and filled paths
 * into one PathEx, and font metrics are cached per FontInfo in a concurrent dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Text;
using GrapeCity.ActiveReports.Core.Drawing.Gc.Internal;
using Matrix = System.Drawing.Drawing2D.Matrix;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
using FillMode = GrapeCity.Documents.Drawing.FillMode;
using Brush = GrapeCity.Documents.Drawing.Brush;
using Pen = GrapeCity.Documents.Drawing.Pen;
using TabStop = GrapeCity.ActiveReports.Extensibility.Rendering.Components.TabStop;
using IImage = GrapeCity.Documents.Drawing.IImage;

namespace GrapeCity.ActiveReports.Drawing.Core
{
    /// <summary>
    /// ActiveReports report text measurement provider
    /// </summary>
    /// <seealso cref="GrapeCity.ActiveReports.Drawing.ITextMetricsProvider" />
    /// <seealso cref="ITextRenderingService" />
    /// <seealso cref="IFontNameResolver" />
    public sealed class TextMetricsProvider : ITextMetricsProvider, ITextRenderingService, IFontNameResolver
    {
        /// <summary>
        /// Twenty twips make one point, and 72 points times 20 gives the 1440 per inch that the
        /// builder uses, so a size in points becomes builder units when multiplied by this.
        /// </summary>
        private const int TwipsPerPoint = 20;
        private const int TwipsPerInch = 1440;

        /// <summary>
        /// The default
        /// </summary>
        public static readonly ITextMetricsProvider Default =
            new TextMetricsProvider(FontsFactory.Instance,
                LineBreakingAlgorithm.Unicode, EmulateFontStyle.Always, true);

        /// <summary>
        /// The default settings of text measurement provider
        /// </summary>
        public static TextSettings DefaultSettings = new TextSettings
        {
            LineBreaking = LineBreakingAlgorithm.Unicode,
            FontStyleEmulation = EmulateFontStyle.Always
        };

        /// <summary>
        /// Font source that is also handed to the layout builder; here it resolves a FontInfo into
        /// fonts for metrics and family names.
        /// </summary>
        private readonly IFontsFactory _fontsFactory;
        /// <summary>
        /// Builds the TextLayout objects used for measuring and path output; each one taken from
        /// BuildTextLayout is given back with Release once its results are read.
        /// </summary>
        private readonly TextLayoutBuilder _textLayoutEngine;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextMetricsProvider"/> class.
        /// </summary>
        /// <param name="fontsFactory">The fonts factory.</param>
        /// <param name="fontStyleEmulation">deprecated, should not be specified</param>
        [Obsolete(
            "Use TextMetricsProvider(IFontsFactory, TextSettings) and don't forget to specify word breaking.")]
        public TextMetricsProvider(IFontsFactory fontsFactory, bool fontStyleEmulation = true)
            : this(fontsFactory, LineBreakingAlgorithm.Unicode,
                (EmulateFontStyle) (fontStyleEmulation
                    ? EmulateFontStyle.Always
                    : EmulateFontStyle.Never), true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextMetricsProvider"/> class.
        /// </summary>
        /// <param name="fontsFactory">The fonts factory.</param>
        /// <param name="settings">text measurement settings</param>
        public TextMetricsProvider(IFontsFactory fontsFactory, TextSettings settings)
            : this(fontsFactory, settings.LineBreaking, settings.FontStyleEmulation, true)
        {
        }

        /// <summary>
        /// Gets text measurement settings
        /// </summary>
        public struct TextSettings
        {
            /// <summary>
            /// Line breaking algorithm passed through to the layout builder.
            /// </summary>
            public LineBreakingAlgorithm LineBreaking;
            /// <summary>
            /// Font style emulation mode passed through to the layout builder.
            /// </summary>
            public EmulateFontStyle FontStyleEmulation;
        }

        /// <summary>
        /// Both public constructors call this one with usePool true, and it creates the layout
        /// builder once with 1440 units per inch and the chosen breaking and emulation modes.
        /// </summary>
        internal TextMetricsProvider(IFontsFactory fontsFactory,
            LineBreakingAlgorithm lineBreaking,
            EmulateFontStyle fontStyleEmulation, bool usePool)
        {
            // A null factory is replaced with FontsFactory.Instance before the builder is created,
            // so the builder and this class use the same factory.
            _fontsFactory = fontsFactory ?? FontsFactory.Instance;
            _textLayoutEngine = new TextLayoutBuilder(TwipsPerInch,
                _fontsFactory, lineBreaking, fontStyleEmulation, usePool);
        }

        /// <summary>Measures the given string.</summary>
        /// <param name="font">The font of the text</param>
        /// <param name="contentText"></param>
        /// <param name="format">The format.</param>
        /// <param name="boundWidth">Width of maximum bounds to tell how many characters can be fitted.</param>
        /// <param name="boundHeight">Height of maximum bounds to tell how many characters can be fitted.</param>
        /// <returns>measurement result</returns>
        public TextMetrics MeasureString(FontInfo font, string contentText, StringFormatEx format,
            float boundWidth, float boundHeight)
        {
            // With no format, the generic typographic format is used, with trailing spaces counted
            // in the measured width.
            if (format == null)
            {
                format = StringFormatEx.GetGenericTypographic;
                format.MeasureTrailingSpaces = true;
            }

            // NoClip lifts both bounds, so every line counts as fitted and the result covers the
            // whole text.
            if (format.NoClip)
            {
                boundHeight = float.MaxValue;
                boundWidth = float.MaxValue;
            }

            // Measuring works on a copy forced to near alignment and left-to-right, so line
            // positions start at the layout origin and the caller's format stays as it was.
            var stringFormat = ToMeasurementFormat(format);
            var tl = _textLayoutEngine.BuildTextLayout(font,
                stringFormat, contentText, new SizeF(boundWidth, boundHeight));
            // The layout must run before Lines and the content sizes are read.
            tl.PerformLayout(true);
            // Vertical text stacks its lines across the width, so fit is tested against
            // boundWidth; horizontal text stacks downward and is tested against boundHeight.
            TextMetrics tm = format.IsVertical
                ? GetMetricsVer(tl, contentText, boundWidth)
                : GetMetricsHor(tl, contentText, boundWidth, boundHeight);
            // The layout goes back to the builder only after the metrics have been read from it,
            // and it must not be touched after this call.
            _textLayoutEngine.Release(tl);
            return tm;
        }

        /// <summary>
        /// Lines of vertical text are columns; a column fits when Position plus Width is strictly
        /// below boundWidth. For example, columns 200 wide at 0 and 200 fit a 450 bound, because
        /// 200 and 400 are both below 450. A column that ends exactly at the bound does not fit,
        /// whereas horizontal lines use less-or-equal. The reported height is the tallest fitted
        /// column.
        /// </summary>
        private static TextMetrics GetMetricsVer(TextLayout tl, string contentText, float boundWidth)
        {
            var fittedLinesCount = tl.Lines.TakeWhile(l => l.Position + l.Width < boundWidth).Count();
            // If not even the first column fits, an all-zero result with the fit flag false is
            // returned.
            if (fittedLinesCount == 0)
                return new TextMetrics(0, 0, 0, 0, false);

            var maxRight = tl.Lines.Take(fittedLinesCount)
                .Max(t => t.Height);
            // When every line fits, the whole string length is used directly and the
            // glyph-to-character mapping is skipped.
            var fittedCharacters = fittedLinesCount == tl.Lines.Count
                ? contentText.Length
                : GetFittedChars(tl, fittedLinesCount);
            // Characters on the first line alone, passed as the last TextMetrics argument.
            var fittedCharacters1 = GetFittedChars(tl, 1);

            // The width is the content width clamped to the bound, and the fit flag is true only
            // when every line fitted and the layout reports content inside both bounds.
            return new TextMetrics(
                Math.Min(boundWidth, tl.ContentWidth), maxRight, fittedLinesCount,
                fittedCharacters,
                fittedLinesCount == tl.Lines.Count &&
                tl.ContentWidthFitsInBounds &&
                tl.ContentHeightFitsInBounds,
                fittedCharacters1);
        }

        /// <summary>
        /// Counts the horizontal lines that fit boundHeight and reports how far down they reach,
        /// along with the characters that fit in those lines and in the first line.
        /// </summary>
        private static TextMetrics GetMetricsHor(TextLayout tl, string contentText, float boundWidth,
            float boundHeight)
        {
            // A line fits when its bottom, Position plus Height, is at most boundHeight, and
            // counting stops at the first line that overflows. For example, 100-high lines at 0,
            // 100 and 200 with a bound of 250 give 2, because the third line ends at 300.
            var fittedLinesCount = tl.Lines.TakeWhile(l => l.Position + l.Height <= boundHeight).Count();
            if (fittedLinesCount == 0)
                return new TextMetrics(0, 0, 0, 0, false);

            var lastFittedLine = tl.Lines[fittedLinesCount - 1];

            // Lines are stacked in order, so the bottom of the last fitted line is the height
            // reported; in the example above that is 200.
            var maxBottom = lastFittedLine.Position + lastFittedLine.Height;

            // When every line fits, the whole string length is used; otherwise the count comes
            // from the glyph position where the first unfitted line starts.
            var fittedCharacters = fittedLinesCount == tl.Lines.Count
                ? contentText.Length
                : GetFittedChars(tl, fittedLinesCount);
            var fittedCharacters1 = GetFittedChars(tl, 1);

            return new TextMetrics(
                Math.Min(boundWidth, tl.ContentWidth), maxBottom, fittedLinesCount,
                fittedCharacters,
                fittedLinesCount == tl.Lines.Count &&
                tl.ContentWidthFitsInBounds &&
                tl.ContentHeightFitsInBounds,
                fittedCharacters1);
        }

        /// <summary>
        /// Gets the number of fitted characters.
        /// </summary>
        /// <param name="tl">The TextLayout.</param>
        /// <param name="fittedLinesCount">The fitted lines count.</param>
        internal static int GetFittedChars(TextLayout tl, int fittedLinesCount)
        {
            // An empty layout has no fitted characters.
            if (tl.Lines.Count <= 0)
                return 0;

            int lastCharacterIndex;
            // If a line follows the fitted ones, its first glyph's code point index is the
            // exclusive end of the fitted text; for example, with 2 fitted lines and the third
            // starting at code point 57, the end is 57 before mapping.
            if (tl.Lines.Count > fittedLinesCount)
                lastCharacterIndex = tl.Lines[fittedLinesCount].FirstGlyph.CodePointIndex;
            else
            {
                // Otherwise all lines fitted, and the end is one past the last glyph of the last
                // run on the last line, or the layout's full code point count if that line has no
                // glyph runs.
                var line = tl.Lines[tl.Lines.Count - 1];
                lastCharacterIndex = line.GlyphRuns == null ||
                                     line.GlyphRuns.Length == 0
                    ? tl.CodePointCount
                    : line.GlyphRuns[line.GlyphRuns.Length - 1].LastGlyph.CodePointIndex + 1;
            }

            var firstCharacterIndex = 0;
            // The code point range that starts at 0 is mapped in place to a character range, and
            // its mapped end is returned as the count of fitted characters.
            tl.MapCodePointsToCharRange(ref firstCharacterIndex, ref lastCharacterIndex);
            return lastCharacterIndex;
        }

        /// <summary>
        /// Returns a copy with near alignment on both axes and left-to-right direction, and with
        /// its tab stops rebuilt from their Position and Type.
        /// </summary>
        private static StringFormatEx ToMeasurementFormat(StringFormatEx format)
        {
            // Cloning keeps the overrides below from changing the caller's format.
            StringFormatEx stringFormat = format.Clone();
            stringFormat.Alignment = StringAlignmentEx.Near;
            stringFormat.LineAlignment = StringLineAlignmentEx.Near;
            stringFormat.IsRightToLeft = false;

            StringFormatEx stringFormatEx = stringFormat;
            // A null tab stop list stays null; otherwise a new list replaces the cloned one, so
            // the copy does not share that list with the caller's format.
            stringFormatEx.TabStops = stringFormatEx.TabStops?.Select(ts =>
                new TabStop(ts.Position, string.Empty, ts.Type)).ToList();
            return stringFormat;
        }

        /// <summary>
        /// Cache of font metrics in twips, keyed by FontInfo; under concurrent calls GetOrAdd can
        /// run the factory delegate more than once for the same key, but only one result is stored.
        /// </summary>
        private readonly ConcurrentDictionary<FontInfo, FontMetrics>
            _metrics = new ConcurrentDictionary<FontInfo, FontMetrics>();

        /// <summary>Gets the font metrics.</summary>
        /// <param name="font">The font.</param>
        /// <returns>The <see cref="FontMetrics"/> of given font for current generation</returns>
        public FontMetrics GetFontMetrics(FontInfo font)
        {
            // Metrics are computed the first time a FontInfo is asked for and served from the
            // cache on later calls with an equal key.
            return _metrics.GetOrAdd(font, f =>
            {
                var gcFontCollection = _fontsFactory.GetFonts(font);
                // The first font the factory returns is used; if it returns none, the system
                // default font takes its place.
                var docsFont = gcFontCollection.Count > 0
                    ? gcFontCollection[0]
                    : FontCollection.SystemFonts.DefaultFont;
                // If no font is available at all, every metric except the third becomes the font
                // size in twips rounded up, so 10.5 pt gives 210, and the third is 0.
                if (docsFont is null)
                {
                    var defaultAscent = (int) Math.Ceiling(font.Size * TwipsPerPoint);
                    return new FontMetrics(defaultAscent, defaultAscent, 0, defaultAscent);
                }

                // Each value scales a font design-unit measure to twips as units times size in
                // points times 20 divided by units per em. For example, a line spacing of 2355 at
                // 2048 units per em and 10 pt gives 229.98, which rounds up to 230. The first and
                // fourth values round up and the middle two round to the nearest whole number.
                return new FontMetrics(
                    (int) Math.Ceiling(unchecked(docsFont.HorizontalLineSpacing *
                                                 font.Size *
                                                 TwipsPerPoint / docsFont.UnitsPerEm)),
                    (int) Math.Round(unchecked((docsFont.HorizontalHeight - docsFont.MathBaseline) *
                                               font.Size *
                                               TwipsPerPoint / docsFont.UnitsPerEm)),
                    (int) Math.Round(unchecked(docsFont.AscentPdf *
                                               font.Size *
                                               TwipsPerPoint / docsFont.UnitsPerEm)),
                    (int) Math.Ceiling(unchecked(docsFont.HorizontalHeight *
                                                 font.Size *
                                                 TwipsPerPoint / docsFont.UnitsPerEm)));
            });
        }
        
        /// <summary>
        /// Resolves the specified font name to produce a WYSIWYG-safe font name.
        /// </summary>
        /// <param name="fontName">The font name.</param>
        /// <returns>WYSIWYG-safe font name</returns>
        public string GetFontFamily(string fontName)
        {
            // Generic family keywords are matched without regard to case and replaced by fixed
            // concrete family names before the factory lookup.
            if ("monospace".Equals(fontName, StringComparison.InvariantCultureIgnoreCase))
                fontName = "Courier New";
            if ("sans-serif".Equals(fontName, StringComparison.InvariantCultureIgnoreCase))
                fontName = "Arial";
            if ("serif".Equals(fontName, StringComparison.InvariantCultureIgnoreCase))
                fontName = "Times New Roman";
            if ("cursive".Equals(fontName, StringComparison.InvariantCultureIgnoreCase))
                fontName = "Monotype Corsiva";
            if ("fantasy".Equals(fontName, StringComparison.InvariantCultureIgnoreCase))
                fontName = "Impact";
            if ("system-ui".Equals(fontName, StringComparison.InvariantCultureIgnoreCase))
                fontName = "Tahoma";

            // A FontInfo for the name at size 10 is passed to the factory, and the first font
            // returned supplies the family name.
            var font = _fontsFactory.GetFonts(new FontInfo(fontName, 10));
            var font1 = font.FirstOrDefault();
            // With no match, the name is returned as it stands, including any keyword substitution
            // made above.
            if (font1 == null)
                return fontName;
            return font1.FontFamilyName;
        }

        /// <summary>
        /// Draws the string as path.
        /// It can be used for some advanced scenarios like we do in HtmlTextRenderer where we need to make
        /// sure the measured box exactly matches the rendered path.
        /// </summary>
        /// <param name="font">Font</param>
        /// <param name="text">Text</param>
        /// <param name="format">Format</param>
        /// <param name="ppi">current output resolution</param>
        /// <returns>
        ///  Path
        /// </returns>
        public PathEx DrawStringAsPath(FontInfo font, string text, StringFormatEx format, float ppi)
        {
            // The same default as in MeasureString is used when no format is given.
            if (format == null)
            {
                format = StringFormatEx.GetGenericTypographic;
                format.MeasureTrailingSpaces = true;
            }

            var stringFormat = ToMeasurementFormat(format);
            // Unlimited bounds keep any line from being cut off by the box, so the path covers all
            // of the laid-out text.
            var tl = _textLayoutEngine.BuildTextLayout(font, stringFormat, text,
                new SizeF(float.MaxValue, float.MaxValue), Color.Black);
            // Resolution is set before layout so the glyph outlines are produced for the caller's
            // output ppi.
            tl.Resolution = ppi;
            tl.PerformLayout(true);
            // The device is set to draw text as paths, which reach InternalFillPath or
            // InternalDrawPath and are gathered there.
            var gcPath = new PathCatcherDevice(){DrawTextAsPath = true};
            gcPath.DrawTextLayout(tl, new PointF(0, 0));

            // The layout is released only after DrawTextLayout has read it.
            _textLayoutEngine.Release(tl);

            // If nothing was drawn, for example with empty text, the device's Path is still null
            // and an empty PathEx is returned.
            return gcPath.Path is GcPath gp ? gp.Path : new PathEx();
        }

        /// <summary>
        /// Simple implementation of IPath that allows to get the result as a PathEx.
        /// </summary>
        private class GcPath : IPath
        {
            /// <summary>
            /// The PathEx that receives all geometry; the device reads it to merge paths, and
            /// DrawStringAsPath returns it.
            /// </summary>
            public PathEx Path { get; }
            public GcPath(PathEx path)
            {
                Path = path;
            }
            
            public void Dispose()
            {
            }
            public void SetFillMode(FillMode fillMode)
            {
                // Winding maps to winding, and any other fill mode maps to alternate.
                Path.FillMode = fillMode == FillMode.Winding
                    ? FillModeEx.Winding
                    : FillModeEx.Alternate;
            }

            /// <summary>
            /// End of the last segment; IPath supplies only destinations, while PathEx segments
            /// need an explicit start.
            /// </summary>
            private PointF _curPoint;
            
            public void BeginFigure(PointF point)
            {
                // Starting a figure only records the point, and nothing is added to the path until
                // a segment follows.
                Path.StartFigure();
                _curPoint = point;
            }

            public void EndFigure(FigureEnd figureEnd)
            {
                // Only a Closed end closes the PathEx figure; an open end leaves the figure as it
                // is.
                if(figureEnd == FigureEnd.Closed)
                    Path.CloseFigure();
            }
            public void CancelFigure()
            {
                throw new NotImplementedException();
            }
            public void Close()
            {
                // Close resets the current point to the origin.
                _curPoint = PointF.Empty;
            }

            public RectangleF GetBounds()
            {
                return Path.GetBounds();
            }
            public RectangleF GetBounds(Matrix3x2 m)
            {
                return RectangleF.Empty;
            }
            public void AddArc(ArcSegment arcSegment)
            {
                throw new NotImplementedException();
            }
            public void AddLine(PointF pointTo)
            {
                // Arguments are evaluated left to right, so the old current point is passed as the
                // start and pointTo then becomes the new current point.
                Path.AddLine(_curPoint, _curPoint = pointTo);
            }
            public void AddBezier(PointF p1, PointF p2, PointF endPoint)
            {
                // The array holds the start, two control points and the end, and the current point
                // moves to endPoint through the same in-place assignment.
                Path.AddBeziers(new PointF[] {_curPoint, p1, p2, _curPoint = endPoint});
            }

            /// <summary>
            /// A quadratic curve becomes a cubic by placing each cubic control two thirds of the
            /// way from an end point toward the quadratic control. For example, start (0,0),
            /// control (3,3) and end (6,0) give controls (2,2) and (4,2).
            /// </summary>
            public void AddQuadraticBezier(PointF p1, PointF endPoint)
            {
                var cpt1 = new PointF(
                    (p1.X - _curPoint.X) * (2.0f / 3.0f) + _curPoint.X,
                    (p1.Y - _curPoint.Y) * (2.0f / 3.0f) + _curPoint.Y);
                var cpt2 = new PointF(
                    endPoint.X + (2.0f / 3.0f) * (p1.X - endPoint.X),
                    endPoint.Y + (2.0f / 3.0f) * (p1.Y - endPoint.Y)
                );
                Path.AddBeziers(new PointF[] {_curPoint, cpt1, cpt2, endPoint});
                _curPoint = endPoint;
            }

            public bool IsClosed { get; }
            public bool FigureStarted { get; }
            public bool FigureHasSegments { get; }
        }
        
        /// <summary>
        /// Simple implementation of GcGraphics that allows to get the result as a IPath without unnecessary work
        /// </summary>
        private class PathCatcherDevice : GcGraphics
        {
            /// <summary>
            /// The translation of this transform is what InternalDrawPath and InternalFillPath
            /// apply to each path they gather.
            /// </summary>
            public override float Resolution { get; set; } = 96;
            public override Matrix3x2 Transform { get; set; } = Matrix3x2.Identity;
            /// <summary>
            /// Gathered result, null until the first path is drawn or filled; that first GcPath
            /// then receives every later path.
            /// </summary>
            public IPath Path { get; set; }

            protected override void InternalDrawTextLayout(TextLayout layout, PointF location)
            {
                throw new NotImplementedException();
            }

            protected override IClipRegion InternalCreateClipRegion(IPath graphicsPath)
            {
                throw new NotImplementedException();
            }

            protected override IClipRegion InternalCreateClipRegion(RectangleF bounds)
            {
                throw new NotImplementedException();
            }

            protected override IPath InternalCreatePath()
            {
                // Paths the base graphics creates are GcPath wrappers over a new PathEx, the only
                // path type the draw and fill overrides gather.
                return new GcPath(new PathEx());
            }

            protected override void InternalDrawLine(PointF p1, PointF p2, Pen pen)
            {
                throw new NotImplementedException();
            }

            protected override void InternalDrawLines(PointF[] points, Pen pen)
            {
                throw new NotImplementedException();
            }

            protected override void InternalDrawPolygon(PointF[] points, Pen pen)
            {
                throw new NotImplementedException();
            }

            protected override void InternalFillPolygon(
                PointF[] points,
                Brush brush,
                FillMode fillMode,
                RectangleF? brushBounds,
                Matrix3x2? brushTransform)
            {
                throw new NotImplementedException();
            }

            protected override void InternalFillPolygon(PointF[] points, Color color, FillMode fillMode)
            {
                throw new NotImplementedException();
            }

            protected override void InternalDrawRectangle(RectangleF bounds, Pen pen)
            {
                throw new NotImplementedException();
            }

            protected override void InternalFillRectangle(RectangleF bounds, Brush brush, RectangleF? brushBounds,
                Matrix3x2? brushTransform)
            {
                throw new NotImplementedException();
            }

            protected override void InternalFillRectangle(RectangleF bounds, Color color)
            {
                throw new NotImplementedException();
            }

            protected override void InternalDrawEllipse(RectangleF bounds, Pen pen)
            {
                throw new NotImplementedException();
            }

            protected override void InternalFillEllipse(RectangleF bounds, Brush brush, RectangleF? brushBounds,
                Matrix3x2? brushTransform)
            {
                throw new NotImplementedException();
            }

            protected override void InternalFillEllipse(RectangleF bounds, Color color)
            {
                throw new NotImplementedException();
            }

            protected override void InternalDrawRoundRect(RectangleF bounds, float radiusX, float radiusY, Pen pen)
            {
                throw new NotImplementedException();
            }

            protected override void InternalFillRoundRect(RectangleF bounds, float radiusX, float radiusY, Brush brush,
                RectangleF? brushBounds, Matrix3x2? brushTransform)
            {
                throw new NotImplementedException();
            }

            protected override void InternalFillRoundRect(RectangleF bounds, float radiusX, float radiusY, Color color)
            {
                throw new NotImplementedException();
            }

            protected override void InternalDrawPath(IPath path, Pen pen)
            {
                // Paths of any other type are ignored.
                if (path is not GcPath gp)
                    return;
                
                // Only the translation part of Transform is applied, moving the geometry to its
                // drawn place before it is merged. The first path becomes the result and later
                // ones are appended to its PathEx.
                gp.Path.Translate(Transform.Translation.X, Transform.Translation.Y);
                    
                //merge if needed, this is rather primitive, because we don't require anything more here
                if (Path is GcPath path1)
                    path1.Path.AddPath(gp.Path);
                else 
                    Path = gp;
            }

            protected override void InternalFillPath(IPath path, Brush brush, RectangleF? brushBounds,
                Matrix3x2? brushTransform)
            {
                throw new NotImplementedException();
            }

            protected override void InternalFillPath(IPath path, Color color)
            {
                // Filled glyph outlines take the same translate-and-merge route as drawn paths, so
                // the result holds both in the order they were drawn.
                if (path is not GcPath gp)
                    return;
                
                gp.Path.Translate(Transform.Translation.X, Transform.Translation.Y);
                
                //merge if needed, this is rather primitive, because we don't require anything more here
                if (Path is GcPath path1)
                    path1.Path.AddPath(gp.Path);
                else 
                    Path = gp;
            }

            protected override void InternalSetClip(IClipRegion clipRegion)
            {
                throw new NotImplementedException();
            }

            protected override void InternalRemoveClip(IClipRegion clipRegion)
            {
                throw new NotImplementedException();
            }

            protected override void InternalDrawImage(RectangleF dstRect, IImage image, float opacity)
            {
                throw new NotImplementedException();
            }
        }
    }
}
