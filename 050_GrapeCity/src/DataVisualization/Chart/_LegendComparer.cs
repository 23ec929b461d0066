/*
 * Sorts legends by legend type when both are single legends, in the order default, Overlay, Size,
 * then Shape. Every other pair compares as equal.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendComparer
    {
        public int compare(ILegendDataModel a, ILegendDataModel b) {
            if (a is ISingleLegendDataModel) {
                if (b is ISingleLegendDataModel) {
                    var legendA = a as ISingleLegendDataModel;
                    var legendB = b as ISingleLegendDataModel;
                    var aLegendType = legendA._definition._legendType;
                    var bLegendType = legendB._definition._legendType;
                    // For example, with a=Size and b=Overlay, b matches first at Overlay and 1 is
                    // returned, so a sorts after b. Two types not in this list tie at 0.
                    var order = new[] { default(LegendType), LegendType.Overlay, LegendType.Size, LegendType.Shape };
                    foreach (var legendType in order) {
                        if (aLegendType == legendType) {
                            return bLegendType == legendType ? 0 : -1;
                        }
                        if (bLegendType == legendType) {
                            return 1;
                        }
                    }
                    return 0;
                }
                else {
                    return 0;
                }
            }
            else {
                return 0;
            }
        }
    }
}
