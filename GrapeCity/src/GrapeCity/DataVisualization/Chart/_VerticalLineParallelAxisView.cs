/*
 * Draws a vertical axis for a parallel coordinate system by narrowing the general vertical line
 * axis. Measuring returns the base metrics but reports the title size separately. When no title is
 * set, the title is built from the category labels of the axis's dimensions. Group labels, grid
 * lines, unit labels and the origin are turned off, and the axis always sits at the far side
 * unless its position is None. The category value model is held here and is set from outside.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using Options = GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart {
public class _VerticalLineParallelAxisView : _VerticalLineAxisView<IParallelCoordinateSystemView>, ILineParallelAxisView, IParallelAxisView {
private IParallelCategoryValueModel _categoryValue;
public _VerticalLineParallelAxisView(IParallelCoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition) : base(coordinateSystemView, axisDefinition) {
this._categoryValue = null;
}
public override IAxisViewMetricsResult _measure(IRender render, ISize suggestedSize) {
// The title gets its own copy of the suggested size, separate from the object passed to the base
// measure.
ISize suggestedSizeForTitle = new Size(suggestedSize.width, suggestedSize.height);
IAxisViewMetricsResult primaryAxisMetricsResult = base._measure(render, suggestedSize);
ISize titleUnitSize = this._measureTitle(render, suggestedSizeForTitle);
// The base title width is taken off the line height so the lines don't count the title, whose size
// is passed on separately as titleUnitSize.
Size linesSize = new Size(primaryAxisMetricsResult._linesSize.width, primaryAxisMetricsResult._linesSize.height - primaryAxisMetricsResult._titleSize.width);
return new _AxisViewMetricsResult(primaryAxisMetricsResult.Size, linesSize, primaryAxisMetricsResult._lablesSize, primaryAxisMetricsResult._labelSize, titleUnitSize);
}
public override string _title() {
   if (this._definition._option.title != null)
    return this._definition._option.title;
  else {
   List<string> labels = new List<string>();
   // Only parallel dimensions add a label; other dimensions are skipped.
   foreach (IDimension dimension in this._getDimensions()) {
   if (dimension is IParallelDimension) {
   string label = ((IParallelDimension)dimension)._getCategoryValue()._getLabel();
   // Empty and repeated labels are dropped, so dimensions labeled A, B, A give the title "A,B".
   if (label != null && label.Length > 0 && ArrayExtension.indexOf(labels, label) < 0)
   ArrayExtension.push(labels, new string[] { label });
}
}
   // With no usable labels the axis has no title.
   if (labels.Count > 0)
   return ArrayExtension.join(labels, ",");
  else
   return null;
}
}
protected override IAxisTitleView _createTitleView() {
 return new _VerticalLineParallelAxisTitleView(this);
}
/// <summary>
/// Returning null here and in the next three factories means these parts are never drawn on this
/// axis.
/// </summary>
protected override IAxisGroupLabelView _createGroupLabelView(string label, Options.DataValueType value, IDimensionValueGroup group) {
 return null;
}
protected override IAxisGroupGridLineView _createGroupGridLineView(double position, double height) {
 return null;
}
protected override IGridLineView _createGridLineView(double tick, bool isMajor, IPoint startPoint, IPoint endPoint) {
 return null;
}
protected override IAxisUnitLabelView _createUnitLabelView() {
 return null;
}
protected override IRectangle _getClipRectangle() {
  // The clip area grows to include the title so the title is not cut off; with no base area there
  // is nothing to clip to.
  IRectangle rect = base._getClipRectangle();
  if (rect != null) {
   IAxisTitleView titleView = this._titleView();
   if (titleView != null)
   return _RectangleUtility._unionOfRectangles(new IRectangle[] { rect, titleView._rectangle() });
   return rect;
} else
  return null;
}
public override Options.AxisPosition? _labels() {
  Options.AxisPosition? labels = base._labels();
  // Only None passes through; any other label setting from the base comes back as null.
  if (labels == Options.AxisPosition.None) {
   return Options.AxisPosition.None;
} else {
   return null;
}
}
public override Options.AxisPosition _position() {
  Options.AxisPosition position = base._position();
  // Any position other than None is forced to Far.
  if (position == Options.AxisPosition.None) {
   return Options.AxisPosition.None;
} else {
   return Options.AxisPosition.Far;
}
}
protected override double? _origin() {
 return null;
}
public IRectangle _getAxisLineRectangle() {
 return this._lineView._rectangle();
}
public IParallelCategoryValueModel _getCategoryValue() {
 return this._categoryValue;
}
public void _setCategoryValue(IParallelCategoryValueModel value) {
 this._categoryValue = value;
}
}
}
