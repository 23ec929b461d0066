/*
 * Draws Cartesian symbol labels after the shared overlap check, without the base visibility test,
 * so labels of hidden points are still drawn.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianSymbolDataLabelsRender : _CartesianDataLabelsRender
    {
        public _CartesianSymbolDataLabelsRender(ICartesianPlotView plotView):base(plotView)
        {
            
        }

        protected override void _renderDataLabel(IRender render, IRenderContext context, IDataLabelView label)
        {
            label._render(render, context);
        }

    }
}
