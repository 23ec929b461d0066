/*
 * Treats a run of radial-bar data labels as one arc whose sweep is the sum of its point views'
 * sweeps and whose start is the first label's start angle. _spreadLabels fixes the middle label or
 * labels, then places each side outward from the middle through PlaceLabels. _push moves the group
 * by an angle through LayoutLabels, which pops one label at a time and recurses to move the rest
 * when it cannot fit. The static helpers snapshot, read, apply and restore label positions. Each
 * label's backup state, skipProcess flag and cacheFailedPoints dictionary are shared state that
 * these steps read and reset.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;
using GrapeCity.DataVisualization.TypeScript;
using System.Runtime.Remoting;
namespace GrapeCity.DataVisualization.Chart
{
    #pragma warning disable 1591

    /// <summary>
    /// Each label in the list gets a back-reference to its group when the group is built, so one
    /// label should belong to only one group at a time.
    /// </summary>
    public class _RadialBarDataLabelViewExGroup
    {
        /// <summary>
        /// Holds the caller's list itself, so later changes to that list show up here, while sweep
        /// and start angle stay as computed at construction.
        /// </summary>
        private readonly System.Collections.Generic.List<_RadialBarDataLabelViewEx> _items;
        private readonly double _sweep;
        private readonly double _startAngle;
        /// <summary>
        /// A null or empty list throws AssertError with InvalidArgument, so every built group has
        /// at least one label.
        /// </summary>
        public _RadialBarDataLabelViewExGroup(System.Collections.Generic.List<_RadialBarDataLabelViewEx> items)
        {
            if (items != null)
            {
                if (items.Count > 0)
                {
                    _items = items;
                    double totalSweep = 0;
                    foreach (_RadialBarDataLabelViewEx labelView in items)
                    {
                        // Each label's point view is taken as IBarRadialCartesianPointView to read
                        // its sweep.
                        IBarRadialCartesianPointView pointView = labelView._dataLabelView()._getPointView() as IBarRadialCartesianPointView;
                        totalSweep += pointView._getSweep();
                        // Sets the label's back-reference to this group during the same pass that
                        // adds up the sweep.
                        labelView.group = this;
                    }

                    this._sweep = totalSweep;
                    // Start angle comes from the first label only. For example, sweeps 0.3 and 0.5
                    // with a first start of 1.0 give sweep 0.8 and start 1.0.
                    this._startAngle = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(items, 0).startAngle();
                    return;
                }
            }

            throw new AssertError(ErrorCode.InvalidArgument, new object[] { items });
        }

        public double sweep()
        {
            return this._sweep;
        }

        public double startAngle()
        {
            return this._startAngle;
        }

        public double angle()
        {
            // Midpoint of the arc, start plus half the sweep, wrapped by the remainder with
            // _Utility._PI2. With start 1.0 and sweep 0.8 this is 1.4 before wrapping.
            return (this._startAngle + this._sweep / 2) % _Utility._PI2;
        }

        public System.Collections.Generic.List<_RadialBarDataLabelViewEx> items()
        {
            return _items;
        }

        public System.Collections.Generic.List<_RadialBarDataLabelViewEx> getItemsNeedConsiderCheck()
        {
            // Leaves out labels flagged skipProcess, which PlaceLabels sets when it cannot place a
            // label, so overlap checks and pushes ignore them.
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.filter(_items, labelView => !labelView.skipProcess);
        }

        /// <summary>
        /// Splits a list at floor((count + 1) / 2), so an odd count gives the extra label to the
        /// first half. Five labels split as 0..2 and 3..4, four labels as 0..1 and 2..3.
        /// </summary>
        private static System.Collections.Generic.List<_RadialBarDataLabelViewEx> GetHalf(System.Collections.Generic.List<_RadialBarDataLabelViewEx> labels, bool firstHalf)
        {
            double count = labels.Count;
            // With zero or one label both halves are a copy of the whole list.
            if (!(count > 1))
            {
                return GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(labels);
            }

            int half = (int)GrapeCity.DataVisualization.TypeScript.Math.floor((count + 1) / 2);
            if (firstHalf)
            {
                return GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(labels, 0, half);
            }

            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(labels, half);
        }

        /// <summary>
        /// Tests whether the trailing half of one group collides with the leading half of the next.
        /// When clockwise, this group's second half is checked against the other's first half. When
        /// not, the roles swap.
        /// </summary>
        public bool _isOverlapWith(_RadialBarDataLabelViewExGroup otherGroup, bool clockwise)
        {
            // Works on copies of the unskipped labels, so the swap and the reverse below leave the
            // groups' lists untouched.
            var ownItems = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(getItemsNeedConsiderCheck());
            var otherItems = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(otherGroup.getItemsNeedConsiderCheck());
            if (!clockwise)
            {
                System.Collections.Generic.List<_RadialBarDataLabelViewEx> swap = ownItems;
                ownItems = otherItems;
                otherItems = swap;
            }

            System.Collections.Generic.List<_RadialBarDataLabelViewEx> checkedItems = GetHalf(ownItems, false);
            // Reversed so the labels at the end of the half, nearest the other group, are tested
            // first and the loop can return early.
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.reverse(checkedItems);
            System.Collections.Generic.List<_RadialBarDataLabelViewEx> otherHalf = GetHalf(otherItems, true);
            foreach (_RadialBarDataLabelViewEx labelView in checkedItems)
            {
                var rotatedRect = labelView._getRotatedRectangle();
                var linePoints = labelView.linePoints;
                // A label counts as overlapping when any label in the other half crosses its
                // rotated rectangle or its connecting line points, using the line width of the
                // label being checked.
                if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.some(otherHalf, other => other._intersectsWithRotatedRectangleAndLines(rotatedRect, linePoints, labelView.connectingLineWidth())))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Treats the sorted list as a ring, so the last group's next is the first. For three
        /// groups, index 2 gives index 0. Returns null when this group is not in the list.
        /// </summary>
        public _RadialBarDataLabelViewExGroup getNext(System.Collections.Generic.List<_RadialBarDataLabelViewExGroup> sortedGroups)
        {
            double index = GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(sortedGroups, this);
            if (index != -1)
            {
                if (index == sortedGroups.Count - 1)
                {
                    return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sortedGroups, 0);
                }

                return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sortedGroups, index + 1);
            }

            return null;
        }

        /// <summary>
        /// Ring step backward, so index 0 gives the last group. Returns null when this group is not
        /// in the list.
        /// </summary>
        public _RadialBarDataLabelViewExGroup getPrevious(System.Collections.Generic.List<_RadialBarDataLabelViewExGroup> sortedGroups)
        {
            double index = GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(sortedGroups, this);
            if (index != -1)
            {
                if (index == 0)
                {
                    return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sortedGroups, sortedGroups.Count - 1);
                }

                return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sortedGroups, index - 1);
            }

            return null;
        }

        /// <summary>
        /// Asks each label to save its current position so a failed attempt can be undone by
        /// _restoreLabels. A null list does nothing.
        /// </summary>
        public static void _backupLabels(System.Collections.Generic.List<_RadialBarDataLabelViewEx> labels)
        {
            if (labels != null)
            {
                foreach (var labelView in labels)
                {
                    labelView._backupLabelInformation();
                }
            }
        }

        /// <summary>
        /// A null list gives a new empty list, not null.
        /// </summary>
        public static System.Collections.Generic.List<_LabelPositionInformation> _getLabelInformations(System.Collections.Generic.List<_RadialBarDataLabelViewEx> labels)
        {
            if (labels != null)
            {
                return GrapeCity.DataVisualization.TypeScript.ArrayExtension.map(labels, labelView => labelView._getCurrentLabelInformation());
            }

            return new System.Collections.Generic.List<_LabelPositionInformation>();
        }

        /// <summary>
        /// Applies positions by index, so the two lists must line up one to one. A null list or a
        /// count mismatch throws AssertError with UnexpectedValue.
        /// </summary>
        public static void _setLabelInfos(System.Collections.Generic.List<_RadialBarDataLabelViewEx> labels, System.Collections.Generic.List<_LabelPositionInformation> informations)
        {
            if (labels != null)
            {
                if (informations != null)
                {
                    if (labels.Count == informations.Count)
                    {
                        double count = labels.Count;
                        for (int index = 0; index < count; index++)
                        {
                            GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(labels, index)._setLabelInfo(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(informations, index));
                        }
                    }
                    else
                    {
                        throw new AssertError(ErrorCode.UnexpectedValue, new object[] { labels });
                    }
                }
                else
                {
                    throw new AssertError(ErrorCode.UnexpectedValue, new object[] { labels });
                }
            }
            else
            {
                throw new AssertError(ErrorCode.UnexpectedValue, new object[] { labels });
            }
        }

        /// <summary>
        /// Passes releaseOnly unchanged to each label's _restoreLabelInfo. A null list does
        /// nothing.
        /// </summary>
        public static void _restoreLabels(System.Collections.Generic.List<_RadialBarDataLabelViewEx> labels, bool releaseOnly)
        {
            if (labels != null)
            {
                foreach (var labelView in labels)
                {
                    labelView._restoreLabelInfo(releaseOnly);
                }
            }
        }

        /// <summary>
        /// Places the last label of the list against the others. When that fails but can be
        /// retried, it recurses on the remaining labels with a condition tied to the popped label,
        /// so the earlier labels can move out of its way. An empty list returns false at once.
        /// </summary>
        private bool LayoutLabels(IRectangle viewRect, IPoint pieCenter, _LabelLayoutInfo layoutOption, bool clockwise, System.Collections.Generic.List<_RadialBarDataLabelViewEx> labels, System.Collections.Generic.List<ICondition> conditions, System.Collections.Generic.List<ICondition> groupConditions, bool isPushing, bool reverseDirection = false)
        {
            if (labels.Count <= 0)
            {
                return false;
            }

            // Copied so that popping does not shorten the caller's list.
            labels = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(labels);
            _RadialBarDataLabelViewEx labelView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.pop(labels);
            // In reverse mode overlapping spots are accepted from the first attempt. Otherwise
            // only after a recursive push has failed.
            bool allowOverlap = reverseDirection;
            _backupLabels(labels);
            // Key is the connection point's x and y joined by an underscore. A point already
            // marked as failed for this label is not tried again.
            string cacheKey = GrapeCity.DataVisualization.TypeScript.ArrayExtension.join(new System.Collections.Generic.List<double> { labelView.connectionPoint.x, labelView.connectionPoint.y }, "_");
            if (_Util.hasKey(labelView.cacheFailedPoints, cacheKey) && GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(labelView.cacheFailedPoints, cacheKey))
            {
                return false;
            }

            var currentLabels = new System.Collections.Generic.List<_RadialBarDataLabelViewEx> { labelView };
            _backupLabels(currentLabels);
            while (true)
            {
                // In reverse mode the popped label searches against the given direction.
                // PlaceLabels passes the opposite direction, so the label searches in its original
                // direction.
                _PositionLabelResult result = this.PositionLabel(viewRect, pieCenter, layoutOption, labelView, reverseDirection ? !clockwise : clockwise, labels, conditions, groupConditions, isPushing, allowOverlap);
                if (result.success)
                {
                    return true;
                }

                // With nothing left to push there is no retry, so it returns false without
                // restoring the other labels.
                if (labels.Count == 0)
                {
                    return false;
                }

                // A result that cannot be retried undoes this label's changes and goes to the
                // shared failure path below.
                if (!result.canRetry)
                {
                    _restoreLabels(currentLabels, false);
                    break;
                }

                // Adds a condition built from the popped label to the group conditions for the
                // deeper call, so the pushed labels are checked against it.
                var pushConditions = GrapeCity.DataVisualization.TypeScript.ArrayExtension.concat<ICondition>(groupConditions, new ICondition[] { new PushGroupItemsCondition(new System.Collections.Generic.List<_RadialBarDataLabelViewEx> { labelView }) });
                // The recursive call always passes reverseDirection false, so deeper levels keep
                // the given direction and start without allowing overlap.
                if (this.LayoutLabels(viewRect, pieCenter, layoutOption, clockwise, labels, conditions, pushConditions, isPushing, false))
                {
                    return true;
                }

                // Marks the point just tried as failed, then recomputes the key, because
                // PositionLabel may have moved the label's connection point.
                GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set(labelView.cacheFailedPoints, cacheKey, true);
                cacheKey = GrapeCity.DataVisualization.TypeScript.ArrayExtension.join(new System.Collections.Generic.List<double> { labelView.connectionPoint.x, labelView.connectionPoint.y }, "_");
                allowOverlap = true;
                if (labels.Count <= 0)
                {
                    break;
                }
            }

            // On failure the label's current point is cached as failed. The other labels have
            // their failure caches cleared and are restored from backup, since their positions may
            // change before the next attempt.
            GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set(labelView.cacheFailedPoints, cacheKey, true);
            foreach (var item in labels)
            {
                item.cacheFailedPoints = new System.Collections.Generic.Dictionary<string, bool>();
            }

            _restoreLabels(labels, false);
            return false;
        }

        /// <summary>
        /// Collects the candidate position and layout context into the one object that each
        /// condition validates.
        /// </summary>
        private static _ValidateInformation CreateValidateInformation(_LabelPositionInformation positionInfo, IRectangle viewRect, IPoint pieCenter, bool clockwise, _LabelLayoutInfo layoutOption)
        {
            return new _ValidateInformation
            {
                posInfo = positionInfo,
                pieCenter = pieCenter,
                viewRect = viewRect,
                layoutOption = layoutOption,
                clockwise = clockwise,
            };
        }

        /// <summary>
        /// Walks the candidate locations from _getNextLocation, starting at the label's current
        /// connection point, offset radius and angle, until it returns null. Running out of
        /// locations returns NoSpace with no retry.
        /// </summary>
        private _PositionLabelResult PositionLabel(IRectangle viewRect, IPoint pieCenter, _LabelLayoutInfo layoutOption, _RadialBarDataLabelViewEx labelView, bool clockwise, System.Collections.Generic.List<_RadialBarDataLabelViewEx> placedLabels, System.Collections.Generic.List<ICondition> conditions, System.Collections.Generic.List<ICondition> groupConditions, bool isPushing, bool allowOverlap)
        {
            // These three conditions are built fresh on every call and are checked before the
            // caller's conditions.
            System.Collections.Generic.List<ICondition> defaultConditions = new System.Collections.Generic.List<ICondition> { new ConnectionPointCondition(), new OffsetCondition(), new ViewRectangleCondition(), };
            var start = new _Location();
            start.point = labelView.connectionPoint;
            start.radius = labelView.offsetRadius;
            start.angle = labelView.labelAngle;
            _Location location = labelView._getNextLocation(layoutOption, start, isPushing, clockwise, viewRect);
            while (location != null)
            {
                double radius = location.radius;
                double angle = location.angle;
                _LabelPositionInformation positionInfo = labelView._getLabelPositionEx(location.point, radius, angle, pieCenter, viewRect, layoutOption);
                _ValidateInformation validateInfo = CreateValidateInformation(positionInfo, viewRect, pieCenter, clockwise, layoutOption);
                // Checks run in order and stop at the first failing list, so the default
                // conditions gate the rest.
                if (labelView.validate(defaultConditions, validateInfo) && labelView.validate(conditions, validateInfo) && labelView.validate(groupConditions, validateInfo))
                {
                    // With group conditions, which LayoutLabels supplies during pushes, the label
                    // is moved before the overlap test. An Overlap result therefore still leaves
                    // it at the new spot, and both outcomes allow a retry.
                    if (groupConditions.Count > 0)
                    {
                        labelView._updateLabelInformation(positionInfo.rotatedRectangle, radius, angle, positionInfo.linePoints, positionInfo.connectionPoint);
                        if (labelView.intersectWith(positionInfo, placedLabels))
                        {
                            return LayoutHelper.__getPositionlabelResult(PositionLabelResultCode.Overlap, true);
                        }

                        return LayoutHelper.__getPositionlabelResult(PositionLabelResultCode.Success, true);
                    }

                    // Without group conditions a spot must keep the label in order relative to the
                    // placed labels. A spot that overlaps them is taken only when allowOverlap is
                    // set.
                    if (labelView._isInOrder(positionInfo, placedLabels, pieCenter, clockwise))
                    {
                        if (!labelView.intersectWith(positionInfo, placedLabels))
                        {
                            labelView._updateLabelInformation(positionInfo.rotatedRectangle, radius, angle, positionInfo.linePoints, positionInfo.connectionPoint);
                            return LayoutHelper.__getPositionlabelResult(PositionLabelResultCode.Success, true);
                        }

                        if (allowOverlap)
                        {
                            labelView._updateLabelInformation(positionInfo.rotatedRectangle, radius, angle, positionInfo.linePoints, positionInfo.connectionPoint);
                            return LayoutHelper.__getPositionlabelResult(PositionLabelResultCode.Overlap, true);
                        }
                    }
                }

                // A rejected spot moves the search on from that location, not from the start.
                location = labelView._getNextLocation(layoutOption, location, isPushing, clockwise, viewRect);
            }

            return LayoutHelper.__getPositionlabelResult(PositionLabelResultCode.NoSpace, false);
        }

        /// <summary>
        /// Places one side of a group outward from the middle. The counterclockwise side is
        /// reversed so it also begins with the label nearest the middle.
        /// </summary>
        private void PlaceLabels(IRectangle viewRect, IPoint pieCenter, _LabelLayoutInfo layoutOption, System.Collections.Generic.List<_RadialBarDataLabelViewEx> labels, bool clockwise, _RadialBarDataLabelViewEx middleLabel, System.Collections.Generic.List<ICondition> conditions)
        {
            labels = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(labels);
            if (!clockwise)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.reverse(labels);
            }

            System.Collections.Generic.List<_RadialBarDataLabelViewEx> placedLabels = new System.Collections.Generic.List<_RadialBarDataLabelViewEx>();
            System.Collections.Generic.List<_RadialBarDataLabelViewEx> checkedLabels = new System.Collections.Generic.List<_RadialBarDataLabelViewEx>();
            // Seeding the checked set with the middle label makes every label on this side keep
            // clear of it. In the even case nothing is seeded, so the first label always goes
            // through PositionLabel.
            if (middleLabel != null)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(checkedLabels, new _RadialBarDataLabelViewEx[] { middleLabel });
            }

            var skippedLabels = new System.Collections.Generic.List<_RadialBarDataLabelViewEx>();
            foreach (_RadialBarDataLabelViewEx labelView in labels)
            {
                // A label whose current position clears every checked label is kept as it is
                // without searching.
                if (checkedLabels.Count > 0 && !labelView.intersectWith(labelView._getCurrentLabelInformation(), checkedLabels))
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(checkedLabels, new _RadialBarDataLabelViewEx[] { labelView });
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(placedLabels, new _RadialBarDataLabelViewEx[] { labelView });
                    continue;
                }

                // Saves the placed labels first, because the fallback LayoutLabels may move them.
                _backupLabels(placedLabels);
                var candidates = new System.Collections.Generic.List<_RadialBarDataLabelViewEx>();
                candidates = GrapeCity.DataVisualization.TypeScript.ArrayExtension.concat(candidates, placedLabels);
                // The current label goes last because LayoutLabels pops from the end and places
                // that label first, pushing the earlier ones.
                candidates = GrapeCity.DataVisualization.TypeScript.ArrayExtension.concat(candidates, new _RadialBarDataLabelViewEx[] { labelView });
                // First try: place the label alone, with no group conditions, no pushing and no
                // overlap allowed.
                bool success = this.PositionLabel(viewRect, pieCenter, layoutOption, labelView, clockwise, placedLabels, conditions, new System.Collections.Generic.List<ICondition>(), false, false).success;
                if (!success)
                {
                    _backupLabels(new System.Collections.Generic.List<_RadialBarDataLabelViewEx> { labelView });
                    // Fallback runs with the opposite direction and reverse mode on. That allows
                    // overlap from the start and lets the placed labels be pushed.
                    success = this.LayoutLabels(viewRect, pieCenter, layoutOption, !clockwise, candidates, conditions, new System.Collections.Generic.List<ICondition>(), false, true);
                    // Restores or releases this label's backup depending on whether the fallback
                    // succeeded. The same is done for the placed labels at the end of the loop.
                    _restoreLabels(new System.Collections.Generic.List<_RadialBarDataLabelViewEx> { labelView }, success);
                }

                if (success)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(checkedLabels, new _RadialBarDataLabelViewEx[] { labelView });
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(placedLabels, new _RadialBarDataLabelViewEx[] { labelView });
                }
                else
                {
                    // A label that cannot be placed is flagged skipProcess and is not added to the
                    // checked or placed sets, so later labels ignore it.
                    labelView.skipProcess = true;
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(skippedLabels, new _RadialBarDataLabelViewEx[] { labelView });
                }

                _restoreLabels(placedLabels, success);
            }
        }

        /// <summary>
        /// Groups with zero or one label are left as they are.
        /// </summary>
        public void _spreadLabels(IRectangle viewRect, IPoint pieCenter, _LabelLayoutInfo layoutOption)
        {
            System.Collections.Generic.List<_RadialBarDataLabelViewEx> labels = items();
            int count = labels.Count;
            if (count <= 1)
            {
                return;
            }

            _RadialBarDataLabelViewEx middleLabel = null;
            ICondition middleCondition;
            System.Collections.Generic.List<_RadialBarDataLabelViewEx> firstPart, secondPart;
            // Odd count: with five labels the middle index is 2, label 2 is fixed, and the sides
            // are labels 0..1 and 3..4.
            if (count % 2 == 1)
            {
                int middleIndex = (int)((count - 1d) / 2);
                middleLabel = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(labels, middleIndex);
                middleLabel._layoutMiddleItemPosition(viewRect, pieCenter, layoutOption);
                middleCondition = new MiddleLabelCondition(middleLabel);
                firstPart = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(labels, 0, middleIndex);
                secondPart = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(labels, middleIndex + 1);
            }
            else
            {
                // Even count: with four labels, labels 1 and 2 are both laid out as middles and
                // the split falls at the start angle of label 2. The second side, 2..3, still
                // includes label 2.
                int half = (int)(count / 2d);
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(labels, half - 1)._layoutMiddleItemPosition(viewRect, pieCenter, layoutOption);
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(labels, half)._layoutMiddleItemPosition(viewRect, pieCenter, layoutOption);
                middleCondition = new MiddleCondition(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(labels, half).startAngle());
                firstPart = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(labels, 0, half);
                secondPart = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(labels, half);
            }

            // The first side is placed counterclockwise before the second. The second side then
            // receives a condition over the finished first side, so this call order matters.
            this.PlaceLabels(viewRect, pieCenter, layoutOption, firstPart, false, middleLabel, new System.Collections.Generic.List<ICondition> { middleCondition });
            this.PlaceLabels(viewRect, pieCenter, layoutOption, secondPart, true, middleLabel, new System.Collections.Generic.List<ICondition> { middleCondition, new PlacedGroupItemsCondition(firstPart) });
        }

        /// <summary>
        /// Moves the group by pushAngle from its edge label: the first unskipped label when
        /// clockwise, the last one otherwise. Returns false without moving anything when the target
        /// angle is not accepted.
        /// </summary>
        public bool _push(IRectangle viewRect, IPoint pieCenter, _LabelLayoutInfo layoutOption, bool clockwise, double pushAngle, System.Collections.Generic.List<ICondition> groupConditions, _RadialBarDataLabelViewExGroup previousGroup)
        {
            System.Collections.Generic.List<_RadialBarDataLabelViewEx> labels = getItemsNeedConsiderCheck();
            double count = labels.Count;
            _RadialBarDataLabelViewEx edgeLabel = clockwise ? GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(labels, 0) : GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(labels, count - 1);
            double labelAngle = edgeLabel.labelAngle;
            double delta = clockwise ? pushAngle : -pushAngle;
            double targetAngle = labelAngle + delta;
            // The allowed window is centered on the edge label's angle(). For example, with
            // angle() 1.0 and angleRange 0.6 the bounds passed are 0.7 and 1.3, and a clockwise
            // push of 0.2 from labelAngle 1.2 asks about 1.4.
            double halfRange = layoutOption.angleRange / 2;
            double centerAngle = edgeLabel.angle();
            double minAngle = centerAngle - halfRange;
            double maxAngle = centerAngle + halfRange;
            if (!LayoutHelper.__isFitAngle(targetAngle, minAngle, maxAngle))
            {
                return false;
            }

            // The bound condition uses a clone of the edge label's connection point taken before
            // any label moves.
            System.Collections.Generic.List<ICondition> pushConditions = new System.Collections.Generic.List<ICondition> { new GroupBoundCondition(edgeLabel.connectionPoint.clone(), pushAngle) };
            if (!clockwise)
            {
                // Only counterclockwise pushes add a check against the previous group.
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(pushConditions, new ICondition[] { new CheckGroupCondition(previousGroup) });
            }

            labels = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(labels);
            // Reversed so the edge label ends up last and is the first one LayoutLabels pops and
            // places. Counterclockwise, the edge label is already last.
            if (clockwise)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.reverse(labels);
            }

            var conditions = new System.Collections.Generic.List<ICondition>();
            // The caller's group conditions come after the push conditions, and pushing mode is
            // turned on.
            return this.LayoutLabels(viewRect, pieCenter, layoutOption, clockwise, labels, conditions, GrapeCity.DataVisualization.TypeScript.ArrayExtension.concat(pushConditions, groupConditions), true, false);
        }
    }

    #pragma warning restore 1591
}
