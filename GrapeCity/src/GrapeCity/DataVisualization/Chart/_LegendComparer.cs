/*
 * Orders two legend data models by legend type, but only when both are single-legend models. The
 * order is Color, Overlay, Size, Shape, then any other type. The result follows the usual comparer
 * sign: negative when a comes first, positive when b comes first, zero when they tie. If either
 * model is not an ISingleLegendDataModel, the pair compares equal.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendComparer
    {
        /// <summary>
        /// Example: a Size legend against a Color legend gives 1, so Color sorts ahead of it;
        /// swapping the arguments gives -1.
        /// </summary>
        public int compare(ILegendDataModel a, ILegendDataModel b)
        {
            if (a is ISingleLegendDataModel && b is ISingleLegendDataModel)
            {
                var _a = a as ISingleLegendDataModel;
                var _b = b as ISingleLegendDataModel;
                var t1 = _a._definition._legendType;
                var t2 = _b._definition._legendType;
                // Each outer case returns 0 for the same type, 1 when b's type ranks earlier, and
                // -1 when b's type ranks later.
                switch (t1)
                {
                    case GrapeCity.DataVisualization.Options.LegendType.Color:
                        switch (t2)
                        {
                            case GrapeCity.DataVisualization.Options.LegendType.Color: return 0;
                            default: return -1;
                        }
                    case GrapeCity.DataVisualization.Options.LegendType.Overlay:
                        switch (t2)
                        {
                            case GrapeCity.DataVisualization.Options.LegendType.Color: return 1;
                            case GrapeCity.DataVisualization.Options.LegendType.Overlay: return 0;
                            default: return -1;
                        }
                    case GrapeCity.DataVisualization.Options.LegendType.Size:
                        switch (t2)
                        {
                            case GrapeCity.DataVisualization.Options.LegendType.Color: return 1;
                            case GrapeCity.DataVisualization.Options.LegendType.Overlay: return 1;
                            case GrapeCity.DataVisualization.Options.LegendType.Size: return 0;
                            default: return -1;
                        }
                    case GrapeCity.DataVisualization.Options.LegendType.Shape:
                        switch (t2)
                        {
                            case GrapeCity.DataVisualization.Options.LegendType.Color: return 1;
                            case GrapeCity.DataVisualization.Options.LegendType.Overlay: return 1;
                            case GrapeCity.DataVisualization.Options.LegendType.Size: return 1;
                            case GrapeCity.DataVisualization.Options.LegendType.Shape: return 0;
                            default: return -1;
                        }
                    // Two types that are both outside the four named ones fall through the inner
                    // switch to break and end at 0, so they tie.
                    default:
                        switch (t2)
                        {
                            case GrapeCity.DataVisualization.Options.LegendType.Color: return 1;
                            case GrapeCity.DataVisualization.Options.LegendType.Overlay: return 1;
                            case GrapeCity.DataVisualization.Options.LegendType.Size: return 1;
                            case GrapeCity.DataVisualization.Options.LegendType.Shape: return 1;
                        }
                        break;
                }
            }
            // Also returned for any pair that is not two single-legend models.
            return 0;
        }
    }
}
