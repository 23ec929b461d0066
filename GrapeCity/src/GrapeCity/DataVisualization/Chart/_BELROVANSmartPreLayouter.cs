/*
 * Hides crowded data labels before smart layout by setting each pack's visible flag. Sets under 20
 * labels and inside-positioned labels are left alone. Stacked round bar plots use a greedy overlap
 * check in list order. Other round Cartesian and sunburst plots bucket labels by angle around the
 * plot centre and thin out crowded buckets, allowing more labels after runs of empty ones.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANSmartPreLayouter
    {
        /// <summary>
        /// Non-round modes give false; otherwise the non-swapped test is the exact negation of the
        /// swapped one (stacked with a one-dimension x axis).
        /// </summary>
        private static bool _isStackCartesian(IBarCartesianPlotView plotView)
        {
            AxisMode axisMode = plotView._getDefinition()._plotConfigOption.axisMode;
            if (axisMode != AxisMode.Polygonal && axisMode != AxisMode.Radial) {
                return false;
            }
            if (plotView._swapAxes()) {
                return plotView._isStack() && plotView._xAxisView()._getDimensions().Count == 1;
            }
            return !plotView._isStack() || plotView._xAxisView()._getDimensions().Count != 1;
        }

        public static void hideSomeLabels(IPlotView plotView, List<SmartLabelPack> labels)
        {
            if (labels.Count < 20) {
                return;
            }
            // The first label's position decides for the whole set.
            if (labels[0].label.option.position == BELROVANPosition.Inside) {
                return;
            }

            if (plotView is IBarCartesianPlotView && _isStackCartesian((IBarCartesianPlotView)plotView))
            {
                List<SmartLabelPack> visibleLabels = new List<SmartLabelPack>();
                foreach (var item in labels)
                {
                    var shape = item.shape();
                    if (shape == null) {
                        continue;
                    }
                    bool intersected = false;
                    // A label stays visible only if it meets no label already kept, so earlier
                    // labels win; labels without a shape keep their current flag.
                    foreach (var visibleItem in visibleLabels)
                    {
                        if (_ShapeUtil._whetherIntersect(visibleItem.shape(), shape)) {
                            intersected = true;
                        }
                    }
                    if (intersected) {
                        item.visible = false;
                    } else {
                        visibleLabels.push(item);
                        item.visible = true;
                    }
                }
                return;
            }

            // Average extent sums the mean of width and height over labels with a shape but
            // divides by the full count.
            double heightTotal = 0;
            foreach (var item in labels)
            {
                var r = item.shape();
                if (r == null) {
                    continue;
                }
                heightTotal += (r.size.width + r.size.height) / 2;
            }
            double heightAve = heightTotal / labels.Count;
            double maxRadius = Math.Min(plotView._rectangle().width, plotView._rectangle().height) / 2;
            IPoint center = plotView._rectangle().center;
            AxisMode axisMode = plotView._getDefinition()._plotConfigOption.axisMode;
            bool isRoundCartesian = plotView is ICartesianPlotView && (axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial);
            double radius = maxRadius;
            if (isRoundCartesian) {
                radius = (((ICartesianPlotView)plotView)._xAxisView() as IRadialAxisView)._radius;
            }
            // Bucket count, capped at 100: radius 100 and average 20 give 2.7π·100/20 ≈ 42.4, so a
            // step of 2π/42.4 ≈ 0.148 rad. A zero average with positive radius makes the ratio
            // infinite, so the cap applies.
            double angleRequire = Math.Min(Math.PI * 2.7 * radius / heightAve, 100);

            if (!isRoundCartesian && !(plotView is IHierarchicalPlotView && plotView is ISunburstPlotView)) {
                return;
            }

            List<List<SmartLabelPack>> labelsInAngle = new List<List<SmartLabelPack>>();
            double angleStep = _Utility._PI2 / angleRequire;
            foreach (var item in labels)
            {
                IPoint inlineMidpoint = item.lineStart();
                if (inlineMidpoint == null) {
                    continue;
                }
                item.visible = true;
                // The index is the angle of the vector between the centre and the label's line
                // start against the horizontal, divided by the step.
                int calcindex = (int)Math.floor(Vector.angle(Vector.pointSub(center, inlineMidpoint), Vector.horizon()) / angleStep);
                if (calcindex < labelsInAngle.Count && labelsInAngle[calcindex] == null)
                {
                    labelsInAngle[calcindex] = new List<SmartLabelPack>();
                }
                else if (calcindex >= labelsInAngle.Count)
                {
                    // Pads with nulls up to the new index so list positions stay aligned with
                    // angles.
                    for (int i = labelsInAngle.Count; i <= calcindex; i++)
                    {
                        labelsInAngle.push(i == calcindex ? new List<SmartLabelPack>() : null);
                    }
                }
                labelsInAngle[calcindex].push(item);
            }

            // Length of the current run of empty buckets; only a bucket with two or more labels
            // resets it.
            double emptyCount = 0;
            for (int i = 0; i < labelsInAngle.Count; i++)
            {
                List<SmartLabelPack> lineArray = labelsInAngle[i];
                if (lineArray == null) {
                    emptyCount++;
                    continue;
                }
                if (lineArray.Count <= 1) {
                    continue;
                }
                // Keeps one label plus ceil(0.8 × empty run) more: two empty buckets before give 1
                // + ceil(1.6) = 3 visible, the rest hidden.
                double firstHidden = 1;
                if (emptyCount > 0) {
                    firstHidden += Math.ceil(emptyCount * 0.8);
                    emptyCount = 0;
                }
                for (int j = (int)firstHidden; j < lineArray.Count; j++) {
                    lineArray[j].visible = false;
                }
            }
        }
    }
}
