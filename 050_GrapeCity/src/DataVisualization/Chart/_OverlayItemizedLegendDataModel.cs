/*
 * Builds an itemized legend data model from a definition and option, giving the base null as its
 * third argument.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayItemizedLegendDataModel : _ItemizedLegendDataModel
    {
        public _OverlayItemizedLegendDataModel(ILegendDefinition overlayDefinition, Options.ILegendOption option) :
            base(overlayDefinition, option, null)
        {

        }
    }
}
