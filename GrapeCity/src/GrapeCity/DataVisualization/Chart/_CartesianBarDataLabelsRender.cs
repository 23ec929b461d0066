/*
 * Renders data labels for cartesian bar plots, turning an Auto overlap setting into Show before
 * the shared cartesian rendering runs.
 */
namespace GrapeCity.DataVisualization.Chart
{
  /// @private
  public class _CartesianBarDataLabelsRender : _CartesianDataLabelsRender
  {
    public _CartesianBarDataLabelsRender(ICartesianPlotView plotView) : base(plotView)
    {
    }

    public override void _render(IRender render, System.Collections.Generic.List<IDataLabelView> labels, IRenderContext context)
    {
      switch (___overlappingLabels)
      {
        case GrapeCity.DataVisualization.Options.OverlappingLabels.Auto:
          {
            // The change is stored in the field, so Auto stays replaced on later calls.
            ___overlappingLabels = GrapeCity.DataVisualization.Options.OverlappingLabels.Show;
          }
          break;
      }

      base._render(render, labels, context);
    }
  }
}
