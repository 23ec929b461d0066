/*
 * Lays out the data labels of a pie plot. Labels are sorted by sweep, and each visible one is
 * wrapped in an extended label object that chooses a smart position. Outside labels are then
 * ordered by angle, split into runs of overlapping neighbours, spread within each run, and
 * overlapping adjacent runs are pushed apart in opposite angular directions. Finally every wrapped
 * label writes its leader line, text angle, text location and bounds back to its label view. The
 * view rectangle and the angle and step constants are fixed at construction and shared by every
 * step.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PiePlotDataLabelViewLayout<TPlotView> : _RadialCartesianPlotDataLabelViewListLayoutPolicy<TPlotView> where TPlotView : IBarCartesianPlotView
    {
        /// <summary>
        /// Read once in the constructor; its center is the pivot for every spread and push.
        /// </summary>
        private readonly IRectangle viewRectangle;
        private readonly _LabelLayoutInfo layoutInfo;

        public _PiePlotDataLabelViewLayout(TPlotView plotView)
            : base(plotView)
        {
            viewRectangle = plotView._rectangle();
            layoutInfo = this._createLayoutInfo();
        }

        /// <summary>
        /// Converts the degree constants to radians: 2° gives about 0.0349, 5° about 0.0873 and
        /// 135° about 2.356. The radius step, the normalize unit and the line width are passed on
        /// unconverted.
        /// </summary>
        private _LabelLayoutInfo _createLayoutInfo()
        {
            var angleMinStep = 2;
            var anglePushMaxStep = 5;
            var angleRange = 135;
            var angleRadiusStep = 3;
            var normalizePointWeight = 1;
            var horizontalLineWidth = 5;
            var radian = TypeScript.Math.PI / 180;
            return new _LabelLayoutInfo
            {
                angleStep = angleMinStep * radian,
                pushAngleStep = anglePushMaxStep * radian,
                angleRange = angleRange * radian,
                radiusStep = angleRadiusStep,
                pointNormalizeUnit = normalizePointWeight,
                horizontalLineWidth = horizontalLineWidth
            };
        }

        public IRectangle _viewRect()
        {
            return this.viewRectangle;
        }

        public IPoint _pieCenter()
        {
            return this.viewRectangle.center;
        }

        public override void _layoutDataLabelViewList(IRender render, List<IDataLabelView> labels, IRenderContext context)
        {
            _RadialBarDataLabelViewEx labelEx = null;
            List<_RadialBarDataLabelViewEx> labelExList;
            List<_RadialBarDataLabelViewEx> outsideLabels;
            // Sorts ascending by sweep. Every label must be a point data label whose point view is
            // a bar radial point view, or the comparer dereferences null.
            labels.sort((x, y) =>
            {
                var xLabel = x as IPointDataLabelView;
                var yLabel = y as IPointDataLabelView;
                var pv1 = xLabel._getPointView() as IBarRadialCartesianPointView;
                var pv2 = yLabel._getPointView() as IBarRadialCartesianPointView;
                return pv1._getSweep() - pv2._getSweep();
            });
            labelExList = new List<_RadialBarDataLabelViewEx> { };
            foreach (var v in labels)
            {
                // Each wrapper joins the list before _setSmartLabelPosition runs, so that call
                // sees this label together with all labels of smaller sweep placed before it.
                labelEx = this._createLabelEx(v);
                if (labelEx != null) {
                    labelExList.push(labelEx);
                    labelEx._setSmartLabelPosition(render, labelExList);
                }
            }
            // Only Outside labels get collision handling. Every wrapped label, outside or not, is
            // applied afterwards.
            outsideLabels = this._getOutsideLabels(labelExList);
            this._layoutOutsideLabels(outsideLabels);
            this._applyLabelLayouts(render, labelExList, context);
        }

        private _RadialBarDataLabelViewEx _createLabelEx(IDataLabelView label)
        {
            // Labels of hidden points get no wrapper, so this pass neither positions them nor lays
            // them out.
            if (!(label as IPointDataLabelView)._getPointView()._isVisible()) {
                return null;
            }
            return new _RadialBarDataLabelViewEx(label as _RadialBarDataLabelView);
        }

        private List<_RadialBarDataLabelViewEx> _getOutsideLabels(List<_RadialBarDataLabelViewEx> labels)
        {
            return labels
            .filter(
                label => label._getLabelPosition() == LabelPosition.Outside)
            .sort((x, y) => x.angle() - y.angle());
        }

        /// <summary>
        /// The group with fewer items, or with the smaller sweep when counts tie, becomes g and is
        /// pushed first. f records whether the pair was swapped, and g is pushed with f while ng is
        /// pushed with !f, so the two move opposite ways. Each round the step grows as scale times
        /// 5°, giving 5°, 10°, and so on up to 135°. That allows at most 27 rounds, because scale
        /// 28 gives 140°, which exceeds the 135° range.
        /// </summary>
        protected void _layoutTwoGroups(_RadialBarDataLabelViewExGroup group, _RadialBarDataLabelViewExGroup nextGroup, List<_RadialBarDataLabelViewExGroup> sortedGroups, _LabelLayoutInfo layoutOption)
        {
            _RadialBarDataLabelViewExGroup g = null, ng = null;
            var f = false;
            var groupCount = group.items().Count;
            var nextGroupCount = nextGroup.items().Count;
            bool success1 = true, success2 = true;
            bool pushG = true, pushNg = true;
            double scale = 1;
            var scaleRange = layoutOption.angleRange;
            List<_LabelPositionInformation> backups = null, origBackups = null;
            if (groupCount < nextGroupCount || (groupCount == nextGroupCount && group.sweep() < nextGroup.sweep())) {
                g = group;
                ng = nextGroup;
                f = false;
            }
            else {
                g = nextGroup;
                ng = group;
                f = true;
            }
            // Runs while either group can still be pushed. It stops early once the original pair
            // no longer overlaps, or when the step passes the range.
            while (pushG || pushNg)
            {
                var pushAngleStep = scale * layoutOption.pushAngleStep;
                if (pushAngleStep > scaleRange)
                {
                    break;
                }
                if (pushG)
                {
                    // This backup and the _restoreLabels(…, false) call at the end of the round
                    // bracket each attempt, so a larger step is tried from the saved state.
                    _RadialBarDataLabelViewExGroup._backupLabels(g.items());
                    // While ng can still move, g is pushed freely. Once ng has stopped, g's push
                    // is constrained by ng's items.
                    var conditions = pushNg
                        ? new List<ICondition>()
                        : new List<ICondition> { new PushGroupItemsCondition(ng.items()) };
                    success1 = g._push(
                        _viewRect(), _pieCenter(),
                        layoutOption,
                        f,
                        pushAngleStep,
                        conditions,
                        g.getPrevious(sortedGroups)
                    );
                    if (success1)
                    {
                        // Tests the caller's pair, which is the same pair as g and ng in either
                        // order. Breaking here keeps the current pushed positions for the final
                        // restore.
                        if (!group._isOverlapWith(nextGroup, true))
                        {
                            break;
                        }
                        // Snapshot of the last successful placement, reinstated if a later, larger
                        // push fails while the other group is still moving.
                        backups = _RadialBarDataLabelViewExGroup._getLabelInformations(g.items());
                    }
                    else
                    {
                        // g stops being pushed for good once one push fails.
                        pushG = false;
                        if (pushNg && backups != null)
                        {
                            _RadialBarDataLabelViewExGroup._setLabelInfos(g.items(), backups);
                        }
                    }
                }
                if (pushNg)
                {
                    _RadialBarDataLabelViewExGroup._backupLabels(ng.items());
                    var conditions = pushG
                        ? new List<ICondition>()
                        : new List<ICondition> { new PushGroupItemsCondition(g.items()) };
                    success2 = ng._push(
                        _viewRect(), _pieCenter(),
                        layoutOption,
                        !f,
                        pushAngleStep,
                        conditions,
                        ng.getPrevious(sortedGroups)
                    );
                    if (success2)
                    {
                        if (!group._isOverlapWith(nextGroup, true))
                        {
                            break;
                        }
                        origBackups = _RadialBarDataLabelViewExGroup._getLabelInformations(ng.items());
                    }
                    else
                    {
                        pushNg = false;
                        if (pushG && origBackups != null)
                        {
                            _RadialBarDataLabelViewExGroup._setLabelInfos(ng.items(), origBackups);
                        }
                    }
                }
                if (pushG)
                {
                    _RadialBarDataLabelViewExGroup._restoreLabels(g.items(), false);
                }
                if (pushNg)
                {
                    _RadialBarDataLabelViewExGroup._restoreLabels(ng.items(), false);
                }
                scale++;
            }
            // success1 and success2 hold the outcome of each group's most recent push attempt, not
            // of every round.
            var restoreResult = success1 || success2;
            _RadialBarDataLabelViewExGroup._restoreLabels(g.items(), restoreResult);
            _RadialBarDataLabelViewExGroup._restoreLabels(ng.items(), restoreResult);
        }

        /// <summary>
        /// Spreads each group on its own first, then checks neighbouring groups pairwise.
        /// </summary>
        private void _layoutOutsideLabels(List<_RadialBarDataLabelViewEx> labels)
        {
            var groups = this._groupLabels(labels);
            var rect = _viewRect();
            var center = _pieCenter();
            // A copy of the group order, handed to getPrevious so each push can see its preceding
            // group.
            var sortedGroups = groups.slice();
            foreach (var group in groups)
            {
                group._spreadLabels(rect, center, this.layoutInfo);
            }
            // With zero or one group there is no neighbouring pair to separate.
            if (groups.Count <= 1) {
                return;
            }
            _RadialBarDataLabelViewExGroup previous = null;
            // The first group is appended to the end so the pairs wrap around the circle: groups
            // A, B and C give the pairs A-B, B-C and C-A.
            foreach (var current in new List<_RadialBarDataLabelViewExGroup>().concat(groups).concat(new[] { groups[0] }))
            {
                if (previous != null && previous._isOverlapWith(current, true)) {
                    _layoutTwoGroups(previous, current, sortedGroups, this.layoutInfo);
                }
                previous = current;
            }
        }

        /// <summary>
        /// Converts each rotated rectangle's center and size to a top-left rectangle. For example,
        /// center (100,50) with size 40×20 gives Rect(80,40,40,20); the rotation is carried
        /// separately by _setTextAngle.
        /// </summary>
        private void _applyLabelLayouts(IRender render, List<_RadialBarDataLabelViewEx> labels, IRenderContext context)
        {
            foreach (var label in labels)
            {
                label._dataLabelView().linePoints = label.linePoints;
                var rect = label._getRotatedRectangle();
                label._dataLabelView()._setTextAngle(rect.angle);
                label._dataLabelView()._setTextLocation(rect.center);
                var bounds = new Rect(rect.center.x - rect.size.width / 2, rect.center.y - rect.size.height / 2, rect.size.width, rect.size.height);
                label._dataLabelView()._layout(render, bounds, context);
            }
            return;
        }

        /// <summary>
        /// Walks labels in angle order and closes a group whenever a label's rectangle does not
        /// intersect that of its getNext label. Example: with labels 1–5, where 1 overlaps 2, 2
        /// does not overlap 3, 3 does not overlap 4, and 4 and 5 each overlap their next label, the
        /// walk gives [1,2] and [3]. The trailing [4,5] then merges ahead of the first group,
        /// giving [4,5,1,2] and [3].
        /// </summary>
        private List<_RadialBarDataLabelViewExGroup> _groupLabels(List<_RadialBarDataLabelViewEx> labels)
        {
            var count = labels.Count;
            var groups = new List<_RadialBarDataLabelViewExGroup> { };
            if (count > 1)
            {
                var current = new List<_RadialBarDataLabelViewEx> { };
                for (int i = 0; i < count; i = i + 1)
                {
                    var ld = labels[i];
                    current.push(ld);
                    if (!_ShapeUtil._whetherIntersect(ld._getRotatedRectangle(), ld.getNext(labels)._getRotatedRectangle()))
                    {
                        groups.push(new _RadialBarDataLabelViewExGroup(current));
                        current = new List<_RadialBarDataLabelViewEx> { };
                    }
                }
                // A trailing run that never closed belongs with the first group across the wrap.
                // If no break occurred at all, every label forms a single group.
                if (current.Count > 0) {
                    if (groups.Count <= 0) {
                        return new List<_RadialBarDataLabelViewExGroup> { new _RadialBarDataLabelViewExGroup(labels) };
                    }
                    current = current.concat(groups[0].items());
                    groups[0] = new _RadialBarDataLabelViewExGroup(current);
                }
            }
            else if (count > 0)
            {
                // A single label forms one group, and an empty list returns no groups.
                groups.push(new _RadialBarDataLabelViewExGroup(labels));
            }
            return groups;
        }
    }
}
