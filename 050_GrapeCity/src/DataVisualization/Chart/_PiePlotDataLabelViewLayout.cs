/*
 * Positions the data labels of a pie plot so that labels placed outside their slices do not
 * overlap. Labels are ordered by slice sweep, labels of hidden points are dropped, and each
 * remaining label is wrapped and given a smart position. The outside labels are then sorted by
 * angle and chained into groups of overlapping neighbours, and each group is spread. Any two
 * adjacent groups that still overlap, including the last and the first around the circle, are
 * pushed apart by angle. Finally every wrapped label, inside or outside, writes its leader line,
 * text angle, location and box back to its view.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PiePlotDataLabelViewLayout<TPlotView> : _RadialCartesianPlotDataLabelViewListLayoutPolicy<TPlotView> where TPlotView : IBarCartesianPlotView
    {
        private readonly IRectangle _rect;
        private readonly _LabelLayoutInfo _layoutOption;

        public _PiePlotDataLabelViewLayout(TPlotView plotView) : base(plotView)
        {
            _rect = plotView._rectangle();
            // The layout options are built once per instance, so all groups in a layout pass share
            // the same step sizes.
            _layoutOption = _getLayoutOption();
        }

        private _LabelLayoutInfo _getLayoutOption()
        {
            var angleStep = 2;
            var pushAngleStep = 5;
            var angleRange = 135;
            var radiusStep = 3;
            var pointNormalizeUnit = 1;
            var horizontalLineWidth = 5;


            // Only the three angle settings are converted; for example, pushAngleStep 5 becomes
            // about 0.0873 rad and angleRange 135 becomes about 2.356 rad, while radiusStep,
            // pointNormalizeUnit and horizontalLineWidth pass through unchanged.
            var deg2rad = Math.PI / 180;

            var layoutOption = new _LabelLayoutInfo
            {
                angleStep = angleStep * deg2rad,
                pushAngleStep = pushAngleStep * deg2rad,
                angleRange = angleRange * deg2rad,
                radiusStep = radiusStep,
                pointNormalizeUnit = pointNormalizeUnit,
                horizontalLineWidth = horizontalLineWidth,
            };
            return layoutOption;
        }

        public IRectangle _viewRect()
        {
            return _rect;
        }

        public IPoint _pieCenter()
        {
            return _rect.center;
        }

        /// <summary>
        /// The incoming list is sorted in place by the sweep of each label's point view, so the
        /// caller's list order changes. Every wrapped label then reaches _layoutBoxes, but only
        /// outside labels take part in the overlap resolution.
        /// </summary>
        public override void _layoutDataLabelViewList(IRender render, List<IDataLabelView> labels, IRenderContext context)
        {
            //角度で昇順に並び替える
            labels.sort((a, b) =>
                ((a as IPointDataLabelView)._getPointView() as IBarRadialCartesianPointView)._getSweep() - ((b as IPointDataLabelView)._getPointView() as IBarRadialCartesianPointView)._getSweep());


            var _labels = new List<_RadialBarDataLabelViewEx>();
            foreach (var label in labels)
            {
                // Labels whose point view is hidden are skipped here, so they get no box and no
                // text location in this pass.
                var _label = _eliminateNotRadialDataLabelView(label);
                if (_label == null)
                {
                    continue;
                }
                // The label is added before _setSmartLabelPosition runs, so each label sees itself
                // and every label wrapped before it, but none after it.
                _labels.push(_label);
                _label._setSmartLabelPosition(render, _labels);
            }


            // Filtering and grouping work on a separate list, but the pushes change the shared
            // wrapper objects, so _layoutBoxes sees the results through _labels.
            var filteredLabels = _filterAndSortLabels(_labels);
            _layoutLabels(filteredLabels);
            _layoutBoxes(render, _labels, context);
        }

        private _RadialBarDataLabelViewEx _eliminateNotRadialDataLabelView(IDataLabelView label)
        {
            if (!(label as IPointDataLabelView)._getPointView()._isVisible())
            {
                return null;
            }
            // A visible label is wrapped as a _RadialBarDataLabelView; the wrapper holds the
            // working geometry until _layoutBoxes copies it back.
            return new _RadialBarDataLabelViewEx(label as _RadialBarDataLabelView);
        }

        private List<_RadialBarDataLabelViewEx> _filterAndSortLabels(List<_RadialBarDataLabelViewEx> labels)
        {
            var outerLabels = labels.filter(x => x._getLabelPosition() == LabelPosition.Outside);
            // The sort is by the wrapper's angle(), so group neighbours follow the circle order.
            return outerLabels.sort((a, b) => (a.angle() - b.angle()));
        }

        /// <summary>
        /// Resolves overlap between two adjacent groups. In each round both groups try a push that
        /// grows by pushAngleStep from a backed-up state. The loop stops as soon as a successful
        /// push removes the overlap, or once the push distance would exceed angleRange. For
        /// example, with 5° steps and 135°, layer 27 pushes 135° and layer 28 (140°) ends the loop.
        /// </summary>
        protected void _layoutTwoGroups(_RadialBarDataLabelViewExGroup group, _RadialBarDataLabelViewExGroup nextGroup, List<_RadialBarDataLabelViewExGroup> sortedGroups, _LabelLayoutInfo layoutOption)
        {
            var groupCount = group.items().Count;
            var nextGroupCount = nextGroup.items().Count;
            // The group with fewer items moves first. On a tie, the group whose sweep is not
            // smaller than the other's moves first.
            var shouldReverse = groupCount > nextGroupCount || (groupCount == nextGroupCount && !(group.sweep() < nextGroup.sweep()));


            _RadialBarDataLabelViewExGroup firstGroup;
            _RadialBarDataLabelViewExGroup secondGroup;
            bool shouldPushGroup;
            if (shouldReverse)
            {
                firstGroup = nextGroup;
                secondGroup = group;
                // Both branches set shouldPushGroup to shouldReverse; the second group always
                // receives the opposite flag.
                shouldPushGroup = shouldReverse;
            }
            else
            {
                firstGroup = group;
                secondGroup = nextGroup;
                shouldPushGroup = shouldReverse;
            }


            var firstCanPush = true;
            var secondCanPush = true;
            var layer = 1.0;
            var angleRange = layoutOption.angleRange;

            List<_LabelPositionInformation> firstLabelInfos = null;
            List<_LabelPositionInformation> secondLabelInfos = null;
            var firstShouldBackup = true;
            var secondShouldBackup = true;


            while (true)
            {
                // The distance is measured from the backed-up state, not added to the previous
                // round's push.
                var pushDistance = layer * layoutOption.pushAngleStep;
                if (pushDistance > angleRange)
                {
                    break;
                }

                if (firstShouldBackup)
                {
                    _RadialBarDataLabelViewExGroup._backupLabels(firstGroup.items());
                    var firstConditions = new List<ICondition>();
                    // Once the other group has stopped moving, its items are passed as a
                    // condition, so this push must take the now-fixed group into account.
                    if (!secondShouldBackup)
                    {
                        firstConditions.Add(new PushGroupItemsCondition(secondGroup.items()));
                    }
                    firstCanPush = firstGroup._push(_viewRect(), _pieCenter(), layoutOption,
                        shouldPushGroup, pushDistance, firstConditions, firstGroup.getPrevious(sortedGroups));

                    if (firstCanPush)
                    {
                        // The overlap check is always between the original pair, whichever of the
                        // two was pushed.
                        if (!group._isOverlapWith(nextGroup, true))
                        {
                            break;
                        }
                        // The positions from the last successful round are kept, so a later
                        // failure can fall back to them.
                        firstLabelInfos = _RadialBarDataLabelViewExGroup._getLabelInformations(firstGroup.items());
                    }
                    else
                    {
                        firstShouldBackup = false;
                        // When the first group can no longer move, it returns to its last
                        // successful positions. This happens only while the second group is still
                        // active and at least one round succeeded.
                        if (secondShouldBackup && firstLabelInfos != null)
                        {
                            _RadialBarDataLabelViewExGroup._setLabelInfos(firstGroup.items(), firstLabelInfos);
                        }
                    }
                }

                if (secondShouldBackup)
                {
                    _RadialBarDataLabelViewExGroup._backupLabels(secondGroup.items());
                    var secondConditions = new List<ICondition>();
                    if (!firstShouldBackup)
                    {
                        secondConditions.Add(new PushGroupItemsCondition(firstGroup.items()));
                    }
                    secondCanPush = secondGroup._push(_viewRect(), _pieCenter(), layoutOption,
                        !shouldPushGroup, pushDistance, secondConditions, secondGroup.getPrevious(sortedGroups));

                    if (secondCanPush)
                    {
                        if (!group._isOverlapWith(nextGroup, true))
                        {
                            break;
                        }
                        secondLabelInfos = _RadialBarDataLabelViewExGroup._getLabelInformations(secondGroup.items());
                    }
                    else
                    {
                        secondShouldBackup = false;
                        if (firstShouldBackup && secondLabelInfos != null)
                        {
                            _RadialBarDataLabelViewExGroup._setLabelInfos(secondGroup.items(), secondLabelInfos);
                        }
                    }
                }

                // Groups that are still active are restored after each round, so the next round
                // pushes again from the same starting state.
                if (firstShouldBackup)
                {
                    _RadialBarDataLabelViewExGroup._restoreLabels(firstGroup.items(), false);
                }
                if (secondShouldBackup)
                {
                    _RadialBarDataLabelViewExGroup._restoreLabels(secondGroup.items(), false);
                }

                layer++;
                // The loop also ends once both groups have stopped moving.
                if (!(firstShouldBackup || secondShouldBackup))
                {
                    break;
                }
            }

            // The final restore is told to revert the horizontal line only if the last attempt of
            // either group succeeded.
            var shouldRevertHorizontalLine = firstCanPush || secondCanPush;

            _RadialBarDataLabelViewExGroup._restoreLabels(firstGroup.items(), shouldRevertHorizontalLine);
            _RadialBarDataLabelViewExGroup._restoreLabels(secondGroup.items(), shouldRevertHorizontalLine);

        }

        private void _layoutLabels(List<_RadialBarDataLabelViewEx> filteredLabels)
        {
            // Groups come back in label-angle order, and each group is spread before any pair of
            // groups is compared.
            var groups = _LayoutConnectedLabels(filteredLabels);
            var startPoint = _viewRect();
            var pieCenter = _pieCenter();

            // This shallow copy of the group list is handed to getPrevious while groups are
            // pushed.
            var sortedGroups = groups.slice();

            foreach (var group in groups)
            {
                group._spreadLabels(startPoint, pieCenter, this._layoutOption);
            }

            if (groups.Count <= 1)
            {
                return;
            }

            _RadialBarDataLabelViewExGroup previousGroup = null;
            // The first group is appended again, so the last-to-first boundary of the circle is
            // also checked. For example, groups [G0,G1,G2] are visited as the pairs G0–G1, G1–G2
            // and G2–G0.
            var circularGroups = new List<_RadialBarDataLabelViewExGroup>().concat(groups).concat(new[] { groups.get(0) });
            foreach (var nextGroup in circularGroups)
            {
                if (previousGroup != null && previousGroup._isOverlapWith(nextGroup, true))
                {
                    _layoutTwoGroups(previousGroup, nextGroup, sortedGroups, this._layoutOption);
                }
                // The window moves on whether or not the pair needed a push, so each boundary is
                // handled once.
                previousGroup = nextGroup;
            }
        }

        private void _layoutBoxes(IRender render, List<_RadialBarDataLabelViewEx> labels, IRenderContext context)
        {
            foreach (var label in labels)
            {
                // The leader line points computed on the wrapper are copied to the view before the
                // view lays itself out.
                label._dataLabelView().linePoints = label.linePoints;

                var rect = label._getRotatedRectangle();
                label._dataLabelView()._setTextAngle(rect.angle);
                label._dataLabelView()._setTextLocation(rect.center);
                // The unrotated box is centred on the rotated rectangle's centre. For example,
                // centre (100,50) and size 40×20 give Rect(80,40,40,20).
                var l = new Rect(rect.center.x - rect.size.width / 2, rect.center.y - rect.size.height / 2, rect.size.width, rect.size.height);

                label._dataLabelView()._layout(render, l, context);
            }
        }

        /// <summary>
        /// Chains labels that are sorted by angle into groups. A group is closed when a label's
        /// rotated rectangle does not intersect that of the label getNext returns.
        /// </summary>
        private List<_RadialBarDataLabelViewExGroup> _LayoutConnectedLabels(List<_RadialBarDataLabelViewEx> filteredLabels)
        {
            var length = filteredLabels.Count;
            var groups = new List<_RadialBarDataLabelViewExGroup>();

            // An empty list yields no groups, and a single label yields one group.
            if (length <= 1)
            {
                if (length > 0)
                {
                    groups.push(new _RadialBarDataLabelViewExGroup(filteredLabels));
                }
                return groups;
            }

            var connectedLabels = new List<_RadialBarDataLabelViewEx>();
            for (int i = 0; i < length; i++)
            {
                var label = filteredLabels.get(i);
                connectedLabels.push(label);

                if (_ShapeUtil._whetherIntersect(label._getRotatedRectangle(), label.getNext(filteredLabels)._getRotatedRectangle()))
                {
                    continue;
                }

                groups.push(new _RadialBarDataLabelViewExGroup(connectedLabels));
                connectedLabels = new List<_RadialBarDataLabelViewEx>();
            }

            // If the last label closed a group, no chain is left over to merge.
            if (connectedLabels.Count <= 0)
            {
                return groups;
            }

            // If no label ever closed a group, every label is in one chain, and a single group of
            // all labels is returned.
            if (groups.Count <= 0)
            {
                return new List<_RadialBarDataLabelViewExGroup> { new _RadialBarDataLabelViewExGroup(filteredLabels) };
            }

            // Labels left open at the end of the list are put in front of the first group's items,
            // so a chain that crosses the end of the list becomes one group. For example, with
            // chains [A,B] and [C] and a leftover D, the first group becomes [D,A,B].
            connectedLabels = connectedLabels.concat(groups.get(0).items());
            groups.set(0, new _RadialBarDataLabelViewExGroup(connectedLabels));

            return groups;
        }
    }
}
