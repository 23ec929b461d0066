/*
 * Lays out the data labels of a pie-style radial plot. It wraps each visible point label, places
 * it, then moves outside labels that overlap along the pie's edge and adds leader lines to them.
 * _layoutDataLabelViewList drives the whole process. GroupOverlappingLabels builds runs of
 * touching outside labels, and ResolveOverlaps spreads each run around a middle pivot through
 * SpreadLabels and TryShiftLabel. RestoreRotatedRectangles rolls a failed spread back to the
 * snapshot that ResolveOverlaps takes at its start. All moves act on each wrapper's rotated
 * rectangle and reach the label views only in ApplyLayout at the end.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LibreOfficePiePlotDataLabelViewLayout<TPlotView> : _RadialCartesianPlotDataLabelViewListLayoutPolicy<TPlotView> where TPlotView : IBarCartesianPlotView
    {
        /// <summary>
        /// Read once in the constructor. It is both the area that a shifted label must stay inside
        /// and the source of the center used to pick shift directions.
        /// </summary>
        private readonly IRectangle plotRectangle;

        public _LibreOfficePiePlotDataLabelViewLayout(TPlotView plotView) : base(plotView)
        {
            this.plotRectangle = plotView._rectangle();
        }

        public override void _layoutDataLabelViewList(IRender render, List<IDataLabelView> labels, IRenderContext context)
        {
            List<_RadialBarDataLabelViewEx> allLabels;
            List<_RadialBarDataLabelViewEx> outsideLabels;
            List<_RadialBarDataLabelViewExGroup> groups;
            double attempts;
            List<IDataLabelView>.Enumerator labelEnumerator;
            _RadialBarDataLabelViewEx labelEx;
            List<_RadialBarDataLabelViewEx>.Enumerator outsideEnumerator;
            _RadialBarDataLabelViewEx outsideLabel;
            double lineX;
            double lineY;
            IPoint linePoint;

            // CompareBySweep returns the second sweep minus the first, which is the reverse of
            // CompareByStartAngle's order. The comparer delegate is created on first use and
            // cached in a static field.
            labels = GrapeCity.DataVisualization.TypeScript.ArrayExtension.sort<IDataLabelView>(labels, LabelComparers.SweepComparison ?? (LabelComparers.SweepComparison = new Func<IDataLabelView, IDataLabelView, double>(LabelComparers.Instance.CompareBySweep)));

            allLabels = new List<_RadialBarDataLabelViewEx>();

            for (labelEnumerator = labels.GetEnumerator(); labelEnumerator.MoveNext(); )
            {
                IDataLabelView label = labelEnumerator.Current;
                // Labels whose point view is hidden get null here and are left out of all later
                // steps, including ApplyLayout.
                labelEx = this.CreateLabelEx(label);

                if ((labelEx != null))
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<_RadialBarDataLabelViewEx>(allLabels, new _RadialBarDataLabelViewEx[]{labelEx}
                    );
                    // This is called after the push, so the list it receives holds this label and
                    // every label already placed before it in sweep order.
                    labelEx._setSmartLabelPosition(render, allLabels);
                }
            }

            // Only labels at LabelPosition.Outside take part in overlap handling. Sorting them by
            // start angle makes list order follow the pie, and the getNext and getPrevious walks
            // below step through the pie in that order.
            outsideLabels = GrapeCity.DataVisualization.TypeScript.ArrayExtension.sort<_RadialBarDataLabelViewEx>(
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.filter<_RadialBarDataLabelViewEx>(allLabels, LabelComparers.IsOutsideFilter ?? (LabelComparers.IsOutsideFilter = new Func<_RadialBarDataLabelViewEx, bool>(LabelComparers.Instance.IsOutsideLabel))),
                LabelComparers.StartAngleComparison ?? (LabelComparers.StartAngleComparison = new Func<_RadialBarDataLabelViewEx, _RadialBarDataLabelViewEx, double>(LabelComparers.Instance.CompareByStartAngle)));

            // If the plot's diagonal is at most 1, the method returns before grouping and before
            // ApplyLayout, so no label view is laid out on that call. For example, a 0.6 by 0.6
            // plot has a diagonal of about 0.85.
            if (((GrapeCity.DataVisualization.TypeScript.Math.abs(GrapeCity.DataVisualization.TypeScript.Math.sqrt((GrapeCity.DataVisualization.TypeScript.Math.pow(this.plotRectangle.width, 2) + GrapeCity.DataVisualization.TypeScript.Math.pow(this.plotRectangle.height, 2))))) <= 1))
            {
                return;
            }

            // Groups are built once from the start positions and are not rebuilt between the
            // passes below.
            groups = this.GroupOverlappingLabels(outsideLabels);
            // ResolveOverlaps returns false only when there are fewer than two outside labels.
            // Otherwise the counter ends the loop: attempts runs from 100 down to 0, so
            // ResolveOverlaps is called 101 times.
            attempts = 100;

            while (this.ResolveOverlaps(this.plotRectangle, groups, outsideLabels))
            {
                if (attempts <= 0)
                {
                    break;
                }

                attempts = attempts - 1;
            }

            for (outsideEnumerator = outsideLabels.GetEnumerator(); outsideEnumerator.MoveNext(); )
            {
                outsideLabel = outsideEnumerator.Current;
                // The leader line's end starts at the label's center. At most one coordinate is
                // then moved to the edge of the bounding box that faces the start point.
                lineX = outsideLabel._getRotatedRectangle().center.x;
                lineY = outsideLabel._getRotatedRectangle().center.y;

                // The branches are tested in order, so horizontal placement wins. A start point
                // left of the box gives (left, center y). A start point inside the box matches no
                // branch, so the end stays at the center.
                if (((outsideLabel._startPoint.x <= outsideLabel._getRotatedRectangle().getBoundRectangle().left)))
                {
                    lineX = outsideLabel._getRotatedRectangle().getBoundRectangle().left;
                }
                else if (((outsideLabel._startPoint.x >= outsideLabel._getRotatedRectangle().getBoundRectangle().right)))
                {
                    lineX = outsideLabel._getRotatedRectangle().getBoundRectangle().right;
                }
                else if (((outsideLabel._startPoint.y <= outsideLabel._getRotatedRectangle().getBoundRectangle().top)))
                {
                    lineY = outsideLabel._getRotatedRectangle().getBoundRectangle().top;
                }
                else if (((outsideLabel._startPoint.y >= outsideLabel._getRotatedRectangle().getBoundRectangle().bottom)))
                {
                    lineY = outsideLabel._getRotatedRectangle().getBoundRectangle().bottom;
                }

                linePoint = new Point(lineX, lineY);

                // A line is set only when its end moved off the center. Labels whose start point
                // lies within their box keep their existing linePoints.
                if (!((outsideLabel._getRotatedRectangle().center.equalsWith(linePoint))))
                {
                    outsideLabel.linePoints = new List<IPoint>()
                    {
                    outsideLabel._startPoint,
                    linePoint
                    }

                    ;
                }
            }

            // This covers every visible label, not just the outside ones. Inside labels keep the
            // position that _setSmartLabelPosition gave them.
            this.ApplyLayout(render, allLabels, context);
        }

        private IPoint GetCenter()
        {
            return this.plotRectangle.center;
        }

        /// <summary>
        /// Splits the start-angle-ordered labels into runs in which each label intersects the next
        /// one. A run closes at the first label that does not touch its next. For labels A,B,C,D
        /// where A meets B, D meets A, and there are no other contacts, the loop makes [A,B] and
        /// [C] and leaves [D].
        /// </summary>
        private List<_RadialBarDataLabelViewExGroup> GroupOverlappingLabels(List<_RadialBarDataLabelViewEx> labels)
        {
            _RadialBarDataLabelViewEx label;
            List<_RadialBarDataLabelViewEx> currentItems;
            int index;
            double count = (labels.Count);
            List<_RadialBarDataLabelViewExGroup> groups = new List<_RadialBarDataLabelViewExGroup>();

            if (((count > 1)))
            {
                currentItems = new List<_RadialBarDataLabelViewEx>();

                for (index = 0; index < count; index++)
                {
                    label = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_RadialBarDataLabelViewEx>(labels, index);
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<_RadialBarDataLabelViewEx>(currentItems, new _RadialBarDataLabelViewEx[]{label}
                    );

                    // getNext is also called on the last label, so the final run can continue into
                    // the first label of the list.
                    if (!(_ShapeUtil._whetherIntersect(label._getRotatedRectangle(), label.getNext(labels)._getRotatedRectangle())))
                    {
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<_RadialBarDataLabelViewExGroup>(groups, new _RadialBarDataLabelViewExGroup[]{new _RadialBarDataLabelViewExGroup(currentItems)}
                        );
                        currentItems = new List<_RadialBarDataLabelViewEx>();
                    }
                }

                if (((currentItems.Count > 0)))
                {
                    // No run ever closed, meaning each label met its next, so the whole list
                    // becomes one group.
                    if (((groups.Count <= 0)))
                    {
                        return new List<_RadialBarDataLabelViewExGroup>()
                        {
                        new _RadialBarDataLabelViewExGroup(labels)
                        }

                        ;
                    }

                    // The leftover run is placed ahead of the first group's items. In the A,B,C,D
                    // example the groups become [D,A,B] and [C].
                    currentItems = GrapeCity.DataVisualization.TypeScript.ArrayExtension.concat<_RadialBarDataLabelViewEx>(currentItems, GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_RadialBarDataLabelViewExGroup>(groups, 0).items());
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.@set<_RadialBarDataLabelViewExGroup>(groups, 0, new _RadialBarDataLabelViewExGroup(currentItems));
                }
            }
            else if (((count > 0)))
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<_RadialBarDataLabelViewExGroup>(groups, new _RadialBarDataLabelViewExGroup[]{new _RadialBarDataLabelViewExGroup(labels)}
                );
            }

            return groups;
        }

        /// <summary>
        /// Returns false only when there are fewer than two labels. Otherwise it returns true
        /// whether or not any overlap remains, so the caller's loop relies on its own counter to
        /// stop.
        /// </summary>
        private bool ResolveOverlaps(IRectangle bounds, List<_RadialBarDataLabelViewExGroup> groups, List<_RadialBarDataLabelViewEx> labels)
        {
            _RadialBarDataLabelViewEx lastLabel;
            _RadialBarDataLabelViewEx current;

            if (((labels.Count < 2)))
            {
                return (false);
            }

            lastLabel = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_RadialBarDataLabelViewEx>(labels, labels.Count - 1);
            current = lastLabel;

            // Snapshots every label's rotated rectangle before moving anything. The loop starts at
            // the last label and ends only when getNext leads back to it.
            do
            {
                current._setPreviousRotatedRectangle((((current._getRotatedRectangle().clone())) as _RectangleShape));
                current = current.getNext(labels);
            }
            while (!object.ReferenceEquals(current, lastLabel));

            foreach (_RadialBarDataLabelViewExGroup group in groups)
            {
                _RadialBarDataLabelViewEx first = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_RadialBarDataLabelViewEx>(group.items(), 0);
                _RadialBarDataLabelViewEx last = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_RadialBarDataLabelViewEx>(group.items(), group.items().Count - 1);
                _RadialBarDataLabelViewEx pivot = first;
                double count = 1;
                double half;
                bool isOdd;

                current = first;

                // Counts the labels from first to last, both ends included, by walking getNext. In
                // the [D,A,B] example this gives 3.
                while (!object.ReferenceEquals(current, last))
                {
                    count++;
                    current = current.getNext(labels);
                }

                // half is count/2 rounded up. It sets the pivot: for 5 labels the pivot is the
                // third, for 4 it is the second, and for 1 or 2 it is the first.
                half = GrapeCity.DataVisualization.TypeScript.Math.floor((count / 2));
                isOdd = !((count % 2 == 0));

                if (isOdd)
                {
                    half++;
                }

                if (half > 1)
                {
                    current = first;

                    while ((half = half - 1) > 0)
                    {
                        current = current.getNext(labels);
                    }

                    pivot = current;
                }

                // The first attempt stops and rolls back at any move that would leave the plot.
                // The forced retry keeps every move that fits and leaves the other labels where
                // they are.
                if (!this.SpreadLabels(first, last, pivot, isOdd, false, bounds, labels))
                {
                    this.SpreadLabels(first, last, pivot, isOdd, true, bounds, labels);
                }
            }

            foreach (_RadialBarDataLabelViewExGroup group in groups)
            {
                _RadialBarDataLabelViewExGroup next = group.getNext(groups);
                _RadialBarDataLabelViewExGroup previous;

                // Overlap between neighbouring groups is handled with a half-shift spread from
                // this group's last label to the next group's last label, pivoting on this group's
                // last label.
                if (group._isOverlapWith(next, true))
                {
                    _RadialBarDataLabelViewEx lastOfGroup = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_RadialBarDataLabelViewEx>(group.items(), group.items().Count - 1);
                    _RadialBarDataLabelViewEx lastOfNext = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_RadialBarDataLabelViewEx>(next.items(), next.items().Count - 1);

                    if (!this.SpreadLabels(lastOfGroup, lastOfNext, lastOfGroup, true, false, bounds, labels))
                    {
                        this.SpreadLabels(lastOfGroup, lastOfNext, lastOfGroup, true, true, bounds, labels);
                    }
                }

                previous = group.getPrevious(groups);

                // The same check is made toward the previous group. Here the spread runs from that
                // group's first label to this group's first label, pivoting on this group's first
                // label.
                if (group._isOverlapWith(previous, false))
                {
                    _RadialBarDataLabelViewEx firstOfPrevious = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_RadialBarDataLabelViewEx>(previous.items(), 0);
                    _RadialBarDataLabelViewEx firstOfGroup = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_RadialBarDataLabelViewEx>(group.items(), 0);

                    if (!this.SpreadLabels(firstOfPrevious, firstOfGroup, firstOfGroup, true, false, bounds, labels))
                    {
                        this.SpreadLabels(firstOfPrevious, firstOfGroup, firstOfGroup, true, true, bounds, labels);
                    }
                }
            }

            return (true);
        }

        /// <summary>
        /// Moves labels away from pivot: forward through last with positive offsets, then backward
        /// through first with negative offsets. When halfShift is true the pivot itself is never
        /// moved. When it is false the pivot is moved only in the backward pass, and the label
        /// after it moves forward by half the gap. Returns false after rolling back if a move fails
        /// and force is false.
        /// </summary>
        private bool SpreadLabels(_RadialBarDataLabelViewEx first, _RadialBarDataLabelViewEx last, _RadialBarDataLabelViewEx pivot, bool halfShift, bool force, IRectangle bounds, List<_RadialBarDataLabelViewEx> labels)
        {
            _RadialBarDataLabelViewEx backwardStart;
            _RadialBarDataLabelViewEx forwardStart;
            _RadialBarDataLabelViewEx current;
            _RadialBarDataLabelViewEx other;

            if (halfShift)
            {
                backwardStart = pivot.getPrevious(labels);
            }
            else
            {
                backwardStart = pivot;
            }

            forwardStart = pivot.getNext(labels);

            // Runs from the label after the pivot up to and including last. Each label is pushed
            // clear of every label from the one before forwardStart up to the one just before it.
            for (current = forwardStart; !object.ReferenceEquals(current.getPrevious(labels), last); current = current.getNext(labels))
            {
                for (other = forwardStart.getPrevious(labels); !object.ReferenceEquals(other, current); other = other.getNext(labels))
                {
                    if (!this.TryShiftLabel(current, other, bounds, (halfShift ? false : object.ReferenceEquals(current, forwardStart)), true) && !force)
                    {
                        // Resets every label to the snapshot taken at the start of
                        // ResolveOverlaps. This also undoes moves already made for earlier groups
                        // in the same pass.
                        this.RestoreRotatedRectangles(labels);

                        return (false);
                    }
                }
            }

            // Runs from backwardStart back to and including first. Each label is checked against
            // the labels from the one two past the pivot, stepping back to the one just after it.
            for (current = backwardStart; !object.ReferenceEquals(current.getNext(labels), first); current = current.getPrevious(labels))
            {
                for (other = forwardStart.getNext(labels); !object.ReferenceEquals(other, current); other = other.getPrevious(labels))
                {
                    if (!this.TryShiftLabel(current, other, bounds, false, false) && !force)
                    {
                        this.RestoreRotatedRectangles(labels);

                        return (false);
                    }
                }
            }

            return (true);
        }

        /// <summary>
        /// Moves label sideways along the pie's edge until its box no longer overlaps other's,
        /// unless the move would leave bounds. Returns true when there was no overlap or the move
        /// was made, and false when the label stayed because it would have left the area.
        /// </summary>
        private bool TryShiftLabel(_RadialBarDataLabelViewEx label, _RadialBarDataLabelViewEx other, IRectangle bounds, bool halfShift, bool forward)
        {
            double widthStep = (bounds.width / 100);
            double heightStep = (bounds.height / 100);
            IRectangle overlap;
            double directionX;
            double directionY;
            bool useWidth;
            double offset;
            _RectangleShape shape;
            IRectangle movedBounds;

            // Returns true right away when the labels do not touch, which counts as success
            // without any move.
            if (!(this.AreIntersecting(label, other)))
            {
                return (true);
            }

            _RectangleShape labelShape = label._getRotatedRectangle();
            _RectangleShape otherShape = other._getRotatedRectangle();
            overlap = _RectangleUtility._intersectionOfRectangle(new IRectangle[]{labelShape.getBoundRectangle(), otherShape.getBoundRectangle()}
            );
            IPoint startPoint = label._startPoint;
            IPoint center = this.GetCenter();
            // The unit vector from the plot center to the label's start point is turned a quarter
            // turn into (-deltaY, deltaX), which is tangent to the circle. A start point straight
            // right of the center gives the direction (0, 1).
            double deltaX = (startPoint.x - center.x);
            double deltaY = (startPoint.y - center.y);
            double distance = GrapeCity.DataVisualization.TypeScript.Math.sqrt((GrapeCity.DataVisualization.TypeScript.Math.pow(deltaX, 2) + GrapeCity.DataVisualization.TypeScript.Math.pow(deltaY, 2)));
            deltaX /= distance;
            deltaY /= distance;
            directionX = (-deltaY);
            directionY = (deltaX);
            // The overlap is measured along the axis the tangent mostly follows. In the example
            // above that is the height axis, because |0| is not greater than |1|.
            useWidth = (GrapeCity.DataVisualization.TypeScript.Math.abs(directionX) > GrapeCity.DataVisualization.TypeScript.Math.abs(directionY));
            offset = useWidth ? overlap.width : overlap.height;
            // A margin of 1% of the bounds is added. With bounds 400 by 300 and an overlap height
            // of 10, offset = 10 + 3 = 13, or 6.5 with halfShift, and -13 when moving backward.
            offset += useWidth ? widthStep : heightStep;

            if (halfShift)
            {
                offset /= 2;
            }

            if (!(forward))
            {
                offset *= -1;
            }

            shape = label._getRotatedRectangle();
            // The move is tried first on a copy, so a label that would leave bounds is not moved
            // at all.
            _RectangleShape movedShape = ((((shape.clone())) as _RectangleShape));
            movedShape._translate((offset * directionX), (offset * directionY));
            movedBounds = movedShape.getBoundRectangle();

            if (movedBounds.right > bounds.right || movedBounds.bottom > bounds.bottom || movedBounds.top < bounds.top || movedBounds.left < bounds.left)
            {
                return (false);
            }

            // Only after the bounds check passes is the label's own shape moved.
            shape._translate((offset * directionX), (offset * directionY));

            return (true);
        }

        private void RestoreRotatedRectangles(List<_RadialBarDataLabelViewEx> labels)
        {
            for (List<_RadialBarDataLabelViewEx>.Enumerator enumerator = labels.GetEnumerator(); enumerator.MoveNext(); )
            {
                _RadialBarDataLabelViewEx label = enumerator.Current;
                label._setRotatedRectangle(label._getPreviousRotatedRectangle());
            }
        }

        private bool AreIntersecting(_RadialBarDataLabelViewEx first, _RadialBarDataLabelViewEx second)
        {
            // A missing label counts as not overlapping.
            if ((first == null) || (second == null))
            {
                return (false);
            }

            return (_ShapeUtil._whetherIntersect(first._getRotatedRectangle(), second._getRotatedRectangle()));
        }

        private _RadialBarDataLabelViewEx CreateLabelEx(IDataLabelView label)
        {
            if (!((((label as IPointDataLabelView)))._getPointView()._isVisible()))
            {
                return null;
            }

            // The wrapper is built from the view cast to _RadialBarDataLabelView.
            return new _RadialBarDataLabelViewEx((label as _RadialBarDataLabelView));
        }

        /// <summary>
        /// Writes the final results onto each wrapped view: leader line, text angle and text
        /// location from the rotated shape. The layout rectangle is centered on that shape with its
        /// unrotated size. For a center of (100, 50) and a size of 40 by 20, the rectangle is (80,
        /// 40, 40, 20).
        /// </summary>
        private void ApplyLayout(IRender render, List<_RadialBarDataLabelViewEx> labels, IRenderContext context)
        {
            for (List<_RadialBarDataLabelViewEx>.Enumerator enumerator = labels.GetEnumerator(); enumerator.MoveNext(); )
            {
                _RadialBarDataLabelViewEx label = enumerator.Current;
                label._dataLabelView().linePoints = label.linePoints;
                _RectangleShape shape = label._getRotatedRectangle();
                label._dataLabelView()._setTextAngle(shape.angle);
                label._dataLabelView()._setTextLocation(shape.center);
                Rect layoutRect = new Rect((shape.center.x - shape.size.width / 2), (shape.center.y - shape.size.height / 2), shape.size.width, shape.size.height);
                label._dataLabelView()._layout(render, layoutRect, context);
            }
        }

        /// <summary>
        /// Holds the sort and filter callbacks as instance methods on one shared Instance. The
        /// static delegate fields start null and are filled on first use in
        /// _layoutDataLabelViewList.
        /// </summary>
        [Serializable]
        private sealed class LabelComparers
        {
            public static readonly _LibreOfficePiePlotDataLabelViewLayout<TPlotView>.LabelComparers Instance = new _LibreOfficePiePlotDataLabelViewLayout<TPlotView>.LabelComparers();
            public static Func<IDataLabelView, IDataLabelView, double> SweepComparison;
            public static Func<_RadialBarDataLabelViewEx, bool> IsOutsideFilter;
            public static Func<_RadialBarDataLabelViewEx, _RadialBarDataLabelViewEx, double> StartAngleComparison;

            /// <summary>
            /// Both labels are cast to IPointDataLabelView and their point views to
            /// IBarRadialCartesianPointView. The result is the second sweep minus the first.
            /// </summary>
            internal double CompareBySweep(IDataLabelView first, IDataLabelView second)
            {
                IPointDataLabelView firstLabel = (first as IPointDataLabelView);
                IPointDataLabelView secondLabel = (second as IPointDataLabelView);
                IBarRadialCartesianPointView firstPoint = ((firstLabel._getPointView() as IBarRadialCartesianPointView));
                IBarRadialCartesianPointView secondPoint = ((secondLabel._getPointView() as IBarRadialCartesianPointView));

                return ((secondPoint._getSweep() - firstPoint._getSweep()));
            }

            internal bool IsOutsideLabel(_RadialBarDataLabelViewEx label)
            {
                return (((label._getLabelPosition() == LabelPosition.Outside)));
            }

            /// <summary>
            /// The result is the first start angle minus the second, taken from each wrapper's
            /// point view.
            /// </summary>
            internal double CompareByStartAngle(_RadialBarDataLabelViewEx first, _RadialBarDataLabelViewEx second)
            {
                IBarRadialCartesianPointView firstPoint = ((first._dataLabelView()._getPointView() as IBarRadialCartesianPointView));
                IBarRadialCartesianPointView secondPoint = ((second._dataLabelView()._getPointView() as IBarRadialCartesianPointView));

                return ((firstPoint._getStartAngle() - secondPoint._getStartAngle()));
            }
        }
    }
}
