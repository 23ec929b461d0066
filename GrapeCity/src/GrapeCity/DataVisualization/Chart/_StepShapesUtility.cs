/*
 * Turns a series of chart points into step-line geometry, where each pair of neighbouring points
 * is joined by horizontal and vertical runs instead of a diagonal.
 * _interpolatePointDataValuesAsSegment does the geometry and returns one segment per pair of
 * points, or a single untouched segment when the aspect is not a step style.
 * _interpolatePointDataValues calls it and joins those segments into one polyline. The swapAxes
 * flag swaps the roles of x and y so the same step styles work when the value axis is horizontal.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
/// <summary>
/// Stateless helper; both methods are static and share no fields.
/// </summary>
public class _StepShapesUtility
{
    /// <summary>
    /// Joins the segments into one list. Neighbouring segments share an endpoint, so each segment
    /// gives all but its last point and only the very last point is added at the end.
    /// </summary>
    public static List<IPoint> _interpolatePointDataValues(List<IPoint> pointDataValues, LineAspect lineAspect, bool swapAxes)
    {
        var pointDataValueSegments = _interpolatePointDataValuesAsSegment(pointDataValues, lineAspect, swapAxes);
        var pointDataValuesResult = new List<IPoint>();
        for (var i = 0; i < pointDataValueSegments.Count; i++)
        {
            var segment = pointDataValueSegments[i];
            // Skipping the last point avoids doubling the shared endpoint. For points A, B, C
            // (StepLeft, not swapped), the segments [A,(A.x,B.y),B] and [B,(B.x,C.y),C] flatten to
            // A,(A.x,B.y),B,(B.x,C.y) before C is appended.
            for (var k = 0; k < segment.Count - 1; k++)
            {
                pointDataValuesResult.push(segment[k]);
            }
        }
        // With zero input points the only segment is empty, so nothing is appended and the result
        // is empty. With one point the loop adds nothing and this step returns that single point.
        if (pointDataValueSegments.Count > 0)
        {
            var lastSegment = pointDataValueSegments[pointDataValueSegments.Count - 1];
            if (lastSegment.Count > 0)
            {
                pointDataValuesResult.push(lastSegment[lastSegment.Count - 1]);
            }
        }
        return pointDataValuesResult;
    }

    /// <summary>
    /// Returns n-1 segments for n non-null points under a step aspect: three points each for left
    /// and right, four for center. Any other aspect returns one segment holding all the filtered
    /// points.
    /// </summary>
    public static List<List<IPoint>> _interpolatePointDataValuesAsSegment(List<IPoint> pointDataValues, LineAspect lineAspect, bool swapAxes)
    {
        // Null entries are dropped before pairing, so a null gap does not split the line; its
        // neighbours are joined directly.
        pointDataValues = pointDataValues.filter(p => p != null);
        // Zero or one point cannot form a pair, so the list is returned as a single segment of
        // that size.
        if (pointDataValues.Count <= 1)
        {
            var singleSegments = new List<List<IPoint>>();
            singleSegments.push(pointDataValues);
            return singleSegments;
        }
        // With swapped axes the step runs are mirrored. Swapped StepLeft builds the same corner as
        // unswapped StepRight, and the reverse.
        if (swapAxes)
        {
            switch (lineAspect)
            {
                case LineAspect.StepLeft:
                    {
                        var leftSteppedPointDataValues = new List<List<IPoint>>();
                        var leftSteppedPointDataValue = new List<IPoint>();
                        for (var i = 0; i < pointDataValues.Count - 1; i++)
                        {
                            leftSteppedPointDataValue.push(pointDataValues[i]);
                            // The corner takes the next point's x and the current point's y. For
                            // (10,0) to (20,5) the corner is (20,0).
                            leftSteppedPointDataValue.push(new Point(pointDataValues[i + 1].x, pointDataValues[i].y));
                            leftSteppedPointDataValue.push(pointDataValues[i + 1]);

                            leftSteppedPointDataValues.push(leftSteppedPointDataValue);
                            // A fresh list is made after each push so every segment is its own
                            // list. Reusing one list would make all segments alias the same
                            // growing list.
                            leftSteppedPointDataValue = new List<IPoint>();
                        }
                        return leftSteppedPointDataValues;
                    }
                case LineAspect.StepRight:
                    {
                        var rightSteppedPointDataValues = new List<List<IPoint>>();
                        var rightSteppedPointDataValue = new List<IPoint>();
                        for (var i = 0; i < pointDataValues.Count - 1; i++)
                        {
                            rightSteppedPointDataValue.push(pointDataValues[i]);
                            // The corner keeps the current x and moves to the next y. For (10,0)
                            // to (20,5) the corner is (10,5).
                            rightSteppedPointDataValue.push(new Point(pointDataValues[i].x, pointDataValues[i + 1].y));
                            rightSteppedPointDataValue.push(pointDataValues[i + 1]);

                            rightSteppedPointDataValues.push(rightSteppedPointDataValue);
                            rightSteppedPointDataValue = new List<IPoint>();
                        }
                        return rightSteppedPointDataValues;
                    }
                case LineAspect.StepCenter:
                    {
                        var centerSteppedPointDataValues = new List<List<IPoint>>();
                        var centerSteppedPointDataValue = new List<IPoint>();
                        var yCenter = 0.0;
                        for (var i = 0; i < pointDataValues.Count - 1; i++)
                        {
                            centerSteppedPointDataValue.push(pointDataValues[i]);
                            // Midpoint of the two y values: from y=10 to y=20 gives yCenter 15, so
                            // the path passes (x0,15) and then (x1,15).
                            yCenter = pointDataValues[i].y + (pointDataValues[i + 1].y - pointDataValues[i].y) / 2;
                            centerSteppedPointDataValue.push(new Point(pointDataValues[i].x, yCenter));
                            centerSteppedPointDataValue.push(new Point(pointDataValues[i + 1].x, yCenter));
                            centerSteppedPointDataValue.push(pointDataValues[i + 1]);

                            centerSteppedPointDataValues.push(centerSteppedPointDataValue);
                            centerSteppedPointDataValue = new List<IPoint>();
                        }
                        return centerSteppedPointDataValues;
                    }
                // Non-step aspects return the filtered points unchanged as one segment.
                default:
                    {
                        var segments = new List<List<IPoint>>();
                        segments.push(pointDataValues);
                        return segments;
                    }

            }
        }
        else
        {
            // Unswapped layout: x runs along the category axis, and the step changes y.
            switch (lineAspect)
            {
                case LineAspect.StepLeft:
                    {
                        var leftSteppedPointDataValues = new List<List<IPoint>>();
                        var leftSteppedPointDataValue = new List<IPoint>();
                        for (var i = 0; i < pointDataValues.Count - 1; i++)
                        {
                            leftSteppedPointDataValue.push(pointDataValues[i]);
                            // StepLeft rises at the current x first. For (0,10) to (4,20) the
                            // corner is (0,20).
                            leftSteppedPointDataValue.push(new Point(pointDataValues[i].x, pointDataValues[i + 1].y));
                            leftSteppedPointDataValue.push(pointDataValues[i + 1]);

                            leftSteppedPointDataValues.push(leftSteppedPointDataValue);
                            leftSteppedPointDataValue = new List<IPoint>();
                        }
                        return leftSteppedPointDataValues;
                    }
                case LineAspect.StepRight:
                    {
                        var rightSteppedPointDataValues = new List<List<IPoint>>();
                        var rightSteppedPointDataValue = new List<IPoint>();
                        for (var i = 0; i < pointDataValues.Count - 1; i++)
                        {
                            rightSteppedPointDataValue.push(pointDataValues[i]);
                            // StepRight moves along the current y first. For (0,10) to (4,20) the
                            // corner is (4,10).
                            rightSteppedPointDataValue.push(new Point(pointDataValues[i + 1].x, pointDataValues[i].y));
                            rightSteppedPointDataValue.push(pointDataValues[i + 1]);

                            rightSteppedPointDataValues.push(rightSteppedPointDataValue);
                            rightSteppedPointDataValue = new List<IPoint>();
                        }
                        return rightSteppedPointDataValues;
                    }
                case LineAspect.StepCenter:
                    {
                        var centerSteppedPointDataValues = new List<List<IPoint>>();
                        var centerSteppedPointDataValue = new List<IPoint>();
                        var xCenter = 0.0;
                        for (var i = 0; i < pointDataValues.Count - 1; i++)
                        {
                            centerSteppedPointDataValue.push(pointDataValues[i]);
                            // Midpoint of the two x values. For (0,10) to (4,20), xCenter is 2,
                            // giving (0,10),(2,10),(2,20),(4,20).
                            xCenter = pointDataValues[i].x + (pointDataValues[i + 1].x - pointDataValues[i].x) / 2;
                            centerSteppedPointDataValue.push(new Point(xCenter, pointDataValues[i].y));
                            centerSteppedPointDataValue.push(new Point(xCenter, pointDataValues[i + 1].y));
                            centerSteppedPointDataValue.push(pointDataValues[i + 1]);

                            centerSteppedPointDataValues.push(centerSteppedPointDataValue);
                            centerSteppedPointDataValue = new List<IPoint>();
                        }
                        return centerSteppedPointDataValues;

                    }
                // Same fallback as the swapped branch: one segment with all non-null points in
                // their original order.
                default:
                    {
                        var segments = new List<List<IPoint>>();
                        segments.push(pointDataValues);
                        return segments;
                    }

            }
        }
    }
}
}
