/*
 * Base renderer for data labels. It first runs the overlap checker over the whole list with the
 * configured overlap mode. It then draws each label not flagged as overlapping through the
 * overridable _renderDataLabel.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _DataLabelsRender : IDataLabelsRender
  {
    protected GrapeCity.DataVisualization.Options.OverlappingLabels ___overlappingLabels;
    public _DataLabelsRender(GrapeCity.DataVisualization.Options.OverlappingLabels overlappingLabels)
    {
      ___overlappingLabels = overlappingLabels;
    }

    public virtual void _render(IRender render, System.Collections.Generic.List<IDataLabelView> labels, IRenderContext context)
    {
      _LabelOverlapChecker._checkOverlap<IDataLabelView>(context, labels, ___overlappingLabels);

      foreach (var label in labels)
      {
        if (!label._getOverlap())
        {
          _renderDataLabel(render, context, label);
        }
      }
    }

    protected virtual void _renderDataLabel(IRender render, IRenderContext context, IDataLabelView label)
    {
      // Every label is cast to a point data label; labels whose point view is hidden are skipped.
      if (!(label as IPointDataLabelView)._getPointView()._isVisible())
      {
        return;
      }

      label._render(render, context);
    }
  }
}
