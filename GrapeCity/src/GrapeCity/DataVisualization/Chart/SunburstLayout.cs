/*
 * Lays out a hierarchy of points as concentric rings. covert sizes the rings from the tree's depth
 * and an optional offset, and LayoutLevel then walks each level recursively, giving every point a
 * center, its ring bounds, a start angle and a sweep. Each level's sweeps use the scale from
 * GetAngleScale, the bounds' Width divided by Padding, so a point's sweep grows with its value.
 * Top-level points have their center pushed out along their mid-angle by the offset length, and
 * their descendants reuse that shifted center.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class SunburstLayout
    {
        public void covert(IHierarchicalPointView value, double cx, double cy, double startAngle, double sweep, double innerRadius, double radius, double? offset, IRender render)
        {
            // A missing offset means no shift. The offset is a fraction of the band between
            // innerRadius and radius.
            if (!offset.HasValue)
            {
                offset = 0;
            }
            var levelCount = this.GetDepth(value._children) + 1;
            var offsetLength = (double)offset.Value * (radius - innerRadius);
            // The offset takes its share of the band first, and the rest is split evenly over the
            // levels. For example, radius 100, innerRadius 20, offset 0.25 and two levels below
            // the top give offsetLength 20, levelCount 3 and ringWidth (80 - 20) / 2 = 30.
            var ringWidth = (radius - innerRadius - offsetLength) / (levelCount - 1);
            var bounds = new HierarchicalBounds(value._children, cx, cy, startAngle, startAngle + sweep, innerRadius, innerRadius + ringWidth,
              0, value._value());
            this.LayoutLevel(bounds, render, offsetLength, ringWidth, this.GetAngleScale(bounds));
        }

        /// <summary>
        /// Counts the levels under a list. A null or empty list gives 0, a list of leaves gives 1,
        /// and each list adds one to its deepest child's count.
        /// </summary>
        private double GetDepth(List<IHierarchicalPointView> points)
        {
            if (points == null)
            {
                return 0;
            }
            if (points.Count <= 0)
            {
                return 0;
            }
            double depth = 0;
            int index = 0;
            double childDepth = default;
            while (index < points.Count)
            {
                childDepth = this.GetDepth(points[index]._children);
                if (depth < childDepth)
                {
                    depth = childDepth;
                }
                index++;
            }
            return depth = depth + 1;
        }

        private void LayoutLevel(HierarchicalBounds bounds, IRender render, double offsetLength, double ringWidth, double angleScale)
        {
            ISunburstPointView pointView = default;
            double centerX = default, centerY = default;
            double angle = bounds.Left();
            var index = 0;
            System.Nullable<double> pointValue = default;
            double pointSweep = default;

            while (index < bounds.Points().Count)
            {
                pointView = bounds.Points()[index] as ISunburstPointView;
                pointValue = pointView._value();
                // A point with no value gets a zero sweep, but it and its children are still laid
                // out.
                if (!pointValue.HasValue)
                {
                    pointValue = 0;
                }
                pointSweep = (double)pointValue.Value * angleScale;
                centerX = bounds.Gutter();
                centerY = bounds.Extent();
                // Only bounds built with level 0 shift their points, each along the middle of its
                // own slice.
                if (bounds.Weight() == 0)
                {
                    centerX = bounds.Gutter() + offsetLength * Math.cos(angle + pointSweep / 2);
                    centerY = bounds.Extent() + offsetLength * Math.sin(angle + pointSweep / 2);
                }

                pointView.layout(new Point(centerX, centerY), bounds.Top(), bounds.Bottom(), angle, pointSweep);
                if (pointView._children.Count > 0)
                {
                    var childBounds = new HierarchicalBounds(pointView._children, centerX, centerY, angle, angle + pointSweep, bounds.Top(),
                        bounds.Top() + ringWidth, bounds.Weight() + 1, pointView._value());
                    this.LayoutLevel(childBounds, render, offsetLength, ringWidth, this.GetAngleScale(childBounds));
                }
                // Siblings are placed back to back, each starting at the angle where the previous
                // one ended.
                angle = angle + pointSweep;
                index++;
            }
        }

        private double GetAngleScale(HierarchicalBounds bounds)
        {
            // Guards the division: a zero Padding gives a zero scale, so every point at that level
            // gets a zero sweep.
            if (bounds.Padding() == 0)
            {
                return 0;
            }
            return bounds.Width() / bounds.Padding();
        }
    }

}
