/*
 * Holds one bar to draw, with its series, item index and anchor point, and orders bars so that
 * those farther from the observer come first; BarSeriesRendererBase draws in that sorted order.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal struct BarShape
    {
        public readonly ChartDrawable Shape;
        public readonly ChartSeries2 SeriesView;
        public readonly int ItemIndex;
        public readonly PointF Center;
        public BarShape(ChartDrawable shape, ChartSeries2 seriesView, int itemIndex, PointF center)
        {
            Shape = shape;
            SeriesView = seriesView;
            ItemIndex = itemIndex;
            Center = center;
        }
        public class Comparer : IComparer<BarShape>
        {
            readonly Vector3d centerPoint;
            public Comparer(Vector3d observerPosition, bool swapXY)
            {
                this.centerPoint = observerPosition;
                // When axes are swapped, the observer's X and Y trade places before any distance
                // is compared.
                if (swapXY)
                {
                    float oldX = centerPoint.X;
                    centerPoint.X = centerPoint.Y;
                    centerPoint.Y = oldX;
                }
            }
            public int Compare(BarShape shape1, BarShape shape2)
            {
                if (shape1.Shape == shape2.Shape)
                    return 0;
                if (shape1.Shape == null)
                    return -1;
                if (shape2.Shape == null)
                    return 1;

                int res;
                // Sorts by descending distance from the observer along X, then along Y. Example
                // with observer X 100: centers at X 20 and X 90 give distances 80 and 10, so the
                // bar at 20 sorts first. A null shape sorts before any non-null one.
                res = Math.Abs(shape2.Center.X - centerPoint.X).CompareTo(Math.Abs(shape1.Center.X - centerPoint.X));
                if (res == 0)
                    res = Math.Abs(shape2.Center.Y - centerPoint.Y).CompareTo(Math.Abs(shape1.Center.Y - centerPoint.Y));
                return res;
            }
        }
    }
}
