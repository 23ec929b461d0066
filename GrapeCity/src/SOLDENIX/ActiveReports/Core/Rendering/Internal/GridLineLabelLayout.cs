/*
 * Places and draws the text labels of map grid lines so that they do not overlap each other or
 * reserved labels. Render picks one shared cross-axis coordinate from the label position setting
 * by searching the transformed viewport with CurveExtremums. It then turns each line's position
 * into a label anchor, which is stored back on the line. A label is drawn only if it does not
 * overlap an earlier label, and each drawn label's rectangle is added to the clipping path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class GridLineLabelLayout
    {
        /// <summary>
        /// Rectangle in the scaler's input space whose edges bound every search for a label
        /// coordinate.
        /// </summary>
        private readonly RectangleF viewPortInTwips;
        private readonly IPointTransform scaler;

        public GridLineLabelLayout(RectangleF viewPortInTwips, IPointTransform scaler)
        {
            this.viewPortInTwips = viewPortInTwips;
            this.scaler = scaler;
        }

        public PointF Transform(PointF point)
        {
            // Runs one point through the batch transform and returns the single result.
            return scaler.Transform(new[] { point }).First();
        }

        public void Render(
            IDrawingCanvas canvas, 
            IList<MapViewportRenderer.GridLine> lines, 
            IMapGridLines gridLines, 
            bool isVertical, 
            IEnumerable<MapViewportRenderer.GridLine> reservedLabels, 
            RectangleF labelsBounds,
            PathEx clippingPath)
        {
            if (canvas == null)
                throw new ArgumentNullException(nameof(canvas));
            if (lines == null)
                throw new ArgumentNullException(nameof(lines));
            if (gridLines == null)
                throw new ArgumentNullException(nameof(gridLines));
            if (clippingPath == null)
                throw new ArgumentNullException(nameof(clippingPath));

            // Stops early because Max below would throw on an empty sequence.
            if (!lines.Any())
                return;
            var labelPosType = gridLines.LabelPosition;
            var font = gridLines.Style.CreateFontInfo();
            using var brush = canvas.CreateSolidBrush(gridLines.Style.Color.ToColor());
            // A null reservedLabels is treated as no reserved rectangles.
            var reserved = reservedLabels?.ToArray() ?? new MapViewportRenderer.GridLine[0];
            var labelWidthMax = lines.Max<MapViewportRenderer.GridLine>(a => a.LabelSize.Width);
            var labelHeightMax = lines.Max<MapViewportRenderer.GridLine>(a => a.LabelSize.Height);
            // Shrinks the bounds by half the largest label on each side so a label centred inside
            // stays within labelsBounds; e.g. bounds (0,0,1000,500) with largest label 200x40 give
            // (100,20,800,460).
            var labelRangeRect = new RectangleF(
                labelsBounds.Left + labelWidthMax / 2, labelsBounds.Top + labelHeightMax / 2,
                labelsBounds.Width - labelWidthMax, labelsBounds.Height - labelHeightMax);
            // For vertical lines the target screen Y is top plus height times the weight (Center
            // gives 20+460*0.5=250 above), and the search finds the input coordinate whose
            // transformed Y is closest to it; horizontal lines search the same way along X.
            var labelLongitude = isVertical ? GetLongitudeByLatitude(labelRangeRect.Top + labelRangeRect.Height * GetMapPosWeight(labelPosType), viewPortInTwips.Top, viewPortInTwips.Bottom, new[] { viewPortInTwips.Left, viewPortInTwips.Right }) : GetLatitudeByLongitude(labelRangeRect.Left + labelRangeRect.Width * GetMapPosWeight(labelPosType));
            for (int i = 0; i < lines.Count; i++)
            {
                var currentLine = lines[i];
                // Anchors that are already set are kept, so only lines without one are placed
                // here.
                if (!currentLine.LabelAnchor.HasValue)
                {
                    var labelLocationBase = isVertical ? new PointF((float)currentLine.Position, labelLongitude) : new PointF(labelLongitude, (float)currentLine.Position);
                    var labelLocation = Transform(labelLocationBase);
                    // Vertical labels are centred horizontally on their line but all use the
                    // largest height, so they share one top edge; horizontal labels share one left
                    // edge through the largest width.
                    var accordingX = (isVertical ? currentLine.LabelSize.Width : labelWidthMax) / 2F;
                    var accordingY = (isVertical ? labelHeightMax : currentLine.LabelSize.Height) / 2F;
                    currentLine.LabelAnchor = new PointF(labelLocation.X - accordingX, labelLocation.Y - accordingY);
                }

                var curLabelRect = new RectangleF(currentLine.LabelAnchor.Value.X, currentLine.LabelAnchor.Value.Y, currentLine.LabelSize.Width, currentLine.LabelSize.Height);
                // Only the lower edge is clamped, so a label can still run past the right or
                // bottom of labelsBounds.
                if (isVertical)
                    curLabelRect.Y = Math.Max(curLabelRect.Y, labelsBounds.Y);
                else
                    curLabelRect.X = Math.Max(curLabelRect.X, labelsBounds.X);
                // Earlier lines and reserved labels take priority, and a colliding label is
                // skipped without being moved; empty rectangles, such as labels never placed, are
                // ignored.
                if (!Intersects(curLabelRect, reserved.Select(a => a.LabelRect).Concat(lines.Take(i).Select(a => a.LabelRect)).Where(a => !a.IsEmpty)))
                {
                    currentLine.LabelRect = curLabelRect;
                    var stringFormat = new StringFormatEx
                    {
                        Alignment = StringAlignmentEx.Center,
                        LineAlignment = StringLineAlignmentEx.Center
                    };
                    canvas.DrawString(currentLine.Label, font, brush, currentLine.LabelRect, stringFormat);
                    // Adds the drawn label's area to the caller's clipping path.
                    clippingPath.AddRectangle(currentLine.LabelRect);
                }
            }
        }

        private float GetLongitudeByLatitude(float targetTwips, float minLongitude, float maxLongitude, float[] latitudes)
        {
            // Returned when no candidate gives a distance below float.MaxValue.
            var result = viewPortInTwips.Top;
            var min = float.MaxValue;
            foreach (var latitude in latitudes)
            {
                // Minimises the screen-Y distance along the given range for this fixed first
                // coordinate; the result's Y is compared as the distance and its X is kept as the
                // coordinate.
                var minLine = CurveExtremums.Min(minLongitude, maxLongitude, (twips) => Math.Abs(Transform(new PointF(latitude, twips)).Y - targetTwips), 1f);
                if (minLine.Y < min)
                {
                    min = minLine.Y;
                    result = minLine.X;
                }
            }

            return result;
        }

        private float GetLatitudeByLongitude(float longitude)
        {
            float bestLatitude = viewPortInTwips.Left;
            float bestDifference = float.MaxValue;
            // Splits the width into 100 steps, so 101 samples cover both edges.
            float step = (viewPortInTwips.Right - viewPortInTwips.Left) / 100;
            for (int i = 0; i <= 100; i++)
            {
                // Math.Min keeps float rounding in step*i from going past the right edge.
                float longitudeSample = (float)Math.Min(viewPortInTwips.Left + (step * i), viewPortInTwips.Right);
                var location = CurveExtremums.Extremums(viewPortInTwips.Top, viewPortInTwips.Bottom, twips => Transform(new PointF(longitudeSample, twips)).X, 10f, 1f)
                    .ToArray();
                // When no extremum is found, falls back to the transformed X at the point whose Y
                // is nearest the vertical middle of the viewport.
                var maxLatitude = location.Length == 0
                    ? Transform(new PointF(longitudeSample, GetLongitudeByLatitude(viewPortInTwips.Top + viewPortInTwips.Height / 2, viewPortInTwips.Top, viewPortInTwips.Bottom, new[] { longitudeSample }))).X
                    : location[0].Y;
                var difference = Math.Abs(maxLatitude - longitude);
                // The strict comparison keeps the first sample when differences tie.
                if (difference < bestDifference)
                {
                    bestDifference = difference;
                    bestLatitude = longitudeSample;
                }
            }

            return bestLatitude;
        }

        private static bool Intersects(RectangleF rectangle, IEnumerable<RectangleF> rectangles)
        {
            // Rectangles that only share an edge intersect in a zero-width rectangle, which
            // IsEmpty reports, so they do not count as overlapping.
            return rectangles.Any(a => !RectangleF.Intersect(a, rectangle).IsEmpty);
        }

        private static float GetMapPosWeight(MapLabelPositionType type)
        {
            switch (type)
            {
                case MapLabelPositionType.OneQuarter:
                    return .25F;
                case MapLabelPositionType.Center:
                    return .5F;
                case MapLabelPositionType.ThreeQuarters:
                    return .75F;
                case MapLabelPositionType.Far:
                    return 1F;
                default:
                    // Any other position, including the near one, puts labels at the start of the
                    // range.
                    return 0F;
            }
        }
    }
}
