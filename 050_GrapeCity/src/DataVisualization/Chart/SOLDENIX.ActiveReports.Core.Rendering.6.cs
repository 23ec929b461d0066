/*
 * Decides how data labels are laid out and, when a plot has many labels, hides some so that they
 * crowd less. The builder picks a layouter from the plot view and its axis mode. The pre-layouter
 * sets each label pack's visible flag by one of two strategies. Bar plots in bar mode keep labels
 * greedily, in order, skipping any label that overlaps one already kept. Radial cartesian plots
 * and sunburst plots sort labels into angular slices around the plot centre and thin the crowded
 * slices.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANSmartLayoutBuilder
    {
        public static IGCESLineSmartLayouter build(IPlotView plotView, GrapeCity.DataVisualization.Options.IGCESDataLabelOption option)
        {
            switch (plotView)
            {
                case ICartesianPlotView cartesianPlotView:
                    var mode = cartesianPlotView._getCartesianPlotDefinition()._getAxisMode();
                    // Cartesian plots in Radial or Polygonal mode fall through to the general
                    // label layouter, like any non-cartesian view.
                    switch (mode)
                    {
                        case GrapeCity.DataVisualization.Options.AxisMode.Radial:
                        case GrapeCity.DataVisualization.Options.AxisMode.Polygonal:
                            break;
                        default:
                            return new _BELROVANCartesianSmartLayouter(cartesianPlotView, option);
                    }
                    break;
            }
            return new _BELROVANLabelSmartLayouter(plotView, option);
        }
    }
    public class _BELROVANSmartPreLayouter
    {
        public static void hideSomeLabels(IPlotView plotView, List<SmartLabelPack> labels)
        {
            // With fewer than 20 labels nothing is hidden and visibility is left unchanged.
            if (labels.Count < 20)
            {
                return;
            }
            // Only the first label's position is checked; if it is Inside, the whole list is left
            // alone.
            if (ArrayExtension.get(labels, 0).label.option.position == GrapeCity.DataVisualization.Options.BELROVANPosition.Inside)
            {
                return;
            }

            if (plotView is IBarCartesianPlotView && _isBarMode(plotView as IBarCartesianPlotView))
            {
                var arr = new List<SmartLabelPack>();
                foreach (var i in labels)
                {
                    var shape = i.shape();
                    if (shape == null)
                    {
                        continue;
                    }
                    // A label is compared against every label kept so far, not against hidden
                    // ones.
                    var intersected = false;
                    foreach (var r in arr)
                    {
                        if (_ShapeUtil._whetherIntersect(r.shape(), shape))
                        {
                            intersected = true;
                        }
                    }
                    if (intersected)
                    {
                        i.visible = false;
                        continue;
                    }
                    ArrayExtension.push(arr, i);
                    i.visible = true;
                }
                return;
            }

            // Averages half of width plus height over the labels, giving a typical label extent in
            // pixels.
            var removeBehindAverageDistance = 0.0;
            foreach (var pack in labels)
            {
                var shape = pack.shape();
                if (shape == null)
                {
                    continue;
                }
                removeBehindAverageDistance += (shape.size.width + shape.size.height) / 2;
            }
            // Divides by the full label count, so labels without a shape add zero to the sum but
            // still count.
            removeBehindAverageDistance /= labels.Count;

            var relatedScreen = Math.a(plotView._rectangle().width, plotView._rectangle().height) / 2;
            var relatedCenter = plotView._rectangle().center;
            var axisMode = plotView._getDefinition()._plotConfigOption.axisMode;
            var radialMode = axisMode == GrapeCity.DataVisualization.Options.AxisMode.Radial || axisMode == GrapeCity.DataVisualization.Options.AxisMode.Polygonal;
            // In radial modes the x axis view's radius replaces the value taken from the plot
            // rectangle.
            if (plotView is ICartesianPlotView && radialMode)
            {
                relatedScreen = ((plotView as ICartesianPlotView)._xAxisView() as IRadialAxisView)._radius;
            }
            // Scales the screen size by 2.7π and divides by the average label extent; finalCount
            // sets the number of angular slices used below.
            var finalCount = Math.a(Math.PI * 2.7 * relatedScreen / removeBehindAverageDistance, 100);

            // Plots outside these two kinds stop here with visibility unchanged, so the average
            // and slice count are not used.
            var grouped = (plotView is ICartesianPlotView && radialMode) || (plotView is IHierarchicalPlotView && plotView is ISunburstPlotView);
            if (!grouped)
            {
                return;
            }

            var packGroups = new List<List<SmartLabelPack>>();
            // _avg is the angular width of one slice, so more slices make each slice narrower.
            var _avg = _Utility._PI2 / finalCount;
            foreach (var pack in labels)
            {
                var start = pack.lineStart();
                if (start == null)
                {
                    continue;
                }
                // Visibility is reset for each label that has a line start; labels without one
                // keep their earlier flag.
                pack.visible = true;
                // The slice index comes from the angle between the direction from the centre to
                // the label's line start and the horizontal, floored after dividing by the slice
                // width.
                var group = (int)Math.floor(new double?(Vector.angle(Vector.pointSub(relatedCenter, start), Vector.horizon()) / _avg));
                if (group < packGroups.Count)
                {
                    // The index can point at a slot padded with null earlier, which then gets a
                    // fresh list.
                    if (ArrayExtension.get(packGroups, group) == null)
                    {
                        ArrayExtension.set(packGroups, group, new List<SmartLabelPack>());
                    }
                }
                else
                {
                    // Grows the group list so that the index is valid, filling every skipped slice
                    // with null.
                    for (var totalCount = packGroups.Count; totalCount < group; totalCount++)
                    {
                        ArrayExtension.push(packGroups, null);
                    }
                    ArrayExtension.push(packGroups, new List<SmartLabelPack>());
                }
                ArrayExtension.push(ArrayExtension.get(packGroups, group), pack);
            }

            var emptyCount = 0;
            for (var index = 0; index < packGroups.Count; index++)
            {
                var packs = ArrayExtension.get(packGroups, index);
                if (packs == null)
                {
                    emptyCount++;
                    continue;
                }
                // A slice holding a single label keeps it and leaves emptyCount as it is, so empty
                // slices keep adding up across it.
                if (packs.Count <= 1)
                {
                    continue;
                }
                var keepCount = 1;
                if (emptyCount > 0)
                {
                    // Free room in empty slices lets more labels show. For example, three empty
                    // slices give ceil(2.4) = 3, so keepCount is 4.
                    keepCount += (int)Math.ceil(new double?(emptyCount * 0.8));
                    emptyCount = 0;
                }
                // Labels are kept in the order they were pushed; the rest of the slice is hidden.
                for (var i = keepCount; i < packs.Count; i++)
                {
                    ArrayExtension.get(packs, i).visible = false;
                }
            }
        }
        /// <summary>
        /// Returns true only in Radial or Polygonal axis mode; every other mode returns false.
        /// </summary>
        private static bool _isBarMode(IBarCartesianPlotView plotView)
        {
            var axisMode = plotView._getDefinition()._plotConfigOption.axisMode;
            switch (axisMode)
            {
                case GrapeCity.DataVisualization.Options.AxisMode.Radial:
                case GrapeCity.DataVisualization.Options.AxisMode.Polygonal:
                    // With swapped axes, only a stacked plot whose x axis view has exactly one
                    // dimension counts as bar mode.
                    if (plotView._swapAxes())
                    {
                        if (!plotView._isStack())
                        {
                            return false;
                        }
                        if (plotView._xAxisView()._getDimensions().Count != 1)
                        {
                            return false;
                        }
                        return true;
                    }
                    // Without swapped axes, the result is reversed: an unstacked plot, or one
                    // whose dimension count is not one, counts as bar mode.
                    if (!plotView._isStack())
                    {
                        return true;
                    }
                    if (plotView._xAxisView()._getDimensions().Count != 1)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }
    }
}
