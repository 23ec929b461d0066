/*
 * Deep-copies ECharts smart data label options through three clone makers, each exposed as a
 * shared static instance. The data label cloner copies the base option and the common data label
 * fields, then hideOverlap, and hands the nested shape and connecting line to the other two
 * cloners, keeping null wherever the source has null. Each new option is built with default and
 * false, then takes the source's raw option through _setOption before its typed fields are copied.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  public class _EChartsConnectingLineOptionCloneMarker : ICloneMaker<IBelrovanRadialPlotSmartDataLabelConnectingLineOption>
  {
    public static readonly _EChartsConnectingLineOptionCloneMarker _defaultCloneMarker = new _EChartsConnectingLineOptionCloneMarker();

    public IBelrovanRadialPlotSmartDataLabelConnectingLineOption _cloneOf(IBelrovanRadialPlotSmartDataLabelConnectingLineOption other)
    {
      var option = new _EChartsSmartDataLabelConnectingLineOption(default, false);
      option._setOption(other.option());
      option.strokeOpacity = other.strokeOpacity;
      // Stroke colour goes through the colour clone maker rather than being assigned, while the
      // other fields are copied as they are.
      option.stroke = other.stroke != null ? _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.stroke) : null;
      option.strokeWidth = other.strokeWidth;
      option.strokeDasharray = other.strokeDasharray;
      option.length = other.length;
      option.length2 = other.length2;
      return option;
    }
  }

  public class _EChartsDataLabelOptionCloneMarker : ICloneMaker<IDataLabelOption>
  {
    public static readonly _EChartsDataLabelOptionCloneMarker _defaultCloneMarker = new _EChartsDataLabelOptionCloneMarker();

    public IDataLabelOption _cloneOf(IDataLabelOption other)
    {
      var option = new _EChartsSmartDataLabelOption(default, false);
      option._setOption(other.option());
      // The cast goes through object, so a source that does not implement the radial smart data
      // label interface fails here with an InvalidCastException.
      this.CopySmartDataLabel((IBelrovanRadialPlotSmartDataLabelOption)(object)other, option);
      return option;
    }
    private void CopySmartDataLabel(IBelrovanRadialPlotSmartDataLabelOption source, IBelrovanRadialPlotSmartDataLabelOption target)
    {
      _DataLabelOptionCloneMaker._dataLabelOptionCloneMaker._copy(source, target);
      target.hideOverlap = source.hideOverlap;
      target.shape = source.shape == null ? null : _EChartsLabelShapeOptionCloneMarker._defaultCloneMarker._cloneOf(source.shape);
      target.connectingLine = source.connectingLine == null ? null : _EChartsConnectingLineOptionCloneMarker._defaultCloneMarker._cloneOf(source.connectingLine);
    }
  }
  public class _EChartsLabelShapeOptionCloneMarker : ICloneMaker<IBelrovanRadialPlotLabelShapeOption>
  {
    public static readonly _EChartsLabelShapeOptionCloneMarker _defaultCloneMarker = new _EChartsLabelShapeOptionCloneMarker();

    public IBelrovanRadialPlotLabelShapeOption _cloneOf(IBelrovanRadialPlotLabelShapeOption other)
    {
      var option = new _EChartsLabelShapeOption(default, false);
      option._setOption(other.option());
      option.content = other.content;
      // The spread builds new collections, so later edits to the clone's labelCenter or shapeScale
      // do not reach the source.
      option.labelCenter = other.labelCenter == null ? null : [.. other.labelCenter];
      option.shapeScale = other.shapeScale == null ? null : [.. other.shapeScale];
      return option;
    }
  }
}
