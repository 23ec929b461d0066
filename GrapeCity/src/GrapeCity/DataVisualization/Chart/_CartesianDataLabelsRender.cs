/*
 * Renders cartesian plot data labels clipped to the area spanned by the two axes. The clip
 * rectangle is set on the shared render context before the base rendering and cleared after it.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _CartesianDataLabelsRender : _DataLabelsRender
  {
    protected ICartesianPlotView _plotView;
    public _CartesianDataLabelsRender(ICartesianPlotView plotView) : base(plotView._dataPointDataLabelOption().overlappingLabels)
    {
      _plotView = plotView;
    }

    public override void _render(IRender render, System.Collections.Generic.List<IDataLabelView> labels, IRenderContext context)
    {
      IRectangle clipRect = null;

      var plotView = _plotView;
      var horizontalAxisView = plotView._horizontalAxisView();
      var verticalAxisView = plotView._verticalAxisView();

      if (horizontalAxisView != null && verticalAxisView != null)
      {
        // Left and width come from the horizontal axis, top and height from the vertical one; a
        // missing axis view means no clip.
        clipRect = new Rect(horizontalAxisView._rectangle().left, verticalAxisView._rectangle().top, horizontalAxisView._rectangle().width, verticalAxisView._rectangle().height);
      }

      context._dataLabelClipRectangle = clipRect;
      base._render(render, labels, context);
      // Reset so later drawing through this context is not clipped.
      context._dataLabelClipRectangle = null;
    }
  }
}
