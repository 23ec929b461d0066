/*
 * Narrows the category value view's constructor to a donut-shaped region and overrides nothing.
 */
namespace GrapeCity.DataVisualization.Chart
{

  public class _RadialCategoryValueView : _CategoryValueView
  {

    public _RadialCategoryValueView(GrapeCity.DataVisualization.Options.DataValueType dimension, IAxisView axisView, System.Collections.Generic.List<IPointView> pointModels, _DonutShape region, double scaleValue) : base(dimension, axisView, pointModels, region, scaleValue)
    {
    }

  }

}
