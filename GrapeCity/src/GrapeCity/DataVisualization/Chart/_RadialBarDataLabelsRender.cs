/*
 * Renders radial bar data labels with no clip rectangle. The labels are sorted by the sweep of
 * their point before the base overlap check and drawing.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  public class _RadialBarDataLabelsRender : _DataLabelsRender
  {
    public _RadialBarDataLabelsRender(GrapeCity.DataVisualization.Options.OverlappingLabels overlappingLabels) : base(overlappingLabels)
    {
    }

    private void _sortLabels(System.Collections.Generic.List<IDataLabelView> labels)
    {
      // Sorts in place by ascending sweep, the order the overlap checker then sees; each label
      // must be a point label on a radial bar point view.
      labels.sort((a, b) => (((a as IPointDataLabelView)._getPointView() as IBarRadialCartesianPointView)._getSweep() - ((b as IPointDataLabelView)._getPointView() as IBarRadialCartesianPointView)._getSweep()));
    }

    public override void _render(IRender render, System.Collections.Generic.List<IDataLabelView> labels, IRenderContext context)
    {
      _sortLabels(labels);

      // Cleared before and after, so no clip rectangle on the shared context applies to these
      // labels or outlives them.
      context._dataLabelClipRectangle = null;
      base._render(render, labels, context);
      context._dataLabelClipRectangle = null;
    }
  }
}
