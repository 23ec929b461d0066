/*
 * Overlay legend data model: passes the definition and option to the itemized legend base, with
 * null as its third argument.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayItemizedLegendDataModel : _ItemizedLegendDataModel
    {
        public _OverlayItemizedLegendDataModel(ILegendDefinition overlayDefinition, ILegendOption option) : base(overlayDefinition, option, null)
        {
        }
    }
}
