/*
 * Measures and draws a map color scale: an optional title above a horizontal bar of equal-width
 * colored intervals, with tick marks and formatted value labels above, below or alternating around
 * it. Measure and Render both get the interval list from GetElements and the label text from
 * GetLabels, so their sizes and drawing stay consistent. MeasureLabels stores label height, widest
 * label width and half the wider edge label in fields that RenderColorBar and RenderLabels read.
 * Render calls MeasureLabels itself, so it does not depend on an earlier Measure call. Tick
 * positions in RenderColorBar repeat the end-label hiding and stepping that GetLabels applies to
 * values, so the two must change together.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
#nullable disable warnings
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using System.Linq;
/// <summary>
/// Provides rendering and measuring of Color Scale element side bar - group of styled intervals and labels over them
/// </summary>
internal sealed class MapColorScaleRenderer : IMapComponent
{
    /// <summary>
    /// Added to the widest label to give the minimum interval width in Measure.
    /// </summary>
    private const float DefaultLabelPadding = 100; // in twips
    /// <summary>
    /// Margin on each side between the outer bounds and the title and bar content; Measure adds it
    /// twice per dimension and Render subtracts it twice.
    /// </summary>
    private const float ColorScalePadding = 200; // in twips

    private readonly IMapColorScale colorScale;
    /// <summary>
    /// Format provider passed to IFormattable.ToString together with LabelFormat when label values
    /// are formatted.
    /// </summary>
    private System.Globalization.CultureInfo culture;
    /// <summary>
    /// The bar is inset by this amount on both sides so that labels centered on the outermost ticks
    /// have room inside the content area.
    /// </summary>
    private float halfEdgeLabelWidth;
    private float labelHeight;
    private float maxLabelWidth;

    #region Constructor

    /// <summary>
    /// Only colorScale is checked for null; culture is stored as given and used only when
    /// formatting values.
    /// </summary>
    public MapColorScaleRenderer(IMapColorScale colorScale, System.Globalization.CultureInfo culture)
    {
        if (colorScale == null)
            throw new ArgumentNullException("colorScale");
        this.colorScale = colorScale;
        this.culture = culture;
    }
    private float HalfEdgeLabelWidth
    {
        get
        {
            return halfEdgeLabelWidth;
        }

        set
        {
            halfEdgeLabelWidth = value;
        }
    }
    private float LabelHeight
    {
        get
        {
            return labelHeight;
        }

        set
        {
            labelHeight = value;
        }
    }
    private float MaxLabelWidth
    {
        get
        {
            return maxLabelWidth;
        }

        set
        {
            maxLabelWidth = value;
        }
    }
    #endregion

    #region Private Functions

    /// <summary>
    /// Measures every label with the scale style and caches the results in fields. With no labels
    /// all three are zero. For example, widths 40, 120 and 60 give HalfEdgeLabelWidth = max(40, 60)
    /// / 2 = 30 and MaxLabelWidth = 120.
    /// </summary>
    private void MeasureLabels(ITextMetricsProvider tm, IEnumerable<string> labels)
    {
        SizeF[] sizes = labels.Select(label => TextMeasurementExtensions.MeasureString(colorScale.Style, tm, label)).ToArray();
        if (sizes.Length == 0)
        {
            HalfEdgeLabelWidth = 0;
            LabelHeight = 0;
            MaxLabelWidth = 0;
            return;
        }
        HalfEdgeLabelWidth = System.Math.Max(sizes.First().Width, sizes.Last().Width) / 2f;
        LabelHeight = sizes.Max(size => size.Height);
        MaxLabelWidth = sizes.Max(size => size.Width);
    }

    #endregion

    #region IMapRenderableItem

    /// <summary>
    /// Height is the title, the optional top label row plus tick, a bar one label tall, the
    /// optional bottom row plus tick, and padding. Each interval is at least three label heights
    /// wide and at least as wide as the widest label plus padding. Example: LabelHeight 200 and
    /// MaxLabelWidth 700 give an interval width of max(600, 800) = 800; 5 intervals with
    /// HalfEdgeLabelWidth 300 need 4600, plus 400 padding gives 5000. The result is clamped to
    /// constraints.
    /// </summary>
    public System.Drawing.SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, System.Drawing.SizeF constraints)
    {
        if (tm == null)
            throw new ArgumentNullException("tm");
        SizeF titleSize = MeasureTitle(tm, constraints);
        string[] labels = GetLabels();
        SizeF size = titleSize;

        // When no labels remain, only the title size is returned, without padding or bar height.
        if (labels.Length == 0)
        {
            return size;
        }

        MeasureLabels(tm, labels);
        float intervalWidth = 3 * LabelHeight;

        float barHeight = LabelHeight;

        float minIntervalWidth = MaxLabelWidth + DefaultLabelPadding;
        if (intervalWidth < minIntervalWidth)
        {
            intervalWidth = minIntervalWidth;
        }

        if (TopLabelsVisible)
        {
            size.Height += LabelHeight + colorScale.TickMarkLength.ToTwips();
        }

        size.Height += barHeight;

        if (BottomLabelsVisible)
        {
            size.Height += LabelHeight + colorScale.TickMarkLength.ToTwips();
        }

        // The count includes any gap intervals added by GetElements, so the width matches what
        // Render draws.
        size.Width = System.Math.Max(size.Width, GetElements().Count() * intervalWidth + HalfEdgeLabelWidth * 2);

        size.Width += ColorScalePadding * 2;
        size.Height += ColorScalePadding * 2;

        float width = System.Math.Min(size.Width, constraints.Width);
        float height = System.Math.Min(size.Height, constraints.Height);
        return new SizeF(width, height);
    }

    /// <summary>
    /// Draws nothing when there are no elements. Shadow and backdrop are painted before the content
    /// and the border last, so the border lies on top of the bar.
    /// </summary>
    public void Render(IMapRenderDevice device, RectangleF bounds)
    {
        var elements = GetElements();
        if (elements.Count == 0)
        {
            return;
        }

        // Refreshes the cached label metrics from the device's text metrics, because
        // RenderColorBar positions the bar and labels from them.
        MeasureLabels(device.TextMetricsProvider, GetLabels());

        var canvas = device.Canvas;
        var scale = colorScale;
        using (device.TrackInteractiveArea(colorScale, Map.ResolveElementAction(colorScale).IsActionEmpty(), bounds))
        {
            canvas.RenderShadow(scale.Style, bounds, scale.ShadowIntensity);
            canvas.RenderBackdrop(scale.Style, bounds);

            // Content is the bounds inset by ColorScalePadding, with width and height clamped at
            // zero for small bounds.
            RectangleF content = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            content.X += ColorScalePadding;
            content.Y += ColorScalePadding;
            content.Width = System.Math.Max(0, content.Width - ColorScalePadding * 2);
            content.Height = System.Math.Max(0, content.Height - ColorScalePadding * 2);

            RectangleF titleBounds = new RectangleF(content.X, content.Y, content.Width, content.Height);
            // The title takes only its measured height, and the bar gets whatever height remains
            // below it.
            titleBounds.Height = MeasureTitle(device.TextMetricsProvider, new SizeF(titleBounds.Width, titleBounds.Height)).Height;
            RenderTitle(canvas, titleBounds);
            RectangleF barBounds = new RectangleF(content.X, content.Y + titleBounds.Height,
                content.Width, System.Math.Max(0, content.Height - titleBounds.Height));
            RenderColorBar(canvas, scale, barBounds, elements);
            canvas.RenderBorder(scale.Style, bounds);
        }
    }

    #endregion

    #region Public Properties

    public bool TopLabelsVisible =>
        colorScale.LabelPlacement == MapLabelPlacement.BothSides ||
        colorScale.LabelPlacement == MapLabelPlacement.Top;

    public bool BottomLabelsVisible =>
        colorScale.LabelPlacement == MapLabelPlacement.BothSides ||
        colorScale.LabelPlacement == MapLabelPlacement.Bottom;

    /// <summary>
    /// When true, there is one label per element from its Middle value, ticks sit at interval
    /// centers, and GetElements inserts no gap intervals.
    /// </summary>
    public bool MiddleTicks =>
        colorScale.LabelBehavior == MapLabelBehavior.ShowMiddleValue;

    #endregion

    #region Private Methods

    /// <summary>
    /// Builds label text by taking either element middles or boundary values, optionally dropping
    /// the end values, stepping by LabelInterval, removing nulls and formatting what is left.
    /// </summary>
    private string[] GetLabels()
    {
        var elements = GetElements();

        if (elements.Count == 0)
            return new string[0];

        IEnumerable<object> values = MiddleTicks ?
            elements.Select(element => element.Middle) : GetBoundaryValues(elements);

        // Dropping the first and last values must happen before stepping, so the interval counts
        // from the first inner value; Render offsets the first tick by one band to match.
        if (colorScale.HideEndLabels)
            values = GetInnerItems(values);

        // A LabelInterval of 0 or 1 keeps every value.
        if (colorScale.LabelInterval > 1)
            values = values.Step(colorScale.LabelInterval);

        return values.Where(value => value != null).Select(FormatLabel).ToArray();
    }

    /// <summary>
    /// IFormattable values use LabelFormat and the stored culture, geo shapes are written through
    /// WkCoder, and anything else falls back to ToString.
    /// </summary>
    private string FormatValue(object value)
    {
        if (value is IFormattable)
            return ((IFormattable)value).ToString(colorScale.LabelFormat, culture);

        if (value is GeoData.GeoShape)
            return WkCoder.ToString((GeoData.GeoShape)value);

        return value.ToString();
    }

    /// <summary>
    /// Yields everything except the first and last items. Fewer than three items yield nothing; for
    /// example, [a, b, c, d] yields b and c.
    /// </summary>
    private IEnumerable<object> GetInnerItems(IEnumerable<object> source)
    {
        var items = source.ToArray();
        for (var index = 1; index < items.Length - 1; index++)
        {
            yield return items[index];
        }
    }

    /// <summary>
    /// Yields each element's Start, and its End only when the following element has a null Start,
    /// then closes with the last element's End. For example, [0–10] and [10–20] give 0, 10 and 20.
    /// Any null Start yielded here is removed later in GetLabels.
    /// </summary>
    private IEnumerable<object> GetBoundaryValues(IItemCollection<IMapColorScaleElement> elements)
    {

        for (var index = 0; index < elements.Count; ++index)
        {
            var current = elements[index];
            yield return current.Start;

            var next = index < elements.Count - 1 ? elements[index + 1] : null;

            if (next == null || next.Start != null || MiddleTicks)
                continue;

            yield return current.End;
        }

        // Callers only reach this with at least one element, because GetLabels returns early on an
        // empty list.
        yield return elements[elements.Count - 1].End;
    }

    /// <summary>
    /// With middle-value labels, or with at most one element, the configured elements are returned
    /// unchanged. Otherwise a RangeGapColor element is inserted between neighbouring scalar
    /// elements whose ranges do not touch. For example, [0–10] and [15–20] become three intervals
    /// because 10 and 15 differ.
    /// </summary>
    private IItemCollection<IMapColorScaleElement> GetElements()
    {
        var elements = colorScale.Elements.ToItemCollection();
        if (colorScale.LabelBehavior == MapLabelBehavior.ShowMiddleValue || elements.Count <= 1)
            return elements;

        var result = new List<IMapColorScaleElement>();
        for (var index = 0; index < elements.Count - 1; index++)
        {
            var current = elements[index];
            var next = elements[index + 1];
            result.Add(current);

            if (current.IsScalar && next.IsScalar && !current.End.Equals(next.Start))
                // add gap element between current and next elements
                result.Add(new MapColorScaleElement(colorScale.RangeGapColor, null));
        }
        result.Add(elements[elements.Count - 1]);

        return result.ToItemCollection();
    }

    /// <summary>
    /// Measures the caption as a single string with the title style and clamps each dimension to
    /// the constraints.
    /// </summary>
    private SizeF MeasureTitle(ITextMetricsProvider tm, System.Drawing.SizeF constraints)
    {
        var size = TextMeasurementExtensions.MeasureString(
            colorScale.Title.Style,
            tm,
            colorScale.Title.Caption);
        float width = System.Math.Min(size.Width, constraints.Width), height = System.Math.Min(size.Height, constraints.Height);
        return new SizeF(width, height);
    }

    private void RenderTitle(IDrawingCanvas canvas, RectangleF bounds)
    {

        var caption = colorScale.Title.Caption;
        var style = colorScale.Title.Style;

        using (var brush = canvas.CreateSolidBrush(style.Color.ToColor()))
        {
            var format = new StringFormatEx
            {
                Alignment = GetTextAlignment(style.TextAlign),
                LineAlignment = StringLineAlignmentEx.Center,
                WrapMode = Converters.WrapModeFromString(style.WrapMode)
            };
            FontInfo font = TextMeasurementExtensions.CreateFontInfo(style);
            canvas.DrawString(caption, font, brush, bounds, format);
        }
    }

    /// <summary>
    /// Comparison ignores case. Null or unrecognised values center the text.
    /// </summary>
    private static StringAlignmentEx GetTextAlignment(string textAlign)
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

    /// <summary>
    /// The bar is inset horizontally by HalfEdgeLabelWidth and vertically by a label row plus tick
    /// length on each visible side. Every interval gets an equal share of the width, is filled with
    /// its element's style and is outlined with the bar border pen.
    /// </summary>
    private void RenderColorBar(IDrawingCanvas canvas, IMapColorScale scale,
        RectangleF bounds, IItemCollection<IMapColorScaleElement> elements)
    {
        float tickLength = scale.TickMarkLength.ToTwips();

        var barBounds = new RectangleF(bounds.X + HalfEdgeLabelWidth,
            bounds.Y + (TopLabelsVisible ? LabelHeight + tickLength : 0),
            System.Math.Max(0, bounds.Width - HalfEdgeLabelWidth * 2),
            System.Math.Max(0,
                bounds.Height - (TopLabelsVisible ? LabelHeight + tickLength : 0) - (BottomLabelsVisible ? LabelHeight + tickLength : 0)));

        using (var pen = canvas.CreatePen(scale.ColorBarBorderColor))
        {
            float intervalWidth = barBounds.Width / elements.Count;
            float x = barBounds.Left;
            foreach (var element in elements)
            {
                var intervalBounds = new RectangleF(x, barBounds.Top, intervalWidth, barBounds.Height);

                using (var brush = canvas.CreateBrush(element.Style, intervalBounds))
                {
                    canvas.FillRectangle(brush, intervalBounds);
                }

                canvas.DrawPolygon(pen, GetRectanglePoints(intervalBounds));

                x += intervalWidth;
            }

            // Boundary ticks start at the bar's left edge and middle ticks start half an interval
            // in. The step covers LabelInterval intervals. Example: a 3000-wide bar with 6
            // elements gives 500 per interval; middle ticks start at 250; LabelInterval 2 gives a
            // step of 1000.
            float firstTickX = barBounds.Left + (MiddleTicks ? intervalWidth / 2f : 0),
                barTop = barBounds.Top,
                barBottom = barBounds.Top + barBounds.Height,
                tickStep = scale.LabelInterval > 1 ?
                intervalWidth * scale.LabelInterval : intervalWidth;

            // Skips the first boundary or middle position, matching GetInnerItems dropping the
            // first value in GetLabels.
            if (scale.HideEndLabels)
                firstTickX += intervalWidth;

            string[] labels = GetLabels();
            // The tick step is also passed as the label space, so each label box is as wide as the
            // distance between its ticks.
            RenderLabels(canvas, scale, firstTickX, barTop, barBottom, tickLength, tickStep, tickStep, labels, pen);
        }
    }

    /// <summary>
    /// Draws one tick and one centered label per string, moving right by tickStep each time. Top
    /// ticks run up from the bar top with the label above them, and bottom ticks run down with the
    /// label below. With BothSides the first label goes below because onTop starts false.
    /// </summary>
    private void RenderLabels(IDrawingCanvas canvas, IMapColorScale scale,
        float firstTickX, float barTop, float barBottom, float tickLength, float tickStep, float labelSpace,
        string[] labels, PenEx pen)
    {
        float labelWidth = GetLabelWidth(scale.LabelPlacement, labelSpace);
        FontInfo font = TextMeasurementExtensions.CreateFontInfo(scale.Style);
        using (var brush = canvas.CreateSolidBrush(scale.Style.Color.ToColor()))
        {
            var format = new StringFormatEx
            {
                Alignment = StringAlignmentEx.Center,
                Trimming = StringTrimmingEx.Character
            };
            bool onTop = scale.LabelPlacement == MapLabelPlacement.Top;

            float topTickStart = barTop, topTickEnd = barTop - tickLength,
                bottomTickStart = barBottom, bottomTickEnd = barBottom + tickLength,
                startX = firstTickX;

            var tickStart = new PointF(startX, 0);
            var tickEnd = new PointF(startX, 0);
            foreach (string label in labels)
            {
                tickStart.Y = onTop ? topTickStart : bottomTickStart;
                tickEnd.Y = onTop ? topTickEnd : bottomTickEnd;
                canvas.DrawLine(pen, tickStart, tickEnd);
                float labelY = onTop ? topTickEnd - LabelHeight : bottomTickEnd;

                canvas.DrawString(
                    label, font, brush,
                    new RectangleF(tickStart.X - labelWidth / 2, labelY, labelWidth, LabelHeight),
                    format);

                if (scale.LabelPlacement == MapLabelPlacement.BothSides)
                    // switch sides for next label
                    onTop = !onTop;

                tickEnd.X = tickStart.X = tickStart.X + tickStep;
            }
        }
    }

    /// <summary>
    /// With BothSides, consecutive labels on the same side are two steps apart, so each label can
    /// be twice as wide as the step.
    /// </summary>
    private static float GetLabelWidth(MapLabelPlacement placement, float labelSpace)
    {
        if (placement != MapLabelPlacement.BothSides)
            return labelSpace;

        // if labels are placed in 2 lines
        return labelSpace * 2;
    }

    /// <summary>
    /// Corners run clockwise from top-left, so the interval outline is drawn as a closed polygon.
    /// </summary>
    private static PointF[] GetRectanglePoints(RectangleF rect)
    {
        PointF topLeft = new PointF(rect.Left, rect.Top),
            topRight = new PointF(rect.Left + rect.Width, rect.Top),
            bottomRight = new PointF(rect.Left + rect.Width, rect.Top + rect.Height),
            bottomLeft = new PointF(rect.Left, rect.Top + rect.Height);
        return new[] { topLeft, topRight, bottomRight, bottomLeft };
    }

    #endregion // Private Methods

    /// <summary>
    /// Used as the method group that formats each label value in GetLabels.
    /// </summary>
    private string FormatLabel(object value)
    {
        return FormatValue(value);
    }
}
}
